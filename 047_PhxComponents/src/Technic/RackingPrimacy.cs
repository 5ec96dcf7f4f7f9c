namespace Phx.Components.Technic
{
	/// <summary>
	/// Flags for racking order, made of a left/right pair and a small/big pair. There is no zero
	/// member.
	/// </summary>
	[System.FlagsAttribute]
	public enum RackingPrimacy
	{
		LeftBeforeRight = 1,
		RightBeforeLeft = 2,
		SmallBeforeBig  = 4,
		BigBeforeSmall  = 8,
	}
}
