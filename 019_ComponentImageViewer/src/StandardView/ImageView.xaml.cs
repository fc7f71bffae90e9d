/*
 * Shows one picture in a plugin pane and describes the view to the host through IPluginInfo. The
 * descriptive properties read the component's resources and its assembly version. ActivatingButton
 * builds its toolbar toggle on the first read and returns that same instance afterwards. ShowImage
 * loads a bitmap from a path under the application root and puts it, with its description as
 * tooltip, into the image control.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.ImageViewer.Objects;
using Component.ImageViewer.ViewPlugin;

namespace Component.ImageViewer.StandardView
{
    /// <summary>
    /// Interaction logic for ImageView.xaml: shows the picture fitted in the pane.
    /// </summary>
    public partial class ImageView : ImageViewerBase, IPluginInfo
    {
        /// <summary>
        /// Given to the toggle button as its UniqueName.
        /// </summary>
        private const string STANDARD_VIEW_BUTTON_NAME = "btnImageStandardView";

        /// <summary>
        /// Null until ActivatingButton is first read; from then on it holds the single button
        /// returned by every read.
        /// </summary>
        private CommandToolItem _viewPanelShowHide;

        /// <summary>
        /// Gets ModuleName.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return Properties.Resources.ComponentViewName;
            }
        }

        /// <summary>
        /// Gets ModuleVersion.
        /// </summary>
        public string ModuleVersion
        {
            get
            {
                // Read from the assembly of the runtime type, so a subclass built in another
                // assembly reports that assembly's version.
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Gets Author.
        /// </summary>
        public string Author
        {
            get
            {
                return Properties.Resources.ModuleAuthor;
            }
        }

        /// <summary>
        /// Gets Description.
        /// </summary>
        public string Description
        {
            get
            {
                return Properties.Resources.ModuleDescription;
            }
        }

        /// <summary>
        /// Gets ModuleImage.
        /// </summary>
        public BitmapImage ModuleImage
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.ImageViewer16);
            }
        }

        /// <summary>
        /// Gets ModuleImageBig.
        /// </summary>
        public BitmapImage ModuleImageBig
        {
            get
            {
                return CommonFunctions.GetImage(Properties.Resources.ImageViewer32);
            }
        }

        /// <summary>
        /// Gets LoadSequence.
        /// </summary>
        public int LoadSequence
        {
            get
            {
                return 110;
            }
        }

        /// <summary>
        /// Gets ActivatingButton.
        /// </summary>
        public override CommandToolItem ActivatingButton
        {
            get
            {
                // Built once only; later reads return the same object, so any setting a caller
                // changes on it stays in place.
                if (this._viewPanelShowHide == null)
                {
                    this._viewPanelShowHide = new CommandToolItem();
                    this._viewPanelShowHide.DynamicButtonDescription = new ToolButtonDefinition();
                    this._viewPanelShowHide.DynamicButtonDescription.Width = 50;
                    this._viewPanelShowHide.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Left;
                    this._viewPanelShowHide.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.Either;
                    // A toggleable button keeps an on or off state rather than acting as a
                    // one-shot command.
                    this._viewPanelShowHide.DynamicButtonDescription.IsToggleable = true;
                    this._viewPanelShowHide.DynamicButtonDescription.Header = Properties.Resources.ComponentViewName;
                    this._viewPanelShowHide.ToolTip = Properties.Resources.ComponentViewName;
                    this._viewPanelShowHide.DynamicButtonDescription.UniqueName = ImageView.STANDARD_VIEW_BUTTON_NAME;
                    this._viewPanelShowHide.DynamicButtonDescription.Image = new Image();
                    // Each button image gets its Source between BeginInit and EndInit. The small
                    // image comes from the 16 resource and the large one from the 32 resource.
                    this._viewPanelShowHide.DynamicButtonDescription.Image.BeginInit();
                    this._viewPanelShowHide.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.ImageViewer16);
                    this._viewPanelShowHide.DynamicButtonDescription.Image.EndInit();
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage = new Image();
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage.BeginInit();
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.ImageViewer32);
                    this._viewPanelShowHide.DynamicButtonDescription.LargeImage.EndInit();
                }

                return this._viewPanelShowHide;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ImageView class.
        /// </summary>
        public ImageView()
        {
            // Builds the XAML-defined content, which ShowImage fills, so it must run before any
            // image is shown.
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows the image; its location is relative to the application root folder.
        /// </summary>
        /// <param name="viewDisplayArgs">Display arguments</param>
        public override void ShowImage(ViewDisplayArguments viewDisplayArgs)
        {
            // A null request (a view switched before any image was opened) leaves the view empty.
            if (viewDisplayArgs == null)
            {
                return;
            }

            // Loaded at once, so the file is not kept open while it is shown.
            BitmapImage picture = new BitmapImage();
            // BitmapImage settings take effect only when set between BeginInit and EndInit, and
            // EndInit starts the load with them.
            picture.BeginInit();
            picture.CacheOption = BitmapCacheOption.OnLoad;
            // Path.Combine returns the second part unchanged when it is rooted, so an absolute
            // ImageLocation is used as it stands. A relative one such as Images\a.png becomes
            // root\Images\a.png.
            picture.UriSource = new Uri(Path.Combine(CommonFunctions.GetApplicationRootFolder(), viewDisplayArgs.ImageLocation), UriKind.Absolute);
            picture.EndInit();

            this._imageView.Source = picture;
            // The description becomes the tooltip; a null description leaves the image with no
            // tooltip.
            this._imageView.ToolTip = viewDisplayArgs.Description;
        }
    }
}
