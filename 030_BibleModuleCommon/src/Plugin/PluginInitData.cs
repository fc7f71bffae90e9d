using System.Windows;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// What the host hands to each plug-in in IPluginModule.Initialize.
    /// </summary>
    public class PluginInitData
    {
        /// <summary>
        /// The main window, e.g. as owner of the plug-in's dialogs.
        /// </summary>
        public Window MainApplication { get; set; }
    }
}
