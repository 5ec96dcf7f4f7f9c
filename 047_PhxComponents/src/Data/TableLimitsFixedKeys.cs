namespace Phx.Components.Data
{
	/// <summary>
	/// Fixed key bounds and index limits for machine setup tables; all values are ushort, so no key
	/// or limit can exceed 65535.
	/// </summary>
	public static class TableLimitsFixedKeys
	{
    /// <summary>
    /// First key of all table rows, ranges and parameters that use the <see cref="TableRowKeyWithSubkeys"/> system
    /// </summary>
    public const ushort FIRST_COUNTER_KEY = 10100;

		/// <summary>
		/// First direct key
		/// </summary>
		public const ushort FIRST_DIRECT_KEY = 30100;

		/// <summary>
		/// First direct key >=32000 are not shown in Table Editor
		/// </summary>
		public const ushort LAST_DIRECT_KEY = 33000;

		/// <summary>
		/// First key for user setup tables
		/// </summary>
		public const ushort FirstUserKeyForSetupTables = 33001;

		/// <summary>
		/// First sub key>50 for a call of TableGlobalFunctionsCalls.cs
		/// </summary>
		public const ushort FirstUserSubKeyForTableGlobalFunctionsCalls = 50;


		/// <summary>
		/// Upper bound on variations stored under one table index.
		/// </summary>
		public const ushort MAX_NUMBER_OF_VARIATIONS_PER_INDEX = 100;

    /// <summary>
    /// Maximum key of carriage speed indexes is used for carriage speeds of medium gauge and coarse gauge
    /// </summary>
    public const ushort MAX_CARRIAGE_SPEED_INDEXES = 20;
		/// <summary>
		/// Cycle indexes stop at 39, unlike the round limits of most neighbouring tables.
		/// </summary>
		public const ushort MAX_CYCLE_INDEXES = 39;
		public const ushort MAX_RACKING_CORRECTION_INDEXES = 50;
		public const ushort MAX_RECLAIMING_INDEXES = 100;
		public const ushort MAX_PRESSER_FOOT_CORRECTION_INDEXES = 50;
		public const ushort MAX_STITCH_LENGTH_INDEXES = 500;
    public const ushort MAX_STITCH_LENGTH_SECOND_INDEXES = 100;
    /// <summary>
    /// Maximum key of take down indexes is used for take down of medium gauge and fine gauge
    /// </summary>
    public const ushort MAX_TAKE_DOWN_AUXILIARY_INDEXES = 50;
		/// <summary>
		/// Maximum key of take down main indexes is used for take down of coarse gauge
		/// </summary>
		public const ushort MAX_TAKE_DOWN_MAIN_INDEXES = 50;
		public const ushort MAX_HOLDDOWN_INDEXES = 100;
		/// <summary>
		/// These yarn carrier limits are shared with device design, so changing one changes both
		/// sides.
		/// </summary>
		public const ushort MAX_YCI_INDEXES = 20;       // Note don't set since used in Visual Cps Device Design
		public const ushort MAX_YCLI_INDEXES = 20;      // Note don't set since used in Visual Cps Device Design
		public const ushort MAX_YDI_INDEXES = 20;       // Note don't set since used in Visual Cps Device Design
		public const ushort MAX_YPI_INDEXES = 9;        // Note don't set since used in Visual Cps Device Design
		public const ushort MAX_YC_RAIL_NUMBER = 16;    // Note don't set since used in Visual Cps Device Design
		public const ushort MAX_YC_NUMBER = 80;         // Note don't set since used in Visual Cps Device Design
		public const ushort MAX_PLATING_COLORS_OF_ITEM = 8;
		public const ushort MAX_MULTISYSTEM_COLORS_OF_ITEM = 4;
		/// <summary>
		/// 65535 is ushort.MaxValue, so this limit is in effect the whole ushort key space.
		/// </summary>
		public const ushort MAX_MEASUREMENT_INDEXES = 65535;
		public const ushort MAX_FORMULA_INDEXES = 65535;
		public const ushort MAX_DIMENSIONING_INDEXES = 65535;
		public const ushort MAX_STITCHDENSITY_INDEXES = 100;
		public const ushort MAX_STITCH_LENGTH_GROUP_INDEXES = 25;
		public const ushort MAX_FABRICPIECE_INDEXES = 100;
		public const ushort MAX_GRADINGPOINT_INDEXES = 65535;
		public const ushort MAX_CONTROLDIMENSIONING_INDEXES = 65535;
		public const ushort MAX_KNITTINGRANGETYPE_INDEXES = 65535;
		public const ushort MAX_BACKGROUNDIMAGES_INDEXES = 65535;
		public const ushort MAX_LINKINGTEXT_INDEXES = 65535;
		/// <summary>
		/// Only one common-info index is allowed, so linking common info is a single entry.
		/// </summary>
		public const ushort MAX_LINKINGCOMMONINFO_INDEXES = 1;
		/// <summary>
		/// Limit of 654 keeps shape line main numbers inside the range the table keys can hold.
		/// </summary>
		public const ushort MAX_SHAPELINE_MAIN_NUMBER = 654;
		/// <summary>
		/// Every color needs the same ColorCode through GradingShape, so main and sub numbers
		/// together bound all color entries, at most 700 by 64.
		/// </summary>
		public const ushort MAX_COLOR_MAIN_NUMBER = 700; // the same ColorCode is needed for every color (through GradingShape)
		public const ushort MAX_COLOR_SUB_NUMBER = 64;
		/// <summary>
		/// Cps2011, EN7ETD
		/// </summary>
		public const ushort MAX_RANGEATTRIBUTE_VARIATIONS_PER_INDEX = 500;
		/// <summary>
		/// Cps2011, EN7ETD
		/// </summary>
		public const ushort MAX_ORDER_INDEXES = 100;
    /// <summary>
    /// Maximum number of yarn measure wheel indexes that can be stored
    /// </summary>
    public const ushort MAX_YARNMEASUREWHEEL_INDEXES = 16;

    /// <summary>
    /// Jacquard keys pair up to 512 main numbers with up to 9 sub numbers.
    /// </summary>
    public const ushort MAX_JACQUARD_MAIN_NUMBERS = 512;
		public const ushort MAX_JACQUARD_SUB_NUMBERS = 9;



		/// <summary>
		/// Marks kept at 100 and above so they stay apart from None and can be told from ordinary
		/// values.
		/// </summary>
		public enum TableRowRangeMarks
		{
			/// <summary>
			/// Zero means a row carries no range mark.
			/// </summary>
			None = 0,
			/// <summary>
			/// XYZ key used for TubularList entries
			/// </summary>
			KeyXYZ1 = 100,
			/// <summary>
			/// XYZ key used for TubularQuad entries
			/// </summary>
			KeyXYZ2 = 101,

		}
	}
}
