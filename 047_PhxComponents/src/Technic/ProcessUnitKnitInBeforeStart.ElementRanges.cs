/*
 * Splits the inserted knitting element's needle range into segments and matches them to the shape
 * ranges so insert info can be computed for each. GetSearchAndRepeatRowRanges reads the symbol row
 * marked SearchMove and the outside and front-colour rows marked RepeatMove. It cuts the needle
 * range into runs of equal values and gives each run a group index. GetColumnRangesFromKe walks
 * shapeRangeList in order, pairs each shape range with the next group whose outside flag matches,
 * and stops with a message on the first shape range that has no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
	{
		#region GetColumnRangesFromKe
		/// <summary>
		/// Rebuilds insertRangeList and returns false on the first failure, whether from CheckKe,
		/// from ComputeInsertInfoForShapeRange or from a shape range with no group left to match.
		/// </summary>
		private bool GetColumnRangesFromKe()
		{
			insertRangeList = new List<InsertInfo>();

			List<SearchAndRepeatRowInfo> srList = GetSearchAndRepeatRowRanges();

			if(!CheckKe(srList))
			{
				return false;
			}

			int srListKeIndex = 0;             //Index des Elements im srList der Ke an der akutellen Stelle

			foreach (ShapeRangeInfo shapeRange in shapeRangeList)
			{
				bool found = false;

				// The last segment's group index, or 0 when there are no segments, so every shape
				// range gets the same value.
				int shapeRangeKeIndex = srList.Any() ? srList.Last().shapeRangeIndex : 0;
				while (srListKeIndex < srList.Count)
				{
					if (srList[srListKeIndex].outside == shapeRange.outside)
					{
						// Gathers the whole group of the matched entry, then skips past it so the
						// next shape range searches only the segments after it. Segments skipped
						// for a mismatch are never tried again.
						List<SearchAndRepeatRowInfo> keList = srList.FindAll(entry => entry.shapeRangeIndex == srList[srListKeIndex].shapeRangeIndex);
						if(!ComputeInsertInfoForShapeRange(keList, shapeRange, shapeRangeKeIndex))
						{
							return false;
						}
						found = true;
						srListKeIndex = srListKeIndex + keList.Count;
						break;
					}

					srListKeIndex++;
				}

				if (!found)
				{
					// The message points at a rectangle over the shape range's first to last
					// column in the base row.
					var firstColumn = State.GetColumnByIndex(shapeRange.span.Start);
					var lastColumn = State.GetColumnByIndex(shapeRange.span.Start + shapeRange.span.Count - 1);
					var rowId = State.GetRowByIndex(baseRowRefIndex).RowId;

					var pos = new Position<uint>(firstColumn.ColumnId, rowId);
					string searchSyntax = searchSyntaxGenerator.SearchRectangleById(firstColumn.ColumnId, rowId, lastColumn.ColumnId, rowId);

					AddMessage(new KIS_CorrespondingKePositionNotFoundMessage(ke.MetaData.Name, State, searchSyntax, pos));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the segments in needle order, or an empty list when the element lacks a
		/// SearchMove or RepeatMove row.
		/// </summary>
		private List<SearchAndRepeatRowInfo> GetSearchAndRepeatRowRanges()
		{
			PhxSpan<int> area = new PhxSpan<int>();

			bool found = false;
			bool isOutside = false;

			SymbolId[] symbolList = null;
			SymbolId[] outsideList = null;
			Key16[] colorIndexList = null;

			foreach (RowRangeInfo entry in insertRowList)
			{
				// Only the first SearchMove row and the first RepeatMove row are used, and the
				// loop stops once both are found.
				if (!found && entry.symbol == SymbolId.SearchMove)
				{
					ke.StateData.GetRowByIndex(entry.rowIndexKe).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out symbolList);
					found = true;
				}
				if (!isOutside && entry.symbol == SymbolId.RepeatMove)
				{
					ke.StateData.GetRowByIndex(entry.rowIndexKe).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out outsideList);
					ke.StateData.GetRowByIndex(entry.rowIndexKe).GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out colorIndexList);
					isOutside = true;
				}
				if (isOutside == true && found == true)
					break;
			}

			if(symbolList == null || outsideList == null || colorIndexList == null)
				return new List<SearchAndRepeatRowInfo>();

			// The scan covers only the needle span of the first insert row.
			area.Start = insertRowList.First().fromNeedle;
			area.Count = insertRowList.First().toNeedle - area.Start + 1;

			int i = area.Start;
			SymbolId symbol = symbolList[i];
			SymbolId outside = outsideList[i];
			Key16 colorIndex = colorIndexList[i];

			List<SearchAndRepeatRowInfo> resultList = new List<SearchAndRepeatRowInfo>();
			// j runs one past the last needle so the final run is closed there. For Start 10 and
			// Count 5, needles 10 to 14 are read and j = 15 closes the last segment.
			for (int j = i + 1; j <= area.Start + area.Count; j++)
			{
				// A run goes on while colour key, symbol and outside symbol all match the run's
				// first needle.
				if (j < area.Start + area.Count && colorIndexList[j].Key == colorIndex.Key && symbolList[j] == symbol && outsideList[j] == outside)
				{
					continue;
				}
				else
				{
					SearchAndRepeatRowInfo entry = new SearchAndRepeatRowInfo()
					{
						fromPosKe = i,
						length = j - i,
						symbol = symbolList[j - 1],
						colorIndex = colorIndexList[j - 1],
						outside = (outsideList[j - 1] == SymbolId.Outside)
					};

					resultList.Add(entry);

					// The end of the range closes the last segment. A Stop needle ends the scan, and
					// the segment it starts is not added.
					if (j == area.Start + area.Count || symbolList[j] == SymbolId.Stop)
						break;

					i = j;
					colorIndex = colorIndexList[j];
					symbol = symbolList[j];
					outside = outsideList[j];
				}
			}

			// Each outside segment gets its own group, and a run of inside segments shares one.
			// For the order in, in, out, out, in, the groups are 0, 0, 1, 2, 3, because
			// lastOutside is set after an inside segment and forces a step before the next outside
			// segment.
			int shapeRangeindex = 0;
			bool lastOutside = false;
			var result = resultList.ToArray();
			for (int k = 0; k < resultList.Count; k++)
			{
				if (result[k].outside)
				{
					if (lastOutside)
					{
						shapeRangeindex++;
						lastOutside = false;
					}

					result[k].shapeRangeIndex = shapeRangeindex;
					shapeRangeindex++;
				}
				else
				{
					if (result[k].colorIndex.Key != colorIndexList[result[k].fromPosKe].Key)
					{
						shapeRangeindex++;
					}

					result[k].shapeRangeIndex = shapeRangeindex;
					lastOutside = true;
				}

			}
		
			// The group indexes were written into result, so the list is built from result rather
			// than resultList.
			return result.ToList();
		}
		#endregion
	}
}
