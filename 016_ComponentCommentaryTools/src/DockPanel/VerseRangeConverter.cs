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
    /// Formats a collection of verse ranges using the books of the bible
    /// that the book selected in the dropdown belongs to
    /// </summary>
    public class VerseRangeConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Expects the ComboBox as the parameter and formats the ranges with the book names of the
        /// selected book's Bible. Returns null if either is missing.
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
                    VerseRangeCollection verseRanges = value as VerseRangeCollection;

                    if (bibleBook != null && verseRanges != null)
                    {
                        return verseRanges.ToString(bibleBook.Bible.BibleBooks, true, "");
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
