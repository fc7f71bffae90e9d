namespace Component.BibleManager.Data {
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Component.BibleManager.DockPanel;

    /// <summary>
    /// Holds one named group of translations; raises PropertyChanged when GroupName is set so a
    /// bound view can show the new name.
    /// </summary>
    public class CustomGroupInformation : INotifyPropertyChanged {
        private string _groupName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the language filter.
        /// </summary>
        /// <value>
        /// The language filter.
        /// </value>
        public string LanguageFilter { get; set; }

        /// <summary>
        /// Gets or sets the name for the custom group.
        /// </summary>
        public string GroupName {
            get {
                return this._groupName;
            }

            set {
                // The event is raised on every set, even when the new name equals the old one.
                this._groupName = value;
                this.NotifyPropertyChanged("GroupName");
            }
        }

        /// <summary>
        /// Gets or sets the bible manager groups.
        /// </summary>
        /// <value>
        /// The bible manager groups.
        /// </value>
        public Collection<Group> BibleManagerGroups { get; set; }

        public CustomGroupInformation() {
            // Starts with an empty collection so callers can add groups without a null check.
            this.BibleManagerGroups = new Collection<Group>();
        }

        private void NotifyPropertyChanged(string propName) {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

    }
}
