/*
 * Names the IAdditionalParameterRef property that its Changed event reports.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum AdditionalParameterRefProperties
{
    YcBorderPosInstruction,
    YcBorderPosNeedleOffset,
    YcInSystem,
}
