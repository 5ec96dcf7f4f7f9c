namespace Phx.Components.Technic
{
	/// <summary>
	/// Direction of entry into a shape, left or right. Undefined is zero.
	/// </summary>
	public enum ShapeEntryDirection
	{
		Undefined = 0,
		ToLeft    = 1,
		ToRight   = 2,
	}
}
