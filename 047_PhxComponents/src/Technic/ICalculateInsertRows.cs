using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Parameter set for calculating inserted rows. Callers fill the properties before the
	/// calculation reads them.
	/// </summary>
	public interface ICalculateInsertRows
	{
		IRowData RowData { get; set; }
		IRowData RowInsertConsiderCollectiveLayer { get; set; }
		/// <summary>
		/// NX is the insert position. BorderNX and OtherBorderNX are the two border positions
		/// around it.
		/// </summary>
		int NX { get; set; }
		int BorderNX { get; set; }
		int OtherBorderNX { get; set; }
		int BorderRackStep { get; set; }
		ExpandFlags ExpandPresetting { get; set; }
		int SpanLen { get; set; }

		/// <summary>
		/// The arrangement itself, with KANumber and CANumber as the keys of the knitting and color
		/// arrangements.
		/// </summary>
		IKAArrangement KAArrangement { get; set; }
		Key16 KANumber { get; set; }
		Key16 CANumber { get; set; }

		int XMaPosition { get; set; }
		byte StatePattern { get; set; }
		byte StateModul { get; set; }
		KwLayer Layer { get; set; }
		uint PostTransferNr { get; set; }
		bool IsFormTransfer { get; set; }
		bool HasIgnoreCheckNaInRange { get; set; }
		bool IsSpecialMode { get; set; }
		bool IsUseCaMode { get; set; }

		bool IsOriginalMaWithNaColor { get; set; }
		bool IsNoCaAndColorlessVRowInfoMoved { get; set; }

		/// <summary>
		/// In case of having module rows in CARow, the ma has shifted or ca has move inserted rows. 
		/// This is a reference to the ma to always use the same wrack-row- and party alignment as before the ca-update-process
		/// </summary>
		IRowData IRowCaTransferShape { get; set; }
	}
}
