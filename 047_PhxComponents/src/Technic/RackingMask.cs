namespace Phx.Components.Technic
{
	/// <summary>
	/// Flags for normal, half and transfer racking. Undefined is zero.
	/// </summary>
	[System.FlagsAttribute]
	public enum RackingMask
	{
		Undefined       = 0,
		NormalRacking   = 1,
		HalfRacking     = 2,
		TransferRacking = 4,
	}
}
