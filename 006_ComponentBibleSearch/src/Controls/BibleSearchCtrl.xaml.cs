/*
 * Provides the Bible search tab: the user picks a translation, an optional book range and a
 * phrase, and the search runs on the base class's BackgroundSearchWorker. The translation list is
 * reloaded on the dispatcher whenever the SelectedBibles setting changes, and picking a
 * translation refills the From and To book lists. SearchClicked records the phrase in a
 * newest-first history, builds BibleSearchParameters and starts the worker. DoWork calls
 * BibleInfo.Search and turns each verse into a SearchResultItem. RunWorkerCompleted shows a count
 * message and passes the results on through MessengerSearchResults.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Module.Common.Controls;
using Source.BibleData;

namespace Component.BibleSearch.Controls
{
    /// <summary>
    /// Interaction logic for BibleSearchCtrl.xaml
    /// </summary>
    public partial class BibleSearchCtrl : BaseSearchControl
    {
        /// <summary>
        /// Upper bound on the number of phrases that UpdateSearchHistory keeps.
        /// </summary>
        private const int MaxHistoryItems = 10;
        /// <summary>
        /// Translations loaded by UpdateBibles and also the ItemsSource of _cmbTranslation, so the
        /// combo's SelectedIndex indexes this collection directly in UpdateBooks.
        /// </summary>
        private Collection<BibleInfo> _selectedBibles;
        /// <summary>
        /// Phrase history with the newest at index 0, bound to the search box's drop-down.
        /// </summary>
        private ObservableCollection<string> _historySearchPhrases;

        public BibleSearchCtrl()
        {
            InitializeComponent();
            TabText = Properties.Resources.BibleSearchControlTabName;
            Position = 0;
            // UpdateBibles only queues its work at Background priority, so the translation and
            // book combos are filled after the constructor returns, not here.
            UpdateBibles();
            _historySearchPhrases = new ObservableCollection<string>();
            _cbSearchParam.ItemsSource = _historySearchPhrases;
            SettingsBucket.DataBucket.SettingsBucketChanged += new SettingsBucketChangedHandler(SettingsBucketBucket_SettingsBucketChanged);
        }

        private void SettingsBucketBucket_SettingsBucketChanged(object sender, SettingsBucketChangedEvantArgs e)
        {
            // Any of these four action types on the SelectedBibles key reloads the translation
            // list; other keys are ignored.
            if (e.ActionType == SettingsBucketActionType.add ||
                e.ActionType == SettingsBucketActionType.remove ||
                e.ActionType == SettingsBucketActionType.change ||
                e.ActionType == SettingsBucketActionType.clearAll)
            {
                switch (e.Key)
                {
                        case "SelectedBibles":
                        UpdateBibles();
                        break;
                }
            }
        }

        private void _cmbTranslation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null while the list is cleared or rebound, and then no book refill
            // is attempted.
            if (_cmbTranslation.SelectedItem != null)
            {
               UpdateBooks(_cmbTranslation.SelectedIndex ,_selectedBibles); 
            }
        }

        public override void SearchClicked()
        {
            // The Search button doubles as a stop button: while the worker is busy, a click
            // requests cancellation instead of starting another search.
            if (!BackgroundSearchWorker.IsBusy)
            {
                UpdateSearchHistory();
                BibleSearchParameters parameters = null;
                if (!String.IsNullOrEmpty(_cbSearchParam.Text))
                {
                    parameters = new BibleSearchParameters
                                     {
                                         CaseSensitiveSearch = _chkCaseSensitive.IsChecked.Value,
                                         TheBible = (BibleInfo) _cmbTranslation.SelectedItem,
                                         FindWhat = _cbSearchParam.Text
                                     };

                    // Index 0 (the first book) leaves From unset, which means no lower bound;
                    // otherwise From is the first verse of the chosen book (its own book number,
                    // since a translation's list need not start at book 1).
                    if (_cbSearchFrom.SelectedIndex > 0)
                    {
                        parameters.From = new VerseNumber(((BibleBook)_cbSearchFrom.SelectedItem).Code.Book, 1, 1);
                    }

                    // Choosing the last book leaves To unset, which means no upper bound; any
                    // earlier book sets To to verse 1:1 of that book, using its own book number as
                    // From does.
                    if (_cbSearchTo.SelectedIndex < _cbSearchTo.Items.Count-1)
                    {
                        parameters.To = new VerseNumber(((BibleBook)_cbSearchTo.SelectedItem).Code.Book, 1, 1);
                    }
                }
                
                // When the search box is empty, parameters stays null and is still handed to the
                // worker.
                BackgroundSearchWorker.RunWorkerAsync(parameters);    
            }
            else
            {
                BackgroundSearchWorker.CancelAsync();
            }
            
            base.SearchClicked();    
        }

        public override void CancelClicked()
        {
            BackgroundSearchWorker.CancelAsync();
            
            base.CancelClicked();
        }
        
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread, so it reads only the parameters object and never the
            // controls. Any exception from the search or the mapping, including First finding no
            // book for a verse, is caught and reported as IsResultSuccess false. A SearchResult is
            // always placed in e.Result.
            BibleSearchParameters parameters = e.Argument as BibleSearchParameters;
            SearchResult result = new SearchResult();
            
            try
            {
                Collection<VerseText> searchResults = BibleInfo.Search(parameters);
                // GroupName is the full name of the book in the searched translation whose book
                // number matches the verse, so hits group by book.
                foreach (VerseText verseText in searchResults)
                { result.SearchResults.Add(new SearchResultItem
                {
                    SourceDocument = verseText.Bible,
                    Language = verseText.Bible.Language,
                    ItemType = DocumentType.Bible,
                    ResultLocation = verseText.Location, 
                    LocationDescription = verseText.Location.ToString(true),
                    ShortTextInfo =verseText.Text,
                    GroupName =parameters.TheBible.BibleBooks.First(b => b.Code.Book == verseText.Location.Book).FullName
                }); }

                result.RegExSelectFoundWords =  PrepareSelectRegEx(parameters.FindWhat);
                result.IsSearchCaseSensitive = parameters.CaseSensitiveSearch;
                result.IsResultSuccess = true;
            }
            catch
            {
                result.IsResultSuccess = false;
            }
            
            e.Result = result;

            base.DoWork(sender, e);
        }

        private static string PrepareSelectRegEx(string findWhat)
        {
            // Turns the phrase into a highlight pattern: spaces become alternation, and the
            // wildcards become word-character classes, e.g. "love god*" becomes "love|god[\w\d]*".
            // Order matters here: "*" is replaced before "%" and "?" before "_", so the "*" and
            // "?" inserted by the later replacements are not expanded again.
            findWhat = findWhat.Replace(" ", "|");
            findWhat = findWhat.Replace("*", "[\\w\\d]*");
            findWhat = findWhat.Replace("%", "[\\w\\d]*");
            findWhat = findWhat.Replace("?", "\\w?\\d?");
            findWhat = findWhat.Replace("_", "\\w?\\d?");
            return findWhat;
        }
        
        protected override void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            base.ProgressChanged(sender, e);
        }
        
        protected override void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.RunWorkerCompleted(sender, e);
            
            string message;
            // e.Result holds the SearchResult from DoWork; the format gets its hit count and the
            // current search box text.
            if (e.Result != null)
            {
                message = string.Format(Properties.Resources.FoundResultsInfoText, ((SearchResult)e.Result).SearchResults.Count.ToString(),_cbSearchParam.Text);
            }
            else
            {
                message = Properties.Resources.NoSearchResultsInfoText;
            }
            
            DisplayMessage(message);
            // The results are sent even when the as-cast yields null.
            MessengerSearchResults.SendSearchResults(this, e.Result as SearchResult,GetSearchResultPanelIndex(),_cbSearchParam.Text,(BibleInfo)_cmbTranslation.SelectedItem);
        }
        
        private void UpdateSearchHistory()
        {           
            if (!String.IsNullOrEmpty(_cbSearchParam.Text))
            {               
                // A phrase already in the history but not at the top is removed, so the insert
                // below moves it to the front: ["a","b","c"] searched with "c" becomes
                // ["c","a","b"]. Equals is case-sensitive, so phrases differing only in case are
                // kept as separate entries.
                if ((_historySearchPhrases.Count > 0) && (!_cbSearchParam.Text.Equals(_historySearchPhrases[0])))
                {
                    if (_historySearchPhrases.Contains(_cbSearchParam.Text))
                    {
                        _historySearchPhrases.Remove(_cbSearchParam.Text);
                    }                    
                }

                // Trims from the end so that after the insert below the list holds at most
                // MaxHistoryItems entries, newest first; nothing is trimmed when no insert follows.
                while ((_historySearchPhrases.Count >= MaxHistoryItems) && (!_cbSearchParam.Text.Equals(_historySearchPhrases[0])))
                {
                    _historySearchPhrases.RemoveAt(_historySearchPhrases.Count-1);
                }

                // The insert happens only when the phrase is not already at the top, so repeating
                // the last search leaves the history unchanged.
                if ((_historySearchPhrases.Count == 0) || ((_historySearchPhrases.Count > 0) && (!_cbSearchParam.Text.Equals(_historySearchPhrases[0]))))
                {
                    _historySearchPhrases.Insert(0, _cbSearchParam.Text);
                    _cbSearchParam.SelectedItem = _cbSearchParam.Text;
                }
            }
        }
        
        private void UpdateBibles()
        {
            // The work is queued on the control's dispatcher, so the combos are updated on its
            // thread whichever thread raised the settings change.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Action)(() =>
                    {
                        _selectedBibles = BibleInfo.GetSelectedBibles();
                        _cmbTranslation.ItemsSource = _selectedBibles;
                        
                        
                        // With no selected translations, nothing is selected and the book combos
                        // keep their earlier items.
                        if (_selectedBibles.Count > 0)
                        {
                             _cmbTranslation.SelectedIndex = 0;
                             UpdateBooks(0 ,_selectedBibles);
                        }
                    }));
        }
        
        private void UpdateBooks(int selectedBible, Collection<BibleInfo> selectedBibles)
        {
            // The defaults are the first book for From and -1 for To, which the code below treats
            // as "pick the last book".
            int currentChaptersFromSelectedBibleIndex = 0;
            int currentChaptersToSelectedBibleIndex = -1;

            if (_cbSearchFrom.SelectedItem != null) currentChaptersFromSelectedBibleIndex = _cbSearchFrom.SelectedIndex;
            if (_cbSearchTo.SelectedItem != null) currentChaptersToSelectedBibleIndex = _cbSearchTo.SelectedIndex;
            
            _cbSearchFrom.Items.Clear();
            _cbSearchTo.Items.Clear();

            // selectedBible must be a valid index into selectedBibles.
            int maxBooks = selectedBibles[selectedBible].BibleBooks.Count;
            
            for (int i = 0; i < maxBooks; i++)
            {
                _cbSearchFrom.Items.Add(selectedBibles[selectedBible].BibleBooks[i]);
                _cbSearchTo.Items.Add(selectedBibles[selectedBible].BibleBooks[i]);                 
            }

            // Earlier choices are restored by position, not by book, and clamped to the new list:
            // a From index of 5 and a To index of 65, with a new 27-book translation, keep From at
            // 5 and move To to 26.
            if (_cbSearchFrom.Items.Count > currentChaptersFromSelectedBibleIndex)
               _cbSearchFrom.SelectedIndex = currentChaptersFromSelectedBibleIndex;
            else
                _cbSearchFrom.SelectedIndex = _cbSearchFrom.Items.Count-1;

            if ((_cbSearchTo.Items.Count > currentChaptersToSelectedBibleIndex) && (currentChaptersToSelectedBibleIndex!=-1))
                _cbSearchTo.SelectedIndex = currentChaptersToSelectedBibleIndex;
            else
                _cbSearchTo.SelectedIndex = _cbSearchTo.Items.Count - 1;
        }
    }
}
