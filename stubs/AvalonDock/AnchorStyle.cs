// Stand-in for AvalonDock.AnchorStyle of the AvalonDock 1.x docking library.
namespace AvalonDock
{
    /// <summary>
    /// The side of the docking manager at which a content is docked.
    /// </summary>
    public enum AnchorStyle
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
