/*
 * Renders the chapters of one or more translations into a rich text box as interlinear rows: for
 * each verse index there is a numbering paragraph, followed by one paragraph per translation that
 * starts with its translation code. ShowBibleText queues the rendering on the dispatcher and
 * stores the arguments so OnRefreshView can redraw. During rendering it places headings with
 * ShowPreliminaryInformationText and the two Create helpers, and styles every run through
 * PrepareRun. Afterwards it highlights regex matches and scrolls to a verse. Verse runs carry
 * their VerseText in Tag, which the scrolling and context-menu code read back. The class also
 * supplies plugin info, a toggle button and Save, SaveAs and Print commands.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Collections.ObjectModel;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.CommonCommands;

using Source.BibleData;
using Bible.Common.Data;
using Bible.Controls;

using Component.BibleView.Objects;
using Component.BibleView.ViewPlugin;
using Component.BibleView.InterlinearView.Properties;

namespace Component.BibleView.InterlinearView
{
    /// <summary>
    /// Interaction logic for RowView.xaml
    /// </summary>
    public partial class RowView : BibleViewBase, IPluginInfo, ISupportedCommonCommands
    {
        #region Constants
        /// <summary>
        /// Fixed page width used when line wrap is off, so long verse lines run out horizontally
        /// instead of wrapping. With wrap on, the page width is set to NaN and the document follows
        /// the control width.
        /// </summary>
        private const int LINENOWRAPWIDTH = 2000;

        /// <summary>
        /// UniqueName given to the toggle button built in ActivatingButton.
        /// </summary>
        private const string INTERLINEAR_BUTTON_NAME = "btnInterlinearView";
        #endregion

        #region Private variables
        /// <summary>
        /// The one and only show hide button that is offered for this plugin.
        /// </summary>
        private CommandToolItem _viewPanelShowHide;
        /// <summary>
        /// Last non-null arguments given to ShowBibleText, assigned inside the dispatched action.
        /// OnRefreshView redraws from it, and the context menu builds its fallback title from it.
        /// It stays null until the first render with arguments.
        /// </summary>
        private ViewDisplayArguments _chaptersInTranslations;
        /// <summary>
        /// Built lazily on the first read of CommonCommands and reused after that.
        /// </summary>
        private Collection<SupportedCommand> _commonCommands;
        #endregion
        public string ModuleName
        {
            get { return Properties.Resources.ComponentViewName; }
        }

        /// <summary>
        /// Version of the assembly that contains this class, so it follows the build rather than a
        /// resource string.
        /// </summary>
        public string ModuleVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }


        public string Author
        {
            get { return Properties.Resources.ModuleAuthor; }
        }

        public string Description
        {
            get { return Properties.Resources.ModuleDescription; }
        }

        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage(Properties.Resources.RowView16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Properties.Resources.RowView32); }
        }

        /// <summary>
        /// Always returns the fixed value 10, whatever the view's state.
        /// </summary>
        public int LoadSequence
        {
            get { return 10; }
        }

        /// <summary>
        /// Built on first read and cached in _viewPanelShowHide, so every caller gets the same
        /// toggleable, 50-wide button showing icon and text. Both images come from the same bitmap
        /// resources used by ModuleImage and ModuleImageBig.
        /// </summary>
        public override CommandToolItem ActivatingButton
        {
            get
            {
                if (_viewPanelShowHide == null)
                {
                    _viewPanelShowHide = new CommandToolItem();
                    _viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition();
                    _viewPanelShowHide.DynamicButtonDescription.Width = 50;
                    _viewPanelShowHide.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    _viewPanelShowHide.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
                    _viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
                    _viewPanelShowHide.DynamicButtonDescription.Header = Properties.Resources.ComponentViewName;
                    _viewPanelShowHide.ToolTip = Properties.Resources.ComponentViewName;
                    _viewPanelShowHide.DynamicButtonDescription.UniqueName = INTERLINEAR_BUTTON_NAME;
                    _viewPanelShowHide.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
                    // BeginInit and EndInit bracket the Source assignment, so the image finishes
                    // initialising with its source already set.
                    _viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
                    _viewPanelShowHide.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.RowView16);
                    _viewPanelShowHide.DynamicButtonDescription.Image.EndInit();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.RowView32);
                    _viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
                }
                return _viewPanelShowHide;
            }
        }

        public RowView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Try to re-render !
        /// </summary>
        public override void OnRefreshView()
        {
            // Redraws from the stored arguments. If nothing has been shown yet they are null, and
            // ShowBibleText just clears the document.
            ShowBibleText(_chaptersInTranslations);
        }


        /// <summary>
        /// Walks the direct inlines of each top-level Paragraph in document order and stops at the
        /// first Run whose Tag is a VerseText at the given location. That run is normally the
        /// numbering run of the matching row, because numbering runs are tagged too. Runs nested
        /// any deeper are not examined. If no run matches, the view is left at the top offset set
        /// first.
        /// </summary>
        private void ScrollToverse(VerseNumber verse)
        {
            _rtfRowView.ScrollToVerticalOffset(0);

            foreach (Block x in this._rtfRowView.Document.Blocks)
            {
                Paragraph p = x as Paragraph;
                if (p != null)
                {
                    foreach (Inline i in p.Inlines)
                    {
                        Run r = i as Run;
                        if (r != null)
                        {
                            if (r.Tag != null && r.Tag is VerseText)
                            {
                                VerseText verseText = r.Tag as VerseText;
                                if (verse == verseText.Location)
                                {
                                    // Relative to document
                                    Rect characterRect = r.ElementStart.GetCharacterRect(LogicalDirection.Forward);

                                    // Relative to visible textbox beginning (that is scrolled)
                                    double a = characterRect.Top + this._rtfRowView.VerticalOffset;

                                    // Centres the found run vertically. For example, with
                                    // characterRect.Top 800, VerticalOffset 0 and ActualHeight
                                    // 400, the target offset is 800 - 200 = 600.
                                    _rtfRowView.ScrollToVerticalOffset(a - this._rtfRowView.ActualHeight / 2);
                                    return;
                                }
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// All the work runs in a delegate queued at Background priority, so this method returns
        /// before anything is drawn. Queued calls run in order, so the last call decides what is
        /// shown. A null argument only clears the document.
        /// </summary>
        public override void ShowBibleText(ViewDisplayArguments viewDisplayArgs)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
            {
                if (viewDisplayArgs == null)
                {
                    this._rtfRowView.Document.Blocks.Clear();
                    return;
                }

                // Part types that ShowPreliminaryInformationText treats as leading headings. It
                // stops scanning at the first part of any other type.
                TextPartType[] textPartTypesToShow = new TextPartType[] { TextPartType.MidTextTitle, TextPartType.ExtraInfoText };

                // Assigned only for non-null arguments. A later null call clears the document but
                // keeps these arguments, so a refresh after that redraws the earlier text.
                this._chaptersInTranslations = viewDisplayArgs;
                Collection<Chapter> chaptersInTranslations = viewDisplayArgs.ChaptersInTranslations;
                // Separator read from the shared settings by key and cast to string, so a stored
                // value of another type makes the cast throw.
                string numberSeperater = (string)Bible.Common.Data.SettingsBucket.DataBucket["ChapterVerseSeparator"];
                // The first chapter is the reference for the book name, header font, chapter
                // number and leading headings. At least one chapter with a BibleBook is required
                // here.
                BibleBook bibleBook = chaptersInTranslations[0].BibleBook;
                bibleBook.Bible = chaptersInTranslations[0].BibleBook.Bible;

                // Larger info window 
                if (!this.LineWrap)
                    this._rtfRowView.Document.PageWidth = LINENOWRAPWIDTH;
                else
                    this._rtfRowView.Document.PageWidth = double.NaN;

                // Show current chapter elemets
                this._rtfRowView.Document.Blocks.Clear();

                // Add Book/Chapter info row
                Paragraph headerParagraph = new Paragraph();
                headerParagraph.Margin = new Thickness(2, 2, 2, 10);
                // Book header paragraph. PrepareRun prefers the Bible's alternative font name over
                // the header font's own name.
                headerParagraph.Inlines.Add(this.PrepareRun(bibleBook.FullName, this.DisplayConfiguration.HeaderFont, bibleBook.Bible.AlternativeFontName));

                this._rtfRowView.Document.Blocks.Add(headerParagraph);

                // Get max verse
                int maxVerse = 0;
                // Takes the largest verse count of any translation, so the longest one still gets
                // all its rows; shorter translations simply add nothing to the extra rows.
                // Example: counts 30 and 31 give 31 rows, and the last row holds only the second
                // translation.
                foreach (Chapter c in chaptersInTranslations)
                {
                    if (c.Verses != null && maxVerse < c.Verses.Count)
                    {
                        maxVerse = c.Verses.Count;
                    }
                }
                // Rows are indexed from 0 and shown as currentVerse + 1, so verse n is expected at
                // index n - 1. When the first chapter has fewer verses, ElementAtOrDefault yields
                // null and no leading headings are shown for that row.
                for (int currentVerse = 0; currentVerse < maxVerse; currentVerse++)
                {
                    // Show possible preliminary information (Heading)
                    this.ShowPreliminaryInformationText(textPartTypesToShow, chaptersInTranslations[0].Verses?.ElementAtOrDefault(currentVerse), this._rtfRowView, bibleBook.Bible);

                    Paragraph p = new Paragraph();
                    p.Margin = new Thickness(1, 4.0, 1, 1);
                    p.Padding = new Thickness(0);
                    // Numbering always uses the first chapter's chapter number, e.g. chapter 3 and
                    // index 15 with separator ":" give "3:16  ".
                    Run numbering = this.PrepareRun(this.MakeNumbering(chaptersInTranslations[0].ChapterNumber, currentVerse + 1, numberSeperater), this.DisplayConfiguration.NumberingFont, bibleBook.Bible.AlternativeFontName);
                    p.Inlines.Add(numbering);

                    this._rtfRowView.Document.Blocks.Add(p);
                    // In the case that two or more translations are ther, put them right in sequense
                    int hitCount = 0;
                    // Each translation adds its own paragraph under the shared numbering row.
                    // Chapters with a null BibleBook are skipped and do not count toward hitCount.
                    foreach (Chapter c in chaptersInTranslations)
                    {
                        if (c.BibleBook == null)
                            continue;

                        // hitCount 1 marks the first usable translation, which is the only one
                        // that places mid-verse headings and extra info.
                        hitCount++;
                        String relevantFontName = c.BibleBook.Bible.AlternativeFontName;

                        // A translation with no verse at this index adds nothing to the row.
                        if (c.Verses != null && c.Verses.Count > currentVerse)
                        {
                            Paragraph paragraph = new Paragraph();
                            paragraph.Margin = new Thickness(5, 0, 0, 0);
                            paragraph.Padding = new Thickness(0);

                            // The translation code is followed by a tab so that each translation's
                            // text starts in the same column.
                            Run translation = this.PrepareRun(c.TranslationCode + "	", this.DisplayConfiguration.TranslationFont, null);
                            paragraph.Inlines.Add(translation);
                            bool isVerseSelected = false;
                            // A verse counts as selected if any non-null range contains its
                            // location. All body parts of a selected verse are then drawn with
                            // SelectedVerseFont, whatever their type.
                            if (viewDisplayArgs.VersesToSelect != null)
                            {
                                foreach (VerseRange range in viewDisplayArgs.VersesToSelect)
                                {
                                    if (range != null)
                                    {
                                        if (range.IsVerseWithinRange(c.Verses[currentVerse].Location))
                                        {
                                            isVerseSelected = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            bool isJesusTextFound = false;
                            foreach (TextPart part in c.Verses[currentVerse].TextParts)
                            {
                                // This flag becomes true at the first body part (basic, quoted or
                                // Jesus text) of the verse. A MidTextTitle or ExtraInfoText part seen
                                // before that is a leading heading, which
                                // ShowPreliminaryInformationText already placed above the row, so
                                // it is skipped here. One seen after body text is a mid-verse
                                // heading and splits the row.
                                isJesusTextFound = isJesusTextFound || part.TextType == TextPartType.Text || part.TextType == TextPartType.Quote || part.TextType == TextPartType.JesusWords;
                                // These tags are set inside the parts loop, so they stay unset for
                                // a verse with no parts. The numbering tag ends up holding the
                                // verse of the last translation that has parts.
                                numbering.Tag = c.Verses[currentVerse];
                                translation.Tag = c.Verses[currentVerse];

                                // Stays null for parts handled as separate paragraphs or ignored,
                                // so nothing is appended to the row for them.
                                Run addedText = null;

                                switch (part.TextType)
                                {
                                    case TextPartType.MidTextTitle:
                                        if (isJesusTextFound)
                                        {
                                            // Only the first translation with a BibleBook inserts
                                            // mid-verse headings, so each heading appears once per
                                            // row. In later translations MidTextTitle parts produce no
                                            // output at all.
                                            if (hitCount == 1)
                                            {
                                                // Splits the row: the text collected so far is
                                                // added, then the heading paragraph, then a new
                                                // paragraph continues the same verse below it. The
                                                // new paragraph starts with a blank tab run in place
                                                // of the code so the text keeps its column.
                                                this._rtfRowView.Document.Blocks.Add(paragraph);
                                                Paragraph midTextParagraph = CreateMidTileParagraph(part, relevantFontName);
                                                this._rtfRowView.Document.Blocks.Add(midTextParagraph);
                                                paragraph = new Paragraph();
                                                // Also add a translation abrev row.
                                                paragraph.Inlines.Add(this.PrepareRun("  	", DisplayConfiguration.TranslationFont, null));
                                            }
                                        }
                                        break;
                                    // Only the first usable translation handles extra info; in
                                    // every other translation these parts are dropped.
                                    case TextPartType.ExtraInfoText:
                                        if (hitCount == 1)
                                        {
                                            // ExtraInfoText on a verse with no text is shown inline in
                                            // the row. ShowPreliminaryInformationText applies the
                                            // same test the other way round, so such info is never
                                            // shown twice.
                                            if (String.IsNullOrEmpty(c.Verses[currentVerse].Text))
                                            {
                                                // Inline placement for a verse without text. The run
                                                // is appended to the row and tagged like any body
                                                // text.
                                                addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.ExtraInfoFont, relevantFontName);
                                            }
                                            else
                                            {
                                                // Before any body text this part is a leading one
                                                // and is not repeated here. After body text it
                                                // splits the row in the same way as a mid-verse
                                                // title.
                                                if (isJesusTextFound)
                                                {
                                                    this._rtfRowView.Document.Blocks.Add(paragraph);
                                                    Paragraph extraParagraph = CreateExtraInfoParagraph(part, relevantFontName);
                                                    this._rtfRowView.Document.Blocks.Add(extraParagraph);
                                                    paragraph = new Paragraph();
                                                    // Also add a translation abrev row.
                                                    paragraph.Inlines.Add(this.PrepareRun("  	", DisplayConfiguration.TranslationFont, null));
                                                }
                                            }
                                        }
                                        break;
                                    case TextPartType.Quote:
                                        if (isVerseSelected)
                                        {
                                            addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.SelectedVerseFont, relevantFontName);
                                        }
                                        else
                                        {
                                            addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.QuoteFont, relevantFontName);
                                        }
                                        break;
                                    case TextPartType.JesusWords:
                                        if (isVerseSelected)
                                        {
                                            addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.SelectedVerseFont, relevantFontName);
                                        }
                                        else
                                        {
                                            addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.JesusWordFont, relevantFontName);
                                        }
                                        break;
                                    case TextPartType.Text:
                                    // Any part type not matched above is drawn as ordinary body
                                    // text.
                                    default:
                                        if (isVerseSelected)
                                        {
                                            addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.SelectedVerseFont, relevantFontName);
                                        }
                                        else
                                        {
                                            addedText = this.PrepareRun(part.Text, this.DisplayConfiguration.TextFont, relevantFontName);
                                        }
                                        break;
                                } // Switch text part.

                                // Each appended run is tagged with its VerseText, which lets
                                // ScrollToverse and the context menu map it back to a verse.
                                if (addedText != null)
                                {
                                    addedText.Tag = c.Verses[currentVerse];
                                    paragraph.Inlines.Add(addedText);
                                }
                            } // For each text part.

                            // Finally add the whole collected paragraph. 
                            this._rtfRowView.Document.Blocks.Add(paragraph);
                        } // Verse is available.
                    }// For each set of verses that match the rowview text number.
                }// For the correct number of verses (matching to max verses)

                // Do formatting
                ApplyTextSelection(this._rtfRowView, viewDisplayArgs.RegExTextSelection, viewDisplayArgs.RegExSelectionCaseSensitive);

                // Scroll target: first the start verse of the first selected range, otherwise the
                // argument's verse number if it denotes a verse.
                if (viewDisplayArgs.VersesToSelect != null && viewDisplayArgs.VersesToSelect.Count > 0)
                {
                    ScrollToverse(viewDisplayArgs.VersesToSelect[0].VerseFrom);
                }
                else
                    if (viewDisplayArgs.VerseNumber.IsVerse())
                    {
                        ScrollToverse(viewDisplayArgs.VerseNumber);
                    }
            }));
        }

        /// <summary>
        /// Applys formatting on selected words.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="regExString"></param>
        /// <param name="selCaseSensitive"></param>
        private void ApplyTextSelection(BibleRichTextBox control, string regExString, bool selCaseSensitive)
        {
            // Runs the pattern against the control's plain text and maps each match's index and
            // length back to a TextRange through GetTextSelection. This relies on GetText and
            // GetTextSelection counting characters the same way. A null control or an empty
            // pattern does nothing, and an invalid pattern makes the Regex constructor throw
            // ArgumentException.
            if (!String.IsNullOrEmpty(regExString) && control != null)
            {
                String text = control.GetText();
                // A new Regex is built on every call, so the Compiled option is paid for again
                // each time.
                RegexOptions regExOprion = RegexOptions.Compiled;
                if (!selCaseSensitive)
                {
                    regExOprion |= RegexOptions.IgnoreCase;
                }
                Regex regExStrings = new Regex(regExString, regExOprion);
                MatchCollection matches = regExStrings.Matches(text);
                foreach (Match index in matches)
                {
                    TextRange textRange = control.GetTextSelection(index.Index, index.Length);
                    if (DisplayConfiguration.QuoteFont != null)
                    {
                        // Paints the match background with the configured selection colour, using
                        // a new brush for each match.
                        textRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(this.DisplayConfiguration.SelectionColour));
                    }
                }
            }
        }

        /// <summary>
        /// Scans the verse's parts from the start only while they are of the given heading types,
        /// and stops at the first part of another type. Mid-text titles are always added above the
        /// row. Extra info is added only when the verse has text, because otherwise the row shows
        /// it inline. A null verse adds nothing.
        /// </summary>
        private void ShowPreliminaryInformationText(TextPartType[] specialTextTypes, VerseText verse, RichTextBox richTextBox, BibleInfo currentBibleInfo)
        {
            if (verse != null)
            {
                for (Int32 partIndex = 0; partIndex < verse.TextParts.Count; partIndex++)
                {
                    if (specialTextTypes.Contains(verse.TextParts[partIndex].TextType))
                    {
                        if (verse.TextParts[partIndex].TextType == TextPartType.ExtraInfoText)
                        {
                            if (!String.IsNullOrEmpty(verse.Text))
                            {
                                Paragraph midTextParagraph = CreateExtraInfoParagraph(verse.TextParts[partIndex], currentBibleInfo.AlternativeFontName);
                                richTextBox.Document.Blocks.Add(midTextParagraph);
                            }
                        }

                        if (verse.TextParts[partIndex].TextType == TextPartType.MidTextTitle)
                        {
                            Paragraph midTextParagraph = CreateMidTileParagraph(verse.TextParts[partIndex], currentBibleInfo.AlternativeFontName);
                            richTextBox.Document.Blocks.Add(midTextParagraph);
                        }
                    }
                    else
                    {
                        // Any later heading part is handled inside the row by ShowBibleText.
                        return; // No more possible Mid title or extra info preliminary texts.
                    }
                }
            }
        }

        /// <summary>
        /// Top padding is half the extra-info font size, truncated: 14 gives 7, 15 gives 7, and no
        /// size set gives 7. The text is prefixed with a tab to indent it.
        /// </summary>
        private Paragraph CreateExtraInfoParagraph(TextPart versePart, String relevantFontName)
        {
            Int32 fontY = 7;
            if (this.DisplayConfiguration.ExtraInfoFont.FontSize.HasValue)
            {
                fontY = (Int32)(this.DisplayConfiguration.ExtraInfoFont.FontSize.Value / 2);
            }
            Paragraph midTextParagraph = new Paragraph()
            {
                Padding = new Thickness(5, fontY, 0, 0),
                Margin = new Thickness(0),
                Inlines = 
                    {
                        PrepareRun(String.Format("	{0}", versePart.Text), this.DisplayConfiguration.ExtraInfoFont, relevantFontName)
                    }
            };
            return midTextParagraph;
        }

        /// <summary>
        /// Top padding equals the full title font size, e.g. 16 gives 16, and defaults to 7 when no
        /// size is set. The title is indented 20 from the left.
        /// </summary>
        private Paragraph CreateMidTileParagraph(TextPart versePart, String relevantFontName)
        {
            Int32 fontY = 7;
            if (this.DisplayConfiguration.MidTextTitleFont.FontSize.HasValue)
            {
                fontY = (Int32)this.DisplayConfiguration.MidTextTitleFont.FontSize.Value;
            }
            Paragraph midTextParagraph = new Paragraph()
            {
                Padding = new Thickness(20, fontY, 0, 0),
                Margin = new Thickness(0),
                Inlines = 
                {
                    PrepareRun(versePart.Text, this.DisplayConfiguration.MidTextTitleFont, relevantFontName)
                }
            };
            return midTextParagraph;
        }

        /// <summary>
        /// Picks the font family in this order: the alternative font name, then fontDef.FontName if
        /// building the alternative throws, otherwise the document default. Every other property is
        /// copied only when fontDef is non-null and that value is set, so unset values inherit from
        /// the document.
        /// </summary>
        private Run PrepareRun(String text, ExFont fontDef, String alternativeFontName)
        {
            Run run = new Run(text);

            if (!String.IsNullOrEmpty(alternativeFontName))
            {
                try
                {
                    run.FontFamily = new FontFamily(alternativeFontName);
                }
                catch
                {
                    if (fontDef != null && !String.IsNullOrEmpty(fontDef.FontName))
                    {
                        run.FontFamily = new FontFamily(fontDef.FontName);
                    }
                }
            }
            else
            {
                if (fontDef != null && !String.IsNullOrEmpty(fontDef.FontName))
                {
                    run.FontFamily = new FontFamily(fontDef.FontName);
                }
            }

            if (fontDef != null && fontDef.BacgroundColour != null)
                run.Background = new SolidColorBrush((Color)fontDef.BacgroundColour);

            if (fontDef != null && fontDef.FontColour != null)
                run.Foreground = new SolidColorBrush((Color)fontDef.FontColour);

            if (fontDef != null && fontDef.FontSize != null)
                run.FontSize = (double)fontDef.FontSize;

            if (fontDef != null && fontDef.FontWeightValue != null)
                run.FontWeight = (FontWeight)fontDef.FontWeightValue;

            if (fontDef != null && fontDef.FontStyle != null)
                run.FontStyle = (FontStyle)fontDef.FontStyle;

            return run;
        }

        /// <summary>
        /// Two trailing spaces keep the number apart from the text, e.g. 3, 16 and ":" give "3:16
        /// ".
        /// </summary>
        private String MakeNumbering(int chapter, int verse, string seperater)
        {
            return String.Format("{0}{1}{2}  ", chapter, seperater, verse);
        }

        /// <summary>
        /// Selections shorter than 100 characters are opened as a string document through
        /// MessengerOpenDocument, named after this module and shown with its icon.
        /// </summary>
        private void _rtfRowView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this._rtfRowView.Selection.Text.Length < 100)
            {

                MessengerOpenDocument.Open(this, new OpenDocumentEventArgs(this._rtfRowView.Selection.Text, ModuleName, DocumentType.String, this._rtfRowView.Selection.Text, this.ModuleImage, null, false, null));
            }
        }

        /// <summary>
        /// When right-clicking the text window: someone has to know what this is so... 
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Some data with the caret position</param>
        private void _rtfRowView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Keeps the first three items and removes everything after them. Those extra items are
            // the separators and extension commands added by earlier openings, and removing them
            // stops them piling up.
            while (this._rtfRowView.ContextMenu.Items.Count > 3)
            {
                // Remove all extended menus
                this._rtfRowView.ContextMenu.Items.RemoveAt(this._rtfRowView.ContextMenu.Items.Count - 1);
            }
            String eventTitle = null;
            String text = null;
            String language = String.Empty;
            BibleInfo bible = null;
            Object verseLocation = null;
            DocumentType documentType = DocumentType.BibleVerse;

            TextSelection selection = this._rtfRowView.Selection;

            // Try to know where
            if (this._rtfRowView.CaretPosition.Parent != null)
            {
                // Only a tagged Run under the caret gives a verse. Untagged runs such as the book
                // header and heading paragraphs fall through to the selection fallback.
                Run run = this._rtfRowView.CaretPosition.Parent as Run;
                if (run != null)
                {
                    VerseText verseText = run.Tag as VerseText;
                    if (verseText != null)
                    {
                        verseLocation = verseText.Location;
                        documentType = DocumentType.BibleVerse;
                        eventTitle = verseText.GetLocationTitle(false);

                        if (verseText.Bible != null)
                        {
                            language = verseText.Bible.Language;
                            bible = verseText.Bible;
                            // The selected text is only passed along when the verse has a Bible.
                            // Otherwise the location is set but the text stays null.
                            text = selection.Text;
                        }
                    }
                }
            }
            // With no verse found, a non-empty selection is sent as a string document whose
            // location is the text itself.
            if (verseLocation == null)
            {
                if (!String.IsNullOrEmpty(selection.Text))
                {
                    documentType = DocumentType.String;
                    text = selection.Text;
                    verseLocation = text;
                }
            }

            // With neither a verse nor a selection, no request is sent and only the first three
            // items remain.
            if (verseLocation != null)
            {
                if (String.IsNullOrEmpty(eventTitle))
                {
                    // Fallback title built from the stored arguments: the first chapter's book
                    // name plus the chapter number.
                    eventTitle = _chaptersInTranslations.ChaptersInTranslations[0].BibleBook.FullName + " " + _chaptersInTranslations.VerseNumber.Chapter.ToString();
                }

                ExtendCommandEventArgs args = new ExtendCommandEventArgs(
                    verseLocation,
                    eventTitle,
                    text,
                    documentType,
                    language,
                    bible,
                    CommandToExtendType.ContextMenu);

                // After the call, ExtensionCommands is read; each group is added as a separator
                // followed by its items.
                MessengerExtendCommand.SendExtendCommand("InterlinearView", args);
                if (args.ExtensionCommands != null)
                {
                    foreach (Collection<object> itemGroup in args.ExtensionCommands)
                    {
                        Separator separator = new Separator();
                        this._rtfRowView.ContextMenu.Items.Add(separator);
                        foreach (object item in itemGroup)
                        {
                            this._rtfRowView.ContextMenu.Items.Add(item);
                        }
                    }
                }
            }
        }
        #region ISupportedCommonCommands Members

        /// <summary>
        /// Function that checks what common commands are supported
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                // Built once. Save and SaveAs share the same save routine, Print sends the content
                // to the printer, and all three use QueryEnableCommmand.
                if (this._commonCommands == null)
                {
                    this._commonCommands = new Collection<SupportedCommand>();

                    SupportedCommand supportedCommandSave = new SupportedCommand();
                    supportedCommandSave.SupportedCommandType = CommandType.Save;
                    supportedCommandSave.QueryEnableCommmand = new SupportedCommand.EnableCommandDelegate(QueryEnableCommmand);
                    supportedCommandSave.ExecuteCommand = new SupportedCommand.ExecuteCommandDelegate(SaveCallbackFunction);
                    this._commonCommands.Add(supportedCommandSave);

                    SupportedCommand supportedCommandSaveAs = new SupportedCommand();
                    supportedCommandSaveAs.SupportedCommandType = CommandType.SaveAs;
                    supportedCommandSaveAs.QueryEnableCommmand = new SupportedCommand.EnableCommandDelegate(QueryEnableCommmand);
                    supportedCommandSaveAs.ExecuteCommand = new SupportedCommand.ExecuteCommandDelegate(SaveCallbackFunction);
                    this._commonCommands.Add(supportedCommandSaveAs);

                    SupportedCommand supportedCommandPrint = new SupportedCommand();
                    supportedCommandPrint.SupportedCommandType = CommandType.Print;
                    supportedCommandPrint.QueryEnableCommmand = new SupportedCommand.EnableCommandDelegate(QueryEnableCommmand);
                    supportedCommandPrint.ExecuteCommand = new SupportedCommand.ExecuteCommandDelegate(PrintCallbackFunction);
                    this._commonCommands.Add(supportedCommandPrint);
                }
                return this._commonCommands;
            }
        }

        /// <summary>
        /// Both Save and SaveAs always prompt for a file and write the control's RTF into it.
        /// Cancelling the dialog writes nothing.
        /// </summary>
        private void SaveCallbackFunction()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = Properties.Resources.SaveBibleTextDialogTitle;
            saveFileDialog.Filter = Properties.Resources.SaveBibleTexFilter;
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == true)
            {
                using (System.IO.Stream s = saveFileDialog.OpenFile())
                {
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(s))
                    {
                        writer.Write(this._rtfRowView.GetRtf());
                        // The explicit Close calls come before the using blocks dispose the same
                        // objects, and disposing an already closed stream or writer has no further
                        // effect.
                        writer.Close();
                    }
                    s.Close();
                }
            }
        }

        private void PrintCallbackFunction()
        {
            this._rtfRowView.SendContentToPrinter();
        }

        /// <summary>
        /// Enables Save, SaveAs and Print only while the text box exists and is enabled. Every
        /// other command type returns false.
        /// </summary>
        private Boolean QueryEnableCommmand(CommandType type)
        {
            if (this._rtfRowView != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.SaveAs:
                    case CommandType.Print:
                        return this._rtfRowView.IsEnabled;
                    default:
                        return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
