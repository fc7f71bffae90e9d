/*
 * Exposes one shared Resources instance through a bindable property, so bindings can be told to
 * reread localized strings.
 */
namespace Component.WelcomeView.Properties
{
	using System.ComponentModel;

	public class CustomResources : Resources, INotifyPropertyChanged
	{
		#region Event handlers

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// Notify others of the change.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion Event handlers

		#region Static members

		private static Resources _strings = new Resources();

		#endregion Static members

		#region Properties

		public Resources LocalizedStrings
		{
			get 
			{ 
				return _strings; 
			}

			// The assigned value is discarded; setting only raises PropertyChanged, so bindings
			// reread the shared instance.
			set 
			{
				this.OnPropertyChanged("LocalizedStrings");
			}
		}

		#endregion Properties
	}
}
