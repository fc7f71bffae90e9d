/*
 * Registers the dictionary tools with the host as a plugin: it reports name, version, author,
 * description and icons from the assembly's resources, and offers one command strip holding one
 * tool group with two buttons. The strip is built in the constructor, so ToolStrips is ready
 * before Initialize runs, and Initialize only stores the host window. Each button click opens a
 * modal window owned by that host window, one for editing dictionary entries and one for importing
 * a dictionary file. Any exception thrown while creating or showing either window goes to the
 * host's message channel instead of propagating out of the click.
 */
using System;
using System.Collections.ObjectModel;
using Bible.Module.Common.Plugin;
using System.Windows.Media.Imaging;
using Component.DictionaryTools.Properties;
using Bible.Module.Common.Plugin.Commands;
using System.Windows;
using System.Windows.Controls;
using Component.DictionaryTools.DockPanel;
using Bible.Common;
using Bible.Common.Actions;

namespace Component.DictionaryTools
{
    public class ComponentProxy : IPluginModule, IPluginInfo, IToolCommands
    {

        /// <summary>
        /// Unique names for the buttons' definitions; the editor button uses this one and the
        /// import button uses DICTIONARY_IMPORTER_NAME.
        /// </summary>
        private const string DICTIONARY_EDITOR_NAME = "dictionaryConverter";
        private const string DICTIONARY_CONVERTER_NAME = "dictionaryConverter";
        private const string DICTIONARY_IMPORTER_NAME = "dictionaryImporter";

        /// <summary>
        /// Assigned only by CreateToolStrips, which only the constructor calls, so ToolStrips hands
        /// out the same collection to every caller.
        /// </summary>
        private Collection<CommandStrip> _toolStrips;
        /// <summary>
        /// Host window stored by Initialize; it becomes the owner of each dialog, and it is still
        /// null if a button is clicked before Initialize runs.
        /// </summary>
        private Window MainApplication { get; set; }

        #region IPluginInfo Members

        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public string Author
        {
            get { return Resources.ModuleAuthor; }
        }

        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        public BitmapImage ModuleImage
        {
            get { return Bible.Common.CommonFunctions.GetImage(Component.DictionaryTools.Properties.Resources.DictionaryTools16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return Bible.Common.CommonFunctions.GetImage(Component.DictionaryTools.Properties.Resources.DictionaryTools32); }
        }

        #endregion

        #region IPluginModule Members

        public int LoadSequence
        {
            get { return 1000; }
        }

        /// <summary>
        /// Nothing is released here; both dialogs are modal, and each one has closed before its
        /// click handler returns.
        /// </summary>
        public void Closing()
        {
        }

        #endregion

        #region IModuleConnector Members

        public void Initialize(PluginInitData initData)
        {
            MainApplication = initData.MainApplication;
        }

        #endregion

        #region IToolCommands Members

        public Collection<CommandStrip> ToolStrips
        {
            get { return this._toolStrips; }
        }

        private void CreateToolStrips()
        {
            // Starts a fresh collection, and this method runs once per instance from the
            // constructor, so the strip, its group and both buttons are built exactly once.
            this._toolStrips = new Collection<CommandStrip>();
            CommandStrip commandStrip = new CommandStrip();
            commandStrip.Name = Resources.DictionaryToolsCommandStripName;
            // Placement hints for the host: first position, row 0.
            commandStrip.LocationDesiredSequence = 1;
            commandStrip.LocationDesiredRow = 0;

            // The strip is added before its group type and groups are set; the same object is
            // filled in afterwards, so the stored strip ends up complete.
            this._toolStrips.Add(commandStrip);
            commandStrip.ToolGroupType = ToolGroupType.Tools;
            commandStrip.ToolGroups = new Collection<ToolGroup>();

            ToolGroup toolGroup = new ToolGroup();
            toolGroup.Name = Resources.DictionaryToolsGroupName;
            commandStrip.ToolGroups.Add(toolGroup);

            toolGroup.ToolItems = new Collection<CommandToolItem>();

            // Editor button: 50 wide, not toggleable, showing icon and text with the image below
            // the label. It carries a small and a large image for the host to choose from, and its
            // click opens DictionaryEditor.
            CommandToolItem commandToolItemEditor = new CommandToolItem();
            commandToolItemEditor.DynamicButtonDescription = new ToolButtonDefinition();
            commandToolItemEditor.DynamicButtonDescription.Width = 50;
            commandToolItemEditor.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Bottom;
            commandToolItemEditor.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            commandToolItemEditor.DynamicButtonDescription.IsToggleable = false;

            commandToolItemEditor.DynamicButtonDescription.Header = Resources.DictionaryEditorButtonHeader;
            commandToolItemEditor.ToolTip = Resources.DictionaryEditorButtonTooltipText;
            commandToolItemEditor.DynamicButtonDescription.UniqueName = DICTIONARY_EDITOR_NAME;
            commandToolItemEditor.DynamicButtonDescription.Image = new Image();
            // BeginInit and EndInit wrap the Source assignment so the WPF Image applies it as one
            // initialization batch.
            commandToolItemEditor.DynamicButtonDescription.Image.BeginInit();
            commandToolItemEditor.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.DictionaryEdit16);
            commandToolItemEditor.DynamicButtonDescription.Image.EndInit();
            commandToolItemEditor.DynamicButtonDescription.LargeImage = new Image();
            commandToolItemEditor.DynamicButtonDescription.LargeImage.BeginInit();
            commandToolItemEditor.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.DictionaryEdit32);
            commandToolItemEditor.DynamicButtonDescription.LargeImage.EndInit();
            commandToolItemEditor.DynamicButtonDescription.Click = new System.Windows.RoutedEventHandler(DictionaryEditor_Click);

            toolGroup.ToolItems.Add(commandToolItemEditor);

            // Import button: laid out like the editor button, but with the module's own icons, the
            // importer unique name and a click that opens DictionaryImport.
            CommandToolItem commandToolItemConvert = new CommandToolItem();
            commandToolItemConvert.DynamicButtonDescription = new ToolButtonDefinition();
            commandToolItemConvert.DynamicButtonDescription.Width = 50;
            commandToolItemConvert.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Bottom;
            commandToolItemConvert.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            commandToolItemConvert.DynamicButtonDescription.IsToggleable = false;

            commandToolItemConvert.DynamicButtonDescription.Header = Resources.DictionaryConverterButtonHeader;
            commandToolItemConvert.ToolTip = Resources.DictionaryConverterButtonTooltipText;
            commandToolItemConvert.DynamicButtonDescription.UniqueName = DICTIONARY_IMPORTER_NAME;
            commandToolItemConvert.DynamicButtonDescription.Image = new Image();
            commandToolItemConvert.DynamicButtonDescription.Image.BeginInit();
            commandToolItemConvert.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Resources.DictionaryTools16);
            commandToolItemConvert.DynamicButtonDescription.Image.EndInit();
            commandToolItemConvert.DynamicButtonDescription.LargeImage = new Image();
            commandToolItemConvert.DynamicButtonDescription.LargeImage.BeginInit();
            commandToolItemConvert.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Resources.DictionaryTools32);
            commandToolItemConvert.DynamicButtonDescription.LargeImage.EndInit();
            commandToolItemConvert.DynamicButtonDescription.Click = new System.Windows.RoutedEventHandler(BibleConverter_Click);

            toolGroup.ToolItems.Add(commandToolItemConvert);
        }

        /// <summary>
        /// Opens DictionaryImport modally over the host window; ShowDialog blocks until it closes.
        /// A failure is reported under the module name rather than thrown back into the host's
        /// click handling.
        /// </summary>
        private void BibleConverter_Click(object sender, EventArgs e)
        {
            try
            {
                DictionaryImport docPanel = new DictionaryImport();
                docPanel.Owner = MainApplication;
                docPanel.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }

        /// <summary>
        /// Same pattern for DictionaryEditor, whose own Closing handler decides whether unsaved
        /// edits are saved before ShowDialog returns.
        /// </summary>
        private void DictionaryEditor_Click(object sender, EventArgs e)
        {
            try
            {
                DictionaryEditor docPanel = new DictionaryEditor();
                docPanel.Owner = MainApplication;
                docPanel.ShowDialog();
            }
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(Resources.ModuleName, ex);
            }
        }
        #endregion

        public ComponentProxy()
        {
            // Building the strips here makes them available as soon as the host creates the
            // instance, without depending on Initialize.
            CreateToolStrips();
        }
    }
}
