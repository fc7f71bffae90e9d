namespace BibleWPF.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BibleWPF.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        internal static string AboutConfigurationTitle {
            get {
                return ResourceManager.GetString("AboutConfigurationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bible.
        /// </summary>
        internal static string AboutProgramName {
            get {
                return ResourceManager.GetString("AboutProgramName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The component {0} could not be initialised: {1}.
        /// </summary>
        internal static string AddInInitializationFailureError {
            get {
                return ResourceManager.GetString("AddInInitializationFailureError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string CloseButtonText {
            get {
                return ResourceManager.GetString("CloseButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Components.
        /// </summary>
        internal static string ComponentsConfigurationTitle {
            get {
                return ResourceManager.GetString("ComponentsConfigurationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The panels of the component {0} could not be loaded..
        /// </summary>
        internal static string FailedToLoadPluginErrorMessage {
            get {
                return ResourceManager.GetString("FailedToLoadPluginErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A panel cannot be loaded without a unique name..
        /// </summary>
        internal static string PanelLoadEmptyNameTextError {
            get {
                return ResourceManager.GetString("PanelLoadEmptyNameTextError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Panel {0}.
        /// </summary>
        internal static string PanelNumberText {
            get {
                return ResourceManager.GetString("PanelNumberText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        internal static string SearchDialogStopButtonText {
            get {
                return ResourceManager.GetString("SearchDialogStopButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        internal static string SearchDialogTitle {
            get {
                return ResourceManager.GetString("SearchDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search results.
        /// </summary>
        internal static string SearchResultGraphTitle {
            get {
                return ResourceManager.GetString("SearchResultGraphTitle", resourceCulture);
            }
        }
    }
}
