/*
 * A window for editing book details, chapter details and the order of chapter text items. It
 * records which objects were changed and writes them only when OK is pressed or the user answers
 * Yes. On load it fills the book list from BookInfo.FindAvailableBooks and fills the language list
 * with neutral cultures sorted by English name. Field edits mark the selected book or chapter as
 * changed. The delete and move buttons change the ChapterTextCollection shown in LbChapterTexts
 * and mark the parent chapter. AskToSaveChanges runs when the window closes and when another book
 * is selected; SaveCurrentChanges writes each pending chapter or book and then empties both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Source.BookData;

namespace Component.BooksTools.DockPanel
{
	/// <summary>
	/// Interaction logic for BooksEditor.xaml
	/// </summary>
	public partial class BooksEditor : Window
	{
		/// <summary>
		/// True only while the Loaded handler fills the lists; AddChangedObject ignores every call
		/// while it is set.
		/// </summary>
		bool _initialising;
		/// <summary>
		/// Books and chapters waiting to be saved; AddChangedObject checks Contains first, so no
		/// object appears twice.
		/// </summary>
		Collection<object> _changedObjects;
		/// <summary>
		/// Its count is checked by AskToSaveChanges, and it is emptied along with the change list;
		/// AddChangedObject removes chapter items from it.
		/// </summary>
		Collection<object> _removedObjects;

		public BooksEditor()
		{
			InitializeComponent();
			Title=Properties.Resources.TitleBooksEditor;
			this.Closing+=BooksEditor_Closing;
			this.Loaded+=BooksEditor_Loaded;
			_changedObjects=new Collection<object>();
			_removedObjects=new Collection<object>();
		}

		void BooksEditor_Loaded(object sender,RoutedEventArgs e)
		{
			_initialising=true;
			Collection<BookInfo> availableBooks=BookInfo.FindAvailableBooks();
			// Both item sources are set while _initialising is true, so change handlers fired by
			// this binding do not mark anything as changed.
			cmbBooks.ItemsSource=availableBooks;
			var cultures=CultureInfo.GetCultures(CultureTypes.NeutralCultures);
			cmbLanguages.ItemsSource=cultures.OrderBy(l => l.EnglishName);
			_initialising=false;
		}
		void BooksEditor_Closing(object sender,CancelEventArgs e)
		{
			// Cancels closing when the user cancels the question about saving changes.
			e.Cancel=AskToSaveChanges();
		}
		/// <summary>
		/// Returns false when nothing is pending, or when the user picks Yes or No. Yes saves only
		/// if a book is selected, and otherwise leaves both lists as they are. No throws away both
		/// lists. Returns true for Cancel or any other result, which stops the window from closing.
		/// </summary>
		bool AskToSaveChanges()
		{
			if(_changedObjects.Count>0||_removedObjects.Count>0)
			{
				switch(MessageBox.Show(this,Properties.Resources.AskToSaveCurrentChanges,Properties.Resources.SaveChangesText,MessageBoxButton.YesNoCancel,MessageBoxImage.Question,MessageBoxResult.Yes))
				{
				case MessageBoxResult.Yes:
					if((cmbBooks.SelectedItem!=null))
					{
						SaveCurrentChanges();
					}
					break;
				case MessageBoxResult.No:
					_changedObjects.Clear();
					_removedObjects.Clear();
					break;
				case MessageBoxResult.Cancel:
				// With YesNoCancel, closing the message box without choosing counts as Cancel, and
				// this branch handles it.
				default:
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The result is not used here, so choosing Cancel keeps the new book selected and keeps
		/// the pending lists.
		/// </summary>
		void cmbBooks_SelectionChanged(object sender,SelectionChangedEventArgs e)
		{
			// Asks for saving changes when selecting another book instead of pressing the Ok-button.
			AskToSaveChanges();
		}
		void SaveCurrentChanges()
		{
			// In _changedObjects one can have BookInfo and BookChapter objects, but not ChapterText ones.
			foreach(var changedObject in _changedObjects)
			{
				// Each object is tested against both types. An object of neither type is skipped,
				// but it is still cleared afterwards.
				var chapter=changedObject as BookChapter;
				if(chapter!=null)
				{
					chapter.SaveChapterInformation();
				}
				var info=changedObject as BookInfo;
				if(info!=null)
				{
					info.UpdateBookInfo();
				}
			}
			_changedObjects.Clear();
			_removedObjects.Clear();
		}
		/// <summary>
		/// The button's Tag holds the ChapterText for its row. The item is removed from the bound
		/// list, and its parent chapter is marked as changed, not the item itself.
		/// </summary>
		void BtnDeleteVerseType_Click(object sender,RoutedEventArgs e)
		{
			var button=sender as Button;
			if(button!=null&&button.Tag!=null)
			{
				var textCollection=LbChapterTexts.ItemsSource as ChapterTextCollection;
				if(textCollection!=null)
				{
					var textItem=button.Tag as ChapterText;
					textCollection.Remove(textItem);
					AddChangedObject(textItem.ParentChapter);
				}
			}
		}
		/// <summary>
		/// The item is removed and put back one place earlier; for example, index 2 in a list of 4
		/// moves to index 1. The first item fails the index&gt;0 check and stays where it is.
		/// </summary>
		void BtnVerseTypeMoveUp_Click(object sender,RoutedEventArgs e)
		{
			var button=sender as Button;
			if(button!=null&&button.Tag!=null)
			{
				var textCollection=LbChapterTexts.ItemsSource as ChapterTextCollection;
				if(textCollection!=null)
				{
					var textItem=button.Tag as ChapterText;
					int index=textCollection.IndexOf(textItem);
					if(index>0&&textCollection.Count>1)
					{
						textCollection.Remove(textItem);
						textCollection.Insert(index-1,textItem);
						AddChangedObject(textItem.ParentChapter);
					}
				}
			}
		}
		/// <summary>
		/// For example, index 1 in a list of 4: after removal 3 items remain, and inserting at 2
		/// puts it just after the item that used to follow it. The last item (index 3) fails the
		/// check.
		/// </summary>
		void BtnVerseTypeMoveDown_Click(object sender,RoutedEventArgs e)
		{
			var button=sender as Button;
			if(button!=null&&button.Tag!=null)
			{
				var textCollection=LbChapterTexts.ItemsSource as ChapterTextCollection;
				if(textCollection!=null)
				{
					var textItem=button.Tag as ChapterText;
					int index=textCollection.IndexOf(textItem);
					if(index<textCollection.Count-1&&textCollection.Count>1)
					{
						textCollection.Remove(textItem);
						textCollection.Insert(index+1,textItem);
						AddChangedObject(textItem.ParentChapter);
					}
				}
			}
		}
		/// <summary>
		/// While _initialising is set, this does nothing. For a chapter, every copy of each of its
		/// text items is removed from both lists, then the chapter is added once.
		/// </summary>
		void AddChangedObject(object changedObject)
		{
			if(_initialising)
				return;
			// If a chapter is changed, there's no need to process it's items, vhey equal the latter.
			var chapter=changedObject as BookChapter;
			if(chapter!=null)
			{
				foreach(var item in chapter.TextItems)
				{
					// Changes to a chapter's items needn't be remebered in _changedObjects, since that list contains parent chapter items.
					while(_changedObjects.Contains(item))
					{
						_changedObjects.Remove(item);
					}
					// If item is added while the chapter was earlier deleted, it isn't deleted at all.
					while(_removedObjects.Contains(item))
					{
						_removedObjects.Remove(item);
					}
				}
			}
			if(!_changedObjects.Contains(changedObject))
			{
				_changedObjects.Add(changedObject);
			}
		}
		/// <summary>
		/// The lists are empty once the save finishes, so the Closing handler that Close triggers
		/// shows no question.
		/// </summary>
		void _btnOK_Click(object sender,RoutedEventArgs e)
		{
			SaveCurrentChanges();
			Close();
		}
		/// <summary>
		/// Close triggers BooksEditor_Closing, so any pending changes still lead to the save
		/// question.
		/// </summary>
		void btnClose_Click(object sender,RoutedEventArgs e)
		{
			Close();
		}
		void BookInfo_TextChanged(object sender,DataTransferEventArgs e)
		{
			// A change to a book field marks the book currently selected in cmbBooks.
			AddChangedObject(cmbBooks.SelectedItem);
		}
		void cmbLanguages_SelectionChanged(object sender,DataTransferEventArgs e)
		{
			AddChangedObject(cmbBooks.SelectedItem);
		}
		void ChapterInfo_TextChanged(object sender,DataTransferEventArgs e)
		{
			// A change to a chapter field marks the chapter currently selected in cmbChapters.
			AddChangedObject(cmbChapters.SelectedItem);
		}
		void ComboBox_SelectionChanged(object sender,DataTransferEventArgs e)
		{
			AddChangedObject(cmbChapters.SelectedItem);
		}
	}
}
