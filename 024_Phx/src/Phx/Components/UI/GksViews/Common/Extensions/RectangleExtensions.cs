/*
 * Helpers for moving a rectangle inside a valid area.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using Phx.Extensions.UI;
using System.Windows;

internal static class RectangleExtensions
{
	/// <summary>
	/// Zeroes each delta component that points past a border the rectangle already touches or
	/// crosses, while movement away from that border is kept. With Left 0, a valid Left of 0 and
	/// delta (-4, 3), the result is (0, 3).
	/// </summary>
	internal static Point CalclucateMoveDelta(this Rect rect, Rect validArea, Point currentDelta)
	{
		double x = currentDelta.X;
		double y = currentDelta.Y;
		if (rect.Left <= validArea.Left && currentDelta.X < 0.0)
		{
			x = 0.0;
		}
		if (rect.Top <= validArea.Top && currentDelta.Y < 0.0)
		{
			y = 0.0;
		}
		if (rect.Right >= validArea.Right && currentDelta.X > 0.0)
		{
			x = 0.0;
		}
		if (rect.Bottom >= validArea.Bottom && currentDelta.Y > 0.0)
		{
			y = 0.0;
		}
		return new Point(x, y);
	}

	internal static Rect Move(this Rect rect, Point deltaMovement)
	{
		// Shifts the location by the delta and keeps the size.
		return new Rect(rect.Location.Addition(deltaMovement), rect.Size);
	}
}
