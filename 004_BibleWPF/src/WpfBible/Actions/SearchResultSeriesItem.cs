using System.Collections.ObjectModel;
using Bible.Module.Common.Controls;

namespace WpfBible.Actions
{
    /// <summary>
    /// The result items of one search, with the phrase searched for; one series of the search
    /// result graph.
    /// </summary>
    public class SearchResultSeriesItem
    {
        public string Phrase { get; private set; }
        public Collection<SearchResultItem> SearchResults { get; private set; }

        public SearchResultSeriesItem(string phrase, Collection<SearchResultItem> searchResults)
        {
            Phrase = phrase;
            SearchResults = searchResults;
        }
    }
}
