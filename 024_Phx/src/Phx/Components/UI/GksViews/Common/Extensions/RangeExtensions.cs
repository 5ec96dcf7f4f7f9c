/*
 * IsInRange is true when target is at most source: 5.IsInRange(3) is true and 3.IsInRange(5) is
 * false.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

public static class RangeExtensions
{
	public static bool IsInRange(this int source, int target)
	{
		return target <= source;
	}

	public static bool IsInRange(this double source, double target)
	{
		return target <= source;
	}
}
