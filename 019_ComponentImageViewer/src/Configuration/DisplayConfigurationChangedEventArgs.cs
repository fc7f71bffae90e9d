namespace Component.ImageViewer.Configuration
{
    /// <summary>   Display configuration changed event arguments.   </summary>
    internal class DisplayConfigurationChangedEventArgs
    {
        /// <summary>   Gets the configuraiton.   </summary>
        /// <value> The configuraiton. </value>
        public DisplayConfiguration Configuraiton { get; private set; }

        /// <summary>   Constructor.   </summary>
        /// <param name="configuraiton"> The configuraiton. </param>
        public DisplayConfigurationChangedEventArgs(DisplayConfiguration configuraiton)
        {
            // The property name keeps its spelling as written; the configuration change handler in
            // ModuleProxy reads it by that name.
            Configuraiton = configuraiton;
        }
    }
}
