/*
 * Acts as the draggable viewport rectangle on an overview canvas that shows the whole world scaled
 * into an image container. Whenever any registered property changes, SourceViewChangedCallback
 * resizes and repositions the thumb from the TransformationHandler's scroll ranges, scroll values
 * and viewport size. The Source* values themselves are not read; their changes only trigger this
 * re-layout. On drag, DragStarted finds the enclosing Canvas and records the pointer. DragDelta
 * converts each pixel movement into world units and writes clamped scroll values back to the
 * handler. GetScaledBitmapSize supplies the shared fitted size and ranges to both paths.
 */
using Phx.Components.UI.YcView.ViewModels;

using Phx.Extensions.UI;

using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Media;

namespace Phx.Components.UI.YcView.Common.Controls
{
    public class OverviewMoveViewportThumb : Thumb
    {
        #region Custom dependency properties

        public TransformationHandler TransformationHandler
        {
            get => (TransformationHandler)GetValue(TransformationHandlerProperty);
            set => SetValue(TransformationHandlerProperty, value);
        }

        public float SourceWorldHeight
        {
            get => (float)GetValue(SourceWorldHeightProperty);
            set => SetValue(SourceWorldHeightProperty, value);
        }

        public float SourceWorldWidth
        {
            get => (float)GetValue(SourceWorldWidthProperty);
            set => SetValue(SourceWorldWidthProperty, value);
        }

        public OverviewMoveViewportThumb()
        {
            // Subscribing in the constructor ties drag handling to the control's own events for
            // its whole lifetime, with no attach step required.
            DragDelta += MoveThumb_DragDelta;
            DragStarted += MoveThumb_DragStarted;
        }

        public double SourceViewHorizontalOffset
        {
            get => (double)GetValue(SourceViewHorizontalOffsetProperty);
            set => SetValue(SourceViewHorizontalOffsetProperty, value);
        }

        public double SourceViewVerticalOffset
        {
            get => (double)GetValue(SourceViewVerticalOffsetProperty);
            set => SetValue(SourceViewVerticalOffsetProperty, value);
        }

        public double SourceViewViewportHeight
        {
            get => (double)GetValue(SourceViewViewportHeightProperty);
            set => SetValue(SourceViewViewportHeightProperty, value);
        }

        public double SourceViewViewportWidth
        {
            get => (double)GetValue(SourceViewViewportWidthProperty);
            set => SetValue(SourceViewViewportWidthProperty, value);
        }

        public double ImageContainerWidth
        {
            get => (double)GetValue(ImageContainerWidthProperty);
            set => SetValue(ImageContainerWidthProperty, value);
        }

        public double ImageContainerHeight
        {
            get => (double)GetValue(ImageContainerHeightProperty);
            set => SetValue(ImageContainerHeightProperty, value);
        }

        #endregion

        #region Data members
        public static readonly DependencyProperty SourceViewHorizontalOffsetProperty =
                     DependencyProperty.Register("SourceViewHorizontalOffset", typeof(double), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0, SourceViewChangedCallback));
        public static readonly DependencyProperty SourceViewVerticalOffsetProperty =
                     DependencyProperty.Register("SourceViewVerticalOffset", typeof(double), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0, SourceViewChangedCallback));
        public static readonly DependencyProperty SourceViewViewportHeightProperty =
                     DependencyProperty.Register("SourceViewViewportHeight", typeof(double), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0, SourceViewChangedCallback));
        public static readonly DependencyProperty SourceViewViewportWidthProperty =
                     DependencyProperty.Register("SourceViewViewportWidth", typeof(double), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0, SourceViewChangedCallback));

        public static readonly DependencyProperty SourceWorldHeightProperty =
                     DependencyProperty.Register("SourceWorldHeight", typeof(float), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0f, SourceViewChangedCallback));

        public static readonly DependencyProperty SourceWorldWidthProperty =
                     DependencyProperty.Register("SourceWorldWidth", typeof(float), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0f, SourceViewChangedCallback));

        public static readonly DependencyProperty ImageContainerWidthProperty =
                     DependencyProperty.Register("ImageContainerWidth", typeof(double), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0, SourceViewChangedCallback));

        public static readonly DependencyProperty ImageContainerHeightProperty =
                     DependencyProperty.Register("ImageContainerHeight", typeof(double), typeof(OverviewMoveViewportThumb),
                                                 new FrameworkPropertyMetadata(0.0, SourceViewChangedCallback));

        public static readonly DependencyProperty TransformationHandlerProperty =
                     DependencyProperty.Register("TransformationHandler", typeof(TransformationHandler), typeof(OverviewMoveViewportThumb),
                                                 new PropertyMetadata(null, SourceViewChangedCallback));


        /// <summary>
        /// Pointer position from the previous drag step, in mousePositionDeltaMeasuringCanvas
        /// coordinates; replaced on each delta so deltas stay incremental.
        /// </summary>
        private Point currentActionPoint;
        /// <summary>
        /// Ancestor canvas whose coordinate space does not shift when this thumb is moved within
        /// it, so pointer deltas stay stable during a drag.
        /// </summary>
        private Canvas mousePositionDeltaMeasuringCanvas;
        #endregion

        #region Methods

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (TransformationHandler == null)
            {
                return;
            }

            // Reads the pointer directly instead of using the event's change values, measuring
            // against the canvas found in MoveThumb_DragStarted.
            var point = Mouse.GetPosition(mousePositionDeltaMeasuringCanvas);
            var delta = PointExtension.Subtract(point, currentActionPoint);
            currentActionPoint = point;

            GetScaledBitmapSize(out var scaledBitmapSizeX, out var scaledBitmapSizeY, out var xRange, out var yRange);

            // Pixel-to-world conversion: moving 10 px with xRange 200 and scaledBitmapSizeX 400
            // gives 10 × 200 / 400 = 5 world units.
            var deltaWorldSpace = delta.X * xRange / scaledBitmapSizeX;
            // Negated because canvas Y grows downward while the scroll Y value grows upward;
            // dragging down lowers ScrollValueY.
            var deltaWorldSpaceY = delta.Y * -1 * yRange / scaledBitmapSizeY;

            var scrollValueX = TransformationHandler.ScrollValueX + deltaWorldSpace;
            var scrollValueY = TransformationHandler.ScrollValueY + deltaWorldSpaceY;

            // Clamps each axis to the handler's scroll range so dragging past the overview edge
            // pins the view at the limit.
            if (scrollValueX > TransformationHandler.MaxScrollRangeX)
            {
                scrollValueX = TransformationHandler.MaxScrollRangeX;
            }
            else if (scrollValueX < TransformationHandler.MinScrollRangeX)
            {
                scrollValueX = TransformationHandler.MinScrollRangeX;
            }
            if (scrollValueY > TransformationHandler.MaxScrollRangeY)
            {
                scrollValueY = TransformationHandler.MaxScrollRangeY;
            }
            else if (scrollValueY < TransformationHandler.MinScrollRangeY)
            {
                scrollValueY = TransformationHandler.MinScrollRangeY;
            }
            // Axes that cannot scroll keep their value, so the thumb then moves along one axis
            // only.
            if (TransformationHandler.CanScrollX)
            {
                TransformationHandler.ScrollValueX = scrollValueX;
            }

            if (TransformationHandler.CanScrollY)
            {
                TransformationHandler.ScrollValueY = scrollValueY;
            }
        }

        private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The ancestor Canvas is looked up on every drag start, so the thumb may be
            // re-parented between drags.
            mousePositionDeltaMeasuringCanvas = VisualTreeHelperExtended.GetAncestor(this, typeof(Canvas)) as Canvas;
            currentActionPoint = Mouse.GetPosition(mousePositionDeltaMeasuringCanvas);
            // Handling DragStarted keeps the event from bubbling to ancestors.
            e.Handled = true;
        }

        private static void SourceViewChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Layout needs a handler and a positive container size; otherwise the thumb keeps its
            // current size and position.
            if (d is not OverviewMoveViewportThumb control) return;
            if (control.TransformationHandler == null)
            {
                return;
            }
            if (control.ImageContainerWidth <= 0)
            {
                return;
            }

            if (control.ImageContainerHeight <= 0)
            {
                return;
            }


            var tHandler = control.TransformationHandler;

            control.GetScaledBitmapSize(out var scaledBitmapSizeX, out var scaledBitmapSizeY, out var xRange, out var yRange);

            double normalizedWidth = 1;
            double normalizedHeight = 1;

            // When the whole range fits in the viewport, the thumb spans the full fitted image on
            // that axis.
            if (xRange > tHandler.ViewportSize)
            {
                // Example: MinScrollRangeX 0, MaxScrollRangeX 150 and ViewportSize 50 give xRange
                // 200, so the thumb covers 50 / 200 = 0.25 of the scaled width.
                normalizedWidth = tHandler.ViewportSize / xRange;
            }

            if (yRange > tHandler.ViewportSize)
            {
                normalizedHeight = tHandler.ViewportSize / yRange;
            }


            control.Width = normalizedWidth * scaledBitmapSizeX;
            control.Height = normalizedHeight * scaledBitmapSizeY;

            // Continuing the example with ScrollValueX 75 and scaledBitmapSizeX 400: left = 75 /
            // 200 × 400 = 150 px.
            var left = tHandler.ScrollValueX - tHandler.MinScrollRangeX;
            left = (left / xRange) * scaledBitmapSizeX;

            // Measured down from MaxScrollRangeY because the canvas top corresponds to the highest
            // world Y.
            var top = tHandler.MaxScrollRangeY - tHandler.ScrollValueY;
            top = (top / yRange) * scaledBitmapSizeY;
            // Only negative offsets are clamped; no upper bound is applied to left or top here.
            if (left < 0) left = 0;
            if (top < 0) top = 0;
            Canvas.SetLeft(control, left);
            Canvas.SetTop(control, top);
        }

        private void GetScaledBitmapSize(out double scaledBitmapSizeX, out double scaledBitmapSizeY, out double xRange, out double yRange)
        {
            // Reads world extents from TransformationHandler, so callers must have checked it for
            // null first.
            var thumbSize = TransformationHandler.WorldWidth;
            var size = TransformationHandler.WorldHeight;

            double scaleX = ImageContainerWidth / thumbSize;
            double scaleY = ImageContainerHeight / size;
            // The smaller scale fits the world inside the container without distortion. Example:
            // world 200 × 100 in a 400 × 400 container gives scales 2 and 4, so scale 2 and a 400
            // × 200 image.
            var scale = Math.Min(scaleX, scaleY);

            scaledBitmapSizeX = thumbSize * scale;
            scaledBitmapSizeY = size * scale;

            // Full extent on each axis is the scrollable span plus one viewport, i.e. the distance
            // from the first to the last visible world coordinate.
            yRange = TransformationHandler.MaxScrollRangeY - TransformationHandler.MinScrollRangeY + TransformationHandler.ViewportSize;
            xRange = TransformationHandler.MaxScrollRangeX - TransformationHandler.MinScrollRangeX + TransformationHandler.ViewportSize;
        }


        #endregion
    }
}
