using System.Collections.ObjectModel;

namespace Bible.Module.Common.Plugin.Commands
{
    /// <summary>
    /// A plug-in with command strips; the host makes a ribbon group of each.
    /// </summary>
    public interface IToolCommands
    {
        Collection<CommandStrip> ToolStrips { get; }
    }
}
