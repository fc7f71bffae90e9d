using System;
using System.Windows.Controls;

namespace Component.ImageViewer.Configuration
{
    /// <summary>
    /// Delegate for the ConfigurationChanged event
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">the <see cref="DisplayConfigurationChangedEventArgs"/> instance containing the event data.</param>
    internal delegate void DisplayConfigurationChangedEventHandler(object sender, DisplayConfigurationChangedEventArgs e);

    /// <summary>   Definition for the image viewer.   </summary>
    [Serializable]
    public class DisplayConfiguration
    {
    }
}
