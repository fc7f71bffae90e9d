using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Bible.Common.Actions;

namespace Source.BookData
{
    /// <summary>
    /// Adds to the open request the texts to select once the book chapter is shown.
    /// </summary>
    public class OpenBookDocumentEventArgs : OpenDocumentEventArgs
    {
        public Collection<string> SomethingToSelect { get; private set; }

        public OpenBookDocumentEventArgs(object document, string callerName,
            DocumentType documentType, string name, BitmapImage itemImage,
            object tag, Collection<string> somethingToSelect, string regExToSelect = null)
            : base(document, callerName, documentType, name, itemImage, tag, true, regExToSelect)
        {
            this.SomethingToSelect = somethingToSelect;
        }
    }
}
