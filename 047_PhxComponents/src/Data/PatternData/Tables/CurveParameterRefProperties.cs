/*
 * Names the ICurveParameterRef property that its Changed event reports. Values count up from zero
 * in declaration order. CountTypeFairIsle comes last here, although the interface declares it
 * earlier, so its value is 23.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum CurveParameterRefProperties
{
    HeightCalculationKind = 0,
    HeightFactor,
    HeightOffset,
    CountStepMarksFairIsle,
    CountStepsFairIsle,
    IsBindOffAndNarrowingInOneRow,
    IsCurveBindOffAllowed,
    MinStepHeightAtEnd,
    MinStepHeightNarrowing,
    MinStepHeightWidening,
    PercentualBindOffWidth,
    BindOffWidthInStitches,
    IsFixedBindOffWidthInStitches,
    PredefinedStepsBasePoints,
    RibType,
    RibWidth,
    StepWidthNarrowing,
    StepWidthNarrowingMax,
    StepWidthNarrowingUpperLimit,
    StepWidthWidening,
    StepWidthWideningMax,
    StepWidthWideningUpperLimit,
    SteppingHeightOption,
    CountTypeFairIsle

}
