// Stand-in for Fluent.MenuItem of the Fluent Ribbon library: a plain WPF MenuItem.
namespace Fluent
{
    /// <summary>
    /// An item of a ribbon drop-down menu.
    /// </summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }
}
