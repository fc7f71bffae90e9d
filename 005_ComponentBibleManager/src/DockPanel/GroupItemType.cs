namespace Component.BibleManager.DockPanel
{
    /// <summary>
    /// What a Group entry of a custom book layout stands for.
    /// </summary>
    public enum GroupItemType
    {
        Group,
        BibleBook,
        Chapter
    }
}
