using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  // Dieses Interface kapselt die wichtigsten Datenfelder einer KE beim Einfügen in ein Muster (IKEInsert).
  // Wird in diesem Interface nachträglich etwas hinzugefügt, auch im von diesem Interface abgeleiteten
  // Interface IKeDataIntern hinzufügen.
	public interface IKeData
	{
		/// <summary>
		/// Null when this entry describes a KA; code that handles both kinds must test
		/// IsKnittingArrangement before dereferencing it.
		/// </summary>
		IRegionizedModuleData KeElemData { get; set; } // Achtung: Wert ist null für den Fall einer KA.
		KeKey16 KeIndex { get; set; }



		/// <summary>
		/// Undefined when this entry describes a KE, so read it only after IsKnittingArrangement
		/// returned true.
		/// </summary>
		IModuleArrangementData KaElemData { get; set; } // Achtung: Wert in nicht definiert für den Fall einer KE.

		int XStart { get; set; }
		int Width { get; set; }
		/// <summary>
		/// Counts every visual row of the KE, search and repeat rows included, so it can exceed the
		/// number of technic rows.
		/// </summary>
		int NumberVisualRows { get; set; } // Anzahl aller visuellen Zeilen einer KE (einschließlich SearchActionModulTransfer und RepeatAction)
		int NumberTiles { get; set; }
		bool IsOriginalKE { get; set; }



		// Diese Felder werden (nur) im Falle einer KE belegt (nicht im Falle einer KA):
		bool IsNaModul { get; set; }
		/// <summary>
		/// The per-visual-row arrays below are indexed first by tile, then by visual row index
		/// within that tile, and are filled only for a KE.
		/// </summary>
		int[][] VisualRowDontCares { get; set; }
		int[][] VisualRowFirstNoDontCares { get; set; }
		int[][] VisualRowLastNoDontCares { get; set; }
		byte[][][] KeVisualRowState { get; set; }
		int[][] VisualRowRowsCount { get; set; }
		int[][] VisualRowTechnicRowId { get; set; } // die KE-relative TechnicRow, zu der eine visuelle Zeile gehört
		int[][] VisualRowLastTechnicRowId { get; set; } // die letzte KE-relative TechnicRow, zu der eine visuelle Zeile gehört
		int[][] VisualRowsVisualRowNumber { get; set; } // Z. B. der SearchLine die VisualRowNumber des SearchActionModulTransfer
		bool[][] VisualRowsIsRangeMark { get; set; } // Wenn true, muss dies im Bild besonders markiert werden
		List<Key16>[][] VisualRowsCycles { get; set; } // Die beteiligten Farben in einer visuellen Zeile.
		/// <summary>
		/// One span list per tile and visual row, because a single visual row can cover several
		/// KE-relative technic rows.
		/// </summary>
		PhxSpan<int>[][][] VisualRowRowConnection { get; set; } // die KE-relativen TechnicRows, zu der eine visuelle Zeile gehört
		KeTile[] KeTiles { get; set; }
		int[][] VisualRowsTechnicReferenceRowId { get; set; }


		// Diese Felder werden (nur) im Falle einer KA belegt (nicht im Falle einer KE):
		int ColorCount { get; set; }
		/// <summary>
		/// Filled only for a KA; within each KE row the pattern colours come before the stitch
		/// colours, and that order is fixed.
		/// </summary>
		IColorLut[][] ColorLut { get; set; }
		// Die Farben der Muster- oder Maschenfarben der KA. Bei Basismodul-KAs gibt es genau einen
		// Farben-Lut pro KE-Zeile.
		// Bei Streifenmodul- und Stehmodul-KAs können es auch mehr sein. Die Reihenfolge ist
		// innerhalb einer KE-Zeile immer: Erst die Musterfarben, dann die Maschenfarben.

		int VisualRowOffset { get; set; }

		byte Lage { get; set; }

		bool HandlingAsDrawingModul { get; set; }

		bool IsDrawingModul();
		bool IsTechnicModul();
		bool IsDesignTechnicModule();
		bool IsKnittingArrangement();
		/// <summary>
		/// The parameter order is tile first, then visual row; IsModuleArrVisRow takes them the
		/// other way round.
		/// </summary>
		bool IsSearchRow(int tileNumber, int vRow);
		bool IsRepeatRow(int tileNumber, int vRow);
		/// <summary>
		/// This overload is for a KE; the KA overload takes IModuleArrangementData, and each fills
		/// only the fields of its own kind.
		/// </summary>
		void Init(IRegionizedModuleData iKeElemData, IKEInsert keInsert, KeTile[] keTiles);
		void Init(IModuleArrangementData iKaElemData, IKEInsert keInsert, KeTile[] keTiles);
		bool IsModuleArrVisRow(int vRow, int tileNumber);

		// Ermitteln grundlegender Daten der KE bzw. der KA:
		bool GetTileNumberAndVRowIndex(int vRow, out int tileNumber, out int vRowIndex);
		// dabei ist als tileNumber eigentlich Index gemeint
		/// <summary>
		/// Ermittelt die Zeilennummer innerhalb der Kachel mit dem Index vRowIndexIn.
		/// </summary>
		/// <param name="vRowIndex">Die zu bestimmende Zeile.</param>
		/// <param name="tileNumber">Der Index der Kachel.</param>
		/// <param name="vRowIndexOut">Die Übereinstimmende Zeile, für die nächste Kachel.</param>
		bool GetVRowIndexFromLogicVRow(int vRowIndex, int tileNumber, out int vRowIndexOut);
		int GetFirstExecuteRowInTile(int tileNumber);
		/// <summary>
		/// The returned row is a visual row index inside the tile, not an absolute visual row.
		/// </summary>
		int GetAssociatedSearchRow(int tileNumber); // alle VisualRows sind immer auf VisualRowIndex bzw. vRowIndex bezogen
		int GetAssociatedRepeatRow(int tileNumber);


		
		/// <summary>
		/// Computes the line state for one tile only, so call it once for each tile that is used.
		/// </summary>
		void CalcLineState(int tileNumber);
	}
}
