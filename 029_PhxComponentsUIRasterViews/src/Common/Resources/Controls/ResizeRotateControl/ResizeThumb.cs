/*
 * Drives the resizing of the active area drawing tool in a raster view by dragging a handle. When
 * a drag starts, the code records the tool's starting scale and a fixed point, chosen by
 * ScaleFixPoint and measured on the nearest Canvas ancestor, and pushes the fix-point kind, an
 * offset and an active flag into the tool's view model. Each drag step divides the current
 * fixed-point-to-mouse vector by the starting one, turns that ratio into a new size or a count of
 * inserted rows, and writes it back. When the drag ends, the active flag is cleared and the info
 * popup is closed. DragStarted must run before DragDelta, because it fills the fields that
 * DragDelta reads.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using ActiproSoftware.Windows.Media;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl
{
    /// <summary>
    /// A WPF Thumb whose three drag events cover scaling an element (DrawingToolScale), scaling a
    /// selection (DrawingToolScaleSelection) and inserting suspended rows
    /// (DrawingToolSuspendInsert); any other active tool kind leaves the view models untouched.
    /// </summary>
    public class ResizeThumb : Thumb
    {
        /// <summary>
        /// The handlers are wired once per instance; DragStarted computes the drag state, DragDelta
        /// consumes it on every mouse move, and DragCompleted ends the drag.
        /// </summary>
        public ResizeThumb()
        {
            this.DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
            this.DragStarted += new DragStartedEventHandler(this.ResizeThumb_DragStarted);
            this.DragCompleted += ResizeThumb_DragCompleted;
        }
        /// <summary>
        /// Registered under the name "PropertyType" and read through ScaleFixPoint; when nothing
        /// sets it, the handle acts as a Center handle.
        /// </summary>
        public static readonly DependencyProperty PropertyTypeProperty = DependencyProperty.Register("PropertyType", typeof(ScaleFixPointKind), typeof(ResizeThumb), new PropertyMetadata(ScaleFixPointKind.Center));

        /// <summary>
        /// Chooses which point stays fixed during the drag and which axes DragDelta may change:
        /// Left/Right free only X, Top/Bottom only Y, corners and Center both.
        /// </summary>
        public ScaleFixPointKind ScaleFixPoint
        {
            get { return (ScaleFixPointKind)GetValue(PropertyTypeProperty); }
            set { SetValue(PropertyTypeProperty, value); }
        }

        /// <summary>
        /// Ends the drag by switching off the scaling or suspend flag that DragStarted switched on;
        /// the positions and keep-ratio value read here only go into locals.
        /// </summary>
        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // With a DataContext of another type nothing is reset and the popup stays open.
            if (this.DataContext is DrawingViewViewModelBase viewModel)
            {
                var activeDrawingTool = viewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;
                var sourcePosition = Position<int>.Empty;
                var positionOfScaledElement = Position<int>.Empty;
                var isKeepRatio = false;

                // Only the three tool kinds that DragStarted activates are reset; for any other
                // kind the switch does nothing and the popup is still closed below.
                switch (activeDrawingTool)
                {
                    case DrawingToolScale drawingTool:
                        drawingTool.DrawingBusinessScaleViewModel.IsScalingActive = false;
                        sourcePosition = drawingTool.DrawingBusinessScaleViewModel.SourcePosition;
                        positionOfScaledElement = drawingTool.DrawingBusinessScaleViewModel.PositionOfScaledElement;
                        isKeepRatio = drawingTool.DrawingBusinessScaleViewModel.IsKeepRatio;
                        break;

                    case DrawingToolScaleSelection drawingToolScaleSelection:
                        drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.IsScalingActive = false;
                        sourcePosition = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.SourcePosition;
                        positionOfScaledElement = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.PositionOfScaledSelectionArea;
                        isKeepRatio = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.IsKeepRatio;
                        break;

                    case DrawingToolSuspendInsert drawingToolSuspendInsert:
                        drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.IsSuspendActive = false;
                        sourcePosition = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SourcePosition;
                        positionOfScaledElement = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.PositionOfElementWithSuspend;
                        break;
                }

                // Closes the popup that DragStarted opened with
                // DrawingToolInfoPopupController.Show.
                DrawingToolInfoPopupController.Close();
            }
        }

        /// <summary>
        /// Point that stays fixed while dragging, in the coordinates of
        /// mousePositionDeltaMeasuringCanvas; set in DragStarted and subtracted from the mouse
        /// position on every drag step.
        /// </summary>
        private Point fixPoint;
        /// <summary>
        /// Scale of the tool at drag start; a negative value marks a mirrored axis and flips the
        /// fix point chosen in DragStarted.
        /// </summary>
        private double startScaleValueX;
        private double startScaleValueY;
        /// <summary>
        /// Nearest Canvas ancestor, used as the single coordinate frame for fixPoint, the mouse
        /// positions and the popup placement.
        /// </summary>
        private Canvas mousePositionDeltaMeasuringCanvas;
        /// <summary>
        /// Nearest ResizeRotateControl ancestor; its ActualWidth and ActualHeight place the fix
        /// point, and while it is null DragDelta does nothing.
        /// </summary>
        private Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl.ResizeRotateControl resizeRotateControl;
        /// <summary>
        /// Vector from the mouse to fixPoint at drag start; its components are never zero, since
        /// DragDelta divides by them.
        /// </summary>
        private Vector startVector;

        /// <summary>
        /// Computes the new scale relative to the drag start, applies the axis and keep-ratio
        /// limits of ScaleFixPoint, converts the result into a size and writes it to the active
        /// tool's view model, then moves the info popup to the mouse.
        /// </summary>
        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Null until DragStarted has found the ancestor control, so a drag without a completed
            // start does nothing.
            if (this.resizeRotateControl == null)
                return;

            // The null-conditional stops here, so a DataContext that is not a
            // DrawingViewViewModelBase also ends in the null return below.
            var activeDrawingTool = (this.DataContext as DrawingViewViewModelBase)?.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;

            if (activeDrawingTool == null)
                return;

            // Current mouse position
            Point mousePosition = Mouse.GetPosition(this.mousePositionDeltaMeasuringCanvas);

            // Change vector from fixpoint to new mouse position
            Vector vectorNew = Point.Subtract(this.fixPoint, mousePosition);

            // Calculate new scale value in x and y direction
            var scaleValueNewX = vectorNew.X / this.startVector.X;
            // Ratios of the current to the starting distance: with startVector.X = 100 and
            // vectorNew.X = 150 the X ratio is 1.5, and once the mouse crosses the fix point the
            // ratio turns negative, which mirrors that axis.
            var scaleValueNewY = vectorNew.Y / this.startVector.Y;

            var initialScaleY = this.startVector.Y / this.startScaleValueY;
            var initialScaleX = this.startVector.X / this.startScaleValueX;

            // Both default to Empty and are filled only for the three handled tool kinds.
            var sizeOfDrawingElement = Dimension<int>.Empty;
            var stepInMmPerXAndYScale = Dimension<double>.Empty;

            bool isKeepRatio = false;

            // Collects the unscaled size and the keep-ratio setting of the active tool; for the
            // selection tool, the size in needles by rows comes from the selection's state data.
            switch (activeDrawingTool)
            {
                case DrawingToolScale drawingTool:
                    sizeOfDrawingElement = drawingTool.DrawingBusinessScaleViewModel.SizeOfDrawingElement;
                    stepInMmPerXAndYScale = new Dimension<double>(drawingTool.DrawingBusinessScaleViewModel.ScaleStepX, drawingTool.DrawingBusinessScaleViewModel.ScaleStepY);
                    isKeepRatio = drawingTool.DrawingBusinessScaleViewModel.IsKeepRatio;
                    break;

                case DrawingToolScaleSelection drawingToolScaleSelection:
                    {
                        var stateData = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.SelectionArea.StateData;
                        sizeOfDrawingElement = new Dimension<int>(stateData.NrOfNeedles, stateData.NrOfRows);
                        stepInMmPerXAndYScale = new Dimension<double>(drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleStepX, drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleStepY);
                        isKeepRatio = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.IsKeepRatio;
                        break;
                    }

                // The suspend-insert tool has no keep-ratio setting, so isKeepRatio stays false
                // and the axis limits below always apply without it.
                case DrawingToolSuspendInsert drawingToolSuspendInsert:
                    sizeOfDrawingElement = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SizeOfDrawingElement;
                    break;
            }

            // Uses the handle's own ScaleFixPoint, not the mirrored kind that DragStarted wrote to
            // the view model; Center is not listed, so both ratios stay as measured even with keep
            // ratio on.
            switch (ScaleFixPoint)
            {
                case ScaleFixPointKind.Left:
                case ScaleFixPointKind.Right:
                    {
                        // A side handle changes only X: Y is forced to 1, or with keep ratio takes
                        // the size of the X ratio while keeping its own sign, e.g. X = 1.5 and Y =
                        // -0.8 give Y = -1.5.
                        scaleValueNewY = isKeepRatio ? Math.Abs(scaleValueNewX) * Math.Sign(scaleValueNewY) : 1;
                        break;
                    }
                case ScaleFixPointKind.Top:
                case ScaleFixPointKind.Bottom:
                    {
                        // The vertical counterpart of the side-handle rule: X is forced to 1
                        // unless keep ratio copies the size of the Y ratio onto it, keeping the
                        // sign of X.
                        scaleValueNewX = isKeepRatio ? Math.Abs(scaleValueNewY) * Math.Sign(scaleValueNewX) : 1;
                        break;
                    }
                case ScaleFixPointKind.LeftTop:
                case ScaleFixPointKind.RightTop:
                case ScaleFixPointKind.LeftBottom:
                case ScaleFixPointKind.RightBottom:
                    {
                        // With keep ratio, the axis that moved further wins: X = 1.5 and Y = -1.2
                        // give Y = -1.5, and X = 0.5 with Y = 0.7 give X = 0.7.
                        if (isKeepRatio)
                        {
                            if (Math.Abs(scaleValueNewX) > Math.Abs(scaleValueNewY))
                            {
                                scaleValueNewY = Math.Abs(scaleValueNewX) * Math.Sign(scaleValueNewY);
                            }
                            else
                            {
                                scaleValueNewX = Math.Abs(scaleValueNewY) * Math.Sign(scaleValueNewX);
                            }
                        }
                        break;
                    }
            }

            // Relative ratios become absolute scales: a start scale of 2 and a ratio of 1.5 give
            // 3.
            double newScaleValueX = scaleValueNewX * this.startScaleValueX;
            double newScaleValueY = scaleValueNewY * this.startScaleValueY;

            // Size times scale gives the scaled extent, e.g. a width of 40 at scale 3 gives 120;
            // the result is rounded to whole numbers before it is written as ScaleStitchXY.
            var newPixelDimensionX = sizeOfDrawingElement.Width * newScaleValueX;
            var newPixelDimensionY = sizeOfDrawingElement.Height * newScaleValueY;

            var toplefttX = (int)Math.Round(newPixelDimensionX);
            var toplefttY = (int)Math.Round(newPixelDimensionY);

            var sourcePosition = Position<int>.Empty;
            var positionOfScaledElement = Position<int>.Empty;
            var additionalRowsCount = 0.0;
            bool isInsertToTop = false;
            // Only a Top handle inserts at the top; Bottom and every other handle keep
            // isInsertToTop false.
            switch (ScaleFixPoint)
            {
                case ScaleFixPointKind.Top:
                    {
                        isInsertToTop = true;
                        break;
                    }

                case ScaleFixPointKind.Bottom:
                    {
                        isInsertToTop = false;
                        break;
                    }
            }

            // Writes the result back; the scale tools take the rounded size directly, while the
            // suspend-insert tool turns its height into a count of rows to add.
            switch (activeDrawingTool)
            {
                case DrawingToolScale drawingTool:
                    // The positions read after the write go only into locals.
                    drawingTool.DrawingBusinessScaleViewModel.ScaleStitchXY = new Position<int>(toplefttX, toplefttY);
                    sourcePosition = drawingTool.DrawingBusinessScaleViewModel.SourcePosition;
                    positionOfScaledElement = drawingTool.DrawingBusinessScaleViewModel.PositionOfScaledElement;
                    break;

                case DrawingToolScaleSelection drawingToolScaleSelection:
                    drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleStitchXY = new Position<int>(toplefttX, toplefttY);
                    sourcePosition = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.SourcePosition;
                    positionOfScaledElement = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.PositionOfScaledSelectionArea;
                    break;

                case DrawingToolSuspendInsert drawingToolSuspendInsert:
                    sourcePosition = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SourcePosition;
                    positionOfScaledElement = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.PositionOfElementWithSuspend;
                    // Rows beyond the unscaled height, never negative: a rounded height of 70
                    // against a height of 20 gives 50, and shrinking below 20 gives 0.
                    additionalRowsCount = Math.Max(toplefttY - drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SizeOfDrawingElement.Height, 0);
                    if (isInsertToTop)
                    {
                        // Rows available above the element: with NrOfRows = 100, source Y = 30 and
                        // height 20 this is 50, so the count of 50 above stays 50.
                        var insertableSize = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.CurrentActiveStateData.NrOfRows - (sourcePosition.Y + sizeOfDrawingElement.Height);
                        additionalRowsCount = Math.Min(additionalRowsCount, insertableSize);
                    }
                    else
                    {
                        // Inserting below is capped by the rows before the element, its source Y;
                        // with source Y = 30, the count of 50 drops to 30.
                        additionalRowsCount = Math.Min(additionalRowsCount, sourcePosition.Y);
                    }
                    // The count goes into a ushort property together with the direction, which the
                    // popup and view model can show during the drag.
                    drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.AdditionalRowsCount = (ushort)additionalRowsCount;
                    drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.IsInsertToTop = isInsertToTop;
                    break;
            }

            // The popup follows the mouse, converted from canvas to screen coordinates.
            DrawingToolInfoPopupController.SetWindowPosition(mousePositionDeltaMeasuringCanvas.PointToScreen(mousePosition));
        }

        /// <summary>
        /// Prepares a drag: finds the ancestor canvas and control, records the tool's starting
        /// scale, mirrors the fix-point kind for negative scales, places fixPoint on the control
        /// and computes the offset between the hit-point bounds and the element's source rectangle,
        /// then marks the tool active and shows the info popup.
        /// </summary>
        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (this.DataContext is not DrawingViewViewModelBase viewModel)
                return;

            var activeDrawingTool = viewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;

            if (activeDrawingTool == null)
                return;

            // The nearest Canvas ancestor becomes the measuring frame, so the mouse positions and
            // fixPoint can be compared directly.
            this.mousePositionDeltaMeasuringCanvas = VisualTreeHelperExtended.GetAncestor(this, typeof(Canvas)) as Canvas;
            this.resizeRotateControl = VisualTreeHelperExtended.GetAncestor(this, typeof(Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl.ResizeRotateControl)) as Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl.ResizeRotateControl;

            // Without the ancestor control no fix point can be placed; the drag state is then not
            // set up, and DragDelta returns on the null field.
            if (this.resizeRotateControl == null)
                return;

            // Current position of mouse measured against measuring canvas
            Point mouseMeasuringCanvasPosition = Mouse.GetPosition(this.mousePositionDeltaMeasuringCanvas);

            // Get Width and Height of ResizeRotateControl
            double parentResizeRotateControlsWidth = this.resizeRotateControl.ActualWidth;
            double parentResizeRotateControlsHeight = this.resizeRotateControl.ActualHeight;

            var sizeOfDrawingElement = Dimension<int>.Empty;
            var sourcePosition = Position<int>.Empty;
            var positionOfScaledElement = Position<int>.Empty;
            var sizeOfScaledElement = Dimension<int>.Empty;

            // Bounding rectangle of the tool's hit points; its edges or centre are paired with the
            // same anchor of the element's source rectangle to form the offset below.
            var bounds = activeDrawingTool.DrawingBusinessNdAreaViewModel.HitPointsBoundingRectangle;

            switch (activeDrawingTool)
            {
                case DrawingToolScale drawingTool:
                    var scalePointFix = drawingTool.DrawingBusinessScaleViewModel.ScaleFixPoint;
                    // The current scales become the baseline that DragDelta multiplies its ratios
                    // by.
                    this.startScaleValueX = drawingTool.DrawingBusinessScaleViewModel.ScaleX;
                    this.startScaleValueY = drawingTool.DrawingBusinessScaleViewModel.ScaleY;

                    sizeOfDrawingElement = drawingTool.DrawingBusinessScaleViewModel.SizeOfDrawingElement;
                    sourcePosition = drawingTool.DrawingBusinessScaleViewModel.SourcePosition;
                    positionOfScaledElement = drawingTool.DrawingBusinessScaleViewModel.PositionOfScaledElement;
                    sizeOfScaledElement = drawingTool.DrawingBusinessScaleViewModel.SizeOfScaledDrawingElement;
                    break;

                case DrawingToolScaleSelection drawingToolScaleSelection:
                    var scaleSelectionPointFix = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleFixPoint;
                    this.startScaleValueX = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleX;
                    this.startScaleValueY = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleY;
                    {
                        var stateData = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.SelectionArea.StateData;
                        // A selection is sized from its state data as needles by rows, the same
                        // way DragDelta reads it.
                        sizeOfDrawingElement = new Dimension<int>(stateData.NrOfNeedles, stateData.NrOfRows);
                    }
                    sourcePosition = drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.SourcePosition;
                    break;

                case DrawingToolSuspendInsert drawingToolSuspendInsert:
                    var suspendPointFix = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.ScaleFixPoint;

                    this.startScaleValueX = 1;
                    // The suspend tool starts from its current total height: an element of 20 rows
                    // shown as 30 with suspend gives a starting Y scale of 1.5, and the 1.0 factor
                    // makes the division floating point.
                    this.startScaleValueY = 1.0 * drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SizeOfDrawingElementWithSuspend.Height / drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SizeOfDrawingElement.Height;

                    sizeOfDrawingElement = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SizeOfDrawingElement;
                    sourcePosition = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SourcePosition;
                    sizeOfScaledElement = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.SizeOfDrawingElementWithSuspend;
                    positionOfScaledElement = drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.PositionOfElementWithSuspend;
                    break;
            }

            var deltaX = 0.0;
            var deltaY = 0.0;
            var scaleFixPoint = this.ScaleFixPoint;
            // A negative X scale means the element is mirrored horizontally, so the left and right
            // variants of the kind are swapped; Center, Top and Bottom keep their kind.
            if (this.startScaleValueX < 0)
            {
                switch (scaleFixPoint)
                {
                    case ScaleFixPointKind.Left:
                        scaleFixPoint = ScaleFixPointKind.Right;
                        break;
                    case ScaleFixPointKind.Right:
                        scaleFixPoint = ScaleFixPointKind.Left;
                        break;
                    case ScaleFixPointKind.LeftTop:
                        scaleFixPoint = ScaleFixPointKind.RightTop;
                        break;
                    case ScaleFixPointKind.RightTop:
                        scaleFixPoint = ScaleFixPointKind.LeftTop;
                        break;
                    case ScaleFixPointKind.LeftBottom:
                        scaleFixPoint = ScaleFixPointKind.RightBottom;
                        break;
                    case ScaleFixPointKind.RightBottom:
                        scaleFixPoint = ScaleFixPointKind.LeftBottom;
                        break;
                }
            }

            // A negative Y scale swaps top and bottom the same way; a corner can be swapped on
            // both axes, e.g. LeftTop with both scales negative ends as RightBottom.
            if (this.startScaleValueY < 0)
            {
                switch (scaleFixPoint)
                {
                    case ScaleFixPointKind.Top:
                        scaleFixPoint = ScaleFixPointKind.Bottom;
                        break;
                    case ScaleFixPointKind.Bottom:
                        scaleFixPoint = ScaleFixPointKind.Top;
                        break;
                    case ScaleFixPointKind.LeftTop:
                        scaleFixPoint = ScaleFixPointKind.LeftBottom;
                        break;
                    case ScaleFixPointKind.RightTop:
                        scaleFixPoint = ScaleFixPointKind.RightBottom;
                        break;
                    case ScaleFixPointKind.LeftBottom:
                        scaleFixPoint = ScaleFixPointKind.LeftTop;
                        break;
                    case ScaleFixPointKind.RightBottom:
                        scaleFixPoint = ScaleFixPointKind.RightTop;
                        break;
                }
            }

            // Places fixPoint on the ResizeRotateControl and sets the offset as the bounds anchor
            // minus the source anchor. For a negative scale, the nested checks move fixPoint back
            // to the edge the unmirrored kind uses: with the thumb's Left and a negative X scale,
            // the kind becomes Right, yet fixPoint ends at x = 0 and the offset pairs the bounds'
            // left edge with the source's right edge.
            switch (scaleFixPoint)
            {
                case ScaleFixPointKind.Center:
                    {
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth / 2, parentResizeRotateControlsHeight / 2), this.mousePositionDeltaMeasuringCanvas);

                        // Each centre lies half the size past its origin.
                        var sourceCenterPosition = new Position<double>(bounds.X + bounds.Width / 2.0, bounds.Y + bounds.Height / 2.0);
                        // Example: bounds X = 10 and width 40 give a centre of 30; source X = 5
                        // and width 40 give 25, so deltaX is 5.
                        var scaledCenterPosition = new Position<double>(sourcePosition.X + sizeOfDrawingElement.Width / 2.0, sourcePosition.Y + sizeOfDrawingElement.Height / 2.0);

                        deltaX = sourceCenterPosition.X - scaledCenterPosition.X;
                        deltaY = sourceCenterPosition.Y - scaledCenterPosition.Y;
                    }
                    break;
                case ScaleFixPointKind.Left:
                    {
                        // A Left kind pins the middle of the control's left edge, at x = 0 and
                        // half its height.
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(0, parentResizeRotateControlsHeight / 2), this.mousePositionDeltaMeasuringCanvas);

                        var sourceCenterLeftPosition = new Position<double>(bounds.X, bounds.Y + bounds.Height / 2.0);
                        var scaledCenterLeftPosition = new Position<double>(sourcePosition.X, sourcePosition.Y + sizeOfDrawingElement.Height / 2.0);

                        deltaX = sourceCenterLeftPosition.X - scaledCenterLeftPosition.X;
                        deltaY = sourceCenterLeftPosition.Y - scaledCenterLeftPosition.Y;

                        if (this.startScaleValueX < 0)
                        {
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth, parentResizeRotateControlsHeight / 2), this.mousePositionDeltaMeasuringCanvas);

                            var sourceCenterRightPosition = new Position<double>(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2.0);

                            deltaX = sourceCenterRightPosition.X - scaledCenterLeftPosition.X;
                            deltaY = sourceCenterRightPosition.Y - scaledCenterLeftPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.Right:
                    {
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth, parentResizeRotateControlsHeight / 2), this.mousePositionDeltaMeasuringCanvas);

                        var sourceCenterRightPosition = new Position<double>(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2.0);
                        var scaledCenterRightPosition = new Position<double>(sourcePosition.X + sizeOfDrawingElement.Width, sourcePosition.Y + sizeOfDrawingElement.Height / 2.0);

                        deltaX = sourceCenterRightPosition.X - scaledCenterRightPosition.X;
                        deltaY = sourceCenterRightPosition.Y - scaledCenterRightPosition.Y;

                        if (this.startScaleValueX < 0)
                        {
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(0, parentResizeRotateControlsHeight / 2), this.mousePositionDeltaMeasuringCanvas);

                            var sourceCenterLeftPosition = new Position<double>(bounds.X, bounds.Y + bounds.Height / 2.0);

                            deltaX = sourceCenterLeftPosition.X - scaledCenterRightPosition.X;
                            deltaY = sourceCenterLeftPosition.Y - scaledCenterRightPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.Top:
                    {
                        // A Top kind pins the control's edge at y = ActualHeight and pairs it with
                        // bounds.Y, the smaller vertical bound.
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth / 2, parentResizeRotateControlsHeight), this.mousePositionDeltaMeasuringCanvas);

                        var sourceCenterTopPosition = new Position<double>(bounds.X + bounds.Width / 2.0, bounds.Y);
                        var scaledCenterTopPosition = new Position<double>(sourcePosition.X + sizeOfDrawingElement.Width / 2.0, sourcePosition.Y);

                        deltaX = sourceCenterTopPosition.X - scaledCenterTopPosition.X;
                        deltaY = sourceCenterTopPosition.Y - scaledCenterTopPosition.Y;

                        if (this.startScaleValueY < 0)
                        {
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth / 2, 0), this.mousePositionDeltaMeasuringCanvas);

                            var sourceCenterBottomPosition = new Position<double>(bounds.X + bounds.Width / 2.0, bounds.Y + bounds.Height);

                            deltaX = sourceCenterBottomPosition.X - scaledCenterTopPosition.X;
                            deltaY = sourceCenterBottomPosition.Y - scaledCenterTopPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.Bottom:
                    {
                        // A Bottom kind pins the control's edge at y = 0 and pairs it with
                        // bounds.Y + bounds.Height.
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth / 2, 0), this.mousePositionDeltaMeasuringCanvas);

                        var sourceCenterBottomPosition = new Position<double>(bounds.X + bounds.Width / 2.0, bounds.Y + bounds.Height);
                        var scaledCenterBottomPosition = new Position<double>(sourcePosition.X + sizeOfDrawingElement.Width / 2.0, sourcePosition.Y + sizeOfDrawingElement.Height);

                        deltaX = sourceCenterBottomPosition.X - scaledCenterBottomPosition.X;
                        deltaY = sourceCenterBottomPosition.Y - scaledCenterBottomPosition.Y;

                        if (this.startScaleValueY < 0)
                        {
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth / 2, parentResizeRotateControlsHeight), this.mousePositionDeltaMeasuringCanvas);

                            var sourceCenterBottomPosition2 = new Position<double>(bounds.X + bounds.Width / 2.0, bounds.Y);

                            deltaX = sourceCenterBottomPosition2.X - scaledCenterBottomPosition.X;
                            deltaY = sourceCenterBottomPosition2.Y - scaledCenterBottomPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.LeftTop:
                    {
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(0, parentResizeRotateControlsHeight), this.mousePositionDeltaMeasuringCanvas);

                        // The corner anchors are built as integer positions, so these offsets are
                        // whole numbers before the cast below.
                        var sourceLeftTopPosition = new Position<int>(bounds.X, bounds.Y);
                        var scaledLeftTopPosition = new Position<int>(sourcePosition.X, sourcePosition.Y);

                        deltaX = sourceLeftTopPosition.X - scaledLeftTopPosition.X;
                        deltaY = sourceLeftTopPosition.Y - scaledLeftTopPosition.Y;

                        // With either scale negative, the pinned control corner and the bounds
                        // anchor are each moved only on the mirrored axis; the scaled anchor keeps
                        // its source corner.
                        if (this.startScaleValueX < 0 || this.startScaleValueY < 0)
                        {
                            var x = this.startScaleValueX < 0 ? parentResizeRotateControlsWidth : 0;
                            var y = this.startScaleValueY < 0 ? 0 : parentResizeRotateControlsHeight;
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(x, y), this.mousePositionDeltaMeasuringCanvas);

                            if (this.startScaleValueX < 0) { sourceLeftTopPosition.X = bounds.X + bounds.Width; }
                            if (this.startScaleValueY < 0) { sourceLeftTopPosition.Y = bounds.Y + bounds.Height; }

                            deltaX = sourceLeftTopPosition.X - scaledLeftTopPosition.X;
                            deltaY = sourceLeftTopPosition.Y - scaledLeftTopPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.RightTop:
                    {
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth, parentResizeRotateControlsHeight), this.mousePositionDeltaMeasuringCanvas);

                        var sourceRightTopPosition = new Position<int>(bounds.X + bounds.Width, bounds.Y);
                        var scaledRightTopPosition = new Position<int>(sourcePosition.X + sizeOfDrawingElement.Width, sourcePosition.Y);

                        deltaX = sourceRightTopPosition.X - scaledRightTopPosition.X;
                        deltaY = sourceRightTopPosition.Y - scaledRightTopPosition.Y;

                        if (this.startScaleValueX < 0 || this.startScaleValueY < 0)
                        {
                            var x = this.startScaleValueX < 0 ? 0 : parentResizeRotateControlsWidth;
                            var y = this.startScaleValueY < 0 ? 0 : parentResizeRotateControlsHeight;
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(x, y), this.mousePositionDeltaMeasuringCanvas);

                            if (this.startScaleValueX < 0) { sourceRightTopPosition.X = bounds.X; }
                            if (this.startScaleValueY < 0) { sourceRightTopPosition.Y = bounds.Y + bounds.Height; }

                            deltaX = sourceRightTopPosition.X - scaledRightTopPosition.X;
                            deltaY = sourceRightTopPosition.Y - scaledRightTopPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.LeftBottom:
                    {
                        // The LeftBottom corner pins the control's origin (0, 0); as with Top and
                        // Bottom, the vertical edges are paired opposite to their screen position.
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(0, 0), this.mousePositionDeltaMeasuringCanvas);

                        var sourceLeftBottomPosition = new Position<int>(bounds.X, bounds.Y + bounds.Height);
                        var scaledLeftBottomPosition = new Position<int>(sourcePosition.X, sourcePosition.Y + sizeOfDrawingElement.Height);

                        deltaX = sourceLeftBottomPosition.X - scaledLeftBottomPosition.X;
                        deltaY = sourceLeftBottomPosition.Y - scaledLeftBottomPosition.Y;

                        if (this.startScaleValueX < 0 || this.startScaleValueY < 0)
                        {
                            var x = this.startScaleValueX < 0 ? parentResizeRotateControlsWidth : 0;
                            var y = this.startScaleValueY < 0 ? parentResizeRotateControlsHeight : 0;
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(x, y), this.mousePositionDeltaMeasuringCanvas);

                            if (this.startScaleValueX < 0) { sourceLeftBottomPosition.X = bounds.X + bounds.Width; }
                            if (this.startScaleValueY < 0) { sourceLeftBottomPosition.Y = bounds.Y; }

                            deltaX = sourceLeftBottomPosition.X - scaledLeftBottomPosition.X;
                            deltaY = sourceLeftBottomPosition.Y - scaledLeftBottomPosition.Y;
                        }
                    }
                    break;
                case ScaleFixPointKind.RightBottom:
                    {
                        this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(parentResizeRotateControlsWidth, 0), this.mousePositionDeltaMeasuringCanvas);

                        var sourceRightBottomPosition = new Position<int>(bounds.X + bounds.Width, bounds.Y + bounds.Height);
                        var scaledRightBottomPosition = new Position<int>(sourcePosition.X + sizeOfDrawingElement.Width, sourcePosition.Y + sizeOfDrawingElement.Height);

                        deltaX = sourceRightBottomPosition.X - scaledRightBottomPosition.X;
                        deltaY = sourceRightBottomPosition.Y - scaledRightBottomPosition.Y;

                        if (this.startScaleValueX < 0 || this.startScaleValueY < 0)
                        {
                            var x = this.startScaleValueX < 0 ? 0 : parentResizeRotateControlsWidth;
                            var y = this.startScaleValueY < 0 ? parentResizeRotateControlsHeight : 0;
                            this.fixPoint = this.resizeRotateControl.TranslatePoint(new Point(x, y), this.mousePositionDeltaMeasuringCanvas);

                            if (this.startScaleValueX < 0) { sourceRightBottomPosition.X = bounds.X; }
                            if (this.startScaleValueY < 0) { sourceRightBottomPosition.Y = bounds.Y; }

                            deltaX = sourceRightBottomPosition.X - scaledRightBottomPosition.X;
                            deltaY = sourceRightBottomPosition.Y - scaledRightBottomPosition.Y;
                        }
                    }
                    break;
            }

            // Points from the mouse to fixPoint, the same direction as vectorNew in DragDelta, so
            // an unmoved mouse gives a ratio of 1 on both axes.
            this.startVector = Point.Subtract(this.fixPoint, mouseMeasuringCanvasPosition);

            // handle values in case of .0 in start Vector
            // set to a small value instead of 0 to avoid division by 0
            if (this.startVector.X == 0) { this.startVector.X = 0.001; }
            if (this.startVector.Y == 0) { this.startVector.Y = 0.001; }

            // Hands the mirrored kind, the active flag and the offset to the view model and opens
            // the popup that DragCompleted closes; the suspend tool gets no offset.
            switch (activeDrawingTool)
            {
                case DrawingToolScale drawingTool:
                    drawingTool.DrawingBusinessScaleViewModel.ScaleFixPoint = scaleFixPoint;
                    drawingTool.DrawingBusinessScaleViewModel.IsScalingActive = true;
                    // The offsets are cast to int, so a half value from the Center or side anchors
                    // is truncated toward zero, e.g. 2.5 becomes 2.
                    drawingTool.DrawingBusinessScaleViewModel.Offset = new Position<int>((int)deltaX, (int)deltaY);
                    DrawingToolInfoPopupController.Show(drawingTool.DrawingBusinessScaleViewModel);
                    break;

                case DrawingToolScaleSelection drawingToolScaleSelection:
                    drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.ScaleFixPoint = scaleFixPoint;
                    drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.IsScalingActive = true;
                    drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.Offset = new Position<int>((int)deltaX, (int)deltaY);
                    DrawingToolInfoPopupController.Show(drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel);
                    break;

                case DrawingToolSuspendInsert drawingToolSuspendInsert:
                    drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.ScaleFixPoint = scaleFixPoint;
                    drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel.IsSuspendActive = true;
                    DrawingToolInfoPopupController.Show(drawingToolSuspendInsert.DrawingBusinessSuspendInsertViewModel);
                    break;
            }

            // Marks the drag-start event as handled once the drag state is set up.
            e.Handled = true;
        }
    }
}
