using System;
using Source.BookData.Data;

namespace Source.BookData
{
    /// <summary>
    /// A chapter of a book with its text items.
    /// </summary>
    public class BookChapter
    {
        private ChapterTextCollection _textItems;

        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string ChapterSummary { get; set; }
        public string ChapterAuthors { get; set; }
        public int StartingPageNo { get; set; }
        public int SequenceNo { get; set; }

        public BookInfo ParentBook { get; set; }

        /// <summary>
        /// A new chapter (empty Id) starts with an empty collection; a stored one reads its
        /// sections from the book file on first use.
        /// </summary>
        public ChapterTextCollection TextItems
        {
            get
            {
                if (_textItems == null)
                {
                    if (Id == Guid.Empty)
                    {
                        _textItems = new ChapterTextCollection(this);
                    }
                    else
                    {
                        _textItems = BookManager.ReadChapterSections(this);
                    }
                }
                return _textItems;
            }
        }

        public BookChapter() { }
        public BookChapter(Guid id)
        {
            Id = id;
        }

        public void SaveChapterInformation()
        {
            BookManager.SaveBookChapter(this);
        }
    }
}
