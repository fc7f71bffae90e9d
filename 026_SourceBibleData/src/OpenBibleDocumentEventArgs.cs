/*
 * Extends the shared open-document event data with the verse ranges to select once a Bible
 * document is open, and exposes the document as a verse number when it is one.
 */
using Bible.Common.Actions;
using System.Windows.Media.Imaging;

namespace Source.BibleData
{
    public class OpenBibleDocumentEventArgs : OpenDocumentEventArgs
    {
        VerseRangeCollection verses;
        public VerseRangeCollection VersesToSelect
        {
            get { return this.verses; }
            private set { this.verses = value; }
        }

        /// <summary>
        /// Starts with an empty range collection, so VersesToSelect is never null after this
        /// constructor.
        /// </summary>
        public OpenBibleDocumentEventArgs()
        {
            this.VersesToSelect = new VerseRangeCollection();
        }

        /// <summary>
        /// Passes true for the history flag to the base constructor; the next overload lets the
        /// caller choose it.
        /// </summary>
        public OpenBibleDocumentEventArgs( object document, string callerName,
            DocumentType documentType, string name, BitmapImage itemImage,
            object tag, VerseRangeCollection versesToSelect, string regExToSelect = null )
            : base( document, callerName, documentType, name, itemImage, tag, true, regExToSelect )
        {
            // The collection is stored as passed, so a null argument leaves VersesToSelect null.
            this.VersesToSelect = versesToSelect;
        }

        public OpenBibleDocumentEventArgs( object document, string callerName,
            DocumentType documentType, string name, BitmapImage itemImage,
            object tag, bool showInHistory, VerseRangeCollection versesToSelect, string regExToSelect = null )
            : base( document, callerName, documentType, name, itemImage, tag, showInHistory, regExToSelect )
        {
            this.VersesToSelect = versesToSelect;
        }

        /// <summary>
        /// Returns the current verse for Bible, or null
        /// if not a Bible related open event.
        /// </summary>
        public VerseNumber CurrentCode
        {
            get
            {
                // The 'as' cast yields null instead of throwing when Document is null or of
                // another type.
                return base.Document as VerseNumber;
            }
        }
    }
}
