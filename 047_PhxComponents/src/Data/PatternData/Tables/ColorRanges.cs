/*
 * Groups the color-number layout used by the pattern tables: placeholder colors, the fixed technic
 * thread colors and the yarn color ranges. The ranges in YarnColorRanges are read as First and
 * Last pairs that do not overlap. TechnicColors and PlaceholderColorsLowByte use the same number
 * space as those ranges.
 */
namespace Phx.Components.Data.PatternData.Tables;

public static class ColorRanges
{
    /// <summary>
    /// Each placeholder color keeps 191 in its low byte and adds 256 per index in the high byte.
    /// For example, PlaceholderColor3 is 191 + 512 = 703, and PlaceholderColor32 is 191 + 7936 =
    /// 8127.
    /// </summary>
    public enum PlaceholderColors
	{
		PlaceholderColor1 = 191,
		PlaceholderColor2 = PlaceholderColor1 + 256,
		PlaceholderColor3 = PlaceholderColor1 + 256 * 2,
		PlaceholderColor4 = PlaceholderColor1 + 256 * 3,
		PlaceholderColor5 = PlaceholderColor1 + 256 * 4,
		PlaceholderColor6 = PlaceholderColor1 + 256 * 5,
		PlaceholderColor7 = PlaceholderColor1 + 256 * 6,
		PlaceholderColor8 = PlaceholderColor1 + 256 * 7,
		PlaceholderColor9 = PlaceholderColor1 + 256 * 8,
		PlaceholderColor10 = PlaceholderColor1 + 256 * 9,
		PlaceholderColor11 = PlaceholderColor1 + 256 * 10,
		PlaceholderColor12 = PlaceholderColor1 + 256 * 11,
		PlaceholderColor13 = PlaceholderColor1 + 256 * 12,
		PlaceholderColor14 = PlaceholderColor1 + 256 * 13,
		PlaceholderColor15 = PlaceholderColor1 + 256 * 14,
		PlaceholderColor16 = PlaceholderColor1 + 256 * 15,
		PlaceholderColor17 = PlaceholderColor1 + 256 * 16,
		PlaceholderColor18 = PlaceholderColor1 + 256 * 17,
		PlaceholderColor19 = PlaceholderColor1 + 256 * 18,
		PlaceholderColor20 = PlaceholderColor1 + 256 * 19,
		PlaceholderColor21 = PlaceholderColor1 + 256 * 20,
		PlaceholderColor22 = PlaceholderColor1 + 256 * 21,
		PlaceholderColor23 = PlaceholderColor1 + 256 * 22,
		PlaceholderColor24 = PlaceholderColor1 + 256 * 23,
		PlaceholderColor25 = PlaceholderColor1 + 256 * 24,
		PlaceholderColor26 = PlaceholderColor1 + 256 * 25,
		PlaceholderColor27 = PlaceholderColor1 + 256 * 26,
		PlaceholderColor28 = PlaceholderColor1 + 256 * 27,
		PlaceholderColor29 = PlaceholderColor1 + 256 * 28,
		PlaceholderColor30 = PlaceholderColor1 + 256 * 29,
		PlaceholderColor31 = PlaceholderColor1 + 256 * 30,
		PlaceholderColor32 = PlaceholderColor1 + 256 * 31,
	}

    /// <summary>
    /// Sixteen consecutive technic thread colors, 201 to 216, the same span as FirstTechnicColor to
    /// LastTechnicColor.
    /// </summary>
    [M1PlusImport]
    public enum TechnicColors
	{
		TechnicColorRibThread1 = 201,
		TechnicColorRibThread2 = 202,
		TechnicColorRibThread3 = 203,
		TechnicColorRibThread4 = 204,
		TechnicColorProtectionThread1 = 205,
		TechnicColorProtectionThread2 = 206,
		TechnicColorDrawThread1 = 207,
		TechnicColorCombThread1 = 208,
		TechnicColorElasticThread1 = 209,
		TechnicColorDrawThread2 = 210,
		TechnicColorCombThread2 = 211,
		TechnicColorElasticThread2 = 212,
		TechnicColorRibThread5 = 213,
		TechnicColorRibThread6 = 214,
		TechnicColorRibThread7 = 215,
		TechnicColorRibThread8 = 216,
	}

    /// <summary>
    /// Apart from the placeholder low byte 191, all numbers here lie between 1 and 254, with 0
    /// undefined. The numbers 192 to 200 are not assigned to any range.
    /// </summary>
    [M1PlusImport]
    public enum YarnColorRanges
	{
		Undefined = 0,

		/// <summary>
		/// There are 64 yarn colors (1 to 64), followed by 64 yarn carrier colors (65 to 128).
		/// </summary>
		FirstYarnColor = 1,
		LastYarnColor = 64,

		FirstYarnCarrierColor = 65,
		LastYarnCarrierColor = 128,

		/// <summary>
		/// There are 40 magazin colors (129 to 168), then 20 plating Yc colors (169 to 188) and 2
		/// jacquard colors (189 and 190).
		/// </summary>
		FirstMagazinColor = 129,
		//new in version 5.0.0.0
		LastMagazinColor = 168,
		FirstPlatingYcColor = 169,
		LastPlatingYcColor = 188,
		FirstJacquardColor = 189,
		LastJacquardColor = 190,
		/// <summary>
		/// 0x00BF.
		/// </summary>
		PlaceholderColorsLowByte = 191,

		FirstTechnicColor = 201,
		LastTechnicColor = 216,

		/// <summary>
		/// Twenty plating colors fill 217 to 236, directly after the technic colors.
		/// </summary>
		FirstPlatingColor = 217,
		LastPlatingColor = 236,
		//end new in version 5.0.0.0

		FirstMultiSystemColor = 237,
		LastMultiSystemColor = 245,
		/// <summary>
		/// The multi system colors cover 237 to 245, and the multi system Yc cover 246 to 254, nine
		/// numbers each.
		/// </summary>
		FirstMultiSystemYc = 246,
		LastMultiSystemYc = 254,

		/// <summary>
		/// Definition color sub numbers span 201 to 210, from the first rib thread to the second
		/// draw thread, which is a subset of the technic colors.
		/// </summary>
		FirstDefinitionColorSubNumber = (int)TechnicColors.TechnicColorRibThread1,
		LastDefinitionColorSubNumber = (int)TechnicColors.TechnicColorDrawThread2, //for PrimaryKey in Support-Order: material and color
	}
}
