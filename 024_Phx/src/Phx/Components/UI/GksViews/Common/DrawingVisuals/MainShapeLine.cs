/*
 * Draws one main shape line as a selectable visual. The constructor chooses the pen brush, dash
 * style and thickness from the line view model's flags. It builds the polyline geometry and places
 * small square markers for a line error and for a user-defined curve type at the line's center.
 * Draw strokes the whole geometry through the base class, or, when sub-colored main lines are
 * shown for the active size, strokes each colored piece with its own brush. The markers are
 * nullable fields: only those created in the constructor are resized on zoom changes and painted.
 * Mouse-over state is passed on to the line's table item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions.UI;
using ShapeSharedGeometryHelpers = Phx.Components.UI.UserControls.ShapeShared.Helpers.GeometryHelpers;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal sealed class MainShapeLine : DrawingVisualSelectable, IZIndexed
    {
        /// <summary>
        /// Side length of a marker before scaling by ZoomRescalingFactor; with a factor of 2 each
        /// marker is 6 by 6.
        /// </summary>
        private static readonly int additionalInfoWidth = 3;
        /// <summary>
        /// A marker center stays at (0,0) when its rect is never created, which has no effect
        /// because CalculateInfoRect and Draw skip null rects.
        /// </summary>
        private readonly Point errorRectLocation;
        private readonly Point shapeCurveTypeLocation;
        /// <summary>
        /// Null means the marker is not shown; Draw and CalculateInfoRect both test HasValue.
        /// </summary>
        private Rect? errorRect;
        private Rect? shapeCurveTypeRect;

        internal MainShapeLine(
            double zoomValue,
            double zoomRescalingFactor,
            Point visualOffsetOfDrawingVisuals,
            int rotationAngle,
            MainShapeLineViewModel shapeLineViewModel)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, shapeLineViewModel)
        {
            MainShapeLineViewModel = shapeLineViewModel;

            // Views in stitch units draw this line with thickness 1 unless a later branch
            // overrides it.
            if (shapeLineViewModel.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
            {
                DefaultThickness = 1;
            }

            Point screenPointOfSingleMainShapeLineCenter;

            // With three or fewer rasterized points, the center is the midpoint of the first and
            // last point; (0,0) and (4,2) give (2,1) before the Y flip. An empty sequence leaves
            // both points at (0,0), so the center is the origin.
            if (MainShapeLineViewModel.RasterizedInfos.Count() <= 3)
            {
                var screenPointsOfSingleMainShapeLine = MainShapeLineViewModel.RasterizedInfos.ToList();

                var firstPoint = new Point();
                var lastPoint = new Point();

                var firstPointOfMainShapeLine = screenPointsOfSingleMainShapeLine.FirstOrDefault();
                if (firstPointOfMainShapeLine is not null)
                {
                    firstPoint = firstPointOfMainShapeLine.Position;
                }

                var lastPointOfMainShapeLine = screenPointsOfSingleMainShapeLine.LastOrDefault();
                if (lastPointOfMainShapeLine is not null)
                {
                    lastPoint = lastPointOfMainShapeLine.Position;
                }

                var diff = lastPoint.Subtract(firstPoint).Divide(2);
                screenPointOfSingleMainShapeLineCenter = firstPoint.Addition(diff).InvertY();
            }
            else
            {
                // Longer lines use the middle rasterized point, for example index 3 of 7, and flip
                // its Y the same way as the short-line branch.
                var middleIndex = MainShapeLineViewModel.RasterizedInfos.Count() / 2;
                screenPointOfSingleMainShapeLineCenter = MainShapeLineViewModel.RasterizedInfos.ToList()[middleIndex].Position;
                screenPointOfSingleMainShapeLineCenter = screenPointOfSingleMainShapeLineCenter.InvertY();
            }

            // The error marker appears only for lines of the active size, and this branch assigns
            // no pen brush.
            if (shapeLineViewModel.IsLineError &&
                shapeLineViewModel.GksSingleShapeViewModel.IsSingleShapeForActiveSize)
            {
                errorRectLocation = screenPointOfSingleMainShapeLineCenter;
                errorRect = new Rect();
                CalculateInfoRect(ref errorRect, errorRectLocation);
            }
            else if (!shapeLineViewModel.IsLineMirrored &&
                     shapeLineViewModel.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.Base)
            {
                StandardPenBrush = ColorResource.ShapeLineUnMirrored;
            }
            else
            {
                StandardPenBrush = ColorResource.ShapeLineStandard;
            }

            Geometry = GeometryHelpers.CreatePolyLineGeometryFromMainLine(MainShapeLineViewModel);

            // Colored pieces are built here when visible at creation; Draw builds them lazily if
            // the flag is switched on later.
            if (SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsMainLinesInSubColorsVisible &&
                SingleShapePartViewModelBase.GksSingleShapeViewModel.IsSingleShapeForActiveSize)
            {
                ColoredGeometries = GeometryHelpers.CreateColoredPolylinesOfMainLineViewModel(MainShapeLineViewModel);
            }

            // Completion lines replace the brush and thickness chosen above with a dashed
            // aquamarine pen; the dash array {2} gives equal dash and gap lengths.
            if (MainShapeLineViewModel.TableItemShapeLineViewModel.IsCompletionLine)
            {
                StandardPenBrush = Brushes.MediumAquamarine;
                CurrentPen.DashStyle = new DashStyle(new[] { 2.0 }, 0);
                DefaultThickness = 2;
            }

            // This check runs after the completion check, so its dash style, offset 1 and
            // thickness 1 win when both apply, while the completion brush is kept.
            if (MainShapeLineViewModel.TableItemShapeLineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
            {
                CurrentPen.DashCap = PenLineCap.Flat;
                CurrentPen.DashStyle = new DashStyle(new[] { 1.0 }, 1);
                DefaultThickness = 1;
                shapeCurveTypeLocation = screenPointOfSingleMainShapeLineCenter;
                shapeCurveTypeRect = new Rect();
                CalculateInfoRect(ref shapeCurveTypeRect, shapeCurveTypeLocation);
            }

            // Runs last so that all pen settings and markers set above are in place for the first
            // drawing.
            InitiateDrawing();
        }

        internal List<Tuple<Brush, Geometry>> ColoredGeometries { get; private set; }

        internal MainShapeLineViewModel MainShapeLineViewModel { get; }

        /// <summary>
        /// The Z order always comes from the view model; assigned values are discarded.
        /// </summary>
        public int ZIndex
        {
            get => MainShapeLineViewModel.ZIndex;
            set { }
        }

        /// <summary>
        /// After the base handles the state change, hover changes are forwarded to the table item
        /// so it highlights together with the line.
        /// </summary>
        public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);

            if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                ((IHighlightMouseOverInformation)MainShapeLineViewModel.TableItemShapeLineViewModel).SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            MainShapeLineViewModel mainShapeLineViewModel = MainShapeLineViewModel;

            if (SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsMainLinesInSubColorsVisible &&
                SingleShapePartViewModelBase.GksSingleShapeViewModel.IsSingleShapeForActiveSize)
            {
                ColoredGeometries ??= GeometryHelpers.CreateColoredPolylinesOfMainLineViewModel(mainShapeLineViewModel);

                foreach (Tuple<Brush, Geometry> item in ColoredGeometries)
                {
                    // Each piece gets a cloned pen, so its brush and thickness changes never reach
                    // the shared pen passed in.
                    Pen currentVisualStatePen = pen.Clone();

                    // For targeted or related lines the state pen is kept so the state color
                    // shows. Otherwise each piece uses its own brush at thickness 3 when selected
                    // or hovered and 2 otherwise, divided by zoom; at zoom 2 that is 1.5 or 1.
                    if (!DrawingVisualState.IsTarget && !DrawingVisualState.IsRelated)
                    {
                        currentVisualStatePen.Brush = item.Item1;
                        currentVisualStatePen.Thickness = DrawingVisualState.IsSelected || DrawingVisualState.IsMouseOver ? 3 / ZoomValue : 2 / ZoomValue;
                    }

                    drawingContext.DrawGeometry(fillBrush, currentVisualStatePen, item.Item2);
                }
            }
            else
            {
                base.Draw(drawingContext, fillBrush, pen);
            }

            // Markers are drawn after the line so they sit on top. The user-defined marker is
            // first filled white, so its brush is laid over white rather than over the line.
            if (shapeCurveTypeRect.HasValue)
            {
                drawingContext.DrawRectangle(Brushes.White, null, shapeCurveTypeRect.Value);
                drawingContext.DrawRectangle(ShapeSharedGeometryHelpers.ShapeCurveTypeUserDefinedBrush, null, shapeCurveTypeRect.Value);
            }

            if (errorRect.HasValue)
            {
                drawingContext.DrawRectangle(ShapeSharedGeometryHelpers.ErrorBrush, null, errorRect.Value);
            }
        }

        internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            ToolTipHelper.InitScreenTipOfMainLine(screenTip, MainShapeLineViewModel);
        }

        /// <summary>
        /// Both markers depend on ZoomRescalingFactor, so they are recalculated before the base
        /// zoom handling.
        /// </summary>
        internal override void ZoomChanged()
        {
            CalculateInfoRect(ref errorRect, errorRectLocation);
            CalculateInfoRect(ref shapeCurveTypeRect, shapeCurveTypeLocation);

            base.ZoomChanged();
        }

        /// <summary>
        /// The rect is passed by ref because Rect? is a value type and the changed copy must be
        /// written back. A factor of 2 and a center of (10,5) give a 6 by 6 rect whose corner is
        /// shifted by 3 on both axes, to (7,2).
        /// </summary>
        private void CalculateInfoRect(ref Rect? infoRect, Point rectLocation)
        {
            if (!infoRect.HasValue)
            {
                return;
            }

            var infoRectValue = infoRect.Value;
            var width = additionalInfoWidth * ZoomRescalingFactor;
            infoRectValue.Width = width;
            infoRectValue.Height = width;
            infoRectValue.Location = rectLocation.Subtract(width / 2.0);
            infoRect = infoRectValue;
        }
    }
}
