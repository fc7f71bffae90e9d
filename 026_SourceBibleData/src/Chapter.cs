using System;
using System.Collections.ObjectModel;

namespace Source.BibleData
{
    /// <summary>
    /// Chapter of the Bible contains verses
    /// </summary>
    [Serializable()]
    public class Chapter
    {
        private VerseNumber _code;
        /// <summary>
        /// Full code of the verse, i.e. book number,
        /// chapter number and verse number
        /// </summary>
        public VerseNumber Code
        {
            get { return _code; }
            set { _code = value; }
        }
        private int _chapterNumber;
        public int ChapterNumber
        {
            get { return _chapterNumber; }
        }
        private BibleBook _bibleBook;
        public BibleBook BibleBook
        {
            get { return _bibleBook; }
        }
        public string TranslationCode
        {
            get { return _bibleBook.Bible.Code; }
        }
        public string TranslationName
        {
            get { return _bibleBook.Bible.Name; }
        }
        /// <summary>
        /// Stays null until Verses or ReadVerses loads it, so the verses are read only on first
        /// use.
        /// </summary>
        private Collection<VerseText> _verses;
        public Collection<VerseText> Verses
        {
            get
            {
                // If no book is set the read does nothing and Verses keeps returning null.
                if ( _verses == null )
                {
                    ReadVerses();
                }
                return _verses;
            }
        }

        /// <summary>
        /// Leaves the code, book and verses unset, so TranslationCode and TranslationName throw
        /// until a book is given.
        /// </summary>
        public Chapter()
        {
        }

        /// <summary>
        /// Constructs chapter with default properties.
        /// </summary>
        /// <param name="code">The code</param>
        public Chapter( VerseNumber code, BibleBook bibleBook )
        {
            _bibleBook = bibleBook;
            _verses = null;
            _code = code;
            // Code.Chapter must hold a value, otherwise reading Value throws.
            _chapterNumber = code.Chapter.Value;
        }

        /// <summary>
        /// Constructs chapter with default properties.
        /// </summary>
        /// <param name="code">The code</param>
        public Chapter( Collection<VerseText> verses, VerseNumber code, BibleBook bibleBook )
        {
            _bibleBook = bibleBook;
            // Verses given here are used as they are and never reread from the book.
            _verses = verses;
            _code = code;
            _chapterNumber = code.Chapter.Value;
        }

        public Collection<VerseText> ReadVerses()
        {
            // Reads only once: a loaded list, even an empty one, is never reread.
            if ( _verses == null && BibleBook != null )
                _verses = BibleBook.ReadChapterVerses( _code );
            return _verses;
        }
    }
}
