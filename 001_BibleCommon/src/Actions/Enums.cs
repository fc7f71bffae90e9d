namespace Bible.Common.Actions
{
    /// <summary>
    /// What OpenDocumentEventArgs.Document and ExtendCommandEventArgs.Document hold.
    /// </summary>
    public enum DocumentType
    {
        Bible, BibleVerse, BibleVerseRange, BibleVerseRangeCollection, BookReference, BookElement, String, Image, ImageData
    }

    public enum MessageType
    {
        Information, Warning, Error, FatalError, Debug
    }

    /// <summary>
    /// What a component is asked to add commands to.
    /// </summary>
    public enum CommandToExtendType
    {
        ContextMenu
    }
}
