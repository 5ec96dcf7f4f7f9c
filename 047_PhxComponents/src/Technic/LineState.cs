/*
 * Byte flags for a line. The action bits sit in the low three bits, and the reference markers in
 * bits 64 and 128.
 */
namespace Phx.Components.Technic
{
	[System.FlagsAttribute]
	public enum LineState : byte
	{
		Undefined          = 0,
		Knit               = 1,
		Transfer           = 2,
		CastOffLoopSinking = 4,
		LineRowOverwriteRef = 64,
		LineReference      = 128,
	}
}
