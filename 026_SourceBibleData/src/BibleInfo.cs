using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bible.Common;
using Source.BibleBookNamesData;
using Source.BibleData.Resource;

namespace Source.BibleData
{
    /// <summary>
    /// A Bible translation: its details, books and book groups, kept in a .btx file under the
    /// Bibles folder of the application root.
    /// </summary>
    [Serializable()]
    public class BibleInfo
    {
        private const string GLOBALBIBLESFOLDER = "Bibles";

        /// <summary>
        /// A book name (a leading number or roman numeral included), a chapter, and optionally ":"
        /// followed by verses and ranges, e.g. "1 John 1:1-3" or "Gen 1:1,3".
        /// </summary>
        private static readonly Regex _typedVerseRegex =
            new Regex(@"^(?<book>.+?)\s*(?<chapter>\d+)(\s*:\s*(?<verses>\d[\d\s:,-]*))?$", RegexOptions.CultureInvariant);

        #region Constructors

        public BibleInfo()
        {
            BibleBooks = new Collection<BibleBook>();
            BibleBookGroups = new Collection<BibleBookGroup>();
        }

        public BibleInfo(string sourcePath)
            : this()
        {
            SourcePath = sourcePath;
        }

        #endregion

        #region Properties

        public string Name { get; set; }
        public string Code { get; set; }
        public string VerseName { get; set; }
        public string ChapterName { get; set; }
        public string PsalmName { get; set; }
        public string Language { get; set; }
        public string BibleInfoText { get; set; }
        public string LicenceText { get; set; }
        public string AlternativeFontName { get; set; }
        public NumberingType NumberingType { get; set; }
        public Version Version { get; set; }

        /// <summary>
        /// The .btx file; a new translation gets Bibles\&lt;Code&gt;.btx on its first save.
        /// </summary>
        public string SourcePath { get; private set; }

        public Collection<BibleBook> BibleBooks { get; set; }
        public Collection<BibleBookGroup> BibleBookGroups { get; set; }

        /// <summary>
        /// The testament names are the names of the book groups of the matching type, so they are
        /// stored with the groups.
        /// </summary>
        public string OldTestamentName
        {
            get { return GetGroupName(BibleBookGroup.OldTestamentGroupTypeName); }
            set { SetGroupName(BibleBookGroup.OldTestamentGroupTypeName, value); }
        }

        public string NewTestamentName
        {
            get { return GetGroupName(BibleBookGroup.NewTestamentGroupTypeName); }
            set { SetGroupName(BibleBookGroup.NewTestamentGroupTypeName, value); }
        }

        public string ApocryphaName
        {
            get { return GetGroupName(BibleBookGroup.ApocryphaGroupTypeName); }
            set { SetGroupName(BibleBookGroup.ApocryphaGroupTypeName, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every translation found under the Bibles folder of the application root.
        /// </summary>
        public static Collection<BibleInfo> FindAvailableBibles()
        {
            return BibleManager.FindAvailableBibles(new Collection<string>
                                                        {
                                                            Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBIBLESFOLDER)
                                                        });
        }

        /// <summary>
        /// The translations chosen by the user ("SelectedBibles"); empty when none is chosen.
        /// </summary>
        public static Collection<BibleInfo> GetSelectedBibles()
        {
            Collection<BibleInfo> selectedBibles =
                CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");
            return selectedBibles ?? new Collection<BibleInfo>();
        }

        /// <summary>
        /// The first selected translation, or null when none is selected.
        /// </summary>
        public static BibleInfo GetLeadingTranslation()
        {
            return GetSelectedBibles().FirstOrDefault();
        }

        public static Collection<VerseText> Search(BibleSearchParameters searchParameters)
        {
            return BibleManager.Search(searchParameters);
        }

        /// <summary>
        /// Writes the details, books and book groups. A new translation gets its file here, named
        /// after its Code, e.g. "KJV" gives Bibles\KJV.btx under the application root.
        /// </summary>
        public void SaveBibleInformation()
        {
            if (string.IsNullOrEmpty(SourcePath))
            {
                SourcePath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), GLOBALBIBLESFOLDER, Code + ".btx");
            }

            BibleManager.SaveBibleInformation(this);
        }

        /// <summary>
        /// Adds a verse given by its nine-digit book-chapter-verse code.
        /// </summary>
        public void AddBibleVerse(string verseCode, string text)
        {
            BibleManager.AddBibleVerse(SourcePath, verseCode, text);
        }

        public void DeleteVerse(VerseNumber verseNumber)
        {
            BibleManager.DeleteVerse(SourcePath, verseNumber);
        }

        public void UpdateVerse(VerseText verseText)
        {
            BibleManager.UpdateBibleVerse(SourcePath, verseText);
        }

        public VerseText ReadBibleText(VerseNumber verseNumber)
        {
            return BibleManager.ReadVerse(this, verseNumber);
        }

        public Collection<VerseText> ReadBibleText(VerseRange verseRange)
        {
            return BibleManager.ReadVerseRange(this, verseRange);
        }

        /// <summary>
        /// The verses of every range in order; ranges that give no text are skipped.
        /// </summary>
        public Collection<VerseText> ReadBibleText(VerseRangeCollection verseRanges)
        {
            Collection<VerseText> verses = new Collection<VerseText>();
            foreach (VerseRange verseRange in verseRanges)
            {
                Collection<VerseText> rangeVerses = ReadBibleText(verseRange);
                if (rangeVerses != null)
                {
                    foreach (VerseText verse in rangeVerses)
                    {
                        verses.Add(verse);
                    }
                }
            }
            return verses;
        }

        /// <summary>
        /// Recognises a typed reference: a book name known to BookNameVersions, a chapter, and
        /// optionally ":" with verses separated by ",", each a verse or a "from-to" range whose end
        /// may name another chapter. "Gen 1:1,3" gives 001001001-001001001;001001003-001001003 and
        /// "John 3" the whole chapter. Words before the book name, as in "e John 3:16" out of a
        /// sentence, are skipped. Returns null when the text is no such reference.
        /// </summary>
        public static VerseRangeCollection ParseTypedVerseText(string verseText)
        {
            if (string.IsNullOrEmpty(verseText))
                return null;

            // The typed text may end with the punctuation that follows it in a sentence.
            string text = verseText.Trim().TrimEnd(' ', '\t', '.', ',', ';', ':', '-');
            Match match = _typedVerseRegex.Match(text);
            if (!match.Success)
                return null;

            int? book = FindBookNumber(match.Groups["book"].Value);
            int wordEnd = text.IndexOfAny(new char[] { ' ', '\t' });
            if (book == null && wordEnd > 0)
                return ParseTypedVerseText(text.Substring(wordEnd));
            int chapter;
            if (book == null || !int.TryParse(match.Groups["chapter"].Value, out chapter) || chapter < 1)
                return null;

            VerseRangeCollection verseRanges = new VerseRangeCollection();
            if (!match.Groups["verses"].Success)
            {
                verseRanges.Add(new VerseRange(new VerseNumber(book, chapter, null), new VerseNumber(book, chapter, null)));
                return verseRanges;
            }

            foreach (string part in match.Groups["verses"].Value.Split(','))
            {
                if (string.IsNullOrEmpty(part.Trim()))
                    continue;

                string[] ends = part.Split('-');
                if (ends.Length > 2)
                    return null;

                VerseNumber verseFrom = ParseTypedVerse(book.Value, ref chapter, ends[0]);
                if (verseFrom == null)
                    return null;

                VerseNumber verseTo = (ends.Length == 2) ? ParseTypedVerse(book.Value, ref chapter, ends[1]) : verseFrom.DeepCopy();
                if (verseTo == null || verseTo < verseFrom)
                    return null;

                verseRanges.Add(new VerseRange(verseFrom, verseTo));
            }

            return (verseRanges.Count > 0) ? verseRanges : null;
        }

        /// <summary>
        /// A verse ("16") in the current chapter, or a chapter and verse ("4:2") that becomes the
        /// current chapter. Returns null when the text is not such a number.
        /// </summary>
        private static VerseNumber ParseTypedVerse(int book, ref int chapter, string text)
        {
            string[] numbers = text.Split(':');
            int verse;
            if (numbers.Length > 2 || !int.TryParse(numbers[numbers.Length - 1].Trim(), out verse) || verse < 1)
                return null;

            if (numbers.Length == 2)
            {
                int newChapter;
                if (!int.TryParse(numbers[0].Trim(), out newChapter) || newChapter < 1)
                    return null;
                chapter = newChapter;
            }

            return new VerseNumber(book, chapter, verse);
        }

        /// <summary>
        /// Compares names without case, spaces and dots, so "1 Jn.", "1Jn" and "1 JN" are one name.
        /// </summary>
        private static int? FindBookNumber(string bookName)
        {
            string name = NormalizeBookName(bookName);
            if (name.Length == 0)
                return null;

            foreach (NameVersionList nameVersions in new BookNameVersions().NameVersions)
            {
                if (nameVersions.Any(n => NormalizeBookName(n) == name))
                    return nameVersions.BookNumber;
            }
            return null;
        }

        private static string NormalizeBookName(string bookName)
        {
            return Regex.Replace(bookName, @"[\s.]", "").ToLowerInvariant();
        }

        private string GetGroupName(string typeName)
        {
            BibleBookGroup group = BibleBookGroups.FirstOrDefault(g => g.TypeName == typeName);
            return (group != null) ? group.Name : null;
        }

        /// <summary>
        /// Renames the group of the type, adds it when missing, and removes it for an empty name.
        /// </summary>
        private void SetGroupName(string typeName, string name)
        {
            BibleBookGroup group = BibleBookGroups.FirstOrDefault(g => g.TypeName == typeName);
            if (string.IsNullOrEmpty(name))
            {
                if (group != null)
                    BibleBookGroups.Remove(group);
            }
            else if (group == null)
            {
                BibleBookGroups.Add(new BibleBookGroup(name, typeName));
            }
            else
            {
                group.Name = name;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
