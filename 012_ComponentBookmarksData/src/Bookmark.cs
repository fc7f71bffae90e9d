using System;

namespace Component.Bookmarks.Data
{
    /// <summary>
    /// A bookmark in a bookmark group. Name is stored in the Title column.
    /// </summary>
    public class Bookmark
    {
        public Guid BookmarkId { get; set; }
        public BookmarkType Type { get; set; }
        public string Location { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
        public BookmarkGroup Parent { get; set; }
    }
}
