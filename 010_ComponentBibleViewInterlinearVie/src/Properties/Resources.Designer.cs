namespace Component.BibleView.InterlinearView.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Component.BibleView.InterlinearView.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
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

        internal static string ComponentViewName
        {
            get
            {
                return ResourceManager.GetString("ComponentViewName", resourceCulture);
            }
        }

        internal static string ModuleAuthor
        {
            get
            {
                return ResourceManager.GetString("ModuleAuthor", resourceCulture);
            }
        }

        internal static string ModuleDescription
        {
            get
            {
                return ResourceManager.GetString("ModuleDescription", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap RowView16
        {
            get
            {
                object obj = ResourceManager.GetObject("RowView16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RowView32
        {
            get
            {
                object obj = ResourceManager.GetObject("RowView32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SaveBibleTexFilter
        {
            get
            {
                return ResourceManager.GetString("SaveBibleTexFilter", resourceCulture);
            }
        }

        internal static string SaveBibleTextDialogTitle
        {
            get
            {
                return ResourceManager.GetString("SaveBibleTextDialogTitle", resourceCulture);
            }
        }
    }
}
