namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies whether <see cref="ISingleShapeData.StitchDensityX"/> specifies number of <see cref="ISingleShapeData.StitchDensityX"/> or number of shape steps.
/// </summary>
public enum ShapeMultiStepCountType
{
    /// <summary>
    /// Use number of knitting elements.
    /// </summary>
    CountSteps,

    /// <summary>
    /// Use number of shape steps
    /// </summary>
    CountStepMarks
}
