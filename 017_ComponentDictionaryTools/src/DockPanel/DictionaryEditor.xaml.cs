/*
 * Lets the user pick an installed dictionary, step through its entries and edit each entry's
 * explanation, holding edits in memory until they are saved. Leaving an entry in the entry combo
 * queues it with the trimmed text box contents, and editing the dictionary info or language only
 * raises a flag. SaveCurrentChanges writes the info and then every queued entry into one
 * dictionary. Switching dictionaries, pressing OK and closing the window all go through that save,
 * and a failed save keeps the queue and leaves the user where they were. _isChangingDictionary
 * silences the selection handlers while the entry list is replaced or a previous dictionary is put
 * back.
 */
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Component.DictionaryTools.Properties;
using System;
using System.Globalization;

namespace Component.DictionaryTools.DockPanel
{
    /// <summary>
    /// Interaction logic for DictionaryEditor.xaml
    /// </summary>
    public partial class DictionaryEditor : Window
    {
        #region private classes
        /// <summary>
        /// One pending edit: the entry name from the entry combo and the trimmed explanation to
        /// write for it.
        /// </summary>
        private class ChangedEntry
        {
            public string Entry { get; set; }
            public string EntryExplanation { get; set; }
        }
        #endregion

        #region private variables
        /// <summary>
        /// Pending edits in the order they were made. The same entry can appear more than once;
        /// SaveCurrentChanges applies the items in this order and clears the list only after all of
        /// them succeed.
        /// </summary>
        private Collection<ChangedEntry> _changedEntries = null;
        /// <summary>
        /// True while code rather than the user is changing a combo's selection; both selection
        /// handlers skip their work while it is set.
        /// </summary>
        private bool _isChangingDictionary = false;
        /// <summary>
        /// Set by any change to the info fields or the language, and cleared only when
        /// SaveCurrentChanges saves the info.
        /// </summary>
        private bool _dictionaryInfoChanged = false;
        #endregion

        public DictionaryEditor()
        {
            InitializeComponent();
            Title = Properties.Resources.TitleDictionaryEditor;
            // The window is not shown yet, so Closing cannot fire before the queue below is
            // created.
            this.Closing += new System.ComponentModel.CancelEventHandler(DictionaryEditor_Closing);
            _changedEntries = new Collection<ChangedEntry>();
            this.Loaded += new RoutedEventHandler(DictionaryEditor_Loaded);
        }

        private void DictionaryEditor_Closing(object sender, CancelEventArgs e)
        {
            // The entry still shown is queued when its text differs from the saved one.
            if (cmbEntries.SelectedItem != null && cmbDictionaries.SelectedItem is Source.DictionaryData.DictionaryInfo shown
                && (shown.ReadEntryExplanation((string)cmbEntries.SelectedItem) ?? string.Empty).Trim() != txtEntryExplanation.Text.Trim())
                SaveCurrentEntryBeforeExit();
            // Prompts only when something is pending, either queued entries or changed info. With
            // the shown entry matching its stored text and nothing else edited, the window closes
            // without asking.
            if ((_changedEntries != null && _changedEntries.Count > 0) || _dictionaryInfoChanged)
            {
                MessageBoxResult result = MessageBox.Show(
                        this,
                        Properties.Resources.AskToSaveCurrentChanges,
                        Properties.Resources.SaveChangesText,
                        MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question,
                        MessageBoxResult.Yes);
                switch (result)
                {
                    // Yes saves into the selected dictionary and keeps the window open if the save
                    // fails; with no dictionary selected, nothing is saved and the window closes.
                    case MessageBoxResult.Yes:
                        if (cmbDictionaries.SelectedItem != null)
                        {
                            Source.DictionaryData.DictionaryInfo currentDictionary = cmbDictionaries.SelectedItem as Source.DictionaryData.DictionaryInfo;
                            e.Cancel = !this.SaveCurrentChanges(currentDictionary);
                        }
                        break;
                    case MessageBoxResult.No:
                        break;
                    // Cancel keeps the window open, and so does dismissing the box, which returns
                    // Cancel when the buttons are YesNoCancel.
                    case MessageBoxResult.Cancel:
                    default:
                        e.Cancel = true;
                        break;
                }
            }
        }

        private void DictionaryEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Collection<Source.DictionaryData.DictionaryInfo> availableDictionaries = Source.DictionaryData.DictionaryInfo.FindAvailableDictionaries();
            cmbDictionaries.ItemsSource = availableDictionaries;

            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            // Only neutral cultures are offered, such as "German" rather than "German (Germany)",
            // sorted by English name.
            cmbLanguages.ItemsSource = cultures.OrderBy(culture => culture.EnglishName);
        }

        private void cmbDictionaries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Set while a cancelled switch puts the previous dictionary back.
            if (_isChangingDictionary) return;
            // A removed item means the user is leaving a dictionary, and the prompt shows on every
            // such switch whether or not edits are pending. The first selection has no removed
            // item and goes straight to loading.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(
                    this,
                    Properties.Resources.AskToSaveCurrentChanges,
                    Properties.Resources.SaveChangesText,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        // The entry combo still lists the old dictionary at this point, so the
                        // entry on screen is queued under its own name before saving.
                        this.SaveCurrentEntryBeforeExit();
                        // Saves into the dictionary being left (RemovedItems[0]), not the newly
                        // selected one; edits that cannot be saved stay with it.
                        if (this.SaveCurrentChanges(e.RemovedItems[0] as Source.DictionaryData.DictionaryInfo))
                            break;
                        goto case MessageBoxResult.Cancel;
                    case MessageBoxResult.No:
                        // No drops the queued entries, and the new dictionary's entries are loaded
                        // below.
                        _changedEntries.Clear();
                        break;
                    case MessageBoxResult.Cancel:
                    default:
                        // The previous dictionary is selected again, with its entries and pending
                        // edits, once this selection change has finished.
                        object previous = e.RemovedItems[0];
                        // BeginInvoke runs the reselection after this handler returns. During it,
                        // the flag makes the nested selection change return at once, so the old
                        // entry list and the queued edits stay as they were.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _isChangingDictionary = true;
                            cmbDictionaries.SelectedItem = previous;
                            _isChangingDictionary = false;
                        }));
                        e.Handled = true;
                        return;
                }
            }

            // Keeps cmbEntries_SelectionChanged from queuing the old dictionary's selected entry,
            // with the just-cleared text, if the entry selection changes while the list is
            // replaced.
            _isChangingDictionary = true;
            if (cmbDictionaries.SelectedItem != null)
            {
                txtEntryExplanation.Text = string.Empty;

                Source.DictionaryData.DictionaryInfo dictionary = cmbDictionaries.SelectedItem as Source.DictionaryData.DictionaryInfo;
                cmbEntries.ItemsSource = dictionary.GetAllEntries();
            }

            _isChangingDictionary = false;
        }

        /// <summary>
        /// Returns false when the data layer refuses an entry, such as one without explanation;
        /// the user is told why and the edits stay pending.
        /// </summary>
        private bool SaveCurrentChanges(Source.DictionaryData.DictionaryInfo currentDictionary)
        {
            // A null dictionary saves nothing and still reports success, so callers go on as if
            // the save had happened.
            if (currentDictionary != null)
            {
                // The info is saved and its flag cleared before any entry is written, so the info
                // stays saved even if an entry below is refused.
                currentDictionary.SaveDictionaryInfo();
                _dictionaryInfoChanged = false;

                if (_changedEntries.Count > 0)
                {
                    foreach (ChangedEntry entry in _changedEntries)
                    {
                        try
                        {
                            // Only ArgumentException is caught. The loop stops at the first
                            // refused entry, and the entries written before it stay queued and are
                            // written again on the next attempt.
                            currentDictionary.UpdateDictionaryEntry(entry.Entry, entry.EntryExplanation);
                        }
                        catch (ArgumentException ex)
                        {
                            MessageBox.Show(this, ex.Message, Properties.Resources.SaveChangesText, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                    }

                    _changedEntries.Clear();
                }
            }
            return true;
        }

        private void cmbEntries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isChangingDictionary)
            {
                // The entry being left is queued with whatever the text box shows, changed or not;
                // entries are strings, which the cast relies on.
                if (e.RemovedItems != null && e.RemovedItems.Count > 0)
                {
                    _changedEntries.Add(new ChangedEntry()
                    {
                        Entry = (string)e.RemovedItems[0],
                        EntryExplanation = txtEntryExplanation.Text.Trim()
                    });
                }

                if (cmbEntries.SelectedItem != null)
                {
                    if (cmbDictionaries.SelectedItem != null)
                    {
                        Source.DictionaryData.DictionaryInfo dictionary = cmbDictionaries.SelectedItem as Source.DictionaryData.DictionaryInfo;
                        string entryName = (string)cmbEntries.SelectedItem;

                        // Loads the newly chosen entry's stored explanation, replacing the text
                        // that was just queued for the previous entry.
                        txtEntryExplanation.Text = dictionary.ReadEntryExplanation(entryName);
                    }
                }
            }
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The entry still on screen has not been left through the combo, so it is queued here.
            // If the save fails, the method returns and the window stays open with the queue
            // intact.
            SaveCurrentEntryBeforeExit();

            if (cmbDictionaries.SelectedItem != null)
            {
                Source.DictionaryData.DictionaryInfo currentDictionary = cmbDictionaries.SelectedItem as Source.DictionaryData.DictionaryInfo;
                if (!this.SaveCurrentChanges(currentDictionary)) return;
            }

            this.Close();
        }

        /// <summary>
        /// Removes every queued item for the selected entry and then queues it once with the
        /// current text, so only its latest text is written. With no entry selected, the queue is
        /// left unchanged.
        /// </summary>
        private void SaveCurrentEntryBeforeExit()
        {
            if (cmbEntries.SelectedItem != null)
            {
                string entryName = (string)cmbEntries.SelectedItem;

                ChangedEntry found = null;
                while ((found = _changedEntries.FirstOrDefault(c => c.Entry.Equals(entryName))) != null)
                {
                    _changedEntries.Remove(found);
                }

                _changedEntries.Add(new ChangedEntry()
                {
                    Entry = entryName,
                    EntryExplanation = txtEntryExplanation.Text.Trim()
                });
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The on-screen entry is queued unconditionally, so with an entry selected the Closing
            // handler finds a non-empty queue and asks whether to save.
            SaveCurrentEntryBeforeExit();

            this.Close();
        }

        private void DictionaryInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text change marks the info as changed, even if the text ends up the same as
            // before.
            _dictionaryInfoChanged = true;
        }

        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _dictionaryInfoChanged = true;
        }
    }
}
