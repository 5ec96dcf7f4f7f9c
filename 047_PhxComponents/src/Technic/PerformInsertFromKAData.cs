/*
 * Property bag carrying the parameters of one insert from KA data, with no behavior of its own. It
 * groups the source side (IKA, the reference knit row, position, visual row, KE data and color
 * lookup tables), the destination side (state, destination and original rows, target position and
 * length, and a delete range), and module placement values such as offsets, search ranges, repeat
 * count, tile number, left and right expansion and the enable positions. Callers fill and read the
 * properties directly.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using static System.Collections.Specialized.BitVector32;

namespace Phx.Components.Technic
{
	public class PerformInsertFromKAData : IPerformInsertFromKAData
	{
		public IModuleArrangementData IKA { get; set; }
		public IRowData KnitRowReferenceKa { get; set; }
		public int PositionFromKa { get; set; }
		public int VisualRow { get; set; }
		public IKeData KeData { get; set; }
		/// <summary>
		/// Jagged array of color lookup tables; ColorCount is kept separately and nothing here ties
		/// the two together.
		/// </summary>
		public IColorLut[][] ModulColorLut { get; set; }
		public int ColorCount { get; set; }

		public IStateDataBase DestState { get; set; }
		public IRowData DestKnitRow { get; set; }
		public IRowData OriginalKnitRow { get; set; }
		public int PositionTo { get; set; }
		public int Length { get; set; }
		public int DeletePositionTo { get; set; }
		public int DeleteLength { get; set; }

		public int ModulNr { get; set; }
		public ushort XOffset { get; set; }
		public ushort XOffsetColorSearchRange { get; set; }
		public ushort ModulPosition { get; set; }
		public int KnittingSearchRange { get; set; }
		public int Count { get; set; }
		public int OffsetMultipleInsert { get; set; }
		public int TileNumber { get; set; }
		public int ExpansionL { get; set; }
		public int ExpansionR { get; set; }
		public int InsertFromMAMask { get; set; }
		public bool[][] PBEnablePosition { get; set; }	// bereits editierte Positionen im Update Modus
		public bool IsStartDoubling { get; set; }
	}
}
