using System;
using Source.BibleData;

namespace Bible.Module.Common.Controls
{
    public delegate void SearchResultsEventHandler(object sender, SearchResultsEventArgs e);

    /// <summary>
    /// The results of a search, with what was searched for and where they are to be shown.
    /// </summary>
    public class SearchResultsEventArgs : EventArgs
    {
        public SearchResultsEventArgs(SearchResult searchResults, int panelIndex, string phrase, BibleInfo bible)
        {
            SearchResults = searchResults;
            PanelIndex = panelIndex;
            Phrase = phrase;
            Bible = bible;
        }

        public SearchResult SearchResults { get; private set; }

        /// <summary>
        /// The result panel (zero-based) chosen in the search dialog.
        /// </summary>
        public int PanelIndex { get; private set; }
        public string Phrase { get; private set; }

        /// <summary>
        /// The Bible that was searched.
        /// </summary>
        public BibleInfo Bible { get; private set; }
    }

    /// <summary>
    /// Passes search results from a search page to every component that shows them.
    /// </summary>
    public static class MessengerSearchResults
    {
        public static event SearchResultsEventHandler Results;

        public static void SendSearchResults(object sender, SearchResult searchResults, int panelIndex, string phrase, BibleInfo bible)
        {
            if (Results != null)
                Results(sender, new SearchResultsEventArgs(searchResults, panelIndex, phrase, bible));
        }
    }
}
