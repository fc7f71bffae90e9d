using System.Windows;
using System.Windows.Controls;

namespace Bible.Module.Common.Plugin.Commands
{
    /// <summary>
    /// What the host needs to build a ribbon button.
    /// </summary>
    public class ToolButtonDefinition
    {
        public string Header { get; set; }
        public int Width { get; set; }
        public ButtonImagePosition ImagePosition { get; set; }
        public ButtonPartVisibility PartVisibility { get; set; }

        /// <summary>
        /// The host builds a toggle button instead of a plain one.
        /// </summary>
        public bool IsToggleable { get; set; }
        public string UniqueName { get; set; }
        public Image Image { get; set; }
        public Image LargeImage { get; set; }

        /// <summary>
        /// The host attaches this handler to the Click event of the button it builds.
        /// </summary>
        public RoutedEventHandler Click { get; set; }

        /// <summary>
        /// A control the plug-in built itself; when set, the host puts it on the ribbon instead
        /// of building a button.
        /// </summary>
        public object ReadyCreatedControl { get; set; }
    }
}
