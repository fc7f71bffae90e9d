// Stand-in for Fluent.RibbonTabItem of the Fluent Ribbon library: a WPF TabItem showing its
// groups side by side.
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// A ribbon tab; its groups are laid out left to right.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel _groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = _groups;
        }

        /// <summary>
        /// The groups of the tab.
        /// </summary>
        public UIElementCollection Groups
        {
            get { return _groups.Children; }
        }
    }
}
