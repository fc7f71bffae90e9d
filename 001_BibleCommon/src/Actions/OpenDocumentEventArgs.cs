/*
 * Holds what is needed to open a document: the document object, its type, name, caller name and
 * image, an optional tag, whether it appears in history, and a regular expression for text
 * selection. All of these are fixed at construction, since the setters are private.
 */
using System;
using System.Windows.Media.Imaging;

namespace Bible.Common.Actions
{
    public class OpenDocumentEventArgs
    {
        public BitmapImage ItemImage { get; private set; }
        public object Tag { get; private set; }
        public DocumentType Type { get; private set; }
        public object Document { get; private set; }
        public string CallerName { get; private set; }
        public string Name { get; private set; }
        public bool ShowInHistory { get; private set; }
        public string RegExTextSelection { get; private set; }

        /// <summary>
        /// Leaves ShowInHistory false here, unlike the other constructor, where it defaults to
        /// true.
        /// </summary>
        public OpenDocumentEventArgs()
        {
        }

        public OpenDocumentEventArgs(object document, string callerName, DocumentType documentType, string name, BitmapImage itemImage, object tag = null, bool showInHistory = true, string regExTextSelection = null)
        {
            Name = name;
            Document = document;
            CallerName = callerName;
            Type = documentType;
            Tag = tag;
            ItemImage = itemImage;
            ShowInHistory = showInHistory;
            RegExTextSelection = regExTextSelection;
        }
    }

}
