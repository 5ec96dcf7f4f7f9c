namespace Phx.Components.Technic
{
	/// <summary>
	/// Undefined is 0. The two racking kinds are separate bits and can be combined.
	/// </summary>
	[System.FlagsAttribute]
	public enum KnittingInRacking
	{
		Undefined     = 0,
		VJAnVRacking  = 1,
		VJA0Racking   = 2,
		/// <summary>
		/// The row's knitting-in-racking control data is set (IControlDataKnittingInRacking.IsVjaV:
		/// v-bed knitting over racking starts with triple step and needle out).
		/// </summary>
		IsVjaV        = 4,
	}
}
