/*
 * Hosts the Bible view component. At construction it loads the saved view configuration from the
 * user's local settings folder. It then finds and sorts view plug-ins derived from BibleViewBase,
 * picks the current view type, builds the command strips and creates a first ViewDocument.
 * Verse-open requests, toolbar clicks and focus changes all act on the shared fields
 * m_viewDocument, m_currentViewType and m_lineWrapCommandDef, and panels reach the host through
 * DockPanelShowHide. Closing writes the current view type and line-wrap state back as XML.
 * CreateToolStrips must run before anything reads m_lineWrapCommandDef, and ReadConfiguration must
 * run before anything reads BibleViewConfiguration.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Controls;

using Bible.Common;
using Bible.Common.Data;
using Bible.Common.Actions;

using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.Configuration;

using Source.BibleData;

using Component.BibleView.Configuration;
using Component.BibleView.Controls;
using Component.BibleView.ViewPlugin;
using System.Windows.Media.Imaging;
using Component.BibleView.Objects;
using System.Collections;
using Bible.Module.Common.Plugin.CommonCommands;
using System.Windows;

namespace Component.BibleView {
    /// <summary>
    /// Acts as plug-in module, tool-command provider, configurable component and container of
    /// sub-plug-ins; most interface members below are read by the host.
    /// </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISubPluginInfo, ISupportedCommonCommands, IConfigurableComponent {
        /// <summary>
        /// File name only; the constructor and Closing both join it to the user local settings
        /// folder, so reads and writes use the same path.
        /// </summary>
        private const string CONFIGURATION_FILE = "Component.BibleView.xml";

        /// <summary>
        /// Toggle button whose checked state mirrors the LineWrap of the current document;
        /// WriteConfiguration saves this button's state, not the document's.
        /// </summary>
        private CommandToolItem m_lineWrapCommandDef;

        /// <summary>
        /// The document that new containers, clones and line-wrap changes act on; it is replaced
        /// when a new view is requested or when focus moves to a container of another document.
        /// </summary>
        private ViewDocument m_viewDocument;

        private Collection<CommandStrip> m_toolStrips;

        private Collection<IConfigurationPage> m_configurationPages;

        /// <summary>
        /// Plug-in instances from PluginLoader; elements are cast to both BibleViewBase and
        /// IPluginInfo, so every element must be both or the loops throw InvalidCastException.
        /// </summary>
        private ArrayList m_viewPlugins;

        /// <summary>
        /// View type used for new containers and for switching the current one; it stays null when
        /// no plug-in was found.
        /// </summary>
        private Type m_currentViewType;

        private ViewConfiguration m_bibleViewConfiguration;

        /// <summary>
        /// Rebuilt from scratch on every read of CommonCommands.
        /// </summary>
        private Collection<SupportedCommand> m_commonCommands;

        /// <summary>
        /// Panel name passed with every PanelCreationEventArgs this class raises.
        /// </summary>
        private const string VIEW_MANAGER_PANEL_NAME = "bibleViewContainer";

        private const string VIEW_MANAGER_BUTTON_NEW_VIEW = "buttonNewView";
        private const string VIEW_MANAGER_BUTTON_CLONE_VIEW = "buttonCloneView";

        /// <summary>
        /// Raised only by CreateOrShowHideView; with no subscriber that method does nothing at all,
        /// not even create a container.
        /// </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        public string ModuleName {
            get { return Properties.Resources.ModuleName; }
        }

        public string ModuleVersion {
            // Taken from the assembly version of the running type.
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public string Author {
            get { return Properties.Resources.ModuleAuthor; }
        }

        public string Description {
            get { return Properties.Resources.ModuleDescription; }
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImage {
            get { return CommonFunctions.GetImage(Properties.Resources.BookView16); }
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig {
            get { return CommonFunctions.GetImage(Properties.Resources.BookView32); }
        }

        public int LoadSequence {
            get { return 0; }
        }

        /// <summary>
        /// Gets the embedded plugins.
        /// </summary>
        /// <value>The embedded plug ins.</value>
        public Collection<IPluginInfo> SubAddins {
            // Copies into a fresh collection on each read, so callers cannot change m_viewPlugins
            // through it.
            get {
                Collection<IPluginInfo> embeddedPlugins = new Collection<IPluginInfo>();
                foreach (IPluginInfo pluginInfo in m_viewPlugins) {
                    embeddedPlugins.Add(pluginInfo);
                }
                return embeddedPlugins;
            }
        }

        /// <summary>
        /// Gets the tool strips to be shown on the menu bar.
        /// </summary>
        /// <value>The tool strips.</value>
        public Collection<CommandStrip> ToolStrips {
            get { return m_toolStrips; }
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>The document.</value>
        public override object CurrentDocument {
            get {
                // Reports the verse location of whichever document is current at the moment of the
                // call.
                return m_viewDocument.CurrentVerseLocation;
            }
        }

        /// <summary>
        /// Gets the configuration pages.
        /// </summary>
        /// <value>The configuration pages.</value>
        public Collection<IConfigurationPage> ConfigurationPages {
            get {
                // Each read builds a new collection and a new BibleViewConfig control;
                // CreateToolStrips reads this once, so the strip keeps that one control.
                m_configurationPages = new Collection<IConfigurationPage>();

                Controls.BibleViewConfig configurationControl = new Controls.BibleViewConfig(BibleViewConfiguration.BibleViewDefenition);
                // Edits in the page flow back through
                // configurationControl_DisplayConfigurationChanged into the saved configuration
                // and the current document.
                configurationControl.DisplayConfigurationChanged += new Configuration.DisplayConfigurationChangedEventHandler(configurationControl_DisplayConfigurationChanged);
                m_configurationPages.Add(configurationControl);

                return m_configurationPages;
            }
        }

        private ViewConfiguration BibleViewConfiguration {
            get { return m_bibleViewConfiguration; }
            set { m_bibleViewConfiguration = value; }
        }

        public ModuleProxy() {
            // Runs first because plug-in selection and the first document both read
            // BibleViewConfiguration; ReadConfiguration falls back to a new default configuration
            // on any failure.
            ReadConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));

            PluginLoader pluginLoader = new PluginLoader();
            m_viewPlugins = pluginLoader.FindPlugins(typeof(BibleViewBase), CommonFunctions.GetApplicationRootFolder());
            // Sort order decides both the fallback view (index 0) and the order of activation
            // buttons in the strip.
            m_viewPlugins.Sort(new PluginComparer());

            if (m_viewPlugins.Count > 0) {
                // Example: sorted plug-ins A and B, saved DefaultViewType equal to B's full type
                // name, so B is chosen; if nothing matches, A stays. The match uses
                // Type.ToString(), the same text WriteConfiguration stores.
                m_currentViewType = m_viewPlugins[0].GetType();
            }

            foreach (object viewPlugin in m_viewPlugins) {
                if (viewPlugin.GetType().ToString().Equals(this.BibleViewConfiguration.DefaultViewType)) {
                    m_currentViewType = viewPlugin.GetType();
                    break;
                }
            }

            // Must follow plug-in discovery because it attaches each plug-in's activation button,
            // and it must precede any use of m_lineWrapCommandDef.
            CreateToolStrips();

            m_viewDocument = new ViewDocument();
            // The first document takes the display definition loaded from the configuration file.
            m_viewDocument.DisplayConfiguration = this.BibleViewConfiguration.BibleViewDefenition;

            // Verse-open requests sent through the messenger arrive in
            // MessengerOpenDocument_OpenDocument.
            MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(MessengerOpenDocument_OpenDocument);

            // Lets a change of the selected Bibles refresh the current document.
            SettingsBucket.DataBucket.SettingsBucketChanged += new SettingsBucketChangedHandler(DataBucket_SettingsBucketChanged);
        }

        /// <summary>
        /// Initializes the specified init data.
        /// </summary>
        /// <param name="initData">The init data.</param>
        public void Initialize(PluginInitData initData) {
        }

        /// <summary>
        /// Closing this instance.
        /// </summary>
        public void Closing() {
            // The bool result of WriteConfiguration is ignored here; a failure is reported through
            // the messenger inside that method.
            WriteConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
        }

        public override void WindowClosing(Control window) {
            // The window is cast without a check, so only ViewContainer panels may be passed here.
            // It leaves its own document, which need not be the current one.
            ((ViewContainer)window).ParentViewDocument.RemoveViewContainer((ViewContainer)window);

            // After removal, the activation button of the closed container's view type is
            // unchecked, but only when that button has controls.
            foreach (BibleViewBase viewBase in m_viewPlugins) {
                if (viewBase.GetType() == ((ViewContainer)window).CurrentView.GetType()) {
                    if (viewBase.ActivatingButton.HasControls)
                        viewBase.ActivatingButton.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Requests the show panels.
        /// </summary>
        public override void RequestShowPanels() {
            if (m_viewPlugins.Count > 0) {
            }
        }

        /// <summary>
        /// Creates the or show hide view.
        /// </summary>
        /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
        private void CreateOrShowHideView(bool makeVisible) {
            // All work, including creating a container, is skipped when nobody listens to
            // DockPanelShowHide.
            if (DockPanelShowHide != null) {
                Image myImage = new Image();
                myImage.BeginInit();
                myImage.Source = CommonFunctions.GetImage(Properties.Resources.View16);
                myImage.Stretch = System.Windows.Media.Stretch.None;
                myImage.EndInit();

                // A null result means the current document has no container yet; the saved
                // line-wrap setting is then copied to the toggle and the document before the first
                // container is created.
                UserControl viewControl = m_viewDocument.GetCurrent();
                if (viewControl == null) {
                    this.m_lineWrapCommandDef.IsChecked = this.BibleViewConfiguration.LineWrap;
                    this.m_viewDocument.LineWrap = this.m_lineWrapCommandDef.IsChecked;
                    viewControl = m_viewDocument.CreateViewContainer(this.m_currentViewType);
                    // Buttons are made to match the type just created: only the plug-in of
                    // m_currentViewType ends up checked.
                    foreach (BibleViewBase viewBase in m_viewPlugins) {
                        if (viewBase.GetType() == m_currentViewType) {
                            viewBase.ActivatingButton.IsChecked = true;
                        }
                        else {
                            viewBase.ActivatingButton.IsChecked = false;
                        }
                    }
                }

                // Hands the host either the existing current container or the new one, always as a
                // document panel under the same panel name.
                DockPanelShowHide(this, new PanelCreationEventArgs(
                    viewControl,
                    makeVisible,
                    Properties.Resources.TabName,
                    myImage,
                    AllowDockType.Document,
                    VIEW_MANAGER_PANEL_NAME, true));
            }
        }

        /// <summary>
        /// On visible content, the activation buttons follow the focused container's view, and
        /// m_currentViewType follows it too.
        /// </summary>
        public override void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView) {
            ViewContainer viewContainer = control as ViewContainer;
            if (isVisible) {
                foreach (BibleViewBase viewBase in m_viewPlugins) {
                    if (viewBase.ActivatingButton.HasControls) {
                        viewBase.ActivatingButton.IsChecked = false;

                        // This direct cast is reached for any visible control once a button has
                        // controls, so such content is expected to be a ViewContainer.
                        if (viewBase.GetType() == ((ViewContainer)control).CurrentView.GetType()) {
                            viewBase.ActivatingButton.IsChecked = isVisible;

                            if (viewContainer != null && isVisible) {
                                m_currentViewType = viewBase.GetType();
                            }
                        }
                    }
                }
            }

            if (viewContainer != null && isVisible) {
                // Switching happens only when focus moves to a container of another document;
                // within one document only the active container follows the focus.
                if (this.m_viewDocument != viewContainer.ParentViewDocument) {
                    // Adopts the other document: its container becomes active and is switched to
                    // m_currentViewType.
                    m_viewDocument = viewContainer.ParentViewDocument;
                    m_viewDocument.SetActiveViewContainer(viewContainer);

                    m_viewDocument.SwitchViewForCurrentContainer(m_currentViewType);

                    // Each document keeps its own LineWrap, so the toggle is resynced to the
                    // adopted document.
                    this.m_lineWrapCommandDef.IsChecked = this.m_viewDocument.LineWrap;
                }
                else {
                    m_viewDocument.SetActiveViewContainer(viewContainer);
                }
            }
        }

        /// <summary>
        /// Builds two strips: one with new/clone buttons plus one activation button per plug-in,
        /// and one with the line-wrap toggle; it stores the toggle in m_lineWrapCommandDef.
        /// </summary>
        private void CreateToolStrips() {
            m_toolStrips = new Collection<CommandStrip>();

            // Both strips use the same name and desired position, sequence 1 in row 0.
            CommandStrip viewManagementStrip = new CommandStrip() {
                Name = Properties.Resources.BibleViewToolsName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0
            };

            m_toolStrips.Add(viewManagementStrip);

            viewManagementStrip.ToolGroupType = ToolGroupType.BibleBrowser;
            viewManagementStrip.ToolGroups = new Collection<ToolGroup>();

            ToolGroup viewGroup = new ToolGroup() {
                Name = Properties.Resources.NewViewToolGroupName
            };
            viewManagementStrip.ToolGroups.Add(viewGroup);

            viewGroup.ToolItems = new Collection<CommandToolItem>();
            CommandToolItem createNewViewCommand = new CommandToolItem();
            createNewViewCommand.DynamicButtonDescription = new ToolButtonDefinition();
            createNewViewCommand.DynamicButtonDescription.Width = 50;
            createNewViewCommand.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            createNewViewCommand.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            createNewViewCommand.DynamicButtonDescription.IsToggleable = false;
            createNewViewCommand.DynamicButtonDescription.Header = Properties.Resources.ButtonHeaderNewBibleView;
            createNewViewCommand.ToolTip = Properties.Resources.ButtonHeaderNewBibleViewToolTip;

            // The UniqueName values come from the constants declared above.
            createNewViewCommand.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_NEW_VIEW;
            createNewViewCommand.DynamicButtonDescription.Image = new Image();
            createNewViewCommand.DynamicButtonDescription.Image.BeginInit();
            createNewViewCommand.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.View16);
            createNewViewCommand.DynamicButtonDescription.Image.EndInit();
            createNewViewCommand.DynamicButtonDescription.LargeImage = new Image();
            createNewViewCommand.DynamicButtonDescription.LargeImage.BeginInit();
            createNewViewCommand.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.View32);
            createNewViewCommand.DynamicButtonDescription.LargeImage.EndInit();

            // New-view clicks start a fresh ViewDocument in DocumentNewView_Click.
            createNewViewCommand.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(DocumentNewView_Click);
            viewGroup.ToolItems.Add(createNewViewCommand);
            
            CommandToolItem cloneCurrentViewCommand = new CommandToolItem();
            cloneCurrentViewCommand.DynamicButtonDescription = new ToolButtonDefinition();
            cloneCurrentViewCommand.DynamicButtonDescription.Width = 50;
            cloneCurrentViewCommand.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            cloneCurrentViewCommand.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            cloneCurrentViewCommand.DynamicButtonDescription.IsToggleable = false;
            cloneCurrentViewCommand.DynamicButtonDescription.Header = Properties.Resources.ButtonHeaderCloneBibleView;
            cloneCurrentViewCommand.ToolTip = Properties.Resources.ButtonHeaderCloneBibleViewToolTip;

            cloneCurrentViewCommand.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_CLONE_VIEW;
            cloneCurrentViewCommand.DynamicButtonDescription.Image = new Image();
            cloneCurrentViewCommand.DynamicButtonDescription.Image.BeginInit();
            cloneCurrentViewCommand.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.View_Clone16);
            cloneCurrentViewCommand.DynamicButtonDescription.Image.EndInit();
            cloneCurrentViewCommand.DynamicButtonDescription.LargeImage = new Image();
            cloneCurrentViewCommand.DynamicButtonDescription.LargeImage.BeginInit();
            cloneCurrentViewCommand.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.View_Clone32);
            cloneCurrentViewCommand.DynamicButtonDescription.LargeImage.EndInit();

            // Clone clicks add a container to the current document in
            // DocumentCloneCurrentView_Click.
            cloneCurrentViewCommand.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(DocumentCloneCurrentView_Click);
            viewGroup.ToolItems.Add(cloneCurrentViewCommand);
            
            ToolGroup viewManagementGroup = new ToolGroup() {
                Name = Properties.Resources.ViewManagementToolGroup
            };
            viewManagementStrip.ToolGroups.Add(viewManagementGroup);

            viewManagementGroup.ToolItems = new Collection<CommandToolItem>();
            foreach (BibleViewBase viewBase in m_viewPlugins) {
                // ViewTypechanged_Click finds the clicked plug-in by asking each button whether it
                // contains the sender.
                viewBase.ActivatingButton.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(ViewTypechanged_Click);
                // Each plug-in supplies its own activation button; all of them go into the
                // view management group.
                viewManagementGroup.ToolItems.Add(viewBase.ActivatingButton);
            }

            viewManagementStrip.LocalConfiguration = new LocalConfigurationDefinition();
            viewManagementStrip.LocalConfiguration.DialogTitle = Properties.Resources.BibleViewConfigurationDialogTitle;
            viewManagementStrip.LocalConfiguration.HelpText = Properties.Resources.BibleViewConfigurationHelpText;
            viewManagementStrip.LocalConfiguration.HelpTitle = Properties.Resources.BibleViewConfigurationHelpTitle;
            viewManagementStrip.LocalConfiguration.DesiredHeight = 620;
            viewManagementStrip.LocalConfiguration.DesiredWidth = 620;
            viewManagementStrip.LocalConfiguration.HelpImage = null;
            viewManagementStrip.LocalConfiguration.ConfigurationFor = ConfigurationForType.Component;
            // Reading the property here creates the configuration control, so
            // BibleViewConfiguration must already be loaded.
            viewManagementStrip.LocalConfiguration.ConfigurationPages = this.ConfigurationPages;

            // ========================= WINDOW STRIP ========================
            CommandStrip viewToolsStrip = new CommandStrip() {
                Name = Properties.Resources.BibleViewToolsName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0
            };

            m_toolStrips.Add(viewToolsStrip);

            viewToolsStrip.ToolGroups = new Collection<ToolGroup>();
            ToolGroup viewManagementGroup1 = new ToolGroup() {
                Name = Properties.Resources.ViewToolsGroupName
            };
            viewToolsStrip.ToolGroups.Add(viewManagementGroup1);

            viewToolsStrip.ToolGroupType = ToolGroupType.BibleBrowser;

            viewManagementGroup1.ToolItems = new Collection<CommandToolItem>();
            this.m_lineWrapCommandDef = new CommandToolItem();
            this.m_lineWrapCommandDef.DynamicButtonDescription = new ToolButtonDefinition();
            this.m_lineWrapCommandDef.DynamicButtonDescription.Width = 50;
            this.m_lineWrapCommandDef.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            this.m_lineWrapCommandDef.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            // Unlike the new and clone buttons, this one is toggleable, and its checked state is
            // what gets saved.
            this.m_lineWrapCommandDef.DynamicButtonDescription.IsToggleable = true;
            this.m_lineWrapCommandDef.DynamicButtonDescription.Header = Properties.Resources.ButtonHeaderViewLineWrap;
            this.m_lineWrapCommandDef.ToolTip = Properties.Resources.ButtonHeadeViewLineWrapToolTip;
            this.m_lineWrapCommandDef.DynamicButtonDescription.UniqueName = "btnViewWordWrap";
            this.m_lineWrapCommandDef.DynamicButtonDescription.Image = new Image();
            this.m_lineWrapCommandDef.DynamicButtonDescription.Image.BeginInit();
            this.m_lineWrapCommandDef.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.LineWrap16);
            this.m_lineWrapCommandDef.DynamicButtonDescription.Image.EndInit();
            this.m_lineWrapCommandDef.DynamicButtonDescription.LargeImage = new Image();
            this.m_lineWrapCommandDef.DynamicButtonDescription.LargeImage.BeginInit();
            this.m_lineWrapCommandDef.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.LineWrap32);
            this.m_lineWrapCommandDef.DynamicButtonDescription.LargeImage.EndInit();
            this.m_lineWrapCommandDef.DynamicButtonDescription.Click += new System.Windows.RoutedEventHandler(DocumentLineWrap_Click);
            viewManagementGroup1.ToolItems.Add(m_lineWrapCommandDef);
        }

        private void DataBucket_SettingsBucketChanged(object sender, SettingsBucketChangedEvantArgs e) {
            // Only the "SelectedBibles" key triggers a refresh; other setting changes are ignored.
            if (e.Key == "SelectedBibles") {
                if (m_viewDocument != null) {
                    m_viewDocument.RefreshViews();
                }
            }
        }

        private void configurationControl_DisplayConfigurationChanged(object sender, DisplayConfigurationChangedEventArgs e) {
            // Stored in the configuration so it is saved on Closing; only the current document
            // receives it here, and other documents keep theirs.
            BibleViewConfiguration.BibleViewDefenition = e.Configuraiton;
            m_viewDocument.DisplayConfiguration = BibleViewConfiguration.BibleViewDefenition;
        }

        private void ViewTypechanged_Click(object sender, EventArgs e) {
            // Example: clicking B's button checks B, sets m_currentViewType to B and switches the
            // current container to B; every other button is unchecked.
            foreach (BibleViewBase viewBase in m_viewPlugins) {
                if (viewBase.ActivatingButton.ContainsControl(sender)) {
                    viewBase.ActivatingButton.IsChecked = true;
                    m_currentViewType = viewBase.GetType();
                    this.m_viewDocument.SwitchViewForCurrentContainer(this.m_currentViewType);
                }
                else {
                    viewBase.ActivatingButton.IsChecked = false;
                }
            }
        }

        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa) {
            // Only Bible verse requests are handled; other document types are ignored here.
            if (oa.Type == DocumentType.BibleVerse) {
                try {
                    // Three outcomes: no key gives one warning, a null list gives another, and
                    // otherwise the request is announced, the panel shown and the text displayed.
                    if (SettingsBucket.DataBucket.ContainsKey("SelectedBibles")) {
                        Collection<BibleInfo> bibles = CommonFunctions.GetObjectFromSettingsBucket<Collection<BibleInfo>>("SelectedBibles");
                        // Document is cast directly to VerseNumber, so a BibleVerse request with
                        // any other payload throws and is reported through the catch below.
                        string currentLocation = ((VerseNumber)oa.Document).ToString(false);

                        if (bibles != null) {
                            MessengerInfoMessage.SendMessage(this, Properties.Resources.OpenMessageText + " " + currentLocation, Bible.Common.Actions.MessageType.Information);
                            // Showing the panel first ensures the current document has a container
                            // (when the host listens) before the text is sent to it.
                            CreateOrShowHideView(true);

                            if (m_viewDocument != null) {
                                // The whole request is passed on, not just the parsed location.
                                m_viewDocument.ShowBibleText(bibles, oa);
                            }
                        }
                        else {
                            MessengerInfoMessage.SendMessage(this, Properties.Resources.NoBiblesSelectedMessageText, Bible.Common.Actions.MessageType.Warning);
                        }
                    }
                    else {
                        MessengerInfoMessage.SendMessage(this, Properties.Resources.BucketHAsNoSelectedBiblesMessageText, Bible.Common.Actions.MessageType.Warning);
                    }
                }
                catch (Exception but) {
                    // Any exception from the lookup, the cast or the display is reported rather
                    // than thrown back to the sender.
                    MessengerInfoMessage.SendExceptionMessage(this, but);
                }
            }
        }

        private void DocumentCloneCurrentView_Click(object sender, EventArgs e) {
            if (m_viewPlugins.Count > 0) {
                // Adds a container of the current view type to the current document, then shows
                // the panel and refreshes the document's views.
                m_viewDocument.CreateViewContainer(m_currentViewType);
                CreateOrShowHideView(true);

                m_viewDocument.RefreshViews();
            }
        }

        private void DocumentNewView_Click(object sender, EventArgs e) {
            if (m_viewPlugins.Count > 0) {
                //allow the furrent document to fall through to close to allow for a new one to be created.
                m_viewDocument = new ViewDocument();
                m_viewDocument.DisplayConfiguration = this.BibleViewConfiguration.BibleViewDefenition;

                m_viewDocument.CreateViewContainer(m_currentViewType);
                CreateOrShowHideView(true);
            }
        }

        private void DocumentLineWrap_Click(object sender, EventArgs e) {
            if (m_viewDocument != null) {
                // Flips the document's setting and mirrors it on the toggle button, so the two
                // stay equal.
                this.m_viewDocument.LineWrap = !this.m_viewDocument.LineWrap;
                if (this.m_lineWrapCommandDef != null) {
                    this.m_lineWrapCommandDef.IsChecked = this.m_viewDocument.LineWrap;
                }
            }
        }

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private bool WriteConfiguration(string filename) {
            // With no view plug-in, m_currentViewType is null and the saved default is kept.
            if (this.m_currentViewType != null)
                this.BibleViewConfiguration.DefaultViewType = this.m_currentViewType.ToString();
            // Takes the toggle's state, which tracks the document that was current last.
            this.BibleViewConfiguration.LineWrap = this.m_lineWrapCommandDef.IsChecked;

            try {
                // StreamWriter replaces any existing file; the serializer uses the runtime type of
                // the configuration object.
                using (TextWriter writer = new StreamWriter(filename)) {
                    XmlSerializer serializer = new XmlSerializer(this.BibleViewConfiguration.GetType());
                    serializer.Serialize(writer, this.BibleViewConfiguration);

                    writer.Flush();
                }
            }
            catch (Exception ex) {
                MessengerInfoMessage.SendExceptionMessage(this, Properties.Resources.FailedToSaveConfigMessageText, ex);
                // False tells the caller the file was not written; the error has already been
                // reported.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the configuration.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private void ReadConfiguration(string filename) {
            try {
                // FileMode.Open throws when the file does not exist, so a first run reports a read
                // error and continues with defaults.
                using (FileStream fs = new FileStream(filename, FileMode.Open)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(ViewConfiguration));
                    // Replaces the whole configuration object; every later read of
                    // BibleViewConfiguration sees the loaded values.
                    this.BibleViewConfiguration = (ViewConfiguration)serializer.Deserialize(fs);
                }
            }
            catch (Exception ex) {
                this.BibleViewConfiguration = new Component.BibleView.Configuration.ViewConfiguration();

                MessengerInfoMessage.SendExceptionMessage(this, Properties.Resources.FailedToReadConfigMessageText, ex);
            }
        }

        /// <summary>
        /// Gets the common commands.
        /// </summary>
        /// <value>The common commands.</value>
        public Collection<SupportedCommand> CommonCommands {
            get {
                m_commonCommands = new Collection<SupportedCommand>();
                ISupportedCommonCommands supportedCommands;

                // Collects commands from the current view of each container of the current
                // document only, in container order and without removing duplicates.
                foreach (ViewContainer viewContainer in m_viewDocument.ViewContainers) {
                    supportedCommands = viewContainer.CurrentView as ISupportedCommonCommands;
                    if (supportedCommands != null && supportedCommands.CommonCommands != null) {
                        foreach (SupportedCommand command in supportedCommands.CommonCommands) {
                            m_commonCommands.Add(command);
                        }
                    }
                }

                return m_commonCommands;
            }
        }
    }
}
