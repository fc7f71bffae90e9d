using System.Windows.Media;

namespace Bible.Module.Common.Plugin.Configuration
{
    /// <summary>
    /// A configuration page (a UserControl) shown in the Options or in a configuration dialog.
    /// </summary>
    public interface IConfigurationPage
    {
        string ConfigurationTitle { get; }
        string ShortcutButtonName { get; }
        string HelpInformation { get; }
        ImageSource HelpImage { get; }

        void ConfigurationCancelled();
        void ConfigurationAccept();
        void ConfigurationApply();
        void ShowPreview();
    }
}
