/*
 * Pairs a default-filled DisplayConfiguration with a DefaultViewType string that stays null until
 * set.
 */
using System;

namespace Component.BookView.Configuration
{
    [Serializable]
    public class ViewConfiguration
    {
        public DisplayConfiguration BookViewDefenition { get; set; }

        public ViewConfiguration()
        {
            BookViewDefenition = new DisplayConfiguration();
        }

        public string DefaultViewType { get; set; }
    }
}
