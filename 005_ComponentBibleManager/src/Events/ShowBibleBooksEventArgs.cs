/*
 * Carries a book and a verse code from the books explorer when it asks to show an item; both are
 * set only at construction and stay null from the parameterless constructor.
 */
using Source.BibleData;

namespace Component.BibleManager.Events
{
    public class ShowBibleBooksEventArgs
    {
        public BibleBook BibleBookInfo
        { get; private set; }

        public VerseNumber CurrentCode
        { get; private set; }

        public ShowBibleBooksEventArgs()
            : base()
        { }

        public ShowBibleBooksEventArgs(BibleBook bibleBookInfo, VerseNumber currentCode)
            : this()
        {
            BibleBookInfo = bibleBookInfo;
            CurrentCode = currentCode;
        }
    }
}
