using System;

namespace Component.ImageViewer.Configuration
{
    /// <summary>   Configuration for the view.   </summary>
    [Serializable]
    public class ViewConfiguration
    {
        /// <summary>   Gets or sets the image viewer defenition.   </summary>
        /// <value> The image viewer defenition. </value>
        public DisplayConfiguration ImageViewerDefenition { get; set; }

        /// <summary>   Gets or sets type of the default view.   </summary>
        /// <value> The type of the default view. </value>
        public string DefaultViewType { get; set; }

        public ViewConfiguration()
        {
            // Starts with an empty display configuration so a configuration built without a
            // settings file never hands a null definition to new views.
            ImageViewerDefenition = new DisplayConfiguration();
        }
    }
}
