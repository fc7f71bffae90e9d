using System.Collections.ObjectModel;

namespace Bible.Module.Common.Plugin.Configuration
{
    /// <summary>
    /// A plug-in whose configuration pages the host adds to the Options.
    /// </summary>
    public interface IConfigurableComponent
    {
        Collection<IConfigurationPage> ConfigurationPages { get; }
    }
}
