/*
 * Represents a Bible reference as an optional book, chapter and verse, where a missing part is
 * null. The reference round-trips as a nine-digit code of three zero-padded groups: the string
 * constructor reads it and ToString() writes it, and the same code drives hashing and CompareTo.
 * The other ToString overloads turn the book number into a name by indexing a 1-based book list,
 * which is either passed in or taken from the first Bible in the settings bucket. Equality and the
 * ordering operators compare the three parts in turn.
 */
using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Windows;
using Source.BibleData.Resource;
using Bible.Common;

namespace Source.BibleData
{
    [Serializable()]
    public class VerseNumber : IComparable
    {
        /// <summary>
        /// Each part is null when unset, and the setters below turn a zero into null, so through a
        /// property 0 and null mean the same.
        /// </summary>
        private int? _book;
        public int? Book
        {
            get
            {
                return _book;
            }
            set
            {
                if (value == 0)
                    _book = null;
                else
                    _book = value;
            }
        }

        private int? _chapter;
        public int? Chapter
        {
            get
            {
                return _chapter;
            }
            set
            {
                if (value == 0)
                    _chapter = null;
                else
                    _chapter = value;
            }
        }

        private int? _verse;
        public int? Verse
        {
            get
            {
                return _verse;
            }
            set
            {
                if (value == 0)
                    _verse = null;
                else
                    _verse = value;
            }
        }


        public VerseNumber()
        {
            _book = null;
            _chapter = null;
            _verse = null;
        }

        /// <summary>
        /// A zero argument leaves its field at the default null, matching the setters.
        /// </summary>
        public VerseNumber(int? book, int? chapter, int? verse)
        {
            if (book == 0)
                book = null;
            else
                _book = book;

            if (chapter == 0)
                _chapter = null;
            else
                _chapter = chapter;

            if (verse == 0)
                verse = null;
            else
                _verse = verse;
        }

        /// <summary>
        /// Reads three-digit groups: "043003016" gives book 43, chapter 3, verse 16, "043003" only
        /// book and chapter, and fewer than three characters sets nothing. The fields are set
        /// directly, so a "000" group stores 0 rather than null, and a non-numeric group makes
        /// int.Parse throw FormatException.
        /// </summary>
        public VerseNumber(string code)
        {
            if (code.Length >= 3)
            {
                _book = int.Parse(code.Substring(0, 3));
                if (code.Length >= 6)
                {
                    _chapter = int.Parse(code.Substring(3, 3));
                    if (code.Length >= 9)
                    {
                        _verse = int.Parse(code.Substring(6, 3));
                    }
                }
            }
        }

        /// <summary>
        /// Copies through the setters, so the zero-to-null mapping applies.
        /// </summary>
        public VerseNumber(VerseNumber verseNumber)
        {
            Book = verseNumber.Book;
            Chapter = verseNumber.Chapter;
            Verse = verseNumber.Verse;
        }

        /// <summary>
        /// True whenever a verse is set, whatever the book and chapter hold.
        /// </summary>
        public bool IsVerse()
        {
            return _verse != null;
        }

        /// <summary>
        /// This and IsBook classify by the narrowest part set, and a reference with all parts null
        /// gives false from all three.
        /// </summary>
        public bool IsChapter()
        {
            return _verse == null && _chapter != null;
        }

        public bool IsBook()
        {
            return _verse == null && _chapter == null && _book != null;
        }

        /// <summary>
        /// Both sides must have a verse, and book and chapter are compared with lifted ==, under
        /// which two nulls are equal.
        /// </summary>
        public bool IsTheSameVerse(VerseNumber numberToCompareTo)
        {
            if (numberToCompareTo != null && IsVerse() && numberToCompareTo.IsVerse() &&
                Book == numberToCompareTo.Book &&
                Chapter == numberToCompareTo.Chapter && Verse == numberToCompareTo.Verse)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs book and chapter on both sides and ignores verses, so 043003 and 043003016 are the
        /// same chapter.
        /// </summary>
        public bool IsTheSameChapter(VerseNumber numberToCompareTo)
        {
            if (numberToCompareTo != null &&
                Book != null && Chapter != null &&
                numberToCompareTo.Book != null && numberToCompareTo.Chapter != null &&
                Book == numberToCompareTo.Book &&
                Chapter == numberToCompareTo.Chapter)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null book on either side gives false.
        /// </summary>
        public bool IsTheSameBook(VerseNumber numberToCompareTo)
        {
            if (numberToCompareTo != null &&
                numberToCompareTo.Book != null &&
                Book != null &&
                Book == numberToCompareTo.Book)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the fields directly rather than through the setters, so a stored 0 stays 0.
        /// </summary>
        public VerseNumber DeepCopy()
        {
            var clone = new VerseNumber
            {
                _book = this._book,
                _chapter = this._chapter,
                _verse = this._verse
            };
            return clone;
        }

        /// <summary>
        /// Stops at the first null part: book 43, chapter 3, verse 16 gives "043003016", and book
        /// 43 with a null chapter gives "043" even if a verse is set. The string constructor reads
        /// the code back only when each part has at most three digits.
        /// </summary>
        public override string ToString()
        {
            string value = string.Empty;
            if (_book != null)
            {
                value = _book.ToString().PadLeft(3, '0');
                if (_chapter != null)
                {
                    value = value + _chapter.ToString().PadLeft(3, '0');
                    if (_verse != null)
                    {
                        value = value + _verse.ToString().PadLeft(3, '0');
                    }
                }
            }
            return value;
        }

        public string ToString(Collection<BibleBook> books)
        {
            return ToString(books, true);
        }

        /// <summary>
        /// Book numbers are 1-based, so book 43 reads books[42], and a null book or one beyond the
        /// list's count gives an empty string. Parts are joined by spaces, as in "&lt;name&gt; 3
        /// 16". With no list, a resource label for the reference's level is returned, or an empty
        /// string when no part is set.
        /// </summary>
        public string ToString(Collection<BibleBook> books, bool shortName)
        {
            string value = string.Empty;
            if (books != null)
            {
                BibleBook bibleBook;
                if (_book != null && books.Count >= _book)
                {
                    bibleBook = books[_book.Value - 1];
                    if (bibleBook != null)
                    {
                        if (shortName)
                            value = bibleBook.ShortName;
                        else
                            value = bibleBook.FullName;
                        if (_chapter != null)
                        {
                            value = value + " " + _chapter;
                            if (_verse != null)
                            {
                                value = value + " " + _verse;
                            }
                        }
                    }
                }
            }
            else
            {
                if (IsVerse())
                    return Properties.Resources.BibleVerse;
                else if(IsChapter())
                    return Properties.Resources.BibleChapter;
                else if(IsBook())
                    return Properties.Resources.BibleBook;
            }

            return value;
        }

        /// <summary>
        /// Here the verse follows the given separator, as in "&lt;name&gt; 3:16" with ":". A null
        /// book makes the lifted Count &gt;= _book comparison false, so the result is empty.
        /// </summary>
        public string ToString(Collection<BibleBook> books, bool shortName, string chapterVerseSeparator)
        {
            string value = string.Empty;
            if (books != null && books.Count >= _book)
            {
                if (shortName)
                    value = books[_book.Value - 1].ShortName;
                else
                    value = books[_book.Value - 1].FullName;
                if (_chapter != null)
                {
                    value = value + " " + _chapter;
                    if (_verse != null)
                    {
                        value = value + chapterVerseSeparator + _verse;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Book names come from the first Bible in the "SelectedBibles" setting, and the separator
        /// comes from "ChapterVerseSeparator", falling back to ":" when that is empty. Without a
        /// selected Bible, or when formatting throws, the result is an empty string, because the
        /// catch swallows every exception.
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
        /// Reads this reference's text from the leading translation.
        /// </summary>
        public VerseText GetVerseText()
        {
            BibleInfo bibleInfo = BibleInfo.GetLeadingTranslation();
            return BibleManager.ReadVerse(bibleInfo, this);
        }

        public override int GetHashCode()
        {
            // The nine-digit code fits in an int, so "043003016" hashes to 43003016, and a
            // reference without a book hashes to 0. Equal parts give equal codes and so equal hashes.
            return ToString().Length > 0 ? int.Parse(ToString()) : 0;
        }

        public static bool operator ==(VerseNumber lhv, VerseNumber rhv)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(lhv, rhv))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)lhv == null) || ((object)rhv == null))
            {
                return false;
            }

            // The != null checks call back into these operators, which end at the object casts
            // above without looping. Parts are compared with lifted ==, so null matches only null.
            if (lhv != null && rhv != null && lhv.Book == rhv.Book &&
                lhv.Chapter == rhv.Chapter && lhv.Verse == rhv.Verse)
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(VerseNumber lhv, VerseNumber rhv)
        {
            return !(lhv == rhv);
        }

        /// <summary>
        /// Orders by book, then chapter, then verse, and the first part that differs decides. A
        /// lifted comparison with a null part is false both ways and falls through, so 043003 is
        /// neither greater nor less than 043003016.
        /// </summary>
        public static bool operator >(VerseNumber lhv, VerseNumber rhv)
        {
            if (lhv == rhv)
            {
                return false;
            }

            if (lhv.Book > rhv.Book)
            { return true; }
            else if (lhv.Book < rhv.Book)
            { return false; }

            if (lhv.Chapter > rhv.Chapter)
            { return true; }
            else if (lhv.Chapter < rhv.Chapter)
            { return false; }

            if (lhv.Verse > rhv.Verse)
            { return true; }
            else if (lhv.Verse < rhv.Verse)
            { return false; }

            return false;
        }

        public static bool operator <(VerseNumber lhv, VerseNumber rhv)
        {
            if (lhv == rhv)
            {
                return false;
            }

            if (lhv.Book < rhv.Book)
            { return true; }
            else if (lhv.Book > rhv.Book)
            { return false; }

            if (lhv.Chapter < rhv.Chapter)
            { return true; }
            else if (lhv.Chapter > rhv.Chapter)
            { return false; }

            if (lhv.Verse < rhv.Verse)
            { return true; }
            else if (lhv.Verse > rhv.Verse)
            { return false; }

            return false;
        }

        /// <summary>
        /// This and &lt;= return true only for equal parts or for a strict difference in some part.
        /// A tie that runs into a null part ends at false, so 043003 &gt;= 043003016 and 043003
        /// &lt;= 043003016 are both false.
        /// </summary>
        public static bool operator >=(VerseNumber lhv, VerseNumber rhv)
        {
            if (lhv == rhv)
            {
                return true;
            }

            if (lhv.Book > rhv.Book)
            { return true; }
            else if (lhv.Book < rhv.Book)
            { return false; }

            if (lhv.Chapter > rhv.Chapter)
            { return true; }
            else if (lhv.Chapter < rhv.Chapter)
            { return false; }

            if (lhv.Verse > rhv.Verse)
            { return true; }
            else if (lhv.Verse < rhv.Verse)
            { return false; }

            return false;
        }

        public static bool operator <=(VerseNumber lhv, VerseNumber rhv)
        {
            if (lhv == rhv)
            {
                return true;
            }

            if (lhv.Book < rhv.Book)
            { return true; }
            else if (lhv.Book > rhv.Book)
            { return false; }

            if (lhv.Chapter < rhv.Chapter)
            { return true; }
            else if (lhv.Chapter > rhv.Chapter)
            { return false; }

            if (lhv.Verse < rhv.Verse)
            { return true; }
            else if (lhv.Verse > rhv.Verse)
            { return false; }

            return false;
        }

        /// <summary>
        /// Compares the code strings, whose fixed-width digit groups put a shorter, wider reference
        /// first, so "043" comes before "043003". Anything that is not a VerseNumber, null
        /// included, compares as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            VerseNumber v = obj as VerseNumber;
            if (v != null)
            {
                return ToString().CompareTo(v.ToString());
            }
            return -1;
        }

        /// <summary>
        /// Matches operator ==: all three parts must be equal, and null matches only null.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            VerseNumber v = obj as VerseNumber;
            if ((object)v == null)
            {
                return false;
            }

            // Return true if the fields match:
            return Book == v.Book && Chapter == v.Chapter && Verse == v.Verse;
        }

        public bool Equals(VerseNumber p)
        {
            // Return true if the fields match:
            return (object)p != null && Book == p.Book && Chapter == p.Chapter && Verse == p.Verse;
        }
    }
}
