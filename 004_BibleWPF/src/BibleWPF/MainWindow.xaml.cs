/*
 * Loads plugin modules from the application folder, initializes each with a reference to this
 * ribbon window, and on Loaded turns their tool strips, panel buttons and configuration pages into
 * ribbon groups, buttons and backstage tabs. Plugin panels arrive through DockPanelShowHide events
 * and are wrapped in AvalonDock DockableContent panes whose Tag holds the object that raised the
 * event. The panes' activation, state and closing events go back to that object and set which
 * backstage commands and rich-text formatting controls are enabled. Window bounds and theme are
 * read from per-user settings when the window is constructed; the dock layout is restored when the
 * docking manager loads. Both are written back when the window closes. The order matters: the
 * constructor reads the layout, then Loaded applies the theme, adds tools before panels, and
 * queues the configuration tabs last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using AvalonDock;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;
using Bible.Controls;
using Bible.Controls.FontDialog;
using Bible.Module.Common.Controls;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.CommonCommands;
using Bible.Module.Common.Plugin.Configuration;
using BibleWPF.Classes;
using Fluent;
using WpfBible.Controls;
using TabItem = System.Windows.Controls.TabItem;

namespace BibleWPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        /// <summary>
        /// File name, inside the user's local settings folder, of the window bounds, maximised flag
        /// and theme that SaveApplicationLayout writes and ReadApplicationLayout reads.
        /// </summary>
        private const string LAYOUT_CONFIG = "appmain.layout";
        /// <summary>
        /// File name, in the same folder, of the AvalonDock pane layout; it is saved on closing and
        /// restored in MainDockingManager_Loaded.
        /// </summary>
        private const string LAYOUT_WND_CONFIG = "win.layout";

        /// <summary>
        /// Gets or sets the search dialog.
        /// </summary>
        /// <value>The search dialog.</value>
        public Controls.SearchDialog SearchDialog { get; set; }

        /// <summary>
        /// Plugin objects found at startup and sorted with PluginComparer. Being untyped, each
        /// consumer tests for the interface it needs (BaseDockPanelProxy, IToolCommands,
        /// ISearchControl, IConfigurableComponent and others), while the constructor and closing
        /// handler enumerate every element as IPluginModule.
        /// </summary>
        public ArrayList BiblePlugins { get; set; }

        /// <summary>
        /// The font sizes that appear in the Font Size box by default
        /// </summary>
        private static readonly double[] CommonlyUsedFontSizes = new[]
                                                                 {
                                                                     3.0,
                                                                     4.0,
                                                                     5.0,
                                                                     6.0,
                                                                     6.5,
                                                                     7.0,
                                                                     7.5,
                                                                     8.0,
                                                                     8.5,
                                                                     9.0,
                                                                     9.5,
                                                                     10.0,
                                                                     10.5,
                                                                     11.0,
                                                                     11.5,
                                                                     12.0,
                                                                     12.5,
                                                                     13.0,
                                                                     13.5,
                                                                     14.0,
                                                                     15.0,
                                                                     16.0,
                                                                     17.0,
                                                                     18.0,
                                                                     19.0,
                                                                     20.0,
                                                                     22.0,
                                                                     24.0,
                                                                     26.0,
                                                                     28.0,
                                                                     30.0,
                                                                     32.0,
                                                                     34.0,
                                                                     36.0,
                                                                     38.0,
                                                                     40.0,
                                                                     44.0,
                                                                     48.0,
                                                                     52.0,
                                                                     56.0,
                                                                     60.0,
                                                                     64.0,
                                                                     68.0,
                                                                     72.0,
                                                                     76.0,
                                                                     80.0,
                                                                     88.0,
                                                                     96.0,
                                                                     104.0,
                                                                     112.0,
                                                                     120.0,
                                                                     128.0,
                                                                     136.0,
                                                                     144.0
                                                                 };


        /// <summary>
        /// Bounds and theme read at construction. This stays null when the layout file is missing
        /// or cannot be read; MainWindow_Loaded then applies no saved theme, and the window keeps
        /// its initial position and size.
        /// </summary>
        private AppConfiguration _appConfiguration = null;
        /// <summary>
        /// Editable BibleRichTextBox of the active pane that the font and paragraph ribbon controls
        /// act on. SetEditCommandsForContent sets it, and it is null when the active pane has no
        /// such box or the box is read-only, which makes ApplyPropertyValueToSelectedText do
        /// nothing.
        /// </summary>
        private BibleRichTextBox _currentInputDocument = null;
        /// <summary>
        /// True only while RunEditingButtonUpdate writes the selection's font name and size into
        /// the combo boxes, so any SelectionChanged those writes raise is not applied back to the
        /// document.
        /// </summary>
        private bool _isUpdatingFontValues = false;
        /// <summary>
        /// The search result panels by their index; each is made for the first results sent to it.
        /// </summary>
        private readonly Dictionary<int, Controls.SearchResultsPanel> _searchResultPanels = new Dictionary<int, Controls.SearchResultsPanel>();

        #region Class functions

        /// <summary>
        /// Set when the instance is created, since field initializers run before the constructor
        /// body; MainWindow_Loaded reports the time elapsed since then as the startup time.
        /// </summary>
        private DateTime _startupTime = DateTime.Now;

        /// <summary>
        /// Order of construction: shared settings, XAML controls, font lists, plugin discovery and
        /// sorting, event wiring, per-plugin Initialize, and finally the saved window bounds.
        /// Ribbon content and panels are built later, in MainWindow_Loaded.
        /// </summary>
        public MainWindow()
        {
            // A failure outside a single plugin's Initialize is reported as an application load
            // error and skips every remaining step, but the window is still created.
            try
            {
                // Runs before InitializeComponent and before any plugin is initialized, so the
                // values are in the bucket before either can read them.
                InitializeSettingsBucket();

                // Must come before the following steps, which use named XAML controls such as
                // CmbFontNames and CmbFontSizes.
                InitializeComponent();

                InitializeFontFamilyList();

                // The size box lists a fixed set of doubles from 3 to 144; a picked entry is
                // applied to the selection as that double by FontSize_SelectionChanged.
                CmbFontSizes.ItemsSource = CommonlyUsedFontSizes;


                /* Load plugin interface  */
                PluginLoader loader = new PluginLoader();

                // Searches the application root folder for types implementing IPluginModule.
                BiblePlugins = loader.FindPlugins(typeof(IPluginModule), CommonFunctions.GetApplicationRootFolder());
                // Sorting fixes the order in which plugins are initialized and later add their
                // ribbon groups, buttons, configuration tabs and New commands.
                BiblePlugins.Sort(new PluginComparer());

                Closing += MainWindow_Closing;
                Loaded += MainWindow_Loaded;
                // Search results sent through MessengerSearchResults are shown in bottom-docked
                // result panes, one per panel index.
                MessengerSearchResults.Results += MessengerSearchResults_Results;

                // One init data object is shared by every plugin and gives each a reference to
                // this window.
                PluginInitData initData = new PluginInitData()
                                          {
                                              MainApplication = this
                                          };

                // Each plugin is initialized inside its own try, so one failing module is reported
                // by name and the others still load. A failed module stays in BiblePlugins and is
                // still visited by every later loop.
                foreach (IPluginModule pM in BiblePlugins)
                {
                    try
                    {
                        pM.Initialize(initData);
                        // Panel plugins are subscribed here, before Loaded, so the
                        // DockPanelShowHide events they raise from RequestShowPanels in LoadPanels
                        // reach dockPnlCtrl_DockPanelShowHide.
                        BaseDockPanelProxy pCtrl = pM as BaseDockPanelProxy;
                        if (pCtrl != null)
                        {
                            pCtrl.DockPanelShowHide += dockPnlCtrl_DockPanelShowHide;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessengerInfoMessage.SendMessage
                            (this, String.Format(Properties.Resources.AddInInitializationFailureError, pM.ModuleName, ex),
                             MessageType.Error);
                    }
                }

                // Applying the saved bounds at the end of construction places the window before it
                // is first shown; the theme stored in the same file is applied later in
                // MainWindow_Loaded.
                ReadApplicationLayout();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendMessage
                    (this, String.Format("Application load error\r\n{0}", ex.ToString()), MessageType.Error);
            }
        }

        /// <summary>
        /// Called with the Tag of a pane whose active state changed. All four Save, SaveAs, Print
        /// and PrintPreview buttons are first disabled. Then each command the object declares with
        /// a QueryEnableCommmand callback sets its own button from that callback's answer. A
        /// command without a callback, or of another type such as New, leaves the buttons as they
        /// are, so a plugin must supply the callback for its button to become enabled.
        /// </summary>
        private void ActivateCommonCommands(object pluginProxy)
        {
            // Disable everything
            BackStageButtonSave.IsEnabled = false;
            BackStageButtonSaveAs.IsEnabled = false;
            BackStageButtonPrint.IsEnabled = false;
            BackStageButtonPrintPreview.IsEnabled = false;

            // A Tag that does not implement ISupportedCommonCommands leaves all four buttons
            // disabled.
            ISupportedCommonCommands inputCmds = pluginProxy as ISupportedCommonCommands;
            if (inputCmds != null)
                foreach (SupportedCommand cmd in inputCmds.CommonCommands)
                {
                    if (cmd.QueryEnableCommmand != null)
                    {
                        switch (cmd.SupportedCommandType)
                        {
                            case CommandType.Print:
                                BackStageButtonPrint.IsEnabled = cmd.QueryEnableCommmand.Invoke(cmd.SupportedCommandType);
                                break;
                            case CommandType.PrintPreview:
                                BackStageButtonPrintPreview.IsEnabled =
                                    cmd.QueryEnableCommmand.Invoke(cmd.SupportedCommandType);
                                break;
                            case CommandType.Save:
                                BackStageButtonSave.IsEnabled = cmd.QueryEnableCommmand.Invoke(cmd.SupportedCommandType);
                                break;
                            case CommandType.SaveAs:
                                bool enable = cmd.QueryEnableCommmand.Invoke(cmd.SupportedCommandType);
                                BackStageButtonSaveAs.IsEnabled = enable;
                                break;
                        }
                    }
                }
        }

        /// <summary>
        /// Wraps each system font family in a FontFamilyListItem, sorts them with the items' own
        /// comparison (Array.Sort uses their IComparable implementation), and binds the sorted
        /// array to the font name box. FontFamily_SelectionChanged relies on these items being
        /// FontFamilyListItem.
        /// </summary>
        private void InitializeFontFamilyList()
        {
            var fonts = Fonts.SystemFontFamilies;

            // Viewing the fonts as an ICollection gives a Count, which sizes the array before it
            // is filled in enumeration order.
            ICollection<FontFamily> fontList = fonts;
            if (fontList != null)
            {
                FontFamilyListItem[] fontFamilies = new FontFamilyListItem[fontList.Count];
                int fontIndex = 0;
                foreach (FontFamily fontFamily in fontList)
                {
                    fontFamilies[fontIndex++] = new FontFamilyListItem(fontFamily);
                }
                Array.Sort(fontFamilies);
                CmbFontNames.ItemsSource = fontFamilies;
            }
        }

        /// <summary>
        /// Loads the panels.
        /// </summary>
        private void LoadPanels()
        {
            // An exception outside one plugin's RequestShowPanels, or one rethrown for a proxy
            // without IPluginInfo, ends the whole loop. It is reported once, and the panels of
            // later plugins are not loaded.
            try
            {
                if (BiblePlugins.Count > 0)
                {
                    foreach (object modElem in BiblePlugins)
                    {
                        BaseDockPanelProxy pnlModule = modElem as BaseDockPanelProxy;

                        if (pnlModule != null)
                        {
                            // Every panel-showing button of a panel plugin goes into the View
                            // tab's panels group. A ready-made control supplied by the plugin is
                            // added as it is; otherwise a ribbon button is built from the button
                            // description.
                            if (pnlModule.PanelShowingButtons != null)
                            {
                                foreach (CommandToolItem buttonInfo in pnlModule.PanelShowingButtons)
                                {
                                    // The View tab is made visible only when at least one panel
                                    // button exists.
                                    RibbonTabView.Visibility = Visibility.Visible;
                                    if (buttonInfo.DynamicButtonDescription.ReadyCreatedControl == null)
                                        RibbonViewViewPanels.Items.Add(CreateToolbarButton(buttonInfo));
                                    else
                                        RibbonViewViewPanels.Items.Add(buttonInfo.DynamicButtonDescription.
                                                                       ReadyCreatedControl);
                                }
                            }

                            // Call on execute to show the item
                            try
                            {
                                // Asks the plugin to raise DockPanelShowHide for its panels, which
                                // docks them through dockPnlCtrl_DockPanelShowHide.
                                pnlModule.RequestShowPanels();
                            }
                            catch (Exception e)
                            {
                                // A plugin with IPluginInfo is reported by module name and the
                                // loop moves on; for any other proxy the exception is rethrown and
                                // stops the loop.
                                IPluginInfo info = pnlModule as IPluginInfo;
                                if (info != null)
                                {
                                    MessengerInfoMessage.SendExceptionMessage
                                        (
                                            this,
                                            String.Format(Properties.Resources.FailedToLoadPluginErrorMessage,
                                                          info.ModuleName), e);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessengerInfoMessage.SendExceptionMessage(this, e);
            }
        }

        /// <summary>
        /// Loads the tools.
        /// </summary>
        private void LoadTools()
        {
            try
            {
                // Each plugin that exposes tool strips gets one ribbon group per strip, placed on
                // the tab chosen by the strip's ToolGroupType.
                foreach (object modElem in BiblePlugins)
                {
                    IToolCommands toolCtrl = (modElem) as IToolCommands;

                    if ((toolCtrl != null) && (toolCtrl.ToolStrips != null))
                    {
                        foreach (var toolStrip in toolCtrl.ToolStrips)
                        {
                            RibbonGroupBox newToolGroup = CreateToolGroup(toolStrip);
                            // Null means CreateToolGroup already reported an error, so this strip
                            // is skipped.
                            if (newToolGroup == null) continue;
                            int toolIndex = 0;

                            // Add any items I can now
                            foreach (var groups in toolStrip.ToolGroups)
                            {
                                foreach (var buttonInfo in groups.ToolItems)
                                {
                                    if (buttonInfo.DynamicButtonDescription.ReadyCreatedControl == null)
                                        newToolGroup.Items.Add(CreateToolbarButton(buttonInfo));
                                    else
                                        newToolGroup.Items.Add(buttonInfo.DynamicButtonDescription.ReadyCreatedControl);
                                }
                                ++toolIndex;
                            }

                            // A tab is made visible only when a group is added to it; tabs that
                            // get no groups keep their visibility from the XAML. For example, a
                            // strip of type BooksBrowser makes RibbonTabBooks visible and adds the
                            // group to it.
                            switch (toolStrip.ToolGroupType)
                            {
                                case ToolGroupType.Tools:
                                    RibbonTabTools.Visibility = Visibility.Visible;
                                    RibbonTabTools.Groups.Add(newToolGroup);
                                    break;
                                case ToolGroupType.Reference:
                                    RibbonTabHome.Visibility = Visibility.Visible;
                                    RibbonTabHome.Groups.Add(newToolGroup);
                                    break;
                                case ToolGroupType.BooksBrowser:
                                    RibbonTabBooks.Visibility = Visibility.Visible;
                                    RibbonTabBooks.Groups.Add(newToolGroup);
                                    break;
                                case ToolGroupType.BibleBrowser:
                                    RibbonTabBible.Visibility = Visibility.Visible;
                                    RibbonTabBible.Groups.Add(newToolGroup);
                                    break;
                                case ToolGroupType.ViewGroup:
                                    RibbonTabView.Visibility = Visibility.Visible;
                                    RibbonTabView.Groups.Add(newToolGroup);
                                    break;
                                case ToolGroupType.MultimediaGroup:
                                    RibbonTabMultimedia.Visibility = Visibility.Visible;
                                    RibbonTabMultimedia.Groups.Add(newToolGroup);
                                    break;
                                default:
                                    // An unknown group type is reported with the module name, and
                                    // the group already filled with buttons is not added to any
                                    // tab.
                                    MessengerInfoMessage.SendMessage
                                        (this,
                                         String.Format("Unsupported tool group type {0} in module {1}",
                                                       toolStrip.ToolGroupType, ((IPluginModule)modElem).ModuleName), MessageType.Error);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception eL)
            {
                // An exception here ends the loop over the remaining plugins and is reported once.
                MessengerInfoMessage.SendExceptionMessage(this, eL);
            }
        }

        /// <summary>
        /// Returns null after reporting an error; the caller then skips that strip.
        /// </summary>
        private RibbonGroupBox CreateToolGroup(CommandStrip commandStrip)
        {
            // The launcher button appears only when the strip has a local configuration with at
            // least one page. The configuration is stored in Tag, which is where
            // newToolGroup_LauncherClick reads it when building the dialog.
            try
            {
                RibbonGroupBox newToolGroup = new RibbonGroupBox() {Header = commandStrip.Name};

                if ((commandStrip.LocalConfiguration != null) && (commandStrip.LocalConfiguration.ConfigurationPages != null) && (commandStrip.LocalConfiguration.ConfigurationPages.Count > 0))
                {
                    newToolGroup.IsLauncherVisible = true;
                    newToolGroup.IsLauncherEnabled = true;
                    newToolGroup.Tag = commandStrip.LocalConfiguration;
                    newToolGroup.LauncherClick += newToolGroup_LauncherClick;

                    ScreenTip tTip = new ScreenTip
                    {
                        Title = commandStrip.LocalConfiguration.HelpTitle
                    };
                    if (commandStrip.LocalConfiguration.HelpImage != null)
                    {
                        // Clone gives the tooltip its own copy of the help image source.
                        tTip.Image = commandStrip.LocalConfiguration.HelpImage.Source.Clone();
                    }
                    tTip.Text = commandStrip.LocalConfiguration.HelpText;
                    newToolGroup.LauncherToolTip = tTip;
                }

                return newToolGroup;
            }
            catch (Exception e)
            {
                // Reporting here and returning null makes LoadTools skip this strip without
                // stopping the other strips.
                MessengerInfoMessage.SendExceptionMessage(this, e);
                return null;
            }
        }

        /// <summary>
        /// Builds a Fluent ToggleButton when the description is toggleable, otherwise a Fluent
        /// Button. It then sets the ribbon size and allowed resize steps from PartVisibility, adds
        /// a ScreenTip and the click handler, and registers the button with its CommandToolItem.
        /// After an exception it reports it and returns whatever was built by then, which is null
        /// if the failure came before the button was created.
        /// </summary>
        private System.Windows.Controls.Primitives.ButtonBase CreateToolbarButton(CommandToolItem buttonInfo)
        {
            System.Windows.Controls.Primitives.ButtonBase newButton = null;
            try {
                if (buttonInfo.DynamicButtonDescription.IsToggleable)
                {
                    ToggleButton newToggle = new ToggleButton
                    {
                        LargeIcon = buttonInfo.DynamicButtonDescription.LargeImage.Source,
                        Icon = buttonInfo.DynamicButtonDescription.Image.Source,
                        Header = buttonInfo.DynamicButtonDescription.Header
                    };
                    newButton = newToggle;

                    // SizeDefinition lists the sizes the ribbon may use when it shrinks. Large
                    // stays large; IconAndText starts at Middle and may grow to Large; Either and
                    // any other value start Small and may use Small, Middle or Large.
                    switch (buttonInfo.DynamicButtonDescription.PartVisibility)
                    {
                        case ButtonPartVisibility.Large:
                            newToggle.Size = RibbonControlSize.Large;
                            newToggle.SizeDefinition = RibbonControlSize.Large.ToString();
                            break;
                        case ButtonPartVisibility.IconAndText:
                            newToggle.Size = RibbonControlSize.Middle;
                            newToggle.SizeDefinition = String.Format("{0}, {1}", RibbonControlSize.Middle, RibbonControlSize.Large);
                            break;
                        case ButtonPartVisibility.Either:
                        default:
                            newToggle.Size = RibbonControlSize.Small;
                            newToggle.SizeDefinition = String.Format("{0}, {1}, {2}", RibbonControlSize.Small, RibbonControlSize.Middle, RibbonControlSize.Large);
                            break;
                    }
                }
                else
                {
                    Fluent.Button newToggle = new Fluent.Button
                    {
                        LargeIcon = buttonInfo.DynamicButtonDescription.LargeImage.Source,
                        Icon = buttonInfo.DynamicButtonDescription.Image.Source,
                        Header = buttonInfo.DynamicButtonDescription.Header
                    };

                    newButton = newToggle;

                    switch (buttonInfo.DynamicButtonDescription.PartVisibility)
                    {
                        case ButtonPartVisibility.Large:
                            newToggle.Size = RibbonControlSize.Large;
                            newToggle.SizeDefinition = RibbonControlSize.Large.ToString();
                            break;
                        case ButtonPartVisibility.IconAndText:
                            newToggle.Size = RibbonControlSize.Middle;
                            newToggle.SizeDefinition = String.Format("{0}, {1}", RibbonControlSize.Middle, RibbonControlSize.Large);
                            break;
                        case ButtonPartVisibility.Either:
                        // For plain buttons, Either and any other value are fixed at Small only,
                        // unlike the toggle branch, which also allows Middle and Large.
                        default:
                            newToggle.Size = RibbonControlSize.Small;
                            newToggle.SizeDefinition = RibbonControlSize.Small.ToString();
                            break;
                    }
                }
                // Three units of right margin separate adjacent buttons in a group.
                newButton.Margin = new Thickness(0, 0, 3, 0);

                // Create a tool tip
                ScreenTip tTip = new ScreenTip
                {
                    Title = buttonInfo.DynamicButtonDescription.Header, 
                    HelpTopic = buttonInfo.DynamicButtonDescription.Header, 
                    Image = buttonInfo.DynamicButtonDescription.LargeImage.Source.Clone(),
                    Text = buttonInfo.ToolTip
                };
                newButton.ToolTip = tTip;

                if (buttonInfo.DynamicButtonDescription.Click != null)
                {
                    newButton.Click += buttonInfo.DynamicButtonDescription.Click;
                }

                // When the control is loaded assign the button to the button info
                // to allow dynamic behaviour changes.
                buttonInfo.AddControl(newButton);
            }
            catch (Exception e)
            {
                MessengerInfoMessage.SendExceptionMessage(this, e);
            }

            return newButton;
        }

        /// <summary>
        /// The layout file is optional; if it is missing the window keeps its initial bounds. A
        /// read error is reported, and _appConfiguration then keeps whatever value it had.
        /// </summary>
        private void ReadApplicationLayout()
        {
            try
            {
                string layoutFileName = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), LAYOUT_CONFIG);
                if (File.Exists(layoutFileName))
                {
                    _appConfiguration = AppConfiguration.ReadConfiguration(layoutFileName);
                    if (_appConfiguration != null)
                    {
                        // Set the postion
                        Top = _appConfiguration.Top;
                        Left = _appConfiguration.Left;
                        Height = _appConfiguration.Height;
                        Width = _appConfiguration.Width;
                        // The normal bounds are set before maximizing, so restoring the window
                        // from maximized returns to the saved size and position.
                        if (_appConfiguration.Maximised)
                            WindowState = WindowState.Maximized;
                    }
                }
            }
            catch (Exception e)
            {
                MessengerInfoMessage.SendExceptionMessage(this, e);
            }
        }

        /// <summary>
        /// Writes a fresh configuration every time, with the current theme and the window's normal
        /// bounds, and then saves the dock layout to its own file. Nothing here catches exceptions.
        /// </summary>
        private void SaveApplicationLayout()
        {
            AppConfiguration appLayout = new AppConfiguration();

            // Save the current theme
            appLayout.ApplicaitonTheme = GetCurrentApplicaitonTheme();

            // RestoreBounds gives the normal-state rectangle of a maximized window, so the saved
            // bounds are the ones to return to when it is later restored, not the screen size.
            if (WindowState == WindowState.Maximized)
            {
                appLayout.Top = RestoreBounds.Top;
                appLayout.Left = RestoreBounds.Left;
                appLayout.Height = RestoreBounds.Height;
                appLayout.Width = RestoreBounds.Width;
                appLayout.Maximised = true;
            }
            else
            {
                appLayout.Top = Top;
                appLayout.Left = Left;
                appLayout.Height = Height;
                appLayout.Width = Width;
                appLayout.Maximised = false;
            }
            appLayout.SaveConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), LAYOUT_CONFIG));
            // The dock layout goes to a separate file, which MainDockingManager_Loaded restores on
            // the next start.
            MainDockingManager.SaveLayout(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), LAYOUT_WND_CONFIG));
        }

        private void SetApplicationConfigurationWindow()
        {
            // Queued at Background priority, so the backstage tabs and launcher bindings are built
            // after the Loaded handler returns and the window's higher-priority work has run;
            // errors inside are reported and end the remaining work.
            Dispatcher.BeginInvoke
                (DispatcherPriority.Background, new Action
                                                    (
                                                    () =>
                                                    {
                                                        try
                                                        {
                                                            // Set the configurations for the application
                                                            Controls.About about = new Controls.About();
                                                            Controls.Components components =
                                                                new Controls.Components(BiblePlugins);

                                                            RibbonBackStageAboutProgram.Items.Add(
                                                                new TabItem
                                                                {
                                                                    Header = about.
                                                                                 ConfigurationTitle,
                                                                    Content = about
                                                                });
                                                            RibbonBackStageAboutProgram.Items.Add(
                                                                new TabItem
                                                                {
                                                                    Header =
                                                                        components.ConfigurationTitle,
                                                                    Content = components
                                                                });

                                                            foreach (object modElem in BiblePlugins)
                                                            {
                                                                IConfigurableComponent modConfig = modElem as IConfigurableComponent;
                                                                if (modConfig != null)
                                                                {
                                                                    foreach (
                                                                        IConfigurationPage page in modConfig.ConfigurationPages)
                                                                    {
                                                                        // Only pages that are UserControls are shown.
                                                                        // Setting Width and Height to NaN removes any fixed
                                                                        // size, so the page sizes itself inside the tab.
                                                                        UserControl ctrl = page as UserControl;
                                                                        if (ctrl != null)
                                                                        {
                                                                            ctrl.Width = Double.NaN;
                                                                            ctrl.Height = Double.NaN;
                                                                            RibbonBackStageAboutProgram.Items.Add(new TabItem()
                                                                            {
                                                                                Header = page.ConfigurationTitle,
                                                                                Content = (ctrl as UserControl)
                                                                            });
                                                                        }
                                                                    }
                                                                }
                                                                // Create tool group for the local config
                                                                ILocalConfiguration localCtrl = modElem as ILocalConfiguration;
                                                                // A plugin with a local configuration attaches the
                                                                // launcher of one of the built-in Home groups
                                                                // (Clipboard, Font, Paragraph or Editing) chosen by
                                                                // ConfigurationFor. Component and values not listed
                                                                // attach nothing.
                                                                if (localCtrl != null)
                                                                {
                                                                    if (localCtrl.LocalConfiguration != null)
                                                                    {
                                                                        // Create a ribbon control to match the position
                                                                        RibbonGroupBox propertyGroup = null;

                                                                        switch (localCtrl.LocalConfiguration.ConfigurationFor)
                                                                        {
                                                                            case ConfigurationForType.Clipboard:
                                                                                propertyGroup = GroupClipboard;
                                                                                break;
                                                                            case ConfigurationForType.Font:
                                                                                propertyGroup = GroupFont;
                                                                                break;
                                                                            case ConfigurationForType.Paragraph:
                                                                                propertyGroup = GroupParagraph;
                                                                                break;
                                                                            case ConfigurationForType.Editing:
                                                                                propertyGroup = GroupEditing;
                                                                                break;
                                                                            case ConfigurationForType.Component:
                                                                                break;
                                                                        }

                                                                        if (propertyGroup != null)
                                                                        {
                                                                            propertyGroup.IsLauncherVisible = true;
                                                                            propertyGroup.IsLauncherEnabled = true;
                                                                            propertyGroup.Tag =
                                                                                localCtrl.LocalConfiguration;
                                                                            // Removing before adding keeps a single handler even
                                                                            // when several plugins target the same group; the
                                                                            // last plugin processed overwrites Tag and the
                                                                            // tooltip, so the launcher opens that plugin's
                                                                            // configuration.
                                                                            propertyGroup.LauncherClick -= newToolGroup_LauncherClick;
                                                                            propertyGroup.LauncherClick +=
                                                                                newToolGroup_LauncherClick;

                                                                            ScreenTip tTip = new ScreenTip
                                                                            {
                                                                                Title = localCtrl.LocalConfiguration.HelpTitle
                                                                            };
                                                                            if (localCtrl.LocalConfiguration.HelpImage != null)
                                                                            {
                                                                                tTip.Image = localCtrl.LocalConfiguration.HelpImage.Source.Clone();
                                                                            }
                                                                            tTip.Text = localCtrl.LocalConfiguration.HelpText;
                                                                            propertyGroup.LauncherToolTip = tTip;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            MessengerInfoMessage.SendExceptionMessage(this, e);
                                                        }
                                                    }));
        }

        #endregion Class functions

        #region THEME

        /// <summary>
        /// Gets the current top application theme
        /// </summary>
        /// <returns></returns>
        private AppThemeType GetCurrentApplicaitonTheme()
        {
            // CreateApplicationTheme leaves exactly one merged dictionary, the theme, so the first
            // entry's Source path ends with the theme file name. For example, a path ending in
            // Office2010/Black.xaml gives Black, while Common.xaml matches none of the names and
            // falls through to Silver.
            ResourceDictionary resource = Application.Current.Resources.MergedDictionaries[0];
            string lName = resource.Source.LocalPath;
            // Find the name of any selected theme
            if (lName.EndsWith("Silver.xaml", StringComparison.OrdinalIgnoreCase)) return AppThemeType.Silver;
            if (lName.EndsWith("Black.xaml", StringComparison.OrdinalIgnoreCase)) return AppThemeType.Black;
            if (lName.EndsWith("Blue.xaml", StringComparison.OrdinalIgnoreCase)) return AppThemeType.Blue;

            // Fall back to Silver
            return AppThemeType.Silver;
        }

        /// <summary>
        /// Creates the application theme.
        /// </summary>
        /// <param name="theme">The theme.</param>
        private void CreateApplicationTheme(AppThemeType theme, bool instantUpdate)
        {
            // Unclick all the themes
            foreach (object igSty in DropDownButtonStyles.Items)
            {
                ((Fluent.MenuItem) igSty).IsChecked = false;
            }

            // Common.xaml is the default path for theme values not listed; each listed theme
            // selects its Office2010 file and checks its menu item, after every item in the styles
            // drop-down has been unchecked.
            string strThemePath = @"pack://application:,,,/Fluent;component/Themes/Office2010/Common.xaml";
            switch (theme)
            {
                case AppThemeType.Silver:
                    strThemePath = @"pack://application:,,,/Fluent;component/Themes/Office2010/Silver.xaml";
                    MenuItemStyleSilver.IsChecked = true;
                    break;
                case AppThemeType.Black:
                    strThemePath = @"pack://application:,,,/Fluent;component/Themes/Office2010/Black.xaml";
                    MenuItemStyleBlack.IsChecked = true;
                    break;
                case AppThemeType.Blue:
                    strThemePath = @"pack://application:,,,/Fluent;component/Themes/Office2010/Blue.xaml";
                    MenuItemStyleBlue.IsChecked = true;
                    break;
                default:
                    strThemePath = @"pack://application:,,,/Fluent;component/Themes/Office2010/Common.xaml";
                    break;
            }
            // With instantUpdate the dictionaries are swapped at once, as MainWindow_Loaded does
            // at startup; otherwise the swap is queued at ApplicationIdle, as SetTheme_Click does,
            // so the menu click completes first. Clearing before adding removes the previous theme
            // and leaves the new one as the only and first merged dictionary, which
            // GetCurrentApplicaitonTheme depends on.
            if (instantUpdate)
            {
                // Update the theme as soon as possible.
                Application.Current.Resources.BeginInit();
                Application.Current.Resources.MergedDictionaries.Clear();
                ResourceDictionary dataObject = new ResourceDictionary()
                                                {
                                                    Source =
                                                        new Uri(strThemePath)
                                                };
                Application.Current.Resources.MergedDictionaries.Add(dataObject);
                Application.Current.Resources.EndInit();
            }
            else
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action
                                                                       (
                                                                       () =>
                                                                       {
                                                                           Application.Current.Resources.BeginInit();
                                                                           Application.Current.Resources.
                                                                               MergedDictionaries.
                                                                               Clear();
                                                                           ResourceDictionary
                                                                               dataObject =
                                                                                   new ResourceDictionary()
                                                                                   {
                                                                                       Source =
                                                                                           new Uri(strThemePath)
                                                                                   };
                                                                           Application.Current.Resources.
                                                                               MergedDictionaries.
                                                                               Add(dataObject);
                                                                           Application.Current.Resources.EndInit();
                                                                       }));
        }

        /// <summary>
        /// Stores ":" under ChapterVerseSeparator and 2 under SearchResultPanelCount, for other
        /// components to read by key.
        /// </summary>
        private static void InitializeSettingsBucket()
        {
            SettingsBucket.DataBucket.Add("ChapterVerseSeparator", ":");
            SettingsBucket.DataBucket.Add("SearchResultPanelCount", 2);
        }

        #endregion

        #region EVENTS

        private void newToolGroup_LauncherClick(object sender, RoutedEventArgs e)
        {
            // Opens the local configuration dialog of a group whose Tag holds a
            // LocalConfigurationDefinition, put there by CreateToolGroup or
            // SetApplicationConfigurationWindow. A sender or Tag of another type fails with a null
            // reference, which the catch reports.
            try
            {
                RibbonGroupBox rGGrid = sender as RibbonGroupBox;
                LocalConfigurationDefinition configSel = rGGrid.Tag as LocalConfigurationDefinition;
                WpfBible.Controls.LocalConfiguration newConfig = new WpfBible.Controls.LocalConfiguration
                {
                    Owner = this
                };
                // The desired size is used only when both height and width are given; with only
                // one of them the dialog keeps its default size.
                if (configSel.DesiredHeight.HasValue && configSel.DesiredWidth.HasValue)
                {
                    newConfig.Height = configSel.DesiredHeight.Value;
                    newConfig.Width = configSel.DesiredWidth.Value;
                }
                newConfig.Title = configSel.DialogTitle;
                newConfig.AddLocalConfiguration(configSel.ConfigurationPages);
                // Modal and owned by this window, so the main window is blocked until the dialog
                // closes.
                newConfig.ShowDialog();
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }

        /// <summary>
        /// Leaving the backstage accepts the plugin pages of its Options tab, as OK does in the
        /// launcher dialog.
        /// </summary>
        private void Backstage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to hidden accepts pages; showing the backstage does nothing. Tabs
            // whose content is not an IConfigurationPage, such as About or Components unless they
            // implement it, are skipped.
            if ((bool)e.NewValue) return;
            foreach (TabItem item in RibbonBackStageAboutProgram.Items)
            {
                IConfigurationPage page = item.Content as IConfigurationPage;
                if (page != null) page.ConfigurationAccept();
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The saved theme is applied immediately, and only when a layout file was read in the
            // constructor.
            if (_appConfiguration != null)
            {
                CreateApplicationTheme(_appConfiguration.ApplicaitonTheme, true);
            }

            // Tool groups are added before panel buttons and panels, and the configuration tabs
            // are queued last.
            LoadTools();
            LoadPanels();

            SetApplicationConfigurationWindow();

            DateTime endTime = DateTime.Now;
            TimeSpan diff = endTime - _startupTime;
            // Only the minutes, seconds and milliseconds parts are shown, without padding; for
            // example, a 1.05 second startup is reported as "Startup time: 0:0:1:50".
            MessengerInfoMessage.SendMessage(this, new InfoMessageEventArgs(String.Format("Startup time: 0:{0}:{1}:{2}", diff.Minutes, diff.Seconds, diff.Milliseconds), MessageType.Information));
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Every plugin's Closing runs in its own try with errors ignored, so one failing
            // module does not stop the others from being told. The layout is then saved whatever
            // happened in the loop, and the window close is never cancelled here.
            try
            {
                // Close the modules
                foreach (IPluginModule modElem in BiblePlugins)
                {
                    try
                    {
                        modElem.Closing();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }

            SaveApplicationLayout();
        }


        /// <summary>
        /// Handles the DockPanelShowHide event of the dockPnlCtrl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PanelCreationEventArgs"/> instance containing the event data.</param>
        private void dockPnlCtrl_DockPanelShowHide(object sender, PanelCreationEventArgs e)
        {
            // Handles both first creation and later show or hide of a panel. A control with no
            // parent has not been docked yet, so it is wrapped in a new DockableContent. A control
            // that already has a parent is assumed to be inside its pane, and that pane is shown
            // or hidden.
            try
            {
                Control dockPanel = e.Control;
                if (dockPanel != null)
                {
                    if (dockPanel.Parent == null )
                    {
                        // A panel needs a unique name, which becomes the pane's Name.
                        if (String.IsNullOrEmpty(e.UniqueName)) throw new ArgumentException(Properties.Resources.PanelLoadEmptyNameTextError);

                        // Tag holds the object that raised the event (a plugin proxy, or this
                        // window for search result panes); the pane handlers below read it to
                        // reach the owner.
                        DockableContent contentPane = new DockableContent
                        {
                            Title = e.Header,
                            Content =
                                dockPanel,
                            Icon = e.Image.Source,
                            Name = e.UniqueName,
                            Tag = sender
                        };

                        contentPane.StateChanged += dynamicPane_StateChanged;
                        // A panel that may not be closed is hidden when the user closes it, so it
                        // keeps its parent and can be shown again through the else branch below.
                        contentPane.HideOnClose = !e.CanBeClosed;
                        contentPane.Closing += dynamicPane_Closing;
                        contentPane.IsActiveDocumentChanged += dynamicPane_IsActiveDocumentChanged;
                        contentPane.IsActiveContentChanged += dynamicPane_IsActiveContentChanged;
                        // The initial dock position picks a side anchor or the document area. None
                        // leaves the new pane unshown by the docking manager.
                        switch (e.InitialDockPosition)
                        {
                            case AllowDockType.Bottom:
                                contentPane.Show(MainDockingManager, AnchorStyle.Bottom);
                                break;
                            case AllowDockType.Left:
                                contentPane.Show(MainDockingManager, AnchorStyle.Left);
                                break;
                            case AllowDockType.Right:
                                contentPane.Show(MainDockingManager, AnchorStyle.Right);
                                break;
                            case AllowDockType.Top:
                                contentPane.Show(MainDockingManager, AnchorStyle.Top);
                                break;
                            case AllowDockType.Document:
                                contentPane.ShowAsDocument(MainDockingManager);
                                break;
                            case AllowDockType.None:
                                break;
                        }
                        // Should we hide the content again?
                        if (!e.MakeVisible) contentPane.Hide();
                    }
                    else
                    {
                        // Show the panel
                        if (e.MakeVisible) { ((DockableContent)dockPanel.Parent).Show(); }
                        else { ((DockableContent)dockPanel.Parent).Hide(); }
                    }
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }

        /// <summary>
        /// Shows search results in the panel of their index, docked at the bottom as the plugin
        /// panels are; later results for that index replace its items.
        /// </summary>
        private void MessengerSearchResults_Results(object sender, SearchResultsEventArgs e)
        {
            // The first results for an index create its panel and cache it, so later results for
            // that index reuse the panel instead of adding another pane.
            Controls.SearchResultsPanel panel;
            if (!_searchResultPanels.TryGetValue(e.PanelIndex, out panel))
            {
                panel = new Controls.SearchResultsPanel();
                _searchResultPanels.Add(e.PanelIndex, panel);
            }
            panel.ShowSearchResult(e.SearchResults);
            // The title comes from a resource string given index plus one, so index 0 is shown as
            // panel 1 and named SearchResultPanel0. On the first call the panel has no parent and
            // a bottom pane is created; later calls find its parent and only show it. The pane's
            // Tag is this window, not a plugin proxy, and the image is empty, so the pane has no
            // icon.
            dockPnlCtrl_DockPanelShowHide(this, new PanelCreationEventArgs(panel, true, String.Format(Properties.Resources.PanelNumberText, e.PanelIndex + 1),
                                                                           new Image(), AllowDockType.Bottom, "SearchResultPanel" + e.PanelIndex));
        }

        private void dynamicPane_IsActiveContentChanged(object sender, EventArgs e)
        {
            // Runs whenever a pane gains or loses active content. The backstage commands are
            // always reset from the pane's Tag. For a pane owned by a plugin proxy, the editing
            // controls are rebound, the owner is told about its control with the document flag
            // false, and the owner's CurrentDocument is passed to every panel plugin, the owner
            // included.
            try
            {
                DockableContent pane = sender as DockableContent;
                if (pane != null)
                {
                    ActivateCommonCommands(pane.Tag);

                    BaseDockPanelProxy pPane = pane.Tag as BaseDockPanelProxy;
                    if (pPane != null)
                    {
                        SetEditCommandsForContent(pane);
                        pPane.ActiveContentChange((Control)pane.Content, pane.Name, pane.IsActiveContent, false);

                        foreach (var plugin in BiblePlugins)
                        {
                            BaseDockPanelProxy panelProxy = plugin as BaseDockPanelProxy;
                            if (panelProxy != null)
                            {
                                panelProxy.ActiveDocumentChange(pPane.CurrentDocument, pane.IsActiveContent);
                            }
                        }
                    }
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }

        /// <summary>
        /// Counterpart of the content handler for document activation: it passes the document flag
        /// true and IsActiveDocument, and leaves the backstage command buttons unchanged.
        /// </summary>
        private void dynamicPane_IsActiveDocumentChanged(object sender, EventArgs e)
        {
            try
            {
                DockableContent pane = sender as DockableContent;
                if (pane != null)
                {
                    BaseDockPanelProxy pPane = pane.Tag as BaseDockPanelProxy;
                    if (pPane != null)
                    {
                        SetEditCommandsForContent(pane);
                        pPane.ActiveContentChange((Control)pane.Content, pane.Name, pane.IsActiveDocument, true);

                        foreach (var plugin in BiblePlugins)
                        {
                            BaseDockPanelProxy panelProxy = plugin as BaseDockPanelProxy;
                            if (panelProxy != null)
                            {
                                panelProxy.ActiveDocumentChange(pPane.CurrentDocument, pane.IsActiveDocument);
                            }
                        }
                    }
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }


        /// <summary>
        /// Sets the edit commands for content.
        /// </summary>
        /// <param name="dockPanel">The dock panel.</param>
        private void SetEditCommandsForContent(DockableContent dockPanel)
        {
            // Looks up a BibleRichTextBox inside the pane with CommonFunctions.FindControlOfType.
            // For an editable box, removing and then adding the handler keeps exactly one
            // subscription however often the pane is activated. The formatting controls are not
            // enabled here; they become enabled on that box's next selection change, through
            // RunEditingButtonUpdate.
            _currentInputDocument = CommonFunctions.FindControlOfType<BibleRichTextBox>(dockPanel) as BibleRichTextBox;
            if (_currentInputDocument != null && !((RichTextBox)_currentInputDocument).IsReadOnly)
            {
                ((RichTextBox)_currentInputDocument).SelectionChanged -= inputDocument_SelectionChanged;
                ((RichTextBox)_currentInputDocument).SelectionChanged += inputDocument_SelectionChanged;
            }
            else
            {
                // A read-only or missing box leaves no editing target, so every formatting toggle
                // is unchecked and every formatting control, the font boxes included, is disabled.
                _currentInputDocument = null;
                // Clear any currently selected font.
                ButtonBold.IsChecked = false;
                ButtonItalic.IsChecked = false;
                ButtonUnderline.IsChecked = false;
                ButtonAlignLeft.IsChecked = false;
                ButtonAlignCenter.IsChecked = false;
                ButtonAlignRight.IsChecked = false;
                ButtonAlignJustify.IsChecked = false;
                ButtonToggleSubscript.IsChecked = false;
                ButtonToggleSuperscript.IsChecked = false;
                ButtonToggleBullets.IsChecked = false;
                ButtonToggleNumbering.IsChecked = false;

                ButtonBold.IsEnabled = false;
                ButtonItalic.IsEnabled = false;
                ButtonUnderline.IsEnabled = false;
                ButtonAlignLeft.IsEnabled = false;
                ButtonAlignCenter.IsEnabled = false;
                ButtonAlignRight.IsEnabled = false;
                ButtonAlignJustify.IsEnabled = false;
                CmbFontNames.IsEnabled = false;
                CmbFontSizes.IsEnabled = false;
                ButtonToggleSubscript.IsEnabled = false;
                ButtonToggleSuperscript.IsEnabled = false;
                ButtonToggleBullets.IsEnabled = false;
                ButtonToggleNumbering.IsEnabled = false;
                ButtonDecreaseIndentation.IsEnabled = false;
                ButtonIncreaseIndentation.IsEnabled = false;
            }
        }

        private void inputDocument_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The refresh is queued at Background priority, so it runs after the selection change
            // has been handled and reads the settled selection of the box that raised the event.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action
                                                                  (
                                                                  () =>
                                                                  {
                                                                      RichTextBox richTextBox = sender as RichTextBox;
                                                                      RunEditingButtonUpdate(richTextBox);
                                                                  }
                                                                  ));
        }

        /// <summary>
        /// Does nothing for a null box. Otherwise it enables all formatting controls, mirrors the
        /// selection's font name and size into the combo boxes, and sets each toggle from the
        /// selection's current formatting.
        /// </summary>
        private void RunEditingButtonUpdate(RichTextBox richTextBox)
        {
            if (richTextBox != null)
            {
                // Enable only those buttons that are supported by the UI being edited
                ButtonBold.IsEnabled = true;
                ButtonItalic.IsEnabled = true;
                ButtonUnderline.IsEnabled = true;
                ButtonAlignLeft.IsEnabled = true;
                ButtonAlignCenter.IsEnabled = true;
                ButtonAlignRight.IsEnabled = true;
                ButtonAlignJustify.IsEnabled = true;
                ButtonToggleSubscript.IsEnabled = true;
                ButtonToggleSuperscript.IsEnabled = true;
                CmbFontNames.IsEnabled = true;
                CmbFontSizes.IsEnabled = true;
                ButtonToggleBullets.IsEnabled = true;
                ButtonToggleNumbering.IsEnabled = true;
                ButtonDecreaseIndentation.IsEnabled = true;
                ButtonIncreaseIndentation.IsEnabled = true;

                // Fill in the font text boxes
                _isUpdatingFontValues = true;
                // For a selection with mixed values GetPropertyValue returns
                // DependencyProperty.UnsetValue. The as cast then gives null and the is double
                // test fails, so a selection spanning 12 and 14 point text leaves the size box
                // blank.
                FontFamily fontFamily = richTextBox.Selection.GetPropertyValue(TextElement.FontFamilyProperty) as FontFamily;
                object size = richTextBox.Selection.GetPropertyValue(TextElement.FontSizeProperty);

                CmbFontNames.Text = fontFamily != null ? fontFamily.Source : String.Empty;
                CmbFontSizes.Text = size is double ? size.ToString() : String.Empty;
                _isUpdatingFontValues = false;

                // Update the editing state
                UpdateItemCheckedState(richTextBox, ButtonBold, TextElement.FontWeightProperty, FontWeights.Bold);
                UpdateItemCheckedState(richTextBox, ButtonItalic, TextElement.FontStyleProperty, FontStyles.Italic);
                UpdateItemCheckedState(richTextBox, ButtonUnderline, Inline.TextDecorationsProperty, TextDecorations.Underline);
                UpdateItemCheckedState(richTextBox, ButtonAlignLeft, Block.TextAlignmentProperty, TextAlignment.Left);
                UpdateItemCheckedState(richTextBox, ButtonAlignCenter, Block.TextAlignmentProperty, TextAlignment.Center);
                UpdateItemCheckedState(richTextBox, ButtonAlignRight, Block.TextAlignmentProperty, TextAlignment.Right);
                UpdateItemCheckedState(richTextBox, ButtonAlignJustify, Block.TextAlignmentProperty, TextAlignment.Justify);
                UpdateSelectionListType(richTextBox);
            }
        }

        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Typed text that matches no item changes the selection with nothing added.
            if (!_isUpdatingFontValues && e.AddedItems.Count > 0)
            {
                // Items are the FontFamilyListItem objects bound in InitializeFontFamilyList, so
                // the cast holds for any item picked from the list.
                FontFamilyListItem sel = (FontFamilyListItem)e.AddedItems[0];
                ApplyPropertyValueToSelectedText(TextElement.FontFamilyProperty, sel.FontFamily);
            }
        }

        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isUpdatingFontValues && e.AddedItems.Count > 0)
            {
                // The added item is a double from CommonlyUsedFontSizes, applied as a FontSize in
                // WPF device-independent units.
                ApplyPropertyValueToSelectedText(TextElement.FontSizeProperty, e.AddedItems[0]);
            }
        }

        private void ApplyPropertyValueToSelectedText(DependencyProperty formattingProperty, object value)
        {
            // Without an editable target, or with a null value, nothing is applied.
            if (value == null || _currentInputDocument == null) return;
            ((RichTextBox)_currentInputDocument).Selection.ApplyPropertyValue(formattingProperty, value);
        }

        private void UpdateSelectionListType(RichTextBox richTextBox)
        {
            if (richTextBox != null)
            {
                // Both ends of the selection must be paragraphs inside list items of the same
                // List. For example, a selection over two items of one numbered list checks
                // Numbering, while one reaching into a following plain paragraph clears both list
                // buttons.
                Paragraph startParagraph = richTextBox.Selection.Start.Paragraph;
                Paragraph endParagraph = richTextBox.Selection.End.Paragraph;
                if (startParagraph != null && endParagraph != null &&
                    (startParagraph.Parent is ListItem && endParagraph.Parent is ListItem) &&
                    (Object.ReferenceEquals(((ListItem)startParagraph.Parent).List, ((ListItem)endParagraph.Parent).List)))
                {
                    TextMarkerStyle markerStyle = ((ListItem)startParagraph.Parent).List.MarkerStyle;
                    // Disc markers check Bullets and Decimal markers check Numbering; other marker
                    // styles leave both buttons as they were.
                    if (markerStyle == TextMarkerStyle.Disc)
                    {
                        ButtonToggleBullets.IsChecked = true;
                    }
                    else if (markerStyle == TextMarkerStyle.Decimal)
                    {
                        ButtonToggleNumbering.IsChecked = true;
                    }
                }
                else
                {
                    ButtonToggleNumbering.IsChecked = false;
                    ButtonToggleBullets.IsChecked = false;
                }
            }
        }

        private void CommonEditingCommand_Click(object sender, RoutedEventArgs e)
        {
            // Queued at ApplicationIdle, so the editing command the button triggered has changed
            // the document before the toggles are refreshed from the current box; with no current
            // box nothing is refreshed.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                RunEditingButtonUpdate(_currentInputDocument);
            }));
        }

        /// <summary>
        /// Update the Checked state of a ToggleButton to reflect the 
        /// state of the current selection in the document.
        /// </summary>
        private void UpdateItemCheckedState(RichTextBox richTextBox, System.Windows.Controls.Primitives.ToggleButton button, DependencyProperty formattingProperty, object expectedValue)
        {
            // Get the value of the property on the current selection
            object currentValue = richTextBox.Selection.GetPropertyValue(formattingProperty);
            // Unchecked when the selection has mixed values (UnsetValue), no value (null), or a
            // value that does not equal the expected one.
            button.IsChecked = currentValue != DependencyProperty.UnsetValue && currentValue != null && currentValue.Equals(expectedValue);
        }

        private void dynamicPane_Closing(object sender, CancelEventArgs e)
        {
            // Lets the owning plugin proxy react to its control's pane closing; the close is never
            // cancelled here, and panes without a proxy Tag are ignored.
            try
            {
                DockableContent pane = sender as DockableContent;
                if (pane != null)
                {

                    BaseDockPanelProxy pPane = pane.Tag as BaseDockPanelProxy;
                    if (pPane != null)
                    {
                        pPane.WindowClosing((Control)pane.Content);
                    }
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }

        private void dynamicPane_StateChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                DockableContent pane = sender as DockableContent;
                if (pane != null)
                {
                    BaseDockPanelProxy pPane = pane.Tag as BaseDockPanelProxy;
                    if (pPane != null)
                    {
                        // Any state other than Hidden, such as docked, floating or shown as a
                        // document, counts as visible to the plugin.
                        pPane.PanelsVisibilityChange((Control)pane.Content, pane.Name, (pane.State != DockableContentState.Hidden));
                    }
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }

        /// <summary>
        /// Handles the Loaded event of the MainDockingManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MainDockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restores the dock layout saved by SaveApplicationLayout when the file exists; if
                // restoring fails the error is reported and the current layout stays.
                string layoutFileName = Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), LAYOUT_WND_CONFIG);
                if (File.Exists(layoutFileName))
                {
                    MainDockingManager.RestoreLayout(layoutFileName);
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }


        /// <summary>
        /// Sets the theme_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SetTheme_Click(object sender, RoutedEventArgs e)
        {
            Fluent.MenuItem mItem = sender as Fluent.MenuItem;
            if (mItem != null)
            {
                // The menu item's Tag must be a string that matches an AppThemeType name exactly,
                // such as Black, since Enum.Parse here is case-sensitive. The theme is swapped
                // with a deferred update.
                AppThemeType ttp = (AppThemeType)Enum.Parse(typeof(AppThemeType), (string)mItem.Tag);
                CreateApplicationTheme(ttp, false);
            }
        }

        /// <summary>
        /// Handles the Closed event of the _searchDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void _searchDialog_Closed(object sender, EventArgs e)
        {
            // Clearing the reference lets the next Find click build a new dialog with fresh search
            // pages.
            SearchDialog = null;
        }

        /// <summary>
        /// Handles the Click event of the CommandFind control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CommandFind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one dialog exists at a time. It is built once, with a page from each
                // ISearchControl plugin whose SearchControl is not null, and is shown modeless and
                // owned by this window; while it exists, Find only makes it visible again.
                if (SearchDialog == null)
                {
                    SearchDialog = new Controls.SearchDialog();
                    SearchDialog.Closed += _searchDialog_Closed;
                    foreach (object modElem in BiblePlugins)
                    {
                        if (modElem is ISearchControl)
                        {
                            if (((ISearchControl)modElem).SearchControl != null) SearchDialog.AddSearchPage(((ISearchControl)modElem).SearchControl);
                        }
                    }
                    SearchDialog.Owner = this;
                    SearchDialog.Show();
                }
                else
                {
                    SearchDialog.Visibility = Visibility.Visible;
                }
            }
            catch (Exception eX)
            {
                MessengerInfoMessage.SendExceptionMessage(this, eX);
            }
        }

        private void BackStageButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Save, SaveAs, Print and PrintPreview all go to the active pane's owner through
            // ExecuteCommonCommand.
            ExecuteCommonCommand(CommandType.Save);
        }

        private void BackStageButtonSaveAs_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommonCommand(CommandType.SaveAs);
        }

        private void BackStageButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommonCommand(CommandType.Print);
        }

        private void BackStageButtonPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            ExecuteCommonCommand(CommandType.PrintPreview);
        }

        private void BackStageButtonNew_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other backstage commands, New goes to every plugin that declares it, in
            // plugin order, whatever pane is active, and no enable callback is consulted.
            foreach (var plugin in BiblePlugins)
            {
                ISupportedCommonCommands cCmd = plugin as ISupportedCommonCommands;
                if (cCmd != null)
                {
                    foreach (SupportedCommand sCmd in cCmd.CommonCommands)
                    {
                        if (sCmd.SupportedCommandType == CommandType.New)
                        {
                            sCmd.ExecuteCommand.Invoke();
                        }
                    }
                }
            }
        }

        private void ExecuteCommonCommand(CommandType type)
        {
            // Works only when the docking manager's active content is a DockableContent whose Tag
            // implements ISupportedCommonCommands; otherwise nothing happens. Every declared
            // command of the requested type is executed, so duplicates all run.
            DockableContent sn = MainDockingManager.ActiveContent as DockableContent;
            if (sn != null)
            {
                ISupportedCommonCommands iRp = sn.Tag as ISupportedCommonCommands;
                if (iRp != null)
                {
                    foreach (SupportedCommand sCmd in iRp.CommonCommands)
                    {
                        if (sCmd.SupportedCommandType == type)
                        {
                            sCmd.ExecuteCommand.Invoke();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
