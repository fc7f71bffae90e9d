/*
 * Runs the book, commentary, dictionary and bookmark stores end to end on real files. Each source
 * is saved, found again through its Find method by its unique short name, read, changed and
 * deleted. A finally block removes the source file even if an assert fails. The bookmark test
 * removes its folder only when the test created it.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Bible.Common;
using Component.Bookmarks.Data;
using Source.BibleData;
using Source.BookData;
using Source.CommentaryData;
using Source.DictionaryData;
using Xunit;

namespace Bible.Tests
{
    /// <summary>
    /// Books, commentaries and dictionaries are made under the application root (Books, Cmnt,
    /// Dict) with a unique short name and removed afterwards; bookmarks live in the user settings
    /// folder.
    /// </summary>
    public class DataSourcesTests
    {
        /// <summary>
        /// "t" plus the first 10 hex digits of a GUID gives an 11-character name, unlikely to clash
        /// with real sources or other runs.
        /// </summary>
        private static string UniqueName()
        {
            return "t" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void BookChaptersAreSavedFoundReadDeletedAndSearched()
        {
            string name = UniqueName();
            var book = new BookInfo { Title = name, ShortName = name, Language = "en" };
            // The book must be saved before chapters are added, because each chapter saves itself
            // into the book's source.
            book.SaveBookInfo();
            try
            {
                foreach (string title in new[] { "One", "Two" })
                {
                    var chapter = new BookChapter { Title = title };
                    book.Chapters.Add(chapter);
                    chapter.TextItems.Add(new ChapterText { Text = title + " first", Type = BookTextType.ChapterTitle });
                    chapter.TextItems.Add(new ChapterText { Text = title + " second", Type = BookTextType.Paragraph });
                    // Saving after each chapter is filled stores its title and both text items;
                    // the chapter order follows the order they were added.
                    chapter.SaveChapterInformation();
                }

                var found = BookInfo.FindAvailableBooks().Single(b => b.ShortName == name);
                Assert.Equal(new[] { "One", "Two" }, found.Chapters.Select(c => c.Title));
                // The number after '|' is a zero-based chapter index, so "|1" is the second
                // chapter, "Two".
                Assert.Equal(new[] { "Two first", "Two second" }, new BookLocation(name + "|1").GetBookChapter().TextItems.Select(t => t.Text));

                found.DeleteBookChapter(found.Chapters[0].Id);
                // A new BookInfo built from SourcePath rereads the file, which proves the delete
                // was stored and not only done in memory.
                Assert.Equal(new[] { "Two" }, new BookInfo(found.SourcePath).Chapters.Select(c => c.Title));

                // Only paragraphs are searched; the hit tells its place in the book (021 reads it so).
                var hit = Assert.Single(BookInfo.Search(new BookSearchParameters(new Collection<BookInfo> { found }, "o", false)));
                // "Two first" also contains "o", but its type is ChapterTitle, so only the
                // paragraph matches.
                Assert.Equal("Two second", hit.Text);
                Assert.Equal("Two", hit.ResourceLocation.GetBookChapter().Title);
                Assert.Empty(BookInfo.Search(new BookSearchParameters(new Collection<BookInfo> { found }, "missing", false)));
                // "Two second" lacks "first" yet is returned, so a paragraph matches when it
                // contains any one of the search words.
                Assert.Equal(new[] { "Two second" }, BookInfo.Search(new BookSearchParameters(new Collection<BookInfo> { found }, "first second", false)).Select(t => t.Text));
            }
            finally
            {
                // SourcePath is set by SaveBookInfo, so the file is removed even when an assert
                // above throws.
                File.Delete(book.SourcePath);
            }
        }

        [Fact]
        public void CommentIsFoundForVersesInsideItsRangeOnly()
        {
            string name = UniqueName();
            var commentary = new CommentaryInfo { Name = name, ShortName = name, Language = "en" };
            commentary.SaveCommentaryInfo();
            try
            {
                var comment = new Comment
                {
                    CommentText = "Text",
                    CommentTitle = "Title",
                    Location = new VerseRangeCollection { new VerseRange(new VerseNumber(43, 3, 16), new VerseNumber(43, 3, 18)) }
                };
                // UpdateComment both creates and replaces: this first call adds the comment and
                // sets its CommentId.
                commentary.UpdateComment(comment);

                var found = CommentaryInfo.FindAvailableCommentaries().Single(c => c.ShortName == name);
                Assert.Equal(name, found.ToString());
                // Verse 17 lies between 16 and 18 of the same chapter, so the single comment is
                // found; verse 19 lies past the end.
                Assert.Equal(comment.CommentId, Assert.Single(found.GetCommentFor(new VerseNumber(43, 3, 17))).CommentId);
                Assert.Empty(found.GetCommentFor(new VerseNumber(43, 3, 19)));

                comment.CommentText = "Changed";
                // Updating with the same CommentId replaces the stored text instead of adding a
                // second comment, so GetCommentFor still returns exactly one.
                found.UpdateComment(comment);
                Assert.Equal("Changed", Assert.Single(found.GetCommentFor(new VerseNumber(43, 3, 16))).CommentText);

                // A range into the next chapter covers the rest of its first chapter.
                comment.Location = new VerseRangeCollection { new VerseRange(new VerseNumber(43, 3, 16), new VerseNumber(43, 4, 2)) };
                found.UpdateComment(comment);
                // With the range ending at chapter 4 verse 2, verse 20 of chapter 3 and verse 1 of
                // chapter 4 fall inside, while verse 3 of chapter 4 falls outside.
                Assert.Single(found.GetCommentFor(new VerseNumber(43, 3, 20)));
                Assert.Single(found.GetCommentFor(new VerseNumber(43, 4, 1)));
                Assert.Empty(found.GetCommentFor(new VerseNumber(43, 4, 3)));

                found.DeleteComment(comment.CommentId);
                // After the delete, no verse of the former range returns the comment.
                Assert.Empty(found.GetCommentFor(new VerseNumber(43, 3, 16)));
            }
            finally
            {
                File.Delete(commentary.SourcePath);
            }
        }

        [Fact]
        public void DictionaryEntriesAreAddedListedExplainedUpdatedAndDeleted()
        {
            string name = UniqueName();
            var dictionary = new DictionaryInfo { Title = name, ShortTitle = name, Language = "en" };
            dictionary.SaveDictionaryInfo();
            try
            {
                dictionary.AddDictionaryEntry("beta", "Second letter");
                // Entries are added out of order; GetAllEntries returns them sorted, alpha before
                // beta.
                dictionary.AddDictionaryEntry("alpha", "First letter");

                var found = DictionaryInfo.FindAvailableDictionaries().Single(d => d.ShortTitle == name);
                Assert.Equal(new[] { "alpha", "beta" }, found.GetAllEntries());
                Assert.Equal("First letter", found.ReadEntryExplanation("alpha"));

                // Update replaces the explanation of an existing entry and leaves the entry list
                // unchanged.
                found.UpdateDictionaryEntry("alpha", "The first letter");
                found.DeleteDictionaryEntry("beta");
                Assert.Equal(new[] { "alpha" }, found.GetAllEntries());
                Assert.Equal("The first letter", found.ReadEntryExplanation("alpha"));
            }
            finally
            {
                File.Delete(dictionary.SourcePath);
            }
        }

        [Fact]
        public void BookmarkGroupsKeepTheirBookmarks()
        {
            string folder = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks");
            // Remembers whether the Bookmarks folder was already there, so cleanup never deletes a
            // user's existing bookmarks.
            bool existed = Directory.Exists(folder);
            try
            {
                var top = new BookmarkGroup { Name = "Top" };
                BookmarksManager.CreateBookmarkGroup(top);
                // A child group points at its parent through ParentGroupId, which is set only
                // after CreateBookmarkGroup has given top its GroupId.
                var child = new BookmarkGroup { Name = "Child", ParentGroupId = top.GroupId };
                BookmarksManager.CreateBookmarkGroup(child);

                var bookmark = new Bookmark { Type = BookmarkType.Book, Location = "abc|1|2", Text = "Old", Name = "Mark", Parent = child };
                BookmarksManager.CreateOrUpdateBookmark(bookmark);
                bookmark.Text = "New";
                // The second call updates the same bookmark, so one bookmark with Text "New" is
                // stored.
                BookmarksManager.CreateOrUpdateBookmark(bookmark);

                // The no-argument call returns top-level groups, and the bookmark is held by the
                // child group, so top's Children is empty.
                Assert.Empty(BookmarksManager.GetBookmarkGroups().Single(g => g.GroupId == top.GroupId).Children);
                // Passing a group id returns that group's subgroups, here only Child, with its
                // bookmarks loaded into Children.
                var readChild = Assert.Single(BookmarksManager.GetBookmarkGroups(top.GroupId));
                var readMark = Assert.Single(readChild.Children);
                Assert.Equal(("Child", child.GroupId, "Mark", "New", BookmarkType.Book, "abc|1|2"),
                    (readChild.Name, readMark.Parent.GroupId, readMark.Name, readMark.Text, readMark.Type, readMark.Location));

                // GroupId is the primary key.
                Assert.ThrowsAny<SqlCeException>(() => BookmarksManager.CreateBookmarkGroup(child));
            }
            finally
            {
                // A folder that existed before the test is left in place, together with the groups
                // this test created in it.
                if (!existed)
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
