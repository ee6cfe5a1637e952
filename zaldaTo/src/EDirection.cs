namespace zaldaTo
{
    /// <summary>
    /// The way CFolderTree.GetNextNode moved to reach the current node: down to a first child,
    /// across to a sibling, or back up to a parent.
    /// </summary>
    public enum EDirection
    {
        ToChild,
        ToSibling,
        ToParent
    }
}
