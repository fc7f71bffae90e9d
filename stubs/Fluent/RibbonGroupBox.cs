// Stand-in for Fluent.RibbonGroupBox of the Fluent Ribbon library: a WPF GroupBox with its
// items in columns and a dialog launcher button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// A titled group of ribbon controls. The items fill columns top to bottom (three small
    /// buttons or one large button a column); the launcher, when visible, sits at the bottom
    /// right and raises LauncherClick.
    /// </summary>
    [ContentProperty("Items")]
    public class RibbonGroupBox : GroupBox
    {
        private readonly ItemsControl _items = new ItemsControl { Height = 66 };
        private readonly System.Windows.Controls.Button _launcher = new System.Windows.Controls.Button
        {
            Content = "\u2198",
            Focusable = false,
            Padding = new Thickness(1, 0, 1, 0),
            Margin = new Thickness(4, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Bottom,
            Visibility = Visibility.Collapsed
        };

        public RibbonGroupBox()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(WrapPanel));
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Vertical);
            _items.ItemsPanel = new ItemsPanelTemplate(panel);
            _launcher.Click += (sender, e) => OnLauncherClick();

            DockPanel content = new DockPanel();
            DockPanel.SetDock(_launcher, Dock.Right);
            content.Children.Add(_launcher);
            content.Children.Add(_items);
            Content = content;
            Margin = new Thickness(2, 0, 2, 0);
            SetResourceReference(BorderBrushProperty, "RibbonGroupBorderBrush");
        }

        /// <summary>
        /// The controls of the group.
        /// </summary>
        public ItemCollection Items
        {
            get { return _items.Items; }
        }

        /// <summary>
        /// Whether the launcher button is shown; false by default.
        /// </summary>
        public bool IsLauncherVisible
        {
            get { return _launcher.Visibility == Visibility.Visible; }
            set { _launcher.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Whether the launcher button can be clicked.
        /// </summary>
        public bool IsLauncherEnabled
        {
            get { return _launcher.IsEnabled; }
            set { _launcher.IsEnabled = value; }
        }

        /// <summary>
        /// The tool tip of the launcher button.
        /// </summary>
        public object LauncherToolTip
        {
            get { return _launcher.ToolTip; }
            set { _launcher.ToolTip = value; }
        }

        /// <summary>
        /// Raised, with this group as the sender, when the launcher button is clicked.
        /// </summary>
        public event RoutedEventHandler LauncherClick;

        private void OnLauncherClick()
        {
            RoutedEventHandler handler = LauncherClick;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }
    }
}
