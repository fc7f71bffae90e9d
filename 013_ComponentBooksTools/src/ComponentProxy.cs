/*
 * Adds a books-tools module to a host application: it exposes module metadata and one command
 * strip with two buttons that open the book editor and the book importer. The constructor builds
 * the whole strip, so ToolStrips is already filled before Initialize runs; Initialize only stores
 * the host's main window. Each button's click handler creates a new window, makes the stored
 * window its owner and shows it modally. Any exception from creating or showing a window is
 * reported through MessengerInfoMessage under the module name and is not rethrown. If a button is
 * clicked before Initialize, the dialog opens with a null owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.BooksTools.DockPanel;

namespace Component.BooksTools
{
	public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
	{
		/// <summary>
		/// These two values become the UniqueName of the editor button and the importer button, so
		/// each button can be told apart.
		/// </summary>
		const string BOOK_EDITOR_NAME="bookEditor";
		const string BOOK_IMPORTER_NAME="bookImporter";
		/// <summary>
		/// Created once by CreateToolStrips and returned as is by ToolStrips; it holds a single
		/// strip.
		/// </summary>
		Collection<CommandStrip> _toolStrips;
		public string ModuleName
		{
			get { return Properties.Resources.ModuleName; }
		}
		public string ModuleVersion
		{
			// Read from the assembly that contains this class, not from the resources the other
			// metadata uses.
			get { return this.GetType().Assembly.GetName().Version.ToString(); }
		}
		public string Author
		{
			get { return Properties.Resources.ModuleAuthor; }
		}
		public string Description
		{
			get { return Properties.Resources.ModuleDescription; }
		}
		public BitmapImage ModuleImage
		{
			get { return CommonFunctions.GetImage(Properties.Resources.BooksTools16); }
		}
		public BitmapImage ModuleImageBig
		{
			get { return CommonFunctions.GetImage(Properties.Resources.BooksTools32); }
		}
		public int LoadSequence
		{
			get { return 1000; }
		}
		/// <summary>
		/// Stays null until Initialize sets it; both click handlers use it as the dialog owner.
		/// </summary>
		Window MainApplication
		{
			get;
			set;
		}
		public Collection<CommandStrip> ToolStrips
		{
			get { return _toolStrips; }
		}

		public ComponentProxy()
		{
			CreateToolStrips();
		}
		/// <summary>
		/// Left empty because the module keeps no window open between clicks: each dialog is modal
		/// and lives only inside its handler.
		/// </summary>
		public void Closing()
		{
		}
		public void Initialize(PluginInitData initData)
		{
			MainApplication=initData.MainApplication;
		}
		/// <summary>
		/// Builds a chain of one CommandStrip, holding one ToolGroup, holding two CommandToolItems.
		/// Each child collection is created before anything is added to it.
		/// </summary>
		void CreateToolStrips()
		{
			_toolStrips=new Collection<CommandStrip>();
			var toolStrip=new CommandStrip() { Name=Properties.Resources.BooksToolsCommandStripName,
				LocationDesiredSequence=1,
				LocationDesiredRow=0
			};
			// The strip is added before its groups are filled in; this works because the same
			// object is changed afterwards.
			_toolStrips.Add(toolStrip);
			toolStrip.ToolGroupType=ToolGroupType.Tools;
			toolStrip.ToolGroups=new Collection<ToolGroup>();
			var toolGroup=new ToolGroup() { Name=Properties.Resources.BooksToolsGroupName };
			toolStrip.ToolGroups.Add(toolGroup);
			toolGroup.ToolItems=new Collection<CommandToolItem>();
			// Editor button: 50 wide, icon on the left with text, not toggleable, with a small and
			// a large image.
			var toolItem=new CommandToolItem();
			toolItem.DynamicButtonDescription=new ToolButtonDefinition();
			toolItem.DynamicButtonDescription.Width=50;
			toolItem.DynamicButtonDescription.ImagePosition=ButtonImagePosition.Left;
			toolItem.DynamicButtonDescription.PartVisibility=ButtonPartVisibility.IconAndText;
			toolItem.DynamicButtonDescription.IsToggleable=false;
			toolItem.DynamicButtonDescription.Header=Properties.Resources.BooksEditorButtonHeader;
			toolItem.ToolTip=Properties.Resources.BooksEditorButtonTooltipText;
			toolItem.DynamicButtonDescription.UniqueName=BOOK_EDITOR_NAME;
			toolItem.DynamicButtonDescription.Image=new Image();
			// BeginInit and EndInit wrap the Source assignment, so the Image finishes initializing
			// with its source already set.
			toolItem.DynamicButtonDescription.Image.BeginInit();
			toolItem.DynamicButtonDescription.Image.Source=CommonFunctions.GetImage(Properties.Resources.BooksEdit16);
			toolItem.DynamicButtonDescription.Image.EndInit();
			toolItem.DynamicButtonDescription.LargeImage=new Image();
			toolItem.DynamicButtonDescription.LargeImage.BeginInit();
			toolItem.DynamicButtonDescription.LargeImage.Source=CommonFunctions.GetImage(Properties.Resources.BooksEdit32);
			toolItem.DynamicButtonDescription.LargeImage.EndInit();
			toolItem.DynamicButtonDescription.Click=BooksEditor_Click;
			toolGroup.ToolItems.Add(toolItem);
			// The same variable is reused for the importer button. It copies the editor's layout
			// but has its own header, tooltip, name and handler, and it uses the module's own
			// BooksTools images.
			toolItem=new CommandToolItem();
			toolItem.DynamicButtonDescription=new ToolButtonDefinition();
			toolItem.DynamicButtonDescription.Width=50;
			toolItem.DynamicButtonDescription.ImagePosition=ButtonImagePosition.Left;
			toolItem.DynamicButtonDescription.PartVisibility=ButtonPartVisibility.IconAndText;
			toolItem.DynamicButtonDescription.IsToggleable=false;
			toolItem.DynamicButtonDescription.Header=Properties.Resources.BooksConverterButtonHeader;
			toolItem.ToolTip=Properties.Resources.BooksConverterButtonTooltipText;
			toolItem.DynamicButtonDescription.UniqueName=BOOK_IMPORTER_NAME;
			toolItem.DynamicButtonDescription.Image=new Image();
			toolItem.DynamicButtonDescription.Image.BeginInit();
			toolItem.DynamicButtonDescription.Image.Source=CommonFunctions.GetImage(Properties.Resources.BooksTools16);
			toolItem.DynamicButtonDescription.Image.EndInit();
			toolItem.DynamicButtonDescription.LargeImage=new Image();
			toolItem.DynamicButtonDescription.LargeImage.BeginInit();
			toolItem.DynamicButtonDescription.LargeImage.Source=CommonFunctions.GetImage(Properties.Resources.BooksTools32);
			toolItem.DynamicButtonDescription.LargeImage.EndInit();
			toolItem.DynamicButtonDescription.Click=BookConverter_Click;
			toolGroup.ToolItems.Add(toolItem);
		}
		/// <summary>
		/// ShowDialog blocks until the import window closes; a failure while creating or showing it
		/// is only reported.
		/// </summary>
		void BookConverter_Click(object sender,EventArgs e)
		{
			try
			{
				var booksImport=new BooksImport();
				booksImport.Owner=MainApplication;
				booksImport.ShowDialog();
			}
			catch(Exception exc)
			{
				MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName,exc);
			}
		}
		/// <summary>
		/// Same pattern as the importer handler, but for the editor window.
		/// </summary>
		void BooksEditor_Click(object sender,EventArgs e)
		{
			try
			{
				var booksEditor=new BooksEditor();
				booksEditor.Owner=MainApplication;
				booksEditor.ShowDialog();
			}
			catch(Exception exc)
			{
				MessengerInfoMessage.SendExceptionMessage(Properties.Resources.ModuleName,exc);
			}
		}
	}
}
