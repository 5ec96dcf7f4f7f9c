namespace Phx.Components.Technic
{
	/// <summary>
	/// Alignment to apply to a state. None is zero, followed by shape symbols and left/right pairs.
	/// </summary>
	public enum StateAlignmentType
	{
		None             = 0,
		ShapeSymbols     = 1,
		ColorsToRight    = 2,
		ColorsToLeft     = 3,
		SelectionToRight = 4,
		SelectionToLeft  = 5,
	}
}
