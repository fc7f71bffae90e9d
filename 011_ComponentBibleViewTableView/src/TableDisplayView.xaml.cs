/*
 * Renders one chapter from several Bible translations side by side in a WPF rich text table, with
 * one column per translation and one row per verse index, and offers copy, save and print
 * commands. ShowBibleText is the entry point. It stores its arguments in _chaptersInTranslations
 * and rebuilds the document on the dispatcher. It then highlights regex matches and scrolls to the
 * first selected or requested verse. OnRefreshView replays the stored arguments, and the context
 * menu handler reads them to build a fallback document name. Runs built from verse text parts
 * carry their VerseText in Tag, which ScrollToverse and the context menu use to map on-screen text
 * back to a verse.
 */
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Bible.Common;
using Bible.Controls;
using Bible.Common.Data;
using Bible.Common.Actions;
using Bible.Module.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.CommonCommands;
using Source.BibleData;
using Microsoft.Win32;
using Component.BibleView.Objects;

namespace Component.BibleView.TableView
{
  public partial class TableDisplayView : ViewPlugin.BibleViewBase, IPluginInfo, ISupportedCommonCommands
  {
    /// <summary>
    /// Page width used when line wrap is off. A fixed wide page keeps long verses on one line. With
    /// wrap on, ShowBibleText sets the width to NaN so the page follows the control's width.
    /// </summary>
    private const int LINENOWRAPWIDTH = 2000;
    /// <summary>
    /// Unique name assigned to the activating toggle button's definition in ActivatingButton.
    /// </summary>
    private const string INTERLINEAR_BUTTON_NAME = "btnInterlinearView";

    /// <summary>
    /// Created on the first get of ActivatingButton and returned unchanged on every later get.
    /// </summary>
    private CommandToolItem _viewPanelShowHide;
    /// <summary>
    /// Last non-null arguments given to ShowBibleText, assigned inside the dispatched action. It is
    /// null until the first such action has run, and OnRefreshView and the context menu both read
    /// it.
    /// </summary>
    private ViewDisplayArguments _chaptersInTranslations;
    /// <summary>
    /// Filled once by the CommonCommands getter.
    /// </summary>
    private Collection<SupportedCommand> _commonCommands;

    #region IPluginInfo Members

    public string ModuleName
    {
      get { return Properties.Resources.ComponentViewName; }
    }

    public string ModuleVersion
    {
      // Version of the assembly that contains this type, not of the calling host.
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

    public System.Windows.Media.Imaging.BitmapImage ModuleImage
    {
      get { return CommonFunctions.GetImage(Properties.Resources.TableDisplayView16); }
    }
    public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
    {
      get { return CommonFunctions.GetImage(Properties.Resources.TableDisplayView32); }
    }

    public int LoadSequence
    {
      // Constant value returned as the plugin's load sequence.
      get { return 10; }
    }

    #endregion

    #region BibleViewBase Members

    public override CommandToolItem ActivatingButton
    {
      // Builds the toggleable button on first access, using the same small and large resources as
      // ModuleImage and ModuleImageBig. Each image's Source is set between BeginInit and EndInit.
      get
      {
        if (_viewPanelShowHide == null)
        {
          _viewPanelShowHide = new CommandToolItem();
          _viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition() { Width = 50, ImagePosition = ButtonImagePosition.Left, PartVisibility = ButtonPartVisibility.IconAndText, IsToggleable = true, Header = Properties.Resources.ComponentViewName };
          _viewPanelShowHide.ToolTip = Properties.Resources.ComponentViewName;
          _viewPanelShowHide.DynamicButtonDescription.UniqueName = INTERLINEAR_BUTTON_NAME;

          _viewPanelShowHide.DynamicButtonDescription.Image = new Image();
          _viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
          _viewPanelShowHide.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.TableDisplayView16);
          _viewPanelShowHide.DynamicButtonDescription.Image.EndInit();
          _viewPanelShowHide.DynamicButtonDescription.LargeImage = new Image();
          _viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
          _viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.TableDisplayView32);
          _viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
        }
	      return _viewPanelShowHide;
      }
    }

    #endregion
    #region initialise

    public TableDisplayView()
    {
      InitializeComponent();
    }

    #endregion

    #region Public functions

    public override void OnRefreshView()
    {
      // Redraws from the stored arguments. Before any ShowBibleText action has run these are null,
      // so the redraw just clears the document.
      ShowBibleText(_chaptersInTranslations);
    }

    /// <summary>
    /// The paragraphs in the table's cells are searched, and the first run tagged with a
    /// matching location wins. Character rectangles are relative to the viewport, so adding
    /// VerticalOffset gives a document position. Subtracting half the height centres the verse: top
    /// 300 at offset 0 in a 400-high view scrolls to 100.
    /// </summary>
    private void ScrollToverse(VerseNumber verse)
    {
      // Scrolling to the top first means that if no run matches, the view is left at the top.
      _rtfTableDisplayView.ScrollToVerticalOffset(0);
      int i = 0;
      // Only paragraphs held directly in table cells are searched, so the book title paragraph
      // above the table is never a match.
      foreach (Block block in _rtfTableDisplayView.Document.Blocks.OfType<Table>().SelectMany(t => t.RowGroups).SelectMany(g => g.Rows).SelectMany(r => r.Cells).SelectMany(c => c.Blocks))
      {
        i++;
        Paragraph paragraph = block as Paragraph;
        if (paragraph != null)
          foreach (Inline ic in paragraph.Inlines)
          {
            Run run = ic as Run;
            if (run != null)
            {
              if (run.Tag != null && run.Tag is VerseText)
              {
                var verseText = run.Tag as VerseText;
                if (verse == verseText.Location)
                {
                  Rect charRectF = run.ElementStart.GetCharacterRect(LogicalDirection.Forward);
                  double pos = charRectF.Top + _rtfTableDisplayView.VerticalOffset;
                  // For a verse in the top half of the first screen the target is negative: top
                  // 100 in a 400-high view gives -100.
                  _rtfTableDisplayView.ScrollToVerticalOffset(pos - _rtfTableDisplayView.ActualHeight / 2);
                  return;
                }
              }
            }
          }
      }
    }

    public override void ShowBibleText(ViewDisplayArguments viewDisplayArgs)
    {
      // The work is queued at Background priority, so this method returns before the document is
      // rebuilt. Calls queued at the same priority run in the order they were made.
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => 
        {
          // Null arguments only clear the document; the previously stored arguments stay in place
          // for OnRefreshView.
          if (viewDisplayArgs == null)
          {
            _rtfTableDisplayView.Document.Blocks.Clear();
            return;
          }
          TextPartType[] specialTextTypes = { TextPartType.MidTextTitle, TextPartType.ExtraInfoText };
          _chaptersInTranslations = viewDisplayArgs;
          // chapters[0] must exist. The first chapter supplies the book title, the chapter number
          // in the numbering column, and the font for the header and number runs.
          Collection<Chapter> chapters = viewDisplayArgs.ChaptersInTranslations;
          VerseNumber verseToSelect = viewDisplayArgs.VerseNumber;
          // The chapter/verse separator comes from the shared settings bucket and is cast to
          // string.
          string verseChapterSeparator = (string)SettingsBucket.DataBucket["ChapterVerseSeparator"];
          BibleBook firstBook = chapters[0].BibleBook;
          firstBook.Bible = chapters[0].BibleBook.Bible;
          
          if (!this.LineWrap)
            _rtfTableDisplayView.Document.PageWidth = LINENOWRAPWIDTH;
          else
            _rtfTableDisplayView.Document.PageWidth = Double.NaN;
          // Everything from earlier calls is cleared before the title paragraph and the table are
          // added again.
          _rtfTableDisplayView.Document.Blocks.Clear();
          Paragraph par = new Paragraph();
          par.Margin = new Thickness(2, 2, 2, 10);
          Run run = PrepareRun(firstBook.FullName, DisplayConfiguration.HeaderFont, firstBook.Bible.AlternativeFontName);
          par.Inlines.Add(run);
          _rtfTableDisplayView.Document.Blocks.Add(par);

          Table table = new Table();
          _rtfTableDisplayView.Document.Blocks.Add(table);
          var gridLengthConverter = new GridLengthConverter();
          table.RowGroups.Add(new TableRowGroup());
          // The number column width is the numbering font size times this factor. For font size 12
          // that gives 39.6, 49.2 for chapters above 100, and 58.8 for chapter 119. The factor is
          // chosen from the requested VerseNumber's chapter, not from chapters[0].
          float numberColumnFactor = 3.3f;
          if (viewDisplayArgs.VerseNumber.Chapter.Value > 100)
          {
            if (viewDisplayArgs.VerseNumber.Chapter.Value == 119)
              numberColumnFactor = 4.9f;
            else
              numberColumnFactor = 4.1f;
          }
          // The width text is turned into a pixel GridLength by GridLengthConverter.
          table.Columns.Add(new TableColumn() { Width = (GridLength)gridLengthConverter.ConvertFromString((DisplayConfiguration.NumberingFont.FontSize * numberColumnFactor).ToString()), Name = "colNumbers" });
          // Despite its name, this holds the largest verse count across all chapters and decides
          // how many verse rows are built. Chapters with null Verses do not count toward it.
          int maxColumns = 0;
          foreach (Chapter chapter in chapters)
          {
            // One column per chapter, placed after the number column and named from the chapter's
            // Code.
            table.Columns.Add(new TableColumn() { Name = "col" + chapter.Code });
            if (chapter.Verses != null )
            {
              if (maxColumns < chapter.Verses.Count)
              {
                maxColumns = chapter.Verses.Count;
              }
            }
          }

          Thickness cellPadding = new Thickness(2, 2, 2, 5);
          // Header row: an empty cell above the number column, then each translation's name at 1.3
          // times the translation font size.
          TableRow tableRow = new TableRow();
          table.RowGroups[0].Rows.Add(tableRow);
          tableRow.Cells.Add(new TableCell(new Paragraph()));
          foreach (Chapter chapter in chapters)
          {
            Paragraph p = new Paragraph();
            run = PrepareRun(chapter.TranslationName, DisplayConfiguration.TranslationFont, firstBook.Bible.AlternativeFontName);
            run.FontSize *= 1.3;
            p.Inlines.Add(run);
            var tc = new TableCell(p);
            tc.Padding = cellPadding;
            tableRow.Cells.Add(tc);
          }

          // One row per verse index. For chapters with 31 and 33 verses, 33 rows are built and the
          // shorter translation gets empty cells in the last two.
          for (int verseIndex = 0; verseIndex < maxColumns; verseIndex++)
          {
            TableRow tableRow1 = new TableRow();
            // Even indices, which are verses 1, 3, 5 and so on, get a light translucent grey
            // background, so the rows alternate.
            if ((verseIndex % 2) == 0)
            {
              tableRow1.Background = new SolidColorBrush(new Color() { R = 245, G = 245, B = 245, A = 170 });
            }
            table.RowGroups[0].Rows.Add(tableRow1);
            Paragraph pn = new Paragraph();
            // The number label uses the first chapter's number and verseIndex + 1. With chapter 3,
            // index 15 and a ":" separator it reads "3:16".
            run = PrepareRun(MakeNumbering(chapters[0].ChapterNumber, verseIndex + 1, verseChapterSeparator), DisplayConfiguration.NumberingFont, firstBook.Bible.AlternativeFontName);
            pn.Inlines.Add(run);
            var tcn = new TableCell();
            tcn.Padding = cellPadding;
            tcn.Blocks.Add(pn);
            tableRow1.Cells.Add(tcn);

            foreach (Chapter chapter in chapters)
            {

              // A chapter without a book, or with fewer verses than this row index, gets an
              // empty cell in this row, so later cells stay under their own translations.
              if (chapter.BibleBook == null)
              {
                tableRow1.Cells.Add(new TableCell());
                continue;
              }
              // Each translation column uses the alternative font of its own Bible, not the first
              // book's.
              string fontName = chapter.BibleBook.Bible.AlternativeFontName;
              if (chapter.Verses != null && chapter.Verses.Count > verseIndex)
              {
                Paragraph paragraph = new Paragraph();
                var tc1 = new TableCell();
                tc1.Padding = cellPadding;
                tableRow1.Cells.Add(tc1);

                paragraph.Margin = new Thickness(0.0);
                paragraph.Padding = new Thickness(0.0);
                // A verse is selected when any non-null range in VersesToSelect contains its
                // location. Selected verses render Text, Quote and JesusWords parts in
                // SelectedVerseFont instead of their usual fonts.
                bool selectedVerse = false;
                if (viewDisplayArgs.VersesToSelect != null)
                {
                  foreach (VerseRange vr in viewDisplayArgs.VersesToSelect)
                  {
                    if (vr != null)
                    {
                      if (vr.IsVerseWithinRange(chapter.Verses[verseIndex].Location))
                      {
                        selectedVerse = true;
                        break;
                      }
                    }
                  }
                }
                // preliminaryWritten becomes true once a Text, Quote or JesusWords part has been
                // seen in this verse, and it never resets. It is updated before the switch, so the
                // current part already counts. After that, MidTextTitle and ExtraInfoText parts no longer
                // get their own paragraphs.
                bool preliminaryWritten = false;

                foreach (TextPart versePart in chapter.Verses[verseIndex].TextParts)
                {
                  preliminaryWritten = preliminaryWritten || ((versePart.TextType == TextPartType.Text) || (versePart.TextType == TextPartType.Quote)) || ((versePart.TextType == TextPartType.JesusWords));
                  run.Tag = chapter.Verses[verseIndex];
                  Run r = null;
                  switch (versePart.TextType)
                  {
                    // A MidTextTitle part that comes before any verse text closes the current
                    // paragraph, adds the title paragraph, and starts a fresh paragraph for the
                    // text that follows. A MidTextTitle part after verse text adds nothing.
                    case TextPartType.MidTextTitle:
                      if (!preliminaryWritten)
                      {
                        tc1.Blocks.Add(paragraph);
                        Paragraph p = CreateMidTileParagraph(versePart, fontName);
                        tc1.Blocks.Add(p);
                        paragraph = new Paragraph();
                        paragraph.Margin = new Thickness(0.0);
                        paragraph.Padding = new Thickness(0.0);
                      }
                      break;
                    case TextPartType.ExtraInfoText:
                      // When the verse's Text is null or empty, the extra info becomes an inline
                      // run in ExtraInfoFont. Otherwise it gets its own paragraph only before any
                      // verse text and is dropped after that.
                      if (string.IsNullOrEmpty(chapter.Verses[verseIndex].Text))
                        r = PrepareRun(versePart.Text, DisplayConfiguration.ExtraInfoFont, fontName);
                      else
                      {
                        if (!preliminaryWritten)
                        {
                          tc1.Blocks.Add(paragraph);
                          Paragraph p = CreateExtraInfoParagraph(versePart, fontName);
                          tc1.Blocks.Add(p);
                          paragraph = new Paragraph();
                          paragraph.Margin = new Thickness(0.0);
                          paragraph.Padding = new Thickness(0.0);
                        }
                      }
                      break;
                    case TextPartType.Quote:
                      if (selectedVerse)
                        r = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, fontName);
                      else
                        r = PrepareRun(versePart.Text, DisplayConfiguration.QuoteFont, fontName);
                      break;
                    case TextPartType.JesusWords:
                      if (selectedVerse)
                        r = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, fontName);
                      else
                        r = PrepareRun(versePart.Text, DisplayConfiguration.JesusWordFont, fontName);
                      break;
                    case TextPartType.Text:
                    // Text parts and any other unlisted part type use TextFont.
                    default:
                      if (selectedVerse)
                        r = PrepareRun(versePart.Text, DisplayConfiguration.SelectedVerseFont, fontName);
                      else
                        r = PrepareRun(versePart.Text, DisplayConfiguration.TextFont, fontName);
                      break;
                  }
                  // r stays null for MidTextTitle and ExtraInfoText parts handled as paragraphs,
                  // so nothing inline is added for them.
                  if (r != null)
                  {
                    r.Tag = chapter.Verses[verseIndex];
                    paragraph.Inlines.Add(r);
                  }
                }
                // The paragraph still open after the last part is added here. A cell can therefore
                // hold a possibly empty leading paragraph, then title or info paragraphs, then the
                // text paragraph.
                tc1.Blocks.Add(paragraph);
              }
              else
                tableRow1.Cells.Add(new TableCell());
            }
          }
          // Highlighting runs after the whole table exists, because match offsets are taken from
          // the full document text.
          this.ApplyTextSelection(_rtfTableDisplayView, viewDisplayArgs.RegExTextSelection, viewDisplayArgs.RegExSelectionCaseSensitive);

          // The start of the first VersesToSelect range takes priority. VerseNumber is used only
          // when there are no ranges and it names a single verse.
          if (viewDisplayArgs.VersesToSelect != null && viewDisplayArgs.VersesToSelect.Count > 0)
          {
            ScrollToverse(viewDisplayArgs.VersesToSelect[0].VerseFrom);
          }
          else
          {
            if (viewDisplayArgs.VerseNumber.IsVerse())
              ScrollToverse(viewDisplayArgs.VerseNumber);
          }
        }
      ));
    }

    /// <summary>
    /// Does nothing when the pattern is null or empty, or when the control is null. The pattern is
    /// compiled on every call, and an invalid pattern makes the Regex constructor throw. Each
    /// match's index and length in GetText output is mapped back to a range by GetTextSelection,
    /// and that range gets a SelectionColour background. The background is applied only while
    /// DisplayConfiguration.QuoteFont is non-null.
    /// </summary>
    private void ApplyTextSelection(BibleRichTextBox control, string regExString, bool selCaseSensitive)
    {
      if (!String.IsNullOrEmpty(regExString))
      {
        if (control != null)
        {
          string fullText = control.GetText();
          RegexOptions options = RegexOptions.Compiled;
          if (!selCaseSensitive)
          {
            options = options | RegexOptions.IgnoreCase;
          }
          Regex regex = new Regex(regExString, options);
          var matches = regex.Matches(fullText);
          TextPointer pointer = control.Document.ContentStart;
          foreach (Match match in matches)
          {

            var tr = control.GetTextSelection(match.Index, match.Length);
            if (DisplayConfiguration.QuoteFont != null)
            {
              tr.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(DisplayConfiguration.SelectionColour));
            }
          }
        }
      }
    }

    /// <summary>
    /// Walks the parts from the start and stops at the first part whose type is not in
    /// specialTextTypes. Only leading titles and info texts are added to the cell, and info texts
    /// only when the verse has text. For parts [MidTextTitle, Text, MidTextTitle], only the first
    /// title is added. A null verse adds nothing.
    /// </summary>
    private void ShowPreliminaryInformationText(TextPartType[] specialTextTypes, VerseText verse, TableCell tableCell, BibleInfo currentBibleInfo)
    {
      if (verse != null)
      {
        for (int i = 0; i < verse.TextParts.Count; i++)
        {
          if (specialTextTypes.Contains(verse.TextParts[i].TextType))
          {
            if ((verse.TextParts[i].TextType == TextPartType.ExtraInfoText))
            {
              if (!string.IsNullOrEmpty(verse.Text))
              {
                Paragraph p = CreateExtraInfoParagraph(verse.TextParts[i], currentBibleInfo.AlternativeFontName);
                tableCell.Blocks.Add(p);

              }
            }
            if ((verse.TextParts[i].TextType == TextPartType.MidTextTitle))
            {
              Paragraph p = CreateMidTileParagraph(verse.TextParts[i], currentBibleInfo.AlternativeFontName);
              tableCell.Blocks.Add(p);

            }
          }
          else
          {
            break;
          }
        }
      }
    }

    /// <summary>
    /// The bottom padding is half the configured font size, truncated, or 7 when no size is set;
    /// size 15 gives 7. The leading tab indents the info text.
    /// </summary>
    private Paragraph CreateExtraInfoParagraph(TextPart versePart, string alternativeFontName)
    {
      int bottomPadding = 7;
      if (DisplayConfiguration.ExtraInfoFont.FontSize.HasValue)
      {
        bottomPadding = (int)(DisplayConfiguration.ExtraInfoFont.FontSize.Value / 2);
      }
      return new Paragraph()
      {
        Padding = new Thickness(0, 0, 0, bottomPadding),
        Margin = new Thickness(0),
        Inlines = {
              PrepareRun("\t" + versePart.Text, DisplayConfiguration.ExtraInfoFont, alternativeFontName)
          }
      };
    }


    /// <summary>
    /// Same layout as CreateExtraInfoParagraph, but in MidTextTitleFont and without the leading
    /// tab.
    /// </summary>
    private Paragraph CreateMidTileParagraph(TextPart versePart, string alternativeFontName)
    {
      int bottomPadding = 7;
      if (DisplayConfiguration.MidTextTitleFont.FontSize.HasValue)
      {
        bottomPadding = (int)(DisplayConfiguration.MidTextTitleFont.FontSize.Value / 2);
      }
      return new Paragraph()
      {
        Padding = new Thickness(0, 0, 0, bottomPadding),
        Margin = new Thickness(0),
        Inlines = {
              PrepareRun(versePart.Text, DisplayConfiguration.MidTextTitleFont, alternativeFontName)
          }
      };
    }

    /// <summary>
    /// The alternative font name takes precedence. If building that FontFamily throws, the run
    /// falls back to fontDef's font name. Each other property is copied only when fontDef is
    /// non-null and the value is set; otherwise the run keeps the value it inherits. A null fontDef
    /// yields a plain run.
    /// </summary>
    private Run PrepareRun(string text, ExFont fontDef, string alternativeFontName)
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
        run.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);

      if (fontDef != null && fontDef.FontColour != null)
        run.Foreground = new SolidColorBrush(fontDef.FontColour.Value);

      if (fontDef != null && fontDef.FontSize != null)
        run.FontSize = fontDef.FontSize.Value;

      if (fontDef != null && fontDef.FontWeightValue != null)
        run.FontWeight = fontDef.FontWeightValue.Value;

      if (fontDef != null && fontDef.FontStyle != null)
        run.FontStyle = fontDef.FontStyle.Value;

      return run;
    }

    private string MakeNumbering(int chapter, int verse, string separator)
    {
      // Chapter, separator and verse are joined with no spaces, so 3, ":" and 16 give "3:16".
      return String.Format("{0}{1}{2}", chapter, separator, verse);
    }

    #endregion

    #region Event handler

    private void _rtfTableDisplayView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Opens the selection as a string document only when it is 0 to 99 characters long, so an
      // empty selection also passes.
      if (_rtfTableDisplayView.Selection.Text.Length < 100)
      {
        MessengerOpenDocument.Open(this, new OpenDocumentEventArgs(_rtfTableDisplayView.Selection.Text, ModuleName, DocumentType.String, _rtfTableDisplayView.Selection.Text, ModuleImage));
      }
    }

    private void _rtfTableDisplayView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
      // Trims the menu back to its first three items, removing entries added on earlier openings
      // so they do not pile up.
      while (_rtfTableDisplayView.ContextMenu.Items.Count > 3)
      {
        _rtfTableDisplayView.ContextMenu.Items.RemoveAt(_rtfTableDisplayView.ContextMenu.Items.Count -1);
      }
      string documentName = null;
      string textAtLocation = null;
      string language = String.Empty;
      BibleInfo bibleInfo = null;
      object locationIdentification = null;
      DocumentType currentDocType = DocumentType.BibleVerse;
      TextSelection selectedText = _rtfTableDisplayView.Selection;

      // The verse is identified from the Run holding the caret, through its VerseText Tag.
      // Language, Bible and the selected text are filled in only when that verse has a Bible.
      if (_rtfTableDisplayView.CaretPosition.Parent != null)
      {
        Run location = _rtfTableDisplayView.CaretPosition.Parent as Run;
        
        if (location != null)
        {
          VerseText verseText = location.Tag as VerseText;
          if (verseText != null)
          {
            locationIdentification = verseText.Location;
            currentDocType = DocumentType.BibleVerse;
            documentName = verseText.GetLocationTitle(false);
            if (verseText.Bible != null)
            {
              language = verseText.Bible.Language;
              bibleInfo = verseText.Bible;
              textAtLocation = selectedText.Text;
            }
          }
        }
      }
      // With no tagged verse under the caret, a non-empty selection is offered as a plain string
      // document. With neither, no extension items are added.
      if (locationIdentification == null)
      {
        if (!String.IsNullOrEmpty(selectedText.Text))
        {
          currentDocType = DocumentType.String;
          textAtLocation = selectedText.Text;
          locationIdentification = textAtLocation;
        }
      }

      if (locationIdentification != null)
      {
        if (String.IsNullOrEmpty(documentName))
        {
          // The fallback name is the first chapter's book name, a space and the stored chapter
          // number, so it needs _chaptersInTranslations to be set.
          documentName = this._chaptersInTranslations.ChaptersInTranslations[0].BibleBook.FullName + " " + this._chaptersInTranslations.VerseNumber.Chapter.ToString();
        }

        ExtendCommandEventArgs extendCommand = new ExtendCommandEventArgs(locationIdentification, documentName, textAtLocation, currentDocType, language, bibleInfo, CommandToExtendType.ContextMenu);
        // Sends the request under the key "InterlinearView". Afterwards, each group returned in
        // ExtensionCommands is appended to the menu behind its own separator.
        MessengerExtendCommand.SendExtendCommand("InterlinearView", extendCommand);
        if (extendCommand.ExtensionCommands != null)
        {
          foreach (Collection<object> exCol in extendCommand.ExtensionCommands)
          {
            var separator = new Separator();
            _rtfTableDisplayView.ContextMenu.Items.Add(separator);
            foreach (var o in exCol)
            {
              _rtfTableDisplayView.ContextMenu.Items.Add(o);
            }
          }
        }
      }
    }
    #endregion


    #region ISupportedCommonCommands Members

    public Collection<SupportedCommand> CommonCommands
    {
      get
      {
        // Built once. Copy, Save and Print all share QueryEnableCommmand, and Copy calls the rich
        // text box's Copy directly.
        if (_commonCommands == null)
        {
          _commonCommands = new Collection<SupportedCommand>();
          SupportedCommand copyCommand = new SupportedCommand();
          copyCommand.SupportedCommandType = CommandType.Copy;
          copyCommand.QueryEnableCommmand = new SupportedCommand.EnableCommandDelegate(QueryEnableCommmand);
          copyCommand.ExecuteCommand = new SupportedCommand.ExecuteCommandDelegate(_rtfTableDisplayView.Copy);
          _commonCommands.Add(copyCommand);

          SupportedCommand saveCommand = new SupportedCommand();
          saveCommand.SupportedCommandType = CommandType.Save;
          saveCommand.QueryEnableCommmand = new SupportedCommand.EnableCommandDelegate(QueryEnableCommmand);
          saveCommand.ExecuteCommand = new SupportedCommand.ExecuteCommandDelegate(SaveCallbackFunction);
          _commonCommands.Add(saveCommand);

          SupportedCommand printCommand = new SupportedCommand();
          printCommand.SupportedCommandType = CommandType.Print;
          printCommand.QueryEnableCommmand = new SupportedCommand.EnableCommandDelegate(QueryEnableCommmand);
          printCommand.ExecuteCommand = new SupportedCommand.ExecuteCommandDelegate(PrintCallbackFunction);
          _commonCommands.Add(printCommand);
        }
        return _commonCommands;
      }
    }

    private void SaveCallbackFunction()
    {
      // A cancelled dialog writes nothing. Otherwise the box's GetRtf output is written as text
      // through a StreamWriter, which uses UTF-8 by default.
      SaveFileDialog dlg = new SaveFileDialog();
      dlg.Title = Properties.Resources.SaveBibleTextDialogTitle;
      dlg.Filter = Properties.Resources.SaveBibleTexFilter;
      dlg.FilterIndex = 1;
      dlg.RestoreDirectory = true;

      if (dlg.ShowDialog() == true)
      {
        using (Stream stream = dlg.OpenFile())
        {
          using (StreamWriter writer = new StreamWriter(stream))
          {
            writer.Write(_rtfTableDisplayView.GetRtf());
            writer.Close();
          }
          stream.Close();
        }
      }
    }
    private void PrintCallbackFunction()
    {
      // Printing is passed on entirely to the rich text box.
      _rtfTableDisplayView.SendContentToPrinter();
    }

    private Boolean QueryEnableCommmand(CommandType type)
    {
      // Copy, Save and Print are enabled exactly when the box exists and is enabled; every other
      // command type reports disabled.
      if (_rtfTableDisplayView != null)
      {
        switch (type)
        {
          case CommandType.Copy:
          case CommandType.Save:
          case CommandType.Print:
            return _rtfTableDisplayView.IsEnabled;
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
