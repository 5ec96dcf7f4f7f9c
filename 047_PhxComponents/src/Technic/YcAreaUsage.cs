namespace Phx.Components.Technic
{
	/// <summary>
	/// Internal flags for the sources of a yarn carrier's area usage, one bit per source, with no
	/// zero member.
	/// </summary>
	[System.FlagsAttribute]
	internal enum YcAreaUsage
	{
		InPattern                          = 1,
		FromUsedFlagChecker                = 2,
		FromYcTableIsFromSintralFunction   = 4,
		FromYcTableIsForceUseForMachine    = 8,
		FromWarpYc                         = 16,
	}
}
