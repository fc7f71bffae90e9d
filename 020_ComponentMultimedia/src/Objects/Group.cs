/*
 * Tree node whose ChildGroups can hold both SourceFile items and nested Group items. It adds an
 * expansion flag that notifies like IsSelected, plus a view of its children sorted by item type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Component.Multimedia.Objects
{
    [Serializable]
    public class Group: BaseFileItem
    {
        #region Properties

        private bool _isExpanded;

        public Collection<BaseFileItem> ChildGroups { get; set; }


        [XmlAttribute]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        [XmlIgnore]
        public System.Collections.Generic.IEnumerable<BaseFileItem> ReadOnlySortedChildItems
        {
            get
            {
                // Children are ordered by their ItemType enum value. The sequence is rebuilt on
                // every read and is marked XmlIgnore, so it is never serialized.
                return ChildGroups.OrderBy(i => i.ItemType).AsParallel();
            }
        }

        #endregion

        public Group()
        {
            // A new group starts with an empty list, so items can be added without a null check.
            ChildGroups=new Collection<BaseFileItem>();
        }
    }
}
