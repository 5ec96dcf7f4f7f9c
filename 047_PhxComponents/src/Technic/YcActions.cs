namespace Phx.Components.Technic
{
	/// <summary>
	/// What a yarn carrier does: knit, inlay, park or swivel. Knitting is zero.
	/// </summary>
	public enum YcActions
	{
		Knitting    = 0,
		InlayThread = 1,
		Parking     = 2,
		Swiveled    = 3,
	}
}
