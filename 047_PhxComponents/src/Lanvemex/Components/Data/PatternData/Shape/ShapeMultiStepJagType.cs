namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// What should be done if number of steps of a multi-step does not divide the number of stitches.
/// </summary>
public enum ShapeMultiStepJagType
{
    /// <summary>
    /// No special handling necessary.
    /// </summary>
    Default,

    /// <summary>
    /// Use trapezoidal / flat area.
    /// </summary>
    Trapeze,

    /// <summary>
    /// Use saw-tooth like pattern.
    /// </summary>
    SawTeeth,

    /// <summary>
    /// Use pleat and leat =-)
    /// </summary>
    Pleat
}
