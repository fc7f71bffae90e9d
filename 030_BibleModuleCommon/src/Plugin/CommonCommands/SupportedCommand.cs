namespace Bible.Module.Common.Plugin.CommonCommands
{
    /// <summary>
    /// One command a plug-in supports: the host asks QueryEnableCommmand whether to enable it
    /// and calls ExecuteCommand to carry it out.
    /// </summary>
    public class SupportedCommand
    {
        public delegate void ExecuteCommandDelegate();

        public delegate bool EnableCommandDelegate(CommandType commandType);

        public CommandType SupportedCommandType { get; set; }
        public ExecuteCommandDelegate ExecuteCommand { get; set; }
        public EnableCommandDelegate QueryEnableCommmand { get; set; }
    }
}
