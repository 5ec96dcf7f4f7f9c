/*
 * Small helpers for lists of points and sizes, and for appending one item to a sequence.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using System.Collections.Generic;
using System.Linq;
using System.Windows;

public static class IEnumerableExtensions
{
	public static Point MinXMaxY(this IList<Point> points)
	{
		if (points == null)
		{
			return default(Point);
		}
		// A null list gives (0, 0), while an empty list throws from Min. Points (1, 5) and (3, 2)
		// give (1, 5) here and (3, 2) in MaxXMinY.
		return new Point(points.Min((Point item) => item.X), points.Max((Point item) => item.Y));
	}

	public static Point MaxXMinY(this IList<Point> points)
	{
		if (points == null)
		{
			return default(Point);
		}
		return new Point(points.Max((Point item) => item.X), points.Min((Point item) => item.Y));
	}

	public static Size MaxWidthHeight(this IList<Size> enumeration)
	{
		if (enumeration == null || !enumeration.Any())
		{
			return default(Size);
		}
		// Maxima are taken per axis, so sizes 2×9 and 5×1 give 5×9.
		return new Size(enumeration.Max((Size item) => item.Width), enumeration.Max((Size item) => item.Height));
	}

	/// <summary>
	/// Lazily yields all the items, then the extra item.
	/// </summary>
	public static IEnumerable<T> Concat<T>(this IEnumerable<T> items, T item)
	{
		foreach (T item2 in items)
		{
			yield return item2;
		}
		yield return item;
	}
}
