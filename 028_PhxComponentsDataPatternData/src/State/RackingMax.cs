namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Off is 0, so a default or zeroed value means no maximum racking.
/// </summary>
[EnumNativeExport]
public enum RackingMax
{
	Off = 0,
	LMax = 1,
	RMax = 2,
	NoInstruction = Off,
	Left = LMax,
	Right = RMax,
	VlMax = LMax,
	VrMax = RMax,
	/// <summary>The reset value of the additional rear racking instruction.</summary>
	Max1,
}
