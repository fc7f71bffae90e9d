using System.Collections.ObjectModel;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// A plug-in that loads plug-ins of its own (e.g. views) and lists them.
    /// </summary>
    public interface ISubPluginInfo
    {
        Collection<IPluginInfo> SubAddins { get; }
    }
}
