namespace Phx.Components.Technic
{
	/// <summary>
	/// Byte-sized needle bed. Each Right bed is its left counterpart plus 4, and Undefined is 8.
	/// </summary>
	public enum SmdNeedleBeds : byte
	{
		Front         = 0,
		Rear          = 1,
		AuxFront      = 2,
		AuxRear       = 3,
		FrontRight    = 4,
		RearRight     = 5,
		AuxFrontRight = 6,
		AuxRearRight  = 7,
		Undefined     = 8,
	}
}
