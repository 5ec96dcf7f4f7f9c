/*
 * Lists drawing values a tooltip item can show: tool, cursor positions, center distance, tool
 * positions, lengths and sizes, echo and selection distances, and thresholds, many in both stitch
 * and numeric form. Values are implicit from zero, so new members belong at the end to keep every
 * existing value unchanged.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationDrawingType
    {
        DrawingTool,
        CurserPositionPatternRow,
        CurserPositionTechnicRow,
        CurserPositionNumeric,
        CurserPositionKnittingElementPatternRow,
        CurserPositionKnittingElementTechnicRow,
        NeedleBedCenterDistance,
        DrawingToolStartEndPositionStitch,
        DrawingToolStartEndPositionNumeric,
        DrawingToolLineLengthNumeric,
        DrawingToolSizeStitch,
        DrawingToolSizeNumeric,
        DrawingToolSizeKnittingElementCount,
        EchoDistanceStitch,
        EchoDistanceNumeric,
        SelectionDistanceStitch,
        SelectionDistanceNumeric,
        ThresholdStitch,
        ThresholdNumeric,
    }
}
