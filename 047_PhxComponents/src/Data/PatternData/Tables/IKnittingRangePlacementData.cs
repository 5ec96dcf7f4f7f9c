using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;


using System.Collections.Generic;

/// <summary>
/// Places a knitting range relative to a shape mark, with its heights and raster steps.
/// </summary>
public interface IKnittingRangePlacementData : IDataContractRef, IPhxCloneable<IKnittingRangePlacementData>
{
    event EventHandler<EventArgs<KnittingRangePlacementDataProperties>> Changed;
    /// <summary>
    /// Identity of the placement; kept apart from Key16 keys.
    /// </summary>
    Guid Id { get; set; }

    Key16 ShapeMarkKey { get; set; }
    Key16 KnittingRangeTableItemKey { get; set; }

    /// <summary> Flag, ob der Bereich innerhalb oder außerhalb der Markierung liegt </summary>
    bool IsInside { get; set; }

    /// <summary>
    /// Set when the offset is rounded to whole tours.
    /// </summary>
    bool IsRoundedOnTours { get; set; }

    /// <summary> Gibt den aktuell verwendeten Offset wieder, und dieser kann der gradiert Wert sein </summary>
    double OffsetToReferencePoint { get; set; }

    /// <summary> Gibt den aktuell verwendeten Offset wieder, und dieser kann der gradiert Wert sein </summary>
    int OffsetStitchesToReferencePoint { get; set; }

    /// <summary> Gibt den Wert des Offsets an, welcher vom Algorithmus bestimmt wurde </summary>
    double CalculatedOffsetInCm { get; set; }

    /// <summary>
    /// Drawing order; a higher value is drawn on top.
    /// </summary>
    int ZIndex { get; set; }

    /// <summary> Höhe </summary>
    KnittingHeight Height { get; set; }

    /// <summary> Kennzeichen für größenunabhängig falsche, da negative Höhe </summary>
    bool IsHeightNegativeError { get; set; }

    /// <summary> Liste mit den Höhen der Substrickarbeitsrangetyps ist eine Copy und wir haben kein Read-only</summary>
    [NotNull]
    IReadOnlyList<KnittingHeight> SubKnittingRangeTypeHeightsNew { get; }

    /// <summary>
    /// Always present, so callers need no null check.
    /// </summary>
    [NotNull]
    IKnittingRangePlacementRasterData KnittingRangePlacementRasterData { get; }

    /// <summary>
    /// The result tells whether the list changed, for example false for a height that could not be
    /// added.
    /// </summary>
    bool AddSubKnittingRangeTypeHeight(KnittingHeight newHeight);

    /// <summary>
    /// False when existingHeight was not in the list.
    /// </summary>
    bool RemoveSubKnittingRangeTypeHeight(KnittingHeight existingHeight);

    /// <summary>
    /// item must not be null.
    /// </summary>
    void CopyTo([NotNull] IKnittingRangePlacementData item);
}
