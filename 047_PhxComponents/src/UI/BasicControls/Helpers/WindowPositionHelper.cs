namespace Phx.Components.UI.BasicControls.Helpers
{
	using System.Windows;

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
	}
}
