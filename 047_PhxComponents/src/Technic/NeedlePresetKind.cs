/*
 * Internal, byte-sized kind of needle preset, numbered 0 to 2.
 */
namespace Phx.Components.Technic
{
	internal enum NeedlePresetKind : byte
	{
		ShortCarriageWay             = 0,
		ExtendedCarriageWayForPreset = 1,
		FreeSystemInFollowingStroke  = 2,
	}
}
