// Stand-in for Fluent.Backstage of the Fluent Ribbon library: a plain ContentControl that the
// stand-in Ribbon shows in place of its tabs while its File button is pressed.
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// The File menu of the ribbon.
    /// </summary>
    public class Backstage : ContentControl
    {
    }
}
