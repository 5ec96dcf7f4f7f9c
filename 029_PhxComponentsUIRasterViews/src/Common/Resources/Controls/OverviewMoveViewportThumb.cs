/*
 * Sizes and places a thumb marking the visible part of a source raster view on an overview, and
 * lets the user drag it to scroll that view. Every bound SourceView* property and
 * ImageContainerWidth feeds SourceViewChangedCallback, which converts the source viewport and
 * offset from source pixels to cells and then to overview pixels. Dragging goes the other way:
 * DragStarted records the mouse position on the nearest ancestor Canvas, and each DragDelta turns
 * the movement since the last event into source pixels and sends it as scroll requests to
 * SourceViewViewModelToSynchronize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows.Media;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls
{
	public class OverviewMoveViewportThumb : Thumb
	{
		/// <summary>
		/// Mouse position at the previous drag event, relative to
		/// mousePositionDeltaMeasuringCanvas; set in DragStarted and advanced on every DragDelta.
		/// </summary>
		private Point currentActionPoint;
		/// <summary>
		/// Nearest ancestor Canvas, found on each drag start, giving a fixed reference while the
		/// thumb itself moves.
		/// </summary>
		private Canvas? mousePositionDeltaMeasuringCanvas;

		public OverviewMoveViewportThumb()
		{
			this.DragDelta += this.MoveThumb_DragDelta;
			this.DragStarted += this.MoveThumb_DragStarted;
			this.DragCompleted += this.MoveThumb_DragCompleted;
		}

		#region Dependency Properties

		/// <summary>
		/// Each property in this region registers SourceViewChangedCallback, so changing any of
		/// them recomputes the thumb's size and position.
		/// </summary>
		public static readonly DependencyProperty SourceViewHorizontalOffsetProperty = DependencyProperty.Register(nameof(SourceViewHorizontalOffset), typeof(double), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(default(double), SourceViewChangedCallback));
		public double SourceViewHorizontalOffset
		{
			get { return (double)GetValue(SourceViewHorizontalOffsetProperty); }
			set { SetValue(SourceViewHorizontalOffsetProperty, value); }
		}

		public static readonly DependencyProperty SourceViewVerticalOffsetProperty = DependencyProperty.Register(nameof(SourceViewVerticalOffset), typeof(double), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(default(double), SourceViewChangedCallback));
		public double SourceViewVerticalOffset
		{
			get { return (double)GetValue(SourceViewVerticalOffsetProperty); }
			set { SetValue(SourceViewVerticalOffsetProperty, value); }
		}

		public static readonly DependencyProperty SourceViewVirtualPanelSizeProperty = DependencyProperty.Register(nameof(SourceViewVirtualPanelSize), typeof(Size), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(default(Size), SourceViewChangedCallback));
		public Size SourceViewVirtualPanelSize
		{
			get { return (Size)GetValue(SourceViewVirtualPanelSizeProperty); }
			set { SetValue(SourceViewVirtualPanelSizeProperty, value); }
		}

		public static readonly DependencyProperty SourceViewViewportHeightProperty = DependencyProperty.Register(nameof(SourceViewViewportHeight), typeof(double), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(default(double), SourceViewChangedCallback));
		public double SourceViewViewportHeight
		{
			get { return (double)GetValue(SourceViewViewportHeightProperty); }
			set { SetValue(SourceViewViewportHeightProperty, value); }
		}

		public static readonly DependencyProperty SourceViewViewportWidthProperty = DependencyProperty.Register(nameof(SourceViewViewportWidth), typeof(double), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(default(double), SourceViewChangedCallback));
		public double SourceViewViewportWidth
		{
			get { return (double)GetValue(SourceViewViewportWidthProperty); }
			set { SetValue(SourceViewViewportWidthProperty, value); }
		}

		/// <summary>
		/// Defaults to 1×1 rather than 0×0, so the divisions in SourceViewChangedCallback stay
		/// finite before a real cell size arrives.
		/// </summary>
		public static readonly DependencyProperty SourceViewNdAreaCellSizeProperty = DependencyProperty.Register(nameof(SourceViewNdAreaCellSize), typeof(Size), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(new Size(1,1), SourceViewChangedCallback));
		public Size SourceViewNdAreaCellSize
		{
			get { return (Size)GetValue(SourceViewNdAreaCellSizeProperty); }
			set { SetValue(SourceViewNdAreaCellSizeProperty, value); }
		}

		public static readonly DependencyProperty ImageContainerWidthProperty = DependencyProperty.Register(nameof(ImageContainerWidth), typeof(double), typeof(OverviewMoveViewportThumb), new FrameworkPropertyMetadata(default(double), SourceViewChangedCallback));
		public double ImageContainerWidth
		{
			get { return (double)GetValue(ImageContainerWidthProperty); }
			set { SetValue(ImageContainerWidthProperty, value); }
		}
		#endregion

		#region Event Methods and Handling

		private void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
		}

		private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// We get a viewModel to work on.
			if (this.DataContext is not OverviewViewModel viewModel) return;

			// We can't synchronize if there's no view to sync to
			if (viewModel.SourceViewViewModelToSynchronize == null) return;

			// We'll get needed actions points and change the DragDelta by movement
			var currentPoint = Mouse.GetPosition(mousePositionDeltaMeasuringCanvas);
			var delta = currentPoint.Subtract(currentActionPoint);

			// Advancing the reference point makes the next delta incremental; without it each
			// event would re-add the whole distance since the drag began.
			currentActionPoint = currentPoint;

			// We'll calculate the ScaleFactor between the actual picture size compared to the image used for the Overview
			var scaleFactor = ImageContainerWidth / viewModel.NdAreaBackgroundImageSource.Width;

			// We'll caluclate the new position on the target view by applying the current movement and converting to the proper Offset.
			viewModel.SourceViewViewModelToSynchronize.ScrollToHorizontalOffsetRequest = viewModel.SourceViewViewModelToSynchronize.HorizontalOffsetNdArea + (delta.X / viewModel.NdAreaCellSize.Width * SourceViewNdAreaCellSize.Width) / scaleFactor;
			// Dividing by scaleFactor and the overview cell size gives cells, and multiplying by
			// the source cell size gives source pixels; e.g. delta.X 6, overview cell width 4,
			// source cell width 20, scaleFactor 0.5 gives 6/4*20/0.5 = 60 added to
			// HorizontalOffsetNdArea. The thumb is not moved here, only by
			// SourceViewChangedCallback when the offsets change.
			viewModel.SourceViewViewModelToSynchronize.ScrollToVerticalOffsetRequest = viewModel.SourceViewViewModelToSynchronize.VerticalOffsetNdArea + (delta.Y / viewModel.NdAreaCellSize.Height * SourceViewNdAreaCellSize.Height) / scaleFactor;
		}

		private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			// Without a RasterViewViewModel the canvas and start point keep their previous values.
			if (DataContext is not RasterViewViewModel viewModel) return;

			// We'll need a reference for calculating the initial offset to reference the new points against
			this.mousePositionDeltaMeasuringCanvas = VisualTreeHelperExtended.GetAncestor(this, typeof(Canvas)) as Canvas;

			this.currentActionPoint = Mouse.GetPosition(this.mousePositionDeltaMeasuringCanvas);

			// Marking it handled stops DragStarted routing further up the tree.
			e.Handled = true;
		}

		#endregion

		/// <summary>
		/// Does nothing until the DataContext is an OverviewViewModel with a background image.
		/// </summary>
		private static void SourceViewChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not OverviewMoveViewportThumb thumb) return;

			// We can't synch without a vm
			if (thumb.DataContext is not OverviewViewModel viewModel) return;

			// We must not try to sync unsynced backgrounds
			if (viewModel.NdAreaBackgroundImageSource == null) return;

			var sourceViewHorizontalOffsetNdArea = 0.0;
			var sourceViewHorizontalOffsetNdAreaCount = 0.0;
			// When the panel is wider than the viewport, the thumb spans the viewport in cells and
			// starts at the offset in cells; otherwise it spans the whole panel at 0. E.g.
			// viewport 400, cell width 20, offset 200 gives 20 cells from cell 10. A NaN offset
			// counts as 0.
			if (thumb.SourceViewVirtualPanelSize.Width > thumb.SourceViewViewportWidth)
			{
				sourceViewHorizontalOffsetNdArea = thumb.SourceViewViewportWidth / thumb.SourceViewNdAreaCellSize.Width;
				if (!double.IsNaN(thumb.SourceViewHorizontalOffset)) sourceViewHorizontalOffsetNdAreaCount = thumb.SourceViewHorizontalOffset / thumb.SourceViewNdAreaCellSize.Width;
			}
			else
			{
				sourceViewHorizontalOffsetNdArea = thumb.SourceViewVirtualPanelSize.Width / thumb.SourceViewNdAreaCellSize.Width;
			}

			var sourceViewVerticalOffsetNdArea = 0.0;
			var sourceViewVerticalOffsetNdAreaCount = 0.0;
			if (thumb.SourceViewVirtualPanelSize.Height > thumb.SourceViewViewportHeight)
			{
				sourceViewVerticalOffsetNdArea = thumb.SourceViewViewportHeight / thumb.SourceViewNdAreaCellSize.Height;
				if (!double.IsNaN(thumb.SourceViewVerticalOffset)) sourceViewVerticalOffsetNdAreaCount = thumb.SourceViewVerticalOffset / thumb.SourceViewNdAreaCellSize.Height;
			}
			else
			{
				sourceViewVerticalOffsetNdArea = thumb.SourceViewVirtualPanelSize.Height / thumb.SourceViewNdAreaCellSize.Height;
			}

			// A zero cell size with a nonzero numerator yields infinity; the thumb then keeps its
			// last size and position.
			if (double.IsInfinity(sourceViewVerticalOffsetNdArea)
				|| double.IsInfinity(sourceViewVerticalOffsetNdAreaCount)
				|| double.IsInfinity(sourceViewHorizontalOffsetNdArea)
				|| double.IsInfinity(sourceViewHorizontalOffsetNdAreaCount))
			{
				return;
			}

			var scaleFactor = thumb.ImageContainerWidth / viewModel.NdAreaBackgroundImageSource.Width;

			// Continuing the example with overview cell width 4 and scaleFactor 0.5, the thumb is
			// 20*4*0.5 = 40 wide, at left 10*4*0.5 = 20.
			thumb.Width = sourceViewHorizontalOffsetNdArea * viewModel.NdAreaCellSize.Width * scaleFactor;
			thumb.Height = sourceViewVerticalOffsetNdArea * viewModel.NdAreaCellSize.Height * scaleFactor;
			Canvas.SetLeft(thumb, sourceViewHorizontalOffsetNdAreaCount * viewModel.NdAreaCellSize.Width * scaleFactor);
			Canvas.SetTop(thumb, sourceViewVerticalOffsetNdAreaCount * viewModel.NdAreaCellSize.Height * scaleFactor);
		}
	}
}
