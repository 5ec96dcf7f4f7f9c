namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines the curve way of single shape start, bindoff or fade-out line
/// </summary>
public enum ShapeCurveType
{
    /// <summary>
    /// no curve defined
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// straight line without curving 
    /// </summary>
    Line = 1,

    /// <summary>
    /// J-shaped curve 
    /// </summary>
    JCurve = 2,

    /// <summary>
    /// Mirrored J-shaped curve on vertical axis
    /// </summary>
    JCurveMirrored = 3,

    /// <summary>
    /// S-shaped curve
    /// </summary>
    SCurve = 4,

    /// <summary>
    /// Shell curved or concave 
    /// </summary>
    QuadrantConcave = 5,

    /// <summary>
    /// Shell curve or convex 
    /// </summary>
    QuadrantConvex = 6,

    /// <summary>
    /// Norwegian steps
    /// </summary>
    FairIsle = 7,

    /// <summary>
    /// Sharp inner bend
    /// </summary>
    AngularInsideForm = 8,

    /// <summary>
    /// Sharp outer bend
    /// </summary>
    AngularOutsideForm = 9,

    /// <summary>
    /// Steps defined in a table of pattern-state
    /// </summary>
    PresetStepping = 10,

    /// <summary>
    /// User can determine the steps as he wants to
    /// </summary>
    UserDefined = 11,

    /// <summary>
    /// S-shaped curve which is turned 90° to the right.
    /// </summary>
    SCurveTurned = 12,

    /// <summary>
    /// Main line without sub lines; BasicShapeLineFcts.UpdateMainLine sets it and keeps it as set.
    /// </summary>
    ZigZagLeft = 13,

    /// <summary>
    /// Main line whose course is the sum of its sub lines; BasicShapeLineFcts.UpdateMainLine sets it.
    /// </summary>
    RestrictedCompensation = 14,

    /// <summary>
    /// J-shaped curve of a fabric piece turned half round; the grading business swaps it with JCurve
    /// when the piece turns.
    /// </summary>
    JCurveTurned = 15,

    /// <summary>
    /// Area of a split curve that runs as an unmirrored J, the counterpart of JCurveMirrored.
    /// </summary>
    JCurvePos = 16,
}
