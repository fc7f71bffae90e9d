using System.Collections.ObjectModel;

namespace Source.BookData
{
    /// <summary>
    /// A sublcass of ObservableCollection for a collection of ChapterText objects.
    /// </summary>
    public class ChapterTextCollection : ObservableCollection<ChapterText>
    {
        private BookChapter _parent;

        public ChapterTextCollection(BookChapter parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// "new" hides Add instead of overriding it, so calls made through a base-class reference
        /// do not set ParentChapter.
        /// </summary>
        public new void Add(ChapterText item)
        {
            item.ParentChapter = this._parent;
            base.Add(item);
        }

    }
}
