/*
 * Search window that hosts one tab per search control and passes Search and cancel clicks to the
 * control on the selected tab. A combo box lists the result panels and is kept the same length as
 * the SearchResultPanelCount setting through the SettingsBucket change event. Its selected index
 * is what a search control receives when it asks which panel to fill. Results broadcast through
 * MessengerSearchResults are collected as series for the graph button, replaced each time unless
 * the compare box is checked. Closing only hides the window, so its tabs and state stay for the
 * next showing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WpfBible.Actions;
using Bible.Module.Common.Controls;
using Bible.Common.Data;
using System.Collections.ObjectModel;
using Bible.Common.Actions;
using BibleWPF.Properties;

namespace BibleWPF.Controls
{
    /// <summary>
    /// Interaction logic for SearchDialog.xaml
    /// </summary>
    public partial class SearchDialog : Window
    {
        /// <summary>
        /// True from a search click until the control reports SearchFinished. It stops a second
        /// click from overwriting the saved caption with the cancel text.
        /// </summary>
        private bool _inSearch = false;
        private string _cancelText = BibleWPF.Properties.Resources.SearchDialogStopButtonText;
        /// <summary>
        /// Caption of the search button, saved while the button shows CancelText and restored when
        /// the search finishes.
        /// </summary>
        private string _searchButtonText;
        public Collection<SearchResultSeriesItem> _searchResultSeries;

        public String CancelText
        {
            get
            {
                return _cancelText;
            }
            set
            {
                _cancelText = value;
            }
        }

        /// <summary>
        /// Setting a non-empty collection enables the graph button and the compare box. Setting
        /// null or an empty collection leaves them as they were.
        /// </summary>
        private Collection<SearchResultSeriesItem> SearchResultSeries
        {
            get
            {
                return _searchResultSeries;
            }
            set
            {
                _searchResultSeries = value;
                if ((null != _searchResultSeries) && (_searchResultSeries.Count > 0))
                {
                    this._searchResultGraph.IsEnabled = true;
                    this._chkCompareResults.IsEnabled = true;
                }
            }
        }


        public SearchDialog()
        {
            InitializeComponent();
            _searchResultSeries = new Collection<SearchResultSeriesItem>();
            Title = BibleWPF.Properties.Resources.SearchDialogTitle;
            // Removes any tabs declared in markup, so the tab control holds only pages added
            // through AddSearchPage.
            _tcSearch.Items.Clear();
            Closing += new System.ComponentModel.CancelEventHandler(SearchDialog_Closing);
            Closed += new EventHandler(SearchDialog_Closed);
            // Fills the panel combo from the current setting before the window is first shown.
            UpdateResultPanelCount();
            SettingsBucket.DataBucket.SettingsBucketChanged += new SettingsBucketChangedHandler(SettingsBucketBucket_SettingsBucketChanged);
            MessengerSearchResults.Results += new SearchResultsEventHandler(MessengerSearchResults_Results);
        }

        /// <summary>
        /// A null control is ignored. Each added control is wired so that the dialog restores its
        /// button on SearchFinished and answers GetSearchResultPanelNumber with the selected panel.
        /// </summary>
        internal void AddSearchPage(BaseSearchControl searchControl)
        {
            if (null != searchControl)
            {
                TabItem item = new TabItem();
                item.Header = searchControl.TabText;
                item.Content = searchControl;
                searchControl.SearchFinished += new BaseSearchControl.SearchFinishedHandler(searchControl_SearchFinished);
                searchControl.GetSearchResultPanelNumber += new BaseSearchControl.GetSearchResultPanelHandler(searchControl_GetSearchResultPanelNumber);

                _tcSearch.Items.Add(item);
            }
        }

        private void UpdateResultPanelCount()
        {
            // The stored value must be a boxed int for the cast to work. With no setting, one
            // panel is offered.
            if (SettingsBucket.DataBucket.ContainsKey("SearchResultPanelCount"))
            {
                int count = (int)SettingsBucket.DataBucket["SearchResultPanelCount"];
                AddRemoveResultPanelCount(count);
            }
            else
            {
                AddRemoveResultPanelCount(1);
            }
        }

        /// <summary>
        /// Grows or trims the combo to count entries with 1-based panel labels, then keeps the
        /// selection in range. Example: with 1 item and count 3, labels 2 and 3 are added. With 4
        /// items and count 2, indices 3 then 2 are removed and a selection of 3 drops to 1. A count
        /// of 0 empties the list and leaves the selection at -1.
        /// </summary>
        private void AddRemoveResultPanelCount(int count)
        {
            int selectedIndex = _cmbResultPanel.SelectedIndex;
            int i;
            if (count > _cmbResultPanel.Items.Count)
            {
                for (i = _cmbResultPanel.Items.Count ; i < count; i++)
                {
                    _cmbResultPanel.Items.Add(String.Format(BibleWPF.Properties.Resources.PanelNumberText, i+1));
                }
            }
            else
            {
                if (count < _cmbResultPanel.Items.Count)
                {
                    for (i = _cmbResultPanel.Items.Count; i > count; i--)
                    {
                        _cmbResultPanel.Items.RemoveAt(i-1);
                    }
                }
            }
            if (selectedIndex > (count - 1))
            {
                selectedIndex = count - 1;
            }
            else
            {
                // An empty selection, as on the first fill, becomes the first panel.
                if (selectedIndex < 0)
                    selectedIndex = 0;
            }
            _cmbResultPanel.SelectedIndex = selectedIndex;
        }

        private void MessengerSearchResults_Results(object sender, SearchResultsEventArgs e)
        {
            // IsChecked is nullable, so an indeterminate box counts as unchecked. Without
            // comparison, earlier series are dropped and the graph and compare controls are
            // disabled.
            if (true != this._chkCompareResults.IsChecked)
            {
                SearchResultSeries.Clear();
                this._searchResultGraph.IsEnabled = false;
                this._chkCompareResults.IsEnabled = false;
           }
            // Empty result sets are never added, so the graph only receives series that hold
            // results.
            if (e.SearchResults.SearchResults.Count > 0)
            {
                SearchResultSeries.Add(new SearchResultSeriesItem(e.Phrase, e.SearchResults.SearchResults));
                this._searchResultGraph.IsEnabled = true;
                this._chkCompareResults.IsEnabled = true;
            }
        }

        private void SettingsBucketBucket_SettingsBucketChanged(object sender, SettingsBucketChangedEvantArgs e)
        {
            // Removals are ignored. Only an added, changed or cleared-all event for
            // SearchResultPanelCount rebuilds the combo.
            if (e.ActionType == SettingsBucketActionType.add ||
                    e.ActionType == SettingsBucketActionType.clearAll ||
                    e.ActionType == SettingsBucketActionType.change)
            {
                switch (e.Key)
                {
                    case "SearchResultPanelCount":
                        UpdateResultPanelCount();
                        break;
                    default:
                        break;
                }
            }
        }

        void SearchDialog_Closed(object sender, EventArgs e)
        {
            // A new delegate with the same target and method removes the earlier subscription.
            SettingsBucket.DataBucket.SettingsBucketChanged -= new SettingsBucketChangedHandler(SettingsBucketBucket_SettingsBucketChanged);
            SearchResultSeries.Clear();
            this._searchResultGraph.IsEnabled = false;
            this._chkCompareResults.IsEnabled = false;
        }

        void SearchDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This handler cancels every close request, including Close from the close button, and
            // only hides the window. The dialog can then be shown again with its tabs intact.
            Visibility = Visibility.Hidden; 
            e.Cancel = true;
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            e.Handled = true;
        }

        /// <summary>
        /// Zero-based index of the chosen panel, or -1 when none is selected.
        /// </summary>
        private int searchControl_GetSearchResultPanelNumber(object sender, EventArgs e)
        {
            return _cmbResultPanel.SelectedIndex;
        }

        /// <summary>
        /// Shows the control's final message and puts back the caption saved by the search click.
        /// </summary>
        private void searchControl_SearchFinished(object sender, SearchProgressEventArgs e)
        {
            _lblSearchResult.Content = e.Message;
            _inSearch = false;
            _btnSearch.Content = _searchButtonText;
        }

        /// <summary>
        /// With at least one tab, the first click saves the caption and shows CancelText. The
        /// search itself runs in the control on the selected tab.
        /// </summary>
        private void _btnSearch_Click(object sender, EventArgs e)
        {
            _lblSearchResult.Content = string.Empty;
            if (_tcSearch.Items.Count > 0)
            {
                if (false == _inSearch)
                {
                    
                    _searchButtonText = _btnSearch.Content.ToString();
                    _btnSearch.Content = CancelText;
                }
                _inSearch = true;
                ((BaseSearchControl)((TabItem)_tcSearch.Items[_tcSearch.SelectedIndex]).Content).SearchClicked();
            }
        }

        /// <summary>
        /// Asks the selected tab's control to stop. The button caption comes back only when that
        /// control raises SearchFinished.
        /// </summary>
        private void _btnCancel_Click(object sender, EventArgs e)
        {
            if (_tcSearch.Items.Count > 0)
            {
                ((BaseSearchControl)((TabItem)_tcSearch.Items[_tcSearch.SelectedIndex]).Content).CancelClicked();
            }
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The graph window is created on every click, owned by this dialog's window, but is shown
        /// modally only when at least one series exists.
        /// </summary>
        private void _searchResultGraph_Click(object sender, RoutedEventArgs e)
        {
            SearchReassultGraph srg = new SearchReassultGraph();
            srg.Owner = Window.GetWindow(this);
            if (SearchResultSeries != null && this.SearchResultSeries.Count > 0)
            {
                srg.SearchResultSeries = this.SearchResultSeries;
                srg.ShowDialog();
            }
        }
    }
}
