/*
 * Begin and end of a left and a right presser foot range, held as four integers.
 */
namespace Phx.Components.Technic
{
	public struct PresserFootRanges
	{
		public int LeftRangeBeginNic32;
		public int LeftRangeEndNic32;
		public int RightRangeBeginNic32;
		public int RightRangeEndNic32;
	}
}
