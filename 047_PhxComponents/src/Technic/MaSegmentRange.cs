/*
 * Segment of a range, in the order start, repeat, second repeat, end. Undefined is zero.
 */
namespace Phx.Components.Technic
{
	public enum MaSegmentRange
	{
		Undefined    = 0,
		StartRange   = 1,
		RepeatRange  = 2,
		RepeatRange2 = 3,
		EndRange     = 4,
	}
}
