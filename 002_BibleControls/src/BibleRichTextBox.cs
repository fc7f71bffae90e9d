/*
 * Extends the WPF RichTextBox with a cut/copy/paste context menu, RTF and plain-text access,
 * printing, and linking of Bible references found in its text. ApplyBibleReferenceLinks queues a
 * background dispatcher pass that finds candidate references with a regex and maps their string
 * offsets to TextPointers through TextPointerTranslator. It then parses each candidate with
 * BibleInfo.ParseTypedVerseText. Parsed references become Hyperlinks carrying the
 * VerseRangeCollection in Tag, which tip_Opened and hyperlink_Click read back later. Candidates
 * that fail to parse are shaded pink.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using Bible.Common;
using System.Windows.Documents;
using System.Windows;
using System.IO;
using System.Printing;
using System.Windows.Xps;
using Bible.Common.Actions;
using Bible.Controls.Properties;
using System.Text.RegularExpressions;
using Source.BibleData;

namespace Bible.Controls
{
    public class BibleRichTextBox : System.Windows.Controls.RichTextBox
    {
        private string _fileName;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Each MenuItem gets its header and enabled state from its routed command, so only icons
        /// are set here.
        /// </summary>
        public BibleRichTextBox()
        {
            ContextMenu _cMenu = new ContextMenu();

            MenuItem _cmCopy = new MenuItem();
            _cmCopy.Command = ApplicationCommands.Copy;
            _cmCopy.Icon = new AutoGreyableImage { Source = CommonFunctions.GetImage(Properties.Resources.Copy16) };
            _cMenu.Items.Add(_cmCopy);

            MenuItem _cmPaste = new MenuItem();
            _cmPaste.Command = ApplicationCommands.Paste;
            _cmPaste.Icon = new AutoGreyableImage { Source = CommonFunctions.GetImage(Properties.Resources.Paste16) };
            _cMenu.Items.Add(_cmPaste);

            MenuItem _cmCut = new MenuItem();
            _cmCut.Command = ApplicationCommands.Cut;
            _cmCut.Icon = new AutoGreyableImage { Source = CommonFunctions.GetImage(Properties.Resources.Cut16) };
            _cMenu.Items.Add(_cmCut);

            ContextMenu = _cMenu;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// Saves the whole document as RTF into memory and decodes those bytes as UTF-8 through
        /// ConvertMemoryStreamToString.
        /// </summary>
        public string GetRtf()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);
                range.Save(ms, DataFormats.Rtf);

                return ConvertMemoryStreamToString(ms);
            }
        }

        public void SetRtf(string rtfString)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(rtfString)))
            {
                // Clearing first leaves the selection on an empty document, so Selection.Load
                // replaces all content rather than inserting at the caret.
                Document.Blocks.Clear();
                Selection.Load(ms, DataFormats.Rtf);
            }
        }


        /// <summary>
        /// TextRange.Text puts paragraph breaks in as line breaks, and the offsets in this string
        /// are the ones TextPointerTranslator is given later.
        /// </summary>
        public string GetText()
        {
            TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);
            return range.Text;
        }

        /// <summary>
        /// Replaces all content with one unformatted paragraph.
        /// </summary>
        public void SetText(string text)
        {
            Document.Blocks.Clear();
            Document.Blocks.Add(new Paragraph(new Run(text)));
        }

        /// <summary>
        /// Copies the content into a separate FlowDocument so the page size, padding and column
        /// changes below never touch the displayed document.
        /// </summary>
        public void SendContentToPrinter()
        {
            TextRange range = new TextRange(Document.ContentStart, Document.ContentEnd);

            MemoryStream ms = new MemoryStream();
            range.Save(ms, DataFormats.XamlPackage);
            // The stream must be rewound or Load would read from its end.
            ms.Seek(0, SeekOrigin.Begin);

            FlowDocument doc = new FlowDocument();
            TextRange range2 = new TextRange(doc.ContentStart, doc.ContentEnd);
            range2.Load(ms, DataFormats.XamlPackage);

            PrintDocumentImageableArea ia = null;
            // Shows the print dialog, and docWriter comes back null if the user cancels, which
            // skips printing.
            XpsDocumentWriter docWriter = PrintQueue.CreateXpsDocumentWriter(ref ia);

            if (docWriter != null && ia != null)
            {
                DocumentPaginator paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;

                paginator.PageSize = new Size(ia.MediaSizeWidth, ia.MediaSizeHeight);
                Thickness t = doc.PagePadding;
                // Each margin is at least the printer's unprintable border, for example a media
                // width of 816 with origin 48 and extent 720 gives a right margin of at least 48.
                doc.PagePadding = new Thickness(Math.Max(ia.OriginWidth, t.Left),
                                                                     Math.Max(ia.OriginHeight, t.Top),
                                                                     Math.Max(ia.MediaSizeWidth - (ia.OriginWidth + ia.ExtentWidth), t.Right),
                                                                     Math.Max(ia.MediaSizeHeight - (ia.OriginHeight + ia.ExtentHeight), t.Bottom));

                // An infinite column width keeps the text in one column across the page instead of
                // FlowDocument's default multi-column layout.
                doc.ColumnWidth = double.PositiveInfinity;
                docWriter.Write(paginator);
            }
        }

        /// <summary>
        /// Rewinds before reading because the stream's position is at its end after a Save.
        /// </summary>
        private static string ConvertMemoryStreamToString(MemoryStream ms)
        {
            ms.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[ms.Length];
            ms.Read(bytes, 0, (int)ms.Length);
            return Encoding.UTF8.GetString(bytes);
        }

        public void ApplyBibleReferenceLinks()
        {
            // Background priority lets pending layout finish first, and UpdateLayout then brings
            // the document up to date before its text is read.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate()
            {
                UpdateLayout();

                string text = GetText();

                // A first character other than a line break, '(', ']', '.' or space, optional
                // roman-numeral letters, digits 0-6 and spaces, a word, whitespace, then a digit
                // followed by digits, spaces, '.', ':', ',' or '-'; "John 3:16; 4:2" yields "John
                // 3:16" and then "; 4:2".
                Regex regex = new Regex(@"[^\r\n\(\]. ][IViv0-6 ]*[\w.]*[\t ]+[0-9][\d .:,-]*", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
                
                MatchCollection matches = regex.Matches(text);

                TextPointerTranslator translator = new TextPointerTranslator(this.Document);

                string saveBookName = "";
                int saveIndex = 0;

                foreach (Match match in matches)
                {
                    if (match.Value.Contains("\r") || match.Value.Contains("\n"))
                    {
                        continue;
                    }

                    // Converts offsets in the GetText string into document positions.
                    TextPointer start = translator.GetTextPointer(match.Index, false);
                    TextPointer end = translator.GetTextPointer(match.Index + match.Value.Length, false);

                    string referenceText = match.Value;

                    // Check for a follow-on based on semi-colon or consecutive book names...
                    if (saveIndex == match.Index)
                    {
                        // A match beginning exactly where the last one ended with ';' reuses the
                        // saved book name, so "; 4:2" after "John 3:16" is parsed as "John " + " "
                        // + "4:2".
                        if (referenceText.StartsWith(";"))
                        {
                            referenceText = referenceText.Substring(1).Trim();
                            referenceText = saveBookName + " " + referenceText;
                        }
                    }
                    else
                    {
                        // The search starts at index 2 so a leading book number is kept in the
                        // name, for example "1 John 3:16" saves "1 John ".
                        int firstDigitLocation = referenceText.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9' }, 2);
                        if (firstDigitLocation != -1)
                        {
                            saveBookName = referenceText.Substring(0, firstDigitLocation);
                        }
                    }
                    
                    // What's after the match - to check for a following semi-colon
                    saveIndex = match.Index + match.Value.Length;

                    // saveIndex is updated before this check, so a follow-on reference can still
                    // chain from a match whose pointers could not be found.
                    if (start == null || end == null)
                    {
                        continue;
                    }

                    // A null or empty result means the text matched the pattern but is not a
                    // recognised reference.
                    VerseRangeCollection colVRs = BibleInfo.ParseTypedVerseText(referenceText);

                    if (colVRs != null && colVRs.Count > 0)
                    {
                        TextRange textRangeWord = new TextRange(start, end);

                        if (!textRangeWord.IsEmpty)
                        {
                            // Any exception while creating the link leaves that match unlinked,
                            // and the loop goes on with the next match.
                            try
                            {
                                Hyperlink link = new Hyperlink(textRangeWord.Start, textRangeWord.End);

                                // The link and its tooltip share the same collection, so clicking
                                // and hovering both act on the parsed ranges.
                                link.Tag = colVRs;
                                link.Click += new RoutedEventHandler(hyperlink_Click);

                                ToolTip tip = new ToolTip();
                                // The tooltip has no content until it opens, so verse text is only
                                // looked up for references the user hovers over.
                                tip.Opened += new RoutedEventHandler(tip_Opened);
                                tip.Tag = colVRs;

                                link.ToolTip = tip;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        TextRange textRangeWord = new TextRange(start, end);
                        if (textRangeWord != null)
                        {
                            // Pink marks text that looked like a reference but failed to parse.
                            textRangeWord.ApplyPropertyValue(TextElement.BackgroundProperty, System.Windows.Media.Brushes.Pink);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Builds one "verse. text" line per verse in the range. TrimEnd drops the final line
        /// break, and if no verses come back the tooltip content stays unset.
        /// </summary>
        void tip_Opened(object sender, RoutedEventArgs e)
        {
            ToolTip tip = sender as ToolTip;
            if (tip != null)
            {
                VerseRangeCollection colVRs = tip.Tag as VerseRangeCollection;

                System.Collections.ObjectModel.Collection<VerseText> colVT = colVRs.GetVersesInRange();
                if (colVT != null && colVT.Count > 0)
                {
                    string s = "";

                    foreach (VerseText vt in colVT)
                    {
                        s += String.Format("{0}. {1}\r\n", vt.Location.Verse, vt.Text);
                    }

                    tip.Content = s.TrimEnd();
                }
            }
        }

        /// <summary>
        /// Logs a debug message, then asks for a Bible verse document to be opened. It starts at
        /// the first range's opening verse, uses the collection's text as title and passes the
        /// whole collection.
        /// </summary>
        void hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                if (link.Tag != null)
                {
                    VerseRangeCollection colVRs = link.Tag as VerseRangeCollection;
                    if (colVRs != null && colVRs.Count > 0)
                    {
                        string s = colVRs.ToString(false);

                        MessengerInfoMessage.SendMessage(
                            "BibleRichTextBox",
                            String.Format("Open {0}", s),
                            MessageType.Debug);

                        MessengerOpenDocument.Open(
                            this,
                            new OpenBibleDocumentEventArgs(
                                colVRs[0].VerseFrom,
                                "BibleRichTextBox",
                                DocumentType.BibleVerse,
                                s,
                                CommonFunctions.GetImage(Properties.Resources.Link16),
                                null,
                                colVRs,
                                null));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a character offset and length in the GetText string to a TextRange over the same
        /// characters in the document.
        /// </summary>
        public TextRange GetTextSelection(int start, int lenght)
        {
            TextPointerTranslator translator = new TextPointerTranslator(this.Document);

            TextPointer textPointerWordStart = translator.GetTextPointer(start, false);
            TextPointer textPointerWordEnd = translator.GetTextPointer(start + lenght, false);

            TextRange textRangeWord = new TextRange(textPointerWordStart, textPointerWordEnd);
            return textRangeWord;
        }
    }
}
