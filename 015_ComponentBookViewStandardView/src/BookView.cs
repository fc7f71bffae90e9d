/*
 * Displays one chapter of a book in a rich-text view and plugs that view into the host as a
 * module, with a toolbar button and Save, Copy and Print commands. Display requests enter through
 * ShowBookText and go into a queue. A worker thread hands the draining loop to the UI dispatcher,
 * where ProcessTask rebuilds the whole flow document from the chapter's text items using the fonts
 * in DisplayConfiguration. After each rebuild, two background-priority dispatcher passes search
 * the plain text with regular expressions: one restyles quoted passages according to the type of
 * run they start in, and the other highlights matches of the request's selection pattern. Runs
 * carry their ChapterText in Tag, which the quote pass and the context menu read back to learn
 * what kind of text lies at a position.
 */
namespace Component.BookView.StandardView
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Bible.Common;
    using Bible.Common.Actions;
    using Bible.Controls.RTFtools;
    using Bible.Module.Common;
    using Bible.Module.Common.Plugin;
    using Bible.Module.Common.Plugin.CommonCommands;
    using Bible.Module.Common.Plugin.Commands;
    using Component.BookView.ViewPlugin;
    using Microsoft.Win32;
    using Component.BookView.Objects;
    using Bible.Controls;

    /// <summary>
    /// Interaction logic for BookView.xaml
    /// </summary>
    public partial class BookView : BookViewBase, IPluginInfo, ISupportedCommonCommands
    {
        private const int LINENOWRAPWIDTH = 2000;
        /// <summary>
        /// Unique name given to the toolbar button built in ActivatingButton; unlike Header and
        /// ToolTip, it does not come from the resources.
        /// </summary>
        private const string INTERLINEAR_BUTTON_NAME = "btnStandardView";

        /// <summary>
        /// Created on the first read of ActivatingButton and returned unchanged on every later
        /// read.
        /// </summary>
        private CommandToolItem _viewPanelShowHide;
        /// <summary>
        /// The request currently shown. ProcessTask sets it and _viewDisplayArgs to the same
        /// object, OnRefreshView queues it again, and the context menu reads its book location.
        /// </summary>
        private ViewDisplayArguments _viewDisplayArguments;
        /// <summary>
        /// Built on the first read of CommonCommands and reused afterwards.
        /// </summary>
        private Collection<SupportedCommand> _commonCommands;
        private ViewDisplayArguments _viewDisplayArgs;

        /// <summary>
        /// Gets ModuleName.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return Properties.Resources.ComponentViewName;
            }
        }

        /// <summary>
        /// Gets ModuleVersion.
        /// </summary>
        public string ModuleVersion
        {
            get
            {
                // Reports the version of the assembly that contains the runtime type, read through
                // reflection on each call.
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets Author.
        /// </summary>
        public string Author
        {
            get
            {
                return Properties.Resources.ModuleAuthor;
            }
        }

        /// <summary>
        /// Gets Description.
        /// </summary>
        public string Description
        {
            get
            {
                return Properties.Resources.ModuleDescription;
            }
        }

        /// <summary>
        /// Gets ModuleImage.
        /// </summary>
        public BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.BookView16);
            }
        }

        /// <summary>
        /// Gets ModuleImageBig.
        /// </summary>
        public BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.BookView32);
            }
        }

        /// <summary>
        /// Gets LoadSequence.
        /// </summary>
        public int LoadSequence
        {
            get
            {
                return 110;
            }
        }

        /// <summary>
        /// Gets ActivatingButton.
        /// </summary>
        public override CommandToolItem ActivatingButton
        {
            get
            {
                // Built once on first access, so every caller receives the same button object
                // rather than a fresh copy.
                if (this._viewPanelShowHide == null)
                {
                    this._viewPanelShowHide = new CommandToolItem();
                    this._viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition();
                    this._viewPanelShowHide.DynamicButtonDescription.Width = 50;
                    this._viewPanelShowHide.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    this._viewPanelShowHide.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.Either;
                    this._viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
                    this._viewPanelShowHide.DynamicButtonDescription.Header = Properties.Resources.ComponentViewName;
                    this._viewPanelShowHide.ToolTip = Properties.Resources.ComponentViewName;
                    this._viewPanelShowHide.DynamicButtonDescription.UniqueName = BookView.INTERLINEAR_BUTTON_NAME;
                    // Each image's Source is set between BeginInit and EndInit, so the image is
                    // initialised in one step.
                    this._viewPanelShowHide.DynamicButtonDescription.Image = new Image();
                    this._viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
                    this._viewPanelShowHide.DynamicButtonDescription.Image.Source = Bible.Common.CommonFunctions.GetImage(Properties.Resources.BookView16);
                    this._viewPanelShowHide.DynamicButtonDescription.Image.EndInit();
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage = new Image();
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = Bible.Common.CommonFunctions.GetImage(Properties.Resources.BookView32);
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
                }

                return this._viewPanelShowHide;
            }
        }

        /// <summary>
        /// Raw text formatting event
        /// </summary>
        private ManualResetEvent _textFormattingSync = new ManualResetEvent(true);

        /// <summary>
        /// Quote text formatting
        /// </summary>
        private ManualResetEvent _textQuoteFormattingSync = new ManualResetEvent(true);

        /// <summary>
        /// Get or sets CommonCommands.
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                // The list is built once. Copy is bound directly to the rich-text box's Copy
                // method, so the first read must happen after InitializeComponent has created
                // _rtfBookView.
                if (this._commonCommands == null)
                {
                    this._commonCommands = new Collection<SupportedCommand>();
                    SupportedCommand newCommand = new SupportedCommand();
                    newCommand.SupportedCommandType = CommandType.Save;
                    // All three commands share QueryEnableCommmand, so they are enabled and
                    // disabled together.
                    newCommand.QueryEnableCommmand = this.QueryEnableCommmand;
                    newCommand.ExecuteCommand = this.SaveCallbackFunction;
                    this._commonCommands.Add(newCommand);

                    SupportedCommand newCommand2 = new SupportedCommand();
                    newCommand2.SupportedCommandType = CommandType.Copy;
                    newCommand2.QueryEnableCommmand = this.QueryEnableCommmand;
                    newCommand2.ExecuteCommand = this._rtfBookView.Copy;
                    this._commonCommands.Add(newCommand2);

                    SupportedCommand newCommand3 = new SupportedCommand();
                    newCommand3.SupportedCommandType = CommandType.Print;
                    newCommand3.QueryEnableCommmand = this.QueryEnableCommmand;
                    newCommand3.ExecuteCommand = this.PrintCallbackFunction;
                    this._commonCommands.Add(newCommand3);
                }

                return this._commonCommands;
            }
        }

        /// <summary>
        /// Request queue
        /// </summary>
        private SyncQueue<ViewDisplayArguments> requestQueue = new SyncQueue<ViewDisplayArguments>();

        /// <summary>
        /// Lock object
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// New thread
        /// </summary>
        private Thread newThread = null;

        /// <summary>
        /// Initializes a new instance of the BookView class.
        /// </summary>
        public BookView()
        {
            // Loads the XAML, which creates _rtfBookView, the control that almost every other
            // member here works on.
            this.InitializeComponent();
        }

        /// <summary>
        /// Refreshes View
        /// </summary>
        public override void OnRefreshView()
        {
            // Re-displays the last request by queueing it again. Before any request has been shown
            // the field is null, and ShowBookText ignores the call.
            this.ShowBookText(this._viewDisplayArguments);
        }

        private void ScrollToverse(Source.BookData.ChapterText paragraphToShow)
        {
            this._rtfBookView.ScrollToVerticalOffset(0);
            int i = 0;
            foreach (Block block in this._rtfBookView.Document.Blocks)
            {
                i++;
                Paragraph paragraph = block as Paragraph;
                if (paragraph != null)
                {
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        Run run = inline as Run;
                        if (run != null)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows Book Text
        /// </summary>
        /// <param name="viewDisplayArgs">Display arguments</param>
        public override void ShowBookText(ViewDisplayArguments viewDisplayArgs)
        {
            // A null request is dropped without touching the queue or the view.
            if (viewDisplayArgs == null)
            {
                return;
            }

            // The request is queued before any thread is started, so a new worker's first Count
            // check already sees it.
            this.requestQueue.Enqueue(viewDisplayArgs);

            // A new worker is started only when none is draining the queue. Requests that arrive
            // while a worker is running are left to its loop.
            if (this.newThread == null || !this.newThread.IsAlive)
            {
                // The worker thread does no document work itself: ProcessTask marshals its loop to
                // the UI thread and blocks in Dispatcher.Invoke until the loop ends.
                ThreadStart newThreadD = new ThreadStart(this.ProcessTask);
                this.newThread = new Thread(newThreadD);
                this.newThread.Start();
            }
        }

        /// <summary>
        /// Processes viewdisplayargs task
        /// </summary>
        public void ProcessTask()
        {
            // The whole loop runs on the UI thread because it creates and edits WPF document
            // elements belonging to _rtfBookView. Each request rebuilds the document from scratch,
            // so when several are queued they are rendered in turn and the last one stays on
            // screen.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
            {
                while (this.requestQueue.Count > 0)
                {
                    // Count was checked just above, so an item is waiting to be taken.
                    ViewDisplayArguments viewArg = this.requestQueue.Dequeue(-1);

                    try
                    {
                        this._viewDisplayArguments = viewArg;
                        this._viewDisplayArgs = viewArg;
                        // BeginInit is paired with EndInit in the finally block, so the box leaves
                        // initialisation mode even when building the document throws.
                        this._rtfBookView.BeginInit();
                        this._rtfBookView.Margin = new Thickness(2.0);
                        // A fresh document replaces the previous one, discarding its runs along
                        // with any formatting the earlier quote and selection passes applied.
                        this._rtfBookView.Document = new EnabledFlowDocument();
                        this._rtfBookView.Document.Blocks.Clear();

                        // The author and title header is added only when the location exists and
                        // reports itself valid.
                        if (this._viewDisplayArgs.TheBookLocation != null && this._viewDisplayArgs.TheBookLocation.IsValid())
                        {
                            Paragraph titleParagraph1 = new Paragraph();
                            titleParagraph1.Name = "headerParagraph";
                            titleParagraph1.Margin = new System.Windows.Thickness(0, 2, 0, 10);

                            Source.BookData.ChapterText tttt2 = new Source.BookData.ChapterText();
                            // The header reads authors, a spaced dash, then title; for example,
                            // authors "A. Writer" and title "Sermons" give "A. Writer - Sermons".
                            tttt2.Text = string.Format("{0} - {1}", this._viewDisplayArgs.TheBookLocation.GetBookInfo().Authors, this._viewDisplayArgs.TheBookLocation.GetBookInfo().Title);
                            tttt2.Type = Source.BookData.BookTextType.ChapterHeader;
                            Run runHeader = this.PrepareRun(tttt2.Text, this.DisplayConfiguration.ChapterHeaderFont);
                            // The tag marks this run as a chapter header, which the quote pass
                            // reads to leave any quotes in it unstyled.
                            runHeader.Tag = tttt2;
                            titleParagraph1.Inlines.Add(runHeader);
                            this._rtfBookView.Document.Blocks.Add(titleParagraph1);
                        }

                        Paragraph titleParagraph = new Paragraph();
                        titleParagraph.Name = "titleParagraph";
                        titleParagraph.Margin = new System.Windows.Thickness(0, 2, 0, 15);

                        // The chapter title paragraph; its run is tagged ChapterTitle, so quotes
                        // inside it later receive only the quote background.
                        Source.BookData.ChapterText tttt = new Source.BookData.ChapterText();
                        tttt.Text = this._viewDisplayArgs.TheBookLocation.GetBookChapter().Title;
                        tttt.Type = Source.BookData.BookTextType.ChapterTitle;
                        Run run1 = this.PrepareRun(tttt.Text, this.DisplayConfiguration.ChapterTitleFont);
                        run1.Tag = tttt;
                        titleParagraph.Inlines.Add(run1);
                        this._rtfBookView.Document.Blocks.Add(titleParagraph);

                        bool found = false;
                        // Each text item gets its own paragraph. The item's Type selects the font
                        // and, for the title types, extra vertical padding.
                        foreach (Source.BookData.ChapterText chapterText in this._viewDisplayArgs.TheBookLocation.GetBookChapter().TextItems)
                        {
                            Paragraph paragraph = new Paragraph();
                            paragraph.Name = "textParagraph";
                            paragraph.Margin = new System.Windows.Thickness(0, 2, 0, 2);
                            paragraph.Padding = new System.Windows.Thickness(0, 3, 0, 3);
                            Run run = null;
                            switch (chapterText.Type)
                            {
                                case Source.BookData.BookTextType.ChapterFooter:
                                    run = this.PrepareRun(chapterText.Text, this.DisplayConfiguration.ChapterFooterFont);
                                    break;
                                case Source.BookData.BookTextType.ChapterHeader:
                                    run = this.PrepareRun(chapterText.Text, this.DisplayConfiguration.ChapterHeaderFont);
                                    break;
                                case Source.BookData.BookTextType.ChapterTitle:
                                    run = this.PrepareRun(chapterText.Text, this.DisplayConfiguration.ChapterTitleFont);
                                    paragraph.Padding = new System.Windows.Thickness(0, 10, 0, 10);
                                    break;

                                case Source.BookData.BookTextType.InfoText:
                                    run = this.PrepareRun(chapterText.Text, this.DisplayConfiguration.ChapterInfoTextFont);
                                    break;

                                case Source.BookData.BookTextType.ParagraphTitleLevel1:
                                    run = this.PrepareRun(chapterText.Text, this.DisplayConfiguration.ParagraphTitleLevel1Font);
                                    paragraph.Padding = new System.Windows.Thickness(0, 10, 0, 5);
                                    break;

                                case Source.BookData.BookTextType.ParagraphTitleLevel2:
                                    run = this.PrepareRun(chapterText.Text, this.DisplayConfiguration.ParagraphTitleLevel2Font);
                                    paragraph.Padding = new System.Windows.Thickness(0, 7, 0, 5);
                                    break;

                                // Any other type is treated as body text, and a space is appended
                                // to its text before the run is built.
                                default:
                                    if (found)
                                    {
                                        run = this.PrepareRun(chapterText.Text + " ", this.DisplayConfiguration.SelectedTextFont);
                                    }
                                    else
                                    {
                                        run = this.PrepareRun(chapterText.Text + " ", this.DisplayConfiguration.StandardTextFont);
                                    }

                                    break;
                            }

                            // Every case above assigns run, so each item ends up as a run tagged
                            // with its ChapterText inside its own paragraph.
                            if (run != null)
                            {
                                run.Tag = chapterText;
                                paragraph.Inlines.Add(run);
                            }

                            this._rtfBookView.Document.Blocks.Add(paragraph);
                        }

                        this.ApplyQuoteTextFormatting();

                        Paragraph paragraph1;
                        Source.BookData.ChapterText ttt;
                        Run run2;

                        paragraph1 = new Paragraph();
                        paragraph1.Margin = new System.Windows.Thickness(0, 10, 0, 10);
                        ttt = new Source.BookData.ChapterText();
                        ttt.Text = this._viewDisplayArgs.TheBookLocation.GetBookInfo().Copyright;
                        ttt.Type = Source.BookData.BookTextType.ChapterFooter;

                        run2 = this.PrepareRun(ttt.Text, this.DisplayConfiguration.ChapterFooterFont);
                        run2.Tag = ttt;
                        paragraph1.Inlines.Add(run2);
                        this._rtfBookView.Document.Blocks.Add(paragraph1);

                        // Queued after the quote pass at the same priority, so it runs later, and
                        // its highlight background is laid over any quote background on the same
                        // text.
                        this.ApplyTextSelection(this._viewDisplayArgs.RegExTextSelection, this._viewDisplayArgs.RegExSelectionCaseSensitive);
                        // Runs synchronously, before either queued formatting pass gets its turn.
                        this._rtfBookView.ApplyBibleReferenceLinks();
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported through the messenger, and the loop goes on to the
                        // next queued request.
                        MessengerInfoMessage.SendExceptionMessage(this, ex);
                    }
                    finally
                    {
                        this._rtfBookView.EndInit();
                    }
                }
                // Cleared on the UI thread once the queue is drained, so a request that arrives
                // before this worker thread has exited starts a new worker.
                this.newThread = null;
            }));
        }

        /// <summary>
        /// Highlights each non-empty match of the request's pattern in the current document. The
        /// work is queued at Background priority so it runs after the rebuild; a null or empty
        /// pattern queues nothing at all. Match offsets come from the plain text returned by
        /// GetText and are mapped back to document ranges with GetTextSelection.
        /// </summary>
        private void ApplyTextSelection(string regExString, bool selCaseSensitive)
        {
            if (!string.IsNullOrEmpty(regExString))
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    try
                    {
                        // The event starts signalled. Each pass waits at most 10 seconds for it,
                        // resets it while it reads and formats, and the finally block sets it
                        // again even if building the regex throws.
                        _textFormattingSync.WaitOne(10000);
                        _textFormattingSync.Reset();

                        string text = this._rtfBookView.GetText();
                        RegexOptions options = RegexOptions.Compiled;

                        if (!selCaseSensitive)
                        {
                            // Matching ignores case unless the request asks for case-sensitive
                            // selection.
                            options = options | RegexOptions.IgnoreCase;
                        }

                        Regex regex = new Regex(regExString, options);
                        MatchCollection matches = regex.Matches(text);

                        foreach (Match match in matches)
                        {
                            // Zero-length matches are skipped because they cover no text to
                            // colour; for example, a pattern such as "x*" matches empty strings
                            // throughout text that contains no x.
                            if (match.Length > 0)
                            {
                                System.Windows.Documents.TextRange textRange1 = this._rtfBookView.GetTextSelection(match.Index, match.Length);
                                // The highlight is applied only when a quote font is configured,
                                // and it then uses SelectionColour rather than any colour of the
                                // quote font.
                                if (this.DisplayConfiguration.QuoteFont != null)
                                {
                                    textRange1.ApplyPropertyValue(TextBlock.BackgroundProperty, new SolidColorBrush(this.DisplayConfiguration.SelectionColour));
                                }
                            }
                        }
                    }
                    finally
                    {
                        _textFormattingSync.Set();
                    }
                }));
            }
        }

        /// <summary>
        /// Restyles quoted passages found in the document's plain text, on the dispatcher at
        /// Background priority so it runs after the rebuild. How much of the quote font is applied
        /// depends on the type of the run the quote starts in, read from that run's ChapterText
        /// tag.
        /// </summary>
        private void ApplyQuoteTextFormatting()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // Uses the same wait, reset and set guard as the selection pass, but with its
                    // own event, so the two passes never wait on each other's signal.
                    _textQuoteFormattingSync.WaitOne(10000);
                    _textQuoteFormattingSync.Reset();

                    string text = this._rtfBookView.GetText();

                    // A match starts at a straight or typographic opening quote and takes any one
                    // character. It then takes characters that are neither quote marks nor
                    // backslashes, where a backslash lets the next character through, up to a
                    // closing quote, and finally one more character. For example, in: He said "go
                    // now" today, the match is "go now" plus the following space.
                    Regex regex = new Regex(@"[""“„].[^""“”„\\]*(?:\\.[^""“”„\\]*)*[""“”].", RegexOptions.Compiled | RegexOptions.Multiline);

                    MatchCollection matches = regex.Matches(text);

                    foreach (Match match in matches)
                    {
                        System.Windows.Documents.TextRange textRange1 = this._rtfBookView.GetTextSelection(match.Index, match.Length);
                        // The element just after the range start is taken as the run holding the
                        // quote; if there is none, the first inline of the paragraph at the start
                        // is used instead.
                        object cont = textRange1.Start.GetAdjacentElement(LogicalDirection.Forward);
                        if (cont == null)
                        {
                            cont = textRange1.Start.Paragraph.Inlines.FirstInline;
                        }

                        Run run = cont as Run;

                        if (run != null)
                        {
                            Source.BookData.ChapterText currChapText = run.Tag as Source.BookData.ChapterText;
                            if (currChapText != null)
                            {
                                // Titles get only the quote background, info text gets background
                                // and weight, chapter headers and footers get nothing, and body
                                // text gets the full quote font.
                                switch (currChapText.Type)
                                {
                                    case Source.BookData.BookTextType.ChapterTitle:
                                    case Source.BookData.BookTextType.ParagraphTitleLevel1:
                                    case Source.BookData.BookTextType.ParagraphTitleLevel2:
                                        if (this.DisplayConfiguration.QuoteFont != null && this.DisplayConfiguration.QuoteFont.BacgroundColour != null)
                                        {
                                            textRange1.ApplyPropertyValue(TextBlock.BackgroundProperty, new SolidColorBrush(this.DisplayConfiguration.QuoteFont.BacgroundColour.Value));
                                        }

                                        continue;

                                    case Source.BookData.BookTextType.InfoText:
                                        if (this.DisplayConfiguration.QuoteFont != null && this.DisplayConfiguration.QuoteFont.BacgroundColour != null)
                                        {
                                            textRange1.ApplyPropertyValue(TextBlock.BackgroundProperty, new SolidColorBrush(this.DisplayConfiguration.QuoteFont.BacgroundColour.Value));
                                        }

                                        if (this.DisplayConfiguration.QuoteFont != null && this.DisplayConfiguration.QuoteFont.FontWeightValue != null)
                                        {
                                            textRange1.ApplyPropertyValue(TextBlock.FontWeightProperty, this.DisplayConfiguration.QuoteFont.FontWeightValue);
                                        }

                                        continue;

                                    case Source.BookData.BookTextType.ChapterHeader:
                                    case Source.BookData.BookTextType.ChapterFooter:
                                        continue;

                                    default:
                                        this.ApplyQuoteFullConfiguration(textRange1);
                                        break;
                                }
                            }
                            else
                            {
                                // Runs with no ChapterText tag, and positions whose element is not
                                // a Run, receive the full quote font.
                                this.ApplyQuoteFullConfiguration(textRange1);
                            }
                        }
                        else
                        {
                            this.ApplyQuoteFullConfiguration(textRange1);
                        }
                    }
                }
                finally
                {
                    _textQuoteFormattingSync.Set();
                }
            }));
        }

        /// <summary>
        /// Applies each quote-font property that is set to the range, one property at a time.
        /// Properties left null keep the run's own value, and nothing happens when no quote font is
        /// configured.
        /// </summary>
        private void ApplyQuoteFullConfiguration(System.Windows.Documents.TextRange textRange)
        {
            if (this.DisplayConfiguration.QuoteFont != null)
            {
                if (this.DisplayConfiguration.QuoteFont.FontName != null)
                {
                    textRange.ApplyPropertyValue(TextBlock.FontFamilyProperty, this.DisplayConfiguration.QuoteFont.FontName);
                }

                if (this.DisplayConfiguration.QuoteFont.FontWeightValue != null)
                {
                    textRange.ApplyPropertyValue(TextBlock.FontWeightProperty, this.DisplayConfiguration.QuoteFont.FontWeightValue);
                }

                if (this.DisplayConfiguration.QuoteFont.FontStyle != null)
                {
                    textRange.ApplyPropertyValue(TextBlock.FontStyleProperty, this.DisplayConfiguration.QuoteFont.FontStyle);
                }

                if (this.DisplayConfiguration.QuoteFont.FontSize != null)
                {
                    textRange.ApplyPropertyValue(TextBlock.FontSizeProperty, this.DisplayConfiguration.QuoteFont.FontSize);
                }

                if (this.DisplayConfiguration.QuoteFont.BacgroundColour != null)
                {
                    textRange.ApplyPropertyValue(TextBlock.BackgroundProperty, new SolidColorBrush(this.DisplayConfiguration.QuoteFont.BacgroundColour.Value));
                }

                if (this.DisplayConfiguration.QuoteFont.FontColour != null)
                {
                    textRange.ApplyPropertyValue(TextBlock.ForegroundProperty, new SolidColorBrush(this.DisplayConfiguration.QuoteFont.FontColour.Value));
                }
            }
        }

        /// <summary>
        /// Counts the newline characters at indices below end. For the five-character text a,
        /// newline, b, newline, c with end 3, the newline at index 1 is counted and the one at
        /// index 3 is not, so the result is 1.
        /// </summary>
        private int FindNumberOfNewLinesBefore(string text, int end)
        {
            int linesBefore = 0;
            int newlines = text.IndexOf('\n');
            while (newlines != -1 && newlines < end)
            {
                newlines = text.IndexOf('\n', newlines + 1);
                linesBefore++;
            }

            return linesBefore;
        }

        /// <summary>
        /// Go to certain point in text
        /// </summary>
        /// <param name="start">Starting position</param>
        /// <param name="x">Number of characters to traverse</param>
        /// <returns>Return resultant text pointer</returns>
        public TextPointer GoToPoint(TextPointer start, int x)
        {
            // Walks forward one symbol at a time and counts only the positions whose preceding
            // symbol is text or nothing, so element boundaries are stepped over without being
            // counted. If x is zero or less, start is returned unchanged. If the document ends
            // before x positions are counted, the last reachable position is returned. The '|'
            // operator evaluates both context checks.
            TextPointer nav = start;
            for (int i = 0; i < x; nav = nav.GetPositionAtOffset(1, LogicalDirection.Forward))
            {
                if (nav.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.Text |
                    nav.GetPointerContext(LogicalDirection.Backward) == TextPointerContext.None)
                {
                    i++;
                }

                if (nav.GetPositionAtOffset(1, LogicalDirection.Forward) == null)
                {
                    return nav;
                }
            }

            return nav;
        }

        /// <summary>
        /// Builds a run holding the text and copies each property that fontDef sets onto it. A null
        /// fontDef, or any property left unset, leaves that part of the run's styling to the
        /// document.
        /// </summary>
        private Run PrepareRun(string text, ExFont fontDef)
        {
            Run run = new Run(text);
            run.Name = "run";

            if (fontDef != null && !string.IsNullOrEmpty(fontDef.FontName))
            {
                run.FontFamily = new System.Windows.Media.FontFamily(fontDef.FontName);
            }

            if (fontDef != null && fontDef.BacgroundColour.HasValue)
            {
                run.Background = new SolidColorBrush(fontDef.BacgroundColour.Value);
            }

            if (fontDef != null && fontDef.FontColour.HasValue)
            {
                run.Foreground = new SolidColorBrush(fontDef.FontColour.Value);
            }

            if (fontDef != null && fontDef.FontSize.HasValue)
            {
                run.FontSize = fontDef.FontSize.Value;
            }

            if (fontDef != null && fontDef.FontWeightValue.HasValue)
            {
                run.FontWeight = fontDef.FontWeightValue.Value;
            }

            if (fontDef != null && fontDef.FontStyle.HasValue)
            {
                run.FontStyle = fontDef.FontStyle.Value;
            }

            return run;
        }

        private void _rtfBookView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only selections under 100 characters are opened as a String document. An empty
            // selection also passes this check.
            if (this._rtfBookView.Selection.Text.Length < 100)
            {
                MessengerOpenDocument.Open(this, new OpenDocumentEventArgs(this._rtfBookView.Selection.Text, this.ModuleName, DocumentType.String, this._rtfBookView.Selection.Text, this.ModuleImage, null, false, null));
            }

            return;
        }

        #region Common commands

        /// <summary>
        /// Writes the rich-text box's content, as the RTF text returned by GetRtf, to the file the
        /// user picks. Nothing is written unless the dialog returns true.
        /// </summary>
        private void SaveCallbackFunction()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = Properties.Resources.SaveBookTextDialogTitle;
            // FilterIndex 1 preselects the first filter entry in the resource filter string.
            sfd.Filter = Properties.Resources.SaveBookTexFilter;
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == true)
            {
                Stream ss = sfd.OpenFile();
                using (StreamWriter sw = new StreamWriter(ss))
                {
                    sw.Write(this._rtfBookView.GetRtf());
                    sw.Close();
                }

                ss.Close();
            }
        }

        private void PrintCallbackFunction()
        {
            this._rtfBookView.SendContentToPrinter();
        }

        /// <summary>
        /// Save, Copy and Print are enabled exactly when the rich-text box exists and is enabled.
        /// Any other command type, or a missing box, yields false.
        /// </summary>
        private bool QueryEnableCommmand(CommandType type)
        {
            if (this._rtfBookView != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.Copy:
                    case CommandType.Print:
                        return this._rtfBookView.IsEnabled;

                    default:
                        return false;
                }
            }

            return false;
        }

        #endregion Common commands

        private void _rtfBookView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Keeps the first three menu items and removes everything after them, so extension
            // commands added on an earlier opening do not accumulate.
            while (this._rtfBookView.ContextMenu.Items.Count > 3)
            {
                this._rtfBookView.ContextMenu.Items.RemoveAt(this._rtfBookView.ContextMenu.Items.Count - 1);
            }

            string textToFind = null;
            string language = string.Empty;
            Source.BookData.BookInfo bookInfo = null;
            object searchResult = null;
            String selectingText = null;
            Bible.Common.Actions.DocumentType searchResultType = DocumentType.BookElement;
            System.Windows.Documents.TextSelection textSelection = this._rtfBookView.Selection;

            // First choice is the run under the caret. If its Tag is a ChapterText whose chapter
            // and book are known, that text item becomes the subject, passed as a BookElement with
            // the book's language.
            if (this._rtfBookView.CaretPosition.Parent != null)
            {
                Run run = this._rtfBookView.CaretPosition.Parent as Run;

                if (run != null)
                {
                    Source.BookData.ChapterText bookText = run.Tag as Source.BookData.ChapterText;

                    if (bookText != null)
                    {
                        if (bookText.ParentChapter != null && bookText.ParentChapter.ParentBook != null)
                        {
                            language = bookText.ParentChapter.ParentBook.Language;
                            bookInfo = bookText.ParentChapter.ParentBook;
                            searchResult = bookText;
                            selectingText = textSelection.Text;
                        }
                    }
                }
            }

            // Fallback: when the caret gave no subject but text is selected, the current book
            // location becomes the subject, passed as a BookReference.
            if (searchResult == null)
            {
                if (!string.IsNullOrEmpty(textSelection.Text))
                {
                    bookInfo = this._viewDisplayArguments.TheBookLocation.GetBookInfo();
                    language = bookInfo.Language;
                    searchResult = this._viewDisplayArguments.TheBookLocation;
                    searchResultType = DocumentType.BookReference;
                    selectingText = textSelection.Text;
                }
            }

            // With no subject, meaning no tagged run at the caret and no selection, the menu keeps
            // just its first three items.
            if (searchResult != null)
            {
                // textToFind is still null here, so whenever a request has been shown it is filled
                // with the readable form of the current location.
                if (string.IsNullOrEmpty(textToFind) && this._viewDisplayArguments != null)
                {
                    textToFind = this._viewDisplayArguments.TheBookLocation.GetReadableLocation(false);
                }

                ExtendCommandEventArgs extrendCommandEventArgs = new ExtendCommandEventArgs(searchResult, textToFind, selectingText, searchResultType, language, bookInfo, CommandToExtendType.ContextMenu);

                // ExtensionCommands is read back from this same arguments object after the call,
                // so whatever the messenger collected there is added to the menu.
                MessengerExtendCommand.SendExtendCommand("StandardView", extrendCommandEventArgs);

                if (extrendCommandEventArgs.ExtensionCommands != null)
                {
                    // Each returned group of commands is placed after its own separator, in the
                    // order the groups were received.
                    foreach (Collection<object> commandToAdd in extrendCommandEventArgs.ExtensionCommands)
                    {
                        Separator separator = new Separator();
                        this._rtfBookView.ContextMenu.Items.Add(separator);

                        foreach (object commandInstance in commandToAdd)
                        {
                            this._rtfBookView.ContextMenu.Items.Add(commandInstance);
                        }
                    }
                }
            }
        }
    }
}
