using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies style how to look at a narrowing.
/// </summary>
[UsedImplicitly]
[M1PlusImport]
public enum ShapeNarrowingLook
{
    /// <summary>
    /// Knitting elements of left and right are continuous.
    /// </summary>
    Underlying,

    /// <summary>
    /// Knitting elements of left and right are totally continuous.
    /// </summary>
    Overlying,

    /// <summary>
    /// Knitting elements of left and right are inverse continuous.
    /// </summary>
    UnderlyingAlternating,

    /// <summary>
    /// Knitting elements of left and right are inverse totally continuous.
    /// </summary>
    OverlyingAlternating
}
