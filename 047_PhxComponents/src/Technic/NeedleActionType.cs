/*
 * Flags for needle action kinds. Bits 1, 2 and 4 have the same values as the action flags of
 * LineState.
 */
namespace Phx.Components.Technic
{
	[System.FlagsAttribute]
	public enum NeedleActionType
	{
		NaNotType                = 0,
		NaKnitType               = 1,
		NaTransferType           = 2,
		NaCastOffLoopSinkingType = 4,
		NaDontCareType           = 8,
	}
}
