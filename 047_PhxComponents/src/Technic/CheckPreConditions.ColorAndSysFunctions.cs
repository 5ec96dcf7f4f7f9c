/*
 * Runs precondition checks on a pattern state: colors the machine does not allow, yarn carrier
 * types that conflict on one track, and rows whose system functions fit no allowed combination.
 * The color check first normalises the row range, then clears colors on OutsideForm needles in the
 * state itself, then gathers invalid colors into error messages. Position helpers group (row,
 * column) points into runs of adjacent columns per row. These runs become needle positions or
 * search queries for messages. System functions are found by mapping each needle action through a
 * dictionary and testing the result against allowed combinations.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using System.Threading.Tasks;

namespace Phx.Components.Technic
{
	public partial class CheckPreConditions : ICheckPreConditions
	{
		#region ColorChange

		/// <summary> 
		/// Check if the State contains colors that are not allowed by machine (e.g. racking color == design color).
		/// </summary>
		/// <param name="state">Working state</param>
		/// <param name="beautifyRowsWithRacking">not used</param>
		/// <param name="errorList">Target list for found errors; if null, the check stops at the first invalid color</param>
		/// <param name="fromRowIndex">First row index</param>
		/// <param name="toRowIndex">Last row index</param>
		/// <returns>True if not allowed colors were found and reported.</returns>
		private bool CheckForNotAllowedColors(IStateDataBase state, bool beautifyRowsWithRacking, ref List<EvidenceMessage>? errorList, int fromRowIndex = -1, int toRowIndex = -1)
		{
			// The range is normalised before any use, so the clearing step and the color query
			// below work on the same valid rows.
			CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
			// This changes the state before checking: colors on OutsideForm needles are cleared,
			// so they are never reported as invalid.
			SetOutsideFormToNoColor(state, fromRowIndex, toRowIndex);
			// The shared helper is given this state here, before its row-range query below.
			sharedMethods.State = state;

			// Sets keep each color key once, so a color used on many needles gives one query or
			// message.
			var invalidDesignColorItems = new HashSet<Key16>();
			var invalidRackingColorItems = new HashSet<Key16>();

			// Design colors
			foreach (var activeDesignColor in sharedMethods.GetAllDesignColorsFromState(fromRowIndex, toRowIndex))
			{
				var colorKey = new Key16(activeDesignColor.GetColorKeyMainNumber());

				if (!sharedMethods.IsDesignColorValid(state, activeDesignColor, out var olsoLocationIsFront))
				{
					// Without an error list, the first invalid colour ends the check and returns
					// true.
					if(errorList == null)
						return true;

					// Colors flagged with a front location are reported together in one
					// plating/multisystem message; all others get one message each.
					if (olsoLocationIsFront)
						invalidRackingColorItems.Add(colorKey);
					else
						invalidDesignColorItems.Add(colorKey);
				}
			}

			// Stays false when no invalid color was found, so a clean range returns false even
			// with a null errorList.
			bool colorProblemsRemovable = false;

			// Racking colors
			if (invalidRackingColorItems.Any())
			{
				var queryListForRp = new List<string>();
				invalidRackingColorItems.ForEach(value => queryListForRp.Add(searchSyntaxGenerator.SearchColor(value)));

				// errorList cannot be null here, because a null list returns at the first invalid
				// color before any set is filled.
				errorList!.Add(new PRE_WrongColorAssignmentPlatingOrMultisystemMessage(state, queryListForRp, null));

				colorProblemsRemovable = true;
			}

			// Design colors
			if (invalidDesignColorItems.Any())
			{
				foreach (var item in invalidDesignColorItems)
				{
					errorList!.Add(new PRE_ColorIsNotAllowedMessage(item.Key, state, searchSyntaxGenerator.SearchColor(item), null));
				}

				colorProblemsRemovable = true;
			}

			return colorProblemsRemovable;
		}

		/// <summary>
		/// Corrects the row range: negative indexes select the whole range, swapped indexes are exchanged and the last index is limited to the number of rows.
		/// </summary>
		private void CorrectRowRangeIndexes(IStateDataBase state, ref int fromRowIndex, ref int toRowIndex)
		{
			// Example with 10 rows: (-1,-1) becomes 0..9, (8,3) becomes 3..8 and (2,15) becomes
			// 2..9.
			if (fromRowIndex < 0)
				fromRowIndex = 0;

			if (toRowIndex < 0)
				toRowIndex = state.NrOfRows - 1;

			// feat 2264 beauty
			if (fromRowIndex > toRowIndex)
			{
				// when called by beautify from row = 0 to row = toRowIndex
				var t = fromRowIndex;
				fromRowIndex = toRowIndex;
				toRowIndex = t;
			}

			if (toRowIndex >= state.NrOfRows)
				toRowIndex = state.NrOfRows - 1;
		}

		/// <summary>
		/// Groups (y, x) points by row and merges adjacent columns into spans. For example, row 3
		/// with columns 7,5,6,10,6 gives (3, start 5 count 3) and (3, start 10 count 1). The
		/// SortedSet orders the columns and drops duplicates.
		/// </summary>
		private List<(int row, PhxSpan<int> columnSpan)> MakePinPositionsToSpans(List<(int y, int x)> positions)
		{
			var rowToPositions = new Dictionary<int, SortedSet<int>>();
			foreach (var pos in positions)
			{
				if (!rowToPositions.ContainsKey(pos.y))
					rowToPositions.Add(pos.y, new SortedSet<int>());
				rowToPositions[pos.y].Add(pos.x);
			}
			var pinPosSpans = new List<(int row, PhxSpan<int> columnSpan)>();
			foreach (var rowIndex in rowToPositions.Keys)
			{
				PhxSpan<int> columns = new PhxSpan<int>();
				foreach (var colIndex in rowToPositions[rowIndex])
				{
					if (columns.Count == 0)
					{
						columns.Start = colIndex;
						columns.Count = 1;
					}
					else
					{
						// The column directly follows the current span's last column, so the span
						// grows. Otherwise the span is closed and a new one starts.
						if (columns.Start + columns.Count == colIndex) // same count =>added at full end
						{
							columns.Count++;
						}
						else
						{
							pinPosSpans.Add((rowIndex, columns));
							columns = new PhxSpan<int>();
							columns.Start = colIndex;
							columns.Count = 1;
						}
					}
				}
				// The last open span of the row is only added here, after the loop.
				if (columns.Count > 0)
					pinPosSpans.Add((rowIndex, columns));
			}
			return pinPosSpans;
		}

		/// <summary>
		/// Each span becomes one entry made of the column id of its first column, the row id and no
		/// kind. With onePerRow, only the first span of each row in the list is kept.
		/// </summary>
		private List<(uint?, uint, ControlDataKind?)> MakePinPositionsForMessage(IStateDataBase state, List<(int row, PhxSpan<int> columnSpan)> pinPosSpans, bool onePerRow = false)
		{
			var needlePositions = new List<(uint? monitorPos, uint row, ControlDataKind? kind)>();
			var rowDone = new HashSet<int>();
			// Warning: Row and Column in Description are swaped
			foreach (var pinPosSpan in pinPosSpans)
			{
				if (!onePerRow)
				{
					needlePositions.Add((state.GetColumnByIndex(pinPosSpan.columnSpan.Start).ColumnId,
										 state.GetRowByIndex(pinPosSpan.row).RowId,
										 null));
				}
				else if (!rowDone.Contains(pinPosSpan.row))
				{
					needlePositions.Add((state.GetColumnByIndex(pinPosSpan.columnSpan.Start).ColumnId,
										 state.GetRowByIndex(pinPosSpan.row).RowId,
										 null));
					rowDone.Add(pinPosSpan.row);
				}
			}
			return needlePositions;
		}

		/// <summary>
		/// A span of one column becomes a point query. A wider span becomes a rectangle query from
		/// its first to its last column id in the same row; for example, start 5 and count 3 spans
		/// columns 5 to 7. Spans with count 0 add nothing.
		/// </summary>
		private List<string> CreateQueriesForSpans(IStateDataBase state, List<(int row, PhxSpan<int> columnSpan)> spans)
		{
			var searchQueries = new List<string>();
			foreach (var pinPos in spans)
			{
				var rowId = state.GetRowByIndex(pinPos.row).RowId;
				if (pinPos.columnSpan.Count == 1)
				{
					searchQueries.Add(searchSyntaxGenerator.SearchPointById(state.GetColumnByIndex(pinPos.columnSpan.Start).ColumnId, rowId));
				}
				else
				if (pinPos.columnSpan.Count > 1)
				{
					searchQueries.Add(searchSyntaxGenerator.SearchRectangleById(state.GetColumnByIndex(pinPos.columnSpan.Start).ColumnId, rowId,
																				state.GetColumnByIndex(pinPos.columnSpan.Start + pinPos.columnSpan.Count - 1).ColumnId, rowId));
				}
			}
			return searchQueries;
		}

		#endregion

		#region CheckYc

		/// <summary>
		/// Every ordered pair of distinct carriers on the track is looked up in the machine's
		/// compatibility mapping. Any known value other than FullCompatible marks both carrier
		/// types, and all marked types go into one message for the track.
		/// </summary>
		private bool CheckForTrackCompatibility(IStateDataBase state, int track, IReadOnlyCollection<ITableItemRefYc> ycs, ICollection<EvidenceMessage> errorList)
		{
			HashSet<YcType> conflictedYcTypes = new HashSet<YcType>();
			var mach = state.FindMachineData();
			var compatibleDict = mach.Attrib.YcCompatible.YcCompatibleTypeMapping;
			var supportedYcItems = mach.Attrib.SupportedYc.PossibleYcTypes.ToList();

			foreach (var ycItem in ycs)
			{
				// First throws if a carrier's type is missing from the machine's supported types.
				var ycType = supportedYcItems.First(x => x.YcType == ycItem.YarnCarrierType).YcType;
				// Only the same item is excluded, so two carriers of the same type are still
				// compared with each other.
				var otherYcs = ycs.Where(x => !ReferenceEquals(x, ycItem));
				foreach (var ycItem1 in otherYcs)
				{
					if (compatibleDict.ContainsKey(ycType))
					{
						var ycType1 = supportedYcItems.First(x => x.YcType == ycItem1.YarnCarrierType).YcType;
						if (compatibleDict[ycType].ContainsKey(ycType1))
						{
							YcCompatibility compatibility = compatibleDict[ycType][ycType1];
							if (compatibility != YcCompatibility.Unknown && compatibility != YcCompatibility.FullCompatible)
							{
								conflictedYcTypes.Add(ycItem.YarnCarrierType);
								conflictedYcTypes.Add(ycItem1.YarnCarrierType);
							}
						}
					}
				}
			}
			var foundConflict = conflictedYcTypes.Any();
			if (foundConflict)
			{
				// The set holds each conflicting type once, so the joined list has no repeats.
				var affectedTypes = string.Join(",", conflictedYcTypes);
				var m = new PRE_YcTypeConflictOnTrackMessage(track, affectedTypes, null);
				errorList.Add(m);
			}
			return foundConflict;
		}

		#endregion

		#region SysFunctions

		/// <summary>
		/// Returns true when every system function of the row appears in at least one allowed
		/// combination. A row with no mapped functions passes if there is any combination. An empty
		/// combination list always fails.
		/// </summary>
		private bool CheckSysFunctions(List<NeedleActionId> nas, Dictionary<NeedleActionId, SysFunction> needleActionToSysFunction, IEnumerable<IEnumerable<SysFunction>> combinations)
		{
			var sysFuncsInRow = GetSysFuncsFromNas(nas, needleActionToSysFunction);
			// Stitch or Tuck together with LoopSinking or a Float needle action rejects the row
			// before any combination is tried.
			if (sysFuncsInRow.Contains(SysFunction.Stitch) || sysFuncsInRow.Contains(SysFunction.Tuck))
			{
				if (sysFuncsInRow.Contains(SysFunction.LoopSinking) || nas.Contains(NeedleActionId.Float) || false /* nas.Contains(NeedleActionId.Miss): other version (Miss is Float here, tested already) */)
				{
					return false;
				}
			}
			foreach (var combination in combinations)
			{
				if (AreSysFuncsInCombination(sysFuncsInRow, combination.ToList()))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Checks containment only, so repeated functions in the row need the function only once in
		/// the combination.
		/// </summary>
		private bool AreSysFuncsInCombination(List<SysFunction> sysFuncsInRow, List<SysFunction> sysFuncCombination)
		{
			foreach (var sysFunction in sysFuncsInRow)
			{
				if (!sysFuncCombination.Contains(sysFunction))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Needle actions with no entry in the dictionary are skipped. Repeated actions give
		/// repeated functions.
		/// </summary>
		private List<SysFunction> GetSysFuncsFromNas(List<NeedleActionId> nas, Dictionary<NeedleActionId, SysFunction> needleActionToSysFunction)
		{
			var sysFunctions = new List<SysFunction>();

			foreach (var na in nas)
			{
				if (needleActionToSysFunction.ContainsKey(na))
				{
					sysFunctions.Add(needleActionToSysFunction[na]);
				}
			}

			return sysFunctions;
		}

		#endregion

		/// <summary>
		/// Rows in the range are processed in parallel. Each iteration reads and writes only its
		/// own row's data.
		/// </summary>
		private void SetOutsideFormToNoColor(IStateDataBase state, int fromRowIndex, int toRowIndex)
		{
			Parallel.ForEach(state.Rows.Where(entry => entry.RowIndex >= fromRowIndex && entry.RowIndex <= toRowIndex), row =>
			{
				var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
				var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
				bool rowModifiedFront = false;
				bool rowModifiedRear = false;
				var colorIndexFrontRW = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				var colorIndexRearRW = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
				var ycKeyColorDefFrontRW = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
				var ycKeyColorDefRearRW = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

				for (int n = 0; n < state.NrOfNeedles; n++)
				{
					if ((needleActionFront[n] == NeedleActionId.OutsideForm) && (colorIndexFrontRW[n] != Key16.Empty))
					{
						// The color index and the yarn carrier color key are cleared together, so
						// the two stay in step.
						ycKeyColorDefFrontRW[n] = colorIndexFrontRW[n] = Key16.Empty;
						rowModifiedFront = true;
					}
					if ((needleActionRear[n] == NeedleActionId.OutsideForm) && (colorIndexRearRW[n] != Key16.Empty))
					{
						ycKeyColorDefRearRW[n] = colorIndexRearRW[n] = Key16.Empty;
						rowModifiedRear = true;
					}
				}
				// The data is written back to the row only for a side where a needle actually
				// changed.
				if (rowModifiedFront)
				{
					row.Set(NeedleDataKind.ColorIndexFront, colorIndexFrontRW);
					row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycKeyColorDefFrontRW);
				}
				if (rowModifiedRear)
				{
					row.Set(NeedleDataKind.ColorIndexRear, colorIndexRearRW);
					row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycKeyColorDefRearRW);
				}
			});
		}

		/// <summary>
		/// Orders positions by Y first, then by X, which sorts them row by row.
		/// </summary>
		private sealed class PositionComparer : IComparer<Position<int>>
		{
			public int Compare(Position<int> r1, Position<int> r2)
			{
				if (r1.Y > r2.Y)
					return 1;
				if (r1.Y < r2.Y)
					return -1;
				if (r1.X > r2.X)
					return 1;
				if (r1.X < r2.X)
					return -1;
				return 0;
			}
		}
	}
}
