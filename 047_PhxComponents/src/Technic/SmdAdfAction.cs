namespace Phx.Components.Technic
{
	/// <summary>
	/// Byte flags for an ADF action: autark, direction bits and correction. NoAction is zero.
	/// </summary>
	[System.FlagsAttribute]
	public enum SmdAdfAction : byte
	{
		NoAction             = 0,
		Autark               = 1,
		DirectionRightToLeft = 2,
		DirectionLeftToRight = 4,
		DirectionReverse     = 8,
		WithCorrection       = 16,
	}
}
