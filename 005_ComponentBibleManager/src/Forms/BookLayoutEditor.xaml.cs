/*
 * Lets the user edit custom book layouts on deep copies, so the caller's layouts change only when
 * OK is pressed. Setting CustomGroups copies each layout and fills the layout combo box, and
 * setting Bible fills the book list and lets book entries show that translation's full names.
 * Every edit changes the selected layout's Group tree and then rebuilds the whole TreeView through
 * RefreshTree. Each tree item's Tag points back at its Group, so a tree selection maps to the
 * data. Set CustomGroups before any button is used, since the handlers read _workingGroups and the
 * selected layout.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Component.BibleManager.Data;
using Component.BibleManager.DockPanel;
using Source.BibleData;

namespace Component.BibleManager.Forms
{
    /// <summary>
    /// Edits the custom book layouts: each layout (CustomGroupInformation) holds a tree of named
    /// groups and books (Group). The editor works on a copy; OK puts the copy into CustomGroups.
    /// </summary>
    public partial class BookLayoutEditor : Window
    {
        /// <summary>
        /// The caller's collection; only OK touches it, by replacing its contents.
        /// </summary>
        private ObservableCollection<CustomGroupInformation> _customGroups;
        /// <summary>
        /// Deep copies that every edit works on; they are bound to the layout combo box.
        /// </summary>
        private ObservableCollection<CustomGroupInformation> _workingGroups;
        private BibleInfo _bible;

        public BookLayoutEditor()
        {
            InitializeComponent();
        }

        public ObservableCollection<CustomGroupInformation> CustomGroups
        {
            get { return _customGroups; }
            set
            {
                _customGroups = value;
                // Copies are made so that closing without OK leaves the caller's layouts and their
                // Group trees as they were.
                _workingGroups = new ObservableCollection<CustomGroupInformation>(value.Select(CopyOf));
                _cmbLayouts.ItemsSource = _workingGroups;
                // Selecting the first layout raises SelectionChanged, which draws its tree; with
                // no layouts the tree stays empty.
                _cmbLayouts.SelectedIndex = _workingGroups.Count > 0 ? 0 : -1;
            }
        }

        /// <summary>
        /// The translation whose books are offered; null when none is selected.
        /// </summary>
        public BibleInfo Bible
        {
            get { return _bible; }
            set
            {
                _bible = value;
                // Without a translation the book list is empty and book entries keep their stored
                // code text as their header.
                _lstBooks.ItemsSource = value != null ? value.BibleBooks : null;
                // Rebuilt so that book entries take their names from the new translation.
                RefreshTree(null);
            }
        }

        private CustomGroupInformation CurrentLayout
        {
            get { return _cmbLayouts.SelectedItem as CustomGroupInformation; }
        }

        private Group SelectedEntry
        {
            get
            {
                var item = _tvLayout.SelectedItem as TreeViewItem;
                return item != null ? item.Tag as Group : null;
            }
        }

        /// <summary>
        /// New groups and books go into the selected group, or at the top of the layout.
        /// </summary>
        private Collection<Group> TargetItems
        {
            get
            {
                var entry = SelectedEntry;
                // A book cannot hold entries, so with a book (or nothing) selected new items go to
                // the top level. Callers check CurrentLayout first, as it is read here without a
                // null check.
                if (entry != null && entry.GroupItemType == GroupItemType.Group)
                    return entry.SubItems;
                return CurrentLayout.BibleManagerGroups;
            }
        }

        private void _cmbLayouts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshTree(null);
        }

        private void _btnNewLayout_Click(object sender, RoutedEventArgs e)
        {
            // The number comes from the count: with two layouts the new one is named "Layout 3".
            var layout = new CustomGroupInformation { GroupName = "Layout " + (_workingGroups.Count + 1) };
            _workingGroups.Add(layout);
            // Selecting it raises SelectionChanged, which shows its empty tree.
            _cmbLayouts.SelectedItem = layout;
        }

        private void _btnRemoveLayout_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentLayout != null)
            {
                _workingGroups.Remove(CurrentLayout);
                // Falls back to the first remaining layout, or to no selection.
                _cmbLayouts.SelectedIndex = _workingGroups.Count > 0 ? 0 : -1;
            }
        }

        private void _btnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentLayout != null && !string.IsNullOrEmpty(_txtGroupName.Text))
            {
                var group = new Group { GroupItemType = GroupItemType.Group, Value = _txtGroupName.Text };
                // RefreshTree selects the new group, so a further Add Group nests inside it.
                TargetItems.Add(group);
                RefreshTree(group);
            }
        }

        private void _btnRenameGroup_Click(object sender, RoutedEventArgs e)
        {
            var entry = SelectedEntry;
            if (entry != null && entry.GroupItemType == GroupItemType.Group && !string.IsNullOrEmpty(_txtGroupName.Text))
            {
                entry.Value = _txtGroupName.Text;
                RefreshTree(entry);
            }
        }

        private void _btnAddBooks_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentLayout != null)
            {
                var target = TargetItems;
                var selectedGroup = SelectedEntry;
                // Books are added in book-code order, not in the order they were clicked: picking
                // books 3 then 1 adds 1, then 3.
                foreach (var book in _lstBooks.SelectedItems.Cast<BibleBook>().OrderBy(b => b.Code.Book))
                {
                    target.Add(new Group { GroupItemType = GroupItemType.BibleBook, Value = book.Code.ToString() });
                }
                // Reselects the group that was selected before, so further additions keep going
                // into it.
                RefreshTree(selectedGroup);
            }
        }

        private void _btnRemoveItem_Click(object sender, RoutedEventArgs e)
        {
            var entry = SelectedEntry;
            if (entry != null)
            {
                // Removes the entry with all its sub-entries, wherever it sits in the tree.
                RemoveEntry(CurrentLayout.BibleManagerGroups, entry);
                RefreshTree(null);
            }
        }

        private void _tvLayout_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var entry = SelectedEntry;
            // Only a group's name is loaded into the text box, ready for Rename.
            if (entry != null && entry.GroupItemType == GroupItemType.Group)
                _txtGroupName.Text = entry.Value;
        }

        private void _btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The caller's collection object keeps its identity; only its contents become the
            // working copies.
            _customGroups.Clear();
            foreach (var layout in _workingGroups)
            {
                _customGroups.Add(layout);
            }
            DialogResult = true;
        }

        /// <summary>
        /// Depth-first search: Any stops at the first subtree where the entry was removed. The
        /// result is false when the entry is not found. Group does not override Equals, so the
        /// match is by reference.
        /// </summary>
        private static bool RemoveEntry(Collection<Group> items, Group entry)
        {
            if (items.Remove(entry))
                return true;
            return items.Any(g => RemoveEntry(g.SubItems, entry));
        }

        private void RefreshTree(Group toSelect)
        {
            // The whole tree is rebuilt, so every item comes back expanded.
            _tvLayout.Items.Clear();
            if (CurrentLayout != null)
                AddTreeItems(CurrentLayout.BibleManagerGroups, _tvLayout.Items, toSelect);
        }

        private void AddTreeItems(Collection<Group> groups, ItemCollection treeItems, Group toSelect)
        {
            foreach (var group in groups)
            {
                var item = new TreeViewItem { Tag = group, IsExpanded = true, Header = group.Value };
                if (group.GroupItemType == GroupItemType.BibleBook && _bible != null)
                {
                    // Books are stored by code; the translation gives them their names.
                    var book = _bible.BibleBooks.FirstOrDefault(b => b.Code.ToString().Equals(group.Value));
                    if (book != null)
                        item.Header = book.FullName;
                }
                treeItems.Add(item);
                // Children are built before the selection is set, so a selected group already
                // shows its sub-entries.
                AddTreeItems(group.SubItems, item.Items, toSelect);
                // A reference comparison, so this works only with the Group object that is in the
                // working tree.
                if (group == toSelect)
                    item.IsSelected = true;
            }
        }

        private static CustomGroupInformation CopyOf(CustomGroupInformation layout)
        {
            // Recursion through CopyOf(Group) copies the whole tree, so editing a copy never
            // changes the caller's Group objects.
            var copy = new CustomGroupInformation { GroupName = layout.GroupName, LanguageFilter = layout.LanguageFilter };
            foreach (var group in layout.BibleManagerGroups)
            {
                copy.BibleManagerGroups.Add(CopyOf(group));
            }
            return copy;
        }

        /// <summary>
        /// Recursive copy, e.g. a group holding two books gives a new group with two new book
        /// entries.
        /// </summary>
        private static Group CopyOf(Group group)
        {
            var copy = new Group { GroupItemType = group.GroupItemType, Value = group.Value };
            foreach (var subItem in group.SubItems)
            {
                copy.SubItems.Add(CopyOf(subItem));
            }
            return copy;
        }
    }
}
