using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies the unit of shape input.
/// </summary>
[UsedImplicitly]
public enum ShapeInputUnit
{
    /// <summary>
    /// Input unit in centimeter (cm).
    /// </summary>
    cm,

    /// <summary>
    /// Input unit in inch.
    /// </summary>
    inch
}
