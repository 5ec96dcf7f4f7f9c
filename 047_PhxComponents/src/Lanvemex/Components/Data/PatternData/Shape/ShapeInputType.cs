using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies the type of shape input.
/// </summary>
[UsedImplicitly]
public enum ShapeInputType
{
    /// <summary>
    /// Input type steps.
    /// </summary>
    Steps = 0,

    /// <summary>
    /// Input type stitches.
    /// </summary>
    Stitches = 1,

    /// <summary>
    /// Input type grading.
    /// </summary>
    Grading = 2,

    /// <summary>
    /// Input type Hand-Knitting.
    /// </summary>
    HandKnitting = 3
}
