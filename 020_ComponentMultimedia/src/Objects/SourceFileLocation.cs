using System.Collections.ObjectModel;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// One per scanned folder. LoadedFromConfiguration decides whether saving rewrites the catalogue
    /// at Location.
    /// </summary>
    internal class SourceFileLocation
    {
        public SourceFileLocation()
        {
            this.LoadedFromConfiguration = false;
            this.LocalMultimediaGroups = new Collection<BaseFileItem>();
        }

        public bool LoadedFromConfiguration
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public Collection<BaseFileItem> LocalMultimediaGroups
        {
            get;
            set;
        }
    }
}
