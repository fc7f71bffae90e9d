/*
 * Describes a span between two verse references and a list of such spans, used to fetch the verses
 * they cover from the leading translation and to print them. A collection round-trips through a
 * compact string of nine-digit code pairs joined by '-' and ';'. The other ToString overloads
 * print readable text that names the start's book and leaves out the end's book and chapter when
 * they repeat the start's. Containment tests rely on VerseNumber's comparison operators.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Data.SqlServerCe;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Windows;
using Bible.Common;
using Source.BibleData.Resource;
using Source.BibleData.Properties;

namespace Source.BibleData
{
    [Serializable()]
    public class VerseRange
    {
        /// <summary>
        /// Either end may be null, and IsVerseWithinRange treats a range with one null end as a
        /// single reference.
        /// </summary>
        public VerseNumber VerseFrom { get; set; }
        public VerseNumber VerseTo { get; set; }

        public VerseRange()
        {
        }

        /// <summary>
        /// Both ends hold the same instance, so the range prints as a single verse.
        /// </summary>
        public VerseRange(VerseNumber singleVerse)
        {
            VerseFrom = VerseTo = singleVerse;
        }

        /// <summary>
        /// Each end is a nine-digit code as read by VerseNumber's string constructor.
        /// </summary>
        public VerseRange(string from, string to)
        {
            VerseFrom = new VerseNumber(from);
            VerseTo = new VerseNumber(to);
        }

        public VerseRange(VerseNumber from, VerseNumber to)
        {
            VerseFrom = from;
            VerseTo = to;
        }

        /// <summary>
        /// Returns null, not an empty collection, when there is no leading translation.
        /// </summary>
        public Collection<VerseText> GetVersesInRange()
        {
            BibleInfo bibleInfo = BibleInfo.GetLeadingTranslation();
            if (bibleInfo != null)
            {
                Collection<VerseText> verses = bibleInfo.ReadBibleText(this);
                return verses;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// With only one end set, only that reference matches; otherwise the bounds are inclusive.
        /// Because &gt;= and &lt;= stop at false on a null part, a bound coarser than the verse
        /// fails: 043003016 is not within 043003 to 043004, but it is within 043003001 to
        /// 043004001.
        /// </summary>
        public bool IsVerseWithinRange(VerseNumber currentNumber)
        {
            if (VerseFrom != null && VerseTo == null && currentNumber == VerseFrom)
            {
                return true;
            }
            else if (VerseFrom == null && VerseTo != null && currentNumber == VerseTo)
            {
                return true;
            }
            else if (currentNumber >= VerseFrom && currentNumber <= VerseTo)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same settings lookup and fallbacks as VerseNumber.ToString(bool).
        /// </summary>
        public string ToString(bool shortName)
        {
            Collection<BibleInfo> selectedBibles =
                CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");

            string chapterVerseSeparator = 
                CommonFunctions.GetObjectFromSettingsBucket<string>("ChapterVerseSeparator");

            if (selectedBibles != null && selectedBibles.Count > 0)
            {
                if(string.IsNullOrEmpty(chapterVerseSeparator))
                {
                    chapterVerseSeparator = ":";
                }
                try
                {
                    return ToString(selectedBibles[0].BibleBooks, shortName, chapterVerseSeparator);
                }
                catch
                {
                }
            }
            return "";
        }

        /// <summary>
        /// Ends with equal parts print as one reference. Otherwise 043003016 to 043003018 prints
        /// "&lt;name&gt; 3:16 - 18", to 043004002 prints "&lt;name&gt; 3:16 - 4:2", and to
        /// 044001001 prints "&lt;name&gt; 3:16 - &lt;other&gt; 1:1".
        /// </summary>
        public string ToString(Collection<BibleBook> books, bool shortName, string chapterVerseSeparator)
        {
            if (VerseFrom == VerseTo)
            {
                //single verse
                return VerseFrom.ToString(books, shortName, chapterVerseSeparator);
            }
            else
            {
                string value = string.Empty;
                // A null start book makes the lifted comparison false, and the result is empty.
                if (books != null && books.Count >= VerseFrom.Book)
                {
                    if (shortName)
                        value = books[VerseFrom.Book.Value - 1].ShortName;
                    else
                        value = books[VerseFrom.Book.Value - 1].FullName;

                    if (VerseFrom.Chapter.HasValue)
                    {
                        value = value + " " + VerseFrom.Chapter;
                        if (VerseFrom.Verse.HasValue)
                        {
                            value = value + chapterVerseSeparator + VerseFrom.Verse;
                        }
                    }
                    value = value + " - ";
                    if (books != null && books.Count >= VerseTo.Book)
                    {
                        if (VerseFrom.Book != VerseTo.Book)
                        {
                            if (shortName)
                                value = value + books[VerseTo.Book.Value - 1].ShortName;
                            else
                                value = value + books[VerseTo.Book.Value - 1].FullName;
                        }
                        if (VerseTo.Chapter.HasValue)
                        {
                            // The end's chapter is written only when its book or chapter differs
                            // from the start's, and then its verse is written too.
                            if (VerseFrom.Book != VerseTo.Book || VerseFrom.Chapter != VerseTo.Chapter)
                            {
                                // The space is needed only after a book name; within one book the
                                // chapter follows " - " directly.
                                value = value + (VerseFrom.Book != VerseTo.Book ? " " : "") + VerseTo.Chapter + chapterVerseSeparator;
                            }
                            if (VerseTo.Verse.HasValue && (VerseFrom.Book != VerseTo.Book || VerseFrom.Chapter != VerseTo.Chapter || VerseFrom.Verse != VerseTo.Verse))
                            {
                                value = value + VerseTo.Verse;
                            }
                        }
                    }
                }
                return value;
            }
        }
    }

    [Serializable()]
    public class VerseRangeCollection : Collection<VerseRange>
    {
        public VerseRangeCollection()
        {
        }

        /// <summary>
        /// Splits on both '-' and ';', so "043003016-043003018;043004001-043004002" gives four
        /// pieces paired as from and to. A string with no separator becomes one range whose ends
        /// are two equal VerseNumber objects. Any other input must split into pairs, since an odd
        /// count above one makes the i + 1 index run past the array.
        /// </summary>
        public VerseRangeCollection(string ranges)
        {
            string[] splitRanges = ranges.Split('-', ';');
            if (splitRanges.Length == 1)
            {
                //one verse passed in
                Add(new VerseRange(splitRanges[0], splitRanges[0]));
            }
            else
            {
                for (int i = 0; i < splitRanges.Length; i += 2)
                {
                    Add(new VerseRange(splitRanges[i], splitRanges[i + 1]));
                }
            }
        }

        /// <summary>
        /// Writes the form the string constructor reads, such as
        /// "043003016-043003018;043004001-043004002", and cuts the trailing ';'. A null end prints
        /// as an empty code.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            foreach (VerseRange r in this)
            {
                s.AppendFormat("{0}-{1};", r.VerseFrom, r.VerseTo);
            }
            if (s.Length > 1)
            {
                s.Length = s.Length - 1;
            }
            return s.ToString();
        }

        public string ToString(bool shortName)
        {
            Collection<BibleInfo> selectedBibles =
                CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");

            string chapterVerseSeparator = 
                CommonFunctions.GetObjectFromSettingsBucket<string>("ChapterVerseSeparator");

            if (selectedBibles != null && selectedBibles.Count > 0)
            {
                if(string.IsNullOrEmpty(chapterVerseSeparator))
                {
                    chapterVerseSeparator = ":";
                }
                try
                {
                    return ToString(selectedBibles[0].BibleBooks, shortName, chapterVerseSeparator);
                }
                catch
                {
                }
            }
            return "";
        }

        /// <summary>
        /// Several ranges are joined with "; ", and the final separator is cut, giving "&lt;a&gt;;
        /// &lt;b&gt;".
        /// </summary>
        public string ToString(Collection<BibleBook> books, bool shortName, string chapterVerseSeparator)
        {
            switch (Count)
            {
                case 0:
                    return "";
                case 1:
                    return this[0].ToString(books, shortName, chapterVerseSeparator);
                default:
                    StringBuilder s = new StringBuilder();
                    foreach (VerseRange r in this)
                    {
                        s.AppendFormat("{0}; ", r.ToString(books, shortName, chapterVerseSeparator));
                    }
                    if (s.Length > 2)
                    {
                        s.Length = s.Length - 2;
                    }
                    return s.ToString();
            }
        }

        /// <summary>
        /// Adds each range's verses in list order and skips ranges that return null, so the result
        /// is never null and is empty when nothing is found.
        /// </summary>
        public Collection<VerseText> GetVersesInRange()
        {
            Collection<VerseText> verses = new Collection<VerseText>();
           
            foreach (VerseRange r in this)
            {
                Collection<VerseText> tempVerses = r.GetVersesInRange();
                if (tempVerses != null)
                {
                    foreach (VerseText t in tempVerses)
                    {
                        verses.Add(t);
                    }
                }
            }

            return verses;
        }
    }

}
