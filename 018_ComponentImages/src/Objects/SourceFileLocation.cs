/*
 * Pairs one catalog file path with its items; the panel's save skips catalogs flagged as read from
 * disk.
 */
namespace Component.Images.Objects
{
  using System.Collections.ObjectModel;

  internal class SourceFileLocation
  {
    public SourceFileLocation()
    {
      this.LoadedFromConfiguration = false;
      this.LocalImagesGroups = new Collection<BaseFileItem>();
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

    public Collection<BaseFileItem> LocalImagesGroups
    {
      get;
      set;
    }
  }
}
