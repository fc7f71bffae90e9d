/*
 * Holds one book's metadata, stored as a .bk file, and hands all reading and writing to
 * BookManager. Chapters load lazily on first access. A static cache of the books found under the
 * application root's Books folder is shared by every instance; saving a book that has no path
 * clears it, so the next FindAvailableBooks rescans.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Bible.Common;
using Source.BookData.Data;

namespace Source.BookData
{
	public class BookInfo
	{
		private const string GLOBALBOOKSFOLDER = "Books";

		private BookChapterCollection _chapters;

		public string Title { get; set; }
		public string Subtitle { get; set; }
		public string ShortName { get; set; }
		public string Language { get; set; }
		public string Authors { get; set; }
		public string Publisher { get; set; }
		public string PublishedDate { get; set; }
		public string Copyright { get; set; }
		public string DisplayPath { get; set; }

		public BookChapterCollection Chapters
		{
			get
			{
				// Loads on first access only; later reads return the same collection.
				if (_chapters == null)
				{
					GetAllChapters();
				}
				return _chapters;
			}
		}

		public string SourcePath { get; private set; }


		public BookInfo() { }
		public BookInfo(string sourcePath)
		{
			SourcePath = sourcePath;
		}

		public void SaveBookInfo()
		{
			if (string.IsNullOrEmpty(SourcePath))
			{
				// A book without a path gets one from ShortName, e.g. "abc" becomes
				// root/Books/abc.bk. Clearing the cache lets the next scan include it.
				SourcePath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBOOKSFOLDER, ShortName + ".bk");
				_cahedBookList.Clear();
			}

			BookManager.SaveBookInfo(this);
		}
		public void UpdateBookInfo()
		{
			BookManager.SaveBookInfo(this);
		}

		private void GetAllChapters()
		{
			// The empty collection is assigned before BookManager.GetAllChapters runs for this
			// book.
			_chapters = new BookChapterCollection(this);
			BookManager.GetAllChapters(this);
		}

		public void DeleteBookChapter(Guid chapterId)
		{
			// Reading Chapters here forces the load, so _chapters is set on the next line.
			var bookChapter = Chapters.FirstOrDefault(c => c.Id.Equals(chapterId));
			_chapters.Remove(bookChapter);
			BookManager.DeleteBookChapter(SourcePath, chapterId);
		}
		public static void SaveBookChapter(BookChapter bookChapter)
		{
			BookManager.SaveBookChapter(bookChapter);
		}

		public static void UpdateBookChapter(BookChapter bookChapter)
		{
			BookManager.SaveBookChapter(bookChapter);
		}

		public static Collection<BookInfo> FindAvailableBooks()
		{
			// An empty cache counts as not loaded, so if the folder holds no books, every call
			// rescans it.
			if (_cahedBookList.Count() == 0)
			{
				_cahedBookList = BookManager.FindAvailableBooks(new Collection<string>
				                                                	{
				                                                		Path.Combine(
				                                                			CommonFunctions.GetApplicationRootFolder(),
				                                                			GLOBALBOOKSFOLDER)
				                                                	});
			}
			return _cahedBookList;
		}

		public static void DeleteSourceFile(string name)
		{
			BookManager.DeleteSourceFile(new Collection<string>
			{
				Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBOOKSFOLDER)
			}, name);
		}

		public static Collection<ChapterText> Search(BookSearchParameters searchParam)
		{
			return BookManager.Search(searchParam);
		}

		private static Collection<BookInfo> _cahedBookList = new Collection<BookInfo>();
		public static BookInfo GetBookByShortName(string bookCode)
		{
			// Searches only the cache, ignoring case, so it returns null until FindAvailableBooks
			// has filled it.
			return _cahedBookList.FirstOrDefault(b => b.ShortName.Equals(bookCode, StringComparison.OrdinalIgnoreCase));
		}
	}
}
