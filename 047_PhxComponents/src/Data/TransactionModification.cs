namespace Phx.Components.Data;

/// <summary>
/// Represents the possible kinds of modifications.
/// </summary>
public enum TransactionModification
{
    /// <summary>
    /// If the value of a property was changed this kind is set.
    /// </summary>
    /// <remarks>
    /// In this case <c>UndoRedoTransactionInfo.ChangedPropertyData</c> contains the valid property object.
    /// </remarks>
    Changed,

    /// <summary>
    /// If a new object was added this kind is set.
    /// </summary>
    /// <remarks>
    /// In this case <c>UndoRedoTransactionInfo.CollectionData</c> contains the valid collection object.
    /// </remarks>
    Added,

    /// <summary>
    /// If an object was removed from a collection this kind is set.
    /// </summary>
    /// <remarks>
    /// In this case <c>UndoRedoTransactionInfo.CollectionData</c> contains the valid collection object.
    /// </remarks>
    Removed,

    /// <summary>
    /// If an object was inserted into a collection (not added) this kind is set.
    /// </summary>
    /// <remarks>
    /// In this case <c>UndoRedoTransactionInfo.CollectionData</c> contains the valid collection object.
    /// </remarks>
    Inserted,


    /// <summary>
    /// These kinds follow the collection kinds in implicit order. Inserting a member anywhere above
    /// shifts their numbers.
    /// </summary>
    Select,

    Deselect,

    RegionPositionChanged,

    Duplicate,

    Moved
}
