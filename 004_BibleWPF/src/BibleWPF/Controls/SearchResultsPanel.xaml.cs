using System.Windows.Controls;
using System.Windows.Input;
using Bible.Common.Actions;
using Bible.Module.Common.Controls;
using Source.BibleData;

namespace BibleWPF.Controls
{
    /// <summary>
    /// A search result panel: the verses found by the last search sent to it. A double-click on a
    /// row opens that verse.
    /// </summary>
    public partial class SearchResultsPanel : UserControl
    {
        private SearchResult _searchResult;

        public SearchResultsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the items of a search result in place of the earlier ones.
        /// </summary>
        public void ShowSearchResult(SearchResult searchResult)
        {
            _searchResult = searchResult;
            _lstResults.ItemsSource = searchResult.SearchResults;
        }

        private void _lstResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SearchResultItem item = _lstResults.SelectedItem as SearchResultItem;
            if (item != null)
            {
                // The found words are selected in the opened text.
                MessengerOpenDocument.Open(this, new OpenBibleDocumentEventArgs(item.ResultLocation, Properties.Resources.SearchDialogTitle, DocumentType.BibleVerse, item.LocationDescription, null, null, null, _searchResult.RegExSelectFoundWords));
            }
        }
    }
}
