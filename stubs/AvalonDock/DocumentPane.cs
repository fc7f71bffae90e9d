// Stand-in for AvalonDock.DocumentPane of the AvalonDock 1.x docking library: a plain WPF
// TabControl holding the contents shown as documents.
using System.Windows.Controls;

namespace AvalonDock
{
    /// <summary>
    /// The tabbed area of the documents.
    /// </summary>
    public class DocumentPane : TabControl
    {
    }
}
