namespace Bible.Common.Actions
{
    public delegate void OpenDocumentEventHandler(object sender, OpenDocumentEventArgs e);
}
