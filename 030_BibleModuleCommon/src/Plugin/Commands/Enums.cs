namespace Bible.Module.Common.Plugin.Commands
{
    /// <summary>
    /// The ribbon tab the host puts a command strip on.
    /// </summary>
    public enum ToolGroupType
    {
        Tools,
        Reference,
        BooksBrowser,
        BibleBrowser,
        ViewGroup,
        MultimediaGroup
    }

    /// <summary>
    /// The sizes the host lets a ribbon button take: Large only, icon and text (middle or
    /// large), or Either (small first).
    /// </summary>
    public enum ButtonPartVisibility
    {
        Large,
        IconAndText,
        Either
    }

    /// <summary>
    /// Where a button's picture sits relative to its text.
    /// </summary>
    public enum ButtonImagePosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
