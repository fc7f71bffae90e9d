/*
 * Base item for a file tree, holding a name, an item type and a selection flag. XmlInclude lets
 * XML serialization of a BaseFileItem reference write and read SourceFile and Group instances.
 * IsSelected raises PropertyChanged so bound views can update.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Component.Multimedia.Objects
{
    [Serializable]
    [XmlInclude(typeof(Component.Multimedia.Objects.SourceFile))]
    [XmlInclude(typeof(Component.Multimedia.Objects.Group))]
    public class BaseFileItem:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties.

        private bool _isSelected;

        public string Name { get; set; }
        [XmlAttribute]
        public ItemType ItemType { get; set; }


        [XmlAttribute]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Only a real change raises the event, so assigning the current value again sends
                // no notification.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, so the check avoids invoking it.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
