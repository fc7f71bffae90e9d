/*
 * Adds text-to-speech reading to the host's menus. Initialize subscribes to extend-command
 * requests and creates the shared synthesizer. Each request whose language has an enabled
 * installed voice, and whose document is a supported type, is stored in _documentToBeEdited and
 * gets a Read menu item. A Stop item is added while speech is playing. Clicking Read turns the
 * stored request into text (Bible verses or a plain string) and speaks it asynchronously,
 * replacing any earlier speech. Closing unsubscribes and disposes the synthesizer.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Common.Actions;

using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

using Bible.Controls;

using Source.BibleData;

using System.Speech.Synthesis;

namespace Component.TextReader
{
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule
    {
        /// <summary>
        /// Created in Initialize and disposed in Closing; reading, stopping and menu building all
        /// use this one instance.
        /// </summary>
        SpeechSynthesizer _synthesizer;
        /// <summary>
        /// A snapshot taken once in Initialize, so FindVoice never sees voices installed or enabled
        /// after that.
        /// </summary>
        ReadOnlyCollection<InstalledVoice> _systemSpeachVoices;
        /// <summary>
        /// The last request that was given a Read item. menuItemRead_Click reads from this field,
        /// not from the clicked item, so a later request that qualifies for Read replaces it.
        /// </summary>
        private ExtendCommandEventArgs _documentToBeEdited;

        #region IPluginModule Members

        public string ModuleName
        { get { return Properties.Resources.ModuleName; } }

        public string ModuleVersion
        { get { return GetType().Assembly.GetName().Version.ToString(); } }

        public string Author
        { get { return Properties.Resources.ModuleAuthor; } }

        public string Description
        { get {return Properties.Resources.ModuleDescription;} }


        public BitmapImage ModuleImage
        {
            get { return CommonFunctions.GetImage( Properties.Resources.Speak16 ); }
        }
        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage( Properties.Resources.Speak32); }
        }

        #region IPlugin Members

        public int LoadSequence
        { get { return 2000; } }

        public void Initialize( PluginInitData initData )
        {
            // Subscribed before the synthesizer exists. The handler reads _synthesizer.State, so a
            // request raised during this call would find it null.
            MessengerExtendCommand.Results += new ExtendCommandEventHandler( MessengerExtendCommand_Results );

            _synthesizer = new SpeechSynthesizer();
            _systemSpeachVoices = _synthesizer.GetInstalledVoices();

            _synthesizer.StateChanged += new EventHandler<StateChangedEventArgs>(synthesizer_StateChanged);
            _synthesizer.SpeakStarted += new EventHandler<SpeakStartedEventArgs>(synthesizer_SpeakStarted);
            _synthesizer.SpeakProgress += new EventHandler<SpeakProgressEventArgs>(synthesizer_SpeakProgress);
            _synthesizer.SpeakCompleted += new EventHandler<SpeakCompletedEventArgs>(synthesizer_SpeakCompleted);
        }
        
        void synthesizer_StateChanged(object sender, StateChangedEventArgs e)
        {
        }

        void synthesizer_SpeakStarted(object sender, SpeakStartedEventArgs e)
        {
        }

        void synthesizer_SpeakProgress(object sender, SpeakProgressEventArgs e)
        {
        }

        void synthesizer_SpeakCompleted(object sender, SpeakCompletedEventArgs e)
        {
        }

        public void Closing()
        {
            // Removal works with a new delegate instance because delegates compare by target and
            // method.
            MessengerExtendCommand.Results -= new ExtendCommandEventHandler( MessengerExtendCommand_Results );
            // The null check lets Closing run even if Initialize never did.
            if (_synthesizer != null) _synthesizer.Dispose();
        }

        #endregion

        #endregion IPluginModule Members

        #region IPluginPanel Members

        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get { return null; }
        }

        public override void RequestShowPanels()
        {
        }

        public override void PanelsVisibilityChange(Control control, String panelName, Boolean isVisible)
        {

        }

        #endregion IPluginPanel Members

        /// <summary>
        /// Builds the text for verse documents and returns an empty string when the source is not a
        /// BibleInfo, the document type does not match, or nothing is read. A single VerseNumber
        /// gives that verse's text. A range or range collection joins every verse's text with a
        /// trailing space, so verses "A" and "B" give "A B ". The caller trims the result to "A B".
        /// </summary>
        private string GetBibleTextToRead()
        {
            string _textToRead = string.Empty;

            BibleInfo _bi = _documentToBeEdited.DocumentSource as BibleInfo;
            
            if (_bi != null)
            {
                VerseNumber _verseNumber = _documentToBeEdited.Document as VerseNumber;
                
                if (_verseNumber != null)
                {
                    var _bibleText = _bi.ReadBibleText(_verseNumber);
                    if (_bibleText != null)
                    {
                        _textToRead = _bibleText.Text;
                    }
                }
                else
                {
                    // Checked only after VerseNumber fails, so each document type is tried in
                    // turn: VerseNumber, then VerseRange, then VerseRangeCollection.
                    VerseRange _verseRange = _documentToBeEdited.Document as VerseRange;
                    Collection<VerseText> _bibleTextCollection = null;

                    if (_verseRange != null)
                    {
                        _bibleTextCollection = _bi.ReadBibleText(_verseRange);
                    }
                    else
                    {
                        VerseRangeCollection _verseRangeCollection = _documentToBeEdited.Document as VerseRangeCollection;
                        if (_verseRangeCollection != null)
                        {
                            _bibleTextCollection = _bi.ReadBibleText(_verseRangeCollection);
                        }
                    }

                    if ((_bibleTextCollection != null) && (_bibleTextCollection.Count > 0))
                    {
                        foreach (var _verseText in _bibleTextCollection)
                        {
                            _textToRead += _verseText.Text + " ";
                        }
                    }
                }
            }

            return _textToRead;
        }

        private void ReadText( string textToAdd, string language )
        {
            // Cancels queued or playing speech first, so a new read replaces the old one instead
            // of queuing after it.
            _synthesizer.SpeakAsyncCancelAll();

            // The voice of the document's language, as matched when "Read" was offered.
            var _voice = FindVoice(language);
            // With no matching voice, the synthesizer keeps whichever voice it last used.
            if (_voice != null)
            {
                _synthesizer.SelectVoice(_voice.VoiceInfo.Name);
            }

            _synthesizer.SpeakAsync(textToAdd);
        }

        void menuItemStopRead_Click( object sender, RoutedEventArgs e )
        {
            _synthesizer.SpeakAsyncCancelAll();
        }
        /// <summary>
        /// The text source depends on the stored document's type. Any other type leaves the text
        /// empty, and an empty string is still passed on to be spoken.
        /// </summary>
        void menuItemRead_Click(object sender, RoutedEventArgs e)
        {
            MenuItem _mi = sender as MenuItem;
            string _textToRead = string.Empty;

            if (_documentToBeEdited.Document is VerseNumber ||
                _documentToBeEdited.Document is VerseRange ||
                _documentToBeEdited.Document is VerseRangeCollection)
            {
                _textToRead = GetBibleTextToRead();
            }
            else
            {
                if (_documentToBeEdited.Document is string)
                {
                    _textToRead = (string)_documentToBeEdited.Document;
                }
            }

            ReadText(_textToRead.Trim(), _documentToBeEdited.DocumentLanguage);
        }

        /// <summary>
        /// The first enabled installed voice of a language, or null.
        /// </summary>
        InstalledVoice FindVoice( string language )
        {
            // Voices are tried in installed order and the first enabled match wins. A culture name
            // that starts with the language also matches, so "en" matches "en-GB".
            foreach( var _sv in _systemSpeachVoices )
            {
                if( ( _sv.Enabled ) &&
                    ( _sv.VoiceInfo.Culture.Name.StartsWith( language, StringComparison.OrdinalIgnoreCase ) || 
                    _sv.VoiceInfo.Culture.Name.Equals(language, StringComparison.OrdinalIgnoreCase)))
                {
                    return _sv;
                }
            }
            return null;
        }

        /// <summary>
        /// A request with a null or empty DocumentLanguage gets no items at all, not even Stop,
        /// even while speech is playing.
        /// </summary>
        void MessengerExtendCommand_Results( string senderName, ExtendCommandEventArgs e )
        {
            if( !string.IsNullOrEmpty( e.DocumentLanguage ) )
            {
                var _insertVoice = FindVoice( e.DocumentLanguage ) != null;

                var _menuItemToBeShowed = new Collection<object>();

                if (_insertVoice)
                {
                    // && binds tighter than ||, so verse documents need a BibleInfo source, while
                    // a string document qualifies with any source. Only context-menu requests get
                    // a Read item.
                    if ( ( e.CommandTypeToExtend == CommandToExtendType.ContextMenu ) && 
                         ( e.Document != null ) && 
                        ((e.Document is VerseNumber || e.Document is VerseRange ||
                          e.Document is VerseRangeCollection) && e.DocumentSource is BibleInfo
                          || e.Document is string))
                    {
                        // Stored only when the Read item is created, so the click later works on
                        // exactly this request.
                        _documentToBeEdited = e;
                        
                        var menuItem = new MenuItem();
                        menuItem.Click += new RoutedEventHandler(menuItemRead_Click);
                        // The header is the localized Read text followed by the document title,
                        // separated by one space.
                        menuItem.Header = string.Format("{0} {1}",Properties.Resources.CommandRead, e.DocumentTitle);

                        var _i = new AutoGreyableImage();
                        _i.Source = CommonFunctions.GetImage(Properties.Resources.Speak16);
                        menuItem.Icon = _i;

                        _menuItemToBeShowed.Add(menuItem);
                    }
                }

                // Offered whenever speech is playing, for any command type and whether or not a
                // voice matched this request.
                if (_synthesizer.State == SynthesizerState.Speaking)
                {
                    var menuItem = new MenuItem();
                    menuItem.Click += new RoutedEventHandler(menuItemStopRead_Click);
                    menuItem.Header = Properties.Resources.StopReading;

                    var _i = new AutoGreyableImage();
                    _i.Source = CommonFunctions.GetImage(Properties.Resources.Stop16);
                    menuItem.Icon = _i;

                    _menuItemToBeShowed.Add(menuItem);
                }

                // AddCommands is called only when at least one item was built.
                if( _menuItemToBeShowed.Count > 0 )
                {
                    e.AddCommands( _menuItemToBeShowed );
                }
            }
        }
    }
}
