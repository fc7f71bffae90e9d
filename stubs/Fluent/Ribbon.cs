// Stand-in for Fluent.Ribbon of the Fluent Ribbon library: a File button and the tool bar
// items above a WPF TabControl of the ribbon tabs; the File button shows the Menu (the
// backstage) in place of the tabs, down to the bottom of the window.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// The ribbon. Its content is its tabs. It is a focus scope, so the commands of its
    /// buttons act on the element that has the focus in the window.
    /// </summary>
    [ContentProperty("Tabs")]
    public class Ribbon : ContentControl
    {
        private readonly TabControl _tabs = new TabControl();
        private readonly ItemsControl _toolBar = new ItemsControl { VerticalAlignment = VerticalAlignment.Center };
        private readonly System.Windows.Controls.Primitives.ToggleButton _fileButton = new System.Windows.Controls.Primitives.ToggleButton
        {
            Content = "File",
            Focusable = false,
            Padding = new Thickness(10, 2, 10, 2),
            Margin = new Thickness(0, 0, 6, 0)
        };
        private readonly ContentControl _menu = new ContentControl();
        private readonly Border _menuHost = new Border { Visibility = Visibility.Collapsed };
        private readonly Grid _body = new Grid();

        public Ribbon()
        {
            FocusManager.SetIsFocusScope(this, true);

            FrameworkElementFactory toolBarPanel = new FrameworkElementFactory(typeof(StackPanel));
            toolBarPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            _toolBar.ItemsPanel = new ItemsPanelTemplate(toolBarPanel);

            StackPanel top = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            top.Children.Add(_fileButton);
            top.Children.Add(_toolBar);
            DockPanel.SetDock(top, Dock.Top);

            _menuHost.Child = _menu;
            _menuHost.SetResourceReference(Border.BackgroundProperty, "BackstageBackgroundBrush");
            _menuHost.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(MenuButton_Click));
            _tabs.SetResourceReference(BackgroundProperty, "RibbonBackgroundBrush");

            _body.Children.Add(_tabs);
            _body.Children.Add(_menuHost);

            DockPanel root = new DockPanel();
            root.SetResourceReference(Panel.BackgroundProperty, "RibbonBackgroundBrush");
            root.Children.Add(top);
            root.Children.Add(_body);
            Content = root;

            _fileButton.Checked += (sender, e) => ShowMenu(true);
            _fileButton.Unchecked += (sender, e) => ShowMenu(false);
            Loaded += (sender, e) =>
            {
                Window window = Window.GetWindow(this);
                if (window != null) window.SizeChanged += (s, args) => FitMenuToWindow();
            };
        }

        /// <summary>
        /// The controls shown at the top, right of the File button.
        /// </summary>
        public ItemCollection ToolBarItems
        {
            get { return _toolBar.Items; }
        }

        /// <summary>
        /// What the File button shows (the backstage).
        /// </summary>
        public UIElement Menu
        {
            get { return _menu.Content as UIElement; }
            set { _menu.Content = value; }
        }

        /// <summary>
        /// The ribbon tabs.
        /// </summary>
        public ItemCollection Tabs
        {
            get { return _tabs.Items; }
        }

        private void ShowMenu(bool show)
        {
            _menuHost.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _tabs.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            FitMenuToWindow();
        }

        /// <summary>
        /// The ribbon may be given unlimited height (an Auto row), so the open backstage is given
        /// the height from its top to the bottom of the window, and its pages scroll within it.
        /// </summary>
        private void FitMenuToWindow()
        {
            Window window = Window.GetWindow(this);
            FrameworkElement windowContent = (window != null) ? window.Content as FrameworkElement : null;
            if (_menuHost.Visibility == Visibility.Visible && windowContent != null)
            {
                _menuHost.Height = Math.Max(0, windowContent.ActualHeight - _body.TranslatePoint(new Point(), windowContent).Y);
            }
        }

        /// <summary>
        /// A click on one of the backstage's own buttons (New, Save, ...) closes the backstage.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            if (button != null && LogicalTreeHelper.GetParent(button) is BackstageTabControl)
            {
                _fileButton.IsChecked = false;
            }
        }
    }
}
