namespace Component.BookView.Properties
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
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Component.BookView.Properties.Resources", typeof(Resources).Assembly);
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

        public static string BookViewConfigurationDialogTitle
        {
            get
            {
                return ResourceManager.GetString("BookViewConfigurationDialogTitle", resourceCulture);
            }
        }

        public static string BookViewConfigurationHelpText
        {
            get
            {
                return ResourceManager.GetString("BookViewConfigurationHelpText", resourceCulture);
            }
        }

        public static string BookViewConfigurationHelpTitle
        {
            get
            {
                return ResourceManager.GetString("BookViewConfigurationHelpTitle", resourceCulture);
            }
        }

        public static string BookViewToolsName
        {
            get
            {
                return ResourceManager.GetString("BookViewToolsName", resourceCulture);
            }
        }

        public static string ButtonChangeChapterFooter
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeChapterFooter", resourceCulture);
            }
        }

        public static string ButtonChangeChapterHeader
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeChapterHeader", resourceCulture);
            }
        }

        public static string ButtonChangeChapterTitle
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeChapterTitle", resourceCulture);
            }
        }

        public static string ButtonChangeInfoText
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeInfoText", resourceCulture);
            }
        }

        public static string ButtonChangeParagraphText
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeParagraphText", resourceCulture);
            }
        }

        public static string ButtonChangeParagraphTitleLevel1
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeParagraphTitleLevel1", resourceCulture);
            }
        }

        public static string ButtonChangeParagraphTitleLevel2
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeParagraphTitleLevel2", resourceCulture);
            }
        }

        public static string ButtonChangeQuotedText
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeQuotedText", resourceCulture);
            }
        }

        public static string ButtonChangeTextSelection
        {
            get
            {
                return ResourceManager.GetString("ButtonChangeTextSelection", resourceCulture);
            }
        }

        public static string ButtonHeaderCloneBookView
        {
            get
            {
                return ResourceManager.GetString("ButtonHeaderCloneBookView", resourceCulture);
            }
        }

        public static string ButtonHeaderCloneBookViewToolTip
        {
            get
            {
                return ResourceManager.GetString("ButtonHeaderCloneBookViewToolTip", resourceCulture);
            }
        }

        public static string ButtonHeaderNewBookView
        {
            get
            {
                return ResourceManager.GetString("ButtonHeaderNewBookView", resourceCulture);
            }
        }

        public static string ButtonHeaderNewBookViewToolTip
        {
            get
            {
                return ResourceManager.GetString("ButtonHeaderNewBookViewToolTip", resourceCulture);
            }
        }

        public static string ButtonHeaderOpenBook
        {
            get
            {
                return ResourceManager.GetString("ButtonHeaderOpenBook", resourceCulture);
            }
        }

        public static string FailedToReadConfigMessageText
        {
            get
            {
                return ResourceManager.GetString("FailedToReadConfigMessageText", resourceCulture);
            }
        }

        public static string FailedToSaveConfigMessageText
        {
            get
            {
                return ResourceManager.GetString("FailedToSaveConfigMessageText", resourceCulture);
            }
        }

        public static string IncorrectContainerError
        {
            get
            {
                return ResourceManager.GetString("IncorrectContainerError", resourceCulture);
            }
        }

        public static string LabelChangeFontOfHeader
        {
            get
            {
                return ResourceManager.GetString("LabelChangeFontOfHeader", resourceCulture);
            }
        }

        public static string LabelTextPreviewHeader
        {
            get
            {
                return ResourceManager.GetString("LabelTextPreviewHeader", resourceCulture);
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

        public static string ModuleName
        {
            get
            {
                return ResourceManager.GetString("ModuleName", resourceCulture);
            }
        }

        public static string NewViewToolGroupName
        {
            get
            {
                return ResourceManager.GetString("NewViewToolGroupName", resourceCulture);
            }
        }

        public static string OpenMessageText
        {
            get
            {
                return ResourceManager.GetString("OpenMessageText", resourceCulture);
            }
        }

        public static string TabName
        {
            get
            {
                return ResourceManager.GetString("TabName", resourceCulture);
            }
        }

        public static string UnknownTypeTextError
        {
            get
            {
                return ResourceManager.GetString("UnknownTypeTextError", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap View_Clone16
        {
            get
            {
                object obj = ResourceManager.GetObject("View_Clone16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap View_Clone32
        {
            get
            {
                object obj = ResourceManager.GetObject("View_Clone32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap View16
        {
            get
            {
                object obj = ResourceManager.GetObject("View16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap View32
        {
            get
            {
                object obj = ResourceManager.GetObject("View32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string ViewConfigurationHelpInformation
        {
            get
            {
                return ResourceManager.GetString("ViewConfigurationHelpInformation", resourceCulture);
            }
        }

        public static string ViewConfigurationShortcutButtonName
        {
            get
            {
                return ResourceManager.GetString("ViewConfigurationShortcutButtonName", resourceCulture);
            }
        }

        public static string ViewConfigurationTitle
        {
            get
            {
                return ResourceManager.GetString("ViewConfigurationTitle", resourceCulture);
            }
        }

        public static string ViewManagementToolGroup
        {
            get
            {
                return ResourceManager.GetString("ViewManagementToolGroup", resourceCulture);
            }
        }

        public static string ViewToolsGroupName
        {
            get
            {
                return ResourceManager.GetString("ViewToolsGroupName", resourceCulture);
            }
        }
    }
}
