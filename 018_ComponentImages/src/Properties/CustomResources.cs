/*
 * Exposes one static Resources instance, shared by every CustomResources, as LocalizedStrings for
 * binding.
 */
namespace Component.Images.Properties
{
  using System.ComponentModel;

  public class CustomResources : Resources, INotifyPropertyChanged
  {
    private static Resources _strings = new Resources();

    public Resources LocalizedStrings
    {
      get
      {
        return _strings;
      }
      set
      {
        // The assigned value is discarded; a set only notifies bindings to re-read the shared
        // strings.
        this.OnPropertyChanged("LocalizedStrings");
      }
    }

    // Create the OnPropertyChanged method to raise the event
    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
