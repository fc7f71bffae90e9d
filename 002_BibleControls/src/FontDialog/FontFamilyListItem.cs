using System;
using System.Windows.Media;

namespace Bible.Controls.FontDialog
{
    /// <summary>
    /// A font family in a font list; it shows and sorts by the family name.
    /// </summary>
    public class FontFamilyListItem : IComparable
    {
        public FontFamilyListItem(FontFamily fontFamily)
        {
            FontFamily = fontFamily;
        }

        public FontFamily FontFamily { get; private set; }

        public override string ToString()
        {
            return FontFamily.Source;
        }

        public int CompareTo(object obj)
        {
            return String.Compare(ToString(), obj == null ? null : obj.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
