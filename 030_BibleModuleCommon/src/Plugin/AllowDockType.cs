namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// Where the host first shows a panel; None creates the panel without showing it.
    /// </summary>
    public enum AllowDockType
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Document
    }
}
