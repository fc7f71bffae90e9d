using System.Collections.ObjectModel;
using Bible.Module.Common.Plugin.Configuration;

namespace Bible.Module.Common.Plugin.Commands
{
    /// <summary>
    /// One ribbon group of a plug-in: its buttons (ToolGroups) and the tab it goes on.
    /// </summary>
    public class CommandStrip
    {
        public string Name { get; set; }
        public ToolGroupType ToolGroupType { get; set; }
        public Collection<ToolGroup> ToolGroups { get; set; }
        public int LocationDesiredRow { get; set; }
        public int LocationDesiredSequence { get; set; }

        /// <summary>
        /// When it has configuration pages, the host gives the group a dialog launcher that opens
        /// them.
        /// </summary>
        public LocalConfigurationDefinition LocalConfiguration { get; set; }
    }
}
