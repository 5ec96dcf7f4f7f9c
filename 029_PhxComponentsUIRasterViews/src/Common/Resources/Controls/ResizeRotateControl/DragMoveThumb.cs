/*
 * A Thumb that turns mouse drags into moves of the active NdArea drawing tool's hit spans and
 * graspers, measured in the view model's unvalidated virtual row/column positions. DragStarted
 * finds the ancestor Canvas and ResizeRotateControl, seeds each tool's last actioned position and
 * the drag start, sets the drag-move flag and shows the info popup. Each DragDelta moves the area
 * by the change since the last actioned position, then advances that position; it also stores the
 * total offset from the start and moves the popup to the mouse. DragCompleted clears the flags and
 * closes the popup.
 */
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Extensions.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl
{
	public class DragMoveThumb : Thumb
	{
		private Point              startPoint;
		/// <summary>
		/// Nearest ancestor Canvas, found at drag start; mouse points are read relative to it and
		/// converted to screen coordinates for the popup.
		/// </summary>
		private Canvas?            mousePositionDeltaMeasuringCanvas;
		/// <summary>
		/// Nearest ancestor ResizeRotateControl; while it is null, DragDelta does nothing.
		/// </summary>
		private ResizeRotateControl? resizeRotateControl;
		/// <summary>
		/// Unvalidated virtual row/column position at drag start; DragDelta measures the total drag
		/// offset against it.
		/// </summary>
		private Position<int>      startPositionRowColumnIndex;

		public DragMoveThumb()
		{
			DragDelta += MoveThumb_DragDelta;
			DragStarted += MoveThumb_DragStarted;
			DragCompleted += MoveThumb_DragCompleted;
		}

		/// <summary>
		/// Always clears the flag on the shared Rotate tool's view model, and also on the active
		/// tool's own view model when it is one of the four handled types. The popup is closed even
		/// when DataContext is not a drawing view model.
		/// </summary>
		private void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (DataContext is DrawingViewViewModelBase drawingViewViewModel)
			{
				drawingViewViewModel.DrawingToolsControllerViewModel.DrawingToolRotate.DrawingBusinessNdAreaRotateViewModel.IsDragMoveActive = false;
				switch (drawingViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea)
				{
					case DrawingToolRotate drawingToolRotate:
						drawingToolRotate.DrawingBusinessNdAreaRotateViewModel.IsDragMoveActive = false;
						break;

					case DrawingToolRotateSelection drawingToolRotateSelection:
						drawingToolRotateSelection.DrawingBusinessRotateSelectionViewModel.IsDragMoveActive = false;
						break;

					case DrawingToolScale drawingToolScale:
						drawingToolScale.DrawingBusinessScaleViewModel.IsDragMoveActive = false;
						break;

					case DrawingToolScaleSelection drawingToolScaleSelection:
						drawingToolScaleSelection.DrawingBusinessScaleSelectionViewModel.IsDragMoveActive = false;
						break;
				}
			}
			DrawingToolInfoPopupController.Close();
		}

		/// <summary>
		/// Example: last actioned (10,5), mouse now (12,4) gives a move of (2,-1), and (12,4)
		/// becomes the new last position. With a start of (8,5), the indicator offset is (4,-1).
		/// </summary>
		private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			if (resizeRotateControl is null) return;
			if (DataContext is not DrawingViewViewModelBase drawingViewViewModel) return;

			#region Calculation of thumb position delta

			var mousePosition                  = Mouse.GetPosition(mousePositionDeltaMeasuringCanvas);
			var drawingToolNdAreaBase          = drawingViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;
			var currentMousePositionAsVirtualRowColumnIndex_NotValidated = drawingViewViewModel.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

			// With no active NdArea tool, nothing moves, but the popup still follows the mouse.
			if (drawingToolNdAreaBase is not null)
			{
				var moveOffsetInRowColumns = currentMousePositionAsVirtualRowColumnIndex_NotValidated.Subtract(drawingToolNdAreaBase.DrawingToolLastActionedMousePositionRowColumnIndex);
				drawingToolNdAreaBase.DrawingBusinessNdAreaViewModel.MoveHitSpansAndGraspers(moveOffsetInRowColumns.X, moveOffsetInRowColumns.Y);
				// Advancing the reference point makes each event move only by the change since the
				// last one. Without it, the cumulative offset would be applied again on every
				// event.
				drawingToolNdAreaBase.DrawingToolLastActionedMousePositionRowColumnIndex = currentMousePositionAsVirtualRowColumnIndex_NotValidated;

				// Set drag offset for polygon dashed movement indicator
				var dragOffsetInRowColumns = currentMousePositionAsVirtualRowColumnIndex_NotValidated.Subtract(startPositionRowColumnIndex);
				drawingToolNdAreaBase.DrawingBusinessNdAreaViewModel.DrawingDragOffsetInRowColumns = dragOffsetInRowColumns;
			}

			#endregion

			DrawingToolInfoPopupController.SetWindowPosition(mousePositionDeltaMeasuringCanvas!.PointToScreen(mousePosition));
		}

		private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			// Without a drawing view model, the canvas, the control and the start state are not
			// refreshed for this drag.
			if (DataContext is not DrawingViewViewModelBase drawingViewViewModel) return;
			mousePositionDeltaMeasuringCanvas = this.GetAncestor(typeof(Canvas)) as Canvas;
			resizeRotateControl                      = this.GetAncestor(typeof(ResizeRotateControl)) as ResizeRotateControl;
			// Without a ResizeRotateControl ancestor, the drag is left unhandled and later deltas
			// are ignored.
			if (resizeRotateControl is null)         return;

			startPoint = Mouse.GetPosition(mousePositionDeltaMeasuringCanvas);

			// Init ActualMousePositionAsVirtualRowColumnIndex without validation
			drawingViewViewModel.DrawingToolsControllerViewModel.DrawingToolRotate.DrawingToolLastActionedMousePositionRowColumnIndex         = drawingViewViewModel.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
			drawingViewViewModel.DrawingToolsControllerViewModel.DrawingToolRotateSelection.DrawingToolLastActionedMousePositionRowColumnIndex   = drawingViewViewModel.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
			drawingViewViewModel.DrawingToolsControllerViewModel.DrawingToolScale.DrawingToolLastActionedMousePositionRowColumnIndex          = drawingViewViewModel.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
			drawingViewViewModel.DrawingToolsControllerViewModel.DrawingToolScaleSelection.DrawingToolLastActionedMousePositionRowColumnIndex  = drawingViewViewModel.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

			// Set drag start position for polygon dashed movement indicator
			startPositionRowColumnIndex = drawingViewViewModel.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;

			// Only these four tool types get the offset reset, the drag-move flag and the popup.
			switch (drawingViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea)
			{
				case DrawingToolRotate:
				case DrawingToolRotateSelection:
				case DrawingToolScale:
				case DrawingToolScaleSelection:
					{
						var drawingBusinessNdAreaViewModel = drawingViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea!.DrawingBusinessNdAreaViewModel!;
						// Resetting to default starts the dashed indicator at zero rather than at
						// the previous drag's offset.
						drawingBusinessNdAreaViewModel.DrawingDragOffsetInRowColumns = default;
						drawingBusinessNdAreaViewModel.IsDragMoveActive              = true;
						DrawingToolInfoPopupController.Show(drawingBusinessNdAreaViewModel);
					}
					break;
			}

			e.Handled = true;
		}
	}
}
