/*
 * Builds a tree view of a Bible's books and chapters and keeps it in step with the chosen
 * grouping. The grouping can be flat, by the Bible's own book groups or testament names, or by a
 * user-defined layout held in the explorer configuration. Setting the configuration or the current
 * Bible calls ShowBibleBooksWithConfiguredGroupping. That method waits on a ManualResetEvent and
 * then queues the rebuild on the dispatcher at background priority. Each rebuild refills the bound
 * BibleNodes collection and ticks the matching menu item, which also writes the group name back
 * into the configuration. Double-clicking a chapter raises ShowibleItem, and SelectNode selects a
 * given chapter and expands the path down to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Bible.Common;
using Component.BibleManager.Data;
using Component.BibleManager.Events;
using Component.BibleManager.Forms;
using Source.BibleData;

namespace Component.BibleManager.DockPanel
{
	public partial class BibleBooksExplorer
	{
		/// <summary>
		/// Raised only for chapter nodes; the book argument comes from a FirstOrDefault lookup, so
		/// it can be null when no book's number matches.
		/// </summary>
		public event ShowBibleBooksEventHandler ShowBibleItem;

		/// <summary>
		/// Supplies the user-defined groups and the selected group name; CheckMenuItemForGroupName
		/// writes that name back whenever a menu item is ticked.
		/// </summary>
		private ExplorerConfiguration _explorerConfiguration;
		private BibleInfo _currentBible;
		/// <summary>
		/// Icons for section, book and chapter nodes; they are loaded once in the constructor and
		/// shared by every node built.
		/// </summary>
		private BitmapImage _bibleSection;
		private BitmapImage _bibleBook;
		private BitmapImage _bibleChapter;

		/// <summary>
		/// Root nodes bound as the tree's ItemsSource; rebuilds clear and refill this same
		/// instance, so the binding set in the constructor stays valid.
		/// </summary>
		private ObservableCollection<BibleNode> BibleNodes { get; set; }

		/// <summary>
		/// Null until a Bible is set, and every tree builder checks this before reading books.
		/// </summary>
		private Collection<BibleBook> BibleBooks
        {
            get
            {
                if (_currentBible != null) return _currentBible.BibleBooks;

                return null;
            }
        }

    	/// <summary>
    	/// Assigning a Bible rebuilds the tree at once, with the configured group name or, before
    	/// any configuration exists, with "" (no grouping).
    	/// </summary>
    	internal BibleInfo CurrentBible
    	{
    		get { return _currentBible; }
    		set
    		{
    			_currentBible = value;
				if (_explorerConfiguration != null)
				{
					ShowBibleBooksWithConfiguredGroupping(_explorerConfiguration.GroupNameToShow);
				}
				else
				{
					ShowBibleBooksWithConfiguredGroupping("");
				}
    		}
    	}

		/// <summary>
		/// Starts signalled so the first rebuild does not wait; a queued rebuild resets it while it
		/// runs and sets it again in its finally block.
		/// </summary>
		private ManualResetEvent _bookShowingThread = new ManualResetEvent(true);

		public BibleBooksExplorer()
		{
            InitializeComponent();
			// These tags are the names the rebuild switch and CheckMenuItemForGroupName compare
			// against, tying the two fixed menu items to the built-in modes.
			_btnMenuHideGroups.Tag = "NOGROUPS";
			_btnMenuDefaultGroups.Tag = "DEFAULTGROUPS";

            BibleNodes = new ObservableCollection<BibleNode>();
			_tvBibleBooks.ItemsSource = BibleNodes;
			_bibleSection = CommonFunctions.GetImage(Properties.Resources.Folder16);
			_bibleBook = CommonFunctions.GetImage(Properties.Resources.Book16);
			_bibleChapter = CommonFunctions.GetImage(Properties.Resources.list_keys);
		}

		/// <summary>
		/// Ignores null; otherwise marks the first matching chapter node selected and expands every
		/// ancestor of it.
		/// </summary>
		internal void SelectNode(VerseNumber verseNumber)
		{
			if (verseNumber != null)
			{
				ExpandParentItems(verseNumber, _tvBibleBooks.ItemsSource as IEnumerable<BibleNode>);
				_tvBibleBooks.BringIntoView();
			}
		}

		/// <summary>
		/// Depth-first search over the nodes. It returns true at the first node for which the
		/// target's IsTheSameChapter succeeds, and each caller on the way back up expands its own
		/// node, so the whole path opens. Returns false for null input or when nothing matches.
		/// </summary>
		private bool ExpandParentItems(VerseNumber node, IEnumerable<BibleNode> currentCollectiBranch)
		{
			if (node != null && currentCollectiBranch != null)
			{
				foreach (BibleNode treeViewItem in currentCollectiBranch)
				{
					if (node.IsTheSameChapter(treeViewItem.VerseCode))
					{
						treeViewItem.IsSelected = true;
						treeViewItem.IsExpanded = true;
						return true;
					}

					if (ExpandParentItems(node, treeViewItem.Children))
					{
						treeViewItem.IsExpanded = true;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Expands all descendants of each root through ExpandAllTreeViewItems, which skips the
		/// node it is given, then expands the root itself.
		/// </summary>
		private void _btnOpenAll_Click(object sender, RoutedEventArgs e)
		{
			for (int i = 0; i < _tvBibleBooks.Items.Count; i++)
			{
				var item = _tvBibleBooks.Items[i] as BibleNode;
				if (item != null)
				{
					ExpandAllTreeViewItems(item, true);
					item.IsExpanded = true;
				}
			}
		}

		private void _btnCloseAll_Click(object sender, RoutedEventArgs e)
		{
			for (int i = 0; i < _tvBibleBooks.Items.Count; i++)
			{
				var item = _tvBibleBooks.Items[i] as BibleNode;
				if (item != null)
				{
					ExpandAllTreeViewItems(item, false);
					item.IsExpanded = false;
				}
			}
		}

		/// <summary>
		/// Group and book nodes are ignored; only a node whose verse code is a chapter raises the
		/// event, with its book found by book number.
		/// </summary>
		private void _tvBibleBooks_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ShowBibleItem != null && _tvBibleBooks.SelectedItem != null)
			{
				var selectedNode = _tvBibleBooks.SelectedItem as BibleNode;
				if (selectedNode != null && selectedNode.VerseCode != null && selectedNode.VerseCode.IsChapter())
				{
					if (ShowBibleItem != null)
					{
						var bibleBook = BibleBooks.FirstOrDefault(b => b.Code.Book.Value == selectedNode.VerseCode.Book.Value);
						ShowBibleItem(this, new ShowBibleBooksEventArgs(bibleBook, selectedNode.VerseCode));
					}
				}
			}
		}

		private void _btnShowGroups_Click(object sender, RoutedEventArgs e)
		{
			// Removes the group items added by an earlier opening and keeps the first two and the
			// last two items. For example, with 7 items it removes indexes 4, 3 and 2, leaving 4.
			// Counting downward keeps the remaining indexes valid during removal.
			int cnt = _groupSelectContextMenu.Items.Count;
			for (int i = cnt - 3; i >= 2; i--)
			{
				_groupSelectContextMenu.Items.RemoveAt(i);
			}

			var cultureName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			// Offers only groups with no language filter or a filter equal to the UI culture's
			// two-letter code.
			var bibleGroupsForOpenedBible = _explorerConfiguration.BibleManagerGroups.Where(g => string.IsNullOrEmpty(g.LanguageFilter) || g.LanguageFilter.Equals(cultureName));
			if (bibleGroupsForOpenedBible != null && bibleGroupsForOpenedBible.Count() > 0)
			{
				// The separator and then the group items are inserted after the first two fixed
				// items. Each group item is tagged with its name so GroupSelection_Click can pass
				// that name on.
				var targetIndex = 2;
				var separator = new Separator();
				_groupSelectContextMenu.Items.Insert(targetIndex, separator);
				targetIndex++;
				foreach (var bibleGroup in bibleGroupsForOpenedBible)
				{
					var newItem = new MenuItem();
					newItem.Header = bibleGroup.GroupName;
					newItem.Tag = bibleGroup.GroupName;
					newItem.IsChecked = bibleGroup.GroupName.Equals(_explorerConfiguration.GroupNameToShow);
					newItem.Click += GroupSelection_Click;
					_groupSelectContextMenu.Items.Insert(targetIndex, newItem);
					targetIndex++;
				}
			}

			(sender as Button).ContextMenu.IsEnabled = true;
			(sender as Button).ContextMenu.PlacementTarget = sender as Button;
			(sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
			(sender as Button).ContextMenu.IsOpen = true;
		}

		/// <summary>
		/// Scrolls a newly selected item into view, for example one selected deep in the tree by
		/// SelectNode.
		/// </summary>
		private void _tvBibleBooks_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem item = e.OriginalSource as TreeViewItem;
			if (item != null)
			{
				item.BringIntoView();
			}
		}

		/// <summary>
		/// Rebuilds the tree using the clicked item's tag as the group name; does nothing before a
		/// configuration is set.
		/// </summary>
		private void GroupSelection_Click(object sender, RoutedEventArgs e)
		{
			var item = (sender as Control);
			if (_explorerConfiguration != null && item.Tag is string)
			{
				ShowBibleBooksWithConfiguredGroupping((string)item.Tag);
			}
		}

		/// <summary>
		/// When the dialog is accepted, rebuilds with the current group name so the shown layout is
		/// refreshed.
		/// </summary>
		private void EditBookLayout_Click(object sender, RoutedEventArgs e)
		{
			var editor = new BookLayoutEditor {Owner = Window.GetWindow(this), CustomGroups = _explorerConfiguration.BibleManagerGroups, Bible = _currentBible};

			var dialogResult = editor.ShowDialog();
			if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
			{
				ShowBibleBooksWithConfiguredGroupping(_explorerConfiguration.GroupNameToShow);
			}
		}

		/// <summary>
		/// Stores both values before the rebuild, so a single rebuild sees the new configuration
		/// and the new Bible together.
		/// </summary>
		internal void SetExplorerConfiguration(ExplorerConfiguration explorerConfiguration, BibleInfo bibleInfo)
		{
			_explorerConfiguration = explorerConfiguration;
			_currentBible = bibleInfo;
			ShowBibleBooksWithConfiguredGroupping(explorerConfiguration.GroupNameToShow);
		}

		private void ShowBibleBooksWithConfiguredGroupping(string groupName)
		{
			// Waits at most ten seconds for any running rebuild to signal; the result is ignored,
			// so this call goes ahead after a timeout.
			_bookShowingThread.WaitOne(10000);

			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background
						  , new Action(() =>
						  {
						  	try
						  	{
						  		Mouse.OverrideCursor = Cursors.Wait;
						  		// The reset happens inside the queued action, so the event is
						  		// unsignalled only while a rebuild is actually running.
						  		_bookShowingThread.Reset();
						  		switch (groupName)
						  		{
						  			// An empty name, as passed when no configuration is set, or no
						  			// name yet (a new configuration) means no grouping.
						  			case null:
						  			case "":
						  			case "NOGROUPS":
						  				ShowBibleBooksNoGrouping();
						  				CheckMenuItemForGroupName("NOGROUPS");
						  				break;
						  			case "DEFAULTGROUPS":
						  				AddGrouppedNodes();
						  				CheckMenuItemForGroupName("DEFAULTGROUPS");
						  				break;
						  			default:
						  				// A user-defined group name rebuilds from that group's
						  				// items, and an unknown name falls back to default
						  				// grouping. With no configuration, or an empty group list,
						  				// the tree is left as it was and no menu item is ticked.
						  				if (_explorerConfiguration != null && _explorerConfiguration.BibleManagerGroups.Count > 0)
						  				{
						  					var group = _explorerConfiguration.BibleManagerGroups.FirstOrDefault(g => g.GroupName.Equals(groupName));
						  					if (group != null)
						  					{
						  						BibleNodes.Clear();
						  						AddGroupsAndItems(group.BibleManagerGroups, BibleNodes);
						  						CheckMenuItemForGroupName(groupName);
						  					}
						  					else
						  					{
						  						goto case "DEFAULTGROUPS";
						  					}
						  				}
						  				break;
						  		}

						  		// Open-all and close-all are only enabled when the tree has at
						  		// least one root node.
						  		if (BibleNodes.Count == 0)
						  		{
						  			_btnCloseAll.IsEnabled = false;
						  			_btnOpenAll.IsEnabled = false;
						  		}
						  		else
						  		{
						  			_btnCloseAll.IsEnabled = true;
						  			_btnOpenAll.IsEnabled = true;
						  		}
						  	}
						  	finally
						  	{
						  		Mouse.OverrideCursor = null;
						  		_bookShowingThread.Set();	
						  	}
						  }));
		}

		/// <summary>
		/// Adds one root node per book, in the order of the Bible's book collection.
		/// </summary>
		private void ShowBibleBooksNoGrouping()
		{
			BibleNodes.Clear();
			if (BibleBooks != null)
			{
				foreach (var bibleBook in BibleBooks)
				{
					AddBookToNode(BibleNodes, bibleBook, bibleBook.ChapterCount);
				}
			}
		}

		/// <summary>
		/// If the Bible defines book groups, books are matched to each group by GroupTypeName and
		/// TypeName, and groups left empty are dropped. Otherwise up to three sections are built
		/// from the testament and apocrypha names, and these are added even when no book belongs to
		/// them.
		/// </summary>
		private void AddGrouppedNodes()
		{
			BibleNodes.Clear();
			if (BibleBooks != null)
			{
				BibleNode treeViewItem;
				if (_currentBible.BibleBookGroups != null && _currentBible.BibleBookGroups.Count > 0)
				{
					foreach (var item in _currentBible.BibleBookGroups)
					{
						treeViewItem = new BibleNode(null, item.Name, _bibleSection);
						var booksForGroup = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName) && b.GroupTypeName.Equals(item.TypeName));
						foreach (var bibleBook in booksForGroup)
						{
							AddBookToNode(treeViewItem.Children, bibleBook, bibleBook.ChapterCount);
						}

						if (treeViewItem.Children != null && treeViewItem.Children.Count > 0)
						{
							BibleNodes.Add(treeViewItem);
						}
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(_currentBible.OldTestamentName))
					{
						treeViewItem = new BibleNode(null, _currentBible.OldTestamentName, _bibleSection);
						BibleNodes.Add(treeViewItem);

						var booksForGroup = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName) && b.GroupTypeName.Equals(BibleBookGroup.OldTestamentGroupTypeName));
						foreach (var bibleBook in booksForGroup)
						{
							AddBookToNode(treeViewItem.Children, bibleBook, bibleBook.ChapterCount);
						}
					}

					if (!string.IsNullOrEmpty(_currentBible.NewTestamentName))
					{
						treeViewItem = new BibleNode(null, _currentBible.NewTestamentName, _bibleSection);
						BibleNodes.Add(treeViewItem);
						var booksForGroup = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName) && b.GroupTypeName.Equals(BibleBookGroup.NewTestamentGroupTypeName));
						foreach (var bibleBook in booksForGroup)
						{
							AddBookToNode(treeViewItem.Children, bibleBook, bibleBook.ChapterCount);
						}
					}

					if (!string.IsNullOrEmpty(_currentBible.ApocryphaName))
					{
						treeViewItem = new BibleNode(null, _currentBible.ApocryphaName, _bibleSection);
						BibleNodes.Add(treeViewItem);
						var booksForGroup = BibleBooks.Where(b => !string.IsNullOrEmpty(b.GroupTypeName) && b.GroupTypeName.Equals(BibleBookGroup.ApocryphaGroupTypeName));
						foreach (var bibleBook in booksForGroup)
						{
							AddBookToNode(treeViewItem.Children, bibleBook, bibleBook.ChapterCount);
						}
					}
				}
			}
		}

		/// <summary>
		/// Unticks every menu item, then ticks the ones whose tag equals the name and stores that
		/// name in the configuration. If no tag matches, GroupNameToShow keeps its old value.
		/// </summary>
		private void CheckMenuItemForGroupName(string groupName)
		{
			foreach (var item in _groupSelectContextMenu.Items)
			{
				var mItem = item as MenuItem;
				if (mItem != null)
				{
					mItem.IsChecked = false;
					if (mItem.Tag != null)
					{
						if (mItem.Tag.Equals(groupName))
						{
							mItem.IsChecked = true;
							if (_explorerConfiguration != null)
							{
								_explorerConfiguration.GroupNameToShow = groupName;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds chapter nodes numbered 1 to chapterCount; a book with zero chapters produces no
		/// node and is not added.
		/// </summary>
		private void AddBookToNode(ObservableCollection<BibleNode> groupNodes, BibleBook bibleBook, int chapterCount)
		{
			var bookNode = new BibleNode(bibleBook, _bibleBook);
			for (int i = 0; i < chapterCount; i++)
			{
				var verse = new VerseNumber(bibleBook.Code.Book, (i + 1), null);
				BibleNode chapterNode;
				// Book code 19 is labelled with the Bible's PsalmName instead of ChapterName, so
				// for i = 4 the label is PsalmName followed by 5.
				if (bibleBook.Code.Book == 19)
				{
					chapterNode = new BibleNode(verse, string.Format("{0} {1}", bibleBook.Bible.PsalmName, (i + 1)), _bibleChapter);
				}
				else
				{
					chapterNode = new BibleNode(verse, string.Format("{0} {1}", bibleBook.Bible.ChapterName, (i + 1)), _bibleChapter);
				}
				bookNode.Children.Add(chapterNode);
			}

			if (bookNode.Children.Count > 0)
			{
				groupNodes.Add(bookNode);
			}
		}

		/// <summary>
		/// Walks the layout recursively. Group items become section nodes kept only if something
		/// was added under them. BibleBook items match a book by its code's string form, and items
		/// with no matching book are skipped. Chapter items add nothing.
		/// </summary>
		private void AddGroupsAndItems(Collection<Group> groups, ObservableCollection<BibleNode> treeNodeCollection)
		{
			if (BibleBooks != null)
			{
				foreach (var item in groups)
				{
					BibleNode mTreeViewItem;
					switch (item.GroupItemType)
					{
						case GroupItemType.Group:
							mTreeViewItem = new BibleNode(null, GetNameForParameter(item.Value), _bibleSection);
							AddGroupsAndItems(item.SubItems, mTreeViewItem.Children);
							if (mTreeViewItem.Children.Count > 0)
							{
								treeNodeCollection.Add(mTreeViewItem);
							}

							break;
						case GroupItemType.BibleBook:
							var bibleBook = BibleBooks.FirstOrDefault(b => b.Code.ToString().Equals(item.Value));
							if (bibleBook != null)
							{
								AddBookToNode(treeNodeCollection, bibleBook, bibleBook.ChapterCount);
							}
							break;
						case GroupItemType.Chapter:
							break;
					}
				}
			}
		}

		/// <summary>
		/// The placeholders $OT, $NT and $AP, matched without regard to case, map to the Bible's
		/// section names; any other value is shown as written.
		/// </summary>
		private string GetNameForParameter(string param)
		{
			switch (param.ToUpper())
			{
				case "$OT":
					return _currentBible.OldTestamentName;
				case "$NT":
					return _currentBible.NewTestamentName;
				case "$AP":
					return _currentBible.ApocryphaName;
			}

			return param;
		}

		/// <summary>
		/// Sets every descendant recursively, but not the node passed in, which is why the button
		/// handlers set the root themselves.
		/// </summary>
		private void ExpandAllTreeViewItems(BibleNode treeViewItem, bool expand)
		{
			for (int i = 0; i < treeViewItem.Children.Count; i++)
			{
				var childItem = treeViewItem.Children[i];
				ExpandAllTreeViewItems(childItem, expand);
				childItem.IsExpanded = expand;
			}
		}
	}
}
