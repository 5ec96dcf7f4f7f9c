/*
 * Converts a vector into a point with the same X and Y.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using System.Windows;

internal static class VectorExtensions
{
	internal static Point ToPoint(this Vector vector)
	{
		return new Point(vector.X, vector.Y);
	}
}
