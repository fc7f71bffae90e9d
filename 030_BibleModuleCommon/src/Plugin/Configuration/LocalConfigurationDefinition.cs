using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Bible.Module.Common.Plugin.Configuration
{
    /// <summary>
    /// A configuration dialog the host opens from a ribbon group's dialog launcher.
    /// </summary>
    public class LocalConfigurationDefinition
    {
        public string DialogTitle { get; set; }
        public string HelpTitle { get; set; }
        public string HelpText { get; set; }
        public Image HelpImage { get; set; }

        /// <summary>
        /// The dialog size; used only when both are given.
        /// </summary>
        public double? DesiredHeight { get; set; }
        public double? DesiredWidth { get; set; }

        public Collection<IConfigurationPage> ConfigurationPages { get; set; }
        public ConfigurationForType ConfigurationFor { get; set; }
    }
}
