/*
 * Plugs the bible books explorer into the host as a dockable panel with a toolbar, and keeps the
 * chosen bible translations. On construction it reads saved settings, matches the stored bible
 * codes against the available bibles, publishes the result in the shared settings bucket under
 * SelectedBibles, and builds its toolbar. The explorer panel is created on first show and sends
 * open-document messages for the chosen verse using the first selected bible, while verse
 * documents opened by others move the explorer's selection. On closing, the selected bible codes
 * are written back to the user's local settings folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Source.BibleData;
using System.IO;
using System.Xml.Serialization;
using Bible.Module.Common.Plugin.Commands;
using System.Windows.Media.Imaging;
using System.Windows;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Common.Data;
using System.ComponentModel;
using Bible.Common;
using Bible.Module.Common;
using Component.BibleManager.Data;
using Component.BibleManager.Properties;

namespace Component.BibleManager
{
    public class ManagerProxy: BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands
    {
        /// <summary>
        /// Unique name shared by the panel, its show/hide button, and the lookup in
        /// PanelsVisibilityChange.
        /// </summary>
        private const string BIBLEMANAGER_PANEL_NAME = "bibleManagerPanelName";
        private const string BIBLEMANAGER_SELECT_TRANS = "bibleManagerSelectTranslation";

        private const string CONFIGFILENAME = "Component.BibleManager.xml";


        /// <summary>
        /// Bibles chosen by the user, in order; the first one drives the explorer and the titles
        /// used when opening verses.
        /// </summary>
        private Collection<BibleInfo> _selectedBibles;
        /// <summary>
        /// Cache of the bibles found by BibleInfo.FindAvailableBibles, filled on read and refreshed
        /// before each selection dialog.
        /// </summary>
        private Collection<BibleInfo> AvailableBibles;

        private VerseNumber _currentVerse;
        private Component.BibleManager.DockPanel.BibleBooksExplorer BibleExplorer = null;
        private Window _mainAppWindow = null;

        public override event System.EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        private Collection<CommandToolItem> _panelsShowingButtons;
        private Collection<CommandStrip> _toolStrips;

        #region Public strings and functions

        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        /// <summary>
        /// Reports the version of the assembly that holds this class.
        /// </summary>
        public string ModuleVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public string Author
        {
            get
            {
                return Resources.ModuleAuthor;
            }
        }

        public string Description
        {
            get
            {
                return Resources.ModuleDescription;
            }
        }


        public System.Windows.Media.Imaging.BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(Resources.Book16);
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Resources.Book32);
            }
        }

        public int LoadSequence
        {
            get
            {
                return -1000000; // Load me as soon as possible, since document should be ready when other modules read documents, so I will be parsed before they are...
            }
        }

        private Configuration _mangerConf;
        public Configuration BibleManagerConfiguration
        {
            get { return _mangerConf; }
            set { _mangerConf = value; }
        }


        /// <summary>
        /// Assigning replaces the list and stores the same instance in the settings bucket, adding
        /// the key if it is absent, so other modules see the new selection.
        /// </summary>
        public Collection<BibleInfo> SelectedBibles
        {
            get { return _selectedBibles; }
            set
            {
                _selectedBibles = value;
                if (SettingsBucket.DataBucket.ContainsKey("SelectedBibles"))
                    SettingsBucket.DataBucket["SelectedBibles"] = SelectedBibles;
                else
                    SettingsBucket.DataBucket.Add("SelectedBibles", SelectedBibles);
            }
        }
        #endregion

        #region Proxy specific overrides and functions

        /// <summary>
        /// Order matters: configuration must be read before any panel is shown, since
        /// CreateOrShowHideView reads BibleManagerConfiguration and the selected list.
        /// </summary>
        public ManagerProxy()
        {
            _selectedBibles = new Collection<BibleInfo>();
            ReadConfiguration();
            MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(OpenDocument);
            CreateToolStrips();
            SettingsBucket.DataBucket.SettingsBucketChanged +=new SettingsBucketChangedHandler(DataBucket_SettingsBucketChanged);
        }

        /// <summary>
        /// When the shared selection changes, points an already created explorer at the first
        /// selected bible, or at none if the list is empty; before the explorer exists nothing
        /// happens, since creation reads the selection itself.
        /// </summary>
        private void DataBucket_SettingsBucketChanged(object sender, SettingsBucketChangedEvantArgs e)
        {
            if (e.Key == "SelectedBibles")
            {
                if (BibleExplorer != null)
                {
                    var selb = BibleInfo.GetSelectedBibles();
                    if (selb.Count > 0)
                        BibleExplorer.CurrentBible = selb[0];
                    else
                        BibleExplorer.CurrentBible = null;
                }
            }
        }

        /// <summary>
        /// Skips messages this proxy sent itself, so opening a verse from the explorer does not
        /// loop back into reselecting it; only non-null verse documents reach the explorer, and
        /// only once it exists.
        /// </summary>
        public void OpenDocument(object sender, Bible.Common.Actions.OpenDocumentEventArgs oa)
        {
            if (sender != this)
            {
                if (oa.Type == Bible.Common.Actions.DocumentType.BibleVerse)
                {
                    VerseNumber vn = oa.Document as VerseNumber;
                    if (vn != null && BibleExplorer != null)
                    {
                        BibleExplorer.SelectNode((VerseNumber)oa.Document);
                    }
                };
            };
        }

        /// <summary>
        /// Does nothing unless some receiver listens for documents. With at least one bible
        /// selected, the status message and document title use the first bible's book names, so a
        /// bible named X gives a title of "X, " followed by the reference; with none selected the
        /// title stays "??".
        /// </summary>
        private void BibleExplorer_ShowBibleItem(object sender, Component.BibleManager.Events.ShowBibleBooksEventArgs e)
        {
            if (MessengerOpenDocument.MessageReceiverExist && this.SelectedBibles != null)
            {
                _currentVerse = e.CurrentCode;
                string fname = "??";
                if (SelectedBibles.Count() > 0)
                {
                    MessengerInfoMessage.SendMessage(this, string.Format("{0} {1}", Resources.OpenText, e.CurrentCode.ToString(this.SelectedBibles[0].BibleBooks, false)), MessageType.Information);
                    fname = string.Format("{0}, {1}", this.SelectedBibles[0].Name, e.CurrentCode.ToString(this.SelectedBibles[0].BibleBooks, false));
                }
                else
                {
                    MessengerInfoMessage.SendMessage(this, string.Format("{0} {1}", Resources.OpenText, ""), MessageType.Information);
                }

                MessengerOpenDocument.Open(this, new OpenBibleDocumentEventArgs(e.CurrentCode, ModuleName, DocumentType.BibleVerse, fname, ModuleImage, null, null, null));
            }
        }

        /// <summary>
        /// Rescans available bibles each time, then opens the selection dialog owned by the main
        /// window; only a true dialog result, not false or null, replaces the selection, and it
        /// goes through the property setter so the settings bucket is updated.
        /// </summary>
        private void SelectBibles_Click(object sender, System.EventArgs e)
        {
            AvailableBibles = BibleInfo.FindAvailableBibles();

            Forms.FrmBiblesSelection selForm = new Forms.FrmBiblesSelection();
            selForm.Owner = _mainAppWindow;
            selForm.AvailableBibles = AvailableBibles;
            selForm.SelectedBibles = SelectedBibles;

            if (selForm.ShowDialog().GetValueOrDefault())
            {
                SelectedBibles = selForm.SelectedBibles;
            };
        }

        /// <summary>
        /// We intercept only button show/hide
        /// </summary>
        private void ButtonShowHideViewPanel_Click(object sender, System.EventArgs e)
        {
            // The first click creates the panel and shows it; later clicks show or hide it
            // according to the checked state of the toggle button that contains the sender.
            if (BibleExplorer == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                CommandToolItem b1 = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(b1.IsChecked);
            }
        }

        private void BibleExplorer_Disposed(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Saves to the user's local settings folder, which ReadConfiguration checks before the
        /// application folder.
        /// </summary>
        public void Closing()
        {
            string AppLocalConfiguration = CommonFunctions.GetUserLocalSettingsFolder();
            WriteConfiguration(Path.Combine(AppLocalConfiguration, CONFIGFILENAME));
        }

        public void Initialize(PluginInitData initData)
        {

            // Kept as the owner window for the bible selection dialog.
            _mainAppWindow = initData.MainApplication;
        }

        public override void RequestShowPanels()
        {
            CreateOrShowHideView(true);
        }

        /// <summary>
        /// Keeps the toggle button's checked state in step with the panel's actual visibility when
        /// the host reports a change for this panel.
        /// </summary>
        public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
            if (BIBLEMANAGER_PANEL_NAME.Equals(panelName))
            {
                // The button is found by ordinal comparison of its unique name; if none matches,
                // nothing changes.
                var b1 = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
                if (b1 != null)
                {
                    b1.IsChecked = isVisible;
                }
            }
        }
        #endregion

        #region Toolbar responce szone

        public override Collection<CommandToolItem> PanelShowingButtons 
        {
            get
            {
                // Built once on first access and then reused, so later clicks and visibility
                // updates find the same button instance.
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();

                    CommandToolItem item = new CommandToolItem();
                    item.DynamicButtonDescription = new ToolButtonDefinition();
                    item.DynamicButtonDescription.Width = 50;
                    item.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
                    item.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
                    item.DynamicButtonDescription.IsToggleable = true;
                    item.DynamicButtonDescription.Header = Resources.TabName;
                    item.ToolTip = Resources.TabName;
                    item.DynamicButtonDescription.UniqueName = BIBLEMANAGER_PANEL_NAME;
                    item.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
                    item.DynamicButtonDescription.Image.BeginInit();
                    item.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.Book16);
                    item.DynamicButtonDescription.Image.EndInit();
                    item.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
                    item.DynamicButtonDescription.LargeImage.BeginInit();
                    item.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.Book32);
                    item.DynamicButtonDescription.LargeImage.EndInit();
                    item.DynamicButtonDescription.Click = new System.Windows.RoutedEventHandler(ButtonShowHideViewPanel_Click);

                    _panelsShowingButtons.Add(item);
                }
                return _panelsShowingButtons;
            }
        }
        
        public Collection<CommandStrip> ToolStrips
        {
            get { return _toolStrips; }
        }

        /// <summary>
        /// Builds a single strip with one group holding one non-toggle button that opens the bible
        /// selection dialog; it runs from the constructor, so ToolStrips is ready before the host
        /// asks for it.
        /// </summary>
        private void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();

            CommandStrip stripMain = new CommandStrip() { Name = Resources.BibleManagerToolbarHeader, LocationDesiredSequence = 1, LocationDesiredRow = 0 };
            _toolStrips.Add(stripMain);
            stripMain.ToolGroupType = ToolGroupType.BibleBrowser;
            stripMain.ToolGroups = new Collection<ToolGroup>();
            ToolGroup consultGroup = new ToolGroup() { Name = Resources.BibleManagerVersionSelectionGroup };
            stripMain.ToolGroups.Add(consultGroup);
            consultGroup.ToolItems = new Collection<CommandToolItem>();
            CommandToolItem item = new CommandToolItem();
            item.DynamicButtonDescription = new ToolButtonDefinition();
            item.DynamicButtonDescription.Width = 50;
            item.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
            item.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            item.DynamicButtonDescription.IsToggleable = false;
            item.DynamicButtonDescription.Header = Resources.SelectBibles;
            item.ToolTip = Resources.SelectBiblesButtonHeader;
            item.DynamicButtonDescription.UniqueName = BIBLEMANAGER_SELECT_TRANS;
            item.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
            item.DynamicButtonDescription.Image.BeginInit();
            item.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.SelectTranslation16);
            item.DynamicButtonDescription.Image.EndInit();
            item.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            item.DynamicButtonDescription.LargeImage.BeginInit();
            item.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.SelectTranslation32);
            item.DynamicButtonDescription.LargeImage.EndInit();
            item.DynamicButtonDescription.Click = new RoutedEventHandler(SelectBibles_Click);

            consultGroup.ToolItems.Add(item);
        }

        #endregion

        private void CreateOrShowHideView(bool makeVisible)
        {
            // The explorer is created only once, seeded with the saved explorer settings and the
            // first selected bible or null, and its item requests are routed to
            // BibleExplorer_ShowBibleItem.
            if (BibleExplorer == null)
            {
                BibleExplorer = new Component.BibleManager.DockPanel.BibleBooksExplorer();
                BibleExplorer.SetExplorerConfiguration(BibleManagerConfiguration.ExplorerConfiguration, _selectedBibles.Count() > 0? _selectedBibles[0]:null);
                BibleExplorer.ShowBibleItem += new Component.BibleManager.Events.ShowBibleBooksEventHandler(BibleExplorer_ShowBibleItem);
                // NaN lets WPF size the control automatically from its container.
                BibleExplorer.Height = Double.NaN;
                BibleExplorer.Width = Double.NaN;
            }

            // Without a subscriber nothing is shown, though the explorer is still created; each
            // call sends a new icon and asks for left docking.
            if (DockPanelShowHide != null)
            {
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                img.BeginInit();
                img.Source = CommonFunctions.GetImage(Resources.Book16);
                img.Stretch = System.Windows.Media.Stretch.None;
                img.EndInit();
                DockPanelShowHide(this, new PanelCreationEventArgs(BibleExplorer, makeVisible, Resources.TabName, img, AllowDockType.Left, BIBLEMANAGER_PANEL_NAME));
            }
        }

        /// <summary>
        /// Rebuilds the stored code list from the current selection before serializing, so the file
        /// reflects what is selected now. Any error is reported and gives false; the writer is
        /// closed either way.
        /// </summary>
        public bool WriteConfiguration(string filename)
        {
            BibleManagerConfiguration.SelectedBibles.Clear();
            foreach (var bib in _selectedBibles)
            {
                BibleManagerConfiguration.SelectedBibles.Add(bib.Code);
            };
            // Declared outside the try so the finally block can close it even when serialization
            // throws.
            TextWriter writer = null;
            try
            {
                var serializer = new XmlSerializer(BibleManagerConfiguration.GetType());
                writer = new StreamWriter(filename);
                serializer.Serialize(writer, BibleManagerConfiguration); 
                writer.Flush();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(this, Resources.FailedToSaveConfigError, ex);
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
            return true;
        }

        /// <summary>
        /// Looks first in the user's local settings folder, then in the application root folder.
        /// </summary>
        public void ReadConfiguration()
        {
            string AppMachineConfiguration = CommonFunctions.GetApplicationRootFolder();
            string AppLocalConfiguration = CommonFunctions.GetUserLocalSettingsFolder();
            string filename = Path.Combine(AppLocalConfiguration, CONFIGFILENAME);

            if (!File.Exists(filename))
            {
                filename = Path.Combine(AppMachineConfiguration, CONFIGFILENAME);
                if (!File.Exists(filename))
                {
                    // With no file at all, the empty selection is published and defaults are used;
                    // this early return skips the try block and its finally.
                    SettingsBucket.DataBucket.Add("SelectedBibles", _selectedBibles);
                    MessengerInfoMessage.SendMessage(this, "No configuration file found", MessageType.Error);
                    BibleManagerConfiguration = new Configuration();
                    return;
                };            
            };

            // Declared outside the try so finally can close it.
            FileStream reader = null;
            try
            {
                var serializer = new XmlSerializer(typeof(Configuration));
                // FileMode.Open requires the file to exist, and its presence was checked above.
                reader = new FileStream(filename, FileMode.Open);
                BibleManagerConfiguration = (Configuration)serializer.Deserialize(reader);

                if (this.AvailableBibles == null)
                    AvailableBibles = BibleInfo.FindAvailableBibles();

                // Resolves saved codes in saved order against the available bibles: each match is
                // added and its books get a back reference to it, unknown codes are dropped, and a
                // code saved twice is added twice. For example, saved codes A and B with only B
                // available give a selection of just B.
                foreach (var b in BibleManagerConfiguration.SelectedBibles)
                {
                    foreach (var bib in this.AvailableBibles)
                    {
                        if (bib.Code == b)
                        {
                            foreach (var bb in bib.BibleBooks)
                            {
                                bb.Bible = bib;
                            }
                            _selectedBibles.Add(bib);
                        }
                    }
                };

            }
            catch (Exception ex)
            {
                // A broken or unreadable file falls back to default settings, keeping any bibles
                // already matched before the error.
                MessengerInfoMessage.SendExceptionMessage(this, Resources.FailedToReadConfigError, ex);
                BibleManagerConfiguration = new Configuration();
            }
            finally
            {
                // Runs whether reading succeeded or failed, so the selection list is published in
                // the bucket in both cases.
                SettingsBucket.DataBucket.Add("SelectedBibles", _selectedBibles);

                if (reader != null)
                    reader.Close();
            }
        }
    }
}
