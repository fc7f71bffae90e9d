/*
 * Exposes one static Resources instance through LocalizedStrings; assigning the property discards
 * the value and only raises PropertyChanged, so bindings re-read the same shared strings.
 */
using System.ComponentModel;
using System.Resources;

#pragma warning disable 0618
namespace Component.BibleSearch.Properties
{
    public class CustomResources : Resources, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by every CustomResources instance.
        /// </summary>
        private static Resources _strings = new Resources();

        /// <summary>
        /// Provides access to string resources.
        /// </summary>
        public Resources LocalizedStrings
        {
            get
            {
                return _strings;
            }

            set
            {
                OnPropertyChanged("LocalizedStrings"); 
            }

        }

        void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
