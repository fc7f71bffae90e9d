/*
 * Connects a rich-text editor to a docking host as a plugin: it supplies plugin metadata, adds an
 * edit entry to context menus for Bible verses, book passages and strings, and provides Save, Save
 * As, Print and New commands. The static MessengerExtendCommand.Results event reaches
 * MessengerExtendCommand_Results, which records the request in _documentToBeEdited and adds a menu
 * item. Clicking that item builds text from the recorded document and appends it to
 * _currentEditor, first creating an editor panel through DockPanelShowHide if none exists.
 * _currentEditor is the shared target of saving, printing and appending. It is set when a panel is
 * created, when a visible editor becomes active, and briefly while a window closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Controls;
using Bible.Module.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.CommonCommands;
using Bible.Module.Common.Plugin.Commands;
using Source.BibleData;
using Source.BookData;
using Component.TextEditor.Properties;

namespace Component.TextEditor
{
    /// <summary>
    /// Acts as both the dock-panel proxy and the command provider, so every command and menu action
    /// goes through the same _currentEditor field.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISupportedCommonCommands
    {
        /// <summary>
        /// Name under which each created editor panel is registered with the host.
        /// </summary>
        private const string EDITOR_PANEL_NAME = "editorContainer";
        private const string EDITOR_BUTTON_NEW_VIEW = "buttonNewView";


        /// <summary>
        /// Filled in lazily by CreateToolStrips on first read of ToolStrips.
        /// </summary>
        private Collection<CommandStrip> _toolStrips;

        /// <summary>
        /// Built once, on the first read of CommonCommands.
        /// </summary>
        private Collection<SupportedCommand> _commonCommands;

        /// <summary>
        /// Raised only by CreateOrShowHideView to ask the host to create and show an editor panel;
        /// with no subscriber, no editor is created.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
        

        /// <summary>
        /// Editor that receives appended text and that Save, Save As and Print act on; it stays
        /// null until a panel is created or a visible editor is activated.
        /// </summary>
        private BibleRichTextBox _currentEditor;
        /// <summary>
        /// Most recent context-menu request accepted by MessengerExtendCommand_Results; each new
        /// accepted request overwrites it, and menuItem_Click reads whatever it holds when the
        /// click happens.
        /// </summary>
        private ExtendCommandEventArgs _documentToBeEdited;

        #region IPluginModule Members

        public string ModuleName { get { return Resources.ModuleName; } }
        /// <summary>
        /// Reports the version of the assembly that contains this class.
        /// </summary>
        public string ModuleVersion { get { return GetType().Assembly.GetName().Version.ToString(); } }
        public string Author { get { return Resources.ModuleAuthor; } }
        public string Description { get { return Resources.ModuleDescription; } }

        public BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Resources.Edit16); } }
        public BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Resources.Edit32); } }

        public int LoadSequence { get { return 1400; } }

        private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
        {
            // Opens a fresh visible editor panel, which also becomes the current editor.
            CreateOrShowHideView(true);

        }

        #endregion

        #region CommandHandling

        
        /// <summary>
        /// The host sees an empty collection, because CreateToolStrips adds no strips.
        /// </summary>
        public Collection<CommandStrip> ToolStrips
        {
            get
            {
                if (_toolStrips == null)
                {
                    CreateToolStrips();
                }
                return _toolStrips;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to the static messenger when the proxy is constructed, so context-menu
        /// requests are handled from creation on.
        /// </summary>
        public ModuleProxy()
        {
            MessengerExtendCommand.Results += MessengerExtendCommand_Results;
        }
        #endregion

        #region IPluginProxy Members

        public void Initialize(PluginInitData initData)
        {
            
        }

        /// <summary>
        /// Saves through SaveContent(false), so a current editor without a file name makes a save
        /// dialog appear while the application closes.
        /// </summary>
        public void Closing()
        {
            SaveDocumentChanges();
        }
        /// <summary>
        /// Points _currentEditor at the closing window only for the duration of the save, so the
        /// closing editor's content is saved, not the active one. Example: if A is current and B
        /// closes, B is saved and A stays current; if A itself closes, A is saved and the field
        /// becomes null. A window that is not a BibleRichTextBox leaves the field null during the
        /// save, so SaveContent returns without writing.
        /// </summary>
        public override void WindowClosing(Control window)
        {
            BibleRichTextBox current = _currentEditor;
            _currentEditor = window as BibleRichTextBox;
            SaveDocumentChanges();
            // Another editor that was current stays so.
            _currentEditor = (current == window) ? null : current;
        }
        #endregion

        #region Edit methods

        public override void RequestShowPanels()
        {
            //Only show if called via bible verse selection mechanism
        }

        /// <summary>
        /// Each call with a subscriber creates a new editor and makes it current, whatever
        /// makeVisible is; earlier editors stay open but get no further appends until they are
        /// activated again.
        /// </summary>
        private void CreateOrShowHideView(bool makeVisible)
        {
            if (DockPanelShowHide != null)
            {
                // Tab icon for the new panel; Stretch None keeps the image at its own pixel size.
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                img.BeginInit();
                img.Source = Bible.Common.CommonFunctions.GetImage(Resources.Edit16);
                img.Stretch = System.Windows.Media.Stretch.None;
                img.EndInit();
                _currentEditor =
                    new BibleRichTextBox
                        {
                            Name = "_internalTextEditor"
                        };
                
                // The editor panel opens as a document and is registered under
                // EDITOR_PANEL_NAME.
                DockPanelShowHide(this, new PanelCreationEventArgs(_currentEditor,
                    makeVisible,
                                                                   Resources.TabName,
                                                                   img,
                                                                   AllowDockType.Document,
                                                                   EDITOR_PANEL_NAME,
                    true));
    

            }
        }



        /// <summary>
        /// Tracks the editor the user is working in: only a visible BibleRichTextBox replaces
        /// _currentEditor, and hiding a panel or activating another kind of control leaves the
        /// field unchanged.
        /// </summary>
        public override void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView)
        {
            BibleRichTextBox textBox = control as BibleRichTextBox;
            if (isVisible && textBox != null)
            {
                _currentEditor = textBox;
            }
        }
        #endregion

        #region ToolStrip Methods
        /// <summary>
        /// Produces an empty collection, so the module offers no tool strips.
        /// </summary>
        private void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();
            
        }


        #endregion
        #region Edit Monitoring

        /// <summary>
        /// Uses the normal Save path, so an editor that already has a file name is written
        /// silently, and one without a file name prompts for one.
        /// </summary>
        private void SaveDocumentChanges()
        {
            SaveCallbackFunction();
        }

        /// <summary>
        /// Accepts only context-menu requests that carry a non-null document of one of the listed
        /// types; for each one it adds a single item labelled with the move-to-editor text followed
        /// by the document title.
        /// </summary>
        void MessengerExtendCommand_Results(string senderName, ExtendCommandEventArgs e)
        {
            if (e.CommandTypeToExtend == CommandToExtendType.ContextMenu && e.Document != null &&
                (e.DocumentType == DocumentType.BibleVerse || 
                e.DocumentType == DocumentType.BibleVerseRange ||
                e.DocumentType == DocumentType.BibleVerseRangeCollection ||
                e.DocumentType == DocumentType.BookReference ||
                e.DocumentType == DocumentType.BookElement ||
                e.DocumentType == DocumentType.String))
            {
                // Stored before the item is handed back, so the click handler works on the
                // document of the menu built most recently.
                _documentToBeEdited = e;
                Collection<object> commands = new Collection<object>();
                MenuItem item = new MenuItem();
                item.Click += menuItem_Click;
                item.Header = Resources.MoveToEditText + " " + e.DocumentTitle;
                item.Icon = new AutoGreyableImage { Source =Bible.Common.CommonFunctions.GetImage(Resources.Edit16)};
                commands.Add(item);
                e.AddCommands(commands);
            }
        }

        /// <summary>
        /// Turns the recorded document into text according to its DocumentType and appends it to
        /// the current editor. A case that matches nothing leaves text empty, so only a line break
        /// is appended.
        /// </summary>
        void menuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            string text = "";
            switch (_documentToBeEdited.DocumentType)
            {
                // Acts only when the source is a BibleInfo. A VerseNumber gives its reference plus
                // that verse's text; otherwise the document is tried as a VerseRange and then as a
                // VerseRangeCollection.
                case DocumentType.BibleVerse:
                    BibleInfo bibleInfo = _documentToBeEdited.DocumentSource as BibleInfo;
                    if (bibleInfo != null)
                    {
                        VerseNumber verseNumber = _documentToBeEdited.Document as VerseNumber;
                        if (verseNumber != null)
                        {
                            // Reference line first; the verse text follows on the next line when
                            // it can be read.
                            text = verseNumber.ToString(false);
                            VerseText verse = null;
                            if (bibleInfo != null)
                            {
                                verse = bibleInfo.ReadBibleText(verseNumber);
                            }
                            else
                            {
                                verse = verseNumber.GetVerseText();
                            }
                            if (verse != null)
                            {
                                text = text + "\r\n" + verse.Text;
                            }
                        }
                        else
                        {
                            // Range branch: the verses read here are used only when the request
                            // carries no ready-made Text.
                            Collection<VerseText> verses = null;
                            VerseRange verseRange = _documentToBeEdited.Document as VerseRange;
                            if (verseRange != null)
                            {
                                if (bibleInfo != null)
                                {
                                    verses = bibleInfo.ReadBibleText(verseRange);
                                }
                                else
                                {
                                    verses = verseRange.GetVersesInRange();
                                }
                            }
                            else
                            {
                                VerseRangeCollection verseRanges = _documentToBeEdited.Document as VerseRangeCollection;
                                if (verseRanges != null)
                                {
                                    if (bibleInfo != null)
                                    {
                                        verses = bibleInfo.ReadBibleText(verseRanges);
                                    }
                                    else
                                    {
                                        verses = verseRanges.GetVersesInRange();
                                    }
                                }

                            }
                            // Text supplied with the request takes priority; otherwise each verse
                            // becomes a numbered line. Example: verses 3 and 4 give "3. text\r\n4.
                            // text\r\n".
                            string versetext = "";
                            if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
                            {
                                versetext = _documentToBeEdited.Text;
                            }
                            else
                            {
                                if (verses != null && verses.Count > 0)
                                {
                                    foreach (VerseText v in verses)
                                    {
                                        versetext = versetext + string.Format("{0}. {1}\r\n", v.Location.Verse, v.Text);
                                    }
                                }
                            }

                            // The header is the readable range or range collection.
                            text = string.Format("{0}\r\n{1}", verseRange != null ? verseRange.ToString(false) : (_documentToBeEdited.Document as VerseRangeCollection)?.ToString(false), versetext);
                        }
                    }
                    break;
                // The document can be a BookLocation itself, or an IBookLocalizable whose
                // ResourceLocation gives the location.
                case DocumentType.BookElement:
                    IBookLocalizable bookElement = null;
                    BookLocation resourceLocation = _documentToBeEdited.Document as BookLocation;
                    if (resourceLocation == null)
                    {
                        bookElement = _documentToBeEdited.Document as IBookLocalizable;
                        resourceLocation = bookElement.ResourceLocation;
                    }
                    if (resourceLocation != null)
                    {
                        string bookText = "";
                        if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
                        {
                            bookText = _documentToBeEdited.Text;
                        }
                        else
                        {
                            // With a paragraph number, only the chapter item whose SequenceNo
                            // matches is used, and no match leaves bookText empty. Without a
                            // number, every item in the chapter is joined, each one followed by a
                            // line break.
                            if (resourceLocation.ParagraphNumber.HasValue)
                            {
                                ChapterText para = resourceLocation.GetBookChapter().TextItems.FirstOrDefault(t => t.SequenceNo == (int)(resourceLocation.ParagraphNumber));
                                if (para != null)
                                {
                                    bookText = para.Text;
                                }
                            }
                            else
                            {
                                foreach (ChapterText para in resourceLocation.GetBookChapter().TextItems)
                                {
                                    bookText = bookText + para.Text + "\r\n";   
                                }
                            }
                        }
                        // Readable location as the first line, then the passage.
                        text = string.Format("{0}\r\n{1}", resourceLocation.GetReadableLocation(false), bookText);
                    }
                    break;
                // The title line is followed by the string itself; a Document that is not a string
                // leaves text empty.
                case DocumentType.String:
                    if (_documentToBeEdited.Document is string)
                    {
                        text = string.Format("{0}\r\n{1}", _documentToBeEdited.DocumentTitle, _documentToBeEdited.Document);    
                    }
                    
                    break;
                // Every other accepted type, including the range and book-reference types, only
                // uses the Text supplied with the request.
                default:
                    if (!string.IsNullOrEmpty(_documentToBeEdited.Text))
                    {
                        text = _documentToBeEdited.Text;
                    }
                    break;

            }

            // The first insert with no editor opens a panel through CreateOrShowHideView, which
            // sets _currentEditor.
            if (_currentEditor == null)
            {
                CreateOrShowHideView(true);
            }

            // The trailing line break keeps successive inserts on separate lines.
            text = text + "\r\n";

            _currentEditor.AppendText(text);
        }
        #endregion

        #region SupportedCommand Methods

        
        private void DocumentNewView_Click(object sender, EventArgs e)
        {
            CreateOrShowHideView(true);
        }
        /// <summary>
        /// All four commands share QueryEnableCommmand, which decides from the current editor
        /// whether each one is enabled.
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                if (_commonCommands == null)
                {
                    _commonCommands = new Collection<SupportedCommand>
                                                       {
                                                           new SupportedCommand
                                                               {
                                                                   SupportedCommandType = CommandType.Save,
                                                                   QueryEnableCommmand = QueryEnableCommmand,
                                                                   ExecuteCommand = SaveCallbackFunction
                                                               },
                                                           new SupportedCommand
                                                               {
                                                                   SupportedCommandType = CommandType.SaveAs,
                                                                   QueryEnableCommmand = QueryEnableCommmand,
                                                                   ExecuteCommand = SaveAsCallbackFunction
                                                               },
                                                           new SupportedCommand
                                                               {
                                                                   SupportedCommandType = CommandType.Print,
                                                                   QueryEnableCommmand = QueryEnableCommmand,
                                                                   ExecuteCommand = PrintCallbackFunction
                                                               },
                                                           new SupportedCommand
                                                               {
                                                                   SupportedCommandType = CommandType.New,
                                                                   QueryEnableCommmand = QueryEnableCommmand,
                                                                   ExecuteCommand = CreateDocumentCallbackFunction
                                                               }
                                                       };
                }
                return _commonCommands;
            }
        }

        private void SaveAsCallbackFunction()
        {
            SaveContent(true);
        }

        private void SaveCallbackFunction()
        {
            SaveContent(false);
        }

        /// <summary>
        /// Does nothing when there is no current editor. The dialog is shown only for Save As or
        /// when the editor has no file name yet; cancelling it returns without writing, and
        /// accepting it stores the chosen name on the editor for later saves.
        /// </summary>
        private void SaveContent(bool asNewFile)
        {
            if (_currentEditor == null) return;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = Resources.SaveCommentFilter;
            saveFileDialog.Title = Resources.SaveCommentDialogTitle;
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // Prefills the dialog with the editor's existing file name, if any.
            saveFileDialog.FileName = _currentEditor.FileName;

            if (string.IsNullOrEmpty(_currentEditor.FileName) || asNewFile)
            {
                if (saveFileDialog.ShowDialog() == true)
                {
                    _currentEditor.FileName = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }
            }


            // File.Create replaces an existing file, so each save rewrites the whole file with the
            // RTF returned by GetRtf.
            using (System.IO.Stream stream = System.IO.File.Create(_currentEditor.FileName))
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream))
                {
                    writer.Write(_currentEditor.GetRtf());
                    writer.Close();
                }
                stream.Close();
            }
        }

        private void PrintCallbackFunction()
        {
            // Sends the current editor's content to the printer.
            _currentEditor.SendContentToPrinter();
        }

        private void CreateDocumentCallbackFunction()
        {
            // New always opens a fresh editor panel, which then becomes current.
            CreateOrShowHideView(true);
        }

        /// <summary>
        /// With no current editor, every command is disabled, New included. Otherwise Save, Save
        /// As, Print and Copy follow the editor's IsEnabled, New is enabled, and any other type is
        /// disabled.
        /// </summary>
        private bool QueryEnableCommmand(CommandType type)
        {
            if (_currentEditor != null)
            {
                switch (type)
                {
                    case CommandType.Save:
                    case CommandType.SaveAs:
                    case CommandType.Print:
                    case CommandType.Copy:
                        return _currentEditor != null && _currentEditor.IsEnabled;
                    case CommandType.New:
                        return true;
                }
            }
            return false;
        }
        #endregion

    }
}
