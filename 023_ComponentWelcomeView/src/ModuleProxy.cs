/*
 * Plugs the welcome panel into the host as a dockable document panel with a toggleable toolbar
 * button. The constructor loads the WelcomeConfiguration from an XML file in the user's local
 * settings folder, falling back to defaults, and Closing writes it back. RequestShowPanels shows
 * the panel only when ShowAtStartup is set. The toolbar button and the panel's own ShowAtStartup
 * event both change that flag, because CreateOrShowHideView records each show or hide request in
 * it. The panel is created once and reused, and showing or hiding is done by raising
 * DockPanelShowHide for the host to handle.
 */
namespace Component.WelcomeView
{
	using System;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Imaging;
	using Bible.Common;
	using Bible.Common.Actions;
	using Bible.Common.XML;
	using Bible.Module.Common.Plugin;
	using Bible.Module.Common.Plugin.Commands;
	using Component.WelcomeView.Data;
	using Component.WelcomeView.DockPanels;

	public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
	{
		#region Member variables

		/// <summary>
		/// Unique name sent with the panel in PanelCreationEventArgs.
		/// </summary>
		private const string WELCOME_PANEL_NAME = "welcomeViewPanelName";
		private const string WELCOME_BUTTON_NAME = "welcomeViewButtonName";
		private WelcomePanelView _welcomeViewPanel;
		private Collection<CommandToolItem> _panelsShowingButtons;
		private const string WELCOME_CONFIG_FILE = "WelcomeConfiguraiton.xml";
		/// <summary>
		/// Shared by the constructor, Closing and every show/hide path; it is never null after
		/// construction, because the constructor substitutes a default on any load failure.
		/// </summary>
		public WelcomeConfiguration _configuration;

		/// <summary>
		/// Event raised when the dock panel is shown or hidden.
		/// </summary>
		public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

		#endregion Member variables

		#region Properties

		public string ModuleName
		{
			get
			{
				return Component.WelcomeView.Properties.Resources.ModuleName;
			}
		}

		public string ModuleVersion
		{
			get
			{
				// Version of the assembly that contains this proxy.
				return this.GetType().Assembly.GetName().Version.ToString();
			}
		}

		public string Author
		{
			get
			{
				return Component.WelcomeView.Properties.Resources.ModuleAuthor;
			}
		}

		public string Description
		{
			get
			{
				return Component.WelcomeView.Properties.Resources.ModuleDescription;
			}
		}

		public BitmapImage ModuleImage
		{
			get
			{
				return CommonFunctions.GetImage(Component.WelcomeView.Properties.Resources.WelcomeView16);
			}
		}

		public BitmapImage ModuleImageBig
		{
			get
			{
				return CommonFunctions.GetImage(Component.WelcomeView.Properties.Resources.WelcomeView32);
			}
		}

		public int LoadSequence
		{
			get
			{
				return 1200;
			}
		}

		/// <summary>
		/// Built on first access and cached. It holds a single toggleable button whose Click is
		/// ButtonShowHideViewPanel_Click, and PanelsVisibilityChange relies on that button sitting
		/// at index 0.
		/// </summary>
		public override Collection<CommandToolItem> PanelShowingButtons
		{
			get
			{
				if (_panelsShowingButtons == null)
				{
					_panelsShowingButtons = new Collection<CommandToolItem>();

					CommandToolItem viewCommandItem = new CommandToolItem();

					// Set the button in the toolbar
					viewCommandItem.DynamicButtonDescription = new ToolButtonDefinition();
					viewCommandItem.DynamicButtonDescription.Width = 60;
					viewCommandItem.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Top;
					viewCommandItem.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
					viewCommandItem.DynamicButtonDescription.IsToggleable = true;
					viewCommandItem.DynamicButtonDescription.Header = Component.WelcomeView.Properties.Resources.ButtonHeader;
					viewCommandItem.ToolTip = Component.WelcomeView.Properties.Resources.ButtonToolTip;
					viewCommandItem.DynamicButtonDescription.UniqueName = WELCOME_BUTTON_NAME;
					viewCommandItem.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
					viewCommandItem.DynamicButtonDescription.Image.BeginInit();
					viewCommandItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.WelcomeView.Properties.Resources.WelcomeView16);
					viewCommandItem.DynamicButtonDescription.Image.EndInit();
					viewCommandItem.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
					viewCommandItem.DynamicButtonDescription.LargeImage.BeginInit();
					viewCommandItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.WelcomeView.Properties.Resources.WelcomeView32);
					viewCommandItem.DynamicButtonDescription.LargeImage.EndInit();

					viewCommandItem.DynamicButtonDescription.Click = ButtonShowHideViewPanel_Click;
					_panelsShowingButtons.Add(viewCommandItem);
				}

				return _panelsShowingButtons;
			}
		}

		#endregion Properties

		#region constructor

		public ModuleProxy()
		{
			try
			{
				// Any exception, such as a missing or unreadable file, leaves a new configuration
				// whose ShowAtStartup is true.
				_configuration = Serialization.XmlDeserialize<WelcomeConfiguration>(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), WELCOME_CONFIG_FILE));
			}
			catch
			{
				_configuration = new WelcomeConfiguration();
			}
		}

		#endregion constructor

		#region public functions

		public void Initialize(PluginInitData initData)
		{
		}

		public void Closing()
		{
			// Persists the flag, so the last show/hide choice decides whether the panel opens at
			// the next start.
			Serialization.XmlSerialize(_configuration, Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), WELCOME_CONFIG_FILE));
		}

		public override void RequestShowPanels()
		{
			if (_configuration.ShowAtStartup)
			{
				CreateOrShowHideView(true);
			}
		}

		private void CreateOrShowHideView(bool makeVisible)
		{
			// Set before anything else, so hiding the panel with the button also turns off showing
			// it at startup.
			_configuration.ShowAtStartup = makeVisible;
			if (_welcomeViewPanel == null)
			{
				_welcomeViewPanel = new WelcomePanelView();
				_welcomeViewPanel._chkDoNotShowAnyMore.IsChecked = _configuration.ShowAtStartup;
				// The panel's checkbox reports through this event, which overwrites the flag in
				// _welcomeViewPanel_ShowAtStartup.
				_welcomeViewPanel.ShowAtStartup += _welcomeViewPanel_ShowAtStartup;
				// NaN width and height make WPF size the panel automatically instead of to a fixed
				// size.
				_welcomeViewPanel.Height = double.NaN;
				_welcomeViewPanel.Width = double.NaN;
			}

			// With no subscriber nothing is shown or hidden, although the flag above has already
			// changed.
			if (DockPanelShowHide != null)
			{
				System.Windows.Controls.Image panelImage = new System.Windows.Controls.Image();
				panelImage.BeginInit();
				panelImage.Source = CommonFunctions.GetImage(Component.WelcomeView.Properties.Resources.WelcomeView16);
				panelImage.Stretch = System.Windows.Media.Stretch.None;
				panelImage.EndInit();
				// A new icon is built on every call, while the host receives the same panel
				// instance each time with the requested visibility, the document dock type and the
				// panel name.
				DockPanelShowHide(this, new PanelCreationEventArgs(_welcomeViewPanel, makeVisible, Component.WelcomeView.Properties.Resources.ViewName, panelImage, Bible.Module.Common.Plugin.AllowDockType.Document, WELCOME_PANEL_NAME));
			}
		}

		public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
		{
			// Keeps the toggle button in step when the host shows or hides the panel; this needs
			// PanelShowingButtons to have been read earlier so that the collection exists.
			_panelsShowingButtons[0].IsChecked = isVisible;
		}

		#endregion public functions

		/// <summary>
		/// Change so the panel is not shown at startup if not intended.
		/// </summary>
		void _welcomeViewPanel_ShowAtStartup(bool show)
		{
			this._configuration.ShowAtStartup = show;
		}

		private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
		{
			CommandToolItem viewItem;

			if (_welcomeViewPanel == null)
			{
				// The first click always creates and shows the panel.
				CreateOrShowHideView(true);
			}
			else
			{
				// Later clicks find the button that raised the event and pass its already toggled
				// IsChecked, so the panel follows the button's state.
				viewItem = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
				CreateOrShowHideView(viewItem.IsChecked);
			}
		}
	}
}
