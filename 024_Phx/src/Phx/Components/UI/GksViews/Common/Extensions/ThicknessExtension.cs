/*
 * Converts WPF Thickness values to sizes and points, and scales them.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using System.Windows;

internal static class ThicknessExtension
{
	internal static Size ToSize(this Thickness source)
	{
		// Opposite sides add up: Thickness(1, 2, 3, 4) gives Size(4, 6).
		double width = source.Left + source.Right;
		double height = source.Top + source.Bottom;
		return new Size(width, height);
	}

	internal static Point ToPoint(this Thickness source)
	{
		return new Point(source.Left, source.Top);
	}

	internal static Thickness Divide(this Thickness source, double divisor)
	{
		// A zero divisor yields a zero thickness instead of sides that are infinite or NaN.
		if (divisor.Equals(0.0))
		{
			return default(Thickness);
		}
		double left = source.Left / divisor;
		double top = source.Top / divisor;
		double right = source.Right / divisor;
		double bottom = source.Bottom / divisor;
		return new Thickness(left, top, right, bottom);
	}

	internal static Thickness Multiply(this Thickness source, double multiplicator)
	{
		// A zero factor short-cuts to a zero thickness, the same result the products would give.
		if (multiplicator.Equals(0.0))
		{
			return default(Thickness);
		}
		double left = source.Left * multiplicator;
		double top = source.Top * multiplicator;
		double right = source.Right * multiplicator;
		double bottom = source.Bottom * multiplicator;
		return new Thickness(left, top, right, bottom);
	}
}
