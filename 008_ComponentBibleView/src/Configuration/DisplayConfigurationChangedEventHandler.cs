/*
 * Handler signature taking the sender and a DisplayConfigurationChangedEventArgs.
 */
namespace Component.BibleView.Configuration
{
    internal delegate void DisplayConfigurationChangedEventHandler(object sender, DisplayConfigurationChangedEventArgs e);
}
