namespace Phx.Components.Technic
{
	/// <summary>
	/// Byte-sized needle action, numbered 0 to 22 with no gaps.
	/// </summary>
	public enum SmdNeedleAction : byte
	{
		Undefined                 = 0,
		Not                       = 1,
		Float                     = 2,
		Stitch                    = 3,
		Tuck                      = 4,
		CastOff                   = 5,
		LoopSinking               = 6,
		/// <summary>
		/// Deliver and receive actions sit in adjacent pairs, deliver first: 7/8, 9/10, 12/13,
		/// 14/15 and 16/17.
		/// </summary>
		SplitStitch               = 7,
		ReceiveSplitStitch        = 8,
		DeliverFloat              = 9,
		ReceiveFloat              = 10,
		CastOffFloat              = 11,
		DeliverStandard           = 12,
		ReceiveStandard           = 13,
		DeliverAdditionalSame     = 14,
		ReceiveAdditionalSame     = 15,
		DeliverAdditionalCross    = 16,
		ReceiveAdditionalCross    = 17,
		/// <summary>
		/// Values 18 to 22 are the Nps variants.
		/// </summary>
		NpsTuck                   = 18,
		NpsLoopSinking            = 19,
		NpsTuckWithoutLoopSinking = 20,
		NpsStitch                 = 21,
		NpsCastOff                = 22,
	}
}
