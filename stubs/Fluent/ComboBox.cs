// Stand-in for Fluent.ComboBox of the Fluent Ribbon library: a plain WPF ComboBox.
namespace Fluent
{
    /// <summary>
    /// A ribbon combo box.
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }
}
