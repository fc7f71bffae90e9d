/*
 * Provides a settings page where the user picks fonts for each kind of book text and sees them in
 * a live preview. Edits go to a working copy of the display configuration: each font button opens
 * a font dialog seeded from that copy, writes the result back and re-renders the preview. The
 * preview is built from an example XML file, one paragraph per Text element, with a font chosen by
 * the element's type. A second pass then restyles every double-quoted span with the quote font.
 * Accept and Apply copy the working copy over the committed configuration and raise
 * DisplayConfigurationChanged with it.
 */
namespace Component.BookView.Controls
{
    using Bible.Common;
    using Bible.Controls;
    using Bible.Controls.FontDialog;
    using Bible.Module.Common;
    using Bible.Module.Common.Plugin.Configuration;
    using Component.BookView.Configuration;
    using Component.BookView.Properties;
    using Source.BookData;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Xml.Linq;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.IO;

    public partial class BookViewConfig : UserControl, IConfigurationPage
    {
        #region Fields

        /// <summary>
        /// Committed configuration, replaced only by SaveConfiguration or the DisplayConfiguration
        /// setter.
        /// </summary>
        private DisplayConfiguration _displayConfiguration;
        /// <summary>
        /// Working copy that the font buttons edit and the preview renders. While it is null,
        /// ShowPreview does nothing.
        /// </summary>
        private DisplayConfiguration _tempDisplayConfiguration;

        #endregion

        #region Public properties

        /// <summary>
        /// Raised by SaveConfiguration with the newly committed configuration, so listeners receive
        /// a separate copy from the one this page keeps editing.
        /// </summary>
        internal event DisplayConfigurationChangedEventHandler DisplayConfigurationChanged;

        /// <summary>
        /// Title, button name, help text and image are all read from this component's resources.
        /// </summary>
        public String ConfigurationTitle
        {
            get { return Properties.Resources.ViewConfigurationTitle; }
        }

        public String ShortcutButtonName
        {
            get { return Properties.Resources.ViewConfigurationShortcutButtonName; }
        }

        public String HelpInformation
        {
            get { return Properties.Resources.ViewConfigurationHelpInformation; }
        }

        public ImageSource HelpImage
        {
            get { return Bible.Common.CommonFunctions.GetImage(Properties.Resources.View_Clone32); }
        }

        public DisplayConfiguration DisplayConfiguration
        {
            get
            {
                return _displayConfiguration;
            }
            set
            {
                _displayConfiguration = value;
                // When called from the constructor, the working copy is still null at this point,
                // so this preview call returns at once. The real first render happens once the
                // working copy exists.
                ShowPreview();
            }
        }

        #endregion

        #region Constructors

        public BookViewConfig()
            : base()
        {
            this.InitializeComponent();
            this.IsVisibleChanged +=
                new DependencyPropertyChangedEventHandler(BookViewConfig_IsVisibleChanged);
        }

        /// <summary>
        /// Re-renders each time the page becomes visible, so the preview reflects the example file
        /// and the current working copy whenever the page is shown again.
        /// </summary>
        void BookViewConfig_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name.Equals("IsVisible"))
                if ((bool)e.NewValue == true)
                    ShowPreview();
        }

        public BookViewConfig(DisplayConfiguration displayConfiguration)
            : this()
        {
            DisplayConfiguration = displayConfiguration;
            // The working copy is a deep copy, so font edits do not touch the committed
            // configuration until Accept or Apply.
            _tempDisplayConfiguration = displayConfiguration.DeepCopy();
        }

        #endregion

        #region Events

        /// <summary>
        /// Leaves both the committed configuration and the working copy as they are.
        /// </summary>
        public void ConfigurationCancelled()
        {

        }

        public void ConfigurationAccept()
        {
            SaveConfiguration();
            ShowPreview();
        }

        public void ConfigurationApply()
        {
            SaveConfiguration();
            ShowPreview();
        }

        private void SaveConfiguration()
        {
            // Commits a fresh deep copy rather than the working copy itself, so later edits to the
            // working copy do not leak into the committed one.
            _displayConfiguration = _tempDisplayConfiguration.DeepCopy();
            if (DisplayConfigurationChanged != null)
                DisplayConfigurationChanged(this, new DisplayConfigurationChangedEventArgs(_displayConfiguration));
        }
        #endregion

        #region Preview
        public void ShowPreview()
        {
            // Both the XAML-created instance and the constructor path reach this before the
            // working copy is assigned.
            if (_tempDisplayConfiguration == null)
                return;

            // Clear text box
            _rtfRowView.Document.Blocks.Clear();

            // Load example text and perform styling based upon XAML element type
            string fname = System.IO.Path.Combine(CommonFunctions.GetApplicationRootFolder(), "BookViewExample.xml");
            if (!File.Exists(fname))
                return;

            // Expects a root with a Chapter child holding Text elements, each with a type
            // attribute. A missing Chapter element or attribute fails here as a null dereference.
            XElement root      = XElement.Load(fname);
            XElement chapter   = root.Element("Chapter");
            var      textItems = chapter.Elements("Text");

            foreach (var textItem in textItems)
            {
                bool       selected    = false;
                string     textType    = textItem.Attribute("type").Value;
                string     textValue   = textItem.Value;
                // The type attribute must name a BookTextType member exactly; any other value
                // makes Enum.Parse throw.
                BookTextType textElement = (BookTextType)Enum.Parse(typeof(BookTextType), textType);

                Paragraph paragraph = new Paragraph();
                // Each item gets its own paragraph with a 12-unit top margin, so consecutive items
                // are visually separated.
                paragraph.Margin  = new Thickness(1, 12, 1, 1);
                paragraph.Padding = new Thickness(0);
                switch (textElement)
                {
                    case BookTextType.ChapterFooter:
                        paragraph.Inlines.Add(PrepareRun(textItem.Value, _tempDisplayConfiguration.ChapterFooterFont));
                        break;

                    case BookTextType.ChapterHeader:
                        paragraph.Inlines.Add(PrepareRun(textItem.Value, _tempDisplayConfiguration.ChapterHeaderFont));
                        break;

                    case BookTextType.ChapterTitle:
                        paragraph.Inlines.Add(PrepareRun(textItem.Value, _tempDisplayConfiguration.ChapterTitleFont));
                        break;

                    case BookTextType.InfoText:
                        paragraph.Inlines.Add(PrepareRun(textItem.Value, _tempDisplayConfiguration.ChapterInfoTextFont));
                        break;

                    case BookTextType.ParagraphTitleLevel1:
                        paragraph.Inlines.Add(PrepareRun(textItem.Value, _tempDisplayConfiguration.ParagraphTitleLevel1Font));
                        break;

                    case BookTextType.ParagraphTitleLevel2:
                        paragraph.Inlines.Add(PrepareRun(textItem.Value, _tempDisplayConfiguration.ParagraphTitleLevel2Font));
                        break;

                    // Paragraph text and any unlisted type share this branch and get a trailing
                    // space appended.
                    case BookTextType.Paragraph:
                    default:
                        if (selected)
                            paragraph.Inlines.Add(PrepareRun(textItem.Value + " ", _tempDisplayConfiguration.SelectedTextFont));
                        else
                            paragraph.Inlines.Add(PrepareRun(textItem.Value + " ", _tempDisplayConfiguration.StandardTextFont));
                        break;
                }

                if (paragraph != null)
                    _rtfRowView.Document.Blocks.Add(paragraph);

            }

            // Runs after all paragraphs are added, because it searches the finished document text
            // for quotes and overrides the fonts already applied there.
            ApplyQuoteTextFormatting();

        }


        private void ApplyQuoteTextFormatting()
        {
            // Match positions from this text are mapped back into the document by
            // GetTextSelection, so both must count characters the same way.
            string txt = _rtfRowView.GetText();

            // Matches a double-quoted span in which a backslash escapes the next character. For He
            // said "go \"now\"" then, the single match is "go \"now\"", with the escaped quotes
            // kept inside.
            Regex r = new Regex("\"[^\"\\\\]*(?:\\\\.[^\"\\\\]*)*\"");
            MatchCollection mc = r.Matches(txt);

            TextPointer tp = _rtfRowView.Document.ContentStart;

            foreach (Match m in mc)
            {
                TextRange tr = _rtfRowView.GetTextSelection(m.Index, m.Length);
                // Only the properties the quote font actually sets are applied; the rest keep the
                // font from the paragraph's run.
                if (_tempDisplayConfiguration.QuoteFont != null)
                {
                    if (_tempDisplayConfiguration.QuoteFont.FontName != null)
                        tr.ApplyPropertyValue(TextElement.FontFamilyProperty, _tempDisplayConfiguration.QuoteFont.FontName);
                    if (_tempDisplayConfiguration.QuoteFont.FontWeightValue.HasValue)
                        tr.ApplyPropertyValue(TextElement.FontWeightProperty, _tempDisplayConfiguration.QuoteFont.FontWeightValue);
                    if (_tempDisplayConfiguration.QuoteFont.FontStyle.HasValue)
                        tr.ApplyPropertyValue(TextElement.FontStyleProperty, _tempDisplayConfiguration.QuoteFont.FontStyle);
                    if (_tempDisplayConfiguration.QuoteFont.FontSize.HasValue)
                        tr.ApplyPropertyValue(TextElement.FontSizeProperty, _tempDisplayConfiguration.QuoteFont.FontSize);
                    if (_tempDisplayConfiguration.QuoteFont.BacgroundColour.HasValue)
                        tr.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(_tempDisplayConfiguration.QuoteFont.BacgroundColour.Value));
                    if (_tempDisplayConfiguration.QuoteFont.FontColour.HasValue)
                        tr.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(_tempDisplayConfiguration.QuoteFont.FontColour.Value));

                }
            }
        }

        /// <summary>
        /// Counts the newline characters at indexes strictly less than end. For "a\nb\nc" (newlines
        /// at 1 and 3), end 3 gives 1 and end 4 gives 2. For end 0 or no newlines, it returns 0.
        /// </summary>
        private int FindNumberOfNewLinesBefore(string text, int end)
        {
            int numberOfNewLines = 0;
            int start = text.IndexOf('\n');
            while (start != -1 && start < end)
            {
                start = text.IndexOf('\n', start+1);
                numberOfNewLines++;
            }
            return numberOfNewLines;
        }



        /// <summary>
        /// Steps forward one symbol at a time and counts only positions whose preceding symbol is
        /// text, or that have nothing before them. Element start and end tags are therefore passed
        /// over without counting. For x of 0 it returns start. If the content ends before x is
        /// reached, it returns the last position instead of null.
        /// </summary>
        public TextPointer GoToPoint(TextPointer start, int x)
        {
            var str = start;
            for (int i = 0; i < x; str = str.GetPositionAtOffset(1))
            {
                if (str.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.Text
                         || str.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.None)
                    i++;

                if (str.GetPositionAtOffset(1) == null)
                    return str;
            }

            return str;
        }

        /// <summary>
        /// Builds a run that sets only the properties the font definition has. With a null
        /// definition, the run keeps the formatting inherited from its paragraph.
        /// </summary>
        private Run PrepareRun(string text, ExFont fontDef)
        {
            Run r = new Run(text);
            if (fontDef != null && !String.IsNullOrEmpty(fontDef.FontName))
                r.FontFamily   = new FontFamily(fontDef.FontName);
            if (fontDef != null && fontDef.FontColour.HasValue)
                r.Foreground   = new SolidColorBrush(fontDef.FontColour.Value);
            // The background is honoured here even though the font dialog never sets it, so it can
            // only come from a stored configuration.
            if (fontDef != null && fontDef.BacgroundColour.HasValue)
                r.Background   = new SolidColorBrush(fontDef.BacgroundColour.Value);
            if (fontDef != null && fontDef.FontSize.HasValue)
                r.FontSize     = fontDef.FontSize.Value;
            if (fontDef != null && fontDef.FontWeightValue.HasValue)
               r.FontWeight    = fontDef.FontWeightValue.Value;
            if (fontDef != null && fontDef.FontStyle.HasValue)
               r.FontStyle     = fontDef.FontStyle.Value;

            return r;
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Formats chapter, separator and verse followed by two spaces. For example, 3, ":" and 16
        /// give "3:16  ".
        /// </summary>
        private String MakeNumbering(int chapter, int verse, string separator)
        {
            return string.Format("{0}{1}{2}  ", chapter, separator, verse);
        }


        #endregion

        #region Button Click

        private void ChangeFont_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            FontChooser fontDialog;

            // Dispatches on the button's XAML name. A name not listed here opens no dialog and
            // only refreshes the preview.
            switch (button.Name)
            {
                case "ButtonParagraphText":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.StandardTextFont);
                    if (fontDialog.ShowDialog() == true)
                    {

                        // Creates the font only after the dialog is confirmed, so cancelling
                        // leaves an unset font as null.
                        if (_tempDisplayConfiguration.StandardTextFont == null)
                            _tempDisplayConfiguration.StandardTextFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.StandardTextFont, fontDialog);
                    }
                    break;

                case "ButtonInfoText":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterInfoTextFont);
                    if (fontDialog.ShowDialog() == true)
                    {

                        if (_tempDisplayConfiguration.ChapterInfoTextFont == null)
                            _tempDisplayConfiguration.ChapterInfoTextFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterInfoTextFont, fontDialog);
                    }
                    break;

                case "ButtonChapterTitle":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterTitleFont);
                    if (fontDialog.ShowDialog() == true)
                    {

                        if (_tempDisplayConfiguration.ChapterTitleFont == null)
                            _tempDisplayConfiguration.ChapterTitleFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterTitleFont, fontDialog);
                    }
                    break;

                case "ButtonChapterHeader":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterHeaderFont);
                    if (fontDialog.ShowDialog() == true)
                    {

                        if (_tempDisplayConfiguration.ChapterHeaderFont == null)
                            _tempDisplayConfiguration.ChapterHeaderFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterHeaderFont, fontDialog);
                    }
                    break;

                case "ButtonChapterFooter":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ChapterFooterFont);
                    if (fontDialog.ShowDialog() == true)
                    {

                        if (_tempDisplayConfiguration.ChapterFooterFont == null)
                            _tempDisplayConfiguration.ChapterFooterFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ChapterFooterFont, fontDialog);
                    }
                    break;

                case "ButtonSelectionFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.SelectedTextFont);
                    if (fontDialog.ShowDialog() == true)
                    {

                        if (_tempDisplayConfiguration.SelectedTextFont == null)
                            _tempDisplayConfiguration.SelectedTextFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.SelectedTextFont, fontDialog);
                    }
                    break;

                case "ButtonParagraphTitleLevel2":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ParagraphTitleLevel2Font);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ParagraphTitleLevel2Font == null)
                            _tempDisplayConfiguration.ParagraphTitleLevel2Font = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ParagraphTitleLevel2Font, fontDialog);
                    }
                    break;

                case "ButtonParagraphTitleLevel1":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ParagraphTitleLevel1Font);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ParagraphTitleLevel1Font == null)
                            _tempDisplayConfiguration.ParagraphTitleLevel1Font = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ParagraphTitleLevel1Font, fontDialog);
                    }
                    break;

                case "ButtonQuotedText":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.QuoteFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.QuoteFont == null)
                            _tempDisplayConfiguration.QuoteFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.QuoteFont, fontDialog);
                    }

                    break;
            }
            // Runs whether the dialog was confirmed or cancelled.
            ShowPreview();
        }


        /// <summary>
        /// Overwrites size, family, weight, colour and style with the dialog's current choices. The
        /// background colour is left untouched.
        /// </summary>
        private void GetFontDialogValues(ExFont exFont, FontChooser fontDialog)
        {
            exFont.FontSize = fontDialog.SelectedFontSize;
            exFont.FontName = fontDialog.SelectedFontFamily.Source;
            exFont.FontWeightValue = fontDialog.SelectedFontWeight;
            exFont.FontColour = fontDialog.SelectedColor;
            exFont.FontStyle = fontDialog.SelectedFontStyle;
        }

        private FontChooser SetValuesForFontDialog(ExFont exFont)
        {
            FontChooser fontDialog = new FontChooser();
            // Sets the window hosting this page as the dialog's owner, so the dialog belongs to
            // that window.
            fontDialog.Owner = Window.GetWindow(this);
            // Only values present in the font definition are preset. Anything unset, or a null
            // definition, leaves the dialog's own defaults.
            if (exFont != null)
            {
                if (exFont.FontSize.HasValue)
                {
                    fontDialog.SelectedFontSize = exFont.FontSize.Value;
                }
                if (!String.IsNullOrEmpty(exFont.FontName))
                {
                    FontFamily f = new FontFamily(exFont.FontName);
                    fontDialog.SelectedFontFamily = f;
                }
                if (exFont.FontWeightValue.HasValue)
                {
                    fontDialog.SelectedFontWeight = exFont.FontWeightValue.Value;
                }
                if (exFont.FontColour.HasValue)
                {
                    fontDialog.SelectedColor = exFont.FontColour.Value;
                }
                if (exFont.FontStyle.HasValue)
                {
                    fontDialog.SelectedFontStyle = exFont.FontStyle.Value;
                }
            }

            return fontDialog;
        }


        #endregion
    }
}
