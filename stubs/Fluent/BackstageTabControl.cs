// Stand-in for Fluent.BackstageTabControl of the Fluent Ribbon library: a WPF TabControl with
// its tab strip on the left, in which buttons stand as themselves between the tabs.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// The backstage's list of buttons and pages; the selected page shows on the right.
    /// </summary>
    public class BackstageTabControl : TabControl
    {
        public BackstageTabControl()
        {
            TabStripPlacement = Dock.Left;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // A button has no page to show, so the first page is selected instead of a button.
            if (!(SelectedItem is TabItem))
            {
                foreach (object item in Items)
                {
                    if (item is TabItem)
                    {
                        SelectedItem = item;
                        break;
                    }
                }
            }
        }
    }
}
