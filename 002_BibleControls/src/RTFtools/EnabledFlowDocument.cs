using System.Windows.Documents;

namespace Bible.Controls.RTFtools
{
    /// <summary>
    /// A FlowDocument that stays enabled inside a RichTextBox, so its hyperlinks can be clicked
    /// (a RichTextBox disables the elements of its document).
    /// </summary>
    public class EnabledFlowDocument : FlowDocument
    {
        protected override bool IsEnabledCore
        {
            get { return true; }
        }
    }
}
