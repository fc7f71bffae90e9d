namespace Component.Images
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;

  using Bible.Common;
  using Bible.Common.Actions;
  using Bible.Module.Common.Plugin;
  using Bible.Module.Common.Plugin.Commands;
  using Component.Images.DockPanels;

  /// <summary>
  /// Plugin entry point. It owns one panel, created the first time it is shown, and the toggle
  /// button that shows or hides it.
  /// </summary>
  public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo
  {
    #region Constants
    private const string IMAGE_MANAGER_PANEL_NAME = "imageManagerPanelName";
    #endregion

    private ImagesManagerPanel _imageManagersPanel;
    private Collection<CommandToolItem> _panelsShowingButtons;

    /// <summary>Occurs when a dock panel should be shown or hidden.</summary>
    public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;

    #region IPluginModule Members

    /// <summary>
    /// Gets the name of the module.
    /// </summary>
    /// <value></value>
    public string ModuleName
    {
      get { return Component.Images.Properties.Resources.ModuleName; }
    }

    /// <summary>
    /// Gets the version of the module.
    /// </summary>
    /// <value></value>
    public string ModuleVersion
    {
      get { return this.GetType().Assembly.GetName().Version.ToString(); }
    }

    /// <summary>
    /// Gets the author of the module.
    /// </summary>
    /// <value></value>
    public string Author
    {
      get { return Component.Images.Properties.Resources.ModuleAuthor; }
    }

    /// <summary>
    /// Gets the short description about the module.
    /// </summary>
    /// <value></value>
    public string Description
    {
      get { return Component.Images.Properties.Resources.ModuleDescription; }
    }

    /// <summary>
    /// Gets the image for the module
    /// </summary>
    public BitmapImage ModuleImage
    {
      get { return CommonFunctions.GetImage(Component.Images.Properties.Resources.ImagesManager16); }
    }

    /// <summary>
    /// Gets the big image for the module.
    /// </summary>
    public BitmapImage ModuleImageBig
    {
      get { return CommonFunctions.GetImage(Component.Images.Properties.Resources.ImagesManager32); }
    }

    /// <summary>
    /// Gets when this DLL should be executed when loading a module.
    /// The smaller, the first
    /// </summary>
    public int LoadSequence
    {
      get { return 1800; }
    }
    #endregion

    #region IPluginInfo Members

    /// <summary>
    /// Gets the panels showing buttons.
    /// </summary>
    /// <value>The panels showing buttons.</value>
    public override Collection<CommandToolItem> PanelShowingButtons
    {
      get
      {
        // Built once and cached. PanelsVisibilityChange and the click handler read
        // _panelsShowingButtons directly, so this getter must run before them.
        if (_panelsShowingButtons == null)
        {
          _panelsShowingButtons = new Collection<CommandToolItem>();
          CommandToolItem button = new CommandToolItem();
          button.DynamicButtonDescription = new ToolButtonDefinition();
          button.DynamicButtonDescription.Width = 50;
          button.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Bottom;
          button.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.Either;
          // Toggleable so IsChecked can follow whether the panel is visible.
          button.DynamicButtonDescription.IsToggleable = true;
          button.DynamicButtonDescription.Header = Images.Properties.Resources.ButtonHeader;
          button.ToolTip = Images.Properties.Resources.ButtonToolTip;
          // This name ties the button to the panel. It must match the name passed in
          // CreateOrShowHideView and compared in PanelsVisibilityChange.
          button.DynamicButtonDescription.UniqueName = IMAGE_MANAGER_PANEL_NAME;
          button.DynamicButtonDescription.Image = new Image();
          button.DynamicButtonDescription.Image.BeginInit();
          button.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.Images.Properties.Resources.ImagesManager16);
          button.DynamicButtonDescription.Image.EndInit();
          button.DynamicButtonDescription.LargeImage = new Image();
          button.DynamicButtonDescription.LargeImage.BeginInit();
          button.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.Images.Properties.Resources.ImagesManager32);
          button.DynamicButtonDescription.LargeImage.EndInit();
          button.DynamicButtonDescription.Click = new RoutedEventHandler(ButtonShowHideViewPanel_Click);

          _panelsShowingButtons.Add(button);
        }

        return _panelsShowingButtons;
      }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the ModuleProxy class.
    /// </summary>
    public ModuleProxy()
    {
      // attach to the messenger to be able to send a message to ourself
      MessengerOpenDocument.OpenDocument += this.MessengerOpenDocument_OpenDocument;
    }
    #endregion

    /// <summary>
    /// called when main program is closing so that this Dll can close resources that it is using
    /// </summary>
    public void Closing()
    {
      // The panel exists only after it has been shown once; if it never was, nothing is saved.
      if (_imageManagersPanel != null)
      {
        _imageManagersPanel.SaveConfiguration();
      }
    }

    /// <summary>
    /// called to initialize this component
    /// </summary>
    /// <param name="initData">data needed to initialize this component</param>
    public void Initialize(PluginInitData initData)
    {
    }

    /// <summary>
    /// We want to make the dock panel the forefront and show it
    /// </summary>
    public override void RequestShowPanels()
    {
      CreateOrShowHideView(true);
    }

    /// <summary>
    /// Sets whether one of the panels is displayed.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <param name="panelName">Name of the panel.</param>
    /// <param name="isVisible">if set to <c>true</c> the panel is showing.</param>
    public override void PanelsVisibilityChange(Control control, string panelName, bool isVisible)
    {
      // Both the panel name check and the button lookup compare ordinally.
      if (IMAGE_MANAGER_PANEL_NAME.Equals(panelName))
      {
        CommandToolItem item = _panelsShowingButtons.FirstOrDefault(
          b => b.DynamicButtonDescription.UniqueName.Equals(panelName, StringComparison.Ordinal));
        if (item != null)
        {
          item.IsChecked = isVisible;
        }
      }
    }

    /// <summary>
    /// Creates or shows the view.
    /// </summary>
    /// <param name="makeVisible">if set to <c>true</c> [make visible].</param>
    private void CreateOrShowHideView(bool makeVisible)
    {
      // Created once and reused for every show or hide. NaN width and height mean Auto in WPF,
      // leaving the size to the dock host.
      if (_imageManagersPanel == null)
      {
        _imageManagersPanel = new ImagesManagerPanel();
        _imageManagersPanel.Height = double.NaN;
        _imageManagersPanel.Width = double.NaN;
      }

      // With no subscriber, the panel is created but never handed to the host.
      if (DockPanelShowHide != null)
      {
        Image image = new Image();
        image.BeginInit();
        image.Source = CommonFunctions.GetImage(Component.Images.Properties.Resources.ImagesManager16);
        image.Stretch = System.Windows.Media.Stretch.None;
        image.EndInit();
        DockPanelShowHide(this,
                          new PanelCreationEventArgs(_imageManagersPanel, makeVisible, Images.Properties.Resources.TabName, image, AllowDockType.Bottom, IMAGE_MANAGER_PANEL_NAME));
      }
    }

    /// <summary>
    /// this method is called when the messenger wants to open a document.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="oa"></param>
    public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
    {
    }

    /// <summary>
    /// if showing then shows it and if hiding then hide it
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ButtonShowHideViewPanel_Click(object sender, EventArgs e)
    {
      // The first click always shows the panel. Later clicks follow the toggled state of the
      // button that contains the clicked control.
      if (_imageManagersPanel == null)
      {
        CreateOrShowHideView(true);
      }
      else
      {
        CommandToolItem item = _panelsShowingButtons.FirstOrDefault(p => p.ContainsControl(sender));
        CreateOrShowHideView(item.IsChecked);
      }
    }
  }
}
