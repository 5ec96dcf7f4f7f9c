namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="RangeAttributeItemData"/>.
/// </summary>
public enum RangeAttributeItemProperties
{
    /// <summary>
    /// Gets/Sets the knitting range type.
    /// </summary>
    KnittingRangeTypeKey,

    /// <summary>
    /// Gets specified row ranges.
    /// </summary>
    RowRanges,

    /// <summary>
    /// The yarn color used for knitting.
    /// </summary>
    ColorKey,

    /// <summary>
    /// Gets/Sets the <see cref="UnionKeKeyOrId"/>.
    /// </summary>
    FillElement,

    /// <summary>
    /// Gets/Sets the <see cref="UnionKeKeyOrId"/>.
    /// </summary>
    FillPatternElement,

    /// <summary>
    /// Z-Index.
    /// </summary>
    ZIndex
}
