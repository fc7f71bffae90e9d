// Stand-in for Fluent.DropDownButton of the Fluent Ribbon library: a WPF Button that opens
// its items in a menu below it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// A ribbon button with a drop-down menu of its items.
    /// </summary>
    [ContentProperty("Items")]
    public class DropDownButton : System.Windows.Controls.Button
    {
        private readonly ContextMenu _menu = new ContextMenu();
        private object _header;
        private RibbonControlSize _size = RibbonControlSize.Large;

        public DropDownButton()
        {
            Focusable = false;
            _menu.PlacementTarget = this;
            _menu.Placement = PlacementMode.Bottom;
            Refresh();
        }

        /// <summary>
        /// The menu items.
        /// </summary>
        public ItemCollection Items
        {
            get { return _menu.Items; }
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
        /// The size shown; Large by default.
        /// </summary>
        public RibbonControlSize Size
        {
            get { return _size; }
            set { _size = value; Refresh(); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            _menu.IsOpen = true;
        }

        private void Refresh()
        {
            StackPanel content = new StackPanel { Orientation = Orientation.Horizontal };
            content.Children.Add(RibbonButtonContent.Create(_header, null, null, _size));
            content.Children.Add(new TextBlock { Text = "\u25BE", Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Bottom });
            Content = content;
        }
    }
}
