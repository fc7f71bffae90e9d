using System;
using System.Collections.ObjectModel;
using Source.BibleData.Resource;

namespace Source.BibleData
{
    /// <summary>
    /// A book of a translation. Code holds only the book number.
    /// </summary>
    [Serializable()]
    public class BibleBook
    {
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public string BookInfoText { get; set; }

        /// <summary>
        /// The TypeName of the BibleBookGroup the book belongs to.
        /// </summary>
        public string GroupTypeName { get; set; }

        public VerseNumber Code { get; set; }
        public int ChapterCount { get; set; }

        /// <summary>
        /// The translation the book belongs to; the verses are read from it.
        /// </summary>
        public BibleInfo Bible { get; set; }

        public BibleBook()
        {
        }

        /// <summary>
        /// Reads the verses of the given chapter (1-based) of this book.
        /// </summary>
        public Collection<VerseText> ReadChapterVerses(int chapter)
        {
            return ReadChapterVerses(new VerseNumber(Code.Book, chapter, null));
        }

        /// <summary>
        /// Reads the verses of the chapter that the code names.
        /// </summary>
        public Collection<VerseText> ReadChapterVerses(VerseNumber chapterCode)
        {
            return BibleManager.ReadChapter(Bible, chapterCode);
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
