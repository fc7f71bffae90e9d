namespace Bible.Module.Common.Plugin.Configuration
{
    /// <summary>
    /// What a local configuration belongs to: the component itself, or one of the host's Home
    /// groups (Clipboard, Font, Paragraph, Editing), which then gets the dialog launcher.
    /// </summary>
    public enum ConfigurationForType
    {
        Component,
        Clipboard,
        Font,
        Paragraph,
        Editing
    }
}
