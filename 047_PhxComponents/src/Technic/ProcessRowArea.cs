namespace Phx.Components.Technic
{
	/// <summary>
	/// Byte-sized choice of row area. Zero covers both left and right.
	/// </summary>
	internal enum ProcessRowArea : byte
	{
		LeftAndRightArear = 0,
		LeftArea          = 1,
		RightArea         = 2,
	}
}
