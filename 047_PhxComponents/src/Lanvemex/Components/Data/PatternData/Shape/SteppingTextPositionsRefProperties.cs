namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="SteppingTextPositionsRef"/>.
/// </summary>
[JetBrains.Annotations.UsedImplicitly]
public enum SteppingTextPositionsRefProperties
{
    /// <summary>
    /// Gets/Sets position of applied start insert elements step.
    /// </summary>
    StartPosition,

    /// <summary>
    /// Gets/Sets position of applied geometry for fabric piece.
    /// </summary>
    GeometryPosition,

    /// <summary>
    /// Gets/Sets position of bind off structure.
    /// </summary>
    EndPosition,

    /// <summary>
    /// Gets/Sets position of applied shape marks.
    /// </summary>
    ShapeMarkPosition,

    /// <summary>
    /// Gets/Sets position of applied knitting range.
    /// </summary>
    KnittingRangePosition
}
