/*
 * Importer window that loads its layout, takes its title from the resources and shows an
 * informational message box owned by itself when constructed.
 */
namespace Component.BibleTools.Controls
{
    using Microsoft.Win32;
    using Source.BibleData;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;

    public partial class BibleTextImporter : Window
    {
        public BibleTextImporter()
        {
            this.InitializeComponent();
            this.Title = Properties.Resources.BibleImporterTitle;
            MessageBox.Show(this, "This functionality is not implemented", "Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
