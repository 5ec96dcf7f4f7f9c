namespace Phx.Components.Technic
{
	/// <summary>
	/// Beds compared for a racking difference, numbered 0 to 3.
	/// </summary>
	public enum RackingDiffAmong
	{
		BackFront    = 0,
		BackAuxFront = 1,
		FrontAuxBack = 2,
		DiffCounts   = 3,
	}
}
