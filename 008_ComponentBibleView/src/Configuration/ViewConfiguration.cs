/*
 * Serializable view settings: display configuration, default view type and line wrapping.
 */
using System;

namespace Component.BibleView.Configuration
{
    [Serializable]
    public class ViewConfiguration
    {
        public ViewConfiguration()
        {
            // Starts from the default fonts, so it is null only if later assigned null.
            BibleViewDefenition = new DisplayConfiguration();
        }
        public DisplayConfiguration BibleViewDefenition { get; set; }

        public string DefaultViewType { get; set; }

        public bool LineWrap { get; set; }
    }
}
