/*
 * Group is a catalog tree node: it holds child items, which may be further groups or source files,
 * and raises PropertyChanged when its expanded state changes so a bound tree view can follow it.
 */
using System;

namespace Component.Images.Objects
{
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Xml.Serialization;

  [Serializable]
  public class Group : BaseFileItem
  {
    #region Constructor
    public Group()
    {
      // Starts empty so code can add children to a new group without first checking it for null.
      this.ChildGroups = new Collection<BaseFileItem>();
    }
    #endregion

    private bool _isExpanded;

    /// <summary>
    /// Gets or sets the list of child groups
    /// </summary>
    public Collection<BaseFileItem> ChildGroups { get; set; }

    [XmlAttribute]
    public bool IsExpanded
    {
      get
      {
        return _isExpanded;
      }
      set
      {
        // Assigning the value it already has raises no event.
        if (!value.Equals(_isExpanded))
        {
          _isExpanded = value;
          this.OnPropertyChanged("IsExpanded");
        }
      }
    }

    [XmlIgnore]
    public System.Collections.Generic.IEnumerable<BaseFileItem> ReadOnlySortedChildItems
    {
      get { return this.ChildGroups.OrderBy(i => i.ItemType).AsParallel(); }
    }
  }
}
