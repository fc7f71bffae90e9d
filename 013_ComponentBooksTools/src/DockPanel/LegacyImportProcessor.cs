/*
 * Imports a book described by an INI-style index file. ProcessFile reads the SUBROOT, ART,
 * CHAPTERS and NAMES sections and builds a BookInfo, which it saves. It then reads each listed
 * chapter text file, relative to the index file's folder, into a BookChapter and saves that
 * chapter. ReadChapterFile turns each chapter line into a paragraph item. Progress is raised
 * through ImportStep after the book and after each chapter. ImportFinished is raised once at the
 * end, carrying the error message if the import failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using Bible.Common;
using Source.BookData;

namespace Component.BooksTools.DockPanel
{
    public class LegacyImportProcessor : IImportProcessor
    {
        public event ImportFinishedEventHandler ImportFinished;
        public event ImportStepEventHandler ImportStep;

        public void ProcessFile(string filePath, string bookTitle, string author)
        {
            try
            {
                string rootFolder = Path.GetDirectoryName(filePath);
                IniFileParser parser = new IniFileParser(filePath);

                Dictionary<string, string> subRootSections = parser.GetSectionKeysAndValues("SUBROOT");
                Dictionary<string, string> ArtSections = parser.GetSectionKeysAndValues("ART");

                // Without a SUBROOT section nothing is imported, but ImportFinished is still
                // raised with no error.
                if (subRootSections != null)
                {
                    if (string.IsNullOrEmpty(bookTitle))
                        bookTitle = subRootSections["TITLE"];

                    BookInfo book = new BookInfo();

                    book.Title = bookTitle;
                    book.ShortName = ArtSections != null && ArtSections.ContainsKey("ABBREV") ? ArtSections["ABBREV"] : null;
                    if (string.IsNullOrEmpty(book.ShortName))
                        book.ShortName = CreateBookShortName(bookTitle);

                    // This runs before SaveBookInfo, so it acts on the short name that the new
                    // book info is saved under.
                    BookInfo.DeleteSourceFile(book.ShortName);
                    book.Authors = author;

                    book.Language = "pl";

                    book.SaveBookInfo();

                    if (ImportStep != null)
                        ImportStep(this, new ImportStepEventArgs(
                                                 string.Format("{0} - ({1}); {2}", 
                                                    bookTitle, book.ShortName, book.Authors), 
                                                    0, false));

                    Dictionary<string, string> chaptersSections = parser.GetSectionKeysAndValues("CHAPTERS");
                    Dictionary<string, string> chapterTitles = parser.GetSectionKeysAndValues("NAMES");

                    // A missing CHAPTERS section makes this throw, which ends the import through
                    // the catch.
                    int count = chaptersSections.Count;

                    // Chapter keys must be the numbers 1 to count with no padding. With keys 1, 2
                    // and 5, count is 3, so "3" is not found and chapter 5 is never read.
                    for (int i = 1; i <= count; i++)
                    {
                        string key = i.ToString();
                        if (chaptersSections.ContainsKey(key))
                        {
                            string chapterFile = (string)chaptersSections[key];
                            string chapterTitle = string.Empty;
                            // Without a NAMES entry the chapter title is the file name without
                            // its extension, e.g. "ch01.txt" gives "ch01".
                            if(chapterTitles != null && chapterTitles.ContainsKey(key))
                                chapterTitle = (string)chapterTitles[key];
                            else
                                chapterTitle = Path.GetFileNameWithoutExtension(chapterFile);

                            BookChapter bookChapter = new BookChapter();
                            // The chapter is added to the book before it is filled and saved.
                            book.Chapters.Add(bookChapter);

                            bookChapter.Title = chapterTitle;

                            ReadChapterFile(bookChapter, Path.Combine(rootFolder, chapterFile));
                            bookChapter.SaveChapterInformation();

                            if (ImportStep != null)
                                ImportStep(this, new ImportStepEventArgs(chapterTitle, 
                                                        (double)(i * 100 / count), false));
                        }
                    }
                }

                if (ImportFinished != null)
                    ImportFinished(this, new ImportFinishedEventArgs(null, false));
            }
            catch (Exception ex)
            {
                // With a subscriber, the error is passed on as event data. With none, the
                // exception propagates to the caller.
                if (ImportFinished != null)
                    ImportFinished(this, new ImportFinishedEventArgs("Import failed, " + ex.Message, true));
                else
                    throw;
            }
        }

        /// <summary>
        /// Builds an uppercase abbreviation from the title's space-separated words. A single word
        /// gives its first 4 characters. Two words give 3 characters each, three words give 2 each,
        /// and four or more give 1 each. For example, "Nowy Testament" becomes "NOWTES".
        /// </summary>
        private string CreateBookShortName(string bookTitle)
        {
            string bookShortName = string.Empty;
            string[] words = bookTitle.Split(' ');
            if (words.Length <= 1)
            {
                if (bookTitle.Length > 4)
                    bookShortName = bookTitle.Substring(0, 4);
                else
                    bookShortName = bookTitle;
            }
            else
            {
                int length = 1;

                if (words.Length == 2)
                    length = 3;

                if (words.Length == 3)
                    length = 2;

                foreach (string word in words)
                {
                    // Words shorter than the limit, including empty ones from doubled spaces, are
                    // taken whole.
                    bookShortName += word.Substring(0, word.Length > length ? length : word.Length);
                }
            }
            return bookShortName.ToUpper();
        }

        /// <summary>
        /// Each non-blank line after the first three becomes one Paragraph item, with quote
        /// variants normalised to a straight double quote and a leading numeric marker removed.
        /// </summary>
        private void ReadChapterFile(BookChapter bookChapter, string chapterFile)
        {
            IEnumerable<string> lines = File.ReadLines(chapterFile);

            string[] textLines = lines.ToArray();

            int lineNo = 0;

            for (int i = 0; i < textLines.Count(); i++)
            {
                string line = textLines[i];

                // Double apostrophes and double commas are replaced before the typographic quotes,
                // so each of these forms ends up as a single straight quote.
                line = line.Replace("''", "\"");
                line = line.Replace(",,", "\"");
                line = line.Replace("”", "\"");
                line = line.Replace("„", "\"");

                lineNo++;

                // The first three lines are skipped whatever they contain, because lineNo is
                // incremented before this check.
                if (lineNo <= 3)
                    continue;

                string chapterLine = line.Trim();

                if (!string.IsNullOrEmpty(chapterLine))
                {
                    // remove markers [xxx]
                    Regex rx = new Regex(@"\[[0-9]*\]");
                    Match match = rx.Match(chapterLine);

                    // Only a marker at the very start, with at most four digits, is removed. For
                    // example, "[12] Text" becomes "Text".
                    if (match.Success && match.Index == 0 && match.Length <= 6)
                    {
                        // Replace removes every occurrence of that same marker in the line, not
                        // just the leading one.
                        string verseLineStr = chapterLine.Replace(match.Value, "");
                        chapterLine = verseLineStr.Trim();
                    }

                    ChapterText chapterText = new ChapterText();
                    chapterText.Text = chapterLine;
                    chapterText.Type = BookTextType.Paragraph;

                    bookChapter.TextItems.Add(chapterText);
                }
            }
        }
    }
}
