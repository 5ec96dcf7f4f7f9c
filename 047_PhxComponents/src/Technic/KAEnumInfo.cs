/*
 * Byte flags for a side, a Start/Repeat/End segment and a Before/With/After position. After takes
 * the last of the eight bits.
 */
namespace Phx.Components.Technic
{
	[System.FlagsAttribute]
	public enum KAEnumInfo : byte
	{
		Undefined = 0,
		LeftSide  = 1,
		RightSide = 2,
		Start     = 4,
		Repeat    = 8,
		End       = 16,
		Before    = 32,
		With      = 64,
		After     = 128,
	}
}
