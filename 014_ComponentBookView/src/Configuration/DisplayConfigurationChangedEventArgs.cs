/*
 * Carries the configuration that a display-configuration change hands to its handlers.
 */
namespace Component.BookView.Configuration
{
    class DisplayConfigurationChangedEventArgs
    {
        public DisplayConfiguration Configuraiton { get; private set; }
        public DisplayConfigurationChangedEventArgs(DisplayConfiguration configuraiton)
        {
            Configuraiton = configuraiton;
        }
    }
}
