/*
 * Exposes the Bible search component as a plug-in module and a search control. It reports its
 * name, author, description and images from resources and its version from the assembly, and it
 * creates one BibleSearchCtrl lazily on first access to SearchControl. Initialize and Closing do
 * nothing.
 */
using System;
using System.Reflection;
using Bible.Common;
using Bible.Module.Common.Controls;
using Bible.Module.Common.Plugin;
using Component.BibleSearch.Controls;
using Component.BibleSearch.Properties;

namespace Component.BibleSearch
{
    public class ModuleProxy : IPluginModule, ISearchControl
    {
        private BibleSearchCtrl _searchControl;
        
        public string ModuleName
        {
            get { return Resources.ModuleName; }
        }

        public string ModuleVersion
        {
            get
            {
                // The version is read from the assembly metadata, not from the resources.
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImage
        {
            
            get {return CommonFunctions.GetImage(Resources.Find16);}
        }

        public System.Windows.Media.Imaging.BitmapImage ModuleImageBig
        {
            get { return CommonFunctions.GetImage(Resources.Find32);}
        }

        public string Author
        {
            get { return Resources.ModuleAuthor; }           
        }

        public string Description
        {
            get { return Resources.ModuleDescription; }
        }

        public int LoadSequence
        {
            
           get {return 600; }            
               
        }
        
        /// <summary>
        /// The control is built on the first read, and the same instance is returned on every later
        /// read. Building it creates WPF content and uses its Dispatcher, so the first read needs a
        /// thread that can host WPF controls.
        /// </summary>
        public BaseSearchControl SearchControl
        {
            get
            {
                if (_searchControl == null)
                {
                    _searchControl = new BibleSearchCtrl();
                }
                return _searchControl;
            }
        }

        public void Closing()
        {
        }

        public void Initialize(PluginInitData initData)
        {
        }
    }

}
