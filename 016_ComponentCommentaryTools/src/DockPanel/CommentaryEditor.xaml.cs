/*
 * Provides a window for editing the comments of a commentary verse by verse. The user picks a
 * commentary, then a book from the first selected Bible, a chapter and a verse, and that verse's
 * comments appear as tabs. Before the shown verse or commentary is left, and on closing,
 * SaveCurrentChangeToSaveLater copies any edited or new comments into _modifiedComments. Deletions
 * collect in _commentsToDelete. SaveCurrentChanges writes these lists and the commentary info, and
 * it runs only on OK, on a confirmed commentary switch, or on a confirmed close. The
 * _isChangingCommentary flag makes the stash and the commentary handler return at once while
 * selections are set from code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bible.Common.Data;
using Source.BibleData;
using Source.CommentaryData;

namespace Component.CommentaryTools.DockPanel
{

    /// <summary>
    /// Interaction logic for CommentaryEditor.xaml
    /// </summary>
    public partial class CommentaryEditor : Window
    {
        /// <summary>
        /// The first Bible in the "SelectedBibles" setting. It supplies the books and the chapter
        /// label, and it stays null when that setting is absent or empty.
        /// </summary>
        private BibleInfo _leadingBible = null;
        /// <summary>
        /// While true, SaveCurrentChangeToSaveLater and cmbCommentaries_SelectionChanged return
        /// without doing anything.
        /// </summary>
        private bool _isChangingCommentary = false;
        /// <summary>
        /// Set by any edit to the commentary info text or language. It is cleared after saving,
        /// after discarding, and after switching commentary.
        /// </summary>
        private bool _commentaryInfoChanged = false;
        /// <summary>
        /// Pending comment edits across all visited verses. The stash replaces entries by
        /// CommentId, so each id appears at most once.
        /// </summary>
        private Collection<Comment> _modifiedComments;
        /// <summary>
        /// Comments removed by the user. The data layer deletes them only when SaveCurrentChanges
        /// runs.
        /// </summary>
        private Collection<Comment> _commentsToDelete;
        /// <summary>
        /// The shown verse's comments as stored, so that only edited ones are stashed.
        /// </summary>
        private List<(Guid, string, string)> _loadedComments = new List<(Guid, string, string)>();

        /// <summary>
        /// Registers the Closing and Loaded handlers; the lists start empty so the count checks
        /// work before anything is edited.
        /// </summary>
        public CommentaryEditor()
        {
            InitializeComponent();
            this.Closing += CommentaryEditor_Closing;
            this.Title = Properties.Resources.TitleCommentaryEditor;
            _modifiedComments = new Collection<Comment>();
            _commentsToDelete = new Collection<Comment>();
            this.Loaded += CommentaryEditor_Loaded;
        }

        /// <summary>
        /// Stashes the shown verse first, so its edits count as pending. If anything is pending, it
        /// asks Yes/No/Cancel. Yes saves into the selected commentary and keeps the window open if
        /// a comment is refused; when no commentary is selected, Yes closes without saving. No
        /// closes and drops the pending edits, and Cancel keeps the window open.
        /// </summary>
        private void CommentaryEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SaveCurrentChangeToSaveLater();
            if ((_modifiedComments != null && _modifiedComments.Count > 0 ) || 
                (_commentsToDelete != null && _commentsToDelete.Count > 0 ) ||
                _commentaryInfoChanged)
            {
                switch (MessageBox.Show(this, 
                    Properties.Resources.AskToSaveCurrentChanges, 
                    Properties.Resources.SaveChangesText,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes))
                {
                    case MessageBoxResult.Yes:
                        if (this.cmbCommentaries.SelectedItem != null)
                        {
                            var currentCommentary = this.cmbCommentaries.SelectedItem as CommentaryInfo;
                            e.Cancel = !this.SaveCurrentChanges(currentCommentary);
                        }
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                    default:
                        e.Cancel = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The guard ignores any selection change raised while the commentary list is assigned.
        /// </summary>
        private void CommentaryEditor_Loaded(object sender, RoutedEventArgs e)
        {
            _isChangingCommentary = true;
            var availableCommentaries = CommentaryInfo.FindAvailableCommentaries();

            this.cmbCommentaries.ItemsSource = availableCommentaries;
            _isChangingCommentary = false;

            // Lists every neutral culture ordered by English name, for choosing the commentary's
            // language.
            var allCultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            this.cmbLanguages.ItemsSource = allCultures.OrderBy(l => l.EnglishName);

            // Books come from the first selected Bible only; without it the book list stays empty.
            if (SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
            {
                var selectedBibles = (Collection<BibleInfo>)SettingsBucket.DataBucket["SelectedBibles"];
                if (selectedBibles.Count > 0)
                {
                    _leadingBible = selectedBibles[0];
                    this.cmbBook.ItemsSource = _leadingBible.BibleBooks;
                }
            }
        }

        /// <summary>
        /// By the time this runs, SelectedItem is already the new commentary, so pending edits are
        /// saved into the removed one. The shown verse is stashed before the counts are checked.
        /// </summary>
        private void cmbCommentaries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isChangingCommentary == true) return;
            SaveCurrentChangeToSaveLater();
            // RemovedItems is empty on the first selection, so choosing the first commentary never
            // prompts.
            if (e.RemovedItems != null && 
                e.RemovedItems.Count > 0 &&
                ((_modifiedComments != null && _modifiedComments.Count > 0 ) ||
                (_commentsToDelete != null && _commentsToDelete.Count > 0) ||
                _commentaryInfoChanged))
            {
                switch (MessageBox.Show(this,
                    Properties.Resources.AskToSaveCurrentChanges,
                    Properties.Resources.SaveChangesText,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes))
                {
                    case MessageBoxResult.Yes:
                        // Saves into the commentary being left, because the pending edits belong
                        // to it.
                        var oldCommentary = e.RemovedItems[0] as CommentaryInfo;
                        if (!this.SaveCurrentChanges(oldCommentary))
                        {
                            // The edits that could not be saved stay with their own commentary.
                            _isChangingCommentary = true;
                            // Puts the old selection back under the guard, so this handler does
                            // not run again for the reverted selection.
                            this.cmbCommentaries.SelectedItem = oldCommentary;
                            _isChangingCommentary = false;
                            return;
                        }
                        break;
                    case MessageBoxResult.No:
                        // Choosing No discards all pending edits, deletions and info changes of
                        // the old commentary.
                        _modifiedComments.Clear();
                        _commentsToDelete.Clear();
                        _commentaryInfoChanged = false;
                        break;
                }
            }
            if (this.cmbCommentaries.SelectedItem != null)
            {
                _isChangingCommentary = true;
                var currentCommentary = this.cmbCommentaries.SelectedItem as CommentaryInfo;
                this.tbComments.ItemsSource = null;
                _isChangingCommentary = false;
                // Loads the new commentary's comments for the verse that is still selected.
                this.ReadNewComments();
            }
            // The bindings have already shown the new commentary's info, which is no edit.
            _commentaryInfoChanged = false;

        }

        /// <summary>
        /// Returns false when the data layer refuses a comment, such as one without text; the user
        /// is told why and the edits stay pending.
        /// </summary>
        private bool SaveCurrentChanges(CommentaryInfo currentCommentary)
        {
            // Works in this order: commentary info, then deletions, then updates. The info flag is
            // cleared before the comments are written. Deletions skip entries with an empty id.
            // The update loop stops at the first ArgumentException and leaves _modifiedComments
            // untouched. For example, with three pending edits and the second refused, the first
            // is written, all three stay pending, and false is returned.
            if (currentCommentary != null)
            {
                if ((_commentsToDelete != null && _commentsToDelete.Count > 0) ||
                (_modifiedComments != null && _modifiedComments.Count > 0) ||
                _commentaryInfoChanged)
                {

                    currentCommentary.SaveCommentaryInfo();
                    _commentaryInfoChanged = false;
                    if (_commentsToDelete.Count > 0)
                    {
                        // remove all deleted comments 
                        foreach (Comment singleComment in _commentsToDelete)
                        {
                            if (singleComment != null &&
                            singleComment.CommentId != Guid.Empty)
                            {
                                currentCommentary.DeleteComment(singleComment.CommentId);
                            }
                        }
                        _commentsToDelete.Clear();
                    }
                    if (_modifiedComments.Count > 0)
                    {
                        // update comments which have been modified 
                        foreach (Comment singleComment in _modifiedComments)
                        {
                            try
                            {
                                currentCommentary.UpdateComment(singleComment);
                            }
                            catch (ArgumentException ex)
                            {
                                MessageBox.Show(this, ex.Message, Properties.Resources.SaveChangesText, MessageBoxButton.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                        _modifiedComments.Clear();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stashes and saves; if a comment is refused, the method returns and the window stays open
        /// for correction.
        /// </summary>
        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.SaveCurrentChangeToSaveLater();
            if (this.cmbCommentaries.SelectedItem != null)
            {
                var currentCommentary = this.cmbCommentaries.SelectedItem as CommentaryInfo;
                if (!this.SaveCurrentChanges(currentCommentary)) return;
            }
            // The saved comments are detached, so closing does not stash them again.
            this.tbComments.ItemsSource = null;
            this.Close();
        }

        /// <summary>
        /// Closes without saving here; the Closing handler decides whether to prompt.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.SaveCurrentChangeToSaveLater();
            this.Close();
        }

        /// <summary>
        /// Choosing a book resets the chapter and verse lists. It then lists one label per chapter,
        /// for example ChapterName "Chapter" with ChapterCount 3 gives "Chapter 1", "Chapter 2",
        /// "Chapter 3".
        /// </summary>
        private void cmbBook_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cmbChapter.IsEnabled = false;
            this.cmbChapter.ItemsSource = null;
            this.cmbVerse.IsEnabled = false;
            this.cmbVerse.ItemsSource = null;
            if (this.cmbBook.SelectedItem != null)
            {
                var chapters = new Collection<string>();
                var currentBook = this.cmbBook.SelectedItem as BibleBook;
                if (currentBook != null)
                {
                    for (int i = 0; i < currentBook.ChapterCount; i++)
                    {
                        chapters.Add(string.Format("{0} {1}", _leadingBible.ChapterName, (i + 1)));
                    }
                }
                this.cmbChapter.ItemsSource = chapters;
                this.cmbChapter.IsEnabled = true;
            }
        }

        private void cmbChapter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cmbVerse.ItemsSource = null;
            this.cmbVerse.IsEnabled = false;
            if (this.cmbChapter.SelectedItem != null)
            {
                var verses = new Collection<string>();
                var currentBook = this.cmbBook.SelectedItem as BibleBook;
                // Chapter labels start at 1, so the zero-based index is shifted, for example index
                // 4 reads chapter 5. A null result leaves the verse list disabled.
                var availableVerses = currentBook.ReadChapterVerses(this.cmbChapter.SelectedIndex + 1);
                if (availableVerses != null)
                {
                    this.cmbVerse.ItemsSource = availableVerses;
                    this.cmbVerse.IsEnabled = true;
                }
            }

        }

        private void cmbVerse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edits to the verse being left are stashed before the new verse's comments replace
            // the tabs.
            this.SaveCurrentChangeToSaveLater();
            this.ReadNewComments();
        }

        private void AddComment_Click(object sender, RoutedEventArgs e)
        {
            // The tabs hold a list only while a commentary and a verse are chosen.
            if (this.tbComments.ItemsSource != null)
            {
                // The new comment covers the chosen verse. Its id is given here so that it keeps
                // its own place among the pending edits; it is saved with the other shown comments.
                var newComment = new Comment();
                // The id is given here, so the stash and the delete list can match this comment by
                // CommentId before it is ever saved.
                newComment.CommentId = Guid.NewGuid();
                newComment.Location = new VerseRangeCollection();
                // Covers exactly the selected verse, as a range of one verse.
                newComment.Location.Add(new VerseRange(new VerseNumber(((VerseText)this.cmbVerse.SelectedItem).Location)));
                var newComments = this.tbComments.ItemsSource as Collection<Comment>;
                newComments.Add(newComment);
                // Collection<T> raises no change notifications, so the source is detached and
                // reattached to make the tabs show the added item.
                this.tbComments.ItemsSource = null;
                this.tbComments.ItemsSource = newComments;
                this.tbComments.SelectedItem = newComment;

                // There is at least one comment now, so the delete button becomes enabled.
                this.SetStateOfCommentButtons(newComments);
            }
        }

        private void DeleteComment_Click(object sender, RoutedEventArgs e)
        {
            if (this.tbComments.SelectedItem != null)
            {
                // The comment leaves the shown list and is recorded for deletion. ReadNewComments
                // also hides it when this verse is shown again.
                _commentsToDelete.Add(this.tbComments.SelectedItem as Comment);
                // An edit stashed on an earlier visit would otherwise write the comment back.
                _modifiedComments.Remove(this.tbComments.SelectedItem as Comment);
                var newComments = this.tbComments.ItemsSource as Collection<Comment>;
                newComments.Remove(this.tbComments.SelectedItem as Comment);
                this.tbComments.ItemsSource = null;
                // Reattached for the same reason as in AddComment_Click: the collection does not
                // notify the tabs.
                this.tbComments.ItemsSource = newComments;

                this.SetStateOfCommentButtons(newComments);
            }
        }



        /// <summary>
        /// Any text change in the info fields counts as an edit, including changes the bindings
        /// make.
        /// </summary>
        private void CommentaryInfoChanged(object sender, TextChangedEventArgs e)
        {
            _commentaryInfoChanged = true;
        }

        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A language pick counts as an info edit, in the same way as a text change.
            _commentaryInfoChanged = true;
        }


        private void SaveCurrentChangeToSaveLater()
        {

            // Does nothing while a selection is being changed from code.
            if (_isChangingCommentary == true) return;
            if (this.tbComments.ItemsSource != null)
            {
                var newComments = this.tbComments.ItemsSource as Collection<Comment>;
                // Only shown comments that differ from their stored copy, or are new, are stashed.
                foreach (Comment singleComment in newComments)
                {
                    // The stored snapshot is compared as a tuple of id, title and text. A comment
                    // whose title was edited no longer matches and is stashed. A new comment is
                    // never in the snapshot, so it is always stashed.
                    if (_loadedComments.Contains((singleComment.CommentId, singleComment.CommentTitle, singleComment.CommentText))) continue;
                    // A comment waiting for deletion is not stashed, so saving does not write it back.
                    if (_commentsToDelete.FirstOrDefault(c => c.CommentId == singleComment.CommentId) != null) continue;
                    // if there is already a modified comment inside the storage 
                    // remove it from the list and add the updated one 
                    var commentFromSaveList = _modifiedComments.FirstOrDefault(c => c.CommentId == singleComment.CommentId);
                    if (commentFromSaveList != null)
                    {
                        _modifiedComments.Remove(commentFromSaveList);
                    }
                    // The shown instance replaces any earlier stashed copy, so the newest edit
                    // wins.
                    _modifiedComments.Add(singleComment);
                }
            }
        }

        private void ReadNewComments()
        {
            // Cleared first, so no tabs remain when a verse or commentary is missing.
            this.tbComments.ItemsSource = null;
            if (this.cmbVerse.SelectedItem != null && this.cmbCommentaries.SelectedItem != null)
            {
                var currentVerseNumber = ((VerseText)this.cmbVerse.SelectedItem).Location;
                var currentCommentary = this.cmbCommentaries.SelectedItem as CommentaryInfo;
                var newComments = currentCommentary.GetCommentFor(currentVerseNumber);
                // The snapshot is taken from the stored copies before the stashed edits replace
                // them. A restored edit still differs from the snapshot, so it is stashed again
                // when the verse is left.
                _loadedComments = newComments.Select(c => (c.CommentId, c.CommentTitle, c.CommentText)).ToList();
                for (int i = 0; i < newComments.Count; i++)
                {
                    // A comment found in both lists is not restored; the deletion check below
                    // removes it.
                    var commentFromSaveList = _modifiedComments.FirstOrDefault(c => c.CommentId == newComments[i].CommentId);
                    var commentFromDeleteList = _commentsToDelete.FirstOrDefault(c => c.CommentId == newComments[i].CommentId);
                    // Unsaved edits replace the loaded copies at the same index, so they survive
                    // moving between verses. Comments marked for deletion are not shown again.
                    if (commentFromSaveList != null && commentFromDeleteList == null)
                    {
                        newComments.RemoveAt(i);
                        newComments.Insert(i, commentFromSaveList);
                    }
                    if (commentFromDeleteList != null)
                        newComments.RemoveAt(i--);
                }


                this.tbComments.ItemsSource = newComments;
                this.SetStateOfCommentButtons(newComments);
                if (newComments.Count > 0)
                {
                    // The first tab is selected, so DeleteComment_Click has a target right away.
                    this.tbComments.SelectedIndex = 0;
                }
            }
        }

        private void SetStateOfCommentButtons(Collection<Comment> newComments)
        {
            // Deleting is possible only while at least one comment is shown.
            this.btnDeleteComment.IsEnabled = newComments != null && newComments.Count > 0;

        }
    }
}
