/*
 * Shows a randomly chosen Bible passage in a welcome panel, read from the first of the selected
 * Bibles, and lets the user open it as a document or pick another one. The constructor queues
 * GetWelcomeText at background priority, and the Next button calls it again. Each call rewrites
 * the verse text block and the hyperlink, whose Tag keeps a verse range for the click handler. The
 * click handler sends an information message and then an open-document request through the shared
 * messengers. The checkbox handler passes its state to ShowAtStartup subscribers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Component.WelcomeView.Data;
using Component.WelcomeView.Properties;
using Source.BibleData;

namespace Component.WelcomeView.DockPanels
{
    /// <summary>
    /// Interaction logic for WelcomePanelView.xaml
    /// </summary>
    public partial class WelcomePanelView : UserControl
    {
        #region Public events

        public delegate void ShowAtStartupHandler(bool show);

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomePanelView"/> class.
        /// </summary>
        public WelcomePanelView()
        {
            InitializeComponent();
            // Queued at Background priority, so the passage is read after construction finishes
            // rather than inside the constructor, once the dispatcher has done its higher-priority
            // work.
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    GetWelcomeText();
                }
            ));
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Handles a user click on the word for today
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlVerseText_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hl = sender as Hyperlink;
            if (hl != null)
            {
                if (hl.Tag != null)
                {
                    BibleInfo biInfo = BibleInfo.GetLeadingTranslation();
                    if (biInfo != null)
                    {
                        // Tag holds wt.TextRange[0] from GetWelcomeText, so a passage made of
                        // several ranges opens only its first range.
                        VerseRange verseRange =  hl.Tag as VerseRange;

                        // Send a message that we are opening the document
                        MessengerInfoMessage.SendMessage(
                            Properties.Resources.ModuleName,
                            String.Format(Properties.Resources.OpenMessageText, verseRange.ToString(false)),
                            MessageType.Information);

                        // The document starts at the range's first verse and carries a collection
                        // holding just this range; the range text is used both as the title and in
                        // the message.
                        OpenBibleDocumentEventArgs eventArgs = new OpenBibleDocumentEventArgs(
                            verseRange.VerseFrom,
                            Properties.Resources.ModuleName,
                            DocumentType.BibleVerse,
                            verseRange.ToString(false),
                            CommonFunctions.GetImage(Properties.Resources.WelcomeView16),
                            null,
                            new VerseRangeCollection { verseRange },
                            null);

                        MessengerOpenDocument.Open(Properties.Resources.ModuleName, eventArgs);
                    }

                }
            }
        }

        /// <summary>
        /// Handles the user wanting a new verse of the day
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnNext_Click(object sender, RoutedEventArgs e)
        {
            GetWelcomeText();
        }

        private void _chkDoNotShowAnyMore_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state is passed as false; with no
            // subscribers h is null and nothing is raised.
            if (h != null)
                h(_chkDoNotShowAnyMore.IsChecked == true);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Backs the ShowAtStartup event through explicit add and remove accessors, so the checkbox
        /// handler can test and invoke the delegate directly.
        /// </summary>
        private ShowAtStartupHandler h;
        public event ShowAtStartupHandler ShowAtStartup
        {
            add { h += value; }
            remove { h -= value; }
        }
        /// <summary>
        /// Gets the text for the welcome panel
        /// </summary>
        private void GetWelcomeText()
        {
            WelcomeText wt = WelcomeTextManager.GetRandomWelcomeTextLocation();
            if (wt != null && SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
            {
                Collection<BibleInfo> bibles = (Collection<BibleInfo>)SettingsBucket.DataBucket["SelectedBibles"];
                String cvs = (String)SettingsBucket.DataBucket["ChapterVerseSeparator"];
                
                // We want to use the leading translation
                if (bibles.Count > 0)
                {
                    // Each range that returns text overwrites txtWordForToday, so with several
                    // ranges only the last readable one stays; for verses "A" and "B" the text
                    // becomes "A B " followed by a newline.
                    foreach (VerseRange range in wt.TextRange)
                    {
                        Collection<VerseText> collVt = bibles[0].ReadBibleText(range);
                        if (collVt != null)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (VerseText vt in collVt)
                            {
                                sb.Append(vt.Text);
                                sb.Append(" ");
                            }
                            sb.AppendLine();
                            this.txtWordForToday.Text = sb.ToString();
                        }
                    }
                    this.hlVerseText.Inlines.Clear();
                    // The link shows the whole passage, formatted with the first Bible's book
                    // names and the chapter-verse separator from the settings.
                    this.hlVerseText.Inlines.Add(new Run(wt.TextRange.ToString(bibles[0].BibleBooks, false, cvs)));
                    this.hlVerseText.Tag = wt.TextRange[0];
                }
            }
            else
            {
                // No passage or a missing SelectedBibles key clears the panel; an empty collection
                // leaves the previous passage in place.
                this.txtWordForToday.Text = "";
                this.hlVerseText.Inlines.Clear();
            }
        }

        #endregion
    }
}
