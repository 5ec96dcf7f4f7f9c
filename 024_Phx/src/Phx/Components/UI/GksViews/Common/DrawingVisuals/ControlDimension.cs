/*
 * Builds a control dimension between two grading points: the dimension geometry, a length label,
 * and the label's placement and rotation. Both points are Y-inverted and rotated by the view
 * rotation, then DimensionGeometryHelper and TextHelper shape the line and the text position. The
 * label shows stitches, centimetres or inches depending on the echo state, the stitch view and the
 * input unit. In touring mode, which SetIsHorizontal sets for vertical hand-knitting dimensions,
 * it shows half the stitch count.
 */
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Windows;
using Phx.Translation;
using Phx.Extensions.UI;
using Phx.Components.UI.GksViews.Common.Helpers;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal sealed class ControlDimension : DimensionBase
{
    internal ControlDimension(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, ControlDimensionViewModel dimensionViewModel)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, dimensionViewModel)
    {
        ControlDimensionViewModel = dimensionViewModel;
        StandardPenBrush = Resources.ColorResource.ControlDimensionStandard;
        // Called with the current value so IsTouringMode is derived before CreateDimension formats
        // the label.
        SetIsHorizontal(IsHorizontal);

        CreateDimension();
        InitiateDrawing();
    }

    internal ControlDimensionViewModel ControlDimensionViewModel { get; set; }

    public bool IsTouringMode { get; private set; }

    internal override void CreateDimension()
    {
        // Without a view model nothing is rebuilt, and the previous geometry and text remain.
        if (ControlDimensionViewModel == null)
        {
            return;
        }

        var start = ControlDimensionViewModel.StartGradingPoint.AbsolutePositionInCmOrStitches.InvertY();
        var end = ControlDimensionViewModel.EndGradingPoint.AbsolutePositionInCmOrStitches.InvertY();

        if (RotationAngle != 0)
        {
            start = start.Rotate(RotationAngle);
            end = end.Rotate(RotationAngle);
        }

        Geometry = DimensionGeometryHelper.CreateControlDimension(start, end, IsHorizontal, OffsetToStartPoint, ZoomValue);

        var isInputInCm = SingleShapePartViewModelBase.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm;
        var stringCm = isInputInCm ? TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Cm"].ToString() : TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Inch"].ToString();
        var stitchDensityTransition = string.Empty;
        // The transition total appears only for horizontal dimensions with a nonzero transition;
        // for example, 40 stitches with a transition of 2 give " / 42".
        if (ControlDimensionViewModel.StitchDensityTransitionValue != 0 && ControlDimensionViewModel.IsHorizontal)
        {
            stitchDensityTransition = $" / {DimensionLengthInStitches + ControlDimensionViewModel.StitchDensityTransitionValue}";
        }

        var dimensionText = string.Empty;
        var halfDimensionCmString = string.Empty;
        if (DimensionLengthInCm > 0)
        {
            // Inches are centimetres / 2.54, so 25.4 cm shows as 10.00, and centimetres use one
            // decimal. A zero or negative length leaves the bracket empty.
            halfDimensionCmString = isInputInCm ? $"({DimensionLengthInCm:N1} {stringCm})" : $"({DimensionLengthInCm / 2.54:N2} {stringCm})";
        }

        // Echo labels show a single unit, while the normal label shows stitches plus the bracketed
        // length.
        if (DrawingVisualState.IsDrawingEcho)
        {
            if (SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
            {
                dimensionText = $"{DimensionLengthInStitches} {stitchDensityTransition}{DimensionBase.stitchChar}";
            }
            else
            {
                dimensionText = isInputInCm ? $"{DimensionLengthInCm:N1} {stitchDensityTransition} {stringCm} " : $"{DimensionLengthInCm / 2.54:N2} {stitchDensityTransition} {stringCm} ";
            }
        }
        else
        {
            if (IsTouringMode)
            {
                // Touring mode halves the stitch count and shows one decimal; for example, 41
                // gives 20.5.
                dimensionText = $"{DimensionLengthInStitches / 2d:N1} {stitchDensityTransition} {DimensionBase.touringChar} {halfDimensionCmString}";
            }
            else
            {
                dimensionText = $"{DimensionLengthInStitches} {stitchDensityTransition}{DimensionBase.stitchChar} {halfDimensionCmString}";
            }
        }

        DimensionText = CreateDimensionText(dimensionText);
        // The position depends on the text's measured size, so the text is created before it is
        // placed and rotated.
        TextPositionPoint = TextHelper.CalculateTextPosition(DimensionText.Width, DimensionText.Height, start, end, OffsetToStartPoint, IsHorizontal, ZoomValue);
        TextRotateTransform = CreateTextRotateTransform(TextPositionPoint);
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        ToolTipHelper.InitScreenTipOfControlDimension(screenTip, ControlDimensionViewModel, DimensionText);
    }

    internal override void SetIsHorizontal(bool value)
    {
        base.SetIsHorizontal(value);
        var isHandKnittingMethod = SingleShapePartViewModelBase.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
        // Touring applies only to vertical dimensions that use the hand-knitting method.
        IsTouringMode = isHandKnittingMethod && !IsHorizontal;
    }
}
