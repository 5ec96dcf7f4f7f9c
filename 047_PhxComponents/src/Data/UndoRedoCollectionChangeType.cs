namespace Phx.Components.Data
{
    /// <summary>
    /// The values are implicit, starting at Added as 0. Reordering changes any stored numbers.
    /// </summary>
    public enum UndoRedoCollectionChangeType
    {
        /// <summary>Something was added.</summary>
        Added,

        /// <summary>Something was removed.</summary>
        Removed,

        /// <summary>Cleared.</summary>
        Cleared,

        /// <summary>Rearranged order.</summary>
        Rearranged
    }
}
