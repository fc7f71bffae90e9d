using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections;
using Component.ImageViewer.Controls;
using Component.ImageViewer.Configuration;
using Component.ImageViewer.Objects;
using Component.ImageViewer.ViewPlugin;

using Bible.Common.Actions;
using Bible.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Bible.Module.Common.Plugin.Configuration;

namespace Component.ImageViewer
{
    /// <summary>   The Image Viewer Module.  </summary>
    public class ModuleProxy : BaseDockPanelProxy, IPluginModule, IPluginInfo, IToolCommands, ISubPluginInfo
    {
        private const string CONFIGURATION_FILE = "Component.ImageViewer.xml";
        private const string VIEW_MANAGER_PANEL_NAME = "ImageViewerContainer";
        private const string VIEW_MANAGER_BUTTON_NEW_VIEW = "buttonNewView";

        private ViewDocument _viewDocument;

        private Collection<CommandStrip> _toolStrips;
        private ArrayList _viewPlugins;
        private Type _currentViewType;

        /// <summary>   Event queue for all listeners interested in DockPanelShowHide events.   </summary>
        public override event EventHandler<PanelCreationEventArgs> DockPanelShowHide;


        /// <summary>   Gets the name of the module.   </summary>
        /// <value> Returns the name of the module. </value>
        public string ModuleName
        {
            get
            {
                return Component.ImageViewer.Properties.Resources.ModuleName;
            }
        }

        /// <summary>   Gets the module version.   </summary>
        /// <value> Returns the module version. </value>
        public string ModuleVersion
        {
            get
            {
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>   Gets the author of this module.   </summary>
        /// <value> The author. </value>
        public string Author
        {
            get
            {
                return Component.ImageViewer.Properties.Resources.ModuleAuthor;
            }
        }

        /// <summary>   Gets the module description.   </summary>
        /// <value> Returns the module description. </value>
        public string Description
        {
            get
            {
                return Component.ImageViewer.Properties.Resources.ModuleDescription;
            }
        }

        /// <summary>   Gets the module image.   </summary>
        /// <value> The module image. </value>
        public BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.ImageViewer16);
            }
        }


        /// <summary>   Gets the module image big.   </summary>
        /// <value> The module image big. </value>
        public BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.ImageViewer32);
            }
        }

        /// <summary>   Gets the load sequence. Defines when modules are loaded relative to the main applciation (and other modules).   </summary>
        /// <value> The load sequence. </value>
        public int LoadSequence
        {
            get
            {
                return 1900;
            }
        }

        /// <summary>   Gets the sub addins.   </summary>
        /// <value> The sub addins. </value>
        public Collection<IPluginInfo> SubAddins
        {
            get
            {
                Collection<IPluginInfo> subPluginInfos = new Collection<IPluginInfo>();
                foreach (IPluginInfo subEditor in _viewPlugins)
                {
                    subPluginInfos.Add(subEditor);
                }
                return subPluginInfos;
            }
        }
        /// <summary>   Gets a list of tool strips.   </summary>
        /// <value> The tool strips. </value>
        public Collection<CommandStrip> ToolStrips
        {
            get { return _toolStrips; }
        }

        /// <summary>   Gets the current document.   </summary>
        /// <value> The current document. </value>
        public override object CurrentDocument
        {
            get
            {
                return _viewDocument.ImageLocation;
            }
        }

        /// <summary>   Gets or sets the image viewer configuration.   </summary>
        /// <value> The image viewer configuration. </value>
        private ViewConfiguration ImageViewerConfiguration { get; set; }

        /// <summary>   Constructor.   </summary>
        public ModuleProxy()
        {
            // Must run before any reference to ImageViewerConfiguration below, since the read
            // falls back to a fresh ViewConfiguration on any failure and the property is otherwise
            // unset.
            ReadConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));
            PluginLoader viewPluginLoader = new PluginLoader();
            // Each found plugin instance is enumerated as ImageViewerBase elsewhere, so every
            // entry must derive from that type or the casts in the loops throw.
            _viewPlugins = viewPluginLoader.FindPlugins(typeof(ImageViewerBase), CommonFunctions.GetApplicationRootFolder());
            // Sorting fixes which plugin becomes the default when the saved view type is absent or
            // no longer installed.
            _viewPlugins.Sort(new PluginComparer());

            if (_viewPlugins.Count > 0)
            {
                // The first sorted plugin is the fallback; with no plugins _currentViewType stays
                // null and the new-view handlers do nothing.
                _currentViewType = _viewPlugins[0].GetType();
            }

            foreach (object viewPlugin in _viewPlugins)
            {
                // Matches by full type name as stored by WriteConfiguration; a renamed or removed
                // plugin type falls back to the first plugin.
                if (viewPlugin.GetType().ToString().Equals(ImageViewerConfiguration.DefaultViewType))
                {
                    _currentViewType = viewPlugin.GetType();
                    break;
                }
            }

            // Tool strips are built after the view type is known and before any view exists,
            // because buttons for every plugin are wired here.
            CreateToolStrips();
            _viewDocument = new ViewDocument();

            // Setting this refreshes views, but the new document has no containers yet, so it only
            // stores the configuration.
            _viewDocument.DisplayConfiguration = ImageViewerConfiguration.ImageViewerDefenition;

            // Subscribes for the life of the module; image open requests from other modules arrive
            // through this handler.
            MessengerOpenDocument.OpenDocument += new OpenDocumentEventHandler(MessengerOpenDocument_OpenDocument);
        }

        /// <summary>   Initializes.   </summary>
        /// <remarks>
        /// This is called after Proxy has been loaded in a new AppDomain,
        /// and is used to let the addin know that it is loaded and can do work
        /// </remarks>
        /// <param name="initData"> (Optional) information describing the initialize. </param>
        public void Initialize(PluginInitData initData)
        {
        }

        /// <summary>   This is called when the application or this module is closed.   </summary>
        /// <remarks>
        /// In this function we save the configuration information for the module.
        /// </remarks>
        public void Closing()
        {
            // Saves the current view type as the default for the next start; a failure is reported
            // and otherwise ignored.
            WriteConfiguration(Path.Combine(CommonFunctions.GetUserLocalSettingsFolder(), CONFIGURATION_FILE));            
        }

        /// <summary>   Window closing.   </summary>
        /// <param name="window">   The window.  </param>
        public override void WindowClosing(Control window)
        {
            // The window is assumed to be a ViewContainer; any other control throws here before
            // the button state is touched.
            _viewDocument.RemoveViewContainer((ViewContainer)window);
            foreach (ImageViewerBase viewPlugin in _viewPlugins)
            {
                // Unchecks the button of the viewer type that was shown in the closed window.
                if (viewPlugin.GetType() == ((ViewContainer)window).CurrentView.GetType())
                {
                    if (viewPlugin.ActivatingButton.HasControls)
                        viewPlugin.ActivatingButton.IsChecked = false;
                }
            }
        }

        /// <summary>   Request show panels.   </summary>
        public override void RequestShowPanels()
        {
        }

        /// <summary>   Creates the view if needed and shows or hides it.   </summary>
        /// <param name="makeVisible">  true to make visible.   </param>
        private void CreateOrShowHideView(bool makeVisible)
        {
            // Without a subscriber nothing is created, so an image opened before the host attaches
            // is shown in no panel.
            if (DockPanelShowHide != null)
            {
                Image tabImage = new Image();
                tabImage.BeginInit();
                tabImage.Source = CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.View16);
                tabImage.Stretch = System.Windows.Media.Stretch.None;
                tabImage.EndInit();

                // Reuses the active container; a new one is created only when the current document
                // has none, e.g. after its last window closed.
                UserControl newContainer = _viewDocument.GetCurrent();
                if (newContainer == null)
                {
                    newContainer = _viewDocument.CreateViewContainer(_currentViewType);
                    // Keeps exactly one viewer type button checked, matching the type of the
                    // container just created.
                    foreach (object viewPlugin in _viewPlugins)
                    {
                        if (viewPlugin.GetType() == _currentViewType)
                        {
                            ((ImageViewerBase)viewPlugin).ActivatingButton.IsChecked = true;
                        } else {
                            ((ImageViewerBase)viewPlugin).ActivatingButton.IsChecked = false;
                        }
                    }
                }
                
                // Every panel uses the same panel name and is offered as a document so the host
                // docks it among document tabs.
                DockPanelShowHide(this, new PanelCreationEventArgs(newContainer, makeVisible, Component.ImageViewer.Properties.Resources.TabName, tabImage, AllowDockType.Document, VIEW_MANAGER_PANEL_NAME, true));
            }
        }
        /// <summary>   Active content has changed. Called when this module has focus change.   </summary>
        /// <param name="control">      The control.    </param>
        /// <param name="panelName">    Name of the panel.  </param>
        /// <param name="isVisible">    true if is visible. </param>
        /// <param name="isDocumentView">   true if is document view.   </param>
        public override void ActiveContentChange(Control control, string panelName, bool isVisible, bool isDocumentView)
        {
            // Controls that are not ViewContainer give null here and never change the active
            // document or view type.
            ViewContainer currentViewContainer = control as ViewContainer;
            if (isVisible)
            {
                foreach (ImageViewerBase viewPlugin in _viewPlugins)
                {
                    // Buttons without hosted controls are skipped, so their checked state is left
                    // as it is.
                    if (viewPlugin.ActivatingButton.HasControls)
                    {
                        viewPlugin.ActivatingButton.IsChecked = false;
                        if ((currentViewContainer != null) && (viewPlugin.GetType() == currentViewContainer.CurrentView.GetType()))
                        {
                            viewPlugin.ActivatingButton.IsChecked = isVisible;
                            if ((currentViewContainer != null) && isVisible)
                            {
                                _currentViewType = viewPlugin.GetType();
                            }
                        }
                    }
                }
            }
            
            if ((currentViewContainer != null) && isVisible)
            {
               // Switching only on a document change keeps focus moves within one document from
               // rebuilding the view.
               if (_viewDocument != currentViewContainer.ParentViewDocument)
               {
                  _viewDocument = currentViewContainer.ParentViewDocument;
                  _viewDocument.SetActiveViewContainer(currentViewContainer);               
                  // Applies the type of the focused container's view so the document's active
                  // container keeps that viewer type.
                  _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
               }
            }
        }

        /// <summary>   Creates the tool strips.   </summary>
        private void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();

            // The first strip holds the new-view button and one button per viewer type, plus the
            // addin configuration dialog.
            CommandStrip commandStrip = new CommandStrip();
            commandStrip.Name = Component.ImageViewer.Properties.Resources.ImageViewerToolsName;
            commandStrip.LocationDesiredSequence = 1;
            commandStrip.LocationDesiredRow = 0;
            _toolStrips.Add(commandStrip);
            commandStrip.ToolGroupType = ToolGroupType.MultimediaGroup;
            commandStrip.ToolGroups = new Collection<ToolGroup>();

            ToolGroup toolGroupNewView = new ToolGroup();
            toolGroupNewView.Name = Component.ImageViewer.Properties.Resources.NewViewToolGroupName;

            commandStrip.ToolGroups.Add(toolGroupNewView);
            toolGroupNewView.ToolItems = new Collection<CommandToolItem>();
            CommandToolItem itemNewView = new CommandToolItem();
            itemNewView.DynamicButtonDescription = new ToolButtonDefinition();
            itemNewView.DynamicButtonDescription.Width = 50;
            itemNewView.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Right;
            itemNewView.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.Either;
            itemNewView.DynamicButtonDescription.IsToggleable = false;
            itemNewView.DynamicButtonDescription.Header = Component.ImageViewer.Properties.Resources.ButtonHeaderNewImageViewer;
            itemNewView.ToolTip = Component.ImageViewer.Properties.Resources.ButtonHeaderNewImageViewerToolTip;
            itemNewView.DynamicButtonDescription.UniqueName = VIEW_MANAGER_BUTTON_NEW_VIEW;
            itemNewView.DynamicButtonDescription.Image = new Image();
            itemNewView.DynamicButtonDescription.Image.BeginInit();
            itemNewView.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.View16);
            itemNewView.DynamicButtonDescription.Image.EndInit();
            itemNewView.DynamicButtonDescription.LargeImage = new Image();
            itemNewView.DynamicButtonDescription.LargeImage.BeginInit();
            itemNewView.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Component.ImageViewer.Properties.Resources.View32);
            itemNewView.DynamicButtonDescription.LargeImage.EndInit();
            itemNewView.DynamicButtonDescription.Click += new RoutedEventHandler(DocumentNewView_Click);
            toolGroupNewView.ToolItems.Add(itemNewView);


            ToolGroup toolGroupViews = new ToolGroup();
            toolGroupViews.Name = Component.ImageViewer.Properties.Resources.ViewManagementToolGroup;
            commandStrip.ToolGroups.Add(toolGroupViews);
            toolGroupViews.ToolItems = new Collection<CommandToolItem>();

            // Viewer buttons go into the view-management group.
            foreach (ImageViewerBase viewPlugin in _viewPlugins)
            {
                // Every viewer button shares one click handler, which finds the sender among the
                // plugins' buttons.
                viewPlugin.ActivatingButton.DynamicButtonDescription.Click += new RoutedEventHandler(ViewTypechanged_Click);
                toolGroupViews.ToolItems.Add(viewPlugin.ActivatingButton);
            }

            commandStrip.LocalConfiguration = new LocalConfigurationDefinition();
            commandStrip.LocalConfiguration.DialogTitle = Component.ImageViewer.Properties.Resources.ImageViewerConfigurationDialogTitle;
            commandStrip.LocalConfiguration.HelpText = Component.ImageViewer.Properties.Resources.ImageViewerConfigurationHelpText;
            commandStrip.LocalConfiguration.HelpTitle = Component.ImageViewer.Properties.Resources.ImageViewerConfigurationHelpTitle;
            commandStrip.LocalConfiguration.DesiredHeight = 620;
            commandStrip.LocalConfiguration.DesiredWidth = 620;
            commandStrip.LocalConfiguration.HelpImage = null;
            commandStrip.LocalConfiguration.ConfigurationFor = ConfigurationForType.Component;

            // A second strip with the same name and no groups is registered alongside the tool
            // strip.
            CommandStrip menuStrip = new CommandStrip();
            menuStrip.Name = Component.ImageViewer.Properties.Resources.ImageViewerToolsName;
            menuStrip.LocationDesiredSequence = 1;
            menuStrip.LocationDesiredRow = 0;
            _toolStrips.Add(menuStrip);
            menuStrip.ToolGroups = new Collection<ToolGroup>();
        }

        /// <summary>   Event handler. Called by configurationControl for display configuration events.   </summary>
        /// <param name="sender">   Source of the event.    </param>
        /// <param name="e">    Display configuration changed event information.    </param>
        private void configurationControl_DisplayConfigurationChanged(object sender, DisplayConfigurationChangedEventArgs e)
        {
            // Stored in the configuration so the choice is saved on closing and applied to
            // documents created later.
            ImageViewerConfiguration.ImageViewerDefenition = e.Configuraiton;

            // The setter refreshes every container of the current document only; other documents
            // keep their configuration.
            _viewDocument.DisplayConfiguration = ImageViewerConfiguration.ImageViewerDefenition;
        }

        /// <summary>   Event handler. Called by ViewTypechanged for click events.   </summary>
        /// <param name="sender">   Source of the event.    </param>
        /// <param name="e">    Event information.    </param>
        private void ViewTypechanged_Click(object sender, System.EventArgs e)
        {
            foreach (ImageViewerBase viewPlugin in _viewPlugins)
            {
                // Checks one button and unchecks the rest; the current container switches to the
                // clicked viewer type.
                if (viewPlugin.ActivatingButton.ContainsControl(sender))
                {
                    viewPlugin.ActivatingButton.IsChecked = true;
                    _currentViewType = viewPlugin.GetType();
                    _viewDocument.SwitchViewForCurrentContainer(_currentViewType);
                }
                else
                {
                    viewPlugin.ActivatingButton.IsChecked = false;
                }
            }
        }

        /// <summary>   Messenger open document.   </summary>
        /// <param name="sender">   Source of the event.    </param>
        /// <param name="oa">   Open document event information.    </param>
        public void MessengerOpenDocument_OpenDocument(object sender, OpenDocumentEventArgs oa)
        {
            // Other document types are ignored so other modules can handle them.
            if ((oa.Type == DocumentType.Image) || (oa.Type == DocumentType.ImageData))
            {
                try
                {
                    // Assumes the document payload is a string; another type throws and is
                    // reported through the catch below.
                    string filename = (string)oa.Document;

                    MessengerInfoMessage.SendMessage(this, String.Format("{0} {1}", Component.ImageViewer.Properties.Resources.OpenMessageText, filename), MessageType.Debug);

                    // Ensures a container exists before the image is shown, otherwise ShowImage
                    // would find no views to update.
                    CreateOrShowHideView(true);
                    if (_viewDocument != null)
                    {
                        _viewDocument.ShowImage(oa);
                    }
                }
                catch (Exception ex)
                {
                    MessengerInfoMessage.SendExceptionMessage(this, ex);
                }
            }
        }

        /// <summary>   Event handler. Called by DocumentCloneCurrentView for click events.   </summary>
        /// <param name="sender">   Source of the event.    </param>
        /// <param name="e">    Event information.    </param>
        private void DocumentCloneCurrentView_Click(object sender, EventArgs e)
        {
            if (_viewPlugins.Count > 0)
            {
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
                _viewDocument.RefreshViews();
            }
        }

        /// <summary>   Event handler. Called by DocumentNewView for click events.   </summary>
        /// <param name="sender">   Source of the event.    </param>
        /// <param name="e">    Event information.    </param>
        private void DocumentNewView_Click(object sender, EventArgs e)
        {
            // Unlike cloning, this starts a separate document, so later images open in the new
            // panel while the old one keeps its content.
            if (_viewPlugins.Count > 0)
            {
                _viewDocument = new ViewDocument();
                // A new document does not inherit settings from the previous one, so the saved
                // display configuration is applied here.
                _viewDocument.DisplayConfiguration = ImageViewerConfiguration.ImageViewerDefenition;
                _viewDocument.CreateViewContainer(_currentViewType);
                CreateOrShowHideView(true);
            }
        }

        /// <summary>   Writes a configuration.   </summary>
        /// <param name="filename"> Filename of the file.   </param>
        /// <returns>   true if it succeeds, false if it fails.  </returns>
        private bool WriteConfiguration(String filename)
        {
            // With no plugins found _currentViewType is null and the saved default type is kept.
            if (_currentViewType != null)
                ImageViewerConfiguration.DefaultViewType = _currentViewType.ToString();
            try
            {
                // StreamWriter overwrites any existing file, so a failed serialize can leave a
                // truncated settings file.
                using (TextWriter Filestream = new StreamWriter(filename))
                {
                    XmlSerializer xs = new XmlSerializer(ImageViewerConfiguration.GetType());
                    xs.Serialize(Filestream, ImageViewerConfiguration);
                    Filestream.Flush();
                }
            }
            catch (Exception e)
            {
                MessengerInfoMessage.SendExceptionMessage(this, Component.ImageViewer.Properties.Resources.FailedToSaveConfigMessageText, e);
                return false;
            }
            return true;
        }

        /// <summary>   Reads a configuration.   </summary>
        /// <param name="filename"> Filename of the file.   </param>
        /// <remarks> In the event that the configuration file is not found, the plugin still functions, using default values. </remarks>
        private void ReadConfiguration(String filename)
        {
            try
            {
                    // A missing or unreadable file falls into the catch and defaults are used, so
                    // the plugin still starts.
                    using (FileStream fs = new FileStream(filename, FileMode.Open))
                    {
                        XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(ViewConfiguration));
                        ImageViewerConfiguration = (ViewConfiguration)xs.Deserialize(fs);
                    }
             }
             catch (Exception ex)
             {
                // Resets to defaults on any error, including a partly invalid file, so no saved
                // setting is kept.
                ImageViewerConfiguration = new ViewConfiguration();
                MessengerInfoMessage.SendExceptionMessage(this, Component.ImageViewer.Properties.Resources.FailedToReadConfigMessageText, ex);
            }        
        }
    }
}
