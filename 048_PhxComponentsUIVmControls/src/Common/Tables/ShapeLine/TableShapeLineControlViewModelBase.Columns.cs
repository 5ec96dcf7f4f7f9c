namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

public abstract partial class TableShapeLineControlViewModelBase
{
    /// <summary>
    /// Identifies the columns of the shape line tables (ColumnIdentification of each column
    /// wrapper). The column settings store these names (ShapeLineConfigurationItemData) and read
    /// them back by name, so a name must not change; a stored name that is no longer here is
    /// skipped.
    /// </summary>
    internal enum ShapeLineColumns
    {
        SortIndex,
        IsShownSubItems,
        Key,
        ColorPicker,
        ShapeLineType,
        ShapeCurvePreview,
        GroupFactor,
        GroupFactorDev,
        GroupFactorIdDev,
        LineLocationForMainLine,
        LineSizeXInStitches,
        LineSizeYInStitches,
        LineSizeXInStitchesForInputTypeStitches,
        LineSizeYInStitchesForInputTypeStitches,
        LineSizeXInCm,
        LineSizeYInCm,
        LineSizeXInInch,
        LineSizeYInInch,
        LineSteppingXInStitches,
        LineSteppingYInStitches,
        LineSteppingXInStitchesForInputTypeSteps,
        LineSteppingYInStitchesForInputTypeSteps,
        LineSteppingRemainingXInStitches,
        LineSteppingRemainingYInStitches,
        SteppingFactor,
        SteppingFactorForInputTypeSteps,
        SteppingFactorHandKnitting,
        LineHandKnittingXInStitches,
        LineHandKnittingYInCourses,
        IsHandKnittingSuppressFirstYForSubLine,
        NarrowingShapeNarrowingLook,
        FadeOutWidth,
        FadeOutKeAssignment,
        FadeOutJacquardWidth,
        FadeOutJacquardKeAssignement,
        FunctionWidth,
        FunctionKeAssignment,
        StitchLengthBorderWidthFront,
        StitchLengthBorderKeyFront,
        StitchLengthBorderWidthRear,
        StitchLengthBorderKeyRear,
        Description
    }
}
