/*
 * Rotates the ancestor ResizeRotateControl while this thumb is dragged. Drag start finds the
 * nearest Canvas and ResizeRotateControl ancestors and stores the control's center, the
 * center-to-mouse start vector and the current rotation angle in fields. Each drag delta reads
 * those fields. If the active NdArea drawing tool is a rotate or rotate-selection tool, its view
 * model is flagged as rotating for the length of the drag and shown in the drawing tool info
 * popup. The popup follows the mouse and is closed when the drag ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Media;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl
{
	public class RotateThumb : Thumb
	{
		#region Constructors

		public RotateThumb()
		{
			DragDelta += OnDragDelta;
			DragStarted += OnDragStarted;
			DragCompleted += OnDragCompleted;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Set on drag start and read by every drag delta.
		/// </summary>
		Point centerPoint;
		double initialAngle;
		Canvas mousePositionDeltaMeasuringCanvas;
		ResizeRotateControl resizeRotateControl;
		RotateTransform rotateTransform;
		Vector startVector;

		#endregion

		#region Event Handler

		/// <summary>
		/// Clears the rotating flag on whichever rotate tool is active when the drag ends, and
		/// closes the info popup.
		/// </summary>
		void OnDragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (DataContext is DrawingViewViewModelBase viewModelBase)
			{
				if (viewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolRotate rotateTool)
				{
					rotateTool.DrawingBusinessNdAreaRotateViewModel.IsRotationActive = false;
				}
				else
				{
					if (viewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolRotateSelection rotateSelectionTool)
					{
						rotateSelectionTool.DrawingBusinessRotateSelectionViewModel.IsRotationActive = false;
					}
				}

				DrawingToolInfoPopupController.Close();
			}
		}

		void OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			// Without a ResizeRotateControl found at drag start, deltas change nothing.
			if (resizeRotateControl == null)
			{
				return;
			}

			var currentPoint = Mouse.GetPosition(mousePositionDeltaMeasuringCanvas);
			// Measured from the mouse to the center in the same way as the start vector, so the
			// angle between the two vectors is the rotation so far. Vector.AngleBetween gives
			// signed degrees. For example, a start vector (10,0), a current vector (0,10) and a
			// start angle of 30 give an angle of 120.
			var deltaVector = Point.Subtract(centerPoint, currentPoint);
			var angle = Vector.AngleBetween(startVector, deltaVector);
			// Nothing is rotated and the popup stays put unless the render transform is a
			// RotateTransform.
			if (resizeRotateControl.RenderTransform is RotateTransform rotateTransform)
			{
				rotateTransform.Angle = initialAngle + angle;
				// The canvas point is converted to screen coordinates to place the popup window.
				DrawingToolInfoPopupController.SetWindowPosition(mousePositionDeltaMeasuringCanvas.PointToScreen(currentPoint));
			}
		}

		void OnDragStarted(object sender, DragStartedEventArgs e)
		{
			if (DataContext is not DrawingViewViewModelBase viewModelBase)
			{
				return;
			}

			mousePositionDeltaMeasuringCanvas = VisualTreeHelperExtended.GetAncestor(this, typeof(Canvas)) as Canvas;
			resizeRotateControl = VisualTreeHelperExtended.GetAncestor(this, typeof(ResizeRotateControl)) as ResizeRotateControl;
			if (resizeRotateControl == null)
			{
				return;
			}

			var startPoint = Mouse.GetPosition(this.mousePositionDeltaMeasuringCanvas);
			// The control's midpoint in its own coordinates, translated into canvas coordinates so
			// that it matches the mouse positions.
			centerPoint = resizeRotateControl.TranslatePoint(new Point(resizeRotateControl.ActualWidth / 2, resizeRotateControl.ActualHeight / 2), this.mousePositionDeltaMeasuringCanvas);
			startVector = Point.Subtract(centerPoint, startPoint);
			rotateTransform = resizeRotateControl.RenderTransform as RotateTransform;
			// With no RotateTransform, rotation starts from 0 degrees.
			initialAngle = rotateTransform?.Angle ?? 0;

			if (viewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolRotate rotateTool)
			{
				rotateTool.DrawingBusinessNdAreaRotateViewModel.IsRotationActive = true;
				DrawingToolInfoPopupController.Show(rotateTool.DrawingBusinessNdAreaRotateViewModel);
			}
			else
			{
				if (viewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolRotateSelection rotateSelectionTool)
				{
					rotateSelectionTool.DrawingBusinessRotateSelectionViewModel.IsRotationActive = true;
					DrawingToolInfoPopupController.Show(rotateSelectionTool.DrawingBusinessRotateSelectionViewModel);
				}
			}

			// Reached only when the data context is the drawing view model and a
			// ResizeRotateControl was found.
			e.Handled = true;
		}

		#endregion
	}
}
