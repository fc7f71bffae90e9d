/*
 * Tests the translation data layer on a translation made for each test. The constructor builds a
 * BibleInfo with two books, saves its information and adds six verses. Each test then reads it
 * back through FindAvailableBibles or works on the in-memory object. Reload finds the saved copy
 * by its random Code, so other translations in the same folder don't get in the way. Two tests
 * change shared state, the settings bucket's SelectedBibles and the saved book-name versions, and
 * put it back in finally blocks so later tests see the old values.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Bible.Common;
using Bible.Common.Data;
using Source.BibleBookNamesData;
using Source.BibleData;
using Xunit;

namespace Bible.Tests
{
    /// <summary>
    /// Each test gets its own translation, saved and filled the way the converter does it, under
    /// the test run's Bibles folder; Dispose removes it.
    /// </summary>
    public class BibleDataTests : IDisposable
    {
        /// <summary>
        /// The translation as the constructor wrote it. Dispose deletes the file at its SourcePath,
        /// and Reload matches on its Code.
        /// </summary>
        private readonly BibleInfo _bible;

        public BibleDataTests()
        {
            // Code is "T" plus the first 8 hex digits of a new Guid, so each test instance saves
            // under a file name of its own. Version 1.10 is checked after the reload to make sure
            // the minor part survives.
            _bible = new BibleInfo
            {
                Name = "Test Bible", Code = "T" + Guid.NewGuid().ToString("N").Substring(0, 8), Language = "en",
                ChapterName = "Chapter", VerseName = "Verse", NumberingType = NumberingType.Arabic,
                Version = new Version(1, 10), OldTestamentName = "Old Testament", NewTestamentName = "New Testament"
            };
            // Book codes are VerseNumber(book, 0, 0): 1 for Genesis and 43 for John. These are the
            // same numbers as the first three digits of the verse keys below.
            _bible.BibleBooks.Add(new BibleBook { Code = new VerseNumber(1, 0, 0), FullName = "Genesis", ShortName = "Gen", GroupTypeName = BibleBookGroup.OldTestamentGroupTypeName });
            _bible.BibleBooks.Add(new BibleBook { Code = new VerseNumber(43, 0, 0), FullName = "John", ShortName = "Jn", GroupTypeName = BibleBookGroup.NewTestamentGroupTypeName });
            // The translation and book information is saved first, and the verses are then added
            // to that saved translation. Verse keys are book, chapter and verse with three digits
            // each, so "001002001" is Genesis 2:1.
            _bible.SaveBibleInformation();
            _bible.AddBibleVerse("001001001", "In the beginning God created the heaven and the earth.");
            _bible.AddBibleVerse("001001002", "And the earth was without form, and void.");
            _bible.AddBibleVerse("001001003", "And God said, Let there be light: and there was light.");
            _bible.AddBibleVerse("001002001", "Thus the heavens and the earth were finished.");
            _bible.AddBibleVerse("001002002", "And on the seventh day God ended his work.");
            // The six verses are Genesis 1:1-3, Genesis 2:1-2 and John 3:16. The first test
            // expects ChapterCount 2 and 3, so John counts 3 chapters although only its chapter 3
            // has a verse.
            _bible.AddBibleVerse("043003016", "For god so loved the world.");
        }

        public void Dispose()
        {
            // The translation file is deleted first. The folder is removed only when nothing else
            // is left in it, so other translations saved in the Bibles folder are kept.
            File.Delete(_bible.SourcePath);
            string folder = Path.GetDirectoryName(_bible.SourcePath);
            if (!Directory.EnumerateFileSystemEntries(folder).Any())
                Directory.Delete(folder);
        }

        private BibleInfo Reload()
        {
            // Reads the translation back from disk instead of reusing _bible, so the assertions
            // check what was saved. Single fails the test if the Code is missing or found twice.
            return BibleInfo.FindAvailableBibles().Single(b => b.Code == _bible.Code);
        }

        [Fact]
        public void FindsSavedTranslationWithBooksAndTestamentNames()
        {
            BibleInfo bible = Reload();
            // The saved path must be the application root, then Bibles, then Code plus ".btx".
            // ToString gives the Name, and ApocryphaName stays null because none was set.
            Assert.Equal(Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Bibles", _bible.Code + ".btx"), bible.SourcePath);
            Assert.Equal("Test Bible", bible.ToString());
            Assert.Equal(new Version(1, 10), bible.Version);
            Assert.Equal("Old Testament", bible.OldTestamentName);
            Assert.Equal("New Testament", bible.NewTestamentName);
            Assert.Null(bible.ApocryphaName);
            Assert.Equal(new[] { "Genesis", "John" }, bible.BibleBooks.Select(b => b.ToString()));
            Assert.Equal(new[] { 2, 3 }, bible.BibleBooks.Select(b => b.ChapterCount));
            // Each reloaded book points back to the BibleInfo it was read through, not to _bible.
            Assert.Same(bible, bible.BibleBooks[1].Bible);
        }

        [Fact]
        public void ReadsChaptersVersesAndRanges()
        {
            BibleInfo bible = Reload();
            BibleBook genesis = bible.BibleBooks[0];
            // Genesis 1 holds verses 1 to 3. Ranges include both ends and may cross chapters:
            // 001001003-001002001 gives 1:3 and 2:1.
            Assert.Equal(3, genesis.ReadChapterVerses(1).Count);
            Assert.Equal("And the earth was without form, and void.", bible.ReadBibleText(new VerseNumber(1, 1, 2)).Text);
            Assert.Equal(new[] { "001001002", "001001003" }, bible.ReadBibleText(new VerseRange("001001002", "001001003")).Select(v => v.Location.ToString()));
            Assert.Equal(new[] { "001001003", "001002001" }, bible.ReadBibleText(new VerseRange("001001003", "001002001")).Select(v => v.Location.ToString()));
            // The collection holds two ranges separated by ';'. Genesis 1:1-1:2 gives two verses
            // and 043003016-043003016 gives one, 3 in all.
            Assert.Equal(3, bible.ReadBibleText(new VerseRangeCollection("001001001-001001002;043003016-043003016")).Count);
            // The verse is added through _bible, a different object from the reloaded bible. The
            // next asserts pass only if reads through bible see writes made through another
            // instance.
            _bible.AddBibleVerse("043001001", "In the beginning was the Word.");
            // This range crosses books. From Genesis 2:1 to John 1:1 it gives 2:1, 2:2 and John
            // 1:1, but not John 3:16, which lies after the end.
            Assert.Equal(new[] { "001002001", "001002002", "043001001" }, bible.ReadBibleText(new VerseRange("001002001", "043001001")).Select(v => v.Location.ToString()));
            // From 1:1 to John 1:1 gives the five Genesis verses plus John 1:1, so 6.
            Assert.Equal(6, bible.ReadBibleText(new VerseRange("001001001", "043001001")).Count);

            // The reference links and tooltips read through the leading translation.
            object selected = CommonFunctions.GetObjectFromSettingsBucket<object>("SelectedBibles");
            // The old value is kept in selected and written back in finally, so other tests see
            // the settings bucket as it was.
            SettingsBucket.DataBucket["SelectedBibles"] = new Collection<BibleInfo> { bible };
            try
            {
                // With only bible selected, it is the leading translation, and GetVerseText,
                // GetVersesInRange and ToString(true) read through it. "Gen 1:1 - 2" uses the
                // book's ShortName and leaves out the chapter on the right because it does not
                // change.
                Assert.Same(bible, BibleInfo.GetLeadingTranslation());
                Assert.Equal("For god so loved the world.", new VerseNumber(43, 3, 16).GetVerseText().Text);
                Assert.Equal(2, new VerseRange("001001001", "001001002").GetVersesInRange().Count);
                Assert.Equal("Gen 1:1 - 2", new VerseRange("001001001", "001001002").ToString(true));
            }
            finally
            {
                SettingsBucket.DataBucket["SelectedBibles"] = selected;
            }
        }

        [Fact]
        public void VerseReferencesCompareAndFormatByValue()
        {
            // VerseNumber equality is by value through both Equals overloads, and two default
            // instances hash the same.
            Assert.True(new VerseNumber(1, 2, 3).Equals(new VerseNumber(1, 2, 3)));
            Assert.True(new VerseNumber(1, 2, 3).Equals((object)new VerseNumber(1, 2, 3)));
            Assert.Equal(new VerseNumber().GetHashCode(), new VerseNumber().GetHashCode());

            // The book list passed to ToString is used instead of the translation's own books. The
            // Exodus entry has no Code, yet it names book 002 in the expected text. In the short
            // form the end shows its chapter only because it differs (1:2 - 2:2). In the long form
            // each end carries the full book name.
            var books = new Collection<BibleBook> { _bible.BibleBooks[0], new BibleBook { FullName = "Exodus", ShortName = "Exo" } };
            Assert.Equal("Gen 1:2 - 2:2", new VerseRange("001001002", "001002002").ToString(books, true, ":"));
            Assert.Equal("Genesis 1:1 - Exodus 1:1", new VerseRange("001001001", "002001001").ToString(books, false, ":"));
        }

        [Fact]
        public void UpdatesAndDeletesVerses()
        {
            BibleInfo bible = Reload();
            VerseText verse = bible.ReadBibleText(new VerseNumber(1, 1, 1));
            // The title is put first in TextParts as a MidTextTitle. After UpdateVerse, the reread
            // verse gives it as TextTitle, while Text keeps only the verse words.
            verse.TextParts.Insert(0, new TextPart("The creation", TextPartType.MidTextTitle));
            bible.UpdateVerse(verse);
            bible.DeleteVerse(new VerseNumber(1, 1, 2));
            // Deleting needs a full reference. A VerseNumber with a null verse is rejected with
            // ArgumentException, and the earlier delete leaves 1:2 reading back as null.
            Assert.Throws<ArgumentException>(() => bible.DeleteVerse(new VerseNumber(1, 1, null)));

            VerseText updated = bible.ReadBibleText(new VerseNumber(1, 1, 1));
            Assert.Equal("The creation", updated.TextTitle);
            Assert.Equal("In the beginning God created the heaven and the earth.", updated.Text);
            Assert.Null(bible.ReadBibleText(new VerseNumber(1, 1, 2)));
        }

        [Fact]
        public void SearchesWordsPhrasesCaseAndBookLimits()
        {
            BibleInfo bible = Reload();
            // Wraps BibleInfo.Search for bible and returns the locations found as nine-digit
            // strings, in result order.
            Func<string, bool, VerseNumber, string[]> search = (text, caseSensitive, from) =>
                BibleInfo.Search(new BibleSearchParameters(bible, text, from, null, caseSensitive)).Select(v => v.Location.ToString()).ToArray();

            // Without case sensitivity, "God" also finds the lower-case "god" in John 3:16. With
            // case sensitivity, that verse drops out.
            Assert.Equal(new[] { "001001001", "001001003", "001002002", "043003016" }, search("God", false, null));
            Assert.Equal(new[] { "001001001", "001001003", "001002002" }, search("God", true, null));
            // A trailing space must not turn the case-sensitive search into "match everything".
            Assert.Equal(new[] { "043003016" }, search("god ", true, null));
            // Quotes make a phrase: "the heavens" matches only Genesis 2:1. Starting the search at
            // book 2 skips all of Genesis, and "Moses" occurs nowhere, so that result is empty.
            Assert.Equal(new[] { "001002001" }, search("\"the heavens\"", false, null));
            Assert.Equal(new[] { "043003016" }, search("God", false, new VerseNumber(2, 1, 1)));
            Assert.Empty(search("Moses", false, null));
        }

        [Fact]
        public void ParsesTypedReferences()
        {
            // Each result is a range collection of nine-digit keys. "1 John" maps to book 62, and
            // a single verse is a range from and to itself. "Gen. 1:1,3-5." splits into two
            // ranges, with the final period ignored. A number without chapter and verse gives
            // null.
            Assert.Equal("043003016-043003016", BibleInfo.ParseTypedVerseText("John 3:16").ToString());
            Assert.Equal("062001001-062001003", BibleInfo.ParseTypedVerseText("1 John 1:1-3").ToString());
            Assert.Equal("001001001-001001001;001001003-001001005", BibleInfo.ParseTypedVerseText("Gen. 1:1,3-5.").ToString());
            Assert.Null(BibleInfo.ParseTypedVerseText("in 1 "));
            // Inside a sentence the candidate begins with the end of the word before the book.
            Assert.Equal("043003016-043003016", BibleInfo.ParseTypedVerseText("e John 3:16").ToString());
            Assert.Equal("062001001-062001001", BibleInfo.ParseTypedVerseText("e 1 John 1:1").ToString());
        }

        [Fact]
        public void ReadsAndSavesBookNames()
        {
            BookNameVersions versions = new BookNameVersions();
            // The default name list has 66 entries, and the first belongs to book 1 and includes
            // "Gen".
            Assert.Equal(66, versions.NameVersions.Count);
            Assert.Equal(1, versions.NameVersions[0].BookNumber);
            Assert.Contains("Gen", versions.NameVersions[0]);

            // Saving writes the shared name list. The finally block loads it again, removes
            // "Bereshit" and saves, so the stored names stay as before even when an assert fails.
            versions.NameVersions[0].Add("Bereshit");
            try
            {
                versions.SaveSaveBookNameVersions();
                Assert.Contains("Bereshit", new BookNameVersions().NameVersions[0]);
                // A newly saved alternative name is used by ParseTypedVerseText right away.
                Assert.Equal("001001001-001001001", BibleInfo.ParseTypedVerseText("Bereshit 1:1").ToString());
            }
            finally
            {
                BookNameVersions restore = new BookNameVersions();
                restore.NameVersions[0].Remove("Bereshit");
                restore.SaveSaveBookNameVersions();
            }
        }
    }
}
