namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// A component the main application loads from its folder.
    /// </summary>
    public interface IPluginModule : IPluginInfo
    {
        /// <summary>
        /// Called once by the host after all plug-ins are loaded and sorted.
        /// </summary>
        void Initialize(PluginInitData initData);

        /// <summary>
        /// Called when the main window closes.
        /// </summary>
        void Closing();
    }
}
