/*
 * Dialog for editing one BibleInfo, which is set as the data context. Its language list offers
 * every neutral culture sorted by English name. OK saves the bible's information and returns true,
 * while Close returns false without saving.
 */
namespace Component.BibleTools.Controls
{
    using Source.BibleData;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;

    public partial class BibleEditor : Window
    {
        public BibleEditor(BibleInfo bible)
        {
            this.Title = Properties.Resources.BibleEditorTitle;
            this.InitializeComponent();
            base.DataContext = bible;
            IEnumerable<CultureInfo> cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            this.cbLanguages.ItemsSource = from l in cultures 
                orderby l.EnglishName 
                select l;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
            base.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The bible is read back from DataContext, so the context must still hold the
            // BibleInfo passed to the constructor.
            BibleInfo bible = base.DataContext as BibleInfo;
            bible.SaveBibleInformation();
            base.DialogResult = true;
            base.Close();
        }
    }
}
