namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;

using System.Collections.Generic;

/// <summary>
/// Taken over from IStringSteppingRef, and extended according to Phoenix style.
/// </summary>
public interface IMultiStepWideningRef : IDataContractRef
{
    /// <summary>
    /// Raised with the changed property set.
    /// </summary>
    event EventHandler<EventArgs<MultiStepWideningRefProperties>> Changed;

    /// <summary>
    /// Reports each pair that is added or removed, with the kind of change.
    /// </summary>
    event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>> ItemsCollectionChanged;

    /// <summary> Liefert eine Referenz auf die Shapeline, die die Größe dieses MultiStepWidening hat  </summary>
    [NotNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    /// <summary>
    /// CopyTo takes the whole entry, while CopyAttributesTo takes only the attributes.
    /// </summary>
    void CopyTo([NotNull] IMultiStepWideningRef target);

    void CopyAttributesTo(IMultiStepWideningRef target);
    #region Eigenschaften
    /// <summary> Masche fürs Steppen  </summary>
    UnionKeKeyOrId? FillingUnionKeyOrId { get; set; }

    /// <summary> Kennzeichen ob Steppung automatisch angelegt wurde. </summary>
    bool IsAutomatic { get; set; }
    #endregion

    #region Items
    /// <summary> Liste der Widening,die notwendig sind,um die gewünschte Steppung zu realisieren. </summary>
    [NotNull]
    IReadOnlyList<IMultiStepWideningItemRef> MultiStepWideningItems { get; }
    #endregion

    /// <summary>
    /// Creates a new pair; it belongs to the list only after AddMultiStepWideningItem.
    /// </summary>
    [NotNull]
    IMultiStepWideningItemRef CreateMultiStepWideningItem();

    /// <summary>
    /// Unlike the narrowing version, there is no flag for a change made by the user.
    /// </summary>
    void AddMultiStepWideningItem([NotNull] IMultiStepWideningItemRef item);

    /// <summary>
    /// item must not be null.
    /// </summary>
    void DeleteMultiStepWideningItem([NotNull] IMultiStepWideningItemRef item);
}
