using System.Collections;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// Orders plug-ins by IPluginInfo.LoadSequence, lowest first; an object without IPluginInfo
    /// counts as 0.
    /// </summary>
    public class PluginComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return GetLoadSequence(x).CompareTo(GetLoadSequence(y));
        }

        private static int GetLoadSequence(object plugin)
        {
            IPluginInfo info = plugin as IPluginInfo;
            return info != null ? info.LoadSequence : 0;
        }
    }
}
