/*
 * Holds a chapter to show, strings to select and a text to highlight, as plain settable properties
 * without logic.
 */
namespace Component.BookView.Objects
{
    using System.Collections.ObjectModel;
    using Bible.Common;
    using Component.BookView.Controls;
    using Source.BookData;

    public class DisplayTextInfo
    {
        #region Properties
        public BookChapter BookChapterToShow { get; set; }
        public Collection<string> SomethingToSelect { get; set; }
        public string TextToHilight { get; set; }
        #endregion
    }
}
