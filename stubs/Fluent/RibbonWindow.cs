// Stand-in for Fluent.RibbonWindow of the Fluent Ribbon library: a plain window.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// The window that holds a ribbon.
    /// </summary>
    public class RibbonWindow : Window
    {
    }
}
