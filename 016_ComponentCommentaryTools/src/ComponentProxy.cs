/*
 * Describes the commentary tools module to the host and supplies one command strip with one tool
 * group holding two buttons. The constructor builds the strip, so it is ready before Initialize
 * runs. Initialize stores the host window. Each button's click handler then opens a modal window
 * owned by that host window. Any exception raised while creating or showing a window is passed to
 * MessengerInfoMessage with the module name and is not rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.CommentaryTools.DockPanel;
using Component.CommentaryTools.Properties;
using Image = System.Windows.Controls.Image;

namespace Component.CommentaryTools
{
	/// <summary>
	/// The module contains functions meant to help
	/// view Commentaries on the Bible 
	/// </summary>
	public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
	{
		/// <summary>
		/// Unique names given to the buttons: the editor button takes DICTIONARY_EDITOR_NAME and
		/// the import button takes DICTIONARY_IMPORTER_NAME.
		/// </summary>
		private const string  DICTIONARY_EDITOR_NAME = "commentaryConverter";
		private const string DICTIONARY_CONVERTER_NAME = "commentaryConverter";
		private const string DICTIONARY_IMPORTER_NAME = "commentaryImporter";


		/// <summary>
		/// Filled once by CreateToolStrips in the constructor, and the same collection is handed
		/// out by ToolStrips on every read.
		/// </summary>
		private Collection<CommandStrip> _toolStrips;
		/// <summary>
		/// Set by Initialize and used as the Owner of each dialog, so the dialog opens modal over
		/// the host window.
		/// </summary>
		private Window MainApplication { get; set; }

		#region	IPluginInfo Members

		/// <summary>
		/// Gets the name of the plugin module.
		/// </summary>
		public string ModuleName
		{
			get
			{
				return Resources.ModuleName;
			}
		}

		/// <summary>
		/// Gets the module version.
		/// </summary>
		public string ModuleVersion
		{
			get
			{
				return GetType().Assembly.GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Gets the author of the plugin module.
		/// </summary>
		public string Author
		{
			get
			{
				return Resources.ModuleAuthor;
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		public string Description
		{
			get
			{
				return Resources.ModuleDescription;
			}
		}

		/// <summary>
		/// Gets the module image.
		/// It should represent the module visually.
		/// </summary>
		public BitmapImage ModuleImage
		{
			get
			{
				// The 16-named resource is the small image; ModuleImageBig uses the 32-named one.
				return CommonFunctions.GetImage(Resources.CommentaryTools16);
			}
		}

		public BitmapImage ModuleImageBig
		{
			get
			{
				return CommonFunctions.GetImage(Resources.CommentaryTools32);
			}
		}
      
        /// <summary>
		/// Gets a number that indicates the relative loading order between all loaded module.
		/// </summary>
		public int LoadSequence
		{
			get
			{
				// A fixed value that the host compares with other modules' values to order
				// loading.
				return 1000;
			}
		}
        #endregion

        #region IToolCommands Members

        public Collection<CommandStrip> ToolStrips
		{
			get
			{
			   // Not null after construction, because the constructor fills it before any member
			   // can be read.
			   return _toolStrips;
			}
		}

		#endregion




		/// <summary>
		/// Initializes a new instance of the <see cref="ComponentProxy"/> class.
		/// </summary>
		public ComponentProxy()
		{
			// Built here rather than in Initialize, so the host can read ToolStrips before it
			// initializes the module.
			CreateToolStrips();
		}

		#region IPluginModuleDescriptionProvider Members

		/// <summary>
		/// Closes this instance.
		/// Called by MainApplication when a plugin module must close down all.
		/// It is a good place to dispose all components and free resources.
		/// </summary>
		public void Closing()
		{
		}

		#endregion

		#region IPluginModuleAdapter Members

		#region IPluginModuleAdapter Members

		/// <summary>
		/// Initializes the plugin module.
		/// This is the intended place to initializes the plugin module.
		/// </summary>
		public void Initialize(PluginInitData initData)
		{
			// Only the host window is kept from the init data; the click handlers need it as the
			// dialog owner.
			MainApplication = initData.MainApplication;

		}


	
		/// <summary>
		/// Builds one strip, one group and two button items. The strip is added to _toolStrips
		/// before its groups are filled; because the collections are held by reference, items added
		/// later still appear in the returned strip.
		/// </summary>
		private void CreateToolStrips()
		{
			_toolStrips = new Collection<CommandStrip>();

			var toolStrip = new CommandStrip
			                	{
			                		Name = Resources.CommandStripName,
                                    LocationDesiredSequence = 1,
                                    LocationDesiredRow = 0
			                	};
			_toolStrips.Add(toolStrip);
            // Marks the strip as a tools strip for the host's placement.
            toolStrip.ToolGroupType = ToolGroupType.Tools;
			toolStrip.ToolGroups = new Collection<ToolGroup>();

			var toolGroup = new ToolGroup { Name = Resources.ToolGroupName };

			toolStrip.ToolGroups.Add(toolGroup);

			toolGroup.ToolItems = new Collection<CommandToolItem>();

			// Editor button: 50 wide, image on the right, not toggleable, with header and tooltip
			// text from the resources.
			var commentaryEditorItem = new CommandToolItem
			                      	{
			                      		DynamicButtonDescription = new ToolButtonDefinition
			                      		                           	{
			                      		                           		Width = 50,
			                      		                           		ImagePosition = ButtonImagePosition.Right,
			                      		                           		PartVisibility = ButtonPartVisibility.Either,
                                                                        IsToggleable = false,
                                                                        Header = Resources.CommentaryEditorButtonHeaderText,
			                      		                           	},
			                      		ToolTip = Resources.CommentaryEditorTooltipText,
                                        
			                      	};
            commentaryEditorItem.DynamicButtonDescription.UniqueName = DICTIONARY_EDITOR_NAME;
			commentaryEditorItem.DynamicButtonDescription.Image = new Image();

			// Each Image is built inside BeginInit/EndInit, so its Source is set as part of
			// initialization.
			commentaryEditorItem.DynamicButtonDescription.Image.BeginInit();
			commentaryEditorItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.CommentaryEdit16);
			commentaryEditorItem.DynamicButtonDescription.Image.EndInit();

			commentaryEditorItem.DynamicButtonDescription.LargeImage = new Image();

			commentaryEditorItem.DynamicButtonDescription.LargeImage.BeginInit();
			commentaryEditorItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.CommentaryEdit32);
			commentaryEditorItem.DynamicButtonDescription.LargeImage.EndInit();

			// Clicking opens the commentary editor through CommentaryEditor_Click.
			commentaryEditorItem.DynamicButtonDescription.Click = CommentaryEditor_Click;

			toolGroup.ToolItems.Add(commentaryEditorItem);


		    // Second button, built the same way. It uses the module's own tool images and opens
		    // the import window.
		    var bibleConverterItem = new CommandToolItem
		                                 {
		                                     DynamicButtonDescription = new ToolButtonDefinition
		                                                                    {
		                                                                        Width = 50,
		                                                                        ImagePosition = ButtonImagePosition.Right,
		                                                                        PartVisibility = ButtonPartVisibility.Either,
		                                                                        IsToggleable = false,
		                                                                        Header = Resources.CommentaryConverterButtonHeaderText,
		                                                                    },
		                                     ToolTip = Resources.CommentaryConverterTooltipText
		                                 };
		    bibleConverterItem.DynamicButtonDescription.UniqueName = DICTIONARY_IMPORTER_NAME;
		    bibleConverterItem.DynamicButtonDescription.Image = new Image();

		    bibleConverterItem.DynamicButtonDescription.Image.BeginInit();
		    bibleConverterItem.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.CommentaryTools16);
		    bibleConverterItem.DynamicButtonDescription.Image.EndInit();

		    bibleConverterItem.DynamicButtonDescription.LargeImage = new Image();

		    bibleConverterItem.DynamicButtonDescription.LargeImage.BeginInit();
		    bibleConverterItem.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.CommentaryTools32);
		    bibleConverterItem.DynamicButtonDescription.LargeImage.EndInit();

		    bibleConverterItem.DynamicButtonDescription.Click = BibleConverter_Click;

		    toolGroup.ToolItems.Add(bibleConverterItem);
		}

        /// <summary>
        /// Shows the import window with ShowDialog, which blocks until the user closes it. A
        /// failure is reported to the user instead of reaching the host.
        /// </summary>
        private void BibleConverter_Click(object sender, EventArgs e)
        {
            try
            {
                var window = new CommentaryImport();
                window.Owner = MainApplication;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }

        }


        /// <summary>
        /// Shows the editor window modally over the host window, reporting failures the same way as
        /// the import handler.
        /// </summary>
        private void CommentaryEditor_Click(object sender, EventArgs e)
        {
            try
            {
			    var window = new CommentaryEditor();
                window.Owner = MainApplication;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }

        }



		#endregion
		#endregion
	}
}
