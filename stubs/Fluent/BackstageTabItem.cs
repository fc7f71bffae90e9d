// Stand-in for Fluent.BackstageTabItem of the Fluent Ribbon library: a plain WPF TabItem.
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// A page of the backstage.
    /// </summary>
    public class BackstageTabItem : TabItem
    {
    }
}
