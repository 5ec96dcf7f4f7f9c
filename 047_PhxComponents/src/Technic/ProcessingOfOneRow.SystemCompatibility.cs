using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Phx.Components.Technic
{
	internal partial class ProcessingOfOneRow
	{
		/// <summary>
		/// Determines if middle racking is possible for a specified stroke row.
		/// </summary>
		/// <param name="state">The current optimization state.</param>
		/// <param name="request">The requested parameters for the operation.</param>
		/// <param name="globAccessor">Global accessor for technical stroke generation.</param>
		/// <param name="indexOfPreviousRow">Index of the previous row.</param>
		/// <returns>True if middle racking is possible; otherwise false.</returns>
		private static bool IsMiddleRackingPossible(OptimState state, RequestedParameters request, StrokeGenGlobAccessor globAccessor, int indexOfPreviousRow)
		{
			if (!globAccessor.TechnicConfigData.UseMiddleRacking)
				return false;

			var prevRow = globAccessor.PatternCache.Get(indexOfPreviousRow);
			var currentRow = globAccessor.PatternCache.Get(request.RowIndex);

			if (currentRow.HasTransferFromAddNb || currentRow.HasTransferToAddNb || !request.IsSystemS1ToS6())
				return false;

			double hubzusatz = globAccessor.McConfigData.MachineData.Attrib.NeedleBed.SysMiddleRackingMinDistance;
			// The racking allowance is the configured minimum distance plus one needle pitch in
			// the same unit; 2.54 divided by the gauge density gives that pitch, so with a density
			// of 5 it adds 0.508.
			hubzusatz += 2.54 / globAccessor.McConfigData.MachineData.Attrib.Gauges.Density;

			// Determine last used knit system
			var lastStrokeRowUsedKnitSystem = state.CurrentStroke.GetLastUsedKnittingSystemS1ToS6() ?? 0;
			if (lastStrokeRowUsedKnitSystem == 0)
				return false;

			// The array is indexed by system number 1 to 6 directly, so the size is 7 and index 0
			// is left unused. Only entries below MaxUsableKnitSys are reset to int.MinValue; the
			// rest start at 0.
			int[,] stroketRowNeedlePositions = new int[7, 2];
			for (int i = 0; i < globAccessor.McConfigData.MaxUsableKnitSys; i++)
			{
				// int.MinValue marks a system with no recorded needle range, and the overlap
				// checks below skip on that marker.
				stroketRowNeedlePositions[i, 0] = int.MinValue;
				stroketRowNeedlePositions[i, 1] = int.MinValue;
			}

			// Stroke rows are walked from newest to oldest, so each system's slot ends up holding
			// the oldest row it knitted in this stroke.
			for (int i = state.CurrentStroke.StrokeRows.Count - 1; i >= 0; i--)
			{
				var currentStrokeRow = state.CurrentStroke.StrokeRows[i];
				// Autarc or vertical movements and rows outside S1 to S6 have no knitting needle
				// range, so they are not recorded.
				if (currentStrokeRow.IsAutarcMovementOrVertical() || !currentStrokeRow.IsSystemS1ToS6())
					continue;

				int currentSystem = (int)currentStrokeRow.KnitSystem;
				// Without a pattern row id the needle range of this stroke row cannot be looked
				// up, so racking is refused rather than assumed possible.
				if (currentStrokeRow.StrokeRowExistingRowData.RowId == null)
					return false;

				var currStrokteRowCache = globAccessor.PatternCache.Get(currentStrokeRow.StrokeRowExistingRowData.RowId.Value);
				stroketRowNeedlePositions[currentSystem, 0] = currStrokteRowCache.LeftmostUsedNeedleActionPosition;
				stroketRowNeedlePositions[currentSystem, 1] = currStrokteRowCache.RightmostUsedNeedleActionPosition;

				// Only rows older than the directly preceding row are tested for overlap; the
				// preceding row is handled by the distance calculation further down.
				if (currentStrokeRow.RowIndex < request.RowIndex - 1)
				{
					if (state.CurrentStroke.CarrDirection.HasValue && state.CurrentStroke.CarrDirection.Value == CarriageDirection.LeftToRight)
					{
						// when not using transfer middle racking is not possible (5 sys 7.2 mililiter machines)
						double areaBetween = globAccessor.McConfigData.KnitSystemOffset[(lastStrokeRowUsedKnitSystem) - 1] - globAccessor.McConfigData.KnitSystemOffset[currentSystem - 1];
						// The offset difference between the two systems is scaled by how many
						// systems apart they are and by the density, then rounded to whole
						// needles.
						int nrNeedlesInArea = (int)Math.Round((lastStrokeRowUsedKnitSystem - currentSystem) * areaBetween * globAccessor.McConfigData.MachineData.Attrib.Gauges.Density);
						// Overlap on a right-moving stroke is judged on left edges: the earlier
						// system must start left of the last system's start minus the gap in
						// needles. A missing range on either side counts as no overlap.
						if (stroketRowNeedlePositions[lastStrokeRowUsedKnitSystem, 0] == int.MinValue || stroketRowNeedlePositions[currentSystem, 0] == int.MinValue ||
							stroketRowNeedlePositions[currentSystem, 0] >= stroketRowNeedlePositions[lastStrokeRowUsedKnitSystem, 0] - nrNeedlesInArea)
							continue; // no overlapping, no reason to exit -> continue;
						return false;
					}
					else
					{
						// go down
						int helpSys = 6 - (6 - globAccessor.McConfigData.MaxUsableKnitSys); // machines with max 2 systems has negativ KnitSystemOffset[0]; 1. 3 systems 2. logicSystem counting 3 ...
						double areaBetween = globAccessor.McConfigData.KnitSystemOffset[lastStrokeRowUsedKnitSystem - currentSystem] - globAccessor.McConfigData.KnitSystemOffset[helpSys - (lastStrokeRowUsedKnitSystem)];
						int nrNeedlesInArea = (int)Math.Round((lastStrokeRowUsedKnitSystem - currentSystem) * areaBetween * globAccessor.McConfigData.MachineData.Attrib.Gauges.Density);
						// On a left-moving stroke overlap is judged on right edges, mirroring the
						// right-moving case.
						if (stroketRowNeedlePositions[lastStrokeRowUsedKnitSystem, 1] != int.MinValue && stroketRowNeedlePositions[currentSystem, 1] != int.MinValue &&
							stroketRowNeedlePositions[currentSystem, 1] > stroketRowNeedlePositions[lastStrokeRowUsedKnitSystem, 1] + nrNeedlesInArea)
							return false;
					}
				}
			}

			int initialLeftNeedle = currentRow.LeftmostUsedNeedleActionPosition;
			int initialRightNeedle = currentRow.RightmostUsedNeedleActionPosition;

			int lastLeftUsedNeedleActionPosition = prevRow.LeftmostUsedNeedleActionPosition;
			int lastRightUsedNeedleActionPosition = prevRow.RightmostUsedNeedleActionPosition;

			// The distance is measured in the offset unit, which is needles divided by density.
			// Moving right it spans from the previous row's left edge to the current row's right
			// edge; moving left it is the mirror image.
			double distanceBetweenSystems;
			if (request.CarriageDir == CarriageDirection.LeftToRight)
				distanceBetweenSystems = (initialRightNeedle - lastLeftUsedNeedleActionPosition) / globAccessor.McConfigData.MachineData.Attrib.Gauges.Density;
			else
				distanceBetweenSystems = (lastRightUsedNeedleActionPosition - initialLeftNeedle) / globAccessor.McConfigData.MachineData.Attrib.Gauges.Density;

			// Determine necessary distance
			double requiredDistance = distanceBetweenSystems + hubzusatz + globAccessor.McConfigData.MachineData.Attrib.System.SysDistance;
			// requiredDistance is below SysDistance only when distanceBetweenSystems plus the
			// allowance is negative, which means the rows are far enough apart already.
			if (requiredDistance < globAccessor.McConfigData.MachineData.Attrib.System.SysDistance)
			{
				// Even when the rows fit, a span wider than StrickbereichsbreiteFreilassen is
				// refused.
				if (distanceBetweenSystems > StrickbereichsbreiteFreilassen)
					return false;

				return true;
			}

			// The distance is rounded up to whole system spacings. Racking is accepted only when
			// the requested system is exactly that many steps past the last used one, so with 2.3
			// spacings three steps are required.
			int steps = (int)Math.Ceiling(requiredDistance / globAccessor.McConfigData.MachineData.Attrib.System.SysDistance);
			// Any other system number, higher or lower, is refused.
			if ((int)request.KnitSys == (lastStrokeRowUsedKnitSystem) + steps)
			{
				if (distanceBetweenSystems > StrickbereichsbreiteFreilassen)
					return false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the specified system can reach the carriage position.
		/// </summary>
		/// <param name="systemNo">The system number being used.</param>
		/// <param name="carriageDir">The direction in which the carriage is moving.</param>
		/// <param name="leftPositionNic32">Left position NIC32 value.</param>
		/// <param name="rightPositionNic32">Right position NIC32 value.</param>
		/// <param name="leftCurrentNeedleSelectionPos">Left current needle selection position.</param>
		/// <param name="rightCurrentNeedleSelectionPos">Right current needle selection position.</param>
		/// <param name="needleCount">Total count of needles.</param>
		/// <param name="mcConfig">Machine configuration for stroking.</param>
		/// <returns>True if the specified system can reach the carriage position; otherwise false.</returns>
		internal static bool CanSysReachCarriagePosition(int systemNo, CarriageDirection carriageDir, int leftPositionNic32, int rightPositionNic32, int leftCurrentNeedleSelectionPos, int rightCurrentNeedleSelectionPos, int needleCount, StrokeGenMcConfigData mcConfig)
		{
			// On an asynchronous tandem the systems are split into two halves. Depending on
			// direction and on which half of the bed the selection ends in, only one half may
			// serve the row.
			if (mcConfig.IsAsyncTandem)
			{
				var middle = needleCount / 2;
				var nrOfSystems = mcConfig.MachineData.Attrib.System.SysCount;
				// The side is judged by the right end of the current needle selection compared
				// with the bed middle, using integer division.
				var restIsOnLeftSide = rightCurrentNeedleSelectionPos <= middle;
				if (carriageDir == CarriageDirection.RightToLeft)
				{
					if (restIsOnLeftSide)
					{
						if (systemNo <= nrOfSystems / 2)
							return false;
					}
					else
					{
						if (systemNo > nrOfSystems / 2)
							return false;
					}
				}
				else
				{
					if (restIsOnLeftSide)
					{
						if (systemNo > nrOfSystems / 2)
							return false;
					}
					else
					{
						if (systemNo <= nrOfSystems / 2)
							return false;
					}
				}
			}

			// The end switch positions are doubled so they can be compared with the Nic32
			// positions.
			var endPositionNic32Left = mcConfig.EndSwitchLeftNic * 2;
			var endPositionNic32Right = mcConfig.EndSwitchRightNic * 2;

			var sys = systemNo;
			if (carriageDir == CarriageDirection.RightToLeft)
			{
				// Moving left, system numbering is mirrored so that KnitSystemOffset is indexed
				// from the leading side. For example, with 6 usable systems system 2 maps to 5.
				sys = Math.Abs(systemNo - mcConfig.MaxUsableKnitSys) + 1;
			}

			// check left and right position
			if (carriageDir == CarriageDirection.LeftToRight)
			{
				// A position of 0 means that side is not checked. Offsets and spacing are
				// multiplied by 32 to convert them to Nic32 units, and half a system spacing is
				// allowed on each side.
				if (leftPositionNic32 != 0)
					if (Math.Round(leftPositionNic32 - (mcConfig.KnitSystemOffset[sys - 1] * 32d) - (mcConfig.MachineData.Attrib.System.SysDistance * 0.5 * 32d)) < endPositionNic32Left)
						return false; // Is out of bound 
				if (rightPositionNic32 != 0)
					if (Math.Round(rightPositionNic32 - (mcConfig.KnitSystemOffset[sys - 1] * 32d) + (mcConfig.MachineData.Attrib.System.SysDistance * 0.5 * 32d)) > endPositionNic32Right)
						return false; // Is out of bound 
			}
			else
			{
				if (leftPositionNic32 != 0)
					if (Math.Round(leftPositionNic32 - (mcConfig.KnitSystemOffset[sys - 1] * 32d) - (mcConfig.MachineData.Attrib.System.SysDistance * 0.5 * 32d)) < endPositionNic32Left)
						return false; // Is out of bound 
				if (rightPositionNic32 != 0)
					if (Math.Round(rightPositionNic32 - (mcConfig.KnitSystemOffset[sys - 1] * 32d) + (mcConfig.MachineData.Attrib.System.SysDistance * 0.5 * 32d)) > endPositionNic32Right)
						return false; // Is out of bound 
			}

			return true;
		}

		/// <summary>
		/// Determines if the system is compatible for rows marked with Weft lock or binding lock.
		/// </summary>
		/// <param name="request">The requested parameters for the operation.</param>
		/// <param name="globAccessor">Global accessor for technical stroke generation.</param>
		/// <param name="processStateAttribs">State attributes for processing.</param>
		/// <param name="processingAndErrorStatus">Processing state and any errors encountered.</param>
		/// <param name="cacheRow">The current row cache data.</param>
		/// <param name="state">Current optimization state.</param>
		/// <returns>True if the system is compatible; otherwise false.</returns>
		internal static bool IsSystemCompatibleForRowsMarkedAsWeftAndBindingRow(RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessStateData processStateAttribs, ProcessingAndErrorState processingAndErrorStatus, RowDataCache cacheRow, OptimState state)
		{
			// The early return of true means this check does not apply to autarc carriers, to S0
			// and to rows without a real carriage direction.
			if (globAccessor.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc || !request.IsCarriageDirectionReal() || request.IsSystemS0())
				// supported YC type AUTARC do not support Weft lock or binding lock
				// machine which do not have a carriage do not support Weft lock or binding lock
				// Caution: for NoCarrier Machines we have to check the system separately!
				return true;

			bool doesThisRowHasWeftLock = false;
			bool doesThisRowHasBindingRow = false;

			//Get Caste off a is the next row a strick row with the weft lock
			if (cacheRow.TechnicRowOrder.LockInstruction.HasValue)
			{
				doesThisRowHasWeftLock = cacheRow.TechnicRowOrder.LockInstruction.Value == LockInstructionKind.InlayRow;
				doesThisRowHasBindingRow = cacheRow.TechnicRowOrder.LockInstruction.Value == LockInstructionKind.EnclosingRow;
			}
			// Rows without a weft or fix lock instruction pass unchanged.
			if (!doesThisRowHasWeftLock && !doesThisRowHasBindingRow)
				return true; // otherwise do not check the next there is no necessity

			// CheckWeftLock
			if (doesThisRowHasWeftLock)
			{
				//this is not supported with Q stitches, otherwise stitches will be changed in B rows
				if (cacheRow.HasFrontStitch || cacheRow.HasRearStitch || cacheRow.IsTransferRow ||
					cacheRow.HasFrontCastOff || cacheRow.HasRearCastOff ||
					cacheRow.HasFrontLoopSinking || cacheRow.HasRearLoopSinking ||
					cacheRow.HasFrontTuck || cacheRow.HasRearTuck || cacheRow.HasFrontSplitStitch || cacheRow.HasRearSplitStitch)
				{
					// The warning set is shared, so it is locked, and each warning is reported
					// only once per run.
					lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
					{
						if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection))
						{
							var processingError = new ProcessingAndErrorState
							{
								ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection,
								RowId = request.RowId
							};
							var firstColFound = GetFirstIndexOfNeedleSelection(cacheRow, globAccessor.State.NrOfNeedles);
							if (firstColFound >= 0)
							{
								processingError.ColumnIndex = firstColFound;
							}
							else
							{
								// If no needle selection is found, the bed middle is used as the
								// message column.
								processingError.ColumnIndex = globAccessor.State.NrOfNeedles / 2;
							}
							var message2 = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingError);
							if (message2 != null)
							{
								globAccessor.PuStrokeGeneration.AddMessage(message2);
							}

							globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection);
						}
					}
				}

				// we can't switch the system one below max systems, because the next row will swich the system (fixing row which will be placed below this row)
				// otherwise the pattern and yarn could be destroyed
				if ((int)request.KnitSys == globAccessor.McConfigData.MaxUsableKnitSys)
					return false;

				// This reads the row at index +1, so a weft lock row expects its lock partner to
				// follow directly; if it does not, the request is dropped (NotPossible).
				var nextRow = globAccessor.PatternCache.Get(cacheRow.RowIndex + 1);
				if (!nextRow.TechnicRowOrder.LockInstruction.HasValue || (nextRow.TechnicRowOrder.LockInstruction.Value != LockInstructionKind.InlayRow && nextRow.TechnicRowOrder.LockInstruction.Value != LockInstructionKind.EnclosingRow))
				{
					processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
					processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_WeftRowAndFixingRowSeparated;
					processingAndErrorStatus.RowId = request.RowId;
					return false;
				}
			}

			// check binding row
			if (doesThisRowHasBindingRow)
			{
				//cannot stroke binding row if we are not starting the stroke
				if (state.CurrentStroke == null || state.CurrentStroke.IsEmpty() || !state.CurrentStroke.CarrDirection.HasValue || !state.CurrentStroke.GetLastUsedKnittingSystemS1ToS6().HasValue)
					return false;

				//only binding rows which are in the same strokeDir as the last weft rows are accepted
				if (state.CurrentStroke.CarrDirection.Value != request.CarriageDir)
					return false;

				//request system has to be higher than last used system
				int lastUsedSystem = state.CurrentStroke.GetLastUsedKnittingSystemS1ToS6().Value;
				if ((int)request.KnitSys <= lastUsedSystem)
					return false;

				//is the last stroke the last weft row
				var rowIndex = state.CurrentStroke.GetRowIndexOfLastSystemRow(globAccessor);
				if (rowIndex == null)
					return false; //should not happen

				var lastStrokeRow = globAccessor.PatternCache.Get(rowIndex.Value);
				// The last system row of the stroke must itself be a lock row, otherwise weft and
				// binding would be separated.
				if (!lastStrokeRow.TechnicRowOrder.LockInstruction.HasValue || (lastStrokeRow.TechnicRowOrder.LockInstruction.Value != LockInstructionKind.InlayRow && lastStrokeRow.TechnicRowOrder.LockInstruction.Value != LockInstructionKind.EnclosingRow))
				{
					processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
					processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_WeftRowAndFixingRowSeparated;
					processingAndErrorStatus.RowId = request.RowId;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks if yarn carrier start and end positions are valid with the current system in the row.
		/// </summary>
		/// <param name="request">The requested parameters for the operation.</param>
		/// <param name="globAccessor">Global accessor for technical stroke generation.</param>
		/// <param name="processStateAttribs">State attributes for processing.</param>
		/// <param name="processingAndErrorStatus">Processing state and any errors encountered.</param>
		/// <param name="cacheRow">The current row cache data.</param>
		/// <returns>True if valid; otherwise false.</returns>
		internal static bool CheckYarnCarrierStartEndPosWithSystemInRow(RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessStateData processStateAttribs, ProcessingAndErrorState processingAndErrorStatus, RowDataCache cacheRow)
		{
			if (!request.IsSystemS1ToS6())
				return true; //other systems are checked in ctor of StrokeRow
			// Only left and right directions are checked here, because rejecting the other
			// directions would trigger backtracking.
			if (request.CarriageDir != CarriageDirection.RightToLeft && request.CarriageDir != CarriageDirection.LeftToRight)
				return true; //do not check for NoCarrierdirection, otherwise backtracking...

			// Check MsYc
			if (request.MsYc.Key != Key16.Empty.Key)
			{
				//is in Clamp and could not get out? - not possible
				if (globAccessor.TechnicConfigData.UseClamp && processStateAttribs.YCsState[request.MsYc].IsInClamp && !GetOutOfClambNowPossible(globAccessor, processStateAttribs, request.MsYc))
				{
					processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
					processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossing;
					processingAndErrorStatus.RowId = request.RowId;
					return false;
				}
				//check is this paraCut
				var ycInClamp = globAccessor.TechnicConfigData.UseClamp && processStateAttribs.YCsState[request.MsYc].IsInClamp;
				var ycInClampAfterSwitchableCycles = globAccessor.TechnicConfigData.UseClamp &&
					(globAccessor.PatternCache.RowsWithYcAfterSwitchableCycles.ContainsKey(request.MsYc) && globAccessor.PatternCache.RowsWithYcAfterSwitchableCycles[request.MsYc] == request.RowId);
				var canGetOutOfInClamp = true;
				// A carrier that is clamped now, or that is clamped after switchable cycles at
				// this row, must be released by the requested system, which is looked up in the
				// per-system reachability table.
				if ((ycInClamp | ycInClampAfterSwitchableCycles) &&
					request.IsSystemS1ToS6() &&
					!globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[request.MsYc].LogicSystemsToGetOutClamp[(int)request.KnitSys])
				{
					canGetOutOfInClamp = false;
					//was the last pass
					if (ycInClamp)
					{
						// The error is recorded only when the request uses the row's own system;
						// other candidate systems are just refused without an error, so the search
						// goes on.
						if (cacheRow.KnitSys != null && cacheRow.KnitSys == request.KnitSys)
						{
							processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
							processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible;
							processingAndErrorStatus.ErrorParam = globAccessor.YcTable[request.MsYc].Track + "" + globAccessor.YcTable[request.MsYc].BasePosition;
							processingAndErrorStatus.RowId = request.RowId;
						}
						return false;
					}
				}
				// After switchable cycles only a one-time warning is raised, and the row is not
				// rejected.
				if (ycInClampAfterSwitchableCycles && !canGetOutOfInClamp)
					if (cacheRow.KnitSys != null && cacheRow.KnitSys == request.KnitSys)
					{
						var warmings = globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings;
						lock (warmings)
						{
							if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning))
							{
								var processingError = new ProcessingAndErrorState
								{
									ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning,
									RowId = request.RowId
								};
								processingAndErrorStatus.ErrorParam = globAccessor.YcTable[request.MsYc].Track + "" + globAccessor.YcTable[request.MsYc].BasePosition;
								var messageUsedAfterSwitchableCycles = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingError);
								if (messageUsedAfterSwitchableCycles != null)
								{
									globAccessor.PuStrokeGeneration.AddMessage(messageUsedAfterSwitchableCycles);
								}

								globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning);
							}
						}
					}
			}
			else
			{
				// Check all YCs
				foreach (IControlDataYc ycInfo in cacheRow.ControlDataYcs)
				{
					//Maybe this yc is collection paracut then yc instructions are not applicated
					if (true /* other version: ycInfo.Clamp != ClampInstruction.Collection && ycInfo.Clamp != ClampInstruction.CollectionTwice */)
					{
						//is in Clamp and could not get out? - not possible
						if (globAccessor.TechnicConfigData.UseClamp && processStateAttribs.YCsState[ycInfo.YcColorKey].IsInClamp && !GetOutOfClambNowPossible(globAccessor, processStateAttribs, ycInfo.YcColorKey))
						{
							processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
							processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossing;
							processingAndErrorStatus.RowId = request.RowId;
							return false;
						}

						//check is this paraCut                            
						var ycInClamp = globAccessor.TechnicConfigData.UseClamp && processStateAttribs.YCsState[ycInfo.YcColorKey].IsInClamp;
						var ycInClampAfterSwitchableCycles = globAccessor.TechnicConfigData.UseClamp &&
							(globAccessor.PatternCache.RowsWithYcAfterSwitchableCycles.ContainsKey(ycInfo.YcColorKey) && globAccessor.PatternCache.RowsWithYcAfterSwitchableCycles[ycInfo.YcColorKey] == request.RowId);
						var canGetOutOfInClamp = true;

						if (ycInClamp | ycInClampAfterSwitchableCycles)
						{
							//weft special case see yarn carrier reachable
							if (ycInfo.IsWeft)
							{
								// A weft carrier can be freed only from its first release system
								// upward, not through the per-system table.
								if (request.IsSystemS1ToS6() &&
									(int)request.KnitSys < globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[ycInfo.YcColorKey].FirstSystemToGetOutOfclampInKnittingWeft)
								{
									canGetOutOfInClamp = false;
								}
							}
							else
							{
								if (request.IsSystemS1ToS6() &&
									!globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[ycInfo.YcColorKey].LogicSystemsToGetOutClamp[(int)request.KnitSys])
								{
									canGetOutOfInClamp = false;
								}
							}
							//when not -> was the last pass, not possible
							if (!canGetOutOfInClamp & ycInClamp)
							{
								if (cacheRow.KnitSys != null && cacheRow.KnitSys == request.KnitSys)
								{
									processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
									processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessible;
									processingAndErrorStatus.ErrorParam = globAccessor.YcTable[ycInfo.YcColorKey].Track + "" + globAccessor.YcTable[ycInfo.YcColorKey].BasePosition;
									processingAndErrorStatus.RowId = request.RowId;
								}
								return false;
							}
						}
						// When a warning is issued here, the position reachability check in the
						// else branch is skipped for this carrier.
						if (ycInClampAfterSwitchableCycles && !canGetOutOfInClamp && cacheRow.KnitSys != null && cacheRow.KnitSys == request.KnitSys)
						{
							var warmings = globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings;
							lock (warmings)
							{
								if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning))
								{
									var processingError = new ProcessingAndErrorState
									{
										ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning,
										RowId = request.RowId
									};
									processingAndErrorStatus.ErrorParam = globAccessor.YcTable[ycInfo.YcColorKey].Track + "" + globAccessor.YcTable[ycInfo.YcColorKey].BasePosition;
									var messageUsedAfterSwitchableCycles = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingError);
									if (messageUsedAfterSwitchableCycles != null)
									{
										globAccessor.PuStrokeGeneration.AddMessage(messageUsedAfterSwitchableCycles);
									}

									globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning);
								}
							}
						}
						//ensure accessing of YC by machine
						else if (!globAccessor.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc && ycInfo.MaxAbsoluteYcPosNic32 != 0)
						{
							//StartPosition
							int ycStartpos = 0;
							// Without start positions the start is taken as 0.
							if (cacheRow.YcStartPositions != null)
								ycStartpos = cacheRow.YcStartPositions[ycInfo.YcColorKey];
							if (!CanSysReachYarnCarrierPosition((int)request.KnitSys, request.CarriageDir, ycStartpos, ycInfo.MaxAbsoluteYcPosNic32, globAccessor.McConfigData, ycInfo.YcColorKey, ycInfo.IsWeft, globAccessor.YcTable, YcMoveMentType.ToNeedlePosition))
							{
								if (globAccessor.PatternCache.Get(request.RowIndex).KnitSys == request.KnitSys)
								{
									processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
									processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible;
									processingAndErrorStatus.ErrorParam = globAccessor.YcTable[ycInfo.YcColorKey].Track + "" + globAccessor.YcTable[ycInfo.YcColorKey].BasePosition;
									processingAndErrorStatus.RowId = request.RowId;
								}
								return false;
							}
						}
					}
					// If the row demands a specific system for its carriers, any other system is
					// refused. An error is recorded only when the request uses the row's own
					// system.
					if (cacheRow.KnitSysToUseForYarnCarrier.HasValue &&
						request.IsSystemS1ToS6() &&
						cacheRow.KnitSysToUseForYarnCarrier.Value != request.KnitSys)
					{
						if (globAccessor.PatternCache.Get(request.RowIndex).KnitSys == request.KnitSys || (int)cacheRow.KnitSysToUseForYarnCarrier.Value > globAccessor.McConfigData.MaxUsableKnitSys)
						{
							if (globAccessor.PatternCache.Get(request.RowIndex).KnitSys == request.KnitSys)
							{
								processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
								processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible;
								processingAndErrorStatus.ErrorParam = globAccessor.YcTable[ycInfo.YcColorKey].Track + "" + globAccessor.YcTable[ycInfo.YcColorKey].BasePosition;
								processingAndErrorStatus.RowId = request.RowId;
							}
						}
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Determines if the yarn carrier can get out of clamp at the moment.
		/// </summary>
		/// <param name="globAccessor">Global accessor for technical stroke generation.</param>
		/// <param name="processStateAttribs">State attributes for processing.</param>
		/// <param name="ycKey">Key of the yarn carrier.</param>
		/// <returns>True if it can exit clamp; otherwise false.</returns>
		private static bool GetOutOfClambNowPossible(StrokeGenGlobAccessor globAccessor, ProcessStateData processStateAttribs, Key16 ycKey)
		{
			//is this everytime possible, or are there restrictions
			if (globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp)
				return true;
			//left and right has own clamp
			if (globAccessor.McConfigData.YcStaticPara[ycKey].IsInnerPositionToNeedleBed)
				return true;
			//check the positions of all other yarn carriers, when one is in clamp and the position is > then h then it is not possiblt to get out
			int track = globAccessor.YcTable[ycKey].Track;
			bool isLeft = globAccessor.McConfigData.YcStaticPara[ycKey].IsBasePositionIsLeft;
			foreach (var pair in processStateAttribs.YCsState)
			{
				// The carrier is blocked when another carrier on the same base side, with an inner
				// position next to the bed, sits on the same or a higher track and is clamped.
				if (pair.Key.Key != ycKey.Key && isLeft == globAccessor.McConfigData.YcStaticPara[pair.Key].IsBasePositionIsLeft
					&& globAccessor.McConfigData.YcStaticPara[pair.Key].IsInnerPositionToNeedleBed
					&& globAccessor.YcTable[pair.Key].Track >= track && pair.Value.IsInClamp)
				{
					return false;
				}
			}
			return true;
		}
	}
}
