/*
 * Plugin entry point for the multimedia panel. It supplies the module's name, author, version and
 * images, and one toggle toolbar button. It creates a single MultimediaManagerPanel when the panel
 * is first requested. It asks the host to show or hide the panel by raising DockPanelShowHide,
 * which allows bottom docking only. The host reports the panel's real visibility through
 * PanelsVisibilityChange, which keeps the button's checked state in line with it. On Closing, the
 * panel's catalogues are saved if the panel was ever created.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;

using Component.Multimedia.DockPanels;

namespace Component.Multimedia
{
    public class ModuleProxy: BaseDockPanelProxy, IPluginModule, IPluginInfo
    {
        const string MULTIMEDIA_MANAGER_PANEL_NAME = "multimediaManagerPanelName";
        MultimediaManagerPanel _multimediaManagersPanel;
        Collection<CommandToolItem> _panelsShowingButtons;

        public override event System.EventHandler<PanelCreationEventArgs> DockPanelShowHide;

        public string ModuleName { get { return Properties.Resources.ModuleName; } }

        /// <summary>
        /// Taken from the assembly's version attribute.
        /// </summary>
        public string ModuleVersion { get { return GetType().Assembly.GetName().Version.ToString(); } }

        public string Author { get { return Properties.Resources.ModuleAuthor; } }

        public string Description { get { return Properties.Resources.ModuleDescription; } }

        public BitmapImage ModuleImage { get { return CommonFunctions.GetImage(Properties.Resources.MultimediaManager16); } }
        public BitmapImage ModuleImageBig { get { return CommonFunctions.GetImage(Properties.Resources.MultimediaManager32); } }

        public int LoadSequence { get { return 1600; } }

        /// <summary>
        /// Built once on first read and cached. Its one button carries
        /// MULTIMEDIA_MANAGER_PANEL_NAME as UniqueName, which PanelsVisibilityChange and the click
        /// handler use to find it again.
        /// </summary>
        public override Collection<CommandToolItem> PanelShowingButtons
        {
            get
            {
                if (_panelsShowingButtons == null)
                {
                    _panelsShowingButtons = new Collection<CommandToolItem>();

                    CommandToolItem button = new CommandToolItem();

                    button.DynamicButtonDescription = new ToolButtonDefinition();
                    button.DynamicButtonDescription.Width = 50;
                    button.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Right;
                    button.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
                    button.DynamicButtonDescription.IsToggleable = true;

                    button.DynamicButtonDescription.Header = Properties.Resources.ButtonHeader;
                    button.ToolTip = Properties.Resources.ButtonToolTip;

                    button.DynamicButtonDescription.UniqueName = MULTIMEDIA_MANAGER_PANEL_NAME;
                    button.DynamicButtonDescription.Image = new Image();
                    button.DynamicButtonDescription.Image.BeginInit();
                    button.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.MultimediaManager16);
                    button.DynamicButtonDescription.Image.EndInit();
                    button.DynamicButtonDescription.LargeImage = new Image();
                    button.DynamicButtonDescription.LargeImage.BeginInit();
                    button.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.MultimediaManager32);
                    button.DynamicButtonDescription.LargeImage.EndInit();

                    button.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;

                    _panelsShowingButtons.Add(button);
                }

                return _panelsShowingButtons;
            }
        }

        public ModuleProxy()
        {
            MessengerOpenDocument.OpenDocument += MessengerOpenDocument_OpenDocument;
        }

        public void Closing()
        {
            if (_multimediaManagersPanel != null)
            {
                _multimediaManagersPanel.SaveConfiguration();
            }
        }

        public void Initialize(PluginInitData initData)
        {
        }

        public override void RequestShowPanels()
        {
            CreateOrShowHideView(true);
        }

        /// <summary>
        /// Panels from other modules are ignored. For this panel, the host's visibility is copied
        /// into the toggle button.
        /// </summary>
        public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
        {
            if (MULTIMEDIA_MANAGER_PANEL_NAME.Equals(panelName))
            {
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(b => b.DynamicButtonDescription.UniqueName.Equals(panelName, System.StringComparison.Ordinal));
                if (button != null)
                {
                    button.IsChecked = isVisible;
                }
            }
        }

        /// <summary>
        /// The panel is created once and reused, so its loaded tree and player survive being
        /// hidden. NaN height and width mean WPF Auto size, so the dock host sizes the panel.
        /// </summary>
        void CreateOrShowHideView(bool makeVisible)
        {
            if (_multimediaManagersPanel == null)
            {
                _multimediaManagersPanel = new MultimediaManagerPanel();
                _multimediaManagersPanel.Height = double.NaN;
                _multimediaManagersPanel.Width = double.NaN;
            }

            // With no subscriber nothing is shown, but the panel is still created.
            if (DockPanelShowHide != null)
            {
                Image image = new Image();
                image.BeginInit();
                image.Source = CommonFunctions.GetImage(Properties.Resources.MultimediaManager16);
                image.Stretch = Stretch.None;
                image.EndInit();

                // The panel is first docked at the bottom.
                DockPanelShowHide(this, new PanelCreationEventArgs(_multimediaManagersPanel,
                                                                    makeVisible,
                                                                    Properties.Resources.TabName,
                                                                    image,
                                                                    AllowDockType.Bottom,
                                                                    MULTIMEDIA_MANAGER_PANEL_NAME));
            }
        }

        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
        {

        }

        /// <summary>
        /// The first click always creates and shows the panel. Later clicks find this button by the
        /// control that raised the event and use its toggled state to show or hide the panel.
        /// </summary>
        void ButtonShowHideViewPanel_Click(object sender, System.EventArgs e)
        {
            if (_multimediaManagersPanel == null)
            {
                CreateOrShowHideView(true);
            }
            else
            {
                CommandToolItem button = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
                CreateOrShowHideView(button.IsChecked);
            }
        }
    }
}
