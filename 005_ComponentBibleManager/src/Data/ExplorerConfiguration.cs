namespace Component.BibleManager.Data {
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// GroupNameToShow holds the name of a custom group, or NOGROUPS to show none, or DEFAULTGROUPS
    /// to use the default groups.
    /// </summary>
    [Serializable]
    public class ExplorerConfiguration {
        /// <summary>
        /// This constant is used to indicate that the ExplorerConfiguration should no show Bible Groups
        /// </summary>
        public const string NOGROUPS = "NOGROUPS";

        /// <summary>
        /// This constant is used to indicate that the Explorer configuration should use the bible manager groups
        /// </summary>
        public const string DEFAULTGROUPS = "DEFAULTGROUPS";

        /// <summary>
        /// Gets or sets the custom groups.
        /// </summary>
        /// <value>
        /// The custom groups.
        /// </value>
        public ObservableCollection<CustomGroupInformation> BibleManagerGroups { get; set; }

        /// <summary>
        /// Gets or sets the group column header shown.
        /// </summary>
        /// <value>
        /// The group column header shown.
        /// </value>
        public string GroupNameToShow { get; set; }

        public ExplorerConfiguration() {
            // Starts with an empty collection, so a new configuration has no custom groups until
            // some are added.
            this.BibleManagerGroups = new ObservableCollection<CustomGroupInformation>();
        }
    }
}
