namespace Phx.Components.Technic
{
	/// <summary>
	/// Kinds of link between spans, numbered 1 to 14, with no zero member.
	/// </summary>
	public enum SpanLinkType
	{
		connectNextLeftNormal                    = 1,
		connectNextLeftInsideConnectionModule    = 2,
		connectNextLeftEnteringConnectionModule  = 3,
		connectNextLeftLeavingConnectionModule   = 4,
		/// <summary>
		/// Right links 5 to 8 repeat left links 1 to 4 in the same order, so each right value is
		/// its left value plus 4.
		/// </summary>
		connectNextRightNormal                   = 5,
		connectNextRightInsideConnectionModule   = 6,
		connectNextRightEnteringConnectionModule = 7,
		connectNextRightLeavingConnectionModule  = 8,
		/// <summary>
		/// From 9 on, left and right alternate, with left on the odd value.
		/// </summary>
		knitOutToTheLeft                         = 9,
		knitOutToTheRight                        = 10,
		knitInFromTheLeft                        = 11,
		knitInFromTheRight                       = 12,
		connectNextYarnAreaLeft                  = 13,
		connectNextYarnAreaRight                 = 14,
	}
}
