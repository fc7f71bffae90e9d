namespace Source.BookData
{
    /// <summary>
    /// The kind of a chapter text item. Stored as smallint, so keep the order; the book view
    /// configuration also parses the names from BookViewExample.xml.
    /// </summary>
    public enum BookTextType
    {
        Paragraph,
        ChapterTitle,
        ChapterHeader,
        ChapterFooter,
        InfoText,
        ParagraphTitleLevel1,
        ParagraphTitleLevel2
    }
}
