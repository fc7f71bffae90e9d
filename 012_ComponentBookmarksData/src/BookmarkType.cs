namespace Component.Bookmarks.Data
{
    /// <summary>
    /// What a bookmark's Location points into. Stored as int, so keep the order.
    /// </summary>
    public enum BookmarkType
    {
        Bible,
        Book
    }
}
