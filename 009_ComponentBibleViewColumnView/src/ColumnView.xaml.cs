/*
 * Shows one chapter from each loaded translation side by side, one read-only rich text column per
 * translation in a grid with splitters between the columns. It also supplies the plugin name,
 * version, images and toolbar button that activate the view. ShowBibleText queues the layout on
 * the dispatcher and stores its arguments for OnRefreshView and the context menu. It then builds
 * each column's document from a heading, leading titles and verse paragraphs, using PrepareRun and
 * the paragraph helpers. Once every column exists, it highlights regular expression matches and
 * scrolls each column to the requested verse, while double-click and context-menu handlers on each
 * column pass the selection or the verse under the caret to other modules through messengers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Controls;
using Bible.Module.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.BibleView.Objects;
using Component.BibleView.ViewPlugin;
using Source.BibleData;
using Bible.Common.Data;

namespace Component.BibleView.ColumnView
{
   ///<summary>Interaction logic for ColumnView.xaml</summary>
   public partial class ColumnView : BibleViewBase, IPluginInfo
   {
      /// <summary>
      /// Width to set PageWidth to so that line wrapping is switched off.
      /// </summary>
      const int LINENOWRAPWIDTH = 2000;

      /// <summary>
      /// Unique name given to the toolbar button that ActivatingButton builds.
      /// </summary>
      const String COLUMN_BUTTON_NAME = "btnColumnView";

      /// <summary>
      /// Toolbar button created on the first read of ActivatingButton and returned unchanged on
      /// every later read.
      /// </summary>
      private CommandToolItem _viewPanelShowHide;

      /// <summary>
      /// Arguments of the last non-null display request. OnRefreshView redraws from them, and the
      /// context menu reads the first chapter's book and chapter number for its fallback title.
      /// Before any display it is null, so a refresh at that point empties the grid.
      /// </summary>
      private ViewDisplayArguments _chaptersInTranslations;

      ///<summary>initialise the view</summary>
      public ColumnView()
      {
         // Loads the XAML, which creates the _layoutGrid that ShowBibleText fills.
         InitializeComponent();
      }
      /// <summary>
      /// Unique name for the view.
      /// </summary>
      public String ModuleName
      {
         get { return Properties.Resources.ComponentViewName; }
      }
      /// <summary>
      /// Append version info for view.
      /// </summary>
      public String ModuleVersion
      {
         // Reports the version number of the assembly that contains this view.
         get { return GetType().Assembly.GetName().Version.ToString(); }
      }
      /// <summary>
      /// The small image representing the view
      /// </summary>
      public BitmapImage ModuleImage
      {
         get { return Bible.Common.CommonFunctions.GetImage(Properties.Resources.ColumnView16); }
      }
      /// <summary>
      /// The larger image representing the view
      /// </summary>
      public BitmapImage ModuleImageBig
      {
         get { return Bible.Common.CommonFunctions.GetImage(Properties.Resources.ColumnView32); }
      }
      /// <summary>
      /// Author of this view
      /// </summary>
      public String Author
      {
         get { return Properties.Resources.ModuleAuthor; }
      }
      /// <summary>
      /// Description of this view
      /// </summary>
      public String Description
      {
         get { return Properties.Resources.ModuleDescription; }
      }
      public int LoadSequence
      {
         get { return 20; }
      }
      /// <summary>
      /// Add an option button for ActivatingButton, which is
      /// used to activate the View module, to a toolbar.
      /// </summary>
      public override CommandToolItem ActivatingButton
      {
         get
         {
            // Built only once; every later read returns the same instance with the same settings.
            if (_viewPanelShowHide == null)
            {
               _viewPanelShowHide = new CommandToolItem();
               _viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition();
               _viewPanelShowHide.DynamicButtonDescription.Width = 50;
               _viewPanelShowHide.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
               _viewPanelShowHide.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.Either;
               // Makes the button an on/off toggle that stays pressed until clicked again.
               _viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
               _viewPanelShowHide.DynamicButtonDescription.Header = Properties.Resources.ComponentViewName;
               _viewPanelShowHide.ToolTip = Properties.Resources.ComponentViewName;
               _viewPanelShowHide.DynamicButtonDescription.UniqueName = COLUMN_BUTTON_NAME;
               // Small and large images both come from embedded resources; each Image is wrapped
               // in BeginInit and EndInit so its Source is set as a single initialization.
               _viewPanelShowHide.DynamicButtonDescription.Image = new Image();
               _viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
               _viewPanelShowHide.DynamicButtonDescription.Image.Source = Bible.Common.CommonFunctions.GetImage(Properties.Resources.ColumnView16);
               _viewPanelShowHide.DynamicButtonDescription.Image.EndInit();
               _viewPanelShowHide.DynamicButtonDescription.LargeImage = new Image();
               _viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
               _viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = Bible.Common.CommonFunctions.GetImage(Properties.Resources.ColumnView32);
               _viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
            }
            return _viewPanelShowHide;
         }
      }
      /// <summary>
      /// Redisplay loaded text
      /// </summary>
      public override void OnRefreshView()
      {
         // Replays the stored arguments; when nothing has been shown yet this passes null, and
         // ShowBibleText then clears the grid.
         ShowBibleText(_chaptersInTranslations);
      }

      /// <summary>
      /// View call to display texts from the loaded Bible translations, one column per translation.
      /// </summary>
      /// <remarks>Dispatcher required to dynamically allocate UI controls</remarks>
      /// <param name="viewDisplayArgs">Chapters from all translations to show, with the verses and text to select</param>
      public override void ShowBibleText(ViewDisplayArguments viewDisplayArgs)
      {
         // The work runs later on the UI thread at Background priority, so this method returns
         // before any column exists, and repeated calls are built in the order they were queued.
         Dispatcher.BeginInvoke(
            DispatcherPriority.Background,
            new Action(
               delegate()
               {
                  // Null removes all columns and children but leaves _chaptersInTranslations as it
                  // was, so a later refresh shows the previous text again.
                  if (null == viewDisplayArgs)
                  {
                     _layoutGrid.ColumnDefinitions.Clear();
                     _layoutGrid.Children.Clear();
                  }
                  else
                  {
                     //Don't highlight for special text types.
                     TextPartType[] specialTextTypes = new TextPartType[] { TextPartType.MidTextTitle, TextPartType.ExtraInfoText };

                     // Stored before building so that OnRefreshView and the context menu work from
                     // these same arguments.
                     _chaptersInTranslations = viewDisplayArgs;
                     Collection<Chapter> chaptersInTranslations = viewDisplayArgs.ChaptersInTranslations;
                     // Index 0 is read here and again below, so the collection must hold at least
                     // one chapter.
                     VerseNumber verseToShow = chaptersInTranslations[0].Code;
                     int columnsToShow = chaptersInTranslations.Count();
                     string separatorChar = (String)SettingsBucket.DataBucket["ChapterVerseSeparator"];
                     BibleBook bibleBook = chaptersInTranslations[0].BibleBook;
                     bibleBook.Bible = chaptersInTranslations[0].BibleBook.Bible;
                     int splitterColumnWidth = 5;

                     int requiredColumns = columnsToShow;
                     _layoutGrid.BeginInit();
                     // Column definitions are rebuilt only when the number of translations
                     // changes. With the same count the existing definitions, including any width
                     // dragged with a splitter, are kept; the children are always removed and
                     // rebuilt.
                     if (requiredColumns != _layoutGrid.ColumnDefinitions.Count)
                     {
                        _layoutGrid.ColumnDefinitions.Clear();
                     }
                     _layoutGrid.Children.Clear();

                     Collection<BibleRichTextBox> richTBs = new Collection<BibleRichTextBox>();
                     int columnIndex = 0;
                     for (int columnN = 0; columnN < requiredColumns; columnN++)
                     {
                        // When the definitions were cleared, each pass adds one star-sized column
                        // until the count matches. For example, going from three translations to
                        // two clears all three, then passes 0 and 1 each add one. With an
                        // unchanged count this test is false on every pass.
                        if (requiredColumns != _layoutGrid.ColumnDefinitions.Count)
                        {
                           ColumnDefinition layoutColumn = new ColumnDefinition();
                           layoutColumn.Width = new GridLength(1, GridUnitType.Star);
                           _layoutGrid.ColumnDefinitions.Add(layoutColumn);
                        }
                        // Every column after the first gets a splitter placed in its own column
                        // rather than in a separate splitter column.
                        if (columnN > 0)
                        {
                           GridSplitter split = new GridSplitter();
                           split.HorizontalAlignment = HorizontalAlignment.Center;
                           split.ShowsPreview = false;
                           split.Width = splitterColumnWidth;
                           split.VerticalAlignment = VerticalAlignment.Stretch;

                           // This Left alignment replaces the Center set above; a left-aligned
                           // GridSplitter resizes its own column and the one before it.
                           split.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                           split.BorderThickness = new Thickness(0);
                           split.BorderBrush = Brushes.White;
                           split.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                           _layoutGrid.Children.Add(split);
                           Grid.SetColumn(split, columnN);
                        }
                        BibleRichTextBox rtfView = new BibleRichTextBox();
                        rtfView.BeginInit();
                        // Names follow the column index, e.g. richTextBox0 and richTextBox1.
                        rtfView.Name = "richTextBox" + columnN.ToString();
                        // Handlers are attached to each new box; old boxes are discarded when the
                        // children are cleared.
                        rtfView.ContextMenuOpening += new ContextMenuEventHandler(richTextBox_ContextMenuOpening);
                        rtfView.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        rtfView.MouseDoubleClick += new MouseButtonEventHandler(richTextBox_MouseDoubleClick);
                        rtfView.IsReadOnly = true;
                        rtfView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        rtfView.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        rtfView.BorderThickness = new Thickness(1, 1, 1, 1);
                        rtfView.BorderBrush = Brushes.Blue;
                        rtfView.Document.Blocks.Clear();
                        // Columns after the first keep a left margin equal to the 5-unit splitter
                        // width, so the splitter at the column's left edge does not cover the
                        // text.
                        if (columnN > 0)
                        {
                           rtfView.Margin = new Thickness(splitterColumnWidth, 0, 0, 0);
                        }
                        else
                        {
                           rtfView.Margin = new Thickness(0);
                        }

                        _layoutGrid.Children.Add(rtfView);
                        Grid.SetColumn(rtfView, columnN);
                        Grid.SetRow(rtfView, 0);
                        Grid.SetRowSpan(rtfView, 1);
                        Grid.SetIsSharedSizeScope(rtfView, false);
                        rtfView.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                        Grid.SetColumnSpan(rtfView, 1);

                        rtfView.EndInit();

                        // Collected so that every column can be scrolled after the whole grid is
                        // finished.
                        richTBs.Add(rtfView);

                        // A chapter without a book still gets an empty bordered column, but no
                        // heading, verses, tag or text highlighting.
                        if (null != chaptersInTranslations[columnIndex].BibleBook)
                        {
                           BibleInfo translation = chaptersInTranslations[columnIndex].BibleBook.Bible;
                           // The translation stored in Tag gives the context menu its language and
                           // version.
                           rtfView.Tag = translation;

                           // With wrapping off, a page width of 2000 keeps lines from breaking,
                           // and the automatic horizontal scroll bar lets the reader reach the
                           // rest.
                           if (!LineWrap) rtfView.Document.PageWidth = LINENOWRAPWIDTH;

                           // The heading uses the header font and reads the book's full name, the
                           // chapter number, " - " and the translation name; for chapter 3 that is
                           // the book name, a space, 3, " - " and the translation name.
                           Paragraph heading = new Paragraph(PrepareRun(String.Format("{0} {1} - {2}", chaptersInTranslations[columnIndex].BibleBook.FullName, chaptersInTranslations[columnIndex].ChapterNumber, chaptersInTranslations[columnIndex].BibleBook.Bible.Name), this.DisplayConfiguration.HeaderFont, translation.AlternativeFontName));
                           heading.Padding = new Thickness(2, 0, 2, 5);
                           heading.Margin = new Thickness(0);
                           rtfView.Document.Blocks.Add(heading);


                           // A null verse list leaves the column with only its heading.
                           Collection<VerseText> verses = chaptersInTranslations[columnIndex].Verses;
                           if (null != verses)
                           foreach (VerseText verse in verses)
                           {
                              // Titles and extra information that open the verse are added as
                              // paragraphs of their own before the verse paragraph is appended.
                              ShowPreliminaryInformationText(specialTextTypes, verse, rtfView, translation);

                              // The paragraph is tagged with the verse number, while its runs are
                              // tagged with the whole VerseText; ScrollToverse and the context
                              // menu look for that VerseText tag on runs.
                              Paragraph verseParagraph = new Paragraph();
                              verseParagraph.Margin = new Thickness(2, 8, 2, 8);
                              verseParagraph.Tag = verse.Location.Verse;
                              // The numbering run, e.g. "5. ", uses the numbering font with no
                              // alternative font, so it ignores the translation's own font.
                              Run run = PrepareRun(verse.Location.Verse.ToString() + ". ", DisplayConfiguration.NumberingFont, null);
                              run.Tag = verse;
                              verseParagraph.Inlines.Add(run);
                              bool clickWord = false;
                              // A verse is highlighted if it falls inside any of the requested
                              // ranges. Null ranges are skipped. Only Text and Quote parts switch
                              // to SelectedVerseFont; JesusWords keeps its own font.
                              if (null != viewDisplayArgs.VersesToSelect)
                              {
                                 foreach (VerseRange verseRange in viewDisplayArgs.VersesToSelect)
                                 {
                                    if (null == verseRange) continue;
                                    if (verseRange.IsVerseWithinRange(verse.Location))
                                    {
                                       clickWord = true;
                                       break;
                                    }
                                 }
                              }
                              bool midTileExist = false;
                              foreach (TextPart versePart in verse.TextParts)
                              {
                                 // midTileExist becomes true at the first Text, Quote or
                                 // JesusWords part. Headings and extra information that come before
                                 // any text were already shown by ShowPreliminaryInformationText,
                                 // so the cases below skip them until this flag is set.
                                 midTileExist = midTileExist || versePart.TextType == TextPartType.Text || versePart.TextType == TextPartType.Quote || versePart.TextType == TextPartType.JesusWords;
                                 Run verseRun = null;
                                 switch (versePart.TextType)
                                 {
                                    // A title that follows text splits the verse: the paragraph
                                    // built so far is appended, the title follows as its own
                                    // paragraph, and unless the title is the verse's last part a
                                    // new paragraph continues the verse.
                                    case TextPartType.MidTextTitle:
                                       {
                                          if (midTileExist)
                                          {
                                             rtfView.Document.Blocks.Add(verseParagraph);
                                             verseParagraph = null;
                                             Paragraph midVersePara = CreateMidTileParagraph(versePart, translation.AlternativeFontName);
                                             rtfView.Document.Blocks.Add(midVersePara);
                                             //close off the old and create a new one!
                                             if (verse.TextParts.Last() != versePart)
                                             {
                                                //close off the old and create a new one!
                                                verseParagraph = new Paragraph();
                                                verseParagraph.Margin = new Thickness(2, 8, 2, 8);
                                                verseParagraph.Tag = verse;
                                                // The continuation starts with a blank run of verse
                                                // number plus one spaces as an indent, e.g. 13
                                                // spaces in verse 12. It is tagged with the location
                                                // rather than a VerseText, so ScrollToverse passes
                                                // over it.
                                                var versePub = PrepareRun("".PadLeft(verse.Location.Verse.Value + 1, ' '), DisplayConfiguration.NumberingFont, null);
                                                versePub.Tag = verse.Location;
                                                verseParagraph.Inlines.Add(versePub);
                                             }
                                          }
                                       }
                                       break;
                                    case TextPartType.ExtraInfoText:
                                       {
                                          // In a verse whose Text is empty, extra information goes
                                          // inline into the verse paragraph.
                                          // ShowPreliminaryInformationText skips such parts, so
                                          // this is where they appear, even before any text.
                                          if (String.IsNullOrEmpty(verse.Text))
                                          {
                                             verseRun = PrepareRun(versePart.Text, DisplayConfiguration.ExtraInfoFont, translation.AlternativeFontName);
                                          }
                                          else
                                          {
                                             // Otherwise extra information that follows text
                                             // splits the verse the same way as a mid-text title;
                                             // leading ones were already shown and are dropped
                                             // here.
                                             if (midTileExist)
                                             {
                                                rtfView.Document.Blocks.Add(verseParagraph);
                                                verseParagraph = null;
                                                Paragraph extraInfoPara = CreateExtraInfoParagraph(versePart, translation.AlternativeFontName);
                                                rtfView.Document.Blocks.Add(extraInfoPara);
                                                //close off the old and create a new one!
                                                if (verse.TextParts.Last() != versePart)
                                                {
                                                   //close off the old and create a new one!
                                                   verseParagraph = new Paragraph();
                                                   verseParagraph.Tag = verse;
                                                   var verseNumberInfo = PrepareRun("".PadLeft(verse.Location.Verse.Value + 1, ' '), DisplayConfiguration.NumberingFont, null);
                                                   verseNumberInfo.Tag = verse.Location;
                                                   verseParagraph.Inlines.Add(verseNumberInfo);
                                                }
                                             }
                                          }
                                       }
                                       break;
                                    case TextPartType.JesusWords:
                                       {
                                          // Words of Jesus always use their own font, even in a
                                          // highlighted verse.
                                          verseRun = PrepareRun(versePart.Text, DisplayConfiguration.JesusWordFont, translation.AlternativeFontName);
                                       }
                                       break;
                                    case TextPartType.Quote:
                                       {
                                          // Quotes take the selected-verse font in a highlighted
                                          // verse and the quote font otherwise.
                                          if (clickWord)
                                             verseRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, translation.AlternativeFontName);
                                          else
                                             verseRun = PrepareRun(versePart.Text, DisplayConfiguration.QuoteFont, translation.AlternativeFontName);
                                       }
                                       break;
                                    case TextPartType.Text:
                                    // Any part type not listed above is drawn as ordinary text.
                                    default:
                                       {
                                          if (clickWord)
                                          {
                                             verseRun = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, translation.AlternativeFontName);
                                          }
                                          else
                                          {
                                             verseRun = PrepareRun(versePart.Text, DisplayConfiguration.TextFont, translation.AlternativeFontName);
                                          }
                                       }
                                       break;
                                 }
                                 // The cases that create paragraphs of their own leave verseRun
                                 // null, so nothing is added inline for them.
                                 if (null != verseRun)
                                 {
                                    // Tagging every text run with the verse lets a caret anywhere
                                    // in the verse find its location in the context menu.
                                    verseRun.Tag = verse;
                                    verseParagraph.Inlines.Add(verseRun);
                                 }
                              }
                              // Null only when the verse ended with a title or extra information
                              // that closed the paragraph, which was then already added.
                              if (null != verseParagraph)
                              {
                                 rtfView.Document.Blocks.Add(verseParagraph);
                              }
                           }
                           ////Bible text selection
                           ApplyTextSelection(rtfView, viewDisplayArgs.RegExTextSelection, viewDisplayArgs.RegExSelectionCaseSensitive);
                        }
                        // Always equal to columnN; it selects the chapter shown in this column.
                        columnIndex++;
                     }
                     _layoutGrid.EndInit();
                     // Requests a new arrange pass for the rebuilt grid before the columns are
                     // scrolled.
                     InvalidateArrange();

                     foreach (BibleRichTextBox control in richTBs)
                     {
                        BibleRichTextBox rtfView = control;
                        // The first selection range wins, and every column scrolls to its starting
                        // verse. Without ranges, the plain verse number is used only when it names
                        // a verse; otherwise the columns stay at the top.
                        if (null != viewDisplayArgs.VersesToSelect && viewDisplayArgs.VersesToSelect.Count > 0)
                        {
                           ScrollToverse(rtfView, viewDisplayArgs.VersesToSelect[0].VerseFrom);
                        }
                        else
                        {
                           if (viewDisplayArgs.VerseNumber.IsVerse())
                           {
                              ScrollToverse(rtfView, viewDisplayArgs.VerseNumber);
                           }
                        }
                     }
                  }
               }));
      }

      /// <summary>
      /// Highlights every match of the pattern in the column's plain text. A null or empty pattern
      /// does nothing, and IgnoreCase is added only when the selection is not case sensitive. Each
      /// match's index and length in the text from GetText are turned back into a document range by
      /// GetTextSelection, and that range gets a background brush of SelectionColour.
      /// </summary>
      private void ApplyTextSelection(BibleRichTextBox control, string regExString, bool selCaseSensitive)
      {
         if (!string.IsNullOrEmpty(regExString))
         {
            string verseTextValue = control.GetText();
            RegexOptions regExcompare = RegexOptions.Compiled;
            if (!selCaseSensitive)
            {
               regExcompare = regExcompare | RegexOptions.IgnoreCase;
            }
            // A new compiled Regex is built on each call, so one is built per column.
            Regex regExWordPattern = new Regex(regExString, regExcompare);

            MatchCollection verseLocationHits = regExWordPattern.Matches(verseTextValue);
            //Highlight the new positions found
            TextPointer targetForCurrentContent = control.Document.ContentStart;
            foreach (Match verseLocationHit in verseLocationHits)
            {
               TextRange selection = control.GetTextSelection(verseLocationHit.Index, verseLocationHit.Length);
               // The background is applied only while QuoteFont is set, even though the colour
               // itself comes from SelectionColour.
               if (null != DisplayConfiguration.QuoteFont)
               {
                  Color backColour = DisplayConfiguration.SelectionColour;
                  selection.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(backColour));
               }
            }
         }
      }

      /// <summary>
      /// Walks the verse's parts from the start and stops at the first part that is not a title or
      /// extra information. Leading titles, and leading extra information when the verse has text,
      /// become separate paragraphs appended at once, ahead of the verse paragraph. For example,
      /// parts [title, extra info, text, title] give two paragraphs and stop at the text; the final
      /// title is handled by the main loop in ShowBibleText.
      /// </summary>
      private void ShowPreliminaryInformationText(TextPartType[] specialTextTypes, VerseText verse, RichTextBox richTextBox, BibleInfo currentBibleInfo)
      {
         for (int lineIndex = 0; lineIndex < verse.TextParts.Count; lineIndex++)
         {
            if (!specialTextTypes.Contains(verse.TextParts[lineIndex].TextType))
            {
               break;
            }
            // Extra information in a verse with empty Text is passed over here and placed inline
            // by ShowBibleText.
            if ((verse.TextParts[lineIndex].TextType == TextPartType.ExtraInfoText) && !String.IsNullOrEmpty(verse.Text))
            {
               Paragraph extraInfoPara = CreateExtraInfoParagraph(verse.TextParts[lineIndex], currentBibleInfo.AlternativeFontName);
               richTextBox.Document.Blocks.Add(extraInfoPara);
               continue;
            }
            if (verse.TextParts[lineIndex].TextType == TextPartType.MidTextTitle)
            {
               Paragraph midVersePara = CreateMidTileParagraph(verse.TextParts[lineIndex], currentBibleInfo.AlternativeFontName);
               richTextBox.Document.Blocks.Add(midVersePara);
               continue;
            }
         }
      }

      /// <summary>
      /// Centres the box on the first run whose VerseText tag has a location equal to the given
      /// verse. If no run matches, the box stays scrolled to the top.
      /// </summary>
      private void ScrollToverse(RichTextBox rtfView, VerseNumber verse)
      {
         //Scroll to start before Lookup
         rtfView.ScrollToVerticalOffset(0);
         int position = 0;
         // Blocks and their runs are searched in document order and the first match ends the
         // search; in a normal verse paragraph that match is the verse-number run.
         foreach (Block blocki in rtfView.Document.Blocks)
         {
            position++;
            Paragraph p1 = blocki as Paragraph;
            if (null != p1)
            {
               foreach (Inline run1 in p1.Inlines)
               {
                  Run r1 = run1 as Run;
                  if (null != r1)
                  {
                     if ((r1.Tag != null) && (r1.Tag is VerseText))
                     {
                        VerseText location = r1.Tag as VerseText;
                        if (verse == location.Location)
                        {
                           Rect rect = r1.ElementStart.GetCharacterRect(LogicalDirection.Forward);
                           // The code treats rect.Top as measured from the visible top, so adding
                           // the current offset gives a document position, and subtracting half
                           // the box height centres it. Example: a top of 900 with offset 0 and a
                           // height of 400 scrolls to 700.
                           double offset = rect.Top + rtfView.VerticalOffset;
                           rtfView.ScrollToVerticalOffset(offset - (rtfView.ActualHeight / 2));
                           return;
                        }
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// create mid-heading paragraph
      /// </summary>
      /// <param name="versePart">this parts details</param>
      /// <param name="alternativeFontName">font name</param>
      /// <returns></returns>
      private Paragraph CreateMidTileParagraph(TextPart versePart, String alternativeFontName)
      {
         // The top padding is half the title font size, truncated to a whole number, or 7 when no
         // size is set; a size of 15 gives 7 and a size of 20 gives 10. A left padding of 20
         // indents titles further than extra information.
         int fontDefSize = 7;
         if (DisplayConfiguration.MidTextTitleFont.FontSize.HasValue)
         {
            fontDefSize = ((int)DisplayConfiguration.MidTextTitleFont.FontSize.Value) / 2;
         }
         Paragraph midVersePara = new Paragraph() { Padding = new Thickness(20, fontDefSize, 2, 0), Margin = new Thickness(0), Inlines = { PrepareRun(versePart.Text, DisplayConfiguration.MidTextTitleFont, alternativeFontName) } };
         return midVersePara;
      }

      /// <summary>
      /// create extra information paragraph
      /// </summary>
      /// <param name="versePart">this parts details</param>
      /// <param name="alternativeFontName">font name</param>
      /// <returns></returns>
      private Paragraph CreateExtraInfoParagraph(TextPart versePart, String alternativeFontName)
      {
         // Same padding rule as the title paragraph, but with a left padding of 13 and no right
         // padding.
         int fontDefSize = 7;
         if (DisplayConfiguration.ExtraInfoFont.FontSize.HasValue)
         {
            fontDefSize = ((int)DisplayConfiguration.ExtraInfoFont.FontSize.Value) / 2;
         }
         Paragraph extraInfoPara = new Paragraph() { Padding = new Thickness(13, fontDefSize, 0, 0), Margin = new Thickness(0), Inlines = { PrepareRun(versePart.Text, DisplayConfiguration.ExtraInfoFont, alternativeFontName) } };
         return extraInfoPara;
      }

      /// <summary>
      /// Builds a run that uses the translation's alternative font when one is given, and falls
      /// back to the font definition's name only if creating that family throws. With no
      /// alternative font it uses the definition's name. Every other property is copied only when
      /// set, so a null fontDef leaves the run with just its text and any alternative family.
      /// </summary>
      private Run PrepareRun(String text, ExFont fontDef, string alternativeFontName)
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
               if (null != fontDef && !String.IsNullOrEmpty(fontDef.FontName))
               {
                  run.FontFamily = new FontFamily(fontDef.FontName);
               }
            }
         }
         else
         {
            if (null != fontDef && !String.IsNullOrEmpty(fontDef.FontName))
            {
               run.FontFamily = new FontFamily(fontDef.FontName);
            }
         }
         if (null != fontDef && fontDef.BacgroundColour.HasValue) run.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);
         if (null != fontDef && fontDef.FontColour.HasValue) run.Foreground = new SolidColorBrush(fontDef.FontColour.Value);
         if (null != fontDef && fontDef.FontSize.HasValue) run.FontSize = fontDef.FontSize.Value;
         if (null != fontDef && fontDef.FontWeightValue.HasValue) run.FontWeight = fontDef.FontWeightValue.Value;
         if (null != fontDef && fontDef.FontStyle.HasValue) run.FontStyle = fontDef.FontStyle.Value;
         return run;
      }

      /// <summary>
      /// A double-click selection shorter than 100 characters opens as a string document carrying
      /// this view's name and small image; longer selections do nothing.
      /// </summary>
      void richTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         BibleRichTextBox control = sender as BibleRichTextBox;

         if (control.Selection.Text.Length < 100)
         {
            MessengerOpenDocument.Open(this, new OpenDocumentEventArgs(control.Selection.Text, this.ModuleName, DocumentType.String, control.Selection.Text, ModuleImage));
         }
      }

      /// <summary>
      /// Rebuilds the extension part of a column's context menu for the verse under the caret or
      /// for the selected text, just before the menu opens.
      /// </summary>
      void richTextBox_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
      {
         BibleRichTextBox control = sender as BibleRichTextBox;

         if (null == control) return;

         // The first three menu items stay; items added on an earlier opening are removed from the
         // end, so extension commands never pile up.
         while (control.ContextMenu.Items.Count > 3)
         {
            //Remove existing interlinear commands except the information ones, since they can change per version.
            control.ContextMenu.Items.RemoveAt(control.ContextMenu.Items.Count - 1);
         }

         string selectedText = null;///Testament location - Book Chapter:Verse
         string language = "";
         // The column's Tag holds its translation; without one, the language is sent empty and the
         // version null.
         BibleInfo viewVersion = control.Tag as BibleInfo;
         if (null != viewVersion)
         {
            language = viewVersion.Language;
         }

         string searchString = "";
         object contextOwner = null;
         DocumentType targetDocumentType = DocumentType.BibleVerse;

         var txtRange = control.Selection;
         // When the caret is inside a run tagged with a VerseText, the verse location is the
         // context owner; otherwise selected text is, and without either nothing is requested.
         if (null != control.CaretPosition.Parent)
         {
            Run run = control.CaretPosition.Parent as Run;
            if (null != run)
            {
               VerseText verseLocation = run.Tag as VerseText;
               if (null != verseLocation)
               {
                  contextOwner = verseLocation.Location;
                  targetDocumentType = DocumentType.BibleVerse;
                  selectedText = verseLocation.GetLocationTitle(false);

                  searchString = txtRange.Text;//whole verse.selection doesn't work here.
               }
            }
         }

         // With no verse under the caret, a non-empty selection is sent as a plain string; with
         // neither, no command is requested and only the first three items remain.
         if (null == contextOwner)
         {
            if (!String.IsNullOrEmpty(txtRange.Text))
            {
               targetDocumentType = DocumentType.String;
               searchString = txtRange.Text;
               contextOwner = searchString;
            }
         }

         if (null != contextOwner)
         {
            // The fallback title is the first chapter's book name followed by the chapter number,
            // e.g. the book name and " 3".
            if (String.IsNullOrEmpty(selectedText))
            {
               selectedText = _chaptersInTranslations.ChaptersInTranslations[0].BibleBook.FullName + " " + _chaptersInTranslations.VerseNumber.Chapter.ToString();
            }
            ExtendCommandEventArgs commandArgs = new ExtendCommandEventArgs(contextOwner, selectedText, searchString, targetDocumentType, language, viewVersion, CommandToExtendType.ContextMenu);
            //Bible interlinear translation viewing or Concordance
            MessengerExtendCommand.SendExtendCommand("InterlinearView", commandArgs);
            if(null!=commandArgs.ExtensionCommands)
            {
               // Each returned group is preceded by a separator, and its objects are added as menu
               // items in the order given.
               foreach(Collection<object> extensionCommand in commandArgs.ExtensionCommands)
               {
                  Separator itemSep = new Separator();
                  control.ContextMenu.Items.Add(itemSep);
                  foreach (var anItem in extensionCommand)
                  {
                     control.ContextMenu.Items.Add(anItem);
                  }
               }
            }
         }
      }

   }
}
