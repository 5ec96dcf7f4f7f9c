/*
 * Lets the user rotate a MixedItemBorder on its Canvas by dragging this thumb. DragStarted finds
 * the border through the thumb's data context, along with its ancestor Canvas and its rotation
 * centre, and records the start vector and angle in fields. DragDelta turns mouse movement into
 * rotation in whole degrees and moves the drawing tool info window with the cursor. DragCompleted
 * commits the angle to the view model inside a transaction and closes the info window. The fields
 * carry state from one handler to the next, so the later handlers rely on DragStarted having run
 * first.
 */
namespace Phx.Components.UI.GksViews.Common.FrameworkElements;

using ActiproSoftware.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Win32Helper;
using Phx.Components.UI.GksViews.Common.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

public class RotateThumb : Thumb
{
	private Canvas canvas;

	private Point centerPoint;

	private MixedItemBorder mixedItemBorder;

	/// <summary>
	/// Rotation angle of the border when the drag began; each delta is added to this value, not to
	/// the current angle.
	/// </summary>
	private double initialAngle;

	private RotateTransform rotateTransform;

	private Vector startVector;

	public RotateThumb()
	{
		this.DragDelta += new DragDeltaEventHandler(this.RotateThumb_DragDelta);
		this.DragStarted += new DragStartedEventHandler(this.RotateThumb_DragStarted);
		this.DragCompleted += new DragCompletedEventHandler(this.RotateThumb_DragCompleted);
	}

	private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
	{
		this.mixedItemBorder = base.DataContext as MixedItemBorder;
		ResizeRotateViewModelBase resizeRotateViewModelBase = (this.mixedItemBorder as FrameworkElement)?.DataContext as ResizeRotateViewModelBase;
		if (resizeRotateViewModelBase == null)
		{
			return;
		}
		DrawingToolInfoController.Show(resizeRotateViewModelBase);
		if (this.mixedItemBorder != null)
		{
			this.canvas = VisualTreeHelperExtended.GetAncestor(this.mixedItemBorder, typeof(Canvas)) as Canvas;
			if (this.canvas != null)
			{
				// The centre is the render transform origin scaled to the border's actual size, in
				// canvas coordinates. An origin of (0.5, 0.5) on a border 100 wide and 60 high is
				// its local point (50, 30).
				this.centerPoint = this.mixedItemBorder.TranslatePoint(new Point(this.mixedItemBorder.ActualWidth * this.mixedItemBorder.RenderTransformOrigin.X, this.mixedItemBorder.ActualHeight * this.mixedItemBorder.RenderTransformOrigin.Y), this.canvas);
				Point position = Mouse.GetPosition(this.canvas);
				this.startVector = Point.Subtract(position, this.centerPoint);
				// Resets CurrentAngle to NegatedAngle before any movement; DragDelta subtracts the
				// rotation from the same value.
				resizeRotateViewModelBase.CurrentAngle = resizeRotateViewModelBase.NegatedAngle;
				this.rotateTransform = this.mixedItemBorder.RenderTransform as RotateTransform;
				if (this.rotateTransform == null)
				{
					// Ensures DragDelta finds a RotateTransform to change; a border with another
					// transform, or none, starts at 0 degrees.
					this.mixedItemBorder.RenderTransform = new RotateTransform(0.0);
					this.initialAngle = 0.0;
				}
				else
				{
					this.initialAngle = this.rotateTransform.Angle;
				}
			}
		}
	}

	private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
	{
		if (this.mixedItemBorder != null && this.canvas != null)
		{
			Vector vector = Point.Subtract(Mouse.GetPosition(this.canvas), this.centerPoint);
			// Signed angle in degrees, between -180 and 180, from the start vector to the current
			// mouse vector.
			double num = Vector.AngleBetween(this.startVector, vector);
			RotateTransform rotateTransform = this.mixedItemBorder.RenderTransform as RotateTransform;
			if (rotateTransform != null)
			{
				ResizeRotateViewModelBase resizeRotateViewModelBase = this.mixedItemBorder.DataContext as ResizeRotateViewModelBase;
				if (resizeRotateViewModelBase == null)
				{
					return;
				}
				PresentationSource presentationSource = PresentationSource.FromVisual(this.canvas);
				Win32User32.POINT lpPoint;
				if (!Win32User32.GetCursorPos(out lpPoint) || presentationSource == null)
				{
					return;
				}
				Point windowPosition = default(Point);
				if (presentationSource.CompositionTarget != null)
				{
					// GetCursorPos gives device pixels, and dividing by the device transform scale
					// converts them to device-independent units. At 150 percent scaling (M11 =
					// 1.5), an x of 300 becomes 200.
					windowPosition.X = (double)lpPoint.X / presentationSource.CompositionTarget.TransformToDevice.M11;
					windowPosition.Y = (double)lpPoint.Y / presentationSource.CompositionTarget.TransformToDevice.M22;
					DrawingToolInfoController.SetWindowPosition(windowPosition);
				}
				// Math.Round uses banker's rounding: with an initial angle of 30, a measured 44.6
				// degrees gives 75, while 44.5 rounds down to 44.
				rotateTransform.Angle = this.initialAngle + Math.Round(num, 0);
				resizeRotateViewModelBase.CurrentAngle = resizeRotateViewModelBase.NegatedAngle - rotateTransform.Angle;
			}
			this.mixedItemBorder.InvalidateMeasure();
		}
	}

	private void RotateThumb_DragCompleted(object sender, DragCompletedEventArgs e)
	{
		if (this.mixedItemBorder != null && this.canvas != null)
		{
			ResizeRotateViewModelBase resizeRotateViewModelBase = this.mixedItemBorder.DataContext as ResizeRotateViewModelBase;
			if (resizeRotateViewModelBase == null)
			{
				return;
			}
			RotateTransform rotateTransform = this.mixedItemBorder.RenderTransform as RotateTransform;
			if (rotateTransform != null)
			{
				using (new TransactionUnit(TransactionId.RotateItem, true, default(Guid)))
				{
					resizeRotateViewModelBase.RotationCompleted(rotateTransform.Angle);
					if (resizeRotateViewModelBase is GksFabricPieceViewModel)
					{
						// After RotationCompleted has received the angle, fabric pieces get their
						// render rotation reset to 0.
						rotateTransform.Angle = 0.0;
					}
				}
			}
		}
		// Also reached when no border or canvas was found; only a missing view model returns
		// before this line.
		DrawingToolInfoController.Close();
	}
}
