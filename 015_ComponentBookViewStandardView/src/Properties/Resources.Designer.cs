namespace Component.BookView.StandardView.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Component.BookView.StandardView.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static System.Drawing.Bitmap BookView16
        {
            get
            {
                object obj = ResourceManager.GetObject("BookView16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap BookView32
        {
            get
            {
                object obj = ResourceManager.GetObject("BookView32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string ComponentViewName
        {
            get
            {
                return ResourceManager.GetString("ComponentViewName", resourceCulture);
            }
        }

        public static string ModuleAuthor
        {
            get
            {
                return ResourceManager.GetString("ModuleAuthor", resourceCulture);
            }
        }

        public static string ModuleDescription
        {
            get
            {
                return ResourceManager.GetString("ModuleDescription", resourceCulture);
            }
        }

        public static string SaveBookTexFilter
        {
            get
            {
                return ResourceManager.GetString("SaveBookTexFilter", resourceCulture);
            }
        }

        public static string SaveBookTextDialogTitle
        {
            get
            {
                return ResourceManager.GetString("SaveBookTextDialogTitle", resourceCulture);
            }
        }
    }
}
