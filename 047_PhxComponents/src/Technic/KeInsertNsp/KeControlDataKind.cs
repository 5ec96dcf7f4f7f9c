namespace Phx.Components.Technic.KeInsertNsp
{
	/// <summary>
	/// Each member is a single bit, so kinds are combined with | and tested with HasFlag or a mask.
	/// The underlying type is long because members run up to bit 56 (0x100000000000000), which is
	/// past the 32 bits an int holds. None is 0 and means no kind is selected.
	/// </summary>
	[System.FlagsAttribute]
	public enum KeControlDataKind : long
	{
		/// <summary>Inplicit most primary enumeration value constant to avoid NOT NULL referencing issues </summary>
		None                                 = 0L,
		/// <summary>(KE) Jacquard number. </summary>
		JacquardNumber                       = 0x000000001L,
		/// <summary>(KE) Stroke. </summary>
		Stroke                               = 0x000000002L,
		/// <summary>(KE) Carriage direction </summary>
		CarriageDirection                    = 0x000000004L,
		/// <summary>(KE) Knitting system</summary>
		KnittingSystem                       = 0x000000008L,
		/// <summary>(KE) Take Down Main</summary>
		TakeDownMain                         = 0x000000010L,
		/// <summary>(KE) Take Down Main Open</summary>
		TakeDownMainOpen                     = 0x000000020L,
		/// <summary>(KE) Take Down Auxiliary</summary>
		TakeDownAuxiliary                    = 0x000000040L,
		/// <summary>(KE) Take Down Fabric Sensor</summary>
		TakeDownFabricSensor                 = 0x000000080L,
		/// <summary>(KE) Comb</summary>
		Comb                                 = 0x000000100L,
		/// <summary>(KE) Collection-chamber Monitoring</summary>
		CollectionChamberMonitoring          = 0x000000200L,
		/// <summary>(KE) Carriage speed</summary>
		CarriageSpeed                        = 0x000000400L,
		/// <summary>(KE) Machine Slow</summary>
		MachineSlow                          = 0x000000800L,
		/// <summary>(KE) Machine Stop</summary>
		MachineStop                          = 0x000001000L,
		/// <summary>(KE) Sintral-Print</summary>
		SintralPrint                         = 0x000002000L,
		/// <summary>(KE) Sintral function</summary>
		SintralFunction                      = 0x000004000L,
		/// <summary>(KE) Transfer - Surrounding</summary>
		TransferSurrounding                  = 0x000008000L,
		/// <summary>(KE) Transfer - Multi-system</summary>
		TransferMultiSystem                  = 0x000010000L,
		/// <summary>(KE) Transfer - Casting-off combine</summary>
		TransferCastingOffCombine            = 0x000020000L,
		/// <summary>(KE) Transfer - Separate by KW</summary>
		TransferSeparateKw                   = 0x000040000L,
		/// <summary>(KE) Lock rearrange row, BeautifyRow</summary>
		LockRearrangeRow                     = 0x000080000L,
		/// <summary>(KE) Presser bar</summary>
		PresserFoot                          = 0x000100000L,
		/// <summary>(KE) Hold-Down Front</summary>
		HoldDownFront                        = 0x000200000L,
		/// <summary>(KE) Hold-Down Rear</summary>
		HoldDownRear                         = 0x000400000L,
		/// <summary>(KE) Stitch length Front</summary>
		StitchLengthFront                    = 0x000800000L,
		/// <summary>(KE) Stitch length Rear</summary>
		StitchLengthRear                     = 0x001000000L,
		/// <summary>(KE) Stitch length 2 Front</summary>
		StitchLengthSecondFront              = 0x002000000L,
		/// <summary>(KE) Stitch length 2 Rear</summary>
		StitchLengthSecondRear               = 0x004000000L,
		/// <summary>(KE) Reclaiming Front</summary>
		ReclaimingFront                      = 0x008000000L,
		/// <summary>(KE) Reclaiming Rear</summary>
		ReclaimingRear                       = 0x010000000L,
		/// <summary>(KE) Down-Time Indication</summary>
		Ydi                                  = 0x020000000L,
		/// <summary>(KE) Objekt-Cycles</summary>
		Cycles                               = 0x040000000L,
		/// <summary>(KE) Marks for row ranges (KA and CA)</summary>
		RowRangeMarks                        = 0x080000000L,
		/// <summary>(KE) Set of typical tables in the Technic "AdvancedExpander", KA - Kale</summary>
		KA                                   = 0x100000000L,
		/// <summary>(KE) Set of typical tables in the Technic "AdvancedExpander", CA - Carriage action</summary>
		CA                                   = 0x200000000L,
		/// <summary>(KE) machine corrections racking (correction value)</summary>
		RackingCorrection                    = 0x400000000L,
		/// <summary>(KE) machine-racking type Rear</summary>
		RackingRearType                      = 0x800000000L,
		/// <summary>(KE) machine-racking value Rear, Front</summary>
		RackingRearValue                     = 0x1000000000L,
		/// <summary>(KE) table machine-racking value Front</summary>
		RackingAdditionalFrontValue          = 0x2000000000L,
		/// <summary>(KE) table machine-racking value Rear</summary>
		RackingAdditionalRearValue           = 0x4000000000L,
		/// <summary>(KE) table machine-racking value Left</summary>
		RackingAdditionalLeftValue           = 0x8000000000L,
		/// <summary>(KE) table machine-racking value Right</summary>
		RackingAdditionalRightValue          = 0x10000000000L,
		/// <summary>(KE) Positioning of yarn carriers</summary>
		Ycs                                  = 0x20000000000L,
		/// <summary>(KE) Yarn feeders for inlay, Layer number for Kw</summary>
		KwLayer                              = 0x40000000000L,
		/// <summary>(KE) corertF "- ", corertB ".-"</summary>
		IntarsiaBinding                      = 0x80000000000L,
		/// <summary>(KE) Special K value for rapports starting with inside value(az > ab), e.g. Curve.</summary>
		KnittingInRacking                    = 0x100000000000L,
		/// <summary>(KE) Special K value for rapports starting with outside value(az &lt; ab)</summary>
		KnittingOutSuppress                  = 0x200000000000L,
		/// <summary>(KE) Sequence with KW-Narrows, KwNarroWingsequence</summary>
		KwNarrowingSequence                  = 0x400000000000L,
		/// <summary>(KE) sequence with different Kw-groups, KwSTructuretransfersequence</summary>
		KwStructureTransferSequence          = 0x800000000000L,
		/// <summary>(KE) Double yarn carrier stroke</summary>
		SwingStroke                          = 0x1000000000000L,
		/// <summary>(KE) YC is merged to row</summary>
		YcCombine                            = 0x2000000000000L,
		/// <summary>(KE) Yarn carrier IPI</summary>
		Ypi                                  = 0x4000000000000L,
		/// <summary>(KE) Yarn carrier IP</summary>
		Yci                                  = 0x8000000000000L,
		/// <summary>(KE) Yarn carrier preset (physically offset to needle position)</summary>
		YcPreset                             = 0x10000000000000L,
		/// <summary>(KE) Stroke number in pattern (nice to have) luTaglist number. </summary>
		StrokeNumber                         = 0x20000000000000L,
		/// <summary>(KE) Sintral row number. </summary>
		SintralRowNo                         = 0x40000000000000L,

		/// <summary>
		/// Bit 55 (0x80000000000000). New members must take bit 57 or higher so they don't collide
		/// with existing bits, and they must stay at or below bit 62 to keep the value positive.
		/// </summary>
		CheckAreaYcOffset                    = 0x80000000000000L,
		/// <summary>(KE) Reference to another technical data. </summary>
		SystemFunction                       = 0x100000000000000L,
	}
}
