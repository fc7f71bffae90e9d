namespace Bible.Module.Common.Plugin.CommonCommands
{
    /// <summary>
    /// The application-wide commands (backstage and clipboard) a plug-in can carry out.
    /// </summary>
    public enum CommandType
    {
        New,
        Save,
        SaveAs,
        Print,
        PrintPreview,
        Copy
    }
}
