using System.Collections.ObjectModel;

namespace Bible.Module.Common.Plugin.CommonCommands
{
    /// <summary>
    /// A plug-in (or view) that carries out some of the application-wide commands.
    /// </summary>
    public interface ISupportedCommonCommands
    {
        Collection<SupportedCommand> CommonCommands { get; }
    }
}
