/*
 * Tests LegacyImportProcessor. Each test writes a legacy index named book.inf and its chapter
 * files into a temp folder, then runs ProcessFile. It then finds the saved book with
 * BookInfo.FindAvailableBooks by its short name. The processor's events are the only direct
 * output: ImportStep reports progress, and ImportFinished carries IsError and Message. The finally
 * blocks delete both the saved .bk file in the application root's Books folder and the temp
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Bible.Common;
using Component.BooksTools.DockPanel;
using Source.BookData;
using Xunit;

namespace Bible.Tests
{
    /// <summary>
    /// The legacy importer on an index and chapter files made in a temp folder; the book it saves
    /// under the application root (Books) is removed afterwards.
    /// </summary>
    public class BooksImportTests
    {
        [Fact]
        public void LegacyIndexIsImportedWithEveryChapterAndItsTexts()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A random upper-case ABBREV of "T" plus ten hex characters makes the short name, and
            // so the .bk file name, unique to this run.
            string name = "T" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
            Directory.CreateDirectory(folder);
            string index = Path.Combine(folder, "book.inf");
            // The index has sections: SUBROOT with TITLE, ART with ABBREV, CHAPTERS listing file
            // names and NAMES giving chapter titles by number.
            File.WriteAllText(index, "[SUBROOT]\nTITLE=Legacy book\n[ART]\nABBREV=" + name +
                "\n[CHAPTERS]\n1=ch1.txt\n2=ch2.txt\n3=ch3.txt\n[NAMES]\n1=First\n2=Second\n3=Third\n");
            // Each chapter file starts with three lines that must not show up as text. The test
            // expects "[12] " stripped, blank lines dropped, spaces trimmed, and ",," and "''"
            // turned into straight double quotes, giving "Said \"yes\"".
            for (int i = 1; i <= 3; i++)
                File.WriteAllText(Path.Combine(folder, "ch" + i + ".txt"),
                    "head\nhead\nhead\n[12] Text " + i + "\n\n  Said ,,yes''  \n");

            ImportFinishedEventArgs finished = null;
            double lastStep = -1;
            IImportProcessor processor = new LegacyImportProcessor();
            processor.ImportStep += (s, e) => lastStep = e.ProgressPercentage;
            processor.ImportFinished += (s, e) => finished = e;
            try
            {
                // An empty title takes the index's TITLE.
                processor.ProcessFile(index, "", "Author");

                Assert.False(finished.IsError, finished.Message);
                // The last ImportStep of a finished import must report 100.
                Assert.Equal(100, lastStep);
                BookInfo book = BookInfo.FindAvailableBooks().Single(b => b.ShortName == name);
                Assert.Equal("Legacy book", book.Title);
                Assert.Equal("Author", book.Authors);
                Assert.Equal(new[] { "First", "Second", "Third" }, book.Chapters.Select(c => c.Title));
                foreach (BookChapter chapter in book.Chapters)
                {
                    int no = book.Chapters.IndexOf(chapter) + 1;
                    Assert.Equal(new[] { "Text " + no, "Said \"yes\"" }, chapter.TextItems.Select(t => t.Text));
                    Assert.All(chapter.TextItems, t => Assert.Equal(BookTextType.Paragraph, t.Type));
                }
            }
            finally
            {
                File.Delete(Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Books", name + ".bk"));
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LegacyIndexWithoutAbbrevOrNameGetsGeneratedOnes()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string index = Path.Combine(folder, "book.inf");
            // There is no ABBREV, and the expected short name ZQXLEG matches the first three
            // letters of each title word, upper-cased. NAMES covers only chapter 1, so chapter 2
            // is expected to take its file name without the extension, "ch2".
            File.WriteAllText(index, "[SUBROOT]\nTITLE=Zqx Legacy\n[CHAPTERS]\n1=ch1.txt\n2=ch2.txt\n[NAMES]\n1=First\n");
            for (int i = 1; i <= 2; i++)
                File.WriteAllText(Path.Combine(folder, "ch" + i + ".txt"), "head\nhead\nhead\nText\n");

            ImportFinishedEventArgs finished = null;
            IImportProcessor processor = new LegacyImportProcessor();
            processor.ImportFinished += (s, e) => finished = e;
            try
            {
                processor.ProcessFile(index, "", "Author");

                Assert.False(finished.IsError, finished.Message);
                BookInfo book = BookInfo.FindAvailableBooks().Single(b => b.ShortName == "ZQXLEG");
                Assert.Equal(new[] { "First", "ch2" }, book.Chapters.Select(c => c.Title));
            }
            finally
            {
                File.Delete(Path.Combine(CommonFunctions.GetApplicationRootFolder(), "Books", "ZQXLEG.bk"));
                Directory.Delete(folder, true);
            }
        }
    }
}
