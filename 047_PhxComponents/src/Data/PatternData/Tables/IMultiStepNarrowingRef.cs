namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;

using System.Collections.Generic;

/// <summary>
/// A narrowing made of several step pairs.
/// </summary>
public interface IMultiStepNarrowingRef : IDataContractRef
{
    event EventHandler<EventArgs<MultiStepNarrowingRefProperties>> Changed;

    /// <summary>
    /// Reports each pair that is added or removed, with the kind of change.
    /// </summary>
    event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>> ItemsCollectionChanged;

    /// <summary> Liefert eine Referenz auf die Shapeline, die die Größe dieses MultiStepNarrowing hat  </summary>
    [NotNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    /// <summary>
    /// CopyTo, CopyAttributesTo and CopyCurveParameterTo copy different sets of values; choose by
    /// what the target should take on.
    /// </summary>
    void CopyTo([NotNull] IMultiStepNarrowingRef target);

    void CopyAttributesTo([NotNull] IMultiStepNarrowingRef target);

    void CopyCurveParameterTo([NotNull] IMultiStepNarrowingRef target);
    #region Eigenschaften

    /// <summary> Masche fürs Steppen  </summary>
    UnionKeKeyOrId? FillingUnionKeyOrId { get; set; }

    /// <summary> Steppmuster innerhalb der berechneten Stufen (Vollmasche, stringsteppen...).  </summary>
    ShapeNarrowingLook? ShapeNarrowingLook { get; set; }

    /// <summary> Steppmuster bei überlappenden Teilen. </summary>
    ShapeOverlapWidthNarrowing? ShapeOverlapWidthNarrowing { get; set; }

    /// <summary> Automatikverstricken des Steppens  </summary>
    StepAutoMoveMode StepAutoMoveMode { get; set; }

    /// <summary> Art des Zackensteppens </summary>
    ShapeMultiStepJagType JagType { get; set; }

    /// <summary> Festlegung, wie weit die variable Stelle der Zacken oder Falten vom vollem Steppschritt entfernt ist.  </summary>
    ushort JagDistanceToCenter { get; set; }

    /// <summary> Anzahl ohne Steigung in einer Zacke  </summary>
    ushort JagNeedlesWithoutSlope { get; set; }

    /// <summary> Faltenbreite  </summary>
    ushort PleatWidth { get; set; }

    /// <summary>
    /// Number of pleats, paired with PleatWidth.
    /// </summary>
    ushort PleatCount { get; set; }

    /// <summary> Anzahl Abnäher   </summary>
    ushort DartCount { get; set; }

    /// <summary> Kennzeichnung, ob die Treppe einen stufenzuschnitt für einziehen sein soll  </summary>
    bool IsHitTargetPointExactly { get; set; }

    /// <summary> Kennzeichnung, ob die jAckeN näher am teilrand oder strickarbeitsraumrand liegen sollen.</summary>
    bool IsJagNarrowingsAtTheOutside { get; set; }

    /// <summary> Kennzeichen ob Steppung automatisch angelegt wurde. </summary>
    bool IsAutomatic { get; set; }

    #endregion

    #region Items
    /// <summary> Liste der Stepperpaare,die notwendig sind,um die gewünschte Steppung zu realisieren. </summary>
    [NotNull]
    IReadOnlyList<IMultiStepNarrowingItemRef> MultiStepNarrowingItems { get; }

    #endregion

    /// <summary>
    /// Creates a new pair; it belongs to the list only after AddMultiStepNarrowingItem.
    /// </summary>
    [NotNull]
    IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem();

    /// <summary>
    /// isModifiedbyUser tells whether the change comes from the user.
    /// </summary>
    void AddMultiStepNarrowingItem([NotNull] IMultiStepNarrowingItemRef item, bool isModifiedbyUser);

    /// <summary>
    /// isModifiedbyUser tells whether the change comes from the user.
    /// </summary>
    void DeleteMultiStepNarrowingItem([NotNull] IMultiStepNarrowingItemRef item, bool isModifiedbyUser);
}
