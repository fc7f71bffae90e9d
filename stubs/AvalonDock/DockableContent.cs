// Stand-in for AvalonDock.DockableContent of the AvalonDock 1.x docking library: a WPF
// ContentControl that shows itself as a tab (icon, title, close button) in a side area or
// in the DocumentPane of a DockingManager.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace AvalonDock
{
    /// <summary>
    /// A content that a DockingManager docks at a side or shows as a document. It becomes the
    /// manager's active content when it gets the focus or a click.
    /// </summary>
    public class DockableContent : ContentControl
    {
        private readonly TabItem _tab = new TabItem();
        private readonly Image _icon = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private DockingManager _manager;
        private TabControl _host;
        private AnchorStyle _anchor = AnchorStyle.Right;
        private bool _asDocument;

        public DockableContent()
        {
            Button close = new Button
            {
                Content = "\u00D7",
                Focusable = false,
                Padding = new Thickness(3, 0, 3, 0),
                Margin = new Thickness(6, 0, 0, 0),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent
            };
            close.Click += (sender, e) => Close();
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(_icon);
            header.Children.Add(_title);
            header.Children.Add(close);
            _tab.Header = header;
            _tab.Content = this;
            _tab.PreviewMouseDown += (sender, e) => Activate();
        }

        /// <summary>
        /// The caption of the tab.
        /// </summary>
        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The icon of the tab.
        /// </summary>
        public ImageSource Icon
        {
            get { return _icon.Source; }
            set { _icon.Source = value; }
        }

        /// <summary>
        /// True: the close button only hides the content. False: it raises Closing and, unless
        /// that is cancelled, hides the content and the manager forgets it.
        /// </summary>
        public bool HideOnClose { get; set; }

        /// <summary>
        /// Whether this is the manager's active content.
        /// </summary>
        public bool IsActiveContent { get; private set; }

        /// <summary>
        /// Whether this is the manager's active document (the document last activated).
        /// </summary>
        public bool IsActiveDocument { get; private set; }

        /// <summary>
        /// Where the content is now.
        /// </summary>
        public DockableContentState State { get; private set; }

        public event RoutedEventHandler StateChanged;
        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler IsActiveDocumentChanged;
        public event EventHandler IsActiveContentChanged;

        /// <summary>
        /// Shows the content again where it was last shown.
        /// </summary>
        public void Show()
        {
            if (_manager != null)
            {
                ShowIn(_manager, _asDocument, _anchor);
            }
        }

        /// <summary>
        /// Docks the content at a side of the manager.
        /// </summary>
        public void Show(DockingManager manager, AnchorStyle anchor)
        {
            ShowIn(manager, false, anchor);
        }

        /// <summary>
        /// Shows the content as a document of the manager.
        /// </summary>
        public void ShowAsDocument(DockingManager manager)
        {
            ShowIn(manager, true, _anchor);
        }

        /// <summary>
        /// Takes the content out of the manager's view; Show brings it back.
        /// </summary>
        public void Hide()
        {
            if (_host != null)
            {
                _host.Items.Remove(_tab);
                _host = null;
            }
            if (_manager != null)
            {
                _manager.Deactivate(this);
            }
            SetState(DockableContentState.Hidden);
        }

        internal void SetActiveContent(bool isActive)
        {
            IsActiveContent = isActive;
            EventHandler handler = IsActiveContentChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void SetActiveDocument(bool isActive)
        {
            IsActiveDocument = isActive;
            EventHandler handler = IsActiveDocumentChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The layout entry that DockingManager.SaveLayout writes for this content.
        /// </summary>
        internal XElement GetLayout()
        {
            return new XElement("DockableContent",
                                new XAttribute("Name", Name),
                                new XAttribute("State", State),
                                new XAttribute("Anchor", _anchor),
                                new XAttribute("Document", _asDocument));
        }

        /// <summary>
        /// Puts the content where a layout entry says.
        /// </summary>
        internal void ApplyLayout(XElement entry)
        {
            DockableContentState state = (DockableContentState)Enum.Parse(typeof(DockableContentState), (string)entry.Attribute("State"));
            _anchor = (AnchorStyle)Enum.Parse(typeof(AnchorStyle), (string)entry.Attribute("Anchor"));
            _asDocument = (bool)entry.Attribute("Document");
            if (state == DockableContentState.Hidden)
            {
                Hide();
            }
            else
            {
                ShowIn(_manager, state == DockableContentState.Document, _anchor);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            Activate();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if ((bool)e.NewValue) Activate();
        }

        /// <summary>
        /// Puts the tab into the side area or the document pane and selects it.
        /// </summary>
        private void ShowIn(DockingManager manager, bool asDocument, AnchorStyle anchor)
        {
            _manager = manager;
            _asDocument = asDocument;
            _anchor = anchor;
            manager.Register(this);

            TabControl target = asDocument ? manager.DocumentPane : manager.GetSidePane(anchor);
            if (_host != target)
            {
                if (_host != null) _host.Items.Remove(_tab);
                target.Items.Add(_tab);
                _host = target;
            }
            _host.SelectedItem = _tab;
            SetState(asDocument ? DockableContentState.Document : DockableContentState.Docked);
        }

        private void Activate()
        {
            if (_manager != null && _host != null)
            {
                _manager.ActiveContent = this;
            }
        }

        private void Close()
        {
            if (HideOnClose)
            {
                Hide();
                return;
            }
            CancelEventArgs e = new CancelEventArgs();
            EventHandler<CancelEventArgs> handler = Closing;
            if (handler != null) handler(this, e);
            if (e.Cancel) return;
            Hide();
            _manager.Unregister(this);
            _manager = null;
        }

        private void SetState(DockableContentState state)
        {
            if (State == state) return;
            State = state;
            RoutedEventHandler handler = StateChanged;
            if (handler != null) handler(this, new RoutedEventArgs());
        }
    }
}
