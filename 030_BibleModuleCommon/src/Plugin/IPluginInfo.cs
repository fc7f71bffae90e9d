using System.Windows.Media.Imaging;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// Describes a plug-in: what the host shows about it and the order it is loaded in.
    /// </summary>
    public interface IPluginInfo
    {
        string ModuleName { get; }
        string ModuleVersion { get; }
        string Author { get; }
        string Description { get; }
        BitmapImage ModuleImage { get; }
        BitmapImage ModuleImageBig { get; }

        /// <summary>
        /// Plug-ins are sorted on this value (PluginComparer), lowest first.
        /// </summary>
        int LoadSequence { get; }
    }
}
