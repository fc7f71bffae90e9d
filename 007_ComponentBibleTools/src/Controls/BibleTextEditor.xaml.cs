/*
 * Edits verse text one chapter at a time through a chain of selections: the translation gives the
 * books, the book gives the chapter names, the chapter gives the verses, and the verse gives its
 * text parts. Each change of translation, book or chapter first offers to save pending work, then
 * empties the deletion list and every list below it. Edits touch only the loaded VerseText
 * collection and the deletion list until SaveValue writes them through the book's BibleInfo. The
 * shared _documentChanged flag ties the edit handlers to SaveValue, to the prompt on selection
 * changes and to the prompt on closing.
 */
namespace Component.BibleTools.Controls
{
    using Bible.Common.Actions;
    using Microsoft.Win32;
    using Source.BibleData;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class BibleTextEditor : Window
    {
        /// <summary>
        /// Locations of verses removed from the shown chapter since the last save or selection
        /// change; SaveValue deletes these from the bible before it updates the remaining verses.
        /// </summary>
        private Collection<VerseNumber> _deletedVerses;
        /// <summary>
        /// Set by any verse or section edit; SaveValue clears it unless writing fails.
        /// </summary>
        private bool _documentChanged;

        public BibleTextEditor()
        {
            this._deletedVerses = new Collection<VerseNumber>();
            this.InitializeComponent();
            // Hooking Closing here sends every way of closing, including BtnCancel_Click, through
            // the unsaved-changes prompt.
            this.Closing += new CancelEventHandler(this.BibleTextEditor_Closing);
            this.Title = Properties.Resources.BibleTextEditorTitle;
            // Only this list is filled at start; the book, chapter and verse lists stay empty
            // until a translation is picked.
            this.cmbTranslations.ItemsSource = BibleInfo.FindAvailableBibles();
        }

        private void cmbTranslations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The prompt must come before the lists are cleared, because SaveValue reads the book
            // and chapter selection and the loaded verses.
            this.AskToSaveChanges();
            // Pending deletions belong to the old chapter, so they are dropped whether or not the
            // user chose to save.
            this._deletedVerses.Clear();
            this.cmbChapter.IsEnabled = false;
            this.cmbBook.IsEnabled = false;
            this.BtnEditBibleDetails.IsEnabled = true;
            this.cmbBook.ItemsSource = null;
            this.cmbChapter.ItemsSource = null;
            this.LbChapterVerses.ItemsSource = null;
            this.LbVerseParts.ItemsSource = null;
            this.BtnSaveChanges.IsEnabled = false;
            if (this.cmbTranslations.SelectedItem != null)
            {
                // Items come from FindAvailableBibles, so the selection is a BibleInfo; its books
                // feed the next list.
                this.cmbBook.ItemsSource = ((BibleInfo)this.cmbTranslations.SelectedItem).BibleBooks;
                this.cmbBook.IsEnabled = true;
            }
        }

        private void cmbBook_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same order as for a translation change: prompt first, then reset everything below
            // the book.
            this.AskToSaveChanges();
            this._deletedVerses.Clear();
            this.cmbChapter.IsEnabled = false;
            this.cmbChapter.ItemsSource = null;
            this.LbChapterVerses.ItemsSource = null;
            this.LbVerseParts.ItemsSource = null;
            this.BtnSaveChanges.IsEnabled = false;
            if ((this.cmbBook.SelectedItem != null) && (this.cmbTranslations.SelectedItem != null))
            {
                Collection<string> chapters = new Collection<string>();
                BibleBook book = this.cmbBook.SelectedItem as BibleBook;
                if (book != null)
                {
                    // One display name per chapter, e.g. a chapter name of "Psalm" and a count of
                    // 3 gives "Psalm 1", "Psalm 2", "Psalm 3"; the number is later taken from the
                    // selected index, not parsed from this text.
                    for (int i = 0; i < book.ChapterCount; i++)
                    {
                        chapters.Add(string.Format("{0} {1}", ((BibleInfo)this.cmbTranslations.SelectedItem).ChapterName, i + 1));
                    }
                }
                this.cmbChapter.ItemsSource = chapters;
                this.cmbChapter.IsEnabled = true;
            }
        }

        private void cmbChapter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.AskToSaveChanges();
            this._deletedVerses.Clear();
            this.LbChapterVerses.ItemsSource = null;
            this.LbVerseParts.ItemsSource = null;
            this.BtnSaveChanges.IsEnabled = false;
            if (this.cmbChapter.SelectedItem != null)
            {
                BibleBook book = this.cmbBook.SelectedItem as BibleBook;
                // Chapter numbers start at 1, so index 0 reads chapter 1. If null comes back the
                // verse list stays empty, and BtnAddVerse_Click then finds no collection to add
                // to.
                Collection<VerseText> verses = book.ReadChapterVerses(this.cmbChapter.SelectedIndex + 1);
                if (verses != null)
                {
                    this.LbChapterVerses.ItemsSource = verses;
                }
            }
        }

        private void LbChapterVerses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.BtnDeleteVerse.IsEnabled = false;
            this.LbVerseParts.ItemsSource = null;
            if (this.LbChapterVerses.SelectedItem != null)
            {
                // The part list shows the verse's own TextParts collection, which the section
                // buttons below change in place.
                this.LbVerseParts.ItemsSource = ((VerseText)this.LbChapterVerses.SelectedItem).TextParts;
                // Saving becomes possible only once a verse is selected; each translation, book or
                // chapter change turns it off again.
                this.BtnSaveChanges.IsEnabled = true;
            }
            // Only the last verse can be deleted. With an empty list the index -1 equals Count -
            // 1, which enables the button, but BtnDeleteVerse_Click then finds no selection and
            // does nothing.
            if (this.LbChapterVerses.SelectedIndex == (this.LbChapterVerses.Items.Count - 1))
            {
                this.BtnDeleteVerse.IsEnabled = true;
            }
        }

        private void BtnAddVerse_Click(object sender, RoutedEventArgs e)
        {
            this.BtnDeleteVerse.IsEnabled = false;
            this.LbVerseParts.ItemsSource = null;
            Collection<VerseText> verses = this.LbChapterVerses.ItemsSource as Collection<VerseText>;
            if (verses != null)
            {
                VerseText lastVerse = verses.LastOrDefault();
                // The new number follows the last verse, e.g. 17 gives 18; a null number stays
                // null. An empty chapter starts at verse 1.
                BibleBook book = (BibleBook)this.cmbBook.SelectedItem;
                VerseNumber location = lastVerse != null ? new VerseNumber(lastVerse.Location.Book, lastVerse.Location.Chapter, lastVerse.Location.Verse + 1) : new VerseNumber(book.Code.Book, this.cmbChapter.SelectedIndex + 1, 1);
                // The new verse gets the book's translation and empty text; it exists only in the
                // loaded collection until SaveValue writes it to the bible.
                verses.Add(new VerseText(book.Bible, location, ""));
                // Collection<T> raises no change notifications, so the list is detached and
                // reattached to show the added item; the same pattern follows each edit below.
                this.LbChapterVerses.ItemsSource = null;
                this.LbChapterVerses.ItemsSource = verses;
                this._documentChanged = true;
            }
        }

        private void BtnAddVerseSection_Click(object sender, RoutedEventArgs e)
        {
            if (this.LbChapterVerses.SelectedItem != null)
            {
                VerseText verse = this.LbChapterVerses.SelectedItem as VerseText;
                if (verse != null)
                {
                    // A new section starts empty with type Text.
                    verse.TextParts.Add(new TextPart("", TextPartType.Text));
                    this.LbVerseParts.ItemsSource = null;
                    this.LbVerseParts.ItemsSource = verse.TextParts;
                    this._documentChanged = true;
                }
            }
        }

        private void BtnDeleteVerseType_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if ((button != null) && (button.Tag != null) && (this.LbChapterVerses.SelectedItem != null))
            {
                VerseText verse = this.LbChapterVerses.SelectedItem as VerseText;
                if (verse != null)
                {
                    // The button's Tag carries the TextPart it belongs to; if that part is not in
                    // the list, Remove leaves the list as it is.
                    TextPart part = button.Tag as TextPart;
                    verse.TextParts.Remove(part);
                }
                this.LbVerseParts.ItemsSource = null;
                this.LbVerseParts.ItemsSource = verse.TextParts;
                this._documentChanged = true;
            }
        }

        private void BtnVerseTypeMoveUp_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if ((button != null) && (button.Tag != null) && (this.LbChapterVerses.SelectedItem != null))
            {
                VerseText verse = this.LbChapterVerses.SelectedItem as VerseText;
                if (verse != null)
                {
                    TextPart part = button.Tag as TextPart;
                    int index = verse.TextParts.IndexOf(part);
                    // A part at index 0, or one not found (-1), stays put. Example: parts A, B, C
                    // with B at index 1 become B, A, C.
                    if ((index > 0) && (verse.TextParts.Count > 1))
                    {
                        verse.TextParts.Remove(part);
                        verse.TextParts.Insert(index - 1, part);
                    }
                }
                this.LbVerseParts.ItemsSource = null;
                this.LbVerseParts.ItemsSource = verse.TextParts;
                this._documentChanged = true;
            }
        }

        private void BtnVerseTypeMoveDown_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if ((button != null) && (button.Tag != null) && (this.LbChapterVerses.SelectedItem != null))
            {
                VerseText verse = this.LbChapterVerses.SelectedItem as VerseText;
                if (verse != null)
                {
                    TextPart part = button.Tag as TextPart;
                    int index = verse.TextParts.IndexOf(part);
                    // Example: parts A, B, C with B at index 1 become A, C, B; the last part stays
                    // where it is.
                    if ((index < (verse.TextParts.Count - 1)) && (verse.TextParts.Count > 1))
                    {
                        verse.TextParts.Remove(part);
                        verse.TextParts.Insert(index + 1, part);
                    }
                }
                this.LbVerseParts.ItemsSource = null;
                this.LbVerseParts.ItemsSource = verse.TextParts;
                this._documentChanged = true;
            }
        }

        private void BtnEditBibleDetails_Click(object sender, RoutedEventArgs e)
        {
            if (this.cmbTranslations.SelectedItem != null)
            {
                BibleInfo bible = this.cmbTranslations.SelectedItem as BibleInfo;
                BibleEditor editor = new BibleEditor(bible);
                editor.Owner = this;
                // ShowDialog blocks until the details dialog closes.
                editor.ShowDialog();
                this.cmbTranslations.ItemsSource = null;
                // The list is reloaded whatever the dialog returned, so details saved by
                // BibleEditor show up.
                this.cmbTranslations.ItemsSource = BibleInfo.FindAvailableBibles();
            }
        }

        private void BtnDeleteVerse_Click(object sender, RoutedEventArgs e)
        {
            if (this.LbChapterVerses.SelectedItem != null)
            {
                // The location is recorded before the verse leaves the collection; the bible
                // itself is not touched until SaveValue.
                this._deletedVerses.Add(new VerseNumber(((VerseText)this.LbChapterVerses.SelectedItem).Location));
                Collection<VerseText> verses = this.LbChapterVerses.ItemsSource as Collection<VerseText>;
                verses.Remove((VerseText)this.LbChapterVerses.SelectedItem);
                this.LbChapterVerses.ItemsSource = null;
                this.LbChapterVerses.ItemsSource = verses;
                // After removal no verse is selected, so deleting again needs a new selection of
                // the last verse.
                this.BtnDeleteVerse.IsEnabled = false;
                this._documentChanged = true;
            }
        }

        private void BibleTextEditor_Closing(object sender, CancelEventArgs e)
        {
            if (this._documentChanged)
            {
                // Yes saves and closes (or keeps the window open if saving fails), No closes
                // without saving, and Cancel or dismissing the box keeps the window open.
                switch (MessageBox.Show(this, Properties.Resources.AskToSaveBibleTextChanges, Properties.Resources.SaveChangesText, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes))
                {
                    case MessageBoxResult.Yes:
                        this.SaveValue();
                        e.Cancel = this._documentChanged;
                        break;

                    case MessageBoxResult.No:
                        break;

                    default:
                        e.Cancel = true;
                        break;
                }
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves without closing; the same routine runs from both prompts.
            this.SaveValue();
        }

        private void LbVerseParts_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The add-section button follows whether the part list can take focus.
            this.BtnAddVerseSection.IsEnabled = (bool)e.NewValue;
        }

        private void LbChapterVerses_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus turns off both verse buttons. GotFocus turns adding back on, while
            // deleting returns only through a new selection in LbChapterVerses_SelectionChanged.
            this.BtnDeleteVerse.IsEnabled = false;
            this.BtnAddVerse.IsEnabled = false;
        }

        private void LbChapterVerses_GotFocus(object sender, RoutedEventArgs e)
        {
            this.BtnAddVerseSection.IsEnabled = true;
            this.BtnAddVerse.IsEnabled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The bound part type is selected when the part is shown; only the user's choice is an edit.
            if (((ComboBox)sender).IsKeyboardFocusWithin)
                this._documentChanged = true;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The bound part text is filled in when the part is shown; only typing is an edit.
            if (((TextBox)sender).IsKeyboardFocusWithin)
                this._documentChanged = true;
        }

        private void SaveValue()
        {
            // Nothing is written unless book and chapter are selected. The book's own translation
            // is used, as the translation list may already show another one or none.
            if ((this.cmbBook.SelectedItem != null) && (this.cmbChapter.SelectedItem != null))
            {
                BibleInfo bible = ((BibleBook)this.cmbBook.SelectedItem).Bible;
                if (bible != null)
                {
                    try
                    {
                        // Deletions run before updates, and every loaded verse is rewritten, not
                        // only the changed ones.
                        foreach (VerseNumber deletedVerse in this._deletedVerses)
                        {
                            bible.DeleteVerse(deletedVerse);
                        }
                        // The list is emptied only after all deletions succeed; if one throws, the
                        // whole list is kept and a retry repeats it.
                        this._deletedVerses.Clear();
                        Collection<VerseText> verses = this.LbChapterVerses.ItemsSource as Collection<VerseText>;
                        if (verses != null)
                        {
                            foreach (VerseText verse in verses)
                            {
                                bible.UpdateVerse(verse);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error goes out as a message with this window as sender; returning
                        // here skips the reset at the end.
                        MessengerInfoMessage.SendExceptionMessage(this, ex);
                        return;
                    }
                }
            }
            // This is also reached when no book or chapter is selected, so the flag is cleared
            // even though nothing was written.
            this._documentChanged = false;
        }

        private void AskToSaveChanges()
        {
            if (this._documentChanged)
            {
                // Unlike the closing prompt there is no Cancel: after Yes or No the caller's
                // selection change goes on and the loaded verses are replaced.
                if (MessageBox.Show(this, Properties.Resources.DoYouWantToSaveChangesText, Properties.Resources.SaveChangesText, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    this.SaveValue();
                }
            }
        }
    }
}
