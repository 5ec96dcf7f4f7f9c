/*
 * The single IGradingData value its Changed event can report.
 */
namespace Phx.Components.Data.PatternData.Grading;

public enum GradingDataProperties
{
    SelectedShapeSizeId
}
