/*
 * Hosts the book view component in a docking shell. It reads the stored view configuration, finds
 * the view plugins derived from BookViewBase and builds tool strips whose buttons create view
 * documents, switch the view type and list books by chapter. Book references reach it through
 * MessengerOpenDocument; the handler shows or creates a document panel through the
 * DockPanelShowHide event, then passes the location to the current ViewDocument. `_viewDocument`
 * is the document that commands act on, and `_viewDocuments` holds every document so that
 * configuration changes reach all of them. Closing writes the configuration back, recording the
 * current view type as the default.
 */
namespace Component.BookView
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Xml.Serialization;
    using Bible.Common;
    using Bible.Common.Actions;
    using Bible.Module.Common.Plugin;
    using Bible.Module.Common.Plugin.CommonCommands;
    using Bible.Module.Common.Plugin.Commands;
    using Bible.Module.Common.Plugin.Configuration;
    using Component.BookView;
    using Component.BookView.Configuration;
    using Component.BookView.Controls;
    using Component.BookView.Properties;
    using Component.BookView.ViewPlugin;
    using Source.BookData;

    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISubPluginInfo, ISupportedCommonCommands, IConfigurableComponent
    {
        #region Private constants
        /// <summary>
        /// File name of the serialized ViewConfiguration. It is combined with the user's local
        /// settings folder both when reading in the constructor and when writing in Closing.
        /// </summary>
        private const string CONFIGURATION_FILE = "Component.BookView.xml";
        /// <summary>
        /// Panel name passed with each PanelCreationEventArgs raised by CreateOrShowHideView.
        /// </summary>
        private const string VIEW_MANAGER_PANEL_NAME = "BookViewContainer";
        private const string VIEW_MANAGER_BUTTON_NEW_VIEW = "buttonNewView";
        #endregion

        #region Private members
        /// <summary>
        /// The document that book openings, view switches and common commands act on.
        /// DocumentNewView_Click replaces it, and so does ActiveContentChange when the user
        /// activates a container that belongs to another document.
        /// </summary>
        private Objects.ViewDocument _viewDocument;
        private Collection<Objects.ViewDocument> _viewDocuments = new Collection<Objects.ViewDocument>();
        private Collection<CommandStrip> _toolStrips;
        private Collection<IConfigurationPage> _configurationPages;
        /// <summary>
        /// BookViewBase plugin instances sorted with PluginComparer. The first one after sorting is
        /// the fallback view type, and the code casts every element to BookViewBase.
        /// </summary>
        private ArrayList _viewPlugins;
        /// <summary>
        /// View type used for new containers and for view switches; it stays null only when no
        /// plugin was found.
        /// </summary>
        private Type _currentViewType;
        private Collection<SupportedCommand> _commonCommands;
        #endregion

        #region Events
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;
        #endregion

        #region Properties
        #region ModuleProxy implementation functions
        public string ModuleName { get { return Resources.ModuleName; } }
        public string ModuleVersion { get { return GetType().Assembly.GetName().Version.ToString(); } }
        public string Author { get { return Resources.ModuleAuthor; } }
        public string Description { get { return Resources.ModuleDescription; } }
        public BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Resources.BookView16); } }
        public BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Resources.BookView32); } }
        public int LoadSequence { get { return 100; } }
        /// <summary>
        /// Returns a fresh collection typed as IPluginInfo, so a caller changing it leaves
        /// `_viewPlugins` untouched. The foreach cast requires each plugin to implement
        /// IPluginInfo.
        /// </summary>
        public Collection<IPluginInfo> SubAddins
        {
            get
            {
                Collection<IPluginInfo> control = new Collection<IPluginInfo>();
                foreach (IPluginInfo aPlugin in _viewPlugins)
                {
                    control.Add(aPlugin);
                }
                return control;
            }

        }
        public Collection<CommandStrip> ToolStrips
        {
            get
            {
                return _toolStrips;
            }
        }
        /// <summary>
        /// Book location last shown in the current document; it is null until a book has been
        /// opened there.
        /// </summary>
        public override object CurrentDocument{
            get{
                return _viewDocument.CurrentBookLocation;
            }
        }
        /// <summary>
        /// Each read builds a new BookViewConfig page from the stored definition and subscribes to
        /// it, so an edit made in the page flows back through
        /// configurationControl_DisplayConfigurationChanged.
        /// </summary>
        public Collection<IConfigurationPage> ConfigurationPages
        {
            get
            {
                _configurationPages = new Collection<IConfigurationPage>();
                BookViewConfig generalSettings = new BookViewConfig(this.BookViewConfiguration.BookViewDefenition);
                generalSettings.DisplayConfigurationChanged += this.configurationControl_DisplayConfigurationChanged;
                _configurationPages.Add(generalSettings);
                return _configurationPages;
            }
        }

        private ViewConfiguration BookViewConfiguration { get; set; }

        #endregion
        #endregion

        #region Public members
        #region Constructor and main
        public ModuleProxy() {
            // Must run first: the default view lookup and the first document's
            // DisplayConfiguration both read BookViewConfiguration. ReadConfiguration always sets
            // it, falling back to a new ViewConfiguration when the file cannot be read.
            ReadConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
            PluginLoader pluginLoader = new PluginLoader();
            _viewPlugins = pluginLoader.FindPlugins(typeof(BookViewBase), CommonFunctions.GetApplicationRootFolder());
            _viewPlugins.Sort(new PluginComparer());
            // Fallback used when the stored type matches no plugin: the first plugin after
            // sorting.
            if (_viewPlugins.Count > 0) {
                _currentViewType = _viewPlugins[0].GetType();
            }
            // A plugin whose full type name equals the stored DefaultViewType overrides the
            // fallback. For example, with sorted plugins A, B and B stored, B becomes current.
            foreach (object aPlugin in _viewPlugins) {
                if (aPlugin.GetType().ToString().Equals(BookViewConfiguration.DefaultViewType)) {
                    _currentViewType = aPlugin.GetType();
                    break;
                }
            }

            // Needs `_viewPlugins` filled, because it wires the activating button of every plugin.
            CreateToolStrips();
            // The first document starts without a container; CreateOrShowHideView creates one on
            // the first book opening.
            _viewDocument = new Objects.ViewDocument();
            _viewDocuments.Add(_viewDocument);
            _viewDocument.DisplayConfiguration = this.BookViewConfiguration.BookViewDefenition;
            // Receives open requests from any module, including this module's own chapter menu
            // items.
            MessengerOpenDocument.OpenDocument += MessengerOpenDocument_OpenDocument;
        }
        public void Initialize(PluginInitData initData) { }
        /// <summary>
        /// Failures while saving are reported through the messenger by WriteConfiguration rather
        /// than thrown.
        /// </summary>
        public void Closing() {
            WriteConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
        }
        #endregion

        #region Window event handlers
        /// <summary>
        /// The window must be a ViewContainer, or the cast throws. The container is removed from
        /// the current `_viewDocument`, and the button of the plugin whose type matches the closed
        /// view is unchecked.
        /// </summary>
        public override void WindowClosing(System.Windows.Controls.Control window)
        {
            _viewDocument.RemoveViewContainer((ViewContainer)window);
            foreach (object aPlugin in _viewPlugins) {
                if (((BookViewBase)aPlugin).GetType().Equals(((ViewContainer)window).CurrentView.GetType())) {
                    if (((BookViewBase)aPlugin).ActivatingButton.HasControls) {
                        ((BookViewBase)aPlugin).ActivatingButton.IsChecked = false;
                    }
                }
            }
        }
        public override void RequestShowPanels() {
            if (_viewPlugins.Count > 0) {
            }
        }
        #endregion

        #region Item change
        /// <summary>
        /// Does nothing unless the shell subscribed to DockPanelShowHide. Otherwise it reuses the
        /// current container of `_viewDocument`, or creates one with `_currentViewType` and checks
        /// only that plugin's button. It then raises the event so the shell shows or hides the
        /// container as a document tab.
        /// </summary>
        private void CreateOrShowHideView(bool makeVisible)
        {
            if (DockPanelShowHide != null)
            {
                // A new tab icon is built on every call.
                Image control = new Image();
                control.BeginInit();
            	control.Source = CommonFunctions.GetImage(Resources.View16);
                control.Stretch = System.Windows.Media.Stretch.None;
                control.EndInit();
                UserControl viewContainer = _viewDocument.GetCurrent();
                if (viewContainer == null){
                    viewContainer = _viewDocument.CreateViewContainer(_currentViewType );
                    foreach (object aPlugin in _viewPlugins) {
                        if (aPlugin.GetType().Equals(_currentViewType)){
                            ((BookViewBase)aPlugin).ActivatingButton.IsChecked = true;
                        }
                        else{
                            ((BookViewBase)aPlugin).ActivatingButton.IsChecked = false;
                        }
                    }
                }
                DockPanelShowHide(this, new PanelCreationEventArgs(viewContainer, makeVisible, Resources.TabName, control, AllowDockType.Document, VIEW_MANAGER_PANEL_NAME, true));
            }
        }
        /// <summary>
        /// When content becomes visible, every plugin button with controls is unchecked. The button
        /// matching the visible ViewContainer's view is then checked, and its type becomes
        /// `_currentViewType`. Content that is not a ViewContainer only clears the buttons.
        /// </summary>
        public override void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView) {
            ViewContainer viewControl = control as ViewContainer;
            if (isVisible) {
                foreach (object aPlugin in _viewPlugins) {
                    if (((BookViewBase)aPlugin).ActivatingButton.HasControls) {
                        ((BookViewBase)aPlugin).ActivatingButton.IsChecked = false;
                        if (viewControl != null && ((BookViewBase)aPlugin).GetType().Equals(viewControl.CurrentView.GetType())) {
                            ((BookViewBase)aPlugin).ActivatingButton.IsChecked = isVisible;

                            if (viewControl != null && isVisible == true) {
                                _currentViewType = aPlugin.GetType();
                            }
                        }
                    }
                }
            }

            if (viewControl != null && isVisible == true) {
                // A container from another document makes that document current. Its container is
                // activated and switched to `_currentViewType`, which replays that document's
                // stored book content.
                if (!_viewDocument.Equals(viewControl.ParentViewDocument)) {
                    _viewDocument = viewControl.ParentViewDocument;
                    _viewDocument.SetActiveViewContainer(viewControl);
                    _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
                }
            }
        }
        #endregion

        #region Create tools strip
        /// <summary>
        /// Builds two strips. The first has a group holding the New view button, the books menu and
        /// then every plugin's activating button, plus a view management group and the
        /// configuration dialog definition.
        /// </summary>
        private void CreateToolStrips() {
            _toolStrips = new Collection<CommandStrip>();

            // Create the layout selector bar
            CommandStrip strip = new CommandStrip();
            strip.Name = Resources.BookViewToolsName;
            strip.LocationDesiredSequence = 1;
            strip.LocationDesiredRow = 0;
            _toolStrips.Add(strip);
            strip.ToolGroupType = ToolGroupType.BooksBrowser;
            strip.ToolGroups = new Collection<ToolGroup>();
            ToolGroup newViewStripGroup = new ToolGroup();
            newViewStripGroup.Name = Resources.NewViewToolGroupName;
            strip.ToolGroups.Add(newViewStripGroup);
            newViewStripGroup.ToolItems = new Collection<CommandToolItem>();
            CommandToolItem buttonItem = new CommandToolItem();
            buttonItem.DynamicButtonDescription = new ToolButtonDefinition();
            buttonItem.DynamicButtonDescription.Width = 50;
            buttonItem.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            buttonItem.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            buttonItem.DynamicButtonDescription.IsToggleable = false;
            buttonItem.DynamicButtonDescription.Header = Resources.ButtonHeaderNewBookView;
            buttonItem.ToolTip = Resources.ButtonHeaderNewBookViewToolTip;
            buttonItem.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_NEW_VIEW;
            buttonItem.DynamicButtonDescription.Image = new Image();
            buttonItem.DynamicButtonDescription.Image.BeginInit();
            buttonItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.View16);
            buttonItem.DynamicButtonDescription.Image.EndInit();
            buttonItem.DynamicButtonDescription.LargeImage = new Image();
            buttonItem.DynamicButtonDescription.LargeImage.BeginInit();
            buttonItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.View32);
            buttonItem.DynamicButtonDescription.LargeImage.EndInit();
            // Starts a separate document with its own container; see DocumentNewView_Click.
            buttonItem.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.DocumentNewView_Click);
            newViewStripGroup.ToolItems.Add(buttonItem);

            // The books to read: a menu whose items are the books, each holding its chapters.
            MenuItem booksMenu = new MenuItem();
            booksMenu.Header = Resources.ButtonHeaderOpenBook;
            // A first item lets the menu open; the books are listed when it opens.
            booksMenu.Items.Add(string.Empty);
            booksMenu.SubmenuOpened += new System.Windows.RoutedEventHandler(this.BooksMenu_SubmenuOpened);
            Menu booksMenuBar = new Menu();
            booksMenuBar.Items.Add(booksMenu);
            CommandToolItem booksItem = new CommandToolItem();
            booksItem.DynamicButtonDescription = new ToolButtonDefinition();
            booksItem.DynamicButtonDescription.ReadyCreatedControl = booksMenuBar;
            newViewStripGroup.ToolItems.Add(booksItem);

            ToolGroup viewManageGroup = new ToolGroup();
            viewManageGroup.Name = Resources.ViewManagementToolGroup;
            strip.ToolGroups.Add(viewManageGroup);
            viewManageGroup.ToolItems = new Collection<CommandToolItem>();
            foreach (BookViewBase aPlugin in _viewPlugins) {
                // Every plugin button shares one handler, which finds the plugin by the sender.
                aPlugin.ActivatingButton.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(this.ViewTypechanged_Click);
                newViewStripGroup.ToolItems.Add(aPlugin.ActivatingButton);
            }

            strip.LocalConfiguration = new LocalConfigurationDefinition();
            strip.LocalConfiguration.DialogTitle = Resources.BookViewConfigurationDialogTitle;
            strip.LocalConfiguration.HelpText = Resources.BookViewConfigurationHelpText;
            strip.LocalConfiguration.HelpTitle = Resources.BookViewConfigurationHelpTitle;
            strip.LocalConfiguration.DesiredHeight = (double)620;
            strip.LocalConfiguration.DesiredWidth = (double)620;
            strip.LocalConfiguration.HelpImage = null;
            strip.LocalConfiguration.ConfigurationFor = ConfigurationForType.Component;
            // Reading the property here builds and subscribes one BookViewConfig page for the
            // strip's dialog.
            strip.LocalConfiguration.ConfigurationPages = ConfigurationPages;

            // Create the layout selector bar
            CommandStrip stripTool = new CommandStrip();
            stripTool.Name = Resources.BookViewToolsName;
            stripTool.LocationDesiredSequence = 1;
            stripTool.LocationDesiredRow = 0;
            _toolStrips.Add(stripTool);
            stripTool.ToolGroups = new Collection<ToolGroup>();
        }
        #endregion

        #region Change view  configuration
        private void configurationControl_DisplayConfigurationChanged(object sender, DisplayConfigurationChangedEventArgs e)
        {
            // Replaces the stored definition, so it is written out on Closing. Assigning
            // DisplayConfiguration also refreshes every view of every document.
            this.BookViewConfiguration.BookViewDefenition = e.Configuraiton;
            foreach (Objects.ViewDocument document in _viewDocuments)
                document.DisplayConfiguration = this.BookViewConfiguration.BookViewDefenition;
         }
        #endregion

        #region Change type of view
        /// <summary>
        /// The plugin whose button contains the sender is checked, becomes `_currentViewType` and
        /// replaces the view in the current container of `_viewDocument`; all other buttons are
        /// unchecked. If no button contains the sender, all are unchecked and nothing switches.
        /// </summary>
        private void ViewTypechanged_Click(object sender, System.EventArgs e)
        {
            foreach (BookViewBase aPlugin in _viewPlugins){
                if ( aPlugin.ActivatingButton.ContainsControl(sender)){
                    aPlugin.ActivatingButton.IsChecked = true;
                    _currentViewType = aPlugin.GetType();
                    _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
                }
                else {
                    aPlugin.ActivatingButton.IsChecked = false;
                }
            }
        }
        #endregion

        #region Open Book
        /// <summary>
        /// Only book references are handled. Any failure, such as a non-BookLocation document, is
        /// reported through the messenger and not thrown.
        /// </summary>
        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa) {
            // Other document types are ignored without any message.
            if (oa.Type.Equals(DocumentType.BookReference)){
                try{
            		// The title is read before anything is shown, so the information message names
            		// the book.
            		string str = ((BookLocation)oa.Document).GetBookInfo().Title;
                    MessengerInfoMessage.SendMessage(this, Resources.OpenMessageText + " " + str, MessageType.Information);
                    // Ensures a container exists and is visible first, since ShowBookText only
                    // fills containers that already exist.
                    CreateOrShowHideView(true);
                    if (_viewDocument != null) {
                        _viewDocument.ShowBookText(oa);
                    }
                }catch(Exception ex){
                    Bible.Common.Actions.MessengerInfoMessage.SendExceptionMessage(this, ex);
                }
            }
        }
        /// <summary>
        /// Lists the available books with their chapters each time the books menu opens, so that a
        /// book imported meanwhile is there.
        /// </summary>
        private void BooksMenu_SubmenuOpened(object sender, System.Windows.RoutedEventArgs e) {
            MenuItem booksMenu = (MenuItem)sender;
            // A book's own submenu opening bubbles up to here as well.
            if (e.OriginalSource != booksMenu) return;
            // Removes the placeholder item or the previous listing before rebuilding.
            booksMenu.Items.Clear();
            foreach (BookInfo book in BookInfo.FindAvailableBooks()) {
                MenuItem bookItem = new MenuItem();
                bookItem.Header = book.Title;
                for (int chapterIndex = 0; chapterIndex < book.Chapters.Count; chapterIndex++) {
                    MenuItem chapterItem = new MenuItem();
                    chapterItem.Header = book.Chapters[chapterIndex].Title;
                    // The location holds the short name and a zero-based chapter index; the third
                    // chapter of a book gets index 2.
                    chapterItem.Tag = new BookLocation(book.ShortName, chapterIndex);
                    chapterItem.Click += new System.Windows.RoutedEventHandler(this.BookChapter_Click);
                    bookItem.Items.Add(chapterItem);
                }
                booksMenu.Items.Add(bookItem);
            }
        }

        private void BookChapter_Click(object sender, System.Windows.RoutedEventArgs e) {
            BookLocation location = (BookLocation)((MenuItem)sender).Tag;
            // Goes through the messenger, so every subscriber gets the request, including
            // MessengerOpenDocument_OpenDocument above.
            MessengerOpenDocument.Open(this, new OpenBookDocumentEventArgs(location, ModuleName, DocumentType.BookReference, location.GetReadableLocation(), ModuleImage, null, null));
        }
        #endregion
        #region Cmmands not related to UI
        /// <summary>
        /// Adds a container of the current type to `_viewDocument`. That container becomes current,
        /// so CreateOrShowHideView shows it instead of creating another; all views of the document
        /// are then refreshed.
        /// </summary>
        private void DocumentCloneCurrentView_Click(object sender, EventArgs e){
            if (_viewPlugins.Count > 0) {
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
                _viewDocument.RefreshViews();
            }
        }
        /// <summary>
        /// Registers the fresh document in `_viewDocuments` so configuration changes reach it. Its
        /// container is already current before CreateOrShowHideView runs. Nothing happens when no
        /// plugin was found.
        /// </summary>
        private void DocumentNewView_Click(object sender, EventArgs e) {
            if (_viewPlugins.Count > 0) {
                // Create a new view document to be used in this window.
                _viewDocument = new Objects.ViewDocument();
                _viewDocuments.Add(_viewDocument);
                _viewDocument.DisplayConfiguration = this.BookViewConfiguration.BookViewDefenition;
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
            }
        }
        #endregion

        #region Write configuration
        /// <summary>
        /// Returns false after reporting through the messenger when serialization or file access
        /// fails, and true otherwise.
        /// </summary>
        private bool WriteConfiguration(string filename)
        {
            // With no view plugin found, _currentViewType is null and the stored type is kept.
            if (_currentViewType != null)
                this.BookViewConfiguration.DefaultViewType = _currentViewType.ToString();
            try
            {
                // StreamWriter creates the file or overwrites an existing one.
                using (TextWriter writer = new StreamWriter(filename))
                {
                    XmlSerializer ser = new XmlSerializer(this.BookViewConfiguration.GetType());
                    ser.Serialize(writer, this.BookViewConfiguration);
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this, Resources.FailedToSaveConfigMessageText, ex);
                return false;
            }
            return true;
        }
        #endregion
        #region Read configuration
        private void ReadConfiguration(string filename) {
            try {
                // FileMode.Open throws when the file does not exist, for example on first use,
                // which leads to the default configuration below.
                using (FileStream fs = new FileStream(filename, FileMode.Open)) {
                    XmlSerializer ser = new XmlSerializer(typeof(ViewConfiguration));
                    this.BookViewConfiguration = (ViewConfiguration)ser.Deserialize(fs);
                }
            }
            catch (Exception ex) {
                this.BookViewConfiguration = new ViewConfiguration();
                MessengerInfoMessage.SendExceptionMessage(this, Resources.FailedToReadConfigMessageText, ex);
            }
        }
        #endregion
        #region ISupportedCommonCommands
        /// <summary>
        /// Rebuilt on every read from the containers of the current document only. Each view's
        /// commands are concatenated in container order, and duplicates are kept.
        /// </summary>
        public Collection<SupportedCommand> CommonCommands
        {
            get
            {
                _commonCommands = new Collection<SupportedCommand>();

                foreach (ViewContainer container in _viewDocument.ViewContainers)
                {
                    ISupportedCommonCommands curView = container.CurrentView as ISupportedCommonCommands;
                    if (curView != null)
                    {
                        if (curView.CommonCommands != null)
                        {
                            foreach (SupportedCommand command in curView.CommonCommands)
                            {
                                _commonCommands.Add(command);
                            }
                        }
                    }
                }
                return _commonCommands;
            }
        }
        #endregion
        #endregion
    }
}
