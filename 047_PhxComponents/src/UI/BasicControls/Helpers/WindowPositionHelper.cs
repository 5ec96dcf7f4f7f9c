namespace Phx.Components.UI.BasicControls.Helpers
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Placement of windows on the screen.
	/// </summary>
	public static class WindowPositionHelper
	{
		/// <summary>
		/// Moves the window into the virtual screen, keeping its size. Bottom and right edges are
		/// pulled in first, then top and left are clamped, so the top-left corner wins when the
		/// window does not fit.
		/// </summary>
		public static void MoveIntoView(Window window)
		{
			if (window.Top + window.Height > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
			{
				window.Top = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - window.Height;
			}

			if (window.Left + window.Width > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
			{
				window.Left = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - window.Width;
			}

			if (window.Top < SystemParameters.VirtualScreenTop)
			{
				window.Top = SystemParameters.VirtualScreenTop;
			}

			if (window.Left < SystemParameters.VirtualScreenLeft)
			{
				window.Left = SystemParameters.VirtualScreenLeft;
			}
		}
		/// <summary>
		/// Moves the window into the given area (screen units of the window, i.e. device
		/// independent), keeping its size; the top-left corner wins when it does not fit.
		/// </summary>
		public static void MoveIntoView(Window window, Rect area)
		{
			if (window.Top + window.ActualHeight > area.Bottom)
			{
				window.Top = area.Bottom - window.ActualHeight;
			}

			if (window.Left + window.ActualWidth > area.Right)
			{
				window.Left = area.Right - window.ActualWidth;
			}

			if (window.Top < area.Top)
			{
				window.Top = area.Top;
			}

			if (window.Left < area.Left)
			{
				window.Left = area.Left;
			}
		}

		/// <summary>
		/// The mouse position in screen (device) pixels.
		/// </summary>
		public static Point GetMousePositionInScreenCoordinate(Visual visual)
		{
			return visual.PointToScreen(Mouse.GetPosition(visual as IInputElement));
		}

		/// <summary>
		/// A point in screen (device) pixels in the device independent units that window positions
		/// take.
		/// </summary>
		public static Point TransformScreenCoordinateToVisualCoordinate(Visual visual, Point screenPoint)
		{
			var source = PresentationSource.FromVisual(visual);
			return source?.CompositionTarget != null ? source.CompositionTarget.TransformFromDevice.Transform(screenPoint) : screenPoint;
		}

		/// <summary>
		/// The working area of the screen that holds the point (screen pixels), in device
		/// independent units.
		/// </summary>
		public static Rect GetScreenSizeToPoint(Visual visual, Point screenPoint)
		{
			var workingArea = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y)).WorkingArea;
			var topLeft = TransformScreenCoordinateToVisualCoordinate(visual, new Point(workingArea.Left, workingArea.Top));
			var bottomRight = TransformScreenCoordinateToVisualCoordinate(visual, new Point(workingArea.Right, workingArea.Bottom));
			return new Rect(topLeft, bottomRight);
		}

		/// <summary>
		/// The position at which a window of the given size, placed at position, lies wholly in the
		/// virtual screen (the top-left corner wins when it does not fit).
		/// </summary>
		public static Point FitWindowIntoScreen(Point position, Size size)
		{
			var x = Math.Min(position.X, SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - size.Width);
			var y = Math.Min(position.Y, SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - size.Height);
			return new Point(Math.Max(x, SystemParameters.VirtualScreenLeft), Math.Max(y, SystemParameters.VirtualScreenTop));
		}
	}
}
