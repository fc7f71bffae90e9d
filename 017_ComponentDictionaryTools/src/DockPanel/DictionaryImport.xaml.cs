/*
 * Imports a dictionary from a source file the user picks, together with the file of the same name
 * that has the .idx extension. Both files are read whole into memory. The title, short title and
 * language come from the first 1024 characters of the source and are saved as a new DictionaryInfo
 * before any entry is added. The index is then walked as pairs of entry name and position field,
 * each pair cutting one explanation out of the source while a progress bar advances. Any failure
 * along the way is reported through the message channel rather than thrown.
 */
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System;
using Component.DictionaryTools.Properties;
using Bible.Common;
using Source.DictionaryData;
using Bible.Common.Actions;

namespace Component.DictionaryTools.DockPanel
{
    /// <summary>
    /// Interaction logic for DictionaryImport.xaml
    /// </summary>
    public partial class DictionaryImport : Window
    {
        #region private constant 

        private const string GLOBALDICTIONARYFOLDER = @"Dict";

        #endregion

        #region private data members

        /// <summary>
        /// Created and configured once per window; DefaultExt "dct" is appended when the user types
        /// a file name without an extension.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog _dlgOpenFileDialog;

        #endregion

        public DictionaryImport()
        {
            InitializeComponent();
            Title = Properties.Resources.TitleDictionaryImport;
            _dlgOpenFileDialog = new OpenFileDialog();
            _dlgOpenFileDialog.DefaultExt = "dct";
            _dlgOpenFileDialog.Filter = Properties.Resources.DictionarySourceFileFilter;
            _dlgOpenFileDialog.Title = Properties.Resources.OpenFileText;
        }

        private void _btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _btnCancel.IsEnabled = false;
                _btnImport.IsEnabled = false;
                _pbImportProgress.Value = 0;

                string sourceFile = _txtFilePath.Text.Trim();
                // For example, greek.dct gives greek.idx in the same folder.
                string indexFile = Path.ChangeExtension(sourceFile, "idx");

                string index = File.ReadAllText(indexFile); //read the whole index to memory
                string source = File.ReadAllText(sourceFile);//read the whole dictionary to memory

                // Substring throws if the source is shorter than 1024 characters, and the catch
                // below reports it.
                string header = source.Substring(0, 1024); //header consists of first 1024 characters in the source

                // The fields at positions 3, 5 and 7 are used after splitting on carriage returns
                // and § marks; a header with fewer than eight fields throws
                // IndexOutOfRangeException, which is also caught.
                string[] fields = header.Split('\r', '§');

                string title = fields[3].Trim();
                string abbreviatedTitle = fields[5].Trim();
                string language = fields[7].Trim();

                DictionaryInfo dictInfo = new DictionaryInfo();
                dictInfo.Title = title;
                dictInfo.ShortTitle = abbreviatedTitle;
                dictInfo.Language = language;
                // The info is saved before any entry is parsed, so a failure in the loop does not
                // undo this save here.
                dictInfo.SaveDictionaryInfo();
                _txtImportedFile.Text = string.Format("{0}\r\n{1}\r\n{2}\r\n", title, abbreviatedTitle, language);

                // The fields alternate between an entry name and its position field.
                string[] indexTags = index.Split(';', '§');

                int tagsCount = indexTags.Length;

                _pbImportProgress.Maximum = tagsCount;
                // Steps two fields at a time and needs one more field after the current pair. With
                // 5 fields, the pairs at 0 and 2 are read and the loop stops at 4; with 4 fields,
                // only the pair at 0 is read.
                for (int tagIndex = 0; tagIndex + 2 < tagsCount; tagIndex += 2)
                {
                    string entry = indexTags[tagIndex];
                    // The position field holds a 9-digit start, one separator character, then the
                    // length. For "000000101,00042" the start is 101 and the length is 42, and
                    // because the start is 1-based the section is source.Substring(100, 42).
                    int startPos = int.Parse(indexTags[tagIndex + 1].Substring(0, 9));
                    int length = int.Parse(indexTags[tagIndex + 1].Substring(10));

                    string section = source.Substring(startPos - 1, length);
                    dictInfo.AddDictionaryEntry(entry, section);

                    // The bar updates on every fifth pair (tagIndex 0, 10, 20 and so on), and
                    // DoEvents lets the window repaint during the loop without refreshing it for
                    // every entry.
                    if (tagIndex % 10 == 0)
                    {
                        this._pbImportProgress.Value = tagIndex;
                        CommonFunctions.DoEvents();
                    }
                }

                _txtImportedFile.Text += "\r\n";
                // The reported count is half the number of fields, rounded down.
                _txtImportedFile.Text += String.Format(Properties.Resources.ImportedDictionaryEntriesText, tagsCount / 2);

                this._pbImportProgress.Value = this._pbImportProgress.Maximum;

                MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.ImportSummaryMessageText, _txtFilePath.Text, tagsCount / 2), MessageType.Information);
                System.Windows.MessageBox.Show(this, Properties.Resources.ImportSucceededText, Properties.Resources.ImportText, MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this, string.Format(Properties.Resources.FailedToImportDictionaryFromText, _txtFilePath.Text.Trim()), ex);
            }
            _btnCancel.IsEnabled = true;
        }

        private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            //choose which file to import
            DialogResult result = _dlgOpenFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The import reads its path from this text box, so a path typed there directly is
                // used the same way.
                _txtFilePath.Text = _dlgOpenFileDialog.FileName;
            }
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
