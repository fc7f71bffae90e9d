using System.Collections.ObjectModel;

namespace Bible.Module.Common.Controls
{
    /// <summary>
    /// The outcome of one search.
    /// </summary>
    public class SearchResult
    {
        public SearchResult()
        {
            SearchResults = new Collection<SearchResultItem>();
        }

        public Collection<SearchResultItem> SearchResults { get; private set; }

        /// <summary>
        /// A regular expression that selects the found words in a result's text.
        /// </summary>
        public string RegExSelectFoundWords { get; set; }
        public bool IsSearchCaseSensitive { get; set; }

        /// <summary>
        /// False when the search failed.
        /// </summary>
        public bool IsResultSuccess { get; set; }
    }
}
