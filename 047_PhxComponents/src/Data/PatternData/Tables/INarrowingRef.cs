namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Settings for one narrowing; null values mean the setting is not given on this entry.
/// </summary>
public interface INarrowingRef : IDataContractRef
{
    event EventHandler<EventArgs<NarrowingRefProperties>> Changed;

    /// <summary> Liefert eine Referenz auf die Shapeline, die die Größe dieses Narrowing hat  </summary>
    [NotNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    /// <summary>
    /// target must not be null.
    /// </summary>
    void CopyTo([NotNull] INarrowingRef target);

    #region Eigenschaften

    /// <summary> Steppmuster innerhalb der berechneten Stufen (Vollmasche, stringsteppen...).  </summary>
    ShapeNarrowingLook? ShapeNarrowingLook { get; set; }

    /// <summary> Festlegung, in wie vielen Paaren abgekettet werden soll.  </summary>
    ushort? Width { get; set; }

    /// <summary> Paarverstreckung (+3z). Csg: -Abnahme,+Zunahme. </summary>
    int? Increase { get; set; }

    /// <summary> Masche fürs Steppen  </summary>
    UnionKeKeyOrId? FillingUnionKeyOrId { get; set; }
    #endregion
}
