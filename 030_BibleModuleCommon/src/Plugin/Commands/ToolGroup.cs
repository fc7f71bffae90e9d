/*
 * Groups command tool items under one name.
 */
using System.Collections.ObjectModel;

namespace Bible.Module.Common.Plugin.Commands
{
    public class ToolGroup
    {
        public string Name { get; set; }
        /// <summary>
        /// Null until assigned; no collection is created here.
        /// </summary>
        public Collection<CommandToolItem> ToolItems { get; set; }
    }
}
