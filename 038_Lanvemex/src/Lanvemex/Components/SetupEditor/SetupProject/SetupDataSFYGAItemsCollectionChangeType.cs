namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Tells whether an item was added to or removed from the items collection.
    /// </summary>
    public enum SetupDataSFYGAItemsCollectionChangeType
    {
        Removed,

        Added
    }
}
