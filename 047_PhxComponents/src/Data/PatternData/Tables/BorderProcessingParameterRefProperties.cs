/*
 * Names the IBorderProcessingParameterRef property that its Changed event reports, numbered from
 * zero.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum BorderProcessingParameterRefProperties
{
    StepLeft = 0,
    StepRight,
    StepMultiGauge,
    LeftCorrectingKnittingElement,
    RightCorrectingKnittingElement,
    MultiGaugeKnittingElement,
}
