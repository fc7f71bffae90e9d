namespace Bible.Common.Actions
{
    /// <summary>
    /// Passes a request to open a document to every component that can show it.
    /// </summary>
    public static class MessengerOpenDocument
    {
        public static event OpenDocumentEventHandler OpenDocument;

        public static bool MessageReceiverExist
        {
            get { return OpenDocument != null; }
        }

        public static void Open(object sender, OpenDocumentEventArgs args)
        {
            if (OpenDocument != null)
                OpenDocument(sender, args);
        }
    }
}
