/*
 * Extends the generated Resources class with change notification so that bindings can be
 * refreshed. LocalizedStrings always returns one shared static Resources instance.
 */
using System.ComponentModel;

namespace Component.BooksTools.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        #region Properties

        public Resources LocalizedStrings
        {
            get
            {
                return _strings;
            }
            set
            {
                // The assigned value is ignored. Setting the property only raises PropertyChanged,
                // so bindings re-read the same shared instance.
                OnPropertyChanged("LocalizedStrings");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private static Resources _strings = new Resources();
    }
}
