using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies a side of a shape.
/// </summary>
[UsedImplicitly]
public enum ShapeSide
{
    /// <summary>
    /// Left side of a shape.
    /// </summary>
    Left,

    /// <summary>
    /// Right side of a shape.
    /// </summary>
    Right
}
