/*
 * Holds the settings for building a curve from line objects as a plain set of mutable properties
 * with no logic or validation. Most properties start at their type's zero value. A few are given
 * defaults: height factor 2, two step marks and two steps, a fixed bind-off width in stitches, and
 * stepping on even-numbered rows.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

public class LineObjectCurveParameter
{
    public byte HeightOffset { get; set; }
    public HeightCalculationKind HeightCalculationKind { get; set; } = HeightCalculationKind.LineEndRowToHeightFactor;
    public byte HeightFactor { get; set; } = 2;
    public ShapeMultiStepCountType CountTypeFairIsle { get; set; }
    public ShapeMultiStepJagType JagTypeFairIsle { get; set; }
    public int CountStepMarksFairIsle { get; set; } = 2;
    public int CountStepsFairIsle { get; set; } = 2;
    public bool IsBindOffAndNarrowingInOneRow { get; set; }
    public bool IsCurveBindOffAllowed { get; set; }
    public bool IsFixedBindOffWidthInStitches { get; set; } = true;
    public int MinStepHeightAtEnd { get; set; }
    public int MinStepHeightNarrowing { get; set; }
    public int MinStepHeightWidening { get; set; }
    /// <summary>
    /// A bind-off width is held both as a percentage and as a stitch count; nothing here keeps the
    /// two consistent.
    /// </summary>
    public double PercentualBindOffWidth { get; set; }
    public int BindOffWidthInStitches { get; set; }
    public SteppingHeight SteppingHeightOption { get; set; } = SteppingHeight.OnEvenNumberedRows;
    /// <summary>
    /// Stays null until it is assigned, so readers must handle a missing array.
    /// </summary>
    public Position<int>[] PredefinedStepsBasePoints { get; set; }
    public RibType RibType { get; set; }
    /// <summary>
    /// Narrowing and widening each carry a width, a maximum and an upper limit as plain ints; no
    /// ordering between them, and no lower bound such as non-negative, is enforced here.
    /// </summary>
    public int StepWidthNarrowing { get; set; }
    public int StepWidthNarrowingMax { get; set; }
    public int StepWidthNarrowingUpperLimit { get; set; }
    public int StepWidthWidening { get; set; }
    public int StepWidthWideningMax { get; set; }
    public int StepWidthWideningUpperLimit { get; set; }
    public bool IsHitTargetPointExactly { get; set; }
    public ushort PleatCount { get; set; }
    public ushort DartCount { get; set; }
}
