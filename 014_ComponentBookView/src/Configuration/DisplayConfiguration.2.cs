using System.ComponentModel;
using System.Runtime.CompilerServices;
using Component.BookView.Objects;

namespace Component.BookView.Configuration
{
	/// <summary>
	/// Handler signature for notifications that a display configuration has changed.
	/// </summary>
	internal delegate void DisplayConfigurationChangedEventHandler(object sender, DisplayConfigurationChangedEventArgs e);
}
