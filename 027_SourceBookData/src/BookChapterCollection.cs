using System.Collections.ObjectModel;

namespace Source.BookData
{
    /// <summary>
    /// A sublcass of ObservableCollection for a collection of BookChapter objects.
    /// </summary>
    public class BookChapterCollection : ObservableCollection<BookChapter>
    {
        private BookInfo _parent;
        public BookChapterCollection(BookInfo parent)
            : base()
        {
            this._parent = parent;
        }

        /// <summary>
        /// "new" hides Add instead of overriding it, so calls made through an ObservableCollection
        /// or Collection reference do not set ParentBook.
        /// </summary>
        public new void Add(BookChapter item)
        {
            item.ParentBook = this._parent;
            base.Add(item);
        }
    }
}
