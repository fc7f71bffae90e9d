/*
 * Imports a Bible from a set of sibling files into a BibleInfo: a .bnf settings file chosen by the
 * user, an optional .tin info text and a .trn verse text file. The import click parses the
 * settings into book and language data and saves that information. It then reads the verse file,
 * restores its characters through DeCodeString and adds the verses one by one, while a progress
 * event drives the progress bar. Errors in the verse step are reported there and rethrown, so the
 * click handler reports failure instead of success. VerseCodeConverter is a one-way binding
 * converter that labels a verse number with the verse name of the Bible selected in a ComboBox.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.IO;
using System.Windows.Threading;
using Bible.Common;
using Source.BibleData;
using System.Globalization;
using Bible.Common.Actions;

namespace Component.BibleTools.Controls
{
    /// <summary>
    /// Interaction logic for BibleTextConverter.xaml
    /// </summary>
    public partial class BibleTextConverter : Window
    {
        private const string GLOBALBIBLESFOLDER = "Bibles";

        private delegate void ReportProgress(int percentage);

        /// <summary>
        /// Progress goes through this event rather than by setting the bar directly. The
        /// constructor subscribes the only handler, and ImportTextFile invokes the event without a
        /// null check, so that subscription must stay.
        /// </summary>
        private event ReportProgress ImportProgress;

        public BibleTextConverter()
            : base()
        {
            InitializeComponent();

            Title = Properties.Resources.BibleTextConverterTitle;

            ImportProgress += new ReportProgress(BibleTextConverter_ImportProgress);
        }

        /// <summary>
        /// Values above 100 are clamped. Inside its loop ImportTextFile only produces values below
        /// 100: with 1000 lines the last report is at index 950, giving 950 * 100 / 1000 = 95.
        /// </summary>
        private void BibleTextConverter_ImportProgress(int percentage)
        {
            if (percentage > 100)
                percentage = 100;

            _importProgress.Value = percentage;
        }

        private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            ofd.DefaultExt = "bnf";
            ofd.Filter = Properties.Resources.OpenBibleInfoFileFilterString; 
            ofd.Title = Properties.Resources.OpenFileHeaderText;

            // Import is enabled only after a file is picked with OK. A cancelled dialog leaves the
            // previous path and button state unchanged.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _txtFilePath.Text = ofd.FileName;
                _btnImport.IsEnabled = true;
            }
        }

        private void _btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both buttons stay disabled while the import runs. Only Cancel is re-enabled
                // afterwards, on success or failure, so a second import needs a new file
                // selection.
                _btnCancel.IsEnabled = false;
                _btnImport.IsEnabled = false;
                _importProgress.Value = 0;


                string file = _txtFilePath.Text.Trim();

                MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.ImportStartedText, file), MessageType.Information);

                string content = System.IO.File.ReadAllText(file);
                string fileWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file);

                string sourceFile = "";
                // The .bnf settings yield the books and language names, and sourceFile receives
                // the value of the plik key.
                BibleInfo bible = ParseConfigFile(content, ref sourceFile);

                #region Try to read TIN file
                // An optional .tin file with the same path and base name supplies the info text.
                // Read errors are swallowed, so a bad info file does not stop the import.
                string infoFileName = System.IO.Path.ChangeExtension(file, "tin");
                if (System.IO.File.Exists(infoFileName))
                {
                    try
                    {
                        string bibleInfoText = System.IO.File.ReadAllText(infoFileName);
                        bible.BibleInfoText = bibleInfoText;
                    }
                    catch { }
                }
                #endregion

                // The Bible information is saved with version 1.10 before any verse is read, so it
                // is already saved when a failure in the text step is reported.
                bible.Version = new Version(1, 10);
                bible.SaveBibleInformation();

                // The verses come from the .trn file with the same base name. An exception there
                // is rethrown by ImportTextFile and lands in the catch below, so the finished
                // message is skipped.
                CommonFunctions.DoEvents();

                //The text
                ImportTextFile(bible, System.IO.Path.ChangeExtension(file, "trn"));

                //info
                MessengerInfoMessage.SendMessage(this, string.Format(Properties.Resources.ImportedBibleTextFromText, file), MessageType.Information);

                MessageBox.Show(this, Properties.Resources.ImportFinishedText,
                        Properties.Resources.ImportBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                // Failures anywhere in the import are reported here with the trimmed path,
                // including a missing .bnf or .trn file, which ReadAllText or StreamReader raise
                // as exceptions.
                MessengerInfoMessage.SendExceptionMessage(this, string.Format(Properties.Resources.ImportFailedTextError, _txtFilePath.Text.Trim()), exc);
            }

            _btnCancel.IsEnabled = true;
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Errors here are reported and passed on, so the caller does not report the import as
        /// finished.
        /// </summary>
        private void ImportTextFile(BibleInfo bible, string source)
        {
            string textFile = source;

            StreamReader sr = null;
            try
            {
                // The input is expected in the system ANSI code page (code page 0 once the code-page
                // encodings are registered) rather than UTF-8.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                sr = new StreamReader(textFile, Encoding.GetEncoding(0));
                string textToEncode = sr.ReadToEnd();
                // DeCodeString runs on the whole text before splitting, because it turns the
                // stored separators into '=' and the stored breaks into the line breaks that the
                // split below relies on.
                textToEncode = DeCodeString(textToEncode);

                // Leading and trailing whitespace is cut, so the first verse code starts the text.
                textToEncode = textToEncode.Trim();
                // DeCodeString emits \r\n pairs, so removing \r leaves \n as the only line
                // separator.
                textToEncode = textToEncode.Replace("\r", "");


                string[] lines = textToEncode.Split('\n');

                int loopTo = lines.Length;
                for (int loopIndex = 0; loopIndex < loopTo; loopIndex++)
                {
                    // Lines of 10 characters or fewer, such as blank ones, are skipped. Every
                    // other line is split at '=' into a verse code and its text, and only the
                    // first two parts are used.
                    if (lines[loopIndex].Length > 10)
                    {
                        string[] bookVerseInfo = lines[loopIndex].Split('=');

                        //Insert line
                        bible.AddBibleVerse(bookVerseInfo[0], bookVerseInfo[1]);

                    }
                    if (loopIndex % 50 == 0)
                    {
                        this.ImportProgress(loopIndex * 100 / loopTo);
                        CommonFunctions.DoEvents();
                    }
                }

            }
            catch (Exception exc)
            {
                MessengerInfoMessage.SendExceptionMessage(this, string.Format(Properties.Resources.ImportFailedTextError, source), exc);
                throw;
            }
            finally
            {
                // The reader is closed whether the import succeeded or failed.
                if (sr != null)
                    sr.Close();
            }


        }

        /// <summary>
        /// Maps a set of control characters in the raw text to printable characters, then turns '§'
        /// into '=' and '\a' into a line break for ImportTextFile.
        /// </summary>
        private string DeCodeString(string sStr)
        {

            char c27 = (char)27;
            char c127 = (char)127;

            string eraseTwo = string.Format("{0}{1}", c27, c127);

            // The (char)27 + (char)127 pair must be replaced before single (char)27 characters.
            // Otherwise its first character would be mapped on its own and (char)127 would remain.
            sStr = sStr.Replace(eraseTwo, "00");
            sStr = sStr.Replace((char)27, (char)48);

            sStr = sStr.Replace((char)21, (char)57);
            sStr = sStr.Replace((char)22, (char)56);
            sStr = sStr.Replace((char)23, (char)55);
            sStr = sStr.Replace((char)24, (char)54);
            sStr = sStr.Replace((char)25, (char)53);
            sStr = sStr.Replace((char)26, (char)52);
            sStr = sStr.Replace((char)8, (char)51);
            // (char)13, a carriage return, is among the mapped characters, so carriage returns
            // already in the file never separate lines. The \r produced by the \a step comes after
            // this line and survives.
            sStr = sStr.Replace((char)13, (char)50);
            sStr = sStr.Replace((char)12, (char)49);

            sStr = sStr.Replace("§", "=");

            sStr = sStr.Replace("\a", "\r\n");
            return sStr;
        }

        /// <summary>
        /// Reads the .bnf text line by line. A header line, after trimming, selects the section
        /// that the following lines belong to, and lines before any header are ignored. Keys are
        /// matched exactly without trimming, and unknown keys are ignored. The result is a new
        /// BibleInfo filled with names, codes and books, and sourceFile is set only if a plik entry
        /// exists.
        /// </summary>
        private BibleInfo ParseConfigFile(string fileContent, ref string sourceFile)
        {
            // The book list shown in the window is rebuilt from scratch on each parse.
            _txtImportedFile.Text = string.Empty;

            fileContent = fileContent.Replace("\r", "");
            string[] lines = fileContent.Split('\n');

            BibleInfo bibleInfo = new BibleInfo();

            bool isBookSection = false;
            bool isBibleInfo = false;
            bool isLanguageSection = false;

            #region variables
            // bookId holds the number that the next accepted book line must carry. Starting at -1
            // means no book is taken until a line numbered 1 appears.
            int bookId = -1;
            #endregion

            foreach (string line in lines)
            {
                //Check section
                if (line.Trim() == "[BOOKS]")
                {
                    isBookSection = true;
                    isBibleInfo = false;
                    isLanguageSection = false;
                }
                else if (line.Trim() == "[LANG_NAMES]")
                {
                    isBookSection = false;
                    isBibleInfo = false;
                    isLanguageSection = true;
                }
                else if (line.Trim() == "[BIBLIA]")
                {
                    isBookSection = false;
                    isBibleInfo = true;
                    isLanguageSection = false;
                }
                else  // Section content
                {
                    string[] pair;
                    if (isLanguageSection)
                    {
                        //Language names
                        pair = line.Split('=');
                        string code = pair[0];
                        switch (code)
                        {
                            case "LANG_VERSE":
                                bibleInfo.VerseName = pair[1];
                                break;
                            case "LANG_CHAPTER":
                                bibleInfo.ChapterName = pair[1];
                                break;
                            case "LANG_PSALM":
                                bibleInfo.PsalmName = pair[1];
                                break;
                            case "LANG_OLDTEST":
                                bibleInfo.OldTestamentName = pair[1];
                                break;
                            case "LANG_NEWTEST":
                                bibleInfo.NewTestamentName = pair[1];
                                break;
                            case "LANG_APOCRYPHA":
                                bibleInfo.ApocryphaName = pair[1];
                                break;
                            case "LANG_NUMB_TYPE":
                                // 0 selects Arabic numbering; any other value, including an empty
                                // one, selects Roman.
                                if (pair[1] == "0")
                                {
                                    bibleInfo.NumberingType = Source.BibleData.NumberingType.Arabic;
                                }
                                else
                                {
                                    bibleInfo.NumberingType = Source.BibleData.NumberingType.Roman;
                                }
                                break;
                        }
                    }

                    if (isBibleInfo)
                    {
                        //Bible info
                        pair = line.Split('=');
                        string code = pair[0];
                        switch (code)
                        {
                            case "tlumaczenie":
                                bibleInfo.Name = pair[1];
                                break;
                            case "skrot":
                                bibleInfo.Code = pair[1];
                                break;
                            case "jezyk":
                                bibleInfo.Language = pair[1];
                                break;
                            case "plik":
                                sourceFile = pair[1];
                                break;
                            case "copyright":
                                if (pair.Length > 1)
                                {
                                    bibleInfo.LicenceText = pair[1].Replace("\\n", "\r\n");
                                }
                                break;

                        }
                    }


                    if (isBookSection)
                    {
                        //Books parsing

                        if (line.StartsWith("BOOKCOUNT"))
                        {
                            continue;
                        }

                        // Book lines are split at both '=' and ','. For example,
                        // 40=Name,Short,x,28 gives id 40, full name Name, short name Short and 28
                        // chapters; the fourth field is not used.
                        pair = line.Split(new char[] { '=', ',' });

                        // A line numbered 1 restarts the count, so books must follow in unbroken
                        // order from 1. A line carrying any number other than bookId is ignored.
                        if (pair[0] == "1")
                        {
                            bookId = 1;
                        }

                        if (pair.Length > 0)
                        {
                            if (bookId.ToString() == pair[0])
                            {
                                BibleBook bibleBook = new BibleBook();

                                // Ids 1 to 39 are Old Testament, 40 to 66 New Testament, and
                                // anything higher Apocrypha.
                                if (bookId <= 39)
                                {
                                    bibleBook.GroupTypeName = BibleBookGroup.OldTestamentGroupTypeName;
                                }
                                else
                                {
                                    if (bookId <= 66)
                                    {
                                        bibleBook.GroupTypeName = BibleBookGroup.NewTestamentGroupTypeName;
                                    }
                                    else
                                    {
                                        bibleBook.GroupTypeName = BibleBookGroup.ApocryphaGroupTypeName;
                                    }
                                }


                                bibleBook.FullName = pair[1];
                                bibleBook.ShortName = pair[2];
                                bibleBook.ChapterCount = int.Parse(pair[4]);

                                bibleBook.Code = new VerseNumber(bookId, 0, 0);


                                bibleInfo.BibleBooks.Add(bibleBook);
                                _txtImportedFile.Text += string.Format("\r\n{0}\t{1}", bookId, pair[1]);
                                CommonFunctions.DoEvents();



                                // Advancing bookId here means the next line is accepted only if it
                                // carries the following number.
                                bookId++;
                            }
                        }
                    }

                }
            }
            return bibleInfo;
        }
    }

    /// <summary>
    /// One-way converter. The binding parameter must be a ComboBox whose selected item is a
    /// BibleInfo, and the value must be a VerseNumber; a VerseName of Verse with verse 3 gives
    /// "Verse 3". In every other case it returns null.
    /// </summary>
    public class VerseCodeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (parameter != null)
            {
                ComboBox comboBox = parameter as ComboBox;

                if (comboBox != null)
                {
                    BibleInfo bibleInfo = comboBox.SelectedItem as BibleInfo;

                    VerseNumber verse = value as VerseNumber;

                    if (bibleInfo != null && verse != null)
                    {
                        return string.Format("{0} {1}", bibleInfo.VerseName, verse.Verse);
                    }

                }
            }

            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException();
        }

        #endregion
    }

}
