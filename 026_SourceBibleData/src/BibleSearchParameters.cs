/*
 * Holds the inputs of a Bible text search: the Bible to search, the text to find, a verse range
 * from From to To, and whether case matters. Each value sits in a private field behind a plain
 * get/set property with no checks, so null values or a reversed range pass through unchanged.
 */
namespace Source.BibleData
{
    /// <summary>
    /// Parameters for searching text in the Bible
    /// </summary>
    public class BibleSearchParameters
    {
        private BibleInfo _theBible;
        public BibleInfo TheBible
        {
            get { return _theBible; }
            set { _theBible = value; }
        }
        private string _findWhat;
        public string FindWhat
        {
            get { return _findWhat; }
            set { _findWhat = value; }
        }
        private VerseNumber _from;
        public VerseNumber From
        {
            get { return _from; }
            set { _from = value; }
        }
        private VerseNumber _to;
        public VerseNumber To
        {
            get { return _to; }
            set { _to = value; }
        }
        private bool _caseSensitiveSearch;
        public bool CaseSensitiveSearch
        {
            get { return _caseSensitiveSearch; }
            set { _caseSensitiveSearch = value; }
        }

        public BibleSearchParameters()
        {
        }

        /// <summary>
        /// Assigns through the properties after the empty constructor runs, keeping every argument
        /// exactly as given, including null.
        /// </summary>
        public BibleSearchParameters( BibleInfo theBible, string findWhat,
            VerseNumber from, VerseNumber to, bool caseSensitiveSearch )
            : this()
        {
            TheBible = theBible;
            FindWhat = findWhat;
            From = from;
            To = to;
            CaseSensitiveSearch = caseSensitiveSearch;
        }
    }
}
