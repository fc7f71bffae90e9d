/*
 * Carries one DisplayConfiguration, set only by the constructor and read afterwards through
 * Configuraiton.
 */
namespace Component.BibleView.Configuration
{
    internal class DisplayConfigurationChangedEventArgs
    {
        public DisplayConfigurationChangedEventArgs(DisplayConfiguration configuraiton)
        {
            Configuraiton = configuraiton;
        }

        public DisplayConfiguration Configuraiton { get; private set; }

    }
}
