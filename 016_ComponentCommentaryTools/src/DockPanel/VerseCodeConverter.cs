#region Using

using System;
using System.Windows.Controls;
using System.Windows.Data;
using Source.BibleData;
using System.Globalization;

#endregion

namespace Component.CommentaryTools.DockPanel
{
    /// <summary>
    /// Formats a verse number using the verse name of the bible
    /// that the book selected in the dropdown belongs to
    /// </summary>
    public class VerseCodeConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Expects the ComboBox itself as the converter parameter. The result is "&lt;verse
        /// name&gt; &lt;verse&gt;" or null when no BibleBook is selected or the value is not a
        /// VerseNumber.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                ComboBox comboBox = parameter as ComboBox;
                if (comboBox != null)
                {
                    //  Make sure there is a valid bible index to use
                    BibleBook bibleBook = comboBox.SelectedItem as BibleBook;
                    VerseNumber verseNumber = value as VerseNumber;

                    if (bibleBook != null && verseNumber != (VerseNumber)null)
                    {
                        return string.Format("{0} {1}", bibleBook.Bible.VerseName, verseNumber.Verse);
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display only; two-way binding is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
