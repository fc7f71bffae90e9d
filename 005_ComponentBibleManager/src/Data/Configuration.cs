/*
 * Holds the manager's persisted settings, serialized to and from XML: explorer settings plus
 * selected bible codes, both created non-null by the constructor.
 */
using System;
using System.Collections.ObjectModel;

namespace Component.BibleManager.Data
{
    [Serializable()]
    public class Configuration
    {
        public ExplorerConfiguration ExplorerConfiguration { get; set; }

        public Collection<string> SelectedBibles { get; set; }

        public Configuration()
        {
            this.ExplorerConfiguration = new ExplorerConfiguration();
            this.SelectedBibles = new Collection<string>();
        }
    }
}
