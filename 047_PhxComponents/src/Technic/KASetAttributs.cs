/*
 * Collects what is needed to place form-module attributes at a column: the rows, the insert and
 * element columns, lengths, cover widths, lying looks, and repeat and search row ranges. One
 * constructor takes most values from a form module attribute and its sub attribute and keeps both.
 * The other takes every value directly and leaves both null.
 * RemoveSpecialRepeatSymbolsAndNoColorSpans edits the repeat range list in place using the search
 * colours, and marks the sub attribute's tile as filtered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

public class KASetAttributs {
	public KAFormModAttrib.KAFormModSubAttrib kaFMS;
	public KAFormModAttrib kaFMA;
	public IRowData kaSearchRowData;
	public IRowData kaRepeatRowData;
	public IRowData kaAttributRowData;
	public int columnMa;
	public int columnKe;
	public int length;
	public int lengthNarrowingWidening;
	public ShapeNarrowingLook shapeLying;
	public ShapeNarrowingLook shapeLying2;
	public AttribSide side;
	public byte coverWidth;
	public byte coverWidth2;
	public IList<RepeatRowRange> repeatRowRanges;
	public IList<SearchRowRange> searchRowRanges;
	public CompareAttribut comparison;
	public UInt16 distanceAttributeValue;
	public byte attribNeck;
	public KwLayer layer;
	public KwMasterAndDocking kwMasterDocking;
	public AttribGroup group;
	public SymbolId[] allocSymbolId;
	public int knittingElementTypes;


	/// <summary>
	/// Side, layer and group come from the sub attribute and its tile, while comparison, neck value
	/// and docking come from the form module attribute. The range lists are whatever objects the
	/// tile's KeTile returns, and the filter below edits those objects.
	/// </summary>
	public KASetAttributs(IRowData iSearchrow, IRowData iRepeatrow, IRowData iAttributerow, Int32 colKaInsert, Int32 colKe,
			Int32 nLengthSegmentEntry, Int32 lengthNarrowingWidening, Byte coverWidth, Byte coverWidth2,
			ShapeNarrowingLook sLyingType, ShapeNarrowingLook sLyingType2, KAFormModAttrib.KAFormModSubAttrib kaFMS, KAFormModAttrib kaFMA,
			SymbolId[] naAllocSymbolId)
	{
		kaSearchRowData = iSearchrow;
		kaRepeatRowData = iRepeatrow;
		kaAttributRowData = iAttributerow;
		columnMa = colKaInsert;
		columnKe = colKe;
		length = nLengthSegmentEntry;
		this.lengthNarrowingWidening = lengthNarrowingWidening;
		side = kaFMS.GetAttributeSide();
		this.coverWidth = coverWidth;
		this.coverWidth2 = coverWidth2;
		shapeLying = sLyingType;
		shapeLying2 = sLyingType2;
		repeatRowRanges = kaFMS.FKeTile.KeTile.RepeatRowRanges;
		searchRowRanges = kaFMS.FKeTile.KeTile.SearchRowRanges;
		comparison = kaFMA.Comparison;
		distanceAttributeValue = kaFMS.FKeTile.MinDistanceAttributeValue;
		attribNeck = kaFMA.AttributeInsideSpanWithinOutside;
		layer = kaFMS.FKeTile.GetLayer();
		kwMasterDocking = kaFMA.KwMasterDocking;
		group = kaFMS.FKeTile.GetGroup();
		allocSymbolId = naAllocSymbolId;
		knittingElementTypes = (Int32)kaFMS.FormModKeyKind;

		this.kaFMS = kaFMS;
		this.kaFMA = kaFMA;
	}

	public KASetAttributs(IRowData iSearchrow, IRowData iRepeatrow, IRowData iAttributrow, Int32 colKaInsert, Int32 colKe,
				Int32 nLengthSegmentEntry, Int32 lengthNarrowingWidening,
				ShapeNarrowingLook sLyingType, ShapeNarrowingLook sLyingType2, AttribSide side, byte coverWidth, Byte coverWidth2,
				IList<RepeatRowRange> repeatRowRanges, IList<SearchRowRange> searchRowRanges, CompareAttribut comparison, UInt16 distanceAttributeValue, Byte attribNeck, KwLayer layer,
				KwMasterAndDocking kwMasterDocking,
				Phx.Components.Data.PatternData.State.AttribGroup group, SymbolId[] allocSymbolId, Int32 knittingElementTypes) {
		kaSearchRowData = iSearchrow;
		kaRepeatRowData = iRepeatrow;
		kaAttributRowData = iAttributrow;
		columnMa = colKaInsert;
		columnKe = colKe;
		length = nLengthSegmentEntry;
		this.lengthNarrowingWidening = lengthNarrowingWidening;

		shapeLying = sLyingType;
		shapeLying2 = sLyingType2;
		this.side = side;
		this.coverWidth = coverWidth;
		this.coverWidth2 = coverWidth2;
		this.repeatRowRanges = repeatRowRanges;
		this.searchRowRanges = searchRowRanges;
		this.comparison = comparison;
		this.distanceAttributeValue = distanceAttributeValue;
		this.attribNeck = attribNeck;
		this.layer = layer;
		this.kwMasterDocking = kwMasterDocking;
		this.group = group;
		this.allocSymbolId = allocSymbolId;
		this.knittingElementTypes = knittingElementTypes;


		// With both null, the filter has no tile flag to read or set, so it filters again on every
		// call.
		kaFMS = null;
		kaFMA = null;
	}

	/// <summary>
	/// Removes repeat row ranges that lie outside the search colors and merges color edge repeat ranges into their neighbour.
	/// </summary>
	/// <param name="colKe"></param>
	/// <param name="nLength">the new actual length</param>
	public void RemoveSpecialRepeatSymbolsAndNoColorSpans(Int32 colKe, Int32 nLength)
	{
		// The flag lives on the tile, so every object built from the same sub attribute skips the
		// work once any of them has filtered.
		if (null != kaFMS && kaFMS.FKeTile.HasFilteredRepeatRowRanges) {   //nur einmal ausführen
			return;
		}

		// repeatRowRanges must be non-null here. This count is taken before any removal and seeds
		// the right-side loop.
		Int32 nRepeatRowRangesCount = repeatRowRanges!.Count;
		// A single range is marked done without filtering only when kaFMS is set. With kaFMS null,
		// the method goes on and may still remove that range.
		if (null != kaFMS && 1 == nRepeatRowRangesCount) {
			kaFMS.FKeTile.HasFilteredRepeatRowRanges = true;
			return;
		}

		//if we have a color edge symbol, all is well
		if (repeatRowRanges!.Any(i => ((SymbolId?)i.Symbol).IsRepeatColorEdgeSymbol())) {
			if (null != kaFMS) {
				kaFMS.FKeTile.HasFilteredRepeatRowRanges = true;
			}
			return;
		}

		// The colour table must reach the highest row index of any range. It is sized as the
		// highest range end of either list plus the larger first start as spare entries.
		// Example: search spans (2,3) and (5,4) end at 9, giving 9 + 2 = 11 entries.
		Int32 nMaxHist = Math.Max(searchRowRanges!.Select(s => s.Span.Start + s.Span.Count).DefaultIfEmpty(0).Max(),
					repeatRowRanges!.Select(s => s.Span.Start + s.Span.Count).DefaultIfEmpty(0).Max());
		// An empty list adds 0 both to nMaxHist and to the spare count, so if both lists are empty
		// the table has no entries.
		var firstSearch = searchRowRanges!.FirstOrDefault();
		Int32 nFirstSearchRowRangeStart = firstSearch != null ? firstSearch.Span.Start : 0;
		var firstRepeat = repeatRowRanges!.FirstOrDefault();
		Int32 nFirstRepeatRowRangeStart = firstRepeat != null ? firstRepeat.Span.Start : 0;
		Key16[] apKeyHist = new Key16[nMaxHist +
						Math.Max(nFirstSearchRowRangeStart, nFirstRepeatRowRangeStart)];
		apKeyHist.Initialize();
		// Each row covered by a search range gets that range's colour; where ranges overlap, the
		// later one wins. Rows that no range covers keep their initial value.
		foreach (SearchRowRange sr in searchRowRanges!) {
			for (Int32 i = sr.Span.Start; i < sr.Span.Start + sr.Span.Count; i++) {
				apKeyHist[i] = sr.Color;
			}
		}

		// RightSide walks forward and merges a colour edge range into the following range. Every
		// other side walks backward and merges into the preceding range.
		if (AttribSide.RightSide == side) {
			Int32 nRepCount = nRepeatRowRangesCount;
			for (Int32 i = 0; i < nRepCount;) {
				RepeatRowRange rr = repeatRowRanges!.ElementAt(i);
				// A range is dropped when both its first and last rows hold the empty colour key;
				// the rows between them are not checked. After a removal, i is not advanced,
				// because the next range has moved into slot i.
				if ((Key16.Empty.Key == apKeyHist[rr.Span.Start].Key) && (Key16.Empty.Key == apKeyHist[rr.Span.Start + rr.Span.Count - 1].Key)) {
					repeatRowRanges.RemoveAt(i);
					nRepCount = repeatRowRanges.Count;
				} else if (SymbolId.RepeatColorEdge == rr.Symbol && i + 1 < nRepCount) {
					RepeatRowRange rrNext = repeatRowRanges.ElementAt(i + 1);
					// The following range is stretched back to start where the edge range started:
					// edge (4,2) followed by (6,3) gives (4,5). An edge range in last position has
					// no successor and is kept.
					rrNext.Span = new(rr.Span.Start, rrNext.Span.Count + rr.Span.Count);
					repeatRowRanges.RemoveAt(i);
					nRepCount = repeatRowRanges.Count;
				} else {
					++i;
				}
			}
		} else
		{
			Int32 nRepCount = repeatRowRanges!.Count - 1;
			// Walking from the end keeps RemoveAt(i) from shifting ranges that have not been
			// visited yet.
			for (Int32 i = nRepCount; 0 <= i; --i) {
				RepeatRowRange rr = repeatRowRanges!.ElementAt(i);
				if ((Key16.Empty.Key == apKeyHist[rr.Span.Start].Key) && (Key16.Empty.Key == apKeyHist[rr.Span.Start + rr.Span.Count - 1].Key)) {
					repeatRowRanges.RemoveAt(i);
				} else if (SymbolId.RepeatColorEdge == rr.Symbol && 0 <= i - 1) {
					RepeatRowRange rrNext = repeatRowRanges.ElementAt(i - 1);
					// The preceding range keeps its start and takes in the edge range's rows:
					// (2,3) followed by edge (5,2) gives (2,5). An edge range at index 0 is kept.
					rrNext.Span = new(rrNext.Span.Start, rrNext.Span.Count + rr.Span.Count);
					repeatRowRanges.RemoveAt(i);
				}
			}
		}
		// The flag is set last, so an exception above, such as an index outside the colour table,
		// leaves the tile unmarked.
		if (null != kaFMS) {
			kaFMS.FKeTile.HasFilteredRepeatRowRanges = true;
		}
	}
}
