using System;
using System.Linq;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.TechnicStrokeGeneration;
using KnittingSystem = Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem;

namespace Phx.Components.Technic
{
	partial class ProcessingOfOneRow
	{
		private const int MaxSysteme = 6;
		private const double StrickbereichsbreiteFreilassen = -11; // Distanz in Nic92 (-11=3,5 mm) der Strickbereichsbreite nach Links/Rechts nicht als DeadArea zu belegen
		private const int Nic32 = 32;

		internal static bool CheckMultiSystemKnittingInRow(RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessStateData processStateAttribs, ProcessingAndErrorState processingAndErrorStatus, RowDataCache cacheRow)
		{
			// A zero MS carrier key, a row not optimized for several systems, or a row that is not
			// a knit row count as single-system knitting and are always accepted.
			if ((request.MsYc.Key == ((Data.Key16)0).Key) || (cacheRow.IsMultiSystemOptimized == false) || (cacheRow.IsKnitRow == false))
				return true; // Single Knitting

			var msInfo = cacheRow.MsInfo;
			if (msInfo == null)
				return true; // MS-Yc wurde nicht gefunden.. Wir können nicht anhand der Datenbank entscheiden..

			// YcOrder in 1. Reihe des MS-Range suchen bzw. an Ring-Beginn (reset)
			if (request.RowIndex == msInfo.indexFirstRow)
			{
				// Tranfer to processing attribut
				int cnt = msInfo.YcKeysActLeft.Count();
				processStateAttribs.MultiSystemData.ycActLeft.Clear();
				processStateAttribs.MultiSystemData.ycActRight.Clear();

				for (int index = 0; index < cnt; index++)
				{
					processStateAttribs.MultiSystemData.ycActLeft.Add(msInfo.YcKeysActLeft[index]);
				}

				cnt = msInfo.YcKeysActRight.Count();
				for (int index = 0; index < cnt; index++)
				{
					processStateAttribs.MultiSystemData.ycActRight.Add(msInfo.YcKeysActRight[index]);
				}

				msInfo.isFirst = false;
			}

			// check if it is good/valid
			if (processStateAttribs.MultiSystemData.ycActLeft.Any() == false && request.CarriageDir == CarriageDirection.RightToLeft)
				return false; // should begin from the right // should not be.. Error..

			if (processStateAttribs.MultiSystemData.ycActRight.Any() == false && request.CarriageDir == CarriageDirection.LeftToRight)
				return false; // should begin from the left  // should not be.. Error..

			// check/adjust order only for specific situation
			var strokeDir = request.CarriageDir;
			AdjustYcOrder(msInfo, strokeDir, processStateAttribs);

			if (request.CarriageDir == CarriageDirection.RightToLeft)
			{
				if (processStateAttribs.MultiSystemData.ycActLeft.Any())
				{
					bool ycIsValid = false;
					foreach (var ycInfo in processStateAttribs.MultiSystemData.ycActLeft)
					{
						if (ycInfo.ycOrMasterYcFromPlatingColorKey.Key == request.MsYc.Key)
						{
							ycIsValid = true;
							break;
						}
					}

					if (ycIsValid == false)
						return false;

					// When carriers share a track or use outer base positions, only the first
					// carrier left after reordering may knit this row.
					if (msInfo.HasYcOnSameTrackOrUsageOfOuterBasePositions && processStateAttribs.MultiSystemData.ycActLeft[0].ycOrMasterYcFromPlatingColorKey.Key != request.MsYc.Key)
						return false;

					return true;
				}
			}
			else
			{
				if (processStateAttribs.MultiSystemData.ycActRight.Any())
				{
					bool ycIsValid = false;
					foreach (var ycInfo in processStateAttribs.MultiSystemData.ycActRight)
					{
						if (ycInfo.ycOrMasterYcFromPlatingColorKey.Key == request.MsYc.Key)
						{
							ycIsValid = true;
							break;
						}
					}

					if (ycIsValid == false)
						return false;

					if (msInfo.HasYcOnSameTrackOrUsageOfOuterBasePositions && processStateAttribs.MultiSystemData.ycActRight[0].ycOrMasterYcFromPlatingColorKey.Key != request.MsYc.Key)
						return false;

					return true;
				}
			}

			// Reached only when the list for the stroke direction is empty.
			return false; // unexpexted.. Should not be.. 
		}

		private static void AdjustYcOrder(MultiSystemRangeInfo msInfo, CarriageDirection directionOfStroke, ProcessStateData processStateAttribs)
		{
			// this algorithm should only be applied for the specific situation. Should be handled as normal for all other cases..
			if (!msInfo.HasYcOnSameTrackOrUsageOfOuterBasePositions)
				return;

			if (directionOfStroke == CarriageDirection.LeftToRight)
			{
				if (processStateAttribs.MultiSystemData.ycActRight.Count() >= 2) // For One elemet, ordering will not apply.. So don't waste CPU time..
				{
					var csharpWorkingList = new List<MultiSystemGlobalYcInfo>();

					for (int index = 0; index < processStateAttribs.MultiSystemData.ycActRight.Count(); index++)
						csharpWorkingList.Add(processStateAttribs.MultiSystemData.ycActRight[index]);

					processStateAttribs.MultiSystemData.ycActRight.Clear();

					// Picks repeatedly the first carrier not blocked by a later one. If none is
					// free, FindFirstNotBlockedYc returns null without shrinking the list, so this
					// loop never ends and adds null entries.
					while (csharpWorkingList.Any())
					{
						MultiSystemGlobalYcInfo foundYc = FindFirstNotBlockedYc(csharpWorkingList, directionOfStroke);
						processStateAttribs.MultiSystemData.ycActRight.Add(foundYc);
					}
				}
			}
			else if (processStateAttribs.MultiSystemData.ycActLeft.Count() >= 2) // For One element, ordering will not apply.. So don't waste CPU time..
			{
				var csharpWorkingList = new List<MultiSystemGlobalYcInfo>();

				for (int index = 0; index < processStateAttribs.MultiSystemData.ycActLeft.Count(); index++)
					csharpWorkingList.Add(processStateAttribs.MultiSystemData.ycActLeft[index]);

				processStateAttribs.MultiSystemData.ycActLeft.Clear();

				while (csharpWorkingList.Any())
				{
					MultiSystemGlobalYcInfo foundYc = FindFirstNotBlockedYc(csharpWorkingList, directionOfStroke);
					processStateAttribs.MultiSystemData.ycActLeft.Add(foundYc);
				}
			}
		}

		/// <summary>
		/// A carrier is blocked when a later carrier on the same track lies further on in the
		/// stroke direction: a higher base position when moving right to left, a lower one when
		/// moving left to right. The first carrier not blocked is removed from the list and
		/// returned.
		/// </summary>
		private static MultiSystemGlobalYcInfo FindFirstNotBlockedYc(List<MultiSystemGlobalYcInfo> ycList, CarriageDirection directionOfStroke)
		{
			for (int ii = 0; ii < ycList.Count(); ii++)
			{
				bool notFreeOftrackOrderOrBasepositionOrder = false;
				MultiSystemGlobalYcInfo ycToCheck = ycList[ii];

				for (int n = ii + 1; n < ycList.Count(); n++)
				{
					if (directionOfStroke == CarriageDirection.RightToLeft)
					{
						// higher needle position value to right. Front/Rear Carry is not important..
						if ((ycToCheck.track == ycList[n].track) && (ycToCheck.basePosition < ycList[n].basePosition))
						{
							notFreeOftrackOrderOrBasepositionOrder = true;
							break; // this yc is not free to use.. blocked by the yc with higher needle position..
						}
					}
					else
					{
						// lower needle position value to left.. Front/Rear Carry is not important..
						if ((ycToCheck.track == ycList[n].track) && (ycToCheck.basePosition > ycList[n].basePosition))
						{
							notFreeOftrackOrderOrBasepositionOrder = true;
							break; // this yc is not free to use.. blocked by the yc with lower needle position..
						}
					}
				}

				if (notFreeOftrackOrderOrBasepositionOrder == false)
				{
					ycList.Remove(ycToCheck);
					return ycToCheck; // Free to use.. Yc is with the smallest needle position or has the lowest track number.. 
				}
			}

			// Only reached when every carrier is blocked, which a cycle of equal positions cannot
			// give, so with a non-empty list one carrier is normally found.
			return null; // For specific situation, it could be that no yc could be used..
		}

		internal static bool CheckAndTranformRequestForAdf(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus, OptimState state, List<StrokeRowModificationInfo> strokeRowModificationInfoList)
		{
			if (request.IsAutarcMovementOrVertical() == false)
				return true; // not need to calculate stroke-direction

			var cacheRow = globAccessor.PatternCache.Get(request.RowIndex);

			if (request.IsAutarcVertical())
			{
				// if autarc/vertical row move yc to clamp.. Transform it to activation/tuck row and add remove active row
				foreach (var item in cacheRow.ControlDataYcs)
				{
					if (false /* other version: item.Clamp == ClampInstruction.ClampPosition */)
					{
						StrokeRowModificationInfo.YcModInfo ycModInfo = new StrokeRowModificationInfo.YcModInfo();
						ycModInfo.ycColorKey = item.YcColorKey;
						ycModInfo.usedYcDefinitionColorKey = item.UsedYcDefinitionColorKey;
						ycModInfo.usedDesignColorKey = item.UsedDesignColorKey;
						ycModInfo.refRowId = request.RowId;

						StrokeRowModificationInfo strokeRowModification = new StrokeRowModificationInfo(RowModificationKind.RemoveClamp, ycModInfo);

						// Duplicate modification entries are not added; the clamp job is stored
						// once per carrier key and keeps the first row id.
						if (!strokeRowModificationInfoList.Contains(strokeRowModification))
							strokeRowModificationInfoList.Add(strokeRowModification);

						if (!state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(item.YcColorKey))
							state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Add(item.YcColorKey, request.RowId);
					}
				}
				// A vertical row only records jobs and removal entries and gets no system here.
				return true; // not necessary to recive system information.. 
			}

			// Normal System Stitch Movement..
			int? lastUsedSystem = state.CurrentStroke.GetLastUsedKnittingSystemS1ToS6();

			// get next requested system/chose right direction
			foreach (var item in cacheRow.ControlDataYcs)
			{
				if (false /* other version: item.Clamp == ClampInstruction.ClampPosition */ || state.ProcStateData.YCsState[item.YcColorKey].IsInClamp)
				{
					// if in Row Clamp or yn is Outside Page
					request.CarriageDir = !(request.CarriageDir == CarriageDirection.RightToLeft) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;

					if (false /* other version: item.Clamp == ClampInstruction.ClampPosition */)
					{
						if (lastUsedSystem == null)
						{
							request.KnitSys = KnittingSystem.S1;
						}
						else if ((lastUsedSystem.Value + 1) > (globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].LastSystemToClamp))
						{
							request.KnitSys = globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].GetFirstSystemToClamp();
						}
						else
						{
							request.KnitSys = globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].GetNextFollowingSystemToClamp((KnittingSystem)lastUsedSystem.Value);
						}
					}
					else
					{
						if (lastUsedSystem == null)
						{
							if (item.IsWeft)
								request.KnitSys = (KnittingSystem)globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].FirstSystemToGetOutOfclampInKnittingWeft;
							else
								request.KnitSys = (KnittingSystem)globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].FirstSystemToGetOutOfclamp;
						}
						else if (lastUsedSystem.Value < globAccessor.McConfigData.MachineData.Attrib.System.SysCount)
						{
							request.KnitSys = (KnittingSystem)(lastUsedSystem.Value + 1);
						}
						else if (item.IsWeft)
						{
							request.KnitSys = (KnittingSystem)globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].FirstSystemToGetOutOfclampInKnittingWeft;
						}
						else
						{
							request.KnitSys = (KnittingSystem)globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.YcColorKey].FirstSystemToGetOutOfclamp;
						}
					}
					// The first carrier that is in the clamp or moves to it decides direction and
					// system for the whole row.
					return true;
				}
				else if (cacheRow.HasFrontStitch || cacheRow.HasFrontTuck || cacheRow.HasRearStitch || cacheRow.HasRearTuck)
				{
					// yc is not in clamp & is not outside page
					if (lastUsedSystem != null && lastUsedSystem.Value <= (globAccessor.McConfigData.MachineData.Attrib.System.SysCount - 2))
					{
						// Reverse stroke!!
						request.CarriageDir = !(request.CarriageDir == CarriageDirection.RightToLeft) ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
						request.KnitSys = (KnittingSystem)(lastUsedSystem.Value + 1);

						// we need an add run for better malfunction detection/protection
						strokeRowModificationInfoList.Add(new StrokeRowModificationInfo(RowModificationKind.CreateReverseRun));
					}
					else
					{
						// normal stroke move
						request.CarriageDir = !(request.CarriageDir == CarriageDirection.RightToLeft) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;

						// A null last system counts as 0, so the first normal row gets S1; after
						// the last system it wraps to S1.
						if (lastUsedSystem.GetValueOrDefault() < globAccessor.McConfigData.MachineData.Attrib.System.SysCount)
						{
							request.KnitSys = (KnittingSystem)(lastUsedSystem.GetValueOrDefault() + 1);
						}
						else
						{
							request.KnitSys = KnittingSystem.S1;
						}
					}
				}
			}
			return true;
		}

		internal static bool CheckAutarcRowsBeforeSystemRow(RequestedParameters request, StrokeGenGlobAccessor globAccessor, RowDataCache cacheRow, OptimState state)
		{
			if (request.IsSystemS1ToS6() == false)
				return true; // not really important.. Important for system rows only!!

			if (cacheRow == null)
				return true; // could not happen

			// Some vertical/autarc rows should not be placed badly
			// 1. find all autarc/vertical rows before the first row, that are system mvoement..
			if (state.CurrentStroke == null)
				return true;

			if (state.CurrentStroke.CarrDirection == null)
				return true;

			bool firstVerticalRowFinded = false;
			bool found = false;
			int indexLastSystemStroke = -1;
			int systemDifference = -1;

			// Stays true unless a stroke row in the opposite direction is found after the last
			// system row; while true, the method accepts without range checks.
			bool vertRowCausesCollisionPossibility = true;

			// special case ..  optimize stroke is called some time LSS and RSS rows has to be removed to correct some ADD rows..
			// we have inerted Autarc rows..
			// f.e. ls11(system rows), als(order preserving autarc rows), ls13(system rows), rs3(autarc row), ls15(system rows)  => optimizer moves "rs3" before "ls11" => ADD problem..
			if (state.CurrentStroke.StrokeRows.Count > 1)
			{
				// 1.1 optimize stroke is called some time LSS and RSS rows has to be removed to correct some ADD rows..
				if (state.CurrentStroke.StrokeRows.Last().IsSystemS1ToS6() == false)      // trick..current last row is not ADD row due to  optimistation..
					firstVerticalRowFinded = true;

				// Starts at the second-to-last row and walks backwards to the newest system row;
				// systemDifference is the number of systems between that row and the requested
				// one.
				for (int ii = state.CurrentStroke.StrokeRows.Count - 2; ii >= 0; ii--)
				{
					if (state.CurrentStroke.StrokeRows[ii].IsSystemS1ToS6())
					{
						indexLastSystemStroke = ii;
						systemDifference = (int)request.KnitSys - (int)state.CurrentStroke.StrokeRows[ii].KnitSystem;
						found = true;
						break;
					}
				}
			}

			// A difference of zero or less, or no system row found (-1), means the requested
			// system does not lie further on, so no collision is possible.
			if (systemDifference <= 0)
				return true; // not really important.. Important for multiple systems knitting rows only!!

			if (firstVerticalRowFinded && found)
			{
				if (state.CurrentStroke.CarrDirection != null)
				{
					// 2. check if the first free space is in needle ranges of autarc/vertical rows..
					for (int ii = state.CurrentStroke.StrokeRows.Count - 1; ii > indexLastSystemStroke; ii--)
					{
						var strokeRow = state.CurrentStroke.StrokeRows[ii];

						if (strokeRow.StrokeRowExistingRowData == null)
							continue; // normaly..must not be...

						if (strokeRow.StrokeRowExistingRowData.RowId.HasValue == false)
							continue; // Also not really Important..Important for multiple systems knitting rows only!!

						// A row running against the stroke means an autonomous row in the opposite
						// direction lies between the system rows, so the ranges have to be
						// compared.
						if (state.CurrentStroke.CarrDirection != null && state.CurrentStroke.CarrDirection == CarriageDirection.RightToLeft && strokeRow.CarrDirection == CarriageDirection.LeftToRight)
						{
							vertRowCausesCollisionPossibility = false;
							break;
						}

						if (state.CurrentStroke.CarrDirection != null && state.CurrentStroke.CarrDirection == CarriageDirection.LeftToRight && strokeRow.CarrDirection == CarriageDirection.RightToLeft)
						{
							vertRowCausesCollisionPossibility = false;
							break;
						}
					}

					if (vertRowCausesCollisionPossibility)
						return true; // no row in opposite direction found => no more checking..

					// compare ranges: row ms rows range and autarc/vertical ranges!!
					int systemRowLeftline = cacheRow.LeftmostUsedNeedleActionPosition;
					int systemRowRightline = cacheRow.RightmostUsedNeedleActionPosition;

					// MaxValue and MinValue mark a row with no needle action; such rows are
					// accepted and left to other checks.
					if (systemRowLeftline == int.MaxValue || systemRowRightline == int.MinValue)
						return true;                // no range! (range Error!) should not be..leave other mechanismus to detect this..

					int indexedRowLeftLine = int.MaxValue;
					int indexedRowRightLine = int.MinValue;

					StrokeRowData strokeRowLast = state.CurrentStroke.StrokeRows[indexLastSystemStroke];

					if (strokeRowLast.StrokeRowExistingRowData == null)
						return true; // could not happen..should be aborted in first stroke-line creation to get platruning information..

					if (strokeRowLast.StrokeRowExistingRowData.RowId.HasValue == false)
						return true; // could not happen..should be aborted in first stroke-line creation to get platruning information..

					RowDataCache indexedRowCache = globAccessor.PatternCache.Get(strokeRowLast.StrokeRowExistingRowData.RowId.Value);

					indexedRowLeftLine = indexedRowCache.LeftmostUsedNeedleActionPosition;
					indexedRowRightLine = indexedRowCache.RightmostUsedNeedleActionPosition;

					if (indexedRowLeftLine == int.MaxValue || indexedRowRightLine == int.MinValue)
						return true;                 // no range! (range Error!) should not be..leave other mechanismus to detect this..

					// 3. find extrem ranges of yc..from requested rows until autarc/vert rows are found
					int extremMinYcPos = 32767;
					int extremMaxYcPos = -32768;

					for (int ii = state.CurrentStroke.StrokeRows.Count - 1; ii > indexLastSystemStroke; ii--)
					{
						// substantial ranges..must be!!
						var strokeRow = state.CurrentStroke.StrokeRows[ii];

						if (strokeRow.StrokeRowExistingRowData == null)
							continue; // normaly..must not be...

						if (strokeRow.StrokeRowExistingRowData.RowId.HasValue == false)
							continue; // Also not really Important..Important for multiple systems knitting rows only!!

						if (strokeRow.CarrDirection == null)
							continue; // Also not really Important..Important for multiple systems knitting rows only!!

						var cacheRowCandidate = globAccessor.PatternCache.Get(strokeRow.StrokeRowExistingRowData.RowId.Value);

						// descition which row has to be compared with: only compare opposite rows, that are affected
						if (state.CurrentStroke.CarrDirection != null && state.CurrentStroke.CarrDirection == CarriageDirection.RightToLeft && cacheRowCandidate.CarriageDirectionInRow != null && cacheRowCandidate.CarriageDirectionInRow == CarriageDirection.RightToLeft)
							continue;

						if (state.CurrentStroke.CarrDirection != null && state.CurrentStroke.CarrDirection == CarriageDirection.LeftToRight && cacheRowCandidate.CarriageDirectionInRow != null && cacheRowCandidate.CarriageDirectionInRow == CarriageDirection.LeftToRight)
							continue;

						foreach (var item in cacheRowCandidate.ControlDataYcs)
						{
							if (strokeRow.CarrDirection != null && strokeRow.CarrDirection == CarriageDirection.RightToLeft)
							{
								// For a row moving left the carrier travels from its start to its
								// end position, so the start gives the minimum and the end the
								// maximum. The else branch swaps them for the other direction.
								extremMinYcPos = Math.Min(extremMinYcPos, item.AbsoluteYcStartPosNic32);
								extremMaxYcPos = Math.Max(extremMaxYcPos, item.AbsoluteYcPosNic32);
							}
							else
							{
								extremMinYcPos = Math.Min(extremMinYcPos, item.AbsoluteYcPosNic32);
								extremMaxYcPos = Math.Max(extremMaxYcPos, item.AbsoluteYcStartPosNic32);
							}
						}
					}

					// calculate in Nic32
					double indexedRowLeftLine_Nic32 = globAccessor.ConverterNeedlePos.NeedlePositionToNic32(indexedRowLeftLine);
					double indexedRowRightLine_Nic32 = globAccessor.ConverterNeedlePos.NeedlePositionToNic32(indexedRowRightLine);

					// Both extremes left of both ranges means the carrier path of the autonomous
					// rows lies fully outside the needle area, so no collision is reported. The
					// sentinel test compares the max against the min start value, so it only
					// guards the minimum.
					if (extremMinYcPos != 32767 && extremMaxYcPos != 32767 && extremMinYcPos < indexedRowLeftLine_Nic32 && extremMaxYcPos < indexedRowLeftLine_Nic32 && extremMinYcPos < systemRowLeftline && extremMaxYcPos < systemRowLeftline)
						return true; // no "real" (upcoming 3D) collision..

					if (extremMinYcPos != 32767 && extremMaxYcPos != 32767 && extremMinYcPos > indexedRowRightLine_Nic32 && extremMaxYcPos > indexedRowRightLine_Nic32 && extremMinYcPos > systemRowRightline && extremMaxYcPos > systemRowRightline)
						return true; // no "real" (upcoming 3D) collision..

					// if yes, modifiy..
					if (state.CurrentStroke.CarrDirection != null && state.CurrentStroke.CarrDirection == CarriageDirection.RightToLeft)
					{
						// Rejects when the earlier system row's right edge, moved left by
						// (systemDifference - 1) system distances and a further 3.1496 times the
						// density, still overlaps the requested row's left edge. Example:
						// difference 2, SysDistance 10, Density 5, right edge 400 gives 400 - 50 -
						// 15.7 = 334.3, refused if the left edge is below that.
						if (indexedRowRightLine - (int)((systemDifference - 1) * globAccessor.McConfigData.MachineData.Attrib.System.SysDistance * globAccessor.McConfigData.MachineData.Attrib.Gauges.Density) - 3.149606299212598 * globAccessor.McConfigData.MachineData.Attrib.Gauges.Density > systemRowLeftline)
						{
							return false;
						}
					}
					else
					{
						// Mirror of the right-to-left test: the earlier row's left edge is moved
						// right by the same offset and compared against the requested row's right
						// edge.
						if (indexedRowLeftLine + (int)((systemDifference - 1) * globAccessor.McConfigData.MachineData.Attrib.System.SysDistance * globAccessor.McConfigData.MachineData.Attrib.Gauges.Density) + 3.149606299212598 * globAccessor.McConfigData.MachineData.Attrib.Gauges.Density < systemRowRightline)
						{
							return false;
						}
					}
				}
			}

			return true;
		}
	}
}
