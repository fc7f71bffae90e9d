/*
 * Plugs the Bible tools into the host application. It reports its name, version, author,
 * description and icons from the module's resources, a load sequence of 500, and a tool strip
 * whose buttons open tool windows. The strip is built once in the constructor, and ToolStrips
 * returns that same collection. Initialize stores the host's main window, which each button
 * handler sets as Owner of the modal window it opens; a click before Initialize leaves the window
 * without an owner. Exceptions while opening a window are reported through MessengerInfoMessage
 * rather than passed to the host.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Bible.Common;
using Bible.Common.Actions;
using Bible.Module.Common.Plugin;
using Bible.Module.Common.Plugin.Commands;
using Component.BibleTools.Controls;
using System.Windows.Media.Imaging;

namespace Component.BibleTools
{
    public class ModuleProxy : IPluginModule, IPluginInfo, IToolCommands
    {
        #region IPluginInfo Members

        public string ModuleName
        {
            get { return Properties.Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            get
            {
                // The version comes from this assembly's metadata, formatted by Version.ToString,
                // for example 1.0.0.0.
                return GetType().Assembly.GetName().Version.ToString();
            }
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
            get { return CommonFunctions.GetImage(Properties.Resources.tools16); }
        }

        public BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Properties.Resources.tools32); }
        }

        #endregion

        #region IModule Members

        public int LoadSequence
        {
            get { return 500; }
        }

        #endregion

        private const string BIBLE_CONVERTER_NAME = "bibleConverter";
        private const string BIBLE_IMPORTER_NAME = "bibleImporter";

        Collection<CommandStrip> _toolStrips;

        private Window MainApplication { get; set; }

        public ModuleProxy()
        {
            CreateToolStrips();
        }

        /// <summary>
        /// Builds the only strip: one ToolGroup with two buttons of width 50, each given a small
        /// and a large image from resources. The strip is added to the collection before its groups
        /// are filled, which works because the collection holds the same object.
        /// </summary>
        void CreateToolStrips()
        {
            _toolStrips = new Collection<CommandStrip>();

            CommandStrip testCommandStrip = new CommandStrip()
            {
                Name = Properties.Resources.BibleToolsCommandStripName,
                LocationDesiredSequence = 1,
                LocationDesiredRow = 0,

            };

            _toolStrips.Add(testCommandStrip);



            testCommandStrip.ToolGroupType = ToolGroupType.Tools;
            testCommandStrip.ToolGroups = new Collection<ToolGroup>();

            ToolGroup group = new ToolGroup()
            {
                Name = Properties.Resources.BIbleToolsGroupName,             
            };

            testCommandStrip.ToolGroups.Add(group);

            group.ToolItems = new Collection<CommandToolItem>();

            // The button with the unique name bibleImporter carries the source editor header and
            // opens BibleTextEditor through bibleEditor_Click.
            CommandToolItem importerButton = new CommandToolItem();

            importerButton.DynamicButtonDescription = new ToolButtonDefinition();
            importerButton.DynamicButtonDescription.Width = 50;
            importerButton.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Bottom;
            importerButton.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            importerButton.DynamicButtonDescription.IsToggleable = false;

            importerButton.DynamicButtonDescription.Header = Properties.Resources.ButtonHeaderSourceEditorText;
            importerButton.ToolTip = Properties.Resources.ButtonHeaderToolTipText;

            importerButton.DynamicButtonDescription.UniqueName = BIBLE_IMPORTER_NAME;
            importerButton.DynamicButtonDescription.Image = new System.Windows.Controls.Image();
            // Each image's Source is set between BeginInit and EndInit, so the Image finishes
            // initializing with its source already in place.
            importerButton.DynamicButtonDescription.Image.BeginInit();
            importerButton.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.EditDocument16);
            importerButton.DynamicButtonDescription.Image.EndInit();
            importerButton.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            importerButton.DynamicButtonDescription.LargeImage.BeginInit();

            importerButton.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.EditDocument32);

            importerButton.DynamicButtonDescription.LargeImage.EndInit();

            importerButton.DynamicButtonDescription.Click = bibleEditor_Click;

            group.ToolItems.Add(importerButton);

            // The second button, named bibleConverter, opens BibleTextConverter through
            // BibleConverter_Click.
            CommandToolItem converterButton = new CommandToolItem();

            converterButton.DynamicButtonDescription = new ToolButtonDefinition();
            converterButton.DynamicButtonDescription.Width = 50;
            converterButton.DynamicButtonDescription.ImagePosition = ButtonImagePosition.Bottom;
            converterButton.DynamicButtonDescription.PartVisibility = ButtonPartVisibility.IconAndText;
            converterButton.DynamicButtonDescription.IsToggleable = false;

            converterButton.DynamicButtonDescription.Header = Properties.Resources.ButtonHeaderConverterText;
            converterButton.ToolTip = Properties.Resources.ButtonHeaderConverterrToolTipText;

            converterButton.DynamicButtonDescription.UniqueName = BIBLE_CONVERTER_NAME;
            converterButton.DynamicButtonDescription.Image = new System.Windows.Controls.Image();

            converterButton.DynamicButtonDescription.Image.BeginInit();
            converterButton.DynamicButtonDescription.Image.Source = CommonFunctions.GetImage(Properties.Resources.import16);
            converterButton.DynamicButtonDescription.Image.EndInit();

            converterButton.DynamicButtonDescription.LargeImage = new System.Windows.Controls.Image();
            converterButton.DynamicButtonDescription.LargeImage.BeginInit();

            converterButton.DynamicButtonDescription.LargeImage.Source = CommonFunctions.GetImage(Properties.Resources.import32);

            converterButton.DynamicButtonDescription.LargeImage.EndInit();

            converterButton.DynamicButtonDescription.Click = BibleConverter_Click;

            group.ToolItems.Add(converterButton);
        }

        /// <summary>
        /// Returns the collection built in the constructor, the same instance on every call.
        /// </summary>
        public Collection<CommandStrip> ToolStrips
        {
            get
            {
                //Tool strips for this module
                return _toolStrips;
            }
        }

        /// <summary>
        /// ShowDialog blocks until the converter window closes. Errors while creating or showing it
        /// are reported, not rethrown.
        /// </summary>
        private void BibleConverter_Click(object sender, EventArgs e)
        {
            try
            {
                BibleTextConverter window = new BibleTextConverter();

                window.Owner = MainApplication;
                window.ShowDialog();
            }
            catch (Exception exc)
            {
                MessengerInfoMessage.SendExceptionMessage(this, exc);
            }

        }

        /// <summary>
        /// Opens BibleTextImporter the same way, as a modal window owned by the stored main window.
        /// </summary>
        private void BibleImporter_Click(object sender, EventArgs e)
        {
            try
            {
                BibleTextImporter window = new BibleTextImporter();

                window.Owner = MainApplication;
                window.ShowDialog();
            }
            catch (Exception exc)
            {
                MessengerInfoMessage.SendExceptionMessage(this, exc);
            }

        }

        /// <summary>
        /// Opens BibleTextEditor as a modal window owned by the stored main window, reporting any
        /// exception.
        /// </summary>
        private void bibleEditor_Click(object sender, EventArgs e)
        {
            try
            {
                BibleTextEditor window = new BibleTextEditor();

                window.Owner = MainApplication;
                window.ShowDialog();
            }
            catch (Exception exc)
            {
                MessengerInfoMessage.SendExceptionMessage(this, exc);
            }
        }

        #region IPluginModule Members

        public void Closing()
        {
            
        }

        /// <summary>
        /// Must run before any button click for the opened windows to get the main window as their
        /// owner; initData.MainApplication is stored as is.
        /// </summary>
        public void Initialize(PluginInitData initData)
        {
            MainApplication = initData.MainApplication;
        }

        #endregion
    }
}
