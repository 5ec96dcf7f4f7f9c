/*
 * Collects a YcInfo record for each yarn carrier to be knitted in before start, holding its track,
 * side, base position and color keys. It then pairs carriers that share a track and side and
 * decides which carrier of each pair is inner. GetYcKnitInInformation fills the shared ycList and
 * the side and outer-group flags. ComputeExtensions reads ycList to set the extension flags, which
 * ComputeSortedYcLists then uses to order ycList into the inner or outer sorted list. The outer
 * ordering follows the tracks already in ycListSortedInner, so it depends on the inner list for
 * that side having been computed first.
 */
namespace Phx.Components.Technic;

using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
{
	/// <summary>
	/// Returns true on every path. Carrier keys that are not found in tableYc, or that are filtered
	/// out below, add no entry.
	/// </summary>
	bool GetYcKnitInInformation(IEnumerable<Key16> ycToKnitIn)
	{
		var ycInfos = new List<YcInfo>();

		// A carrier that is not knitted in the needles is kept only when the machine's collection
		// clamp is configured and the configuration enables clamp use.
		var setClampForRubberBandKnitIn = machineData.Attrib.Clamp.UsedConfig.CollectionClamp && configurationData.UseClamp;

		foreach (var ycKey in ycToKnitIn)
		{
			// Carriers are matched on the raw key value.
			var yc = tableYc.FirstOrDefault(ycInTable => ycInTable.Key.Key == ycKey.Key);

			if (yc == null)
			{
				continue;
			}

			// get tech colors of yc
			List<ushort> technicColorsOfYc = tableYc.TableTechnicColor.Where(ycInTable => ycInTable.AssignedYarnCarrierKey.Key == yc.Key.Key).Select(ycInTable => ycInTable.Key.Key).ToList();

			// Skips the carrier when neither its main color key nor any of its technic colors is
			// the base color of some fabric piece.
			if (!dataByFabricPieces.Any(fabricPieceData => fabricPieceData.Value.baseYcColorIndex.Key == yc.Key.GetColorKeyMainNumber() || technicColorsOfYc.Contains(fabricPieceData.Value.baseYcColorIndex.Key)))
			{
				continue;
			}

			// A carrier with technic color 208 or 211 is kept only if its key appears in the front
			// YcDefinitionColorKey needle data of a row after baseRowRefIndex. The reference row
			// itself is not searched.
			if (technicColorsOfYc.Contains(208) || technicColorsOfYc.Contains(211))
			{
				// check the YC Color is used in one of the rows after the first row
				var ycUsedInNeedles = false;
				for (var rowIndex = this.baseRowRefIndex + 1; rowIndex < this.State.NrOfRows; rowIndex++)
				{
					if (this.State.GetRowByIndex(rowIndex).GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront).Occurrences.Any(ycColor => ycColor.Key == yc.Key.Key))
					{
						ycUsedInNeedles = true;
						break;
					}
				}
				if (!ycUsedInNeedles)
				{
					continue;
				}
			}

			var ycInfo = new YcInfo();

			// in what row of the pattern is this yc first knitted?
			if (GetFirstRowOfYc((Key16)yc.Key.GetColorKeyMainNumber(), technicColorsOfYc, ref ycInfo))
			{
				// GetFirstRowOfYc filled the color fields through ref; only placement data is
				// added here. Every new entry starts as inner until the pairing pass below changes
				// it.
				ycInfo.track = yc.Track;
				ycInfo.left = IsYcLeft(yc);
				ycInfo.inner = true;
				ycInfo.basePos = yc.BasePosition;
				ycInfo.isFloatFFTransitionSet = yc.IsFloatFFTransition;
				ycInfos.Add(ycInfo);
			}
			else if (setClampForRubberBandKnitIn)
			{
				// not used in knitting needles but used from the collaction clamp
				ycInfo.designMainColorIndex = yc.Key;
				// When no first knitting row is found, all four color keys fall back to the
				// carrier's own key.
				ycInfo.ycColorMainColorIndex = yc.Key;
				ycInfo.ycColorKeyForCycleProcessing = yc.Key;
				ycInfo.ycDefinitionColor = yc.Key;

				if (technicColorsOfYc.Any())
				{
					// The definition color becomes the first color-table entry that is marked used
					// in the pattern and whose key is one of the carrier's technic colors. If
					// there is none, it keeps the carrier key.
					var colorEntry = tableColor.ToList().FirstOrDefault(entry => SinglePattern.UsedInformation.IsTableKeyUsed(TableKind.Color, entry.Key) && technicColorsOfYc.Contains(entry.Key.Key));
					if (colorEntry != null)
					{
						ycInfo.ycDefinitionColor = colorEntry.Key;
					}
				}

				ycInfo.track = yc.Track;
				ycInfo.left = IsYcLeft(yc);
				ycInfo.inner = true;
				ycInfo.basePos = yc.BasePosition;
				ycInfo.isFloatFFTransitionSet = yc.IsFloatFFTransition;
				ycInfos.Add(ycInfo);
			}
		}

		// fill list with yc data
		var ycBaseInfo = GetUsedBaseYc();

		// Pairing pass: secondYcOnTrack takes the main color of the first other entry with the
		// same track and side. For example, with A and B both on left track 2, A's partner becomes
		// B and B's partner becomes A.
		var ycInfosArray = ycInfos.ToArray();
		for (var i = 0; i < ycInfosArray.Length; i++)
		{
			for (var j = 0; j < ycInfosArray.Length; j++)
				if (i != j && !ycInfosArray[i].Equals(ycInfosArray[j]) && ycInfosArray[i].track == ycInfosArray[j].track && ycInfosArray[i].left == ycInfosArray[j].left)
				{
					ycInfosArray[i].secondYcOnTrack = ycInfosArray[j].ycColorMainColorIndex;
					break;
				}

			// special case: base yc on the same track
			if (ycInfosArray[i].secondYcOnTrack.Key == 0)
				if (!ycInfosArray[i].Equals(ycBaseInfo) && ycInfosArray[i].track == ycBaseInfo.track && ycInfosArray[i].left == ycBaseInfo.left && ycInfosArray[i].basePos != ycBaseInfo.basePos)
					ycInfosArray[i].secondYcOnTrack = ycBaseInfo.ycColorMainColorIndex;
		}

		// set inner flags
		for (var i = 0; i < ycInfosArray.Length; i++)
		{
			// Within a pair on the left side, the entry at L is inner and the one at LL is outer;
			// on the right side, R is inner and RR is outer. Any other combination of base
			// positions leaves both flags unchanged. When the partner key belongs to the base
			// carrier, the comparison is made against ycBaseInfo instead.
			if (ycInfosArray[i].secondYcOnTrack.Key != 0)
				for (var j = 0; j < ycInfosArray.Length; j++)
					if (ycInfosArray[j].ycColorMainColorIndex.Key == ycInfosArray[i].secondYcOnTrack.Key)
					{
						if (ycInfosArray[i].left && ycInfosArray[j].left)
						{
							if (ycInfosArray[i].basePos == BasePosition.L && ycInfosArray[j].basePos == BasePosition.LL)
							{
								ycInfosArray[i].inner = true;
								ycInfosArray[j].inner = false;
							}
							else if (ycInfosArray[i].basePos == BasePosition.LL && ycInfosArray[j].basePos == BasePosition.L)
							{
								ycInfosArray[i].inner = false;
								ycInfosArray[j].inner = true;
							}
						}
						else if (!ycInfosArray[i].left && !ycInfosArray[j].left)
						{
							if (ycInfosArray[i].basePos == BasePosition.R && ycInfosArray[j].basePos == BasePosition.RR)
							{
								ycInfosArray[i].inner = true;
								ycInfosArray[j].inner = false;
							}
							else if (ycInfosArray[i].basePos == BasePosition.RR && ycInfosArray[j].basePos == BasePosition.R)
							{
								ycInfosArray[i].inner = false;
								ycInfosArray[j].inner = true;
							}
						}
					}
					else if (ycBaseInfo.ycColorMainColorIndex.Key == ycInfosArray[i].secondYcOnTrack.Key)
					{
						if (ycBaseInfo.left && ycInfosArray[i].left)
						{
							if (ycBaseInfo.basePos == BasePosition.L && ycInfosArray[i].basePos == BasePosition.LL)
							{
								ycBaseInfo.inner = true;
								ycInfosArray[i].inner = false;
							}
							else if (ycBaseInfo.basePos == BasePosition.LL && ycInfosArray[i].basePos == BasePosition.L)
							{
								ycBaseInfo.inner = false;
								ycInfosArray[i].inner = true;
							}
						}
						else if (!ycBaseInfo.left && !ycInfosArray[i].left)
						{
							if (ycBaseInfo.basePos == BasePosition.R && ycInfosArray[i].basePos == BasePosition.RR)
							{
								ycBaseInfo.inner = true;
								ycInfosArray[i].inner = false;
							}
							else if (ycBaseInfo.basePos == BasePosition.RR && ycInfosArray[i].basePos == BasePosition.R)
							{
								ycBaseInfo.inner = false;
								ycInfosArray[i].inner = true;
							}
						}
					}
		}

		ycList = ycInfosArray.ToList();
		// Sorts ascending by main color key, using the key difference as the comparison result.
		ycList.Sort((a, b) => a.ycColorMainColorIndex.Key - b.ycColorMainColorIndex.Key);

		hasLeftYc = ycList.Any(entry => entry.left);
		// An outer group exists on a side only if that side has at least one entry that is not
		// marked inner.
		hasLeftOuterGroup = hasLeftYc && ycList.Any(entry => entry.left && !entry.inner);
		hasRightYc = ycList.Any(entry => !entry.left);
		hasRightOuterGroup = hasRightYc && ycList.Any(entry => !entry.left && !entry.inner);

		return true;
	}

	/// <summary>
	/// Clears the chosen target list (inner or outer) and refills it with this side's entries of
	/// ycList in track-visit order.
	/// </summary>
	void ComputeSortedYcLists(bool left, bool inner)
	{
		// Track positions used with ElementAt follow HashSet enumeration order, which .NET does
		// not guarantee to match numeric track order.
		var usedTracks = new HashSet<int>();
		foreach (var ycInfo in ycList.Where(ycColor => ycColor.left == left))
		{
			usedTracks.Add(ycInfo.track);
		}

		var ycListSorted = inner ? this.ycListSortedInner : this.ycListSortedOuter;
		ycListSorted.Clear();

		var hasExtension = left ? this.hasLeftExtension : this.hasRightExtension;

		var ycBaseInfo = this.GetUsedBaseYc();

		var ycCorrBaseInfo = new YcInfo();

		if (inner)
		{
			int trackIndexL;
			int trackIndexR;

			// With fewer than four systems, tracks are taken alternately from both ends, one
			// position per turn, until every track has been visited. With four tracks and no
			// extension the order is positions 0, 3, 1, 2; with an extension it is 3, 0, 2, 1.
			if (this.machineData.Attrib.System.SysCount < 4)
			{
				if (!hasExtension)
				{
					trackIndexL = 0;
					trackIndexR = usedTracks.Count - 1;
				}
				else
				{
					trackIndexL = usedTracks.Count - 1;
					trackIndexR = 0;
					// add correspondig yc
					if (GetCorrespondingYc(ycBaseInfo, left, true, ref ycCorrBaseInfo))
					{
						ycListSorted.Add(ycCorrBaseInfo);
					}
				}

				var i = 0;
				while (i < usedTracks.Count)
				{
					// left, right counter
					if (i < usedTracks.Count)
					{
						var trackNr = usedTracks.ElementAt(trackIndexL);
						foreach (var ycColorIndex in ycList.Where(ycColor => ycColor.left == left && ycColor.inner == inner && ycColor.track == trackNr))
						{
							if (!ycColorIndex.Equals(ycCorrBaseInfo))
							{
								ycListSorted.Add(ycColorIndex);
							}
						}
						trackIndexL = hasExtension ? trackIndexL - 1 : trackIndexL + 1;
						i++;
					}

					// right, left counter
					if (i < usedTracks.Count)
					{
						var trackNr = usedTracks.ElementAt(trackIndexR);
						foreach (var ycColorIndex in ycList.Where(ycColor => ycColor.left == left && ycColor.inner == inner && ycColor.track == trackNr))
						{
							if (!ycColorIndex.Equals(ycCorrBaseInfo))
							{
								ycListSorted.Add(ycColorIndex);
							}
						}
						trackIndexR = hasExtension ? trackIndexR + 1 : trackIndexR - 1;
						i++;
					}
				}
			}
			else
			{
				// With four or more systems, each round takes one position from the left index,
				// moving upward, then up to two from R and RR, which each move down by two. For
				// five tracks without an extension the order is 0, 3, 4, 1, 2.
				var left_first_track = -1;
				int trackIndexRR;
				if (hasExtension)
				{
					// A left index of -1 makes the first round skip the left step and only reset
					// it to 0. For three tracks with an extension, this gives the order 1, 2, 0.
					trackIndexL = -1;
					trackIndexR = usedTracks.Count - 2;
					trackIndexRR = usedTracks.Count - 1;

					// add correspondig yc
					if (GetCorrespondingYc(ycBaseInfo, left, true, ref ycCorrBaseInfo))
					{
						ycListSorted.Add(ycCorrBaseInfo);
					}
				}
				else
				{
					if (usedTracks.Count >= 3)
					{
						trackIndexL = 0;
						trackIndexR = usedTracks.Count - 2;
						trackIndexRR = usedTracks.Count - 1;
					}
					else
					{
						trackIndexL = 0;
						trackIndexR = usedTracks.Count - 1;
						// With fewer than three tracks, RR is disabled and only the L and R
						// indices are used.
						trackIndexRR = -1;
					}
				}

				var i = 0;
				while (i < usedTracks.Count)
				{
					// hasEx -> L should not be < 0
					if (i < usedTracks.Count)
					{
						if (trackIndexL >= 0)
						{
							var trackNr = usedTracks.ElementAt(trackIndexL);
							left_first_track = trackIndexL;

							foreach (var ycColorIndex in ycList.Where(ycColor => ycColor.left == left && ycColor.inner == inner && ycColor.track == trackNr))
							{
								if (!ycColorIndex.Equals(ycCorrBaseInfo))
								{
									ycListSorted.Add(ycColorIndex);
								}
							}
							trackIndexL += 1;
							i++;
						}
						else
						{
							trackIndexL = 0;
						}
					}

					// hasEx -> RR should not be < 0
					if (i < usedTracks.Count)
					{
						// Right-hand indices are used only while they stay above the last left
						// position taken, so no position is visited from both ends.
						if (trackIndexR >= 0 && trackIndexR > left_first_track)
						{
							var trackNr = usedTracks.ElementAt(trackIndexR);
							foreach (var ycColorIndex in ycList.Where(ycColor => ycColor.left == left && ycColor.inner == inner && ycColor.track == trackNr))
							{
								if (!ycColorIndex.Equals(ycCorrBaseInfo))
								{
									ycListSorted.Add(ycColorIndex);
								}
							}
							trackIndexR -= 2;
							i++;
						}
					}
					// hasEx -> RL should not be < 0
					if (i < usedTracks.Count)
					{
						if (trackIndexRR >= 0 && trackIndexRR > left_first_track)
						{
							var trackNr = usedTracks.ElementAt(trackIndexRR);
							foreach (var ycColorIndex in ycList.Where(ycColor => ycColor.left == left && ycColor.inner == inner && ycColor.track == trackNr))
							{
								if (!ycColorIndex.Equals(ycCorrBaseInfo))
								{
									ycListSorted.Add(ycColorIndex);
								}
							}
							trackIndexRR -= 2;
							i++;
						}
					}
				}
			}
		}
		else
		{
			// For the outer list, the outer carrier on the base carrier's track comes first. The
			// remaining outer entries are then grouped by track in the order of the inner list, so
			// an outer entry whose track has no inner entry on this side is not added.
			if (this.GetCorrespondingYc(ycBaseInfo, left, false, ref ycCorrBaseInfo))
			{
				ycListSorted.Add(ycCorrBaseInfo);
			}
			foreach (var ycInner in this.ycListSortedInner.Where(ycColor => ycColor.left == left))
			{
				foreach (var ycColorIndex in this.ycList.Where(ycColor => ycColor.left == left && ycColor.inner == inner && ycColor.track == ycInner.track))
				{
					if (!ycColorIndex.Equals(ycCorrBaseInfo))
					{
						ycListSorted.Add(ycColorIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets hasRightExtension when the base carrier is on the left and an inner carrier on the
	/// right shares its track; the left flag is set in the mirror case. The flags are only ever set
	/// to true here, never reset.
	/// </summary>
	void ComputeExtensions()
	{
		var ycBaseInfo = this.GetUsedBaseYc();

		foreach (var yc in this.ycList.Where(entry => entry.left != ycBaseInfo.left && entry.inner))
		{
			if (ycBaseInfo.track == yc.track && !yc.Equals(ycBaseInfo))
			{
				if (ycBaseInfo.left)
				{
					this.hasRightExtension = true;
				}
				else
				{
					this.hasLeftExtension = true;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns, through ref, the first ycList entry other than ycInfo that has the same track and
	/// the requested side and inner flag. If none is found, ycCorrBaseInfo is left unchanged and
	/// the method returns false.
	/// </summary>
	bool GetCorrespondingYc(YcInfo ycInfo, bool left, bool inner, ref YcInfo ycCorrBaseInfo)
	{
		foreach (var ycColorInfo in this.ycList.Where(entry => !(entry.Equals(ycInfo))))
		{
			if (ycColorInfo.track == ycInfo.track && ycColorInfo.left == left && ycColorInfo.inner == inner)
			{
				ycCorrBaseInfo = ycColorInfo;
				return true;
			}
		}
		return false;
	}
}
