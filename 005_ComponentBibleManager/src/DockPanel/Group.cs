using System;
using System.Collections.ObjectModel;

namespace Component.BibleManager.DockPanel
{
    /// <summary>
    /// One entry of a custom book layout: a group (Value is its name, or $OT, $NT or $AP for the
    /// translation's testament names) holding SubItems, or a book (Value is the text form of the
    /// book's code, VerseNumber.ToString()).
    /// </summary>
    [Serializable]
    public class Group
    {
        public GroupItemType GroupItemType { get; set; }

        public string Value { get; set; }

        public Collection<Group> SubItems { get; set; }

        public Group()
        {
            this.SubItems = new Collection<Group>();
        }
    }
}
