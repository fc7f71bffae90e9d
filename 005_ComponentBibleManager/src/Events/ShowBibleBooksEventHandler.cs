namespace Component.BibleManager.Events
{
    /// <summary>
    /// Raised by the explorer when a chapter is picked.
    /// </summary>
    public delegate void ShowBibleBooksEventHandler(object sender, ShowBibleBooksEventArgs e);
}
