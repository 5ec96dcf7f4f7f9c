namespace Phx.Components.Technic
{
	/// <summary>
	/// Target of a yarn carrier move: a needle position, out of the clamp, or to the clamp.
	/// </summary>
	public enum YcMoveMentType
	{
		ToNeedlePosition = 0,
		OutOfClamp       = 1,
		ToClamp          = 2,
	}
}
