/*
 * Names the settable IGradingPropertiesData values its Changed event reports, in declaration
 * order.
 */
namespace Phx.Components.Data.PatternData.Grading;

public enum GradingPropertiesDataProperties
{
    UserInputUnit,
    StitchDensityTo,
    IsHandKnittingMethod,
    FirstWideningAfterStartSteppingLogic,
    DeviationMeasuringUnitMonitoring,
    MaximumDeviationLength,
    MaximumDeviationWidth,
    SizeType
}
