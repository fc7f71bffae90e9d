using Bible.Common.Actions;
using Source.BibleData;

namespace Bible.Module.Common.Controls
{
    /// <summary>
    /// One place where the search phrase was found.
    /// </summary>
    public class SearchResultItem
    {
        /// <summary>
        /// The Bible the result was found in.
        /// </summary>
        public BibleInfo SourceDocument { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// The kind of document to open for the result.
        /// </summary>
        public DocumentType ItemType { get; set; }
        public VerseNumber ResultLocation { get; set; }
        public string LocationDescription { get; set; }

        /// <summary>
        /// The text around the found words.
        /// </summary>
        public string ShortTextInfo { get; set; }

        /// <summary>
        /// The group the result is listed under, e.g. the book's name.
        /// </summary>
        public string GroupName { get; set; }
    }
}
