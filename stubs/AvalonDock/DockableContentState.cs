// Stand-in for AvalonDock.DockableContentState of the AvalonDock 1.x docking library.
namespace AvalonDock
{
    /// <summary>
    /// Where a content is: not yet shown (None), docked at a side, shown as a document, or
    /// hidden.
    /// </summary>
    public enum DockableContentState
    {
        None,
        Docked,
        Document,
        Hidden
    }
}
