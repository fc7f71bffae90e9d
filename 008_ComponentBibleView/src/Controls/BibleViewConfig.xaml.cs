/*
 * Lets the user choose fonts for each kind of Bible view text and shows a live preview of them.
 * Two configurations are kept: the applied one, and a deep-copied working copy that the font
 * buttons edit and the preview draws from. ChangeFont_Click seeds a FontChooser from one font of
 * the working copy, copies the chosen values back and redraws. Accept and Apply copy the working
 * copy into the applied one and raise DisplayConfigurationChanged. The preview rebuilds the rich
 * text box's document from an example XML file on every call, and draws nothing until the working
 * copy exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using Bible.Common;
using Bible.Controls;
using Bible.Module.Common;
using Bible.Module.Common.Plugin.Configuration;
using Component.BibleView.Configuration;
using Component.BibleView.Properties;
using Source.BibleData;
using Bible.Controls.FontDialog;
using System.ComponentModel;

namespace Component.BibleView.Controls
{
    /// <summary>
    /// Interaction logic for BibleViewConfig.xaml
    /// </summary>
    public partial class BibleViewConfig : IConfigurationPage
    {
        /// <summary>
        /// Raised from SaveConfiguration with the newly applied configuration; with no subscriber,
        /// nothing is sent.
        /// </summary>
        internal event DisplayConfigurationChangedEventHandler DisplayConfigurationChanged;
        /// <summary>
        /// The applied configuration, replaced by a new DeepCopy of the working copy on each Accept
        /// or Apply.
        /// </summary>
        private DisplayConfiguration _displayConfiguration;
        /// <summary>
        /// Working copy edited by the font buttons and read by every preview. It is null until the
        /// constructor that takes a configuration runs, and while it is null ShowPreview does
        /// nothing.
        /// </summary>
        private DisplayConfiguration _tempDisplayConfiguration;

        public string ConfigurationTitle
        {
            get { return Properties.Resources.ViewConfigurationTitle; }
        }

        public string ShortcutButtonName
        {
            get { return Properties.Resources.ViewConfigurationShortcutButtonName; }
        }

        public string HelpInformation
        {
            get { return Properties.Resources.ViewConfigurationHelpInformation; }
        }

        public ImageSource HelpImage
        {
            get { return CommonFunctions.GetImage(Properties.Resources.View_Clone32); }
        }

        public DisplayConfiguration DisplayConfiguration
        {
            get { return _displayConfiguration; }
            // ShowPreview reads only the working copy, so what this setter draws comes from that
            // copy, not from the value just assigned.
            set
            {
                _displayConfiguration = value;

                ShowPreview();
            }
        }

        /// <summary>
        /// Leaves both configurations null, so any preview returns at once.
        /// </summary>
        public BibleViewConfig()
        {
            InitializeComponent();
        }

        public BibleViewConfig(DisplayConfiguration displayConfiguration)
            : this()
        {
            // The setter's ShowPreview returns early here because the working copy is still null;
            // the explicit call below draws the first preview.
            DisplayConfiguration = displayConfiguration;

            // Edits go to this copy, so the passed configuration stays as it was until Accept or
            // Apply.
            _tempDisplayConfiguration = displayConfiguration.DeepCopy();
      
            ShowPreview();
        }

        #region IConfigurationPage implementation


        /// <summary>
        /// Neither configuration is touched here, and the working copy keeps any edits already
        /// made.
        /// </summary>
        public void ConfigurationCancelled()
        {
        }

        public void ConfigurationAccept()
        {
            SaveConfiguration();

            ShowPreview();
        }

        /// <summary>
        /// Same steps as ConfigurationAccept; the page does nothing different for the two.
        /// </summary>
        public void ConfigurationApply()
        {
            SaveConfiguration();

            ShowPreview();
        }

        /// <summary>
        /// Accept and Apply share this path. A copy of the working copy becomes the applied
        /// configuration, and then listeners are told; later edits wait for the next Apply.
        /// </summary>
        private void SaveConfiguration()
        {
            // save to global configuration
            _displayConfiguration = _tempDisplayConfiguration.DeepCopy();

            // inform about config change
            if (DisplayConfigurationChanged != null)
                DisplayConfigurationChanged(this, new DisplayConfigurationChangedEventArgs(_displayConfiguration));
        }
        #endregion

        /// <summary>
        /// Draws the example chapter with the working copy's fonts: a header paragraph, then for
        /// each verse a number paragraph and a verse paragraph whose runs use the font for each
        /// TextPart type. Title and extra-info parts become their own paragraphs, added as soon as
        /// they are met, while the verse paragraph is added only after its last part.
        /// </summary>
        public void ShowPreview()
        {
            if (_tempDisplayConfiguration == null)
                return;

            // Every call rebuilds the whole document, so repeated previews do not stack up.
            _rtfRowView.Document.Blocks.Clear();

            // load XML with preview
            string exampleXml = CommonFunctions.GetApplicationRootFolder();
            exampleXml = System.IO.Path.Combine(exampleXml, "BibleViewExample.xml");
            // The file is read on every call. A missing file or malformed XML throws out of this
            // method, as does a missing Chapter element or a missing name or translation attribute
            // when .Value is read.
            var chapter = XElement.Load(exampleXml);
            var chapterHeader = chapter.Element("Chapter");
            string chapterName = chapterHeader.Attribute("name").Value;
            string translation = chapterHeader.Attribute("translation").Value;

            // create paragraph
            var bookParagraph = new Paragraph();
            // The bottom margin of 10 separates the chapter header from the first verse number.
            bookParagraph.Margin = new Thickness(2, 2, 2, 10);

            // create run
            bookParagraph.Inlines.Add(PrepareRun(chapterName, _tempDisplayConfiguration.HeaderFont));

            // Add Paragraph to RowView
            _rtfRowView.Document.Blocks.Add(bookParagraph);
          
            // Get Elements Verses from Chapter
            var verses = chapterHeader.Element("Verses");

            // Get All Verses From Chapter
            var formatedTexts = verses.Elements("Verse");

            // Go Thru All Verses In Chapter
            foreach (XElement formatedText in formatedTexts)
            {
                // Per-verse state: isFirstPartOfVerse makes the number and translation prefix
                // appear once, at the first part that is not a title or extra info.
                bool isSelected = false;
                bool isFirstPartOfVerse = true;
                Paragraph versePargraph = null;

                string number = formatedText.Attribute("number").Value;
                // true, True or TRUE select the verse; any other value, or no attribute, leaves it
                // unselected.
                if (formatedText.Attribute("isSelected") != null)
                    isSelected = formatedText.Attribute("isSelected").Value.Equals("true", StringComparison.OrdinalIgnoreCase);

                var textPartCollections = formatedText.Elements("TextPart");

                foreach (XElement textPart in textPartCollections)
                {
                    // Every TextPart needs a type attribute. An empty value means Text.
                    // Enum.Parse is case-sensitive and throws on an unknown name.
                    string type = textPart.Attribute("type").Value;
                    TextPartType tpType = TextPartType.Text;
                    if (!string.IsNullOrEmpty(type))
                        tpType = (TextPartType)Enum.Parse(typeof(TextPartType), type);

                    switch (tpType)
                    {
                        // Titles and extra info are not verse text, so they neither open the verse
                        // nor trigger its number; any other type, JesusWords included, can be the
                        // opening part.
                        case TextPartType.MidTextTitle:
                        case TextPartType.ExtraInfoText:
                            break;
                        default:
                            if (isFirstPartOfVerse)
                            {
                                #region Numbering

                                var numberParagraph = new Paragraph();
                                numberParagraph.Margin = new Thickness(1, 12, 1, 1);
                                numberParagraph.Padding = new Thickness(0);
                                // The number paragraph is added to the document at once, ahead of
                                // the verse paragraph, which is only added after the loop over
                                // parts.
                                numberParagraph.Inlines.Add(PrepareRun(string.Format("{0}", number), _tempDisplayConfiguration.NumberingFont));
                                _rtfRowView.Document.Blocks.Add(numberParagraph);

                                #endregion

                                #region Translation

                                versePargraph = new Paragraph();
                                versePargraph.Margin = new Thickness(1);
                                versePargraph.Padding = new Thickness(1);

                                // The translation name from the chapter header starts every verse
                                // paragraph, followed by a tab before the first text run.
                                versePargraph.Inlines.Add(PrepareRun(translation + "\t", _tempDisplayConfiguration.TranslationFont));
                                isFirstPartOfVerse = false;

                                #endregion
                            }

                            break;
                    }


                    // Example: parts Text, MidTextTitle, Text give the number paragraph, then the
                    // title paragraph, then one verse paragraph holding the translation and both
                    // texts, so the title ends up above text that came before it in the XML.
                    switch (tpType)
                    {
                        case TextPartType.MidTextTitle:
                            var titleMidTextParagraph = CreateMidTileParagraph(textPart.Value);
                            _rtfRowView.Document.Blocks.Add(titleMidTextParagraph);
                            break;
                        case TextPartType.ExtraInfoText:
                            var extraInfoParagraph = CreateExtraInfoParagraph(textPart.Value);
                            _rtfRowView.Document.Blocks.Add(extraInfoParagraph);
                            break;
                        case TextPartType.JesusWords:
                            // Red-letter parts keep their own font even in a selected verse. Only
                            // Text parts switch to the selection font.
                            versePargraph.Inlines.Add(PrepareRun(textPart.Value, _tempDisplayConfiguration.JesusWordFont));
                            break;
                        case TextPartType.Text:
                        default:
                            // In a selected verse, SelectedVerseFont replaces TextFont for Text
                            // parts and for any other type that falls to default.
                            if (isSelected)
                            {
                                versePargraph.Inlines.Add(PrepareRun(textPart.Value, _tempDisplayConfiguration.SelectedVerseFont));
                            }
                            else
                            {
                                versePargraph.Inlines.Add(PrepareRun(textPart.Value, _tempDisplayConfiguration.TextFont));
                            }

                            break;
                    }
                }

                // A verse made only of titles and extra info has no verse paragraph, and its
                // number is not shown either.
                if (versePargraph != null)
                    _rtfRowView.Document.Blocks.Add(versePargraph);
            }
        }

        private Paragraph CreateMidTileParagraph(string text)
        {
            // A left padding of 20 indents mid-text titles, against the 1 used for extra info.
            return new Paragraph()
            {
                Padding = new Thickness(20, 1, 2, 1),
                Inlines = { PrepareRun(text, _tempDisplayConfiguration.MidTextTitleFont) }
            };
        }

        

        private Paragraph CreateExtraInfoParagraph(string text)
        {
            return new Paragraph()
            {
                Padding = new Thickness(1, 1, 2, 1),
                Inlines = { PrepareRun(text, _tempDisplayConfiguration.ExtraInfoFont) }
            };
        }

        /// <summary>
        /// Preparing Run for apply colouring and font
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontDef">is passed object type ExFont</param>
        /// <returns></returns>
        private Run PrepareRun(string text, ExFont fontDef)
        {
            // Each property is set only when the font defines it, so a null font or a null
            // property leaves the run inheriting from the document. The nullable values are
            // unwrapped by casts only after their null checks.
            var run = new Run(text);
            if(fontDef != null && !string.IsNullOrEmpty(fontDef.FontName))
                run.FontFamily = new FontFamily(fontDef.FontName);
            if (fontDef != null && fontDef.BacgroundColour != null)
                run.Background = new SolidColorBrush((Color)fontDef.BacgroundColour);
            if (fontDef != null && fontDef.FontColour != null)
                run.Foreground = new SolidColorBrush((Color)fontDef.FontColour);
            if (fontDef != null &&fontDef.FontSize != null)
                run.FontSize = (double)fontDef.FontSize;
            if (fontDef != null && fontDef.FontWeightValue != null)
                run.FontWeight = (FontWeight)fontDef.FontWeightValue;
            if (fontDef != null && fontDef.FontStyle != null)
                run.FontStyle = (FontStyle)fontDef.FontStyle;
            return run;
        }

        /// <summary>
        /// Example: chapter 3, verse 16 and separator ":" give "3:16" followed by two spaces.
        /// </summary>
        private string MakeNumbering(int chapter, int verse, string separator)
        {
            return string.Format("{0}{1}{2}  ", chapter, separator, verse);
        }

        private void ChangeFont_Click(object sender, RoutedEventArgs e)
        {
            // Buttons are told apart by their Name, which must match one of the cases; any other
            // name changes nothing but still redraws.
            var btn = sender as Button;

            FontChooser fontDialog;
            switch (btn.Name)
            {
                case "ButtonTextFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.TextFont);
                    // A true result means the user confirmed; on cancel or close the font stays as
                    // it was. A null font is created first so the chosen values have an object to
                    // go into.
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.TextFont == null)
                            _tempDisplayConfiguration.TextFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.TextFont, fontDialog);
                    }
                    break;
                case "ButtonExtraInfoFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.ExtraInfoFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.ExtraInfoFont == null)
                            _tempDisplayConfiguration.ExtraInfoFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.ExtraInfoFont, fontDialog);
                    }
                    break;
                case "ButtonHeaderFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.HeaderFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.HeaderFont == null)
                            _tempDisplayConfiguration.HeaderFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.HeaderFont, fontDialog);
                    }
                    break;
                case "ButtonNumberingFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.NumberingFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.NumberingFont == null)
                            _tempDisplayConfiguration.NumberingFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.NumberingFont, fontDialog);
                    }
                    break;
                case "ButtonVersionFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.TranslationFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.TranslationFont == null)
                            _tempDisplayConfiguration.TranslationFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.TranslationFont, fontDialog);
                    }
                    break;
                case "ButtonSelectionFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.SelectedVerseFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.SelectedVerseFont == null)
                            _tempDisplayConfiguration.SelectedVerseFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.SelectedVerseFont, fontDialog);
                    }
                    break;
                case "ButtonJesusWordsFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.JesusWordFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.JesusWordFont == null)
                            _tempDisplayConfiguration.JesusWordFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.JesusWordFont, fontDialog);
                    }
                    break;
                case "ButtonMidTextTitleFont":
                    fontDialog = SetValuesForFontDialog(_tempDisplayConfiguration.MidTextTitleFont);
                    if (fontDialog.ShowDialog() == true)
                    {
                        if (_tempDisplayConfiguration.MidTextTitleFont == null)
                            _tempDisplayConfiguration.MidTextTitleFont = new ExFont();
                        GetFontDialogValues(_tempDisplayConfiguration.MidTextTitleFont, fontDialog);
                    }
                    break;
            }
            // Redraws after every click, whether or not a font changed; only the working copy is
            // affected until Accept or Apply.
            ShowPreview();
            return;
        }

        #region Font Methods

        /// <summary>
        /// Overwrites five properties with the dialog's choices. BacgroundColour is not set here,
        /// so a background already in the configuration stays.
        /// </summary>
        private void GetFontDialogValues(ExFont exFont, FontChooser fontDialog)
        {
            exFont.FontSize = fontDialog.SelectedFontSize;
            exFont.FontName = fontDialog.SelectedFontFamily.Source;
            exFont.FontWeightValue = fontDialog.SelectedFontWeight;
            exFont.FontColour = fontDialog.SelectedColor;
            exFont.FontStyle = fontDialog.SelectedFontStyle;
        }

        /// <summary>
        /// The dialog is owned by the window holding this control, so it stays above that window.
        /// Only properties the font defines override the dialog's own defaults, and a null font
        /// leaves all of them.
        /// </summary>
        private FontChooser SetValuesForFontDialog(ExFont exFont)
        {
            var fontDialog = new FontChooser { Owner = Window.GetWindow(this) };
            if (exFont != null)
            {
                if (exFont.FontSize != null)
                {
                    fontDialog.SelectedFontSize = (double)exFont.FontSize;
                }
                if (!string.IsNullOrEmpty(exFont.FontName))
                {
                    fontDialog.SelectedFontFamily = new FontFamily(exFont.FontName);
                }
                if (exFont.FontWeightValue != null)
                {
                    fontDialog.SelectedFontWeight = (FontWeight)exFont.FontWeightValue;
                }
                if (exFont.FontColour != null)
                {
                    fontDialog.SelectedColor = (Color)exFont.FontColour;
                }
                if (exFont.FontStyle != null)
                {
                    fontDialog.SelectedFontStyle = (FontStyle)exFont.FontStyle;
                }
            }
            return fontDialog;
        }


        #endregion
    }

    /// <summary>
    /// A plain pair of settable strings: an entry and its explanation.
    /// </summary>
    internal class ChangedEntry
    {
        public string Entry { get; set; }
        public string EntryExplanation { get; set; }
    }
}
