/*
 * Curve parameters of a table item shape line: height calculation, Fair Isle step counts, bind-off
 * limits, minimum step heights, rib settings and step widths for narrowing and widening. Every
 * value here is non-nullable, so unlike IClampParameterRef there is no unset state and no Get
 * method.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;


namespace Phx.Components.Data.PatternData.Tables;

public interface ICurveParameterRef :
    IDataContractRef,
    IDataContract
{
    event EventHandler<EventArgs<CurveParameterRefProperties>> Changed;

    [NotNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    void CopyTo([NotNull] ICurveParameterRef target);

    HeightCalculationKind HeightCalculationKind { get; set; }

    byte HeightFactor { get; set; }

    byte HeightOffset { get; set; }

    int CountStepMarksFairIsle { get; set; }

    int CountStepsFairIsle { get; set; }

    ShapeMultiStepCountType CountTypeFairIsle { get; set; }

    bool IsBindOffAndNarrowingInOneRow { get; set; }

    bool IsCurveBindOffAllowed { get; set; }

    int MinStepHeightAtEnd { get; set; }

    int MinStepHeightNarrowing { get; set; }

    int MinStepHeightWidening { get; set; }

    double PercentualBindOffWidth { get; set; }

    int BindOffWidthInStitches { get; set; }

    bool IsFixedBindOffWidthInStitches { get; set; }

    /// <summary>
    /// Declared non-null, so an empty array rather than null means there are no predefined base
    /// points.
    /// </summary>
    [NotNull]
    Position<int>[] PredefinedStepsBasePoints { get; set; }

    RibType RibType { get; set; }

    /// <summary>
    /// RibWidth has no setter and can only be read through this interface, although
    /// CurveParameterRefProperties still lists a RibWidth value.
    /// </summary>
    int RibWidth { get; }

    int StepWidthNarrowing { get; set; }

    int StepWidthNarrowingMax { get; set; }

    int StepWidthNarrowingUpperLimit { get; set; }

    int StepWidthWidening { get; set; }

    int StepWidthWideningMax { get; set; }

    int StepWidthWideningUpperLimit { get; set; }

    SteppingHeight SteppingHeightOption { get; set; }
}
