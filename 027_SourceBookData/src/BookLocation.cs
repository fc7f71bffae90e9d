/*
 * Represents a position in a book as a book short name with optional chapter and paragraph
 * numbers, and converts between that and a separator-joined location code. Both constructors
 * resolve the book through BookInfo.GetBookByShortName, and that lookup decides whether the
 * numbers are kept. Later methods use the resolved book to fetch the chapter, build display text
 * and judge validity, while ToString and CompareTo work from the stored code and numbers.
 */
using System;

namespace Source.BookData
{
    public class BookLocation : IComparable
    {
        /// <summary>
        /// Joins book code, chapter number and paragraph number in a location code, for example
        /// "AB|3|7".
        /// </summary>
        public const char SEPARATOR = '|';

        #region Properties

        /// <summary>
        /// Null when the book code matched no known book; chapter lookup, display text and IsValid
        /// all check it before use.
        /// </summary>
        private BookInfo BookInfo { get; set; }

        public string LocationCode { get; set; }
        public string BookCode { get; set; }

        public int? ChapterNumber { get; set; }
        public int? ParagraphNumber { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Splits on SEPARATOR: one part gives only the book, two add the chapter, three add the
        /// paragraph, and a number that fails to parse leaves its property null. For "AB|3|7" the
        /// book is "AB", chapter 3, paragraph 7. LocationCode is not set here; ToString fills it
        /// in.
        /// </summary>
        public BookLocation(string locationCode)
        {
            int chapterNumber = -1;
            int paragraphNumber = -1;

            string bookShortName = string.Empty;
            string[] locationCodeParts = locationCode.Split(BookLocation.SEPARATOR);
            switch (locationCodeParts.Length)
            {
                case 1:
                    bookShortName = locationCodeParts[0];
                    break;
                case 2:
                    bookShortName = locationCodeParts[0];
                    if (Int32.TryParse(locationCodeParts[1], out chapterNumber))
                    {
                        this.ChapterNumber = chapterNumber;
                    }
                    break;
                case 3:
                    bookShortName = locationCodeParts[0];
                    if (Int32.TryParse(locationCodeParts[1], out chapterNumber))
                    {
                        this.ChapterNumber = chapterNumber;
                    }
                    if (Int32.TryParse(locationCodeParts[2], out paragraphNumber))
                    {
                        this.ParagraphNumber = paragraphNumber;
                    }
                    break;
            }

            this.BookInfo = BookInfo.GetBookByShortName(bookShortName);

            if (this.BookInfo != null)
            {
                this.BookCode = bookShortName;
            }
            else 
            {
                // An unknown book discards any parsed numbers and leaves BookCode null, so IsValid
                // returns false.
                this.ChapterNumber = null;
                this.ParagraphNumber = null;
            }
        }

        /// <summary>
        /// Keeps the given numbers only when bookCode names a known book; otherwise every property
        /// stays null.
        /// </summary>
        public BookLocation(string bookCode, int? chapterNumber = null, int? paragraphNumber = null)
        {
            this.BookInfo = BookInfo.GetBookByShortName(bookCode);

            if (this.BookInfo != null)
            {
                this.BookCode = bookCode;
                this.ChapterNumber = chapterNumber;
                this.ParagraphNumber = paragraphNumber;
            }
        }
        #endregion

        #region GetBookInfo
        public BookInfo GetBookInfo()
        {
            return this.BookInfo;
        }
        #endregion

        #region GetBookChapter
        public BookChapter GetBookChapter()
        {
            if (this.ChapterNumber.HasValue && this.BookInfo != null)
            {
                // ChapterNumber is a zero-based index into Chapters, so with three chapters only 0
                // to 2 return a chapter and any other number returns null.
                if (this.ChapterNumber.Value >= 0 && this.BookInfo.Chapters.Count > this.ChapterNumber.Value)
                {
                    return (this.GetBookInfo().Chapters[ChapterNumber.Value]);
                }
            }
            return null;
        }
        #endregion

        #region IsValid()

        public bool IsValid()
        {
            // A paragraph number is not needed for validity.
            return (this.BookInfo != null && this.ChapterNumber.HasValue);
        }

        #endregion

        #region GetReadableLocation()

        /// <summary>
        /// Builds "book title; chapter title, (n)", dropping each part that is unavailable; the
        /// paragraph is added only when requested and present, e.g. "Title; Intro, (7)".
        /// </summary>
        public string GetReadableLocation(bool withParagraphNumber = false)
        {
            string displayedLocation = "";

            if (this.BookInfo != null)
            {
                displayedLocation = this.BookInfo.Title;
            }

            BookChapter chapter = GetBookChapter();
            if (chapter != null)
            {
                displayedLocation += "; " + GetBookChapter().Title;
            }

            if (withParagraphNumber && this.ParagraphNumber.HasValue)
            {
                displayedLocation += String.Format(", ({0})", this.ParagraphNumber);
            }

            return displayedLocation;
        }

        #endregion

        #region ToString()
        public override string ToString()
        {
            // The code built here is stored in LocationCode, so later calls return the stored
            // value without rebuilding it; BookCode "AB" with chapter 3 gives "AB|3".
            if (String.IsNullOrEmpty(LocationCode))
            {
                if (!string.IsNullOrEmpty(BookCode))
                {
                    LocationCode = BookCode;

                    if (ChapterNumber.HasValue)
                    {
                        LocationCode += String.Format("{0}{1}", BookLocation.SEPARATOR, ChapterNumber);
                    }
                    if (ParagraphNumber.HasValue)
                    {
                        LocationCode += String.Format("{0}{1}", BookLocation.SEPARATOR, ParagraphNumber);
                    }
                }
            }
            return LocationCode;
        }
        #endregion


        #region CompareTo
        public int CompareTo(object obj)
        {
            // Any object that is not a BookLocation makes this location compare as less (-1).
            int result = -1;
            BookLocation loc = obj as BookLocation;
            if (loc != null)
            {
                result = this.BookCode.CompareTo(loc.BookCode);

                if (result == 0)
                {
                    result = (this.ChapterNumber.Value - loc.ChapterNumber.Value);

                    // Paragraphs decide only when both locations have one; otherwise equal
                    // chapters give 0.
                    if (result == 0 && this.ParagraphNumber.HasValue && loc.ParagraphNumber.HasValue)
                    {
                        result = this.ParagraphNumber.Value - loc.ParagraphNumber.Value;
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
