namespace Component.ImageViewer.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Component.ImageViewer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string ButtonHeaderCloneImageViewerToolTip {
            get {
                return ResourceManager.GetString("ButtonHeaderCloneImageViewerToolTip", resourceCulture);
            }
        }
        public static string ButtonHeaderNewImageViewer {
            get {
                return ResourceManager.GetString("ButtonHeaderNewImageViewer", resourceCulture);
            }
        }
        public static string ButtonHeaderNewImageViewerToolTip {
            get {
                return ResourceManager.GetString("ButtonHeaderNewImageViewerToolTip", resourceCulture);
            }
        }
        public static string ComponentViewName {
            get {
                return ResourceManager.GetString("ComponentViewName", resourceCulture);
            }
        }
        public static string FailedToReadConfigMessageText {
            get {
                return ResourceManager.GetString("FailedToReadConfigMessageText", resourceCulture);
            }
        }
        public static string FailedToSaveConfigMessageText {
            get {
                return ResourceManager.GetString("FailedToSaveConfigMessageText", resourceCulture);
            }
        }
        public static System.Drawing.Bitmap ImageViewer16 {
            get {
                object obj = ResourceManager.GetObject("ImageViewer16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        public static System.Drawing.Bitmap ImageViewer32 {
            get {
                object obj = ResourceManager.GetObject("ImageViewer32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        public static string ImageViewerConfigurationDialogTitle {
            get {
                return ResourceManager.GetString("ImageViewerConfigurationDialogTitle", resourceCulture);
            }
        }
        public static string ImageViewerConfigurationHelpText {
            get {
                return ResourceManager.GetString("ImageViewerConfigurationHelpText", resourceCulture);
            }
        }
        public static string ImageViewerConfigurationHelpTitle {
            get {
                return ResourceManager.GetString("ImageViewerConfigurationHelpTitle", resourceCulture);
            }
        }
        public static string ImageViewerToolsName {
            get {
                return ResourceManager.GetString("ImageViewerToolsName", resourceCulture);
            }
        }
        public static string IncorrectContainerError {
            get {
                return ResourceManager.GetString("IncorrectContainerError", resourceCulture);
            }
        }
        public static string LabelTextPreviewHeader {
            get {
                return ResourceManager.GetString("LabelTextPreviewHeader", resourceCulture);
            }
        }
        public static string ModuleAuthor {
            get {
                return ResourceManager.GetString("ModuleAuthor", resourceCulture);
            }
        }
        public static string ModuleDescription {
            get {
                return ResourceManager.GetString("ModuleDescription", resourceCulture);
            }
        }
        public static string ModuleName {
            get {
                return ResourceManager.GetString("ModuleName", resourceCulture);
            }
        }
        public static string NewViewToolGroupName {
            get {
                return ResourceManager.GetString("NewViewToolGroupName", resourceCulture);
            }
        }
        public static string OpenMessageText {
            get {
                return ResourceManager.GetString("OpenMessageText", resourceCulture);
            }
        }
        public static string TabName {
            get {
                return ResourceManager.GetString("TabName", resourceCulture);
            }
        }
        public static string UnknownTypeTextError {
            get {
                return ResourceManager.GetString("UnknownTypeTextError", resourceCulture);
            }
        }
        public static System.Drawing.Bitmap View_Clone16 {
            get {
                object obj = ResourceManager.GetObject("View_Clone16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        public static System.Drawing.Bitmap View_Clone32 {
            get {
                object obj = ResourceManager.GetObject("View_Clone32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        public static System.Drawing.Bitmap View16 {
            get {
                object obj = ResourceManager.GetObject("View16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        public static System.Drawing.Bitmap View32 {
            get {
                object obj = ResourceManager.GetObject("View32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        public static string ViewConfigurationHelpInformation {
            get {
                return ResourceManager.GetString("ViewConfigurationHelpInformation", resourceCulture);
            }
        }
        public static string ViewConfigurationShortcutButtonName {
            get {
                return ResourceManager.GetString("ViewConfigurationShortcutButtonName", resourceCulture);
            }
        }
        public static string ViewConfigurationTitle {
            get {
                return ResourceManager.GetString("ViewConfigurationTitle", resourceCulture);
            }
        }
        public static string ViewManagementToolGroup {
            get {
                return ResourceManager.GetString("ViewManagementToolGroup", resourceCulture);
            }
        }
        public static string ViewToolsGroupName {
            get {
                return ResourceManager.GetString("ViewToolsGroupName", resourceCulture);
            }
        }
    }
}
