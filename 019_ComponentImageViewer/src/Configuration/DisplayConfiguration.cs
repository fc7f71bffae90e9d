using System;
using System.Windows.Controls;

namespace Component.ImageViewer.Configuration
{
    /// <summary>   Definition for the image viewer.   </summary>
    [Serializable]
    public class DisplayConfiguration
    {
    }
}
