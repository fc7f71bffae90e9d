// Stand-in for AvalonDock.DockingManager of the AvalonDock 1.x docking library: a WPF Grid
// with a tabbed area on each side (shown while it holds a content, resizable by a splitter)
// around its own children, which hold the DocumentPane.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace AvalonDock
{
    /// <summary>
    /// Hosts dockable contents: docked at a side or as documents. It knows which content is
    /// active, and saves and restores which contents are shown where.
    /// </summary>
    public class DockingManager : Grid
    {
        private readonly TabControl[] _sides = new TabControl[4];
        private readonly GridSplitter[] _splitters = new GridSplitter[4];
        private readonly List<DockableContent> _contents = new List<DockableContent>();
        private readonly bool _ready;
        private DocumentPane _documentPane;
        private DockableContent _activeContent;
        private DockableContent _activeDocument;

        public DockingManager()
        {
            // Side row/column, splitter, centre, splitter, side.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });

            AddSide(AnchorStyle.Top, 0, 0, 5, 1, 0);
            AddSide(AnchorStyle.Bottom, 4, 0, 5, 3, 0);
            AddSide(AnchorStyle.Left, 2, 0, 1, 2, 1);
            AddSide(AnchorStyle.Right, 2, 4, 1, 2, 3);
            _ready = true;
        }

        /// <summary>
        /// The content that was last focused or clicked; setting it raises the activation
        /// events of the content that loses it and of the one that gets it (and, for a
        /// document, of the active document).
        /// </summary>
        public DockableContent ActiveContent
        {
            get { return _activeContent; }
            set
            {
                if (_activeContent == value) return;
                DockableContent oldContent = _activeContent;
                _activeContent = value;
                if (oldContent != null) oldContent.SetActiveContent(false);
                if (value != null && value.State == DockableContentState.Document && _activeDocument != value)
                {
                    DockableContent oldDocument = _activeDocument;
                    _activeDocument = value;
                    if (oldDocument != null) oldDocument.SetActiveDocument(false);
                    value.SetActiveDocument(true);
                }
                if (value != null) value.SetActiveContent(true);
            }
        }

        /// <summary>
        /// Writes, for every content this manager has shown, its Name, State and place.
        /// </summary>
        public void SaveLayout(string fileName)
        {
            XElement root = new XElement("DockingManager");
            foreach (DockableContent content in _contents)
            {
                root.Add(content.GetLayout());
            }
            new XDocument(root).Save(fileName);
        }

        /// <summary>
        /// Reads a file of SaveLayout and puts each content that is here back by its Name.
        /// </summary>
        public void RestoreLayout(string fileName)
        {
            XDocument layout = XDocument.Load(fileName);
            foreach (XElement entry in layout.Root.Elements("DockableContent"))
            {
                string name = (string)entry.Attribute("Name");
                DockableContent content = _contents.Find(c => c.Name == name);
                if (content != null)
                {
                    content.ApplyLayout(entry);
                }
            }
        }

        /// <summary>
        /// The first DocumentPane among the children (one is added if there is none).
        /// </summary>
        internal DocumentPane DocumentPane
        {
            get
            {
                if (_documentPane == null)
                {
                    _documentPane = FindDocumentPane(this);
                }
                if (_documentPane == null)
                {
                    _documentPane = new DocumentPane();
                    Children.Add(_documentPane);
                }
                return _documentPane;
            }
        }

        internal TabControl GetSidePane(AnchorStyle anchor)
        {
            return _sides[(int)anchor];
        }

        /// <summary>
        /// Adds a content on its first showing.
        /// </summary>
        internal void Register(DockableContent content)
        {
            if (!_contents.Contains(content)) _contents.Add(content);
        }

        /// <summary>
        /// Forgets a closed content.
        /// </summary>
        internal void Unregister(DockableContent content)
        {
            _contents.Remove(content);
        }

        /// <summary>
        /// A content that is hidden stops being the active content or document.
        /// </summary>
        internal void Deactivate(DockableContent content)
        {
            if (_activeDocument == content)
            {
                _activeDocument = null;
                content.SetActiveDocument(false);
            }
            if (_activeContent == content)
            {
                ActiveContent = null;
            }
        }

        /// <summary>
        /// The children given to the manager (not its side areas) go into the centre.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            UIElement added = visualAdded as UIElement;
            if (_ready && added != null)
            {
                SetRow(added, 2);
                SetColumn(added, 2);
            }
        }

        private void AddSide(AnchorStyle anchor, int row, int column, int columnSpan, int splitterRow, int splitterColumn)
        {
            bool horizontal = anchor == AnchorStyle.Top || anchor == AnchorStyle.Bottom;
            TabControl pane = new TabControl { TabStripPlacement = Dock.Bottom, Visibility = Visibility.Collapsed };
            SetRow(pane, row);
            SetColumn(pane, column);
            SetColumnSpan(pane, columnSpan);

            GridSplitter splitter = new GridSplitter
            {
                Visibility = Visibility.Collapsed,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                ResizeDirection = horizontal ? GridResizeDirection.Rows : GridResizeDirection.Columns
            };
            if (horizontal) splitter.Height = 5; else splitter.Width = 5;
            SetRow(splitter, splitterRow);
            SetColumn(splitter, splitterColumn);
            SetColumnSpan(splitter, columnSpan);

            Children.Add(pane);
            Children.Add(splitter);
            _sides[(int)anchor] = pane;
            _splitters[(int)anchor] = splitter;
            ((INotifyCollectionChanged)pane.Items).CollectionChanged += (sender, e) => UpdateSide(anchor);
        }

        /// <summary>
        /// Shows a side area while it holds a content and folds it away when it is empty.
        /// </summary>
        private void UpdateSide(AnchorStyle anchor)
        {
            TabControl pane = _sides[(int)anchor];
            Visibility visibility = pane.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (pane.Visibility == visibility) return;
            pane.Visibility = visibility;
            _splitters[(int)anchor].Visibility = visibility;
            bool shown = visibility == Visibility.Visible;
            switch (anchor)
            {
                case AnchorStyle.Top:
                    RowDefinitions[0].Height = new GridLength(shown ? 150 : 0);
                    break;
                case AnchorStyle.Bottom:
                    RowDefinitions[4].Height = new GridLength(shown ? 150 : 0);
                    break;
                case AnchorStyle.Left:
                    ColumnDefinitions[0].Width = new GridLength(shown ? 220 : 0);
                    break;
                case AnchorStyle.Right:
                    ColumnDefinitions[4].Width = new GridLength(shown ? 220 : 0);
                    break;
            }
        }

        private static DocumentPane FindDocumentPane(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DocumentPane pane = child as DocumentPane;
                if (pane != null) return pane;
                Panel panel = child as Panel;
                if (panel != null)
                {
                    pane = FindDocumentPane(panel);
                    if (pane != null) return pane;
                }
            }
            return null;
        }
    }
}
