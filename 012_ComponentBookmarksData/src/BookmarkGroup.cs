using System;
using System.Collections.ObjectModel;
using System.IO;
using Bible.Common;

namespace Component.Bookmarks.Data
{
    /// <summary>
    /// A group of bookmarks; a group with no ParentGroupId is a top-level one.
    /// </summary>
    public class BookmarkGroup
    {
        public Guid GroupId { get; set; }
        public Guid? ParentGroupId { get; set; }
        public string Name { get; set; }
        public string ImageLocation { get; set; }

        /// <summary>
        /// The bookmarks of this group.
        /// </summary>
        public ObservableCollection<Bookmark> Children { get; private set; }

        public BookmarkGroup()
        {
            Children = new ObservableCollection<Bookmark>();
        }

        /// <summary>
        /// Sets the group's image. With copyToBookmarksFolder the image file is first copied into
        /// the Bookmarks\Images folder of the user settings and the copy is used.
        /// </summary>
        public void CreateBookmarkImage(string imageLocation, bool copyToBookmarksFolder)
        {
            if (copyToBookmarksFolder && !string.IsNullOrEmpty(imageLocation))
            {
                string copyLocation = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), "Bookmarks", "Images", Path.GetFileName(imageLocation));
                File.Copy(imageLocation, copyLocation, true);
                imageLocation = copyLocation;
            }
            ImageLocation = imageLocation;
        }
    }
}
