namespace Component.Images.Objects
{
  using System;
  using System.ComponentModel;
  using System.Xml.Serialization;

  /// <summary>
  /// Root type of the catalog tree. XmlInclude lets the XML serializer write and read Group and
  /// SourceFile through Collection&lt;BaseFileItem&gt;.
  /// </summary>
  [Serializable]
  [XmlInclude(typeof(SourceFile))]
  [XmlInclude(typeof(Group))]
  public class BaseFileItem : INotifyPropertyChanged
  {
    private bool _isSelected;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets or sets the name of this item
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Written as an XML attribute; Name stays an element.
    /// </summary>
    [XmlAttribute]
    public ItemType ItemType { get; set; }

    [XmlAttribute]
    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        // Notifies only on an actual change, so setting the same value raises nothing.
        if (!value.Equals(_isSelected))
        {
          _isSelected = value;
          this.OnPropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Handles the case when a property has been changed and will send out NotifyPropertyChanged event
    /// </summary>
    /// <param name="propertyName">The name of the property that was changed</param>
    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
