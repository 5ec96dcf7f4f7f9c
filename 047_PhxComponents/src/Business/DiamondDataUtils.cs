/*
 * Works out the color keys for each diamond's five filling areas and their fancy-stitch slots, and
 * copies a matching color arrangement from the repository for the yarn-carrier color mode. For
 * SameColors and DifferentColors, GetColors builds a cyclic list once through CreateTheFancyList,
 * which chains GetNextFreeColors so that each diamond's left corners take the previous diamond's
 * right corners. Other color kinds read fixed tables by repeat width and diamond index. Fresh keys
 * come from GetNextFreeColor scanning the shared arrayUsedColors flags, and those flags and the
 * cached lists persist until ResetUsedColors clears them. GetCaData maps the horizontal repeat
 * count through GetCaGuid to a repository item, copies it into the pattern project and localizes
 * it.
 */
namespace Phx.Components.Business {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Phx.Components.Business.Localizing;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.Data.PatternData.Diamond;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Technic;

	/// <summary>
	/// Instances carry state between calls: the used-color flags and four lazily built lists live
	/// in fields. Results therefore depend on which calls were made before on the same instance and
	/// on whether ResetUsedColors ran in between.
	/// </summary>
	internal class DiamondDataUtils {
		/// <summary>
		/// Mutable holder of fifteen color keys: a filling key for the center and for each of the
		/// four corner areas, plus a first and second fancy-stitch key for each of those five
		/// areas. ColorStruct is a class, so GetColors hands out the stored instances themselves. A
		/// caller that writes to a returned ColorStruct changes the cached list or table entry for
		/// every later call.
		/// </summary>
		public class ColorStruct {
			/// <summary>
			/// In generated lists GetNextFreeColors gives every diamond after the first a freshly
			/// allocated center key. The one exception is SameColors mode, where CreateTheFancyList
			/// copies the first diamond's center into the last entry.
			/// </summary>
			public Key16 ColorDiamondCenter;
			/// <summary>
			/// Left corner keys are never allocated for diamonds after the first. GetNextFreeColors
			/// copies them from the previous diamond's right corners, and CreateTheFancyList sets
			/// the last entry's right corners back to the first entry's left corners to close the
			/// ring.
			/// </summary>
			public Key16 ColorDiamondLeftLower;
			public Key16 ColorDiamondLeftUpper;
			/// <summary>
			/// The right corner keys of one entry become the left corner keys of the next one, so
			/// changing how they are chosen also changes the following diamond.
			/// </summary>
			public Key16 ColorDiamondRightLower;
			public Key16 ColorDiamondRightUpper;

			/// <summary>
			/// The yarn-carrier tables fill only ColorFancyLeftLowerFirst and
			/// ColorFancyRightLowerFirst among the fancy fields. All other fancy fields of a table
			/// entry keep their default value, as do ColorDiamondLeftUpper and
			/// ColorDiamondRightUpper.
			/// </summary>
			public Key16 ColorFancyCenterFirst;
			public Key16 ColorFancyCenterSecond;
			public Key16 ColorFancyLeftLowerFirst;
			public Key16 ColorFancyLeftLowerSecond;
			public Key16 ColorFancyLeftUpperFirst;
			public Key16 ColorFancyLeftUpperSecond;

			/// <summary>
			/// GetNextFreeColors resolves the right-side fancy keys after the left and center ones.
			/// Their match chains are the longest and can refer back to every left and center slot
			/// of the previous entry.
			/// </summary>
			public Key16 ColorFancyRightLowerFirst;
			public Key16 ColorFancyRightLowerSecond;
			public Key16 ColorFancyRightUpperFirst;
			public Key16 ColorFancyRightUpperSecond;
		}
		/// <summary>
		/// One flag per key value, set once that key is taken, either by the source IDiamondData or
		/// by a key handed out to a generated diamond. GetNextFreeColor only looks at indices 1 to
		/// 64, while GetNextFreeColors also sets the flag for whatever key values the IDiamondData
		/// carries, within the 1024 slots. Only ResetUsedColors clears flags.
		/// </summary>
		private readonly bool[] arrayUsedColors = new bool[1024];
		/// <summary>
		/// Fixed yarn-carrier table for fancy stitch, which GetColors uses unless the selected
		/// directory is dirCAFancyStitch_3_6Guid. The outer index is the repeat width minus one and
		/// the inner index is the diamond position. The first seven rows hold one to seven entries.
		/// The eighth row holds a single entry whose three filling keys are equal, and that row
		/// serves wide repeats past the seventh diamond.
		/// </summary>
		private readonly List<List<ColorStruct>> colorListCAFancyStitch =
			new List<List<ColorStruct>>
				{
					new List<ColorStruct>
						{
							// A one-diamond repeat: DiamondIndex % 1 is always 0, so every diamond
							// gets this entry.
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)74,
									ColorDiamondCenter = (Key16)79,
									ColorDiamondRightLower = (Key16)83,

									ColorFancyLeftLowerFirst = (Key16)86,
									ColorFancyRightLowerFirst = (Key16)91
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// In every multi-entry row of this table, each entry's
									// ColorDiamondLeftLower equals the ColorDiamondRightLower of
									// the entry before it, as GetNextFreeColors does for generated
									// lists. GetColors does not adjust table entries, so that
									// relation exists only in the data.
									ColorDiamondLeftLower = (Key16)74,
									ColorDiamondCenter = (Key16)78,
									ColorDiamondRightLower = (Key16)83,

									ColorFancyLeftLowerFirst = (Key16)86,
									ColorFancyRightLowerFirst = (Key16)90
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)83,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)87,
									ColorFancyRightLowerFirst = (Key16)91
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Row index 2 serves repeatCountWidth 3 (and 11, 19 and so on,
									// by the modulo in GetColors, when that width is below the row
									// count; see the wide-repeat rule there).
									ColorDiamondLeftLower = (Key16)74,
									ColorDiamondCenter = (Key16)78,
									ColorDiamondRightLower = (Key16)82,

									ColorFancyLeftLowerFirst = (Key16)85,
									ColorFancyRightLowerFirst = (Key16)90
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)82,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)86,
									ColorFancyRightLowerFirst = (Key16)91
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)83,
									ColorDiamondRightLower = (Key16)76,

									ColorFancyLeftLowerFirst = (Key16)87,
									ColorFancyRightLowerFirst = (Key16)92
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Four entries for repeatCountWidth 4. For example,
									// DiamondIndex 6 gives 6 % 4 = 2, the third entry.
									ColorDiamondLeftLower = (Key16)73,
									ColorDiamondCenter = (Key16)78,
									ColorDiamondRightLower = (Key16)82,

									ColorFancyLeftLowerFirst = (Key16)85,
									ColorFancyRightLowerFirst = (Key16)90
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)82,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)94,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)83,
									ColorDiamondRightLower = (Key16)75,

									ColorFancyLeftLowerFirst = (Key16)91,
									ColorFancyRightLowerFirst = (Key16)95
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)75,
									ColorDiamondCenter = (Key16)80,
									ColorDiamondRightLower = (Key16)84,

									ColorFancyLeftLowerFirst = (Key16)87,
									ColorFancyRightLowerFirst = (Key16)92
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Five entries for repeatCountWidth 5; here the right fancy
									// key of the second and fifth entries is listed before the
									// left one in value order, so both fields have to be kept in
									// step when editing.
									ColorDiamondLeftLower = (Key16)73,
									ColorDiamondCenter = (Key16)77,
									ColorDiamondRightLower = (Key16)82,

									ColorFancyLeftLowerFirst = (Key16)85,
									ColorFancyRightLowerFirst = (Key16)89
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)82,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)78,

									ColorFancyLeftLowerFirst = (Key16)94,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)83,
									ColorDiamondRightLower = (Key16)75,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)96
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)75,
									ColorDiamondCenter = (Key16)79,
									ColorDiamondRightLower = (Key16)84,

									ColorFancyLeftLowerFirst = (Key16)87,
									ColorFancyRightLowerFirst = (Key16)91
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)84,
									ColorDiamondCenter = (Key16)76,
									ColorDiamondRightLower = (Key16)80,

									ColorFancyLeftLowerFirst = (Key16)96,
									ColorFancyRightLowerFirst = (Key16)88
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Six entries for repeatCountWidth 6; the neighbour relation
									// of left and right lower keys holds across all six.
									ColorDiamondLeftLower = (Key16)65,
									ColorDiamondCenter = (Key16)69,
									ColorDiamondRightLower = (Key16)73,

									ColorFancyLeftLowerFirst = (Key16)77,
									ColorFancyRightLowerFirst = (Key16)81
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)73,
									ColorDiamondCenter = (Key16)66,
									ColorDiamondRightLower = (Key16)70,

									ColorFancyLeftLowerFirst = (Key16)85,
									ColorFancyRightLowerFirst = (Key16)89
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)70,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)93,
									ColorFancyRightLowerFirst = (Key16)78
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)75,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)75,
									ColorDiamondCenter = (Key16)68,
									ColorDiamondRightLower = (Key16)72,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)72,
									ColorDiamondCenter = (Key16)79,
									ColorDiamondRightLower = (Key16)76,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Seven-entry row at index 6, the second to last. When
									// repeatCountWidth is 8 or more, GetColors takes diamond
									// indices 0 to 6 from this row and switches to the
									// single-entry last row from index 7 on.
									ColorDiamondLeftLower = (Key16)65,
									ColorDiamondCenter = (Key16)69,
									ColorDiamondRightLower = (Key16)73,

									ColorFancyLeftLowerFirst = (Key16)77,
									ColorFancyRightLowerFirst = (Key16)81
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)73,
									ColorDiamondCenter = (Key16)66,
									ColorDiamondRightLower = (Key16)70,

									ColorFancyLeftLowerFirst = (Key16)85,
									ColorFancyRightLowerFirst = (Key16)69
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)70,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)89,
									ColorFancyRightLowerFirst = (Key16)93
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)68,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)68,
									ColorDiamondCenter = (Key16)80,
									ColorDiamondRightLower = (Key16)76,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)76,
									ColorDiamondCenter = (Key16)72,
									ColorDiamondRightLower = (Key16)84,

									ColorFancyLeftLowerFirst = (Key16)91,
									ColorFancyRightLowerFirst = (Key16)88
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// The last row's one entry uses the same key for all three
									// filling areas and for both fancy fields set here. It is the
									// fallback for diamond indices beyond the second-to-last row
									// in wide repeats.
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)67,
									ColorDiamondRightLower = (Key16)67,


									ColorFancyLeftLowerFirst = (Key16)87,
									ColorFancyRightLowerFirst = (Key16)87
								}
						}
				};
		/// <summary>
		/// Used by GetColors instead of colorListCAFancyStitch when
		/// YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid equals dirCAFancyStitch_3_6Guid.
		/// It has the same shape (eight rows, one to seven entries, then a single-entry last row),
		/// so the same index arithmetic and wide-repeat fallback apply. Each entry's left lower key
		/// again equals the previous entry's right lower key.
		/// </summary>
		private readonly List<List<ColorStruct>> colorListCAFancyStitch_3_6 =
			new List<List<ColorStruct>>
				{
					new List<ColorStruct>
						{
							// Single entry for repeatCountWidth 1, reused for every diamond index.
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)74,
									ColorDiamondCenter = (Key16)79,
									ColorDiamondRightLower = (Key16)83,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)87
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Two entries for repeatCountWidth 2; the second entry's left
									// lower key repeats the first entry's right lower key.
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Three entries for repeatCountWidth 3; entries two and three
									// repeat the two entries of the row above.
									ColorDiamondLeftLower = (Key16)66,
									ColorDiamondCenter = (Key16)70,
									ColorDiamondRightLower = (Key16)78,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Four entries for repeatCountWidth 4; the first three match
									// the row above, and the fourth continues from the third
									// entry's right lower key.
									ColorDiamondLeftLower = (Key16)66,
									ColorDiamondCenter = (Key16)70,
									ColorDiamondRightLower = (Key16)78,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)68,

									ColorFancyLeftLowerFirst = (Key16)91,
									ColorFancyRightLowerFirst = (Key16)95
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Five entries for repeatCountWidth 5; the last four repeat
									// the row above, with a new entry placed in front.
									ColorDiamondLeftLower = (Key16)77,
									ColorDiamondCenter = (Key16)73,
									ColorDiamondRightLower = (Key16)66,

									ColorFancyLeftLowerFirst = (Key16)89,
									ColorFancyRightLowerFirst = (Key16)93
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)66,
									ColorDiamondCenter = (Key16)70,
									ColorDiamondRightLower = (Key16)78,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)68,

									ColorFancyLeftLowerFirst = (Key16)91,
									ColorFancyRightLowerFirst = (Key16)95
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Six entries for repeatCountWidth 6; the first five equal the
									// row above and a sixth follows.
									ColorDiamondLeftLower = (Key16)77,
									ColorDiamondCenter = (Key16)73,
									ColorDiamondRightLower = (Key16)66,

									ColorFancyLeftLowerFirst = (Key16)89,
									ColorFancyRightLowerFirst = (Key16)93
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)66,
									ColorDiamondCenter = (Key16)70,
									ColorDiamondRightLower = (Key16)78,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)68,

									ColorFancyLeftLowerFirst = (Key16)91,
									ColorFancyRightLowerFirst = (Key16)95
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)68,
									ColorDiamondCenter = (Key16)72,
									ColorDiamondRightLower = (Key16)80,

									ColorFancyLeftLowerFirst = (Key16)84,
									ColorFancyRightLowerFirst = (Key16)88
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Seven-entry row at index 6. With repeatCountWidth 8 or more,
									// GetColors uses this row for diamond indices 0 to 6 and the
									// last row from index 7 on.
									ColorDiamondLeftLower = (Key16)65,
									ColorDiamondCenter = (Key16)69,
									ColorDiamondRightLower = (Key16)77,

									ColorFancyLeftLowerFirst = (Key16)81,
									ColorFancyRightLowerFirst = (Key16)85
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)77,
									ColorDiamondCenter = (Key16)73,
									ColorDiamondRightLower = (Key16)66,

									ColorFancyLeftLowerFirst = (Key16)89,
									ColorFancyRightLowerFirst = (Key16)93
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)66,
									ColorDiamondCenter = (Key16)70,
									ColorDiamondRightLower = (Key16)78,

									ColorFancyLeftLowerFirst = (Key16)82,
									ColorFancyRightLowerFirst = (Key16)86
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)78,
									ColorDiamondCenter = (Key16)74,
									ColorDiamondRightLower = (Key16)67,

									ColorFancyLeftLowerFirst = (Key16)90,
									ColorFancyRightLowerFirst = (Key16)94
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)71,
									ColorDiamondRightLower = (Key16)79,

									ColorFancyLeftLowerFirst = (Key16)83,
									ColorFancyRightLowerFirst = (Key16)87
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)79,
									ColorDiamondCenter = (Key16)75,
									ColorDiamondRightLower = (Key16)68,

									ColorFancyLeftLowerFirst = (Key16)91,
									ColorFancyRightLowerFirst = (Key16)95
								},
							new ColorStruct
								{
									ColorDiamondLeftLower = (Key16)68,
									ColorDiamondCenter = (Key16)72,
									ColorDiamondRightLower = (Key16)80,

									ColorFancyLeftLowerFirst = (Key16)84,
									ColorFancyRightLowerFirst = (Key16)88
								}
						},
					new List<ColorStruct>
						{
							new ColorStruct
								{
									// Single-entry fallback row for wide repeats, with equal keys
									// in all three filling areas and both set fancy fields.
									ColorDiamondLeftLower = (Key16)67,
									ColorDiamondCenter = (Key16)67,
									ColorDiamondRightLower = (Key16)67,


									ColorFancyLeftLowerFirst = (Key16)87,
									ColorFancyRightLowerFirst = (Key16)87
								}
						}
				};
		/// <summary>
		/// Yarn-carrier table for diamonds without fancy stitch. It has twelve rows: the first
		/// eleven hold one to eleven entries, and the last holds a single entry. Every entry sets
		/// both fancy fields explicitly to (Key16)0. In every multi-entry row each entry's left
		/// lower key equals the previous entry's right lower key, matching the fancy tables.
		/// </summary>
		private readonly List<List<ColorStruct>> colorListCANoFancyStitch = new List<List<ColorStruct>>
																				{
																					new List<ColorStruct>
																						{
																							// Single entry for repeatCountWidth 1, reused for
																							// every diamond.
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Two entries for repeatCountWidth 2; for example,
																									// DiamondIndex 3 gives 3 % 2 = 1, the second entry.
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Three entries for repeatCountWidth 3.
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Four entries for repeatCountWidth 4.
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Five entries for repeatCountWidth 5.
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Six entries for repeatCountWidth 6.
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)94,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)76,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Seven entries for repeatCountWidth 7.
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)94,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)76,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)76,
																									ColorDiamondCenter = (Key16)84,
																									ColorDiamondRightLower = (Key16)92,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Eight entries for repeatCountWidth 8; unlike the
																									// fancy tables, this width is still below the row
																									// count here, so no fallback applies.
																									ColorDiamondLeftLower = (Key16)73,
																									ColorDiamondCenter = (Key16)81,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)94,
																									ColorDiamondRightLower = (Key16)74,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)84,
																									ColorDiamondRightLower = (Key16)92,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)92,
																									ColorDiamondCenter = (Key16)80,
																									ColorDiamondRightLower = (Key16)88,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Nine entries for repeatCountWidth 9.
																									ColorDiamondLeftLower = (Key16)73,
																									ColorDiamondCenter = (Key16)81,
																									ColorDiamondRightLower = (Key16)89,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)89,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)94,
																									ColorDiamondRightLower = (Key16)74,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)84,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)80,
																									ColorDiamondRightLower = (Key16)88,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)88,
																									ColorDiamondCenter = (Key16)96,
																									ColorDiamondRightLower = (Key16)76,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Ten entries for repeatCountWidth 10.
																									ColorDiamondLeftLower = (Key16)73,
																									ColorDiamondCenter = (Key16)81,
																									ColorDiamondRightLower = (Key16)89,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)89,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)94,
																									ColorDiamondRightLower = (Key16)74,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)84,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)80,
																									ColorDiamondRightLower = (Key16)88,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)88,
																									ColorDiamondCenter = (Key16)96,
																									ColorDiamondRightLower = (Key16)76,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)76,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)92,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Row index 10, the second to last, with eleven
																									// entries. With repeatCountWidth 12 or more,
																									// GetColors reads diamond indices 0 to 10 from here
																									// and index 11 onward from the last row.
																									ColorDiamondLeftLower = (Key16)73,
																									ColorDiamondCenter = (Key16)81,
																									ColorDiamondRightLower = (Key16)89,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)89,
																									ColorDiamondCenter = (Key16)77,
																									ColorDiamondRightLower = (Key16)85,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)85,
																									ColorDiamondCenter = (Key16)94,
																									ColorDiamondRightLower = (Key16)74,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)74,
																									ColorDiamondCenter = (Key16)82,
																									ColorDiamondRightLower = (Key16)90,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)90,
																									ColorDiamondCenter = (Key16)78,
																									ColorDiamondRightLower = (Key16)86,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)86,
																									ColorDiamondCenter = (Key16)95,
																									ColorDiamondRightLower = (Key16)75,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)75,
																									ColorDiamondCenter = (Key16)84,
																									ColorDiamondRightLower = (Key16)91,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)91,
																									ColorDiamondCenter = (Key16)79,
																									ColorDiamondRightLower = (Key16)87,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)87,
																									ColorDiamondCenter = (Key16)96,
																									ColorDiamondRightLower = (Key16)76,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)76,
																									ColorDiamondCenter = (Key16)83,
																									ColorDiamondRightLower = (Key16)92,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								},
																							new ColorStruct
																								{
																									ColorDiamondLeftLower = (Key16)92,
																									ColorDiamondCenter = (Key16)80,
																									ColorDiamondRightLower = (Key16)88,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						},
																					new List<ColorStruct>
																						{
																							new ColorStruct
																								{
																									// Single-entry fallback row, with the same key in
																									// all three filling areas.
																									ColorDiamondLeftLower = (Key16)67,
																									ColorDiamondCenter = (Key16)67,
																									ColorDiamondRightLower = (Key16)67,
																									ColorFancyLeftLowerFirst = (Key16)0,
																									ColorFancyRightLowerFirst = (Key16)0
																								}
																						}
																				};
		/// <summary>
		/// Resolved from the dependency container when the instance is created, and used only by
		/// GetCaData to localize the copied arrangement.
		/// </summary>
		private readonly ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
		/// <summary>
		/// Exclusive upper bound for GetNextFreeColor. Only keys 1 to 64 are handed out, and
		/// (Key16)0 is returned once all of them are flagged.
		/// </summary>
		private readonly int maxColors = 65;
		/// <summary>
		/// Entry count CreateTheFancyList builds when diamondData.UseFancyStitch is set and the
		/// kind is not SameColors. GetColors cycles through the list with DiamondIndex % 8.
		/// </summary>
		private readonly int maxIndexFancy = 8;
		/// <summary>
		/// Entry count without fancy stitch. For example, DiamondIndex 17 maps to 17 % 15 = 2.
		/// </summary>
		private readonly int maxIndexNoFancy = 15;
		/// <summary>
		/// Entry count for SameColors, which overrides both counts above whatever the stitch flag
		/// is.
		/// </summary>
		private readonly int maxIndexSameColor = 2;
		/// <summary>
		/// Resolved from the dependency container and used only by GetCaData to look up the
		/// arrangement by Guid.
		/// </summary>
		private readonly IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
		/// <summary>
		/// Cache for DifferentColors with fancy stitch. Null means not built yet; ResetUsedColors
		/// sets it back to null.
		/// </summary>
		private List<ColorStruct> colorList;
		/// <summary>
		/// Cache for DifferentColors without fancy stitch, built and cleared like colorList.
		/// </summary>
		private List<ColorStruct> colorListNoFancyStitch;

		/// <summary>
		/// GetCaGuid compares this with YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid to
		/// choose listCA_1_Stroke. GetColors does not test this value, so colors for this directory
		/// come from colorListCAFancyStitch.
		/// </summary>
		public Guid dirCAFancyStitch_1_StrokeGuid = new Guid("6d5fd9d1-d19e-436f-be87-7a794ffa3f45");

		/// <summary>
		/// Selects listCA_2_Stroke in GetCaGuid. As with the one-stroke directory, GetColors falls
		/// through to colorListCAFancyStitch for it.
		/// </summary>
		public Guid dirCAFancyStitch_2_StrokeGuid = new Guid("ea99c00e-06d1-46f3-9e6f-9d134e90a089");
		/// <summary>
		/// The only directory that both methods test: GetColors switches to
		/// colorListCAFancyStitch_3_6 and GetCaGuid to listCA_3_6.
		/// </summary>
		public Guid dirCAFancyStitch_3_6Guid = new Guid("1543f30d-1723-43e1-ab67-7538b7c09605");
		/// <summary>
		/// Cache for SameColors in the fancy-stitch branch of GetColors.
		/// </summary>
		private List<ColorStruct> sameColorList;
		/// <summary>
		/// Cache for SameColors in the no-fancy branch. It is built by the same CreateTheFancyList
		/// call, so it also has two entries.
		/// </summary>
		private List<ColorStruct> sameColorListNoFancyStitch;

		/// <summary>
		/// Builds a ring of ColorStructs for one diamond repeat. Entry 0 copies diamondData's keys,
		/// and each further entry is derived from the one before by GetNextFreeColors. The final
		/// entry's right corners are then replaced by entry 0's left corners, so indexing with
		/// DiamondIndex % Count joins the last diamond back to the first. Flags are not cleared
		/// here, so keys taken by an earlier build on this instance stay unavailable until
		/// ResetUsedColors runs.
		/// </summary>
		public List<ColorStruct> CreateTheFancyList(IDiamondData diamondData) {
			var lstLocal = new List<ColorStruct>();
			ColorStruct lastElement = null;
			// The length depends on diamondData.UseFancyStitch, not on the fancyStitch argument
			// that GetColors branches on. For example, UseFancyStitch false with DifferentColors
			// gives 15 entries.
			int anz = diamondData.UseFancyStitch ? this.maxIndexFancy : this.maxIndexNoFancy;
			if (DiamondColorKind.SameColors == diamondData.DiamondColorValue) {
				anz = this.maxIndexSameColor;
			}
			for (int i = 0; i < anz; i++) {
				// Passing the previous entry lets GetNextFreeColors take the new left corners from
				// its right corners. For i = 0 lastElement is null, but index 0 returns
				// diamondData's keys before the previous entry is looked at.
				ColorStruct colStructtInst = this.GetNextFreeColors(i, diamondData, lastElement);
				// lastElement and the list entry are the same object, so the closing changes below
				// also show through lastElement; no later iteration reads it.
				lastElement = colStructtInst;
				// The i > 0 guard keeps a one-entry list from being joined to itself. With the
				// counts above anz is 2, 8 or 15, so this block runs exactly once, on the final
				// iteration.
				if (0 < i && i == anz - 1) {
					// lstLocal already holds entries 0 to anz-2 at this point, so ElementAt(0) is
					// the first diamond.
					ColorStruct colStructInst1 = lstLocal.ElementAt(0);
					colStructtInst.ColorDiamondRightLower = colStructInst1.ColorDiamondLeftLower;
					colStructtInst.ColorDiamondRightUpper = colStructInst1.ColorDiamondLeftUpper;

					// In SameColors mode the last entry also takes entry 0's center and all ten
					// fancy keys, which turns it into entry 0 with its corners mirrored. For
					// example, entry 0 with left corners 3/4 and right corners 5/6 gives a second
					// entry with left 5/6 and right 3/4. Keys that GetNextFreeColors allocated for
					// the overwritten slots stay flagged.
					if (DiamondColorKind.SameColors == diamondData.DiamondColorValue) {
						colStructtInst.ColorDiamondCenter = colStructInst1.ColorDiamondCenter;
						colStructtInst.ColorFancyLeftLowerFirst = colStructInst1.ColorFancyLeftLowerFirst;
						colStructtInst.ColorFancyLeftLowerSecond = colStructInst1.ColorFancyLeftLowerSecond;
						colStructtInst.ColorFancyLeftUpperFirst = colStructInst1.ColorFancyLeftUpperFirst;
						colStructtInst.ColorFancyLeftUpperSecond = colStructInst1.ColorFancyLeftUpperSecond;
						colStructtInst.ColorFancyCenterFirst = colStructInst1.ColorFancyCenterFirst;
						colStructtInst.ColorFancyCenterSecond = colStructInst1.ColorFancyCenterSecond;
						colStructtInst.ColorFancyRightLowerFirst = colStructInst1.ColorFancyRightLowerFirst;
						colStructtInst.ColorFancyRightLowerSecond = colStructInst1.ColorFancyRightLowerSecond;
						colStructtInst.ColorFancyRightUpperFirst = colStructInst1.ColorFancyRightUpperFirst;
						colStructtInst.ColorFancyRightUpperSecond = colStructInst1.ColorFancyRightUpperSecond;
					}
				}
				// Every iteration adds exactly one entry, so the returned list always has anz
				// entries.
				lstLocal.Add(colStructtInst);
			}

			return lstLocal;
		}

		/// <summary>
		/// Repository Guids for the one-stroke fancy directory, indexed by RepeatCountHorizontal
		/// minus one. The seven entries cover repeat counts 1 to 7, and GetCaGuid returns
		/// Guid.Empty for larger counts.
		/// </summary>
		private readonly List<Guid> listCA_1_Stroke = new List<Guid> {
																		 new Guid("56CB0529-F3B9-4D96-8425-12DC431487F8"),
																		 new Guid("893581D9-0D43-48CD-BBB9-8FED4FCECC25"),
																		 new Guid("A01E9793-136F-4012-904E-164FD5333F7A"),
																		 new Guid("F5F8AFE4-8C0C-40D9-A349-0006EEB31497"),
																		 new Guid("9565C1DA-7408-4D33-A598-2D3E6529A162"),
																		 new Guid("0A7F74BE-61C4-4B19-90EF-6A2EEC197C4B"),
																		 new Guid("740AE2D5-9008-47D0-9B04-CC19D4436B73"),
																	 };

		/// <summary>
		/// Seven Guids for the two-stroke directory, covering repeat counts 1 to 7 in the same way.
		/// </summary>
		private readonly List<Guid> listCA_2_Stroke = new List<Guid> {
																		 new Guid("C81C4A9A-73E4-4C16-A999-2624653DE249"),
																		 new Guid("FF50BD2F-3B5E-4C65-8F9E-9F182C53EBA3"),
																		 new Guid("9DFC9AAF-AD59-483B-AC6B-FD5D74AD135B"),
																		 new Guid("10B2EC24-4E87-417B-949D-C84A5D6BC0FF"),
																		 new Guid("D72469F5-BC5C-457D-8BCE-C15F084F0FF9"),
																		 new Guid("A3CF1939-6BFB-4CE9-B3D1-693094DCF895"),
																		 new Guid("0D746402-F20A-41EA-A7DF-49C528DD43DB")

																	 };
		/// <summary>
		/// Seven Guids for the dirCAFancyStitch_3_6Guid directory, covering repeat counts 1 to 7.
		/// </summary>
		private readonly List<Guid> listCA_3_6 = new List<Guid> {
                                                                    new Guid("87190823-A88A-4BCE-BCC6-661E78E48300"),
																	new Guid("0A575090-83EA-4E5A-A0B8-80E67C2513E5"),
																	new Guid("EB4DEC24-49A9-4386-B18F-AD89F757C5A8"),
																	new Guid("E3423870-1554-4078-A57C-BA0A64461F81"),
																	new Guid("554C0C6E-9041-4E40-9E85-E4CA5294EC23"),
																	new Guid("93A957EF-03A2-4B04-93ED-270B860E1E9A"),
																	new Guid("66601AEA-E127-4C7F-8845-037491E19C03")

																};

		/// <summary>
		/// Eleven Guids used whenever fancy stitch is off, whatever the selected directory,
		/// covering repeat counts 1 to 11. The no-fancy color table in GetColors keeps answering
		/// beyond that width, but GetCaData then finds no arrangement.
		/// </summary>
		private readonly List<Guid> listCA_NoFancy = new List<Guid> {

			                                                          new Guid("7F16B2EE-F2F0-488D-82A3-7A147685052B"),
			                                                          new Guid("818EBDB5-191A-4DD6-B1C3-AB079C2C77DE"),
			                                                          new Guid("2788FCDB-83AA-4465-A6BD-A3648D9D4343"),
			                                                          new Guid("23A56F0E-003B-4564-AA40-36B1983C510D"),
			                                                          new Guid("496EE045-9516-4A83-8CFA-2754842C01E3"),
			                                                          new Guid("3C2BFA59-753F-498B-A77A-B1365BE575B0"),
			                                                          new Guid("8982AB5E-21F5-45E2-95A9-4AE6739AEC78"),
			                                                          new Guid("B8113E9C-EE1B-4F5A-B72C-D5C08CBC63CC"),
			                                                          new Guid("2CB9F5E9-0BDD-4ADF-848B-9CB7B63596DF"),
			                                                          new Guid("F56AD8CA-C0FD-41CB-828B-549EBDA608BC"),
			                                                          new Guid("43B42C80-109B-4258-96A4-CD10E85292A4")

		                                                          };

		/// <summary>
		/// Returns a new color arrangement inside the element's pattern project, copied from the
		/// repository item chosen by repeat count and directory. Null is returned when the element
		/// or its DiamondData is missing, the color kind is not YarnCarrierColors, no Guid matches,
		/// or the repository item yields no arrangement data.
		/// </summary>
		public IColorArrangementData GetCaData(IPatternElementData diamondPatternElement) {
			IColorArrangementData result = null;
			// A null element or missing DiamondData leaves result null instead of throwing.
			if (null != diamondPatternElement && null != diamondPatternElement.DiamondData) {
				// Other color kinds have no repository arrangement; GetCaGuid would also return
				// Guid.Empty for them.
				if (DiamondColorKind.YarnCarrierColors == diamondPatternElement.DiamondData.DiamondColorValue) {
					Guid colorArrangmentGuid = this.GetCaGuid(diamondPatternElement.DiamondData);
					// Guid.Empty marks a repeat count outside the list or a directory that matches
					// none of the three known ones.
					if (Guid.Empty != colorArrangmentGuid) {
						IRepositoryItemBase itemColorArr = this.repositoryProvider.GetItem(colorArrangmentGuid);
						// The repository item may be a link. In that case its TargetItem is cast,
						// otherwise the item itself. A failed cast gives null, and the check below
						// then skips the copy.
						IRepositoryColorArrangement phxColArr = (itemColorArr as IRepositoryLink) != null
																	? (itemColorArr as IRepositoryLink).TargetItem as
																	IRepositoryColorArrangement
																	: itemColorArr as IRepositoryColorArrangement;

						if (null != phxColArr && null != phxColArr.ColorArrangementData) {
							IColorArrangementData colArrPhx = phxColArr.ColorArrangementData;

							// The arrangement is created through the project's own collection and
							// given a new Guid. It takes its needle and row counts from the
							// repository arrangement before CopyContent fills its state data.
							IColorArrangementData jacColArr = diamondPatternElement.StateData.PatternProject.ColorArrangementCollection.CreateColorArrangement();
							jacColArr.Create(Guid.NewGuid(), colArrPhx.StateData.NrOfNeedles, colArrPhx.StateData.NrOfRows);
							colArrPhx.StateData.CopyContent(jacColArr.StateData, true);
							// Name suffix is the collection's arrangement count plus one. For
							// example, source name "Base" with 3 arrangements already in the
							// collection gives "Base-4".
							int colArrCount = diamondPatternElement.StateData.PatternProject.ColorArrangementCollection.ColorArrangements.Count + 1;
							jacColArr.MetaData.Name = colArrPhx.MetaData.Name + "-" + colArrCount;
							// The fabric type follows the element's state, not the repository
							// arrangement: Kw when IsStateKw is set, FullyFashion otherwise.
							jacColArr.MetaData.FabricType = diamondPatternElement.StateData.IsStateKw ? FabricType.Kw : FabricType.FullyFashion;

							// The checker is resolved anew on each call; if the container returns
							// none, the check is skipped and localizing still happens.
							ICACheck cAChecker = DependencyInjectionFactory.GetInstance<ICACheck>();
							if (null != cAChecker) {
								cAChecker.ColorArrangement = jacColArr;
								cAChecker.Check(true);
							}
							// The localizer supplies the final arrangement through its out
							// parameter, which is what the method returns.
							this.localizer.LocalizeColorArrangement(jacColArr, diamondPatternElement.StateData.PatternProject.ColorArrangementCollection, out result, true);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the ColorStruct for one diamond. fancyStitch chooses the branch. For SameColors
		/// and DifferentColors, a list cached on first use is indexed cyclically by DiamondIndex;
		/// other kinds read a table row chosen by repeatCountWidth. DiamondIndex needs to be
		/// non-negative and repeatCountWidth at least 1, because C# remainders keep the sign and
		/// ElementAt throws on a negative index. The cached lists ignore diamondData passed on
		/// later calls until ResetUsedColors.
		/// </summary>
		public ColorStruct GetColors(int DiamondIndex, int repeatCountWidth, bool fancyStitch, IDiamondData diamondData) {
			ColorStruct result;

			DiamondColorKind dckCa = diamondData.DiamondColorValue;

			// In this branch the cached lists are still built by CreateTheFancyList, whose length
			// depends on diamondData.UseFancyStitch.
			if (fancyStitch) {
				// Example: sameColorList always has 2 entries, so DiamondIndex 5 gives 5 % 2 = 1,
				// the second entry.
				if (DiamondColorKind.SameColors == dckCa) {
					if (null == this.sameColorList) {
						this.sameColorList = this.CreateTheFancyList(diamondData);
					}

					int colCol = this.sameColorList.Count;
					int indexListCol = DiamondIndex % colCol;
					result = this.sameColorList.ElementAt(indexListCol);
					return result;
				}

				// Example: with UseFancyStitch set the list has 8 entries, and DiamondIndex 10
				// gives 10 % 8 = 2, the third entry.
				if (DiamondColorKind.DifferentColors == dckCa) {
					if (null == this.colorList) {
						this.colorList = this.CreateTheFancyList(diamondData);
					}

					int colCol = this.colorList.Count;
					int indexListCol = DiamondIndex % colCol;
					result = this.colorList.ElementAt(indexListCol);
				}
				else {
					// Any kind other than SameColors or DifferentColors reaches the tables; only
					// the 3_6 directory is told apart here.
					if (diamondData.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid == this.dirCAFancyStitch_3_6Guid) {
						int rowCount = this.colorListCAFancyStitch_3_6.Count;
						// Row index is the repeat width minus one, wrapped by the row count. For
						// example, repeatCountWidth 3 gives row 2 with three entries, and
						// DiamondIndex 7 gives 7 % 3 = 1.
						int index1 = (repeatCountWidth - 1) % rowCount;

						int colCol = this.colorListCAFancyStitch_3_6.ElementAt(index1).Count;
						int indexListCol = DiamondIndex % colCol;

						// Wide repeats bypass the wrapped row. With eight rows and
						// repeatCountWidth 10, DiamondIndex 4 is below the seven entries of row 6
						// and takes entry 4 there, while DiamondIndex 9 takes the single entry of
						// row 7. At exactly 8 the wrapped index would be 7, the last row, for
						// every diamond, but this block uses row 6 for indices 0 to 6 instead.
						if (repeatCountWidth >= rowCount) {
							if (DiamondIndex < this.colorListCAFancyStitch_3_6.ElementAt(rowCount - 2).Count) {
								index1 = rowCount - 2;
								indexListCol = DiamondIndex % this.colorListCAFancyStitch_3_6.ElementAt(index1).Count;
							}
							else {
								index1 = rowCount - 1;
								indexListCol = 0;
							}
						}

						// The table instance itself is returned, not a copy.
						result = this.colorListCAFancyStitch_3_6.ElementAt(index1).ElementAt(indexListCol);
					}
					else {
						// Same arithmetic as the 3_6 branch above, applied to
						// colorListCAFancyStitch, which has the same eight-row shape.
						int rowCount = this.colorListCAFancyStitch.Count; //count maximal 8
						int index1 = (repeatCountWidth - 1) % rowCount;
						int colCol = this.colorListCAFancyStitch.ElementAt(index1).Count;
						int indexListCol = DiamondIndex % colCol;
						// For example, repeatCountWidth 9 and DiamondIndex 6: 6 is below the seven
						// entries of row 6, so that row's entry 6 is returned.
						if (repeatCountWidth >= rowCount) {
							if (DiamondIndex < this.colorListCAFancyStitch.ElementAt(rowCount - 2).Count) {
								index1 = rowCount - 2;
								indexListCol = DiamondIndex % this.colorListCAFancyStitch.ElementAt(index1).Count;
							}
							else {
								index1 = rowCount - 1;
								indexListCol = 0;
							}
						}
						result = this.colorListCAFancyStitch.ElementAt(index1).ElementAt(indexListCol);
					}
				}
			}
			else {
				// The same two-entry SameColors layout as in the fancy branch, cached separately
				// so both branches can be served.
				if (DiamondColorKind.SameColors == dckCa) {
					if (null == this.sameColorListNoFancyStitch) {
						this.sameColorListNoFancyStitch = this.CreateTheFancyList(diamondData);
					}

					int colCol = this.sameColorListNoFancyStitch.Count;
					int indexListCol = DiamondIndex % colCol;
					result = this.sameColorListNoFancyStitch.ElementAt(indexListCol);
					return result;
				}

				// Fifteen entries when diamondData.UseFancyStitch is false; for example,
				// DiamondIndex 16 gives 16 % 15 = 1.
				if (DiamondColorKind.DifferentColors == dckCa) {
					if (null == this.colorListNoFancyStitch) {
						this.colorListNoFancyStitch = this.CreateTheFancyList(diamondData);
					}

					int colCol = this.colorListNoFancyStitch.Count;
					int indexListCol = DiamondIndex % colCol;
					result = this.colorListNoFancyStitch.ElementAt(indexListCol);
				}
				else {
					// Twelve rows here, so the fallback starts at repeatCountWidth 12. There,
					// DiamondIndex 0 to 10 read row 10 and DiamondIndex 11 or more read the single
					// last entry.
					int rowCount = this.colorListCANoFancyStitch.Count;
					int index1 = (repeatCountWidth - 1) % rowCount;
					int colCol = this.colorListCANoFancyStitch.ElementAt(index1).Count;
					int indexListCol = DiamondIndex % colCol;

					if (repeatCountWidth >= rowCount) {
						if (DiamondIndex < this.colorListCANoFancyStitch.ElementAt(rowCount - 2).Count) {
							index1 = rowCount - 2;
							indexListCol = DiamondIndex % this.colorListCANoFancyStitch.ElementAt(index1).Count;
						}
						else {
							index1 = rowCount - 1;
							indexListCol = 0;
						}
					}

					result = this.colorListCANoFancyStitch.ElementAt(index1).ElementAt(indexListCol);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the lowest unflagged key from 1 to 64 without flagging it, so each caller sets
		/// the flag itself right after the call. For example, with keys 1, 2, 3 and 5 flagged, this
		/// returns 4, and returns 4 again if the caller does not flag it.
		/// </summary>
		public Key16 GetNextFreeColor() {
			// Index 0 is never offered as free, and the break at maxColors leaves slots 65 to 1023
			// unscanned even though the array holds them.
			for (int i = 1; i < this.arrayUsedColors.Length; i++) {
				if (i >= this.maxColors) {
					break;
				}

				if (this.arrayUsedColors[i] == false) {
					return (Key16)i;
				}
			}
			// When keys 1 to 64 are all flagged, every further request returns (Key16)0, so
			// several slots can then receive the same key.
			return (Key16)0;
		}

		/// <summary>
		/// Derives one diamond's keys from the previous one. Index 0 returns diamondData's own
		/// keys, and later indices take the left corners from the previous right corners and
		/// allocate a fresh center. With fancy stitch, each remaining slot either repeats the
		/// sharing it had in the previous entry or takes a fresh key. Every call first flags all
		/// keys of diamondData, so the source colors are never offered as fresh.
		/// </summary>
		public ColorStruct GetNextFreeColors(int DiamondIndex, IDiamondData diamondData, ColorStruct colorStructBef) {
			// Flagging is repeated on every call; setting a flag that is already true changes
			// nothing.
			this.arrayUsedColors[diamondData.LeftDownFillingColorKey.Key] = true;
			this.arrayUsedColors[diamondData.LeftUpFillingColorKey.Key] = true;
			this.arrayUsedColors[diamondData.CenterFillingColorKey.Key] = true;
			this.arrayUsedColors[diamondData.RightDownFillingColorKey.Key] = true;
			this.arrayUsedColors[diamondData.RightUpFillingColorKey.Key] = true;
			// Fancy keys of diamondData are only flagged with fancy stitch on, so without it those
			// key values can be handed out again as fresh colors.
			if (diamondData.UseFancyStitch) {
				this.arrayUsedColors[diamondData.LeftDownFancyStitchFirstColorKey.Key] = true;
				this.arrayUsedColors[diamondData.LeftDownFancyStitchSecondColorKey.Key] = true;
				this.arrayUsedColors[diamondData.LeftUpFancyStitchFirstColorKey.Key] = true;
				this.arrayUsedColors[diamondData.LeftUpFancyStitchSecondColorKey.Key] = true;
				this.arrayUsedColors[diamondData.CenterFancyStitchFirstColorKey.Key] = true;
				this.arrayUsedColors[diamondData.CenterFancyStitchSecondColorKey.Key] = true;
				this.arrayUsedColors[diamondData.RightDownFancyStitchFirstColorKey.Key] = true;
				this.arrayUsedColors[diamondData.RightDownFancyStitchSecondColorKey.Key] = true;
				this.arrayUsedColors[diamondData.RightUpFancyStitchFirstColorKey.Key] = true;
				this.arrayUsedColors[diamondData.RightUpFancyStitchSecondColorKey.Key] = true;
			}

			var insCol = new ColorStruct();
			// The first diamond uses diamondData's keys directly. Its fancy keys are copied even
			// when UseFancyStitch is false, and nothing is allocated here.
			if (0 == DiamondIndex) {
				insCol.ColorDiamondLeftLower = diamondData.LeftDownFillingColorKey;
				insCol.ColorDiamondLeftUpper = diamondData.LeftUpFillingColorKey;
				insCol.ColorDiamondCenter = diamondData.CenterFillingColorKey;
				insCol.ColorDiamondRightLower = diamondData.RightDownFillingColorKey;
				insCol.ColorDiamondRightUpper = diamondData.RightUpFillingColorKey;
				insCol.ColorFancyLeftLowerFirst = diamondData.LeftDownFancyStitchFirstColorKey;
				insCol.ColorFancyLeftLowerSecond = diamondData.LeftDownFancyStitchSecondColorKey;
				insCol.ColorFancyLeftUpperFirst = diamondData.LeftUpFancyStitchFirstColorKey;
				insCol.ColorFancyLeftUpperSecond = diamondData.LeftUpFancyStitchSecondColorKey;
				insCol.ColorFancyCenterFirst = diamondData.CenterFancyStitchFirstColorKey;
				insCol.ColorFancyCenterSecond = diamondData.CenterFancyStitchSecondColorKey;
				insCol.ColorFancyRightLowerFirst = diamondData.RightDownFancyStitchFirstColorKey;
				insCol.ColorFancyRightLowerSecond = diamondData.RightDownFancyStitchSecondColorKey;
				insCol.ColorFancyRightUpperFirst = diamondData.RightUpFancyStitchFirstColorKey;
				insCol.ColorFancyRightUpperSecond = diamondData.RightUpFancyStitchSecondColorKey;

				return insCol;
			}

			// Without a previous entry the result keeps all default fields; CreateTheFancyList
			// always passes one for indices above 0.
			if (null == colorStructBef) {
				return insCol;
			}

			// Neighbouring diamonds share the corner keys on their common side. For example, a
			// previous entry with right corners 5 and 6 gives this entry left corners 5 and 6.
			insCol.ColorDiamondLeftLower = colorStructBef.ColorDiamondRightLower;
			insCol.ColorDiamondLeftUpper = colorStructBef.ColorDiamondRightUpper;

			// The center is always a newly allocated key. For example, with keys 1 to 7 flagged,
			// the center becomes 8 and 8 is flagged.
			Key16 keyCol = this.GetNextFreeColor();

			this.arrayUsedColors[(Byte)keyCol.Key] = true;
			insCol.ColorDiamondCenter = keyCol;

			// Without fancy stitch only the right corners remain. The right upper key gets its own
			// fresh key only when diamondData's right down and right up filling keys differ;
			// otherwise it reuses the right lower key. For example, with 8 just used, equal source
			// keys give 9 and 9, and different ones give 9 and 10.
			if (false == diamondData.UseFancyStitch) {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorDiamondRightLower = keyCol;

				if (diamondData.RightDownFillingColorKey.Key != diamondData.RightUpFillingColorKey.Key) {
					keyCol = this.GetNextFreeColor();
					this.arrayUsedColors[(Byte)keyCol.Key] = true;
				}
				insCol.ColorDiamondRightUpper = keyCol;

				return insCol;
			}
			// From here each slot repeats the sharing pattern of the previous entry. If the
			// previous entry's slot had the same key as one of the slots listed in its chain, the
			// new slot takes that slot's value from insCol; the first match in the listed order
			// wins. For example, if the previous left lower fancy key equalled the previous
			// center, the new one equals the new center. With no match, a fresh key is flagged and
			// used.
			if (colorStructBef.ColorFancyLeftLowerFirst.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyLeftLowerFirst = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyLeftLowerFirst.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyLeftLowerFirst = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyLeftLowerFirst.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyLeftLowerFirst = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyLeftLowerFirst.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyLeftLowerFirst = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyLeftLowerFirst.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyLeftLowerFirst = insCol.ColorDiamondRightUpper;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyLeftLowerFirst = keyCol;
			}

			// The chain also checks the first left lower fancy key, so if the previous entry used
			// one key for both, this entry does too.
			if (colorStructBef.ColorFancyLeftLowerSecond.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyLeftLowerSecond = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyLeftLowerSecond.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyLeftLowerSecond = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyLeftLowerSecond.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyLeftLowerSecond = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyLeftLowerSecond.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyLeftLowerSecond = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyLeftLowerSecond.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyLeftLowerSecond = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyLeftLowerSecond.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyLeftLowerSecond = insCol.ColorFancyLeftLowerFirst;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyLeftLowerSecond = keyCol;
			}


			// Candidates grow by the two left lower fancy keys. For example, a previous upper
			// first key equal to the previous lower second key makes the new upper first equal the
			// new lower second.
			if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyLeftUpperFirst.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyLeftUpperFirst = insCol.ColorFancyLeftLowerSecond;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyLeftUpperFirst = keyCol;
			}


			// The chain also checks the left upper first key, so the two left upper fancy keys
			// stay equal when they were equal before.
			if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyLeftUpperSecond.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyLeftUpperSecond = insCol.ColorFancyLeftUpperFirst;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyLeftUpperSecond = keyCol;
			}


			// The center fancy keys may repeat any filling key or any of the four left fancy keys;
			// otherwise they get a fresh key.
			if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorFancyCenterFirst.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorFancyCenterFirst = insCol.ColorFancyLeftUpperSecond;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyCenterFirst = keyCol;
			}

			// Adds the center first key as the last candidate, keeping a shared center fancy pair
			// shared.
			if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorFancyCenterSecond.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorFancyCenterSecond = insCol.ColorFancyCenterFirst;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyCenterSecond = keyCol;
			}


			// All left and center slots are candidates, in the listed order.
			if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorFancyCenterFirst;
			else if (colorStructBef.ColorFancyRightLowerFirst.Key == colorStructBef.ColorFancyCenterSecond.Key)
				insCol.ColorFancyRightLowerFirst = insCol.ColorFancyCenterSecond;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyRightLowerFirst = keyCol;
			}



			// Adds the right lower first key, so a previous pair of equal right lower fancy keys
			// stays equal.
			if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyCenterFirst;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyCenterSecond.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyCenterSecond;
			else if (colorStructBef.ColorFancyRightLowerSecond.Key == colorStructBef.ColorFancyRightLowerFirst.Key)
				insCol.ColorFancyRightLowerSecond = insCol.ColorFancyRightLowerFirst;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyRightLowerSecond = keyCol;
			}



			// Every slot resolved so far is a candidate, up to both right lower fancy keys.
			if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyCenterFirst;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyCenterSecond.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyCenterSecond;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyRightLowerFirst.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyRightLowerFirst;
			else if (colorStructBef.ColorFancyRightUpperFirst.Key == colorStructBef.ColorFancyRightLowerSecond.Key)
				insCol.ColorFancyRightUpperFirst = insCol.ColorFancyRightLowerSecond;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyRightUpperFirst = keyCol;
			}


			// Longest chain: every other fancy slot, ending with the right upper first key.
			if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorDiamondRightLower;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorDiamondRightUpper.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorDiamondRightUpper;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyCenterFirst;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyCenterSecond.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyCenterSecond;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyRightLowerFirst.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyRightLowerFirst;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyRightLowerSecond.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyRightLowerSecond;
			else if (colorStructBef.ColorFancyRightUpperSecond.Key == colorStructBef.ColorFancyRightUpperFirst.Key)
				insCol.ColorFancyRightUpperSecond = insCol.ColorFancyRightUpperFirst;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorFancyRightUpperSecond = keyCol;
			}

			// With fancy stitch, the right lower corner is resolved last and is not always fresh.
			// If the previous right lower key also appeared in another of that entry's slots,
			// except its right upper corner, the same relation is rebuilt. Because the next
			// entry's left corners come from these right corners, the choice here carries forward.
			if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorDiamondRightLower = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorDiamondRightLower = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorDiamondRightLower = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyCenterFirst;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyCenterSecond.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyCenterSecond;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyRightLowerFirst.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyRightLowerFirst;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyRightLowerSecond.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyRightLowerSecond;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyRightUpperFirst.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyRightUpperFirst;
			else if (colorStructBef.ColorDiamondRightLower.Key == colorStructBef.ColorFancyRightUpperSecond.Key)
				insCol.ColorDiamondRightLower = insCol.ColorFancyRightUpperSecond;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorDiamondRightLower = keyCol;
			}


			// The final candidate is the right lower corner just set. For example, previous right
			// corners that were both 7 and matched nothing earlier make the new right upper equal
			// the new right lower; otherwise a fresh key is used.
			if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorDiamondLeftLower.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorDiamondLeftLower;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorDiamondLeftUpper.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorDiamondLeftUpper;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorDiamondCenter.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorDiamondCenter;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyLeftLowerFirst.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyLeftLowerFirst;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyLeftLowerSecond.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyLeftLowerSecond;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyLeftUpperFirst.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyLeftUpperFirst;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyLeftUpperSecond.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyLeftUpperSecond;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyCenterFirst.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyCenterFirst;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyCenterSecond.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyCenterSecond;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyRightLowerFirst.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyRightLowerFirst;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyRightLowerSecond.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyRightLowerSecond;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyRightUpperFirst.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyRightUpperFirst;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorFancyRightUpperSecond.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorFancyRightUpperSecond;
			else if (colorStructBef.ColorDiamondRightUpper.Key == colorStructBef.ColorDiamondRightLower.Key)
				insCol.ColorDiamondRightUpper = insCol.ColorDiamondRightLower;
			else {
				keyCol = this.GetNextFreeColor();
				this.arrayUsedColors[(Byte)keyCol.Key] = true;
				insCol.ColorDiamondRightUpper = keyCol;
			}

			return insCol;
		}

		/// <summary>
		/// Returns the instance to its initial state: all 1024 flags are cleared and the four
		/// cached lists are dropped, so the next GetColors call rebuilds from its diamondData. The
		/// fixed tables are not touched.
		/// </summary>
		public void ResetUsedColors() {
			for (int i = 0; i < this.arrayUsedColors.Length; i++) {
				this.arrayUsedColors[i] = false;
			}
			this.sameColorList = null;
			this.colorList = null;
			this.sameColorListNoFancyStitch = null;
			this.colorListNoFancyStitch = null;
		}

		/// <summary>
		/// Chooses the repository Guid for the yarn-carrier mode, returning Guid.Empty for null
		/// data, other color kinds, counts past a list's end or an unknown directory.
		/// </summary>
		private Guid GetCaGuid(IDiamondData diamondData) {
			if (null == diamondData) {
				return Guid.Empty;
			}

			if (DiamondColorKind.YarnCarrierColors != diamondData.DiamondColorValue) {
				return Guid.Empty;
			}

			// Example: RepeatCountHorizontal 3 gives index 2, the third Guid. A count of 0 gives
			// -1, which passes the index < Count test, and ElementAt then throws, so counts start
			// at 1.
			int index = diamondData.RepeatCountHorizontal - 1;

			// Without fancy stitch the selected directory is ignored and listCA_NoFancy is used.
			if (false == diamondData.UseFancyStitch) {
				return index < this.listCA_NoFancy.Count ? this.listCA_NoFancy.ElementAt(index) : Guid.Empty;
			}

			// The directory Guid picks one of three lists; a directory that matches none of them
			// falls through to Guid.Empty.
			if (this.dirCAFancyStitch_1_StrokeGuid == diamondData.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid) {
				return index < this.listCA_1_Stroke.Count ? this.listCA_1_Stroke.ElementAt(index) : Guid.Empty;
			}
			if (this.dirCAFancyStitch_2_StrokeGuid == diamondData.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid) {

				return index < this.listCA_2_Stroke.Count ? this.listCA_2_Stroke.ElementAt(index) : Guid.Empty;
			}
			if (this.dirCAFancyStitch_3_6Guid == diamondData.YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid) {

				return index < this.listCA_3_6.Count ? this.listCA_3_6.ElementAt(index) : Guid.Empty;
			}
			return Guid.Empty;
		}
	}
}
