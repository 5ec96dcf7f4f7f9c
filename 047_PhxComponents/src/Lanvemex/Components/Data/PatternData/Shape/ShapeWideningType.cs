using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines type of single shape widenings.
/// </summary>
[UsedImplicitly]
public enum ShapeWideningType
{
    /// <summary>
    /// Standard type for likely all tube patterns and some single shape patterns.
    /// </summary>
    Standard,

    /// <summary>
    /// Proprietary type for multi-step designs.
    /// </summary>
    MultiStep
}
