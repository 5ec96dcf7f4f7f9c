/*
 * Decides whether one requested set of stroke parameters can be used for one pattern row now, and
 * whether a clamp-only row should be dropped from stroke generation instead.
 * IsRequestCompatibleWithRow reads the row from the pattern cache once and runs a fixed chain of
 * checks on it, stopping at the first one that rejects. Results go into the shared
 * ProcessingAndErrorState: Failed comes with an error number and row id, while NotPossible carries
 * neither. IsRowIsToRemove reads the same cache and, when a clamp cannot be done now, queues
 * deferred clamp jobs and row removals in the optimisation state's ProcStateData.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;
using System;
using System.Linq;

namespace Phx.Components.Technic
{
    internal partial class ProcessingOfOneRow
    {
        /// <summary>
        /// do some base checks for compatibility and if all needed stuff is set and available
        /// </summary>
        private static bool IsRequestCompatibleWithRow(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state)
        {
            // This runs before the row is read. When IsSystemS1ToS6 holds, the system's byte value
            // must not exceed MaxUsableKnitSys; for example, with a maximum of 4, a system whose
            // byte value is 5 fails. Requests for which IsSystemS1ToS6 is false skip this check.
            if (request.IsSystemS1ToS6() && (byte)request.KnitSys > globAccessor.McConfigData.MaxUsableKnitSys)
            {
                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid;
                // Only this failure fills ErrorParam, with the requested system's name; the other
                // failures leave ErrorParam as it was.
                processingAndErrorStatus.ErrorParam = request.KnitSys.ToString();
                processingAndErrorStatus.RowId = request.RowId;
                return false;
            }

            // This one lookup is shared by every later check and passed into the sub-checks, so
            // they all judge the same row object.
            RowDataCache rowData = globAccessor.PatternCache.Get(request.RowIndex);

            // A failing sub-check may already have set Failed; that status is kept, and any other
            // outcome is turned into NotPossible so the request is skipped rather than aborting the
            // run.
            if (CheckMultiSystemKnittingInRow(request, globAccessor, processStateAttribs, processingAndErrorStatus, rowData) == false)
            {
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed) processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                return false;
            }
            if(CheckYarnCarrierStartEndPosWithSystemInRow(request, globAccessor, processStateAttribs, processingAndErrorStatus, rowData) == false)
            {
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed) processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                return false;
            }

            // A clamp-only row accepts only requests on which IsSystemS1ToS6 holds, and every
            // carrier listed in the row's ControlDataYcs must be clampable by the requested
            // system.
            if (rowData.IsAClampOnlyRow == true)
            {
                if(request.IsSystemS1ToS6() == false)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid;
                    processingAndErrorStatus.RowId = request.RowId;
                    return false;
                }

                foreach (var ycToClamp in rowData.ControlDataYcs)
                {
                    // Reachability is looked up per carrier color key and then indexed by the
                    // integer value of the requested system.
                    bool yckanClampWithSystem = globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[ycToClamp.YcColorKey].LogicSystemsToClamp[(int)request.KnitSys];
                    if (yckanClampWithSystem == false)
                    {
                        // The loop stops at the first carrier that cannot be clamped. If the row
                        // itself fixes its system to exactly the requested one, the result is
                        // Failed with an error; otherwise only NotPossible is set and no error
                        // number is written.
                        if(rowData.KnitSys != null && rowData.KnitSys.Value == request.KnitSys)
                        {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid;
                            processingAndErrorStatus.RowId = request.RowId;
                            return false;
                        }
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                        return false;
                    }
                }
            }

            // The racking limit applies only to rows that have a clamp and a rear racking value,
            // and only on machines whose clamp is neither motor driven nor a collection clamp.
            if(rowData.IsClampInRow == true && rowData.RackingRearNeedles != null)
            {
                if(globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.IsMotorDrivenClamp == false && globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp == false)
                {
                    bool needClamp = false;
                    // A left-side clamp is limited only for negative racking, and the right limit
                    // is used only for positive racking when IsClampAtLeftNeedleBedSideLeft is
                    // false. Example: left clamp, racking -3 and MaxRackingValForRowsWithClampLeft
                    // 2 give |-3| = 3 > 2, so needClamp is set. A left clamp with racking +3 is
                    // not limited here.
                    if (rowData.IsClampAtLeftNeedleBedSideLeft == true && rowData.RackingRearNeedles.Value < 0)
                    {
                        if (Math.Abs(rowData.RackingRearNeedles.Value) > globAccessor.McConfigData.MaxRackingValForRowsWithClampLeft)
                        {
                            needClamp = true;
                        }
                    }
                    else if (rowData.IsClampAtLeftNeedleBedSideLeft == false && rowData.RackingRearNeedles.Value > 0)
                    {
                        if (Math.Abs(rowData.RackingRearNeedles.Value) > globAccessor.McConfigData.MaxRackingValForRowsWithClampRight)
                        {
                            needClamp = true;
                        }
                    }
                    // Exceeding the limit is a hard failure reported as
                    // STG_RowProcCannotClampOnRacking.
                    if (needClamp == true)
                    {
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampOnRacking;
                        processingAndErrorStatus.RowId = request.RowId;
                        return false;
                    }
                }
            }

            // The needle check also receives the optimisation state; the rule that keeps a Failed
            // status applies here as well.
            if (CheckNeedleDataInRow(request, globAccessor, processStateAttribs, processingAndErrorStatus, rowData, state) == false)
            {
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed) processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                return false;
            }

            // A row with HasTransferFromAddNb must not continue in the same carriage direction
            // after a transfer to AddNb. The check runs only when the last finished stroke exists.
            if(rowData.HasTransferFromAddNb == true && state.FinishedStrokes.LastOrDefault() != null)
            {
                // When the current stroke already has rows, the source row of its last stroke row
                // is fetched from the cache. The request is NotPossible only if that source row
                // has HasTransferToAddNb and the current stroke already runs in the requested
                // direction. Stroke rows without source row data or a RowId skip the check.
                if(state.CurrentStroke.StrokeRows.Any() == true)
                {
                    StrokeRowData lastStrokeRow = state.CurrentStroke.StrokeRows.Last();
                    if(lastStrokeRow.StrokeRowExistingRowData != null && lastStrokeRow.StrokeRowExistingRowData.RowId != null)
                    {
                        if(globAccessor.PatternCache.Get((uint)lastStrokeRow.StrokeRowExistingRowData.RowId).HasTransferToAddNb == true)
                        {
                            if(state.CurrentStroke.CarrDirection != null && state.CurrentStroke.CarrDirection.Value == request.CarriageDir)
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // When the current stroke is still empty, the last finished stroke's direction
                    // is compared instead. An equal direction gives NotPossible, whatever rows
                    // that stroke held.
                    var lastStroke = state.FinishedStrokes.Last();
                    if (lastStroke.CarrDirection != null && lastStroke.CarrDirection.Value == request.CarriageDir)
                    {
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                        return false;
                    }

                    if (lastStroke.StrokeRows.Any() == true)
                    {
                        if(false /* other version: lastStroke.StrokeRows.Last().KnitSystem == (Data.PatternData.State.IControlDataEnums.KnittingSystem)KnittingSystem.SystemFishScales */)
                        {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                            return false;
                        }

                    }

                }
            }

            if (globAccessor.McConfigData.IsPreSetNeedleSelectionRequired == true && ((IControlDataBase)rowData.ControlDataStroke).IsAuto == false) 
            {
                if(rowData.ControlDataStroke.StrokeInstruction != null)
                {
                    if(false /* other version: rowData.ControlDataStroke.StrokeInstruction.Value == (IControlDataEnums.Stroke)Data.PatternData.State.StrokeInstruction.Comb */)
                    {
                        if(((IControlDataBase)rowData.ControlDataComb).IsAuto == false)
                        {
                            if(rowData.ControlDataComb.CombInstruction != null)
                            {
                                if(false /* other version: rowData.ControlDataComb.CombInstruction.Value == Data.PatternData.State.CombInstruction.Activated */)
                                {
                                    if(rowData.CarriageDirectionInRow == null)
                                    {
                                        if(state.CurrentStroke != null)
                                        {
                                            if(state.CurrentStroke.StrokeRows != null && state.CurrentStroke.StrokeRows.Any() == true)
                                            {
                                                // Last() is only called when StrokeRows is neither
                                                // null nor empty.
                                                if(state.CurrentStroke.StrokeRows.Last().CarrDirection == request.CarriageDir)
                                                {
                                                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The weft and binding-row check is the last one and follows the same status rule.
            if (IsSystemCompatibleForRowsMarkedAsWeftAndBindingRow(request, globAccessor, processStateAttribs, processingAndErrorStatus, rowData, state) == false)
            {
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed) processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                return false;
            }

            // When every check passes, this method leaves processingAndErrorStatus untouched.
            return true;
        }

        /// <summary>
        /// removes row because a row is only a clamp only row.
        /// </summary>
        private static bool IsRowIsToRemove(RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus, OptimState state)
        {
            // Rows that are not clamp-only return false without touching the status.
            bool booRemoveRow = false;
            if (globAccessor.PatternCache.Get(request.RowIndex).IsAClampOnlyRow == true)
            {
                // Only carriers whose instruction is ClampInstruction.Clamp are considered, and
                // the loop breaks after the first carrier that triggers removal.
                foreach (var cBase in globAccessor.PatternCache.Get(request.RowIndex).ControlDataYcs)
                {
                    if (cBase.Clamp == ClampInstruction.Clamp)
                    {
                        // Because && binds tighter than ||, this fails when clamping is switched
                        // off, or when the machine has zero clamp positions on both sides. For
                        // example, 0 left and 2 right positions pass on.
                        if (globAccessor.TechnicConfigData.UseClamp == false || globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CountClampPosLeft == 0 && globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CountClampPosRight == 0)
                        {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcMachineCannotClamp;
                            processingAndErrorStatus.RowId = request.RowId;
                            return false;
                        }

                        // The row is removed when the carrier cannot be clamped in the current
                        // state, or whenever IsAutarcMovement is true, however clampable the
                        // carrier is.
                        if (CanYcBeClampedNow(state, cBase.YcColorKey, globAccessor, null, 0u, request.RowId) == false || request.IsAutarcMovement() == true)
                        {
                            // If yarn crossing does not permit the clamp and a finished stroke
                            // exists, a modification may be attached to the last row of the last
                            // finished stroke. A finished stroke with no rows gets nothing.
                            if(IsAllowClampBecauseYarnCrossing(state, cBase.YcColorKey, globAccessor, null) == false && state.FinishedStrokes.Count > 0)
                            {
                                var lastStroke = state.FinishedStrokes[state.FinishedStrokes.Count - 1];
                                if (lastStroke.StrokeRows.Count > 0)
                                {
                                    var lastStrokeRow = lastStroke.StrokeRows[lastStroke.StrokeRows.Count - 1];

                                    // The CreateSenBorderAtLastUsage change is added only when
                                    // HasToDriveToSenBorder requires it. It records the carrier's
                                    // keys and the id of the row being removed.
                                    if(HasToDriveToSenBorder(state, cBase.YcColorKey, globAccessor) == true)
                                    {
                                        // Assigning fields of an unassigned local this way
                                        // requires a struct, and every field must be set before it
                                        // is passed on.
                                        StrokeRowModificationInfo.YcModInfo ycModInfo;
                                        ycModInfo.ycColorKey = cBase.YcColorKey;
                                        ycModInfo.usedYcDefinitionColorKey = cBase.UsedYcDefinitionColorKey;
                                        ycModInfo.usedDesignColorKey = cBase.UsedDesignColorKey;
                                        ycModInfo.refRowId = request.RowId;
                                        StrokeRowModificationInfo newChange = new StrokeRowModificationInfo(RowModificationKind.CreateSenBorderAtLastUsage, ycModInfo);
                                        // An equal entry is not added twice when the same row is
                                        // evaluated again.
                                        if (lastStrokeRow.GetStrokeRowModificationInfo().Contains(newChange) == false)
                                        {
                                            lastStrokeRow.GetStrokeRowModificationInfo().Add(newChange);
                                        }
                                    }
                                }
                            }
                            booRemoveRow = true;
                            // If a deferred clamp job for this carrier already exists, the first
                            // one and its row id are kept and nothing else changes, but the row is
                            // still removed.
                            if(state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(cBase.YcColorKey) == true)
                            {
                                break;
                            }
                            // Otherwise the job is queued under this row's id, and the carrier is
                            // marked as no longer in the clamp.
                            state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Add(cBase.YcColorKey, request.RowId);
                            state.ProcStateData.YCsState[cBase.YcColorKey].IsInClamp = false;
                            break;
                        }
                    }
                }
            }
            if(booRemoveRow == true)
            {
                // The row id is added to the remove list only once, and Ok marks the request
                // as handled even though no stroke row is made.
                if (!state.ProcStateData.StateRowsToRemove.Contains(request.RowId)) state.ProcStateData.StateRowsToRemove.Add(request.RowId);
                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Ok;
            }
            // True means the row was queued for removal with status Ok. False comes either from a
            // non-removable row with the status unchanged or from the Failed case above.
            return booRemoveRow;
        }

    }
}
