using System;

namespace Source.BookData
{
    /// <summary>
    /// One text item (paragraph, title, ...) of a book chapter.
    /// </summary>
    public class ChapterText : IBookLocalizable
    {
        public Guid Id { get; set; }
        public string Text { get; set; }
        public BookTextType Type { get; set; }
        public int SequenceNo { get; set; }
        public byte[] Data { get; set; }
        public string DataName { get; set; }

        public BookChapter ParentChapter { get; set; }

        /// <summary>
        /// Book short name, the chapter's position in the book and the paragraph number, as
        /// BookLocation reads them; null for a text that belongs to no chapter of a book.
        /// </summary>
        public BookLocation ResourceLocation
        {
            get
            {
                if (ParentChapter == null || ParentChapter.ParentBook == null)
                {
                    return null;
                }
                return new BookLocation(ParentChapter.ParentBook.ShortName,
                    ParentChapter.ParentBook.Chapters.IndexOf(ParentChapter), SequenceNo);
            }
        }

        public ChapterText() { }
        public ChapterText(Guid id)
        {
            Id = id;
        }
    }
}
