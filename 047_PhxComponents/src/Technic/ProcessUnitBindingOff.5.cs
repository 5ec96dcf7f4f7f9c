
/*
 * Aligns a binding-off range with the active tile's repeat rows, lays the tile's binding-off rows
 * over rows of the state, and sets up fast binding-off. ExtendBindingOffRange gathers the repeat
 * row ranges that fall in binding-off search ranges and widens the needle range of actRangeInfo
 * from them. InsertNotMarkRows walks the tile rows out from the binding-off reference row, pairing
 * some with existing state rows and inserting new state rows for separation rows, and queues each
 * pairing as a RangeInsertInfo in insertList. ComputeDataForFastBindingOff sets isFastBindingOff
 * and maxRacking from control data and the machine gauge. All three read and write shared fields
 * (actKeTile, actRangeInfo, keRegionizedBindingOff, State), which must be set before they run.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic;

public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff, IProcessUnitTechnicBase, IProcessUnitBase
{
	/// <summary>
	/// Collects the tile's repeat row ranges that lie in a BINDING_OFF_RANGE search range, clipped
	/// to it, then widens actRangeInfo by the outermost ranges that start a repeat.
	/// </summary>
	private void ExtendBindingOffRange()
	{
		IList<RepeatRowRange> repeatRowRanges = actKeTile.RepeatRowRanges;
		// Cleared first so the list holds only ranges of the current tile.
		repeatRowRangesOfBindingOffRange.Clear();
		foreach (RepeatRowRange repeatRowRange in repeatRowRanges)
		{
			int rangeStart = repeatRowRange.Span.Start;
			// Span is start plus count, so the end is inclusive: start 10 with count 10 ends at
			// row 19.
			int rangeEnd = repeatRowRange.Span.Start + repeatRowRange.Span.Count - 1;
			foreach (SearchRowRangeSymbol searchRange in searchRowRanges.Where((SearchRowRangeSymbol entry) => entry.symbol == SymbolId.BINDING_OFF_RANGE))
			{
				int searchStart = searchRange.span.Start;
				int searchEnd = searchRange.span.Start + searchRange.span.Count - 1;
				// A repeat range wholly inside the search range is kept unchanged.
				if (rangeStart >= searchStart && rangeEnd <= searchEnd)
				{
					repeatRowRangesOfBindingOffRange.Add(repeatRowRange);
				}
				else
				{
					// Search starts inside the range, so the start is clipped: range 10..19 with
					// search 14..30 gives start 14 and count 10 - (14 - 10) = 6, rows 14..19.
					if (searchStart > rangeStart && searchStart < rangeEnd)
					{
						RepeatRowRange clippedRange = new RepeatRowRange(new PhxSpan<int>(searchRange.span.Start, repeatRowRange.Span.Count - (searchStart - rangeStart)), repeatRowRange.Symbol);
						repeatRowRangesOfBindingOffRange.Add(clippedRange);
						// Skips the end check for this search range, so when the search range lies
						// strictly inside the repeat range only its start is clipped.
						continue;
					}
					// Search ends inside the range, so the end is clipped: range 10..19 with
					// search 5..15 gives start 10 and count 10 - (19 - 15) = 6, rows 10..15.
					if (searchEnd > rangeStart && searchEnd < rangeEnd)
					{
						RepeatRowRange clippedRange2 = new RepeatRowRange(new PhxSpan<int>(rangeStart, repeatRowRange.Span.Count - (rangeEnd - searchEnd)), repeatRowRange.Symbol);
						repeatRowRangesOfBindingOffRange.Add(clippedRange2);
					}
				}
			}
		}
		// At least one range must have been collected, as First and Last throw on an empty list. A
		// leading repeat start lowers FromNeedle by its span count.
		if (repeatRowRangesOfBindingOffRange.First().Symbol == SymbolId.REPEAT_BEGIN || repeatRowRangesOfBindingOffRange.First().Symbol == SymbolId.PATTERN_REPEAT_BEGIN)
		{
			actRangeInfo.FromNeedle -= repeatRowRangesOfBindingOffRange.First().Span.Count;
		}
		// Likewise a trailing repeat start raises ToNeedle by its span count.
		if (repeatRowRangesOfBindingOffRange.Last().Symbol == SymbolId.REPEAT_BEGIN || repeatRowRangesOfBindingOffRange.Last().Symbol == SymbolId.PATTERN_REPEAT_BEGIN)
		{
			actRangeInfo.ToNeedle += repeatRowRangesOfBindingOffRange.Last().Span.Count;
		}
	}

	/// <summary>
	/// Lays the tile's rows that carry no range marks over state rows in four passes: binding-off
	/// rows above and below the reference row paired with existing rows, then separation rows below
	/// and above inserted as new rows.
	/// </summary>
	private void InsertNotMarkRows()
	{
		// True during the three passes below the reference row and reset before the last pass.
		isInsertNotMarkRowsBelowRefRow = true;
		List<KeTile.RowData> list = actKeTile.RowList.ToList();
		// The reference row is the first BINDING_OFF_BEGIN row, or else the first
		// MARGIN_BINDING_OFF_BEGIN row; the tile must hold one, as an index of -1 makes the lookup
		// below throw.
		int refIndex = list.FindIndex((KeTile.RowData entry) => entry.SymbolId == SymbolId.BINDING_OFF_BEGIN);
		if (refIndex == -1)
		{
			refIndex = list.FindIndex((KeTile.RowData entry) => entry.SymbolId == SymbolId.MARGIN_BINDING_OFF_BEGIN);
		}
		int refRowIndex = list[refIndex].RowIndex;
		IRowData row = actRangeInfo.Row;
		actInsideSpans = row.GetInsideShapeSpans();
		int markRowIndex = refRowIndex;
		// Row index of the first row with range marks, used in the last pass to decide whether the
		// reference row of actRangeInfo moves; defaults to the reference row.
		KeTile.RowData markRow = list.FirstOrDefault((KeTile.RowData entry) => entry.RangeMarkRanges != null && entry.RangeMarkRanges.Any());
		if (markRow != null)
		{
			markRowIndex = markRow.RowIndex;
		}
		int stateRowIndex = row.RowIndex;
		int colorIndex = actRangeInfo.RefColorIndex + 1;
		// First pass: binding-off rows above the reference map to consecutive state rows above the
		// reference state row, with colour indices counting up from the reference colour.
		for (int i = refIndex + 1; i < list.Count; i++)
		{
			if (list[i].RangeMarkRanges != null || (list[i].SymbolId != SymbolId.BINDING_OFF_BEGIN && list[i].SymbolId != SymbolId.BINDING_OFF_END))
			{
				continue;
			}
			stateRowIndex++;
			RangeInsertInfo insertInfo = new RangeInsertInfo
			{
				keTile = actKeTile,
				key = keRegionizedBindingOff.Key,
				rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(list[i].RowIndex),
				rowInState = State.GetRowByIndex(stateRowIndex),
				xPosInKe = 0,
				xPoxInState = 0,
				length = 0
			};
			if (insertInfo.rowInKe.IsKnitRow)
			{
				Tuple<Key16, Key16> colors = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, colorIndex);
				AssignColorsToInfo(insertInfo, colors, colorIndex);
				colorIndex++;
			}
			// These rows already exist in the state, so they are not flagged as inserted.
			insertInfo.isInserted = false;
			insertInfo.symbol = list[i].SymbolId;
			INeedleDataSymbolId symbolData = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
			// Records the needle position of the first CASTON_POSITION symbol in the tile row.
			if (symbolData.Contains(SymbolId.CASTON_POSITION))
			{
				insertInfo.xPosCp = symbolData.ToList().FindIndex((SymbolId e) => e == SymbolId.CASTON_POSITION);
				insertInfo.hasCp = true;
			}
			insertInfo.isNotRangeMark = true;
			insertInfo.isVJAvV = actRangeInfo.IsVjavV;
			insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
			ComputeRackingForRow(insertInfo, isVjAvV: true, insertInfo.rowInState);
			insertList.Add(insertInfo);
		}
		// Totals the non-knitting state rows passed over in the second pass; the third pass shifts
		// its insert positions down by this count.
		int skippedRows = 0;
		stateRowIndex = row.RowIndex;
		colorIndex = actRangeInfo.RefColorIndex - 1;
		// For rows below the reference, it walks back through the state to the previous row that
		// knits inside the needle range and counts the rows passed over. When the start is
		// reached without such a row, this tile row is dropped.
		for (int i = refIndex - 1; i >= 0; i--)
		{
			if (list[i].RangeMarkRanges != null || (list[i].SymbolId != SymbolId.BINDING_OFF_BEGIN && list[i].SymbolId != SymbolId.BINDING_OFF_END))
			{
				continue;
			}
			IRowData stateRow = State.GetRowByIndex(stateRowIndex);
			while ((stateRow = ((IStateDataBase)State).GetPreviousRow(stateRow)) != null)
			{
				stateRowIndex--;
				if (sharedMethods.IsRangeKnitting(stateRow, actRangeInfo.FromNeedle, actRangeInfo.ToNeedle))
				{
					break;
				}
				skippedRows++;
			}
			if (stateRow == null)
			{
				continue;
			}
			RangeInsertInfo insertInfo = new RangeInsertInfo
			{
				keTile = actKeTile,
				key = keRegionizedBindingOff.Key,
				rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(list[i].RowIndex),
				rowInState = stateRow,
				xPosInKe = 0,
				xPoxInState = 0,
				length = 0
			};
			if (insertInfo.rowInKe.IsKnitRow)
			{
				Tuple<Key16, Key16> colors = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, colorIndex);
				AssignColorsToInfo(insertInfo, colors, colorIndex);
				colorIndex--;
			}
			insertInfo.isInserted = false;
			insertInfo.symbol = list[i].SymbolId;
			INeedleDataSymbolId symbolData = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
			if (symbolData.Contains(SymbolId.CASTON_POSITION))
			{
				insertInfo.xPosCp = symbolData.ToList().FindIndex((SymbolId e) => e == SymbolId.CASTON_POSITION);
				insertInfo.hasCp = true;
			}
			insertInfo.isNotRangeMark = true;
			insertInfo.isVJAvV = actRangeInfo.IsVjavV;
			insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
			ComputeRackingForRow(insertInfo, isVjAvV: true, insertInfo.rowInState);
			insertList.Add(insertInfo);
		}
		// Third pass: rows below the reference. Binding-off rows and other symbols only step the
		// state index down, while readjust and cast-on separation rows get a new state row
		// inserted.
		stateRowIndex = row.RowIndex;
		colorIndex = actRangeInfo.RefColorIndex - 1;
		byte delayedRows = 0;
		// Delayed cast-off moves a cast-on separation by this many visual rows.
		if (keRegionizedBindingOff.StateData.Module.IsCastOffDelayedForBindOffModules)
		{
			delayedRows = keRegionizedBindingOff.StateData.Module.CastOffDelayedPatternRows;
		}
		bool isDelayApplied = false;
		// Stops before tile row 0 and also once the state index drops below 0.
		for (int i = refIndex - 1; i > 0; i--)
		{
			if (stateRowIndex < 0)
			{
				break;
			}
			if (list[i].RangeMarkRanges != null)
			{
				continue;
			}
			bool isNoVJpossible = false;
			if (list[i].SymbolId != SymbolId.BINDING_OFF_BEGIN && list[i].SymbolId != SymbolId.BINDING_OFF_END)
			{
				if (list[i].SymbolId != SymbolId.READJUST_POSITIONING_BORDER_SEPARATION_BEGIN && list[i].SymbolId != SymbolId.CASTON_SEPARATION)
				{
					stateRowIndex--;
					continue;
				}
				RangeInsertInfo rangeInsertInfo = new RangeInsertInfo
				{
					keTile = actKeTile,
					key = keRegionizedBindingOff.Key,
					rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(list[i].RowIndex)
				};
				INeedleDataSymbolId symbolData = rangeInsertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
				if (symbolData.Contains(SymbolId.CASTON_POSITION))
				{
					rangeInsertInfo.xPosCp = symbolData.ToList().FindIndex((SymbolId e) => e == SymbolId.CASTON_POSITION);
					rangeInsertInfo.hasCp = true;
				}
				if (list[i].SymbolId == SymbolId.CASTON_SEPARATION)
				{
					// The delay applies once per run of separation rows: visual row 12 with a
					// delay of 3 targets visual row 9, so the last state row of
					// visualRowRanges[8]. Visual rows are numbered from 1, and a target of 0 or
					// below clamps to state row 0.
					if (delayedRows > 0 && !isDelayApplied)
					{
						int visualRow = State.GetRowByIndex(stateRowIndex).VisualRowNumber - delayedRows;
						Range<int>[] visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);
						if (visualRow <= 0)
						{
							stateRowIndex = 0;
						}
						else
						{
							stateRowIndex = visualRowRanges.ElementAt(visualRow - 1).To;
							isNoVJpossible = true;
						}
						isDelayApplied = true;
					}
				}
				else
				{
					// A readjust row ends the run, so the next cast-on separation applies the
					// delay again.
					isDelayApplied = false;
				}
				// Offset by skippedRows so insertion happens relative to the knitting rows found
				// in the second pass.
				rangeInsertInfo.rowInState = InsertRow(stateRowIndex - skippedRows, rangeInsertInfo, isNoVJpossible, !rangeInsertInfo.hasCp);
				rangeInsertInfo.xPosInKe = 0;
				rangeInsertInfo.xPoxInState = 0;
				rangeInsertInfo.length = 0;
				if (rangeInsertInfo.rowInKe.IsKnitRow)
				{
					Tuple<Key16, Key16> colors = GetColorFromRange(rangeInsertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, colorIndex);
					AssignColorsToInfo(rangeInsertInfo, colors, colorIndex);
					colorIndex--;
				}
				rangeInsertInfo.isInserted = true;
				rangeInsertInfo.symbol = list[i].SymbolId;
				rangeInsertInfo.isNotRangeMark = true;
				rangeInsertInfo.isVJAvV = actRangeInfo.IsVjavV;
				rangeInsertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
				ComputeRackingForRow(rangeInsertInfo, isVjAvV: true, rangeInsertInfo.rowInState);
				insertList.Add(rangeInsertInfo);
				// After an insert at a delayed position, the index is stepped back up by one.
				if (isNoVJpossible)
				{
					stateRowIndex++;
				}
			}
			else
			{
				stateRowIndex--;
			}
		}
		// Fourth pass: rows above the reference, with the state index advancing by one per
		// unmarked tile row unless a delay set it.
		isInsertNotMarkRowsBelowRefRow = false;
		stateRowIndex = row.RowIndex;
		colorIndex = actRangeInfo.RefColorIndex + 1;
		isDelayApplied = false;
		for (int i = refIndex + 1; i < list.Count; i++)
		{
			if (stateRowIndex >= State.NrOfRows)
			{
				break;
			}
			if (list[i].RangeMarkRanges != null)
			{
				continue;
			}
			bool advanceRow = true;
			if (list[i].SymbolId == SymbolId.READJUST_POSITIONING_BORDER_SEPARATION_BEGIN || list[i].SymbolId == SymbolId.CASTON_SEPARATION)
			{
				RangeInsertInfo rangeInsertInfo2 = new RangeInsertInfo
				{
					keTile = actKeTile,
					key = keRegionizedBindingOff.Key,
					rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(list[i].RowIndex)
				};
				INeedleDataSymbolId symbolData = rangeInsertInfo2.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
				if (symbolData.Contains(SymbolId.CASTON_POSITION))
				{
					rangeInsertInfo2.xPosCp = symbolData.ToList().FindIndex((SymbolId e) => e == SymbolId.CASTON_POSITION);
					rangeInsertInfo2.hasCp = true;
				}
				if (list[i].SymbolId == SymbolId.CASTON_SEPARATION)
				{
					if (delayedRows > 0 && !isDelayApplied)
					{
						// Visual row 5 with a delay of 2 targets visualRowRanges[6].From. A target
						// past the last visual row clamps to the final state row and still
						// advances.
						int visualRow = State.GetRowByIndex(stateRowIndex).VisualRowNumber + delayedRows;
						Range<int>[] visualRowRanges2 = State.GetVisualRowRanges(0, State.NrOfRows - 1);
						if (visualRow > visualRowRanges2.Length)
						{
							stateRowIndex = visualRowRanges2.Last().To;
						}
						else
						{
							stateRowIndex = visualRowRanges2.ElementAt(visualRow - 1).From;
							// The delayed position is used as is, so the index is not advanced
							// after this row.
							advanceRow = false;
						}
						isDelayApplied = true;
					}
				}
				else
				{
					isDelayApplied = false;
				}
				rangeInsertInfo2.rowInState = InsertRow(stateRowIndex, rangeInsertInfo2, advanceRow, !rangeInsertInfo2.hasCp);
				rangeInsertInfo2.xPosInKe = 0;
				rangeInsertInfo2.xPoxInState = 0;
				rangeInsertInfo2.length = 0;
				if (rangeInsertInfo2.rowInKe.IsKnitRow)
				{
					Tuple<Key16, Key16> colors = GetColorFromRange(rangeInsertInfo2.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, colorIndex);
					AssignColorsToInfo(rangeInsertInfo2, colors, colorIndex);
					colorIndex++;
				}
				rangeInsertInfo2.isInserted = true;
				rangeInsertInfo2.symbol = list[i].SymbolId;
				rangeInsertInfo2.isNotRangeMark = true;
				rangeInsertInfo2.isVJAvV = actRangeInfo.IsVjavV;
				rangeInsertInfo2.multiPieceNumber = actRangeInfo.MultiPieceNumber;
				// Unlike the passes below the reference, racking here is computed with isVjAvV
				// false.
				ComputeRackingForRow(rangeInsertInfo2, isVjAvV: false, rangeInsertInfo2.rowInState);
				insertList.Add(rangeInsertInfo2);
				// When the first marked row lies at or above this tile row, the inserted row
				// becomes the reference row of actRangeInfo and its index is stored.
				if (markRowIndex >= list[i].RowIndex)
				{
					actRangeInfo.Row = rangeInsertInfo2.rowInState;
					actRangeInfoReferenceRowIndex = actRangeInfo.Row.RowIndex;
				}
			}
			if (advanceRow)
			{
				stateRowIndex++;
			}
		}
	}

	/// <summary>
	/// Turns on fast binding-off when the tile's rows hold a fast bind-off control value, and
	/// derives maxRacking from the machine gauge.
	/// </summary>
	private void ComputeDataForFastBindingOff()
	{
		isFastBindingOff = false;
		int rowIndex = actKeTile.RowList.First().RowIndex;
		int rowIndex2 = actKeTile.RowList.Last().RowIndex;
		// Searches the control data from the tile's first row index to its last.
		List<ControlDataRange> source = (List<ControlDataRange>)keRegionizedBindingOff.StateData.GetControlDataRanges(ControlDataKind.ControlDataTechnicalParameterFastBindOffValue, rowIndex, rowIndex2);
		if (source != null && source.Any())
		{
			isFastBindingOff = true;
			GaugeElement gaugeElement = GaugeDefinition.Find(machineData.Attrib.Gauges.GaugeId);
			if (gaugeElement == null)
			{
				throw new Exception("Invalid gauge id found!");
			}
			// Half the rear bed's maximum rack scaled by needles per inch, truncated to sbyte:
			// MaxRackRear 4 at 12 needles per inch gives 4 * 12 / 2 = 24.
			maxRacking = (sbyte)((double)(int)machineData.Attrib.NeedleBed.MaxRackRear * gaugeElement.NeedlesPerInch / 2.0);
		}
	}
}
