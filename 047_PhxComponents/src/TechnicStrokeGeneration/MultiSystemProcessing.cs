/*
 * Groups the pattern's multi-system-optimized rows into ranges and prepares per-range yarn carrier
 * data for stroke generation. GetMultiSystemYcDefinitonColorKey decides for a single row whether
 * it qualifies, returning the carrier definition key or Empty. GetMultiSystemRanges walks the
 * pattern cache and joins consecutive optimized rows that share that key into MultiSystemRangeInfo
 * objects. It drops ranges in which some carrier knits fewer than twice, gathers each remaining
 * range's carriers and flags, and attaches the range to its rows.
 * MoveYarnCarrierForMultiSystemRowOptimize is then called per row and flips one carrier between
 * the left and right active lists held in ProcessStateData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;

namespace Phx.Components.TechnicStrokeGeneration;
/// <summary>
/// Stateless static helpers; all data lives in the pattern cache, the passed lists and
/// ProcessStateData.
/// </summary>
internal class MultiSystemProcessing
{
	/// <summary>
	/// Flips msYc to the other side: if it is found in ycActLeft it moves to the end of ycActRight,
	/// otherwise if it is found in ycActRight it moves to ycActLeft; the left list is searched
	/// first. Example: left [A,B], right [C], msYc B gives left [A], right [C,B]. Nothing changes
	/// if the key equals Empty's, the row has no MsInfo, either list is null, or msYc is in neither
	/// list.
	/// </summary>
	internal static void MoveYarnCarrierForMultiSystemRowOptimize(int rowIndex, Phx.Components.Technic.ProcessStateData srgInfo, StrokeGenGlobAccessor globAccessor,
		Key16 msYc)
	{
		if (msYc.Key == Key16.Empty.Key) return;
		if (globAccessor.PatternCache.Get(rowIndex).MsInfo == null) return;
		int indexLeft = -1;
		if (srgInfo.MultiSystemData.ycActLeft == null) return;
		for (var i = 0; i < srgInfo.MultiSystemData.ycActLeft.Count; i++)
		{
			// here is comparison of ClampYarnCarrierColorKey for MultiSystemPlatingAndKnitting. It has to be ok.
			if (srgInfo.MultiSystemData.ycActLeft[i].ycOrMasterYcFromPlatingColorKey.Key == msYc.Key)
			{
				indexLeft = i;
				break;
			}
		}
		int indexRight = -1;
		// This null check runs after the left search, so a null right list stops the move even
		// when the carrier was found on the left.
		if (srgInfo.MultiSystemData.ycActRight == null) return;
		for (var i = 0; i < srgInfo.MultiSystemData.ycActRight.Count; i++)
		{
			// here is comparison of ClampYarnCarrierColorKey for MultiSystemPlatingAndKnitting. It has to be ok.
			if (srgInfo.MultiSystemData.ycActRight[i].ycOrMasterYcFromPlatingColorKey.Key == msYc.Key)
			{
				indexRight = i;
				break;
			}
		}
		if (indexLeft >= 0)
		{
			MultiSystemGlobalYcInfo ynInfo = srgInfo.MultiSystemData.ycActLeft[indexLeft];
			// Add comes before Remove; Remove deletes the first matching element from the left
			// list.
			srgInfo.MultiSystemData.ycActRight.Add(ynInfo);
			srgInfo.MultiSystemData.ycActLeft.Remove(ynInfo);
		}
		else if (indexRight >= 0)
		{
			MultiSystemGlobalYcInfo ynInfo = srgInfo.MultiSystemData.ycActRight[indexRight];
			srgInfo.MultiSystemData.ycActLeft.Add(ynInfo);
			srgInfo.MultiSystemData.ycActRight.Remove(ynInfo);
		}
	}

	/// <summary>
	/// Returns the first carrier's UsedYcDefinitionColorKey only for a knit row with at most one
	/// shape range whose first carrier uses a multi-system color set to Optimized. That carrier's
	/// front color range must also be bounded on both sides by the bed edge or by an Undefined
	/// needle action. Every other case returns Empty.
	/// </summary>
	internal static Key16 GetMultiSystemYcDefinitonColorKey(IRowData row, ITableRefMultiSystemColor tableMsYarnColor, ITableRefMultiSystemYarnCarrier tableMsYcColor, INeedleDataNeedleActionFront needleActionsFront, IEnumerable<PhxSpan<int>> shapeRanges)
	{
		// Count() enumerates the sequence; zero ranges pass this check, two or more do not.
		if (shapeRanges.Count() > 1) return Key16.Empty;
		if (row.IsKnitRow)
		{
			var ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
			if (ycs.Any())
			{
				var yc = ycs.GetAt(0);
				Key16 definitionYcKey = yc.UsedDesignColorKey;
				if (definitionYcKey.GetTableColorType() == TableColorTypes.MultiSystemColor)
				{
					if (tableMsYarnColor[definitionYcKey].MultiSystemKnitting !=
					    MultiSystem.Optimized)
						return Key16.Empty;
					// additional check for neighbor needles
					bool isYcRangeAtLeftBorder      = yc.ColorPosLeftNeedle  <= 0                       || needleActionsFront[yc.ColorPosLeftNeedle - 1] == NeedleActionId.Undefined;
					// Short-circuiting keeps the index inside the array, e.g. ColorPosLeftNeedle 0
					// skips index -1 and ColorPosRightNeedle Length-1 skips index Length.
					bool isYcRangeAtRightBorder     = yc.ColorPosRightNeedle + 1 >= needleActionsFront.Length || needleActionsFront[yc.ColorPosRightNeedle + 1] == NeedleActionId.Undefined;

					if (isYcRangeAtLeftBorder && isYcRangeAtRightBorder)
					{
						return yc.UsedYcDefinitionColorKey;
					}
					else return Key16.Empty;
				}
			}
		}
		return Key16.Empty;
	}


	/// <summary>
	/// Appends ranges to the caller's list without clearing it. It also mutates the cached rows
	/// (MultiSystemYcDefinitionColorKey, MsInfo, ControlDataYcs) and rewrites each affected row's
	/// Ycs control data.
	/// </summary>
	internal static void GetMultiSystemRanges(PatternDataCache patternCache, List<MultiSystemRangeInfo> multiSystemRangeList, IStateDataBase stateData, ITableRefYc ycTable, ITableRefMultiSystemYarnCarrier tableMsYcColor, ITableRefPlatingColor tablePlatingYarnColor, ITableRefPlatingYarnCarrier tablePlatingYc)
	{
		Key16 ycDefKey = Key16.Empty;
		bool entered = false;
		MultiSystemRangeInfo msInfo = null;
		int lastRow = -1;


		// Get all MultiSystemOptimized row ranges with finding touching with interrupting ranges.
		foreach (var row in patternCache.PatternRows)
		{
			// Only a non-optimized knit row closes an open range; non-optimized non-knit rows are
			// skipped, so a range can span them. lastRow tracks only optimized rows. Example: rows
			// 5,6 optimized with key K, 7 non-knit, 8 optimized K, 9 knit non-optimized gives
			// range 5..8.
			if (row.IsMultiSystemOptimized)
			{
				if (!entered)
				{
					ycDefKey = row.MultiSystemYcDefinitionColorKey;
					entered = true;
					msInfo = new MultiSystemRangeInfo { indexFirstRow = row.RowIndex, YcDefinitionColorKey = ycDefKey };
				}
				// new range
				else if (row.MultiSystemYcDefinitionColorKey.Key != ycDefKey.Key)
				{
					// A key change closes the current range at the previous optimized row and
					// opens the next one at this row; entered stays true.
					msInfo.indexLastRow = lastRow;
					msInfo.HasYcOnSameTrackOrUsageOfOuterBasePositions = false;
					msInfo.isFirst = true;
					multiSystemRangeList.Add(msInfo);
					ycDefKey = row.MultiSystemYcDefinitionColorKey;
					msInfo = new MultiSystemRangeInfo { indexFirstRow = row.RowIndex, YcDefinitionColorKey = ycDefKey };
				}

				// stay in range
				lastRow = row.RowIndex;
			}
			else if (entered && row.IsKnitRow)
			{
				msInfo.indexLastRow = lastRow;
				msInfo.HasYcOnSameTrackOrUsageOfOuterBasePositions = false;
				msInfo.isFirst = true;
				entered = false;
				multiSystemRangeList.Add(msInfo);
			}
		}

		// A range still open when the pattern ends is closed at its last optimized row.
		if (entered)
		{
			// close the range
			msInfo.indexLastRow = lastRow;
			msInfo.HasYcOnSameTrackOrUsageOfOuterBasePositions = false;
			msInfo.isFirst = true;
			multiSystemRangeList.Add(msInfo);
		}


		// Split ranges, if there a range interruptions in rows inside (Pullreturn, Empty... further? )
		// Remove mS color line
		var interruptingRanges = new List<ControlDataRange>(); // other version: (List<ControlDataRange>)stateData.GetControlDataRanges(ControlDataKind.RenderMultiSystemColorLine, 0, stateData.NrOfRows);

		// list is growing, dont use "for each", instead use "fori" and increase "i".
		for (int resultingRange = 0; resultingRange < multiSystemRangeList.Count(); resultingRange++)
		{
			// mergedRange is a reference, so edits change the list entry itself; pieces appended
			// here are visited later because Count() is re-read on each iteration.
			MultiSystemRangeInfo mergedRange = multiSystemRangeList[resultingRange];
			foreach (var interruptingRange in interruptingRanges)
			{
				if (interruptingRange.FromRow > mergedRange.indexFirstRow && interruptingRange.ToRow < mergedRange.indexLastRow)
				{
					msInfo = new MultiSystemRangeInfo { indexFirstRow = mergedRange.indexFirstRow, indexLastRow = interruptingRange.FromRow - 1, YcDefinitionColorKey = mergedRange.YcDefinitionColorKey };
					multiSystemRangeList.Add(msInfo);
					msInfo = new MultiSystemRangeInfo { indexFirstRow = interruptingRange.ToRow + 1, indexLastRow = mergedRange.indexLastRow, YcDefinitionColorKey = mergedRange.YcDefinitionColorKey };
					multiSystemRangeList.Add(msInfo);
					// durch die letzten (jetzt ggf nicht mehr benoetigte) ersetzen.
					mergedRange.indexFirstRow = interruptingRange.FromRow;
					mergedRange.indexLastRow = interruptingRange.ToRow;
					// Both halves were appended to the end of the list and are visited later; this
					// range now spans only the interrupting rows and has no valid boundaries.
				}

				if (interruptingRange.FromRow <= mergedRange.indexFirstRow && interruptingRange.ToRow >= mergedRange.indexFirstRow && interruptingRange.ToRow < mergedRange.indexLastRow)
				{
					msInfo = new MultiSystemRangeInfo();
					msInfo.indexFirstRow = mergedRange.indexFirstRow;
					msInfo.indexLastRow = interruptingRange.ToRow;
					msInfo.YcDefinitionColorKey = mergedRange.YcDefinitionColorKey;
					multiSystemRangeList.Add(msInfo);
					mergedRange.indexFirstRow = interruptingRange.ToRow + 1;
				}

				if (interruptingRange.FromRow >= mergedRange.indexFirstRow && interruptingRange.ToRow > mergedRange.indexLastRow && interruptingRange.FromRow < mergedRange.indexLastRow)
				{
					msInfo = new MultiSystemRangeInfo();
					msInfo.indexFirstRow = mergedRange.indexFirstRow;
					msInfo.indexLastRow = interruptingRange.FromRow - 1;
					msInfo.YcDefinitionColorKey = mergedRange.YcDefinitionColorKey;
					multiSystemRangeList.Add(msInfo);
					mergedRange.indexFirstRow = interruptingRange.FromRow;
				}
			}
		}
		// remove ranges without at least each yc twice, like yca yca (twice from same yc is dumb and cannot be optimized)
		foreach (var msRange in multiSystemRangeList.ToList())
		{
			// Counts the first carrier's YcColorKey over the knit rows of the range. The range is
			// kept only if every counted carrier occurs at least twice: A,B,A,B is kept, A,B,A is
			// dropped because B occurs once. A range with no knit rows counts nothing and is kept.
			Dictionary<Key16, int> ycs = new Dictionary<Key16, int>();
			for (var i = msRange.indexFirstRow; i <= msRange.indexLastRow; i++)
			{
				RowDataCache row = patternCache.Get(i);
				if (row.IsKnitRow)
				{
					var yc = row.ControlDataYcs.GetAt(0);

					if (ycs.ContainsKey(yc.YcColorKey))
					{
						ycs[yc.YcColorKey]++;
					}
					else
					{
						ycs.Add(yc.YcColorKey, 1);
					}
				}
			}

			bool rangeIsValid = true;
			foreach (var keyValuePair in ycs)
			{
				if (keyValuePair.Value < 2)
				{
					rangeIsValid = false;
					break;
				}
			}
			if (!rangeIsValid)
			{
				// Clearing the key on every row of a dropped range marks those rows as no longer
				// part of a multi-system range.
				for (var i = msRange.indexFirstRow; i <= msRange.indexLastRow; i++)
				{
					RowDataCache row = patternCache.Get(i);
					row.MultiSystemYcDefinitionColorKey = Key16.Empty;
				}

				// Iterating over the ToList snapshot is what allows Remove on the live list here.
				multiSystemRangeList.Remove(msRange);
			}
		}



		foreach (var msRange in multiSystemRangeList)
		{
			// Get all involved yarn carriers
			var nrActYcs = tableMsYcColor[msRange.YcDefinitionColorKey].NonZeroYcOrPlatingYcColorKeys.Count();
			foreach (var colorKey in tableMsYcColor[msRange.YcDefinitionColorKey]
				         .NonZeroYcOrPlatingYcColorKeys)
			{
				if (colorKey.GetTableColorType() == TableColorTypes.PlatingYcColor)
				{
					// Each plating key adds one entry to PlatingYc, the list of its own non-zero
					// carrier keys.
					msRange.IsPlating = true;
					msRange.PlatingYc.Add(tablePlatingYc[colorKey].NonZeroYcColorKeys.ToList());
				}
			}
			// Forward scan: records each non-zero carrier in order of first use, with its base
			// position and track; YcKeys prevents duplicates.
			var nrYcsCounted = 0;
			// Get all involved yarn carriers
			for (var i = msRange.indexFirstRow; i <= msRange.indexLastRow; i++)
			{
				RowDataCache row = patternCache.Get(i);
				if (row.IsKnitRow)
				{
					Key16 actYcKey = row.ControlDataYcs.GetAt(0).YcColorKey;

					if (actYcKey.Key != 0)
					{
						var actYc = ycTable[actYcKey];
						if (!msRange.YcKeys.Contains(actYcKey))
						{
							MultiSystemGlobalYcInfo ycInfo = new MultiSystemGlobalYcInfo();
							ycInfo.ycOrMasterYcFromPlatingColorKey = actYcKey;
							ycInfo.basePosition = actYc.BasePosition;
							ycInfo.track = actYc.Track;
							if (false /* other version: row.CarriageDirectionInRow.Value == CarriageDirection.CloseMachine */)
								msRange.YcKeysActLeft.Add(ycInfo);
							else
								msRange.YcKeysActRight.Add(ycInfo);
							msRange.YcKeys.Add(ycInfo.ycOrMasterYcFromPlatingColorKey);
							nrYcsCounted++;
						}
					}

					if (nrYcsCounted >= nrActYcs) { break; }
				}
			}

			// Backward scan from the last row: records each carrier in order of last use, checking
			// both Last lists for duplicates, with its own counter reset to zero.
			nrYcsCounted = 0;
			for (var i = msRange.indexLastRow; i >= msRange.indexFirstRow; i--)
			{
				RowDataCache row = patternCache.Get(i);
				if (row.IsKnitRow)
				{
					Key16 actYcKey = row.ControlDataYcs.GetAt(0).YcColorKey;

					if (actYcKey.Key != 0)
					{
						var actYc = ycTable[actYcKey];
						MultiSystemGlobalYcInfo ycInfo = new MultiSystemGlobalYcInfo();
						ycInfo.ycOrMasterYcFromPlatingColorKey = actYcKey;
						ycInfo.basePosition = actYc.BasePosition;
						ycInfo.track = actYc.Track;


						bool alreadyExists = false;

						foreach (var ycActLastR in msRange.YcKeysLastRight)
						{
							if (ycActLastR.ycOrMasterYcFromPlatingColorKey.Key == ycInfo.ycOrMasterYcFromPlatingColorKey.Key)
							{
								alreadyExists = true;
								break;
							}
						}

						if (!alreadyExists)
						{
							foreach (var ycActLastL in msRange.YcKeysLastLeft)
							{
								if (ycActLastL.ycOrMasterYcFromPlatingColorKey.Key == ycInfo.ycOrMasterYcFromPlatingColorKey.Key)
								{
									alreadyExists = true;
									break;
								}
							}
						}

						if (!alreadyExists)
						{
							if (false /* other version: row.CarriageDirectionInRow.Value == CarriageDirection.CloseMachine */)
								msRange.YcKeysLastRight.Add(ycInfo);
							else
								msRange.YcKeysLastLeft.Add(ycInfo);
							nrYcsCounted++;
						}
					}

					if (nrYcsCounted >= nrActYcs) { break; }
				}
			}

			foreach (var ycKeysActR in msRange.YcKeysActRight)
			{
				// Any active carrier whose base position is neither L nor R sets the flag.
				if (ycKeysActR.basePosition != BasePosition.L && ycKeysActR.basePosition != BasePosition.R)
				{
					msRange.HasYcOnSameTrackOrUsageOfOuterBasePositions = true;
					break;
				}

			}
			foreach (var ycKeysActL in msRange.YcKeysActLeft)
			{
				if (ycKeysActL.basePosition != BasePosition.L && ycKeysActL.basePosition != BasePosition.R)
				{
					msRange.HasYcOnSameTrackOrUsageOfOuterBasePositions = true;
					break;
				}

			}

			// A carrier in the right list sharing a track with one in the left list also sets the
			// flag.
			foreach (var ycKeysActR in msRange.YcKeysActRight)
			{
				foreach (var ycKeysActL in msRange.YcKeysActLeft)
				{
					if (ycKeysActR.track == ycKeysActL.track)
					{
						msRange.HasYcOnSameTrackOrUsageOfOuterBasePositions = true;
						break;
					}
				}
			}
			// Walks the rows of the range backwards, takes a writeable copy of each row's Ycs and
			// writes it back.
			for (int i = msRange.indexLastRow; i >= msRange.indexFirstRow; i--)
			{
				RowDataCache row = patternCache.Get(i);
				if (row.ControlDataYcs.Any())
				{
					IControlDataYcsRw ycs = row.Row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
					foreach (var ycRw in ycs)
					{
						if (false /* other version: ycRw.Clamp == ClampInstruction.CloseSystem */)
						{
							if (!msRange.MultiSystemYcToClampAtRangeEnd.Contains(ycRw.YcColorKey))
							{
								msRange.MultiSystemYcToClampAtRangeEnd.Add(ycRw.YcColorKey);
							}
							ycRw.Clamp = ClampInstruction.Undefined;
						}
					}

					row.Row.Set(ControlDataKind.Ycs, ycs);
					// Reloads the cached Ycs so later readers of the cache see what was just
					// stored on the row.
					row.ControlDataYcs = row.Row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
				}
			}
		}


		foreach (var msRange in multiSystemRangeList)
		{
			// Only optimized rows get MsInfo, so non-knit rows inside a range keep whatever MsInfo
			// they had, and MoveYarnCarrierForMultiSystemRowOptimize returns early for rows
			// without one.
			for (var i = msRange.indexFirstRow; i <= msRange.indexLastRow; i++)
			{
				RowDataCache row = patternCache.Get(i);
				if (row.IsMultiSystemOptimized)
				{
					row.MsInfo = msRange;
				}
			}
		}

		//outside of foreach loop
		if (multiSystemRangeList.Any())
		{
			// Marks the range that ends last after all splits and removals.
			multiSystemRangeList.OrderBy(r => r.indexLastRow).Last().IsLastRange = true;
		}
	}
}

/// <summary>
/// Mutable per-range record; indexFirstRow and indexLastRow are inclusive row indices, and isFirst
/// is set only on ranges created by the grouping pass.
/// </summary>
public class MultiSystemRangeInfo
{
	public Key16 YcDefinitionColorKey;
	public bool IsPlating;
	public int indexFirstRow;
	public int indexLastRow;
	public bool HasYcOnSameTrackOrUsageOfOuterBasePositions;
	public bool isFirst;
	public Collection<Key16> YcKeys;
	public Collection<MultiSystemGlobalYcInfo> YcKeysActLeft;
	public Collection<MultiSystemGlobalYcInfo> YcKeysActRight;
	public Collection<MultiSystemGlobalYcInfo> YcKeysLastLeft;
	public Collection<MultiSystemGlobalYcInfo> YcKeysLastRight;
	public HashSet<uint> computedRows;
	public Collection<Key16> MultiSystemYcToClampAtRangeEnd;
	public IList<IList<Key16>> PlatingYc;
	public bool IsLastRange;

	/// <summary>
	/// Creates every collection here, so none is null on a new instance; plating data stays empty
	/// until GetMultiSystemRanges finds plating keys.
	/// </summary>
	public MultiSystemRangeInfo()
	{
		YcKeysActLeft = new Collection<MultiSystemGlobalYcInfo>();
		YcKeysActRight = new Collection<MultiSystemGlobalYcInfo>();
		YcKeysLastLeft = new Collection<MultiSystemGlobalYcInfo>();
		YcKeysLastRight = new Collection<MultiSystemGlobalYcInfo>();
		computedRows = new HashSet<uint>();
		YcKeys = new Collection<Key16>();
		MultiSystemYcToClampAtRangeEnd = new Collection<Key16>();
		IsPlating = false;
		PlatingYc = new List<IList<Key16>>();
	}
}
