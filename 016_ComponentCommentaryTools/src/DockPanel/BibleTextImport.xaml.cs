/*
 * Imports a commentary file that the user picks into a CommentaryInfo store. The Import click
 * reads the whole file and passes it through DeCodeString, which maps control characters to
 * digits, '=' and line breaks. It then takes the name, short name and language from three header
 * lines and saves them, and hands the rest to ImportTextFile. ImportTextFile splits the body into
 * code=text lines. For each line, ParseLocation turns a leading verse reference in the text into
 * verse ranges before the comment is stored. Progress reaches the progress bar through the
 * ImportProgress event, and the grouped-numbering checkbox and the chosen path also change how
 * ParseLocation reads a line.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;

using Bible.Module.Common;
using Bible.Common;

#endregion

namespace Component.CommentaryTools.DockPanel
{
    /// <summary>
    /// Interaction logic for CommentaryImport.xaml
    /// </summary>
    public partial class CommentaryImport : Window
    {
        #region Fields

        /// <summary>
        /// Signature of the progress callback; the percentage it carries runs from 0 to 100.
        /// </summary>
        private delegate void ReportProgress(int percentage);

        private const string GLOBALDICTIONARYFOLDER = "Cmnt";
        
        private System.Windows.Forms.OpenFileDialog _dlgOpenFileDialog;
        /// <summary>
        /// Raised only by ImportTextFile and handled by BibleTextConverter_ImportProgress, which
        /// the constructor attaches.
        /// </summary>
        private event ReportProgress ImportProgress;

        #endregion

        public CommentaryImport()
        {
            // Must run before any named control is used, because the XAML controls are created
            // here.
            InitializeComponent();

            Title = Properties.Resources.TitleCommentaryImport;

            // Without this handler, raising ImportProgress in ImportTextFile would throw, because
            // the event would be null.
            ImportProgress += new ReportProgress(BibleTextConverter_ImportProgress);

            _dlgOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            // Appended when the user types a file name without an extension.
            _dlgOpenFileDialog.DefaultExt = "cm";
            _dlgOpenFileDialog.Filter = Properties.Resources.OpenCommentaryFilterString;
            _dlgOpenFileDialog.Title = Properties.Resources.OpenFileText;
        }

        private void _btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //  Make sure the user cannot abort the import
                _btnCancel.IsEnabled = false;
                // This handler re-enables only Cancel at the end, so Import stays disabled after a
                // run.
                _btnImport.IsEnabled = false;

                _pbImportProgress.Value = 0;

                string filePath = _txtFilePath.Text.Trim();
                string idxFilePath = Path.ChangeExtension(filePath, "idx");
                string fileName = Path.GetFileNameWithoutExtension(idxFilePath);

                //  Read all the text from it
                string importedCommentary = File.ReadAllText(filePath);

                //  Convert the false Unicode into real Unicode
                importedCommentary = DeCodeString(importedCommentary);

                //  Obtain the title, abbreviation & language
                String s = importedCommentary;
                // Each header line ends at the next "\r\n"; if none is found, IndexOf gives -1 and
                // the Substring calls below throw, which lands in the catch.
                int stringIndex = s.IndexOf("\r\n");
                string nextStringLine = s.Substring(0, stringIndex + 2);
                // A fixed number of leading characters (6, 7 and 9 for the three lines) is dropped
                // after trimming, so a header line shorter than its prefix throws.
                string title = nextStringLine.Trim().Substring(6);

                s = s.Substring(stringIndex + 2);
                stringIndex = s.IndexOf("\r\n");
                nextStringLine = s.Substring(0, stringIndex + 2);
                string shortName = nextStringLine.Trim().Substring(7);

                s = s.Substring(stringIndex + 2);
                stringIndex = s.IndexOf("\r\n");
                nextStringLine = s.Substring(0, stringIndex + 2);
                string language = nextStringLine.Trim().Substring(9);

                Source.CommentaryData.CommentaryInfo commentaryInfo = new Source.CommentaryData.CommentaryInfo();

                commentaryInfo.Name = title;
                commentaryInfo.ShortName = shortName;
                commentaryInfo.Language = language;
                // The header is saved before any comment is stored through UpdateComment.
                commentaryInfo.SaveCommentaryInfo();

                s = s.Substring(stringIndex + 2);
                _txtImportedFile.Text = string.Format("{0}\r\n{1}\r\n{2}\r\n",
                                                        title, shortName, language);

                // At this point s holds only the text after the third header line.
                ImportTextFile(commentaryInfo, s);

                // Set to the maximum here because the percentages reported during the loop stay
                // below 100.
                _pbImportProgress.Value = _pbImportProgress.Maximum;

                MessageBox.Show(this, Properties.Resources.ImportSucceededText, "Import",
                                MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Any failure, from reading, decoding, header parsing or storing a comment, ends
                // the import and reports the trimmed path.
                Bible.Common.Actions.MessengerInfoMessage.SendExceptionMessage(
                    this, string.Format(Properties.Resources.FailedToImportCommentaryMessage, _txtFilePath.Text.Trim()), ex);
            }

            // Runs on success and on failure alike, so the window can always be closed afterwards.
            _btnCancel.IsEnabled = true;
        }

        void BibleTextConverter_ImportProgress(int percentage)
        {
            // Values above 100 are clamped; a 5-line body reports only 0, since just index 0 is a
            // multiple of 50.
            if (percentage > 100) percentage = 100;
            _pbImportProgress.Value = percentage;
        }

        private void _btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            if (_dlgOpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _txtFilePath.Text = _dlgOpenFileDialog.FileName;
            }
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stores one comment per body line. After decoding, a line has the form code=text, where
        /// code is the nine-digit verse code of the comment's first verse (the same line form as
        /// the Bible text files). Progress is reported every 50 lines.
        /// </summary>
        private void ImportTextFile(Source.CommentaryData.CommentaryInfo commentaryInfo, string commentaryText)
        {
            // Trimming first drops leading and trailing blank lines, and removing "\r" lets a
            // split on "\n" handle both CRLF and LF endings.
            commentaryText = commentaryText.Trim().Replace("\r", "");
            string[] lines = commentaryText.Split('\n');

            // Split always returns at least one element, so the division by loopTo below never
            // divides by zero.
            int loopTo = lines.Length;
            for (int loopIndex = 0; loopIndex < loopTo; loopIndex++)
            {
                // Lines of 10 characters or fewer (a code and "=" at most) hold no comment.
                if (lines[loopIndex].Length > 10)
                {
                    // Only the first "=" ends the code; the comment text may hold more of them.
                    int separatorIndex = lines[loopIndex].IndexOf('=');
                    // A line longer than 10 characters with no '=' makes this Substring throw,
                    // which stops the whole import in the click handler's catch.
                    string startLocation = lines[loopIndex].Substring(0, separatorIndex);
                    string singleComment = lines[loopIndex].Substring(separatorIndex + 1);

                    // ParseLocation replaces the text only where a reference leads it.
                    Source.CommentaryData.Comment comment = new Source.CommentaryData.Comment();
                    comment.CommentText = singleComment;
                    // The text set just above is what gets stored when ParseLocation finds no
                    // reference at the start of the text.
                    ParseLocation(startLocation, singleComment, comment);

                    // An empty CommentId makes the data layer store it as a new comment.
                    commentaryInfo.UpdateComment(comment);
                }
                // Reports at index 0 and every 50th line after it; with 120 lines the reports are
                // 0, 41 and 83.
                if (loopIndex % 50 == 0)
                {
                    ImportProgress(loopIndex * 100 / loopTo);
                    CommonFunctions.DoEvents();
                }
            }
        }

        private void ParseLocation(string startLocation, string singleComment, Source.CommentaryData.Comment comment)
        {
            Source.BibleData.VerseRangeCollection verseRanges = new Source.BibleData.VerseRangeCollection();
            // The characters before the first space or '(' are read as a reference such as "3-5"
            // or "4,6"; the verse code always supplies book, chapter and the start verse.
            int firstSpace = singleComment.IndexOfAny(new char[] { ' ', '(' });
            // With no space or '(' (-1), or one at position 0, there is no reference, so the
            // comment keeps its full text and a single range from the code.
            if (firstSpace <= 0)
            {
                verseRanges.Add(new Source.BibleData.VerseRange(new Source.BibleData.VerseNumber(startLocation)));
                comment.Location = verseRanges;
            }
            else
            {
                string location = singleComment.Substring(0, firstSpace);
                string[] locationParts = location.Split(new char[] { '-' });
                // A single '-': for example "3-5" gives toParts ["5"], a range from the code's
                // verse to verse 5, and "3-4:2" gives a range ending at chapter 4, verse 2.
                if (locationParts.Length == 2)
                {
                    string[] toParts = locationParts[1].Split(new char[] { ',', ':', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // The range starts and ends at the code's verse; the switch below only moves
                    // its end.
                    verseRanges.Add(new Source.BibleData.VerseRange(new Source.BibleData.VerseNumber(startLocation), new Source.BibleData.VerseNumber(startLocation)));
                    switch (toParts.Length)
                    {
                        case 0:
                            break;
                        case 1:
                            verseRanges[verseRanges.Count - 1].VerseTo.Verse = int.Parse(toParts[0]);
                            break;
                        case 2:
                            verseRanges[verseRanges.Count - 1].VerseTo.Chapter = int.Parse(toParts[0]);
                            verseRanges[verseRanges.Count - 1].VerseTo.Verse = int.Parse(toParts[1]);
                            break;
                        default:
                            // With three or more parts, for example "3-5,7,9", the range ends at
                            // verse 5 and verses 7 and 9 are added as single-verse ranges.
                            verseRanges[verseRanges.Count - 1].VerseTo.Verse = int.Parse(toParts[0]);
                            for (int j = 1; j < toParts.Length; j++)
                            {
                                Source.BibleData.VerseNumber verseNumber = new Source.BibleData.VerseNumber(startLocation);
                                verseNumber.Verse = int.Parse(toParts[j]);
                                verseRanges.Add(new Source.BibleData.VerseRange(verseNumber));
                            }
                            break;
                    }
                }
                else
                {
                    if (locationParts.Length == 1)
                    {
                        // When grouped numbering is checked, a reference without '-' is ignored
                        // for the range, and the comment covers only the code's verse.
                        if (_grouppedNumbering.IsChecked.Value)
                            verseRanges.Add(new Source.BibleData.VerseRange(new Source.BibleData.VerseNumber(startLocation)));
                        else
                        {
                            // For example "4,6" adds two ranges, one for verse 4 and one for verse
                            // 6, both in the code's chapter.
                            string[] altLocationParts = locationParts[0].Split(new char[] { ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string locationVerse in altLocationParts)
                            {
                                verseRanges.Add(new Source.BibleData.VerseRange(new Source.BibleData.VerseNumber(startLocation)));
                                int tempVerse;
                                
                                if (int.TryParse(locationVerse, out tempVerse))
                                {
                                    verseRanges[verseRanges.Count - 1].VerseFrom.Verse = tempVerse;
                                    verseRanges[verseRanges.Count - 1].VerseTo.Verse = tempVerse;
                                }
                                else
                                {
                                    // A non-numeric part keeps its range at the code's verse, and
                                    // setting firstSpace to 0 makes the trim below keep the whole
                                    // text.
                                    firstSpace = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Several '-' parts, for example "1-3,5-7": the first range runs from the
                        // code's verse to 3, then "3,5" closes it and opens a range from 5, and
                        // "7" sets that range's end.
                        verseRanges.Add(new Source.BibleData.VerseRange(new Source.BibleData.VerseNumber(startLocation), new Source.BibleData.VerseNumber(startLocation)));
                        for (int i = 1; i < locationParts.Length; i++)
                        {
                            string[] otherParts = locationParts[i].Split(new char[] { ',', '.', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            switch (otherParts.Length)
                            {
                                case 0:
                                    break;
                                case 1:
                                    verseRanges[verseRanges.Count - 1].VerseTo.Verse = int.Parse(otherParts[0]);
                                    break;
                                case 2:
                                    verseRanges[verseRanges.Count - 1].VerseTo.Verse = int.Parse(otherParts[0]);
                                    // The new range starts at the code's verse and then has its
                                    // start moved; its end is set by the next '-' part.
                                    verseRanges.Add(new Source.BibleData.VerseRange(new Source.BibleData.VerseNumber(startLocation), new Source.BibleData.VerseNumber(startLocation)));
                                    verseRanges[verseRanges.Count - 1].VerseFrom.Verse = int.Parse(otherParts[1]);
                                    break;
                                default:
                                    verseRanges[verseRanges.Count - 1].VerseTo.Verse = int.Parse(otherParts[0]);
                                    for (int j = 1; j < otherParts.Length; j++)
                                    {
                                        Source.BibleData.VerseNumber verseNumber = new Source.BibleData.VerseNumber(startLocation);
                                        verseNumber.Verse = int.Parse(otherParts[j]);
                                        verseRanges.Add(new Source.BibleData.VerseRange(verseNumber));
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Removes the reference token from the stored text, so "3-5 Some text" is stored
                // as "Some text".
                singleComment = singleComment.Substring(firstSpace).Trim();
                comment.CommentText = singleComment;

                //  If this the book of psalms on the I, 7A commentary, then some parts of the 
                //  comments have been combined with the commentary content to make a title for
                //  the comment. This only occurs on commentary 47, Psalms, in the I,7A module
                int sepIndex = 0; 
                // The path must contain "7A" after its first character, compared without case.
                if (_txtFilePath.Text.IndexOf("7A", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    // An en dash is tried before a plain hyphen, and both separators are three
                    // characters long, which the +3 below skips.
                    sepIndex = singleComment.IndexOf(" – ");
                    if (sepIndex == -1) sepIndex = singleComment.IndexOf(" - ");
                    // Only a separator after position 0 and within the first 200 characters splits
                    // the text into a title and a body.
                    if (sepIndex > 0 && sepIndex < 200)
                    {
                        comment.CommentText = singleComment.Substring(sepIndex + 3).Trim();
                        comment.CommentTitle = singleComment.Substring(0, sepIndex).Trim();
                        
                    }
                }

                comment.Location = verseRanges;
            }
        }

        private String DeCodeString(String sStr)
        {
            // The pair of characters 27 and 127 is replaced before character 27 on its own; in the
            // reverse order, each 27 would become '0' and leave a stray 127.
            Char specialCode1 = (Char)27;
            Char specialCode2 = (Char)127;
            String strCode = string.Format("{0}{1}", specialCode1, specialCode2);
            sStr = sStr.Replace(strCode, "00"); //  Replace this separately, as its 2 chars

            sStr = sStr.Replace((Char)27, '0'); //  0x1B
            sStr = sStr.Replace((Char)21, '9'); //  0x15
            sStr = sStr.Replace((Char)22, '8'); //  0x16
            sStr = sStr.Replace((Char)23, '7'); //  0x17
            sStr = sStr.Replace((Char)24, '6'); //  0x18
            sStr = sStr.Replace((Char)25, '5'); //  0x19
            sStr = sStr.Replace((Char)26, '4'); //  0x1A
            sStr = sStr.Replace((Char)8, '3');  //  0x08
            // Character 13 is the carriage return, so any CR bytes in the raw file become the
            // digit '2' at this step.
            sStr = sStr.Replace((Char)13, '2'); //  0x0D
            sStr = sStr.Replace((Char)12, '1'); //  0x0C
            // This produces the '=' that ImportTextFile splits each line on.
            sStr = sStr.Replace("§", "=");
            // Done last, so the "\r\n" produced here is not turned into '2' by the step above; the
            // header parsing in the click handler relies on these line breaks.
            sStr = sStr.Replace(Convert.ToChar(7).ToString(), Environment.NewLine);   //  0x07

            return sStr;
        }
    }
}
