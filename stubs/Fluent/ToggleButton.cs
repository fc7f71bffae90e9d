// Stand-in for Fluent.ToggleButton of the Fluent Ribbon library: a WPF ToggleButton that
// shows its Icon / LargeIcon and Header as its Size says.
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// A ribbon button that stays pressed (IsChecked).
    /// </summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        private object _header;
        private ImageSource _icon;
        private ImageSource _largeIcon;
        private RibbonControlSize _size = RibbonControlSize.Large;

        public ToggleButton()
        {
            // Not focusable, so a command goes to the element focused in the window.
            Focusable = false;
            Refresh();
        }

        /// <summary>
        /// The caption.
        /// </summary>
        public object Header
        {
            get { return _header; }
            set { _header = value; Refresh(); }
        }

        /// <summary>
        /// The small (16x16) icon.
        /// </summary>
        public ImageSource Icon
        {
            get { return _icon; }
            set { _icon = value; Refresh(); }
        }

        /// <summary>
        /// The large (32x32) icon.
        /// </summary>
        public ImageSource LargeIcon
        {
            get { return _largeIcon; }
            set { _largeIcon = value; Refresh(); }
        }

        /// <summary>
        /// The size shown; Large by default.
        /// </summary>
        public RibbonControlSize Size
        {
            get { return _size; }
            set { _size = value; Refresh(); }
        }

        /// <summary>
        /// The sizes the ribbon may give the button as it shrinks; kept, not used here.
        /// </summary>
        public string SizeDefinition { get; set; }

        private void Refresh()
        {
            Content = RibbonButtonContent.Create(_header, _icon, _largeIcon, _size);
        }
    }
}
