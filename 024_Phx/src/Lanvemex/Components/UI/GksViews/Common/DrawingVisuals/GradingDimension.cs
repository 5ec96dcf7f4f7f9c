/*
 * Draws a dimension between the start and end grading points of a GradingDimensionViewModel and
 * labels it with its length. The constructor copies the formula and correction flags and dashes
 * the pen and thins the mouse-over outline for non-master dimensions. It then builds the dimension
 * and starts drawing. CreateDimension flips both points in Y, rotates them and gets the line from
 * DimensionGeometryHelper. It composes the label from length, correction, formula marker and
 * factor, then sizes, places and rotates the text. Changing correction visibility rebuilds
 * everything, and mouse-over is also passed on to the matching measurement or formula row.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Business.ComObject.Interfaces;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.ExceptionAssistant.UiHelpers.FacadeControl;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.Shortcut.Controls;
using Phx.Components.UI.Shortcut.ShortcutMenus.ToolTips;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Grading.DimensionCorrection;
using Phx.Components.ViewModelFactory.Base.Grading.Styling;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal sealed class GradingDimension : DimensionBase
    {
        /// <summary>
        /// Tolerance for comparing the factor against the default factor and the known fractions.
        /// </summary>
        private const double MIN_TOLERANCE = 0.001;
        private bool isGradingDimensionCorrectionValueVisible;
        private bool isGradingDimensionVisible;

        internal GradingDimension(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, GradingDimensionViewModel gradingDimensionViewModel, bool isGradingDimensionVisible, bool isGradingDimensionCorrectionValueVisible)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, gradingDimensionViewModel)
        {
            this.isGradingDimensionVisible = isGradingDimensionVisible;

            IsFormula = gradingDimensionViewModel.IsFormula;
            HasDimensionCorrectionValue = gradingDimensionViewModel.HasDimensionCorrectionValue;
            GradingDimensionViewModel = gradingDimensionViewModel;

            if (!gradingDimensionViewModel.IsMasterDimension)
            {
                CurrentPen.DashStyle = DashStyles.Dash;
                MouseOverSelectedThickness = 1;
            }

            // This is assigned before CreateDimension, which reads it to decide whether the
            // correction appears in the label.
            this.isGradingDimensionCorrectionValueVisible = isGradingDimensionCorrectionValueVisible;

            CreateDimension();
            InitiateDrawing();
        }

        #region Properties

        internal bool HasDimensionCorrectionValue { get; }

        internal bool IsFormula { get; }

        internal bool IsGradingDimensionCorrectionValueVisible
        {
            get => isGradingDimensionCorrectionValueVisible;
            set
            {
                if (isGradingDimensionCorrectionValueVisible == value)
                    return;

                isGradingDimensionCorrectionValueVisible = value;
                // The label depends on this flag, so the geometry and text are rebuilt and drawing
                // restarts.
                CreateDimension();
                InitiateDrawing();
            }
        }

        internal bool IsGradingDimensionVisible
        {
            get => isGradingDimensionVisible;
            set
            {
                if (isGradingDimensionVisible == value)
                    return;

                isGradingDimensionVisible = value;

                // Only becoming visible calls ZoomChanged; hiding just stores the flag.
                if (value)
                {
                    ZoomChanged();
                }
            }
        }

        internal GradingDimensionViewModel GradingDimensionViewModel { get; }

        #endregion

        #region Method(s)

        internal override void CreateDimension()
        {
            // Y is inverted on both points, the same way GradingPointBase places its points, so
            // the dimension lines up with the drawn grading points.
            Point startPoint = GradingDimensionViewModel.StartGradingPoint.AbsolutePositionInCmOrStitches.InvertY();
            Point endPoint = GradingDimensionViewModel.EndGradingPoint.AbsolutePositionInCmOrStitches.InvertY();

            // Rotates both points when necessary
            if (RotationAngle != 0)
            {
                startPoint = startPoint.Rotate(RotationAngle);
                endPoint = endPoint.Rotate(RotationAngle);
            }

            Geometry = DimensionGeometryHelper.CreateDimension(startPoint, endPoint, IsHorizontal, OffsetToStartPoint, ZoomValue);

            string dimensionString = string.Empty;

            bool isInCm = SingleShapePartViewModelBase.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm;

            // In echo drawing the value has fixed decimals and a translated unit word. A length of
            // 12.7 cm gives "12.7 " plus the cm label, or in inches 12.7 / 2.54 gives "5.00 " plus
            // the inch label.
            if (DrawingVisualState.IsDrawingEcho)
            {
                dimensionString = isInCm ? $"{DimensionLengthInCm:N1} {TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Cm"]}" : $"{DimensionLengthInCm / 2.54:N2} {TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Inch"]}";
            }
            else
            {
                // Otherwise only the rounded number is shown, with one decimal for cm and two for
                // inches. The cm value uses the current culture and the inch value the invariant
                // culture.
                dimensionString += isInCm ? DimensionLengthInCm.Round(1).ToString(CultureInfo.CurrentCulture) : (DimensionLengthInCm / 2.54).Round(2).ToString(CultureInfo.InvariantCulture);
            }

            if (HasDimensionCorrectionValue && IsGradingDimensionCorrectionValueVisible)
            {
                // A non-negative correction gets an explicit plus sign, and a negative one already
                // carries its minus. So 12.7 with correction 3 becomes 12.7+3, with -2 it becomes
                // 12.7-2, and each is followed by stitchChar.
                dimensionString = GradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInStitches >= 0
                    ? string.Concat(dimensionString, "+", GradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInStitches, stitchChar)
                    : string.Concat(dimensionString, GradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInStitches, stitchChar);
            }

            if (IsFormula)
            {
                dimensionString = string.Concat(dimensionString, " ", forumulaChar);
            }

            // When the concrete view model is missing, the factor falls back to 1.
            double factor = GradingDimensionViewModel.ConcreteDimensioningViewModel?.Factor ?? 1;

            // If there is a factor set for ALL numbers, they can be added here
            if (Math.Abs(factor - ConcreteDimension.DefaultFactorValue) > MIN_TOLERANCE)
            {
                if (HasDimensionCorrectionValue)
                {
                    // Parentheses depend only on HasDimensionCorrectionValue, so they also appear
                    // when the correction text is hidden; with factor 0.5 the label reads "(…) *
                    // ½".
                    dimensionString = "(" + dimensionString + ")";
                }

                // Specific factors, they can be upgrade by changing to a dictionary
                if (Math.Abs(factor - 0.25) < MIN_TOLERANCE)
                {
                    dimensionString += " * ¼";
                }
                else if (Math.Abs(factor - 1.0 / 3) < MIN_TOLERANCE)
                {
                    dimensionString += " * ⅓";
                }
                else if (Math.Abs(factor - 0.5) < MIN_TOLERANCE)
                {
                    dimensionString += " * ½";
                }
                else if (Math.Abs(factor - 2.0 / 3) < MIN_TOLERANCE)
                {
                    dimensionString += " * ⅔";
                }
                else if (Math.Abs(factor - 0.75) < MIN_TOLERANCE)
                {
                    dimensionString += " * ¾";
                }
                else
                {
                    // Any other factor is printed in the invariant culture, so 1.5 shows as "*
                    // 1.5". A factor of 0.333 never gets here, because it is within 0.001 of 1/3
                    // and shows ⅓.
                    dimensionString += $" * {factor.ToString(CultureInfo.InvariantCulture)}";
                }
            }

            // DimensionText must exist before its width and height can place the label, and the
            // rotation is built around that position, so these three lines must stay in this
            // order.
            DimensionText = CreateDimensionText(dimensionString);
            TextPositionPoint = TextHelper.CalculateTextPosition(DimensionText.Width, DimensionText.Height, startPoint, endPoint, OffsetToStartPoint, IsHorizontal, ZoomValue);
            TextRotateTransform = CreateTextRotateTransform(TextPositionPoint);
        }

        internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            ToolTipHelper.InitScreenTipOfGradingDimension(screenTip, GradingDimensionViewModel);
        }

        public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            // Base handling runs first. The forwarded highlight uses the current IsMouseOver
            // value, so this path both sets and clears the row highlight.
            base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);

            if (sender is DrawingVisualState drawingVisualState)
            {
                // Mouse-over is forwarded to the measurement or formula row so that it can
                // highlight too. It is skipped when the concrete view model is null.
                if (drawingVisualStateKind == DrawingVisualStateKind.MouseOver && GradingDimensionViewModel.ConcreteDimensioningViewModel != null)
                    ((IHighlightMouseOverInformation)GradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel.MeasurementOrFormulaBaseViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }

        #endregion
    }
}
