/*
 * Places one requested pattern row into the stroke being built in an optimization state, and
 * answers cycle start and end questions against the previously processed row.
 * ProcessOneRowForOptimization copies the state, runs ProcessOneRow on the copy and returns the
 * copy only when the shared ProcessingAndErrorState ends as Ok. ProcessOneRow runs its steps in a
 * fixed order: removal check, ADF request transformation, compatibility and presser-foot checks,
 * then the carrier collision probes. It then closes the current stroke when a new one is required,
 * inserting clamp and empty strokes, and finally appends a StrokeRowData for the row. Every step
 * reports Failed or NotPossible through the status object, and an early return leaves that status
 * for the caller to read. The cycle helpers compare the cached cycle keys of the requested row
 * with those of the last stroke row returned by RowProcessing.GetPreviousRow.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic {
    #pragma warning disable SA1600 // Elements should be documented
    #pragma warning disable SA1602 // Enumeration items should be documented
    #pragma warning disable MA0011 // sonst fehlt true in Func Aufruf

    /// <summary> Generate stroke </summary>
    internal partial class ProcessingOfOneRow {

        /// <summary>
        /// Returns true when the nearest earlier non-autarc, non-vertical row of the current stroke
        /// was knitted in the system directly before the requested one, and neither this row's W
        /// presser-foot data nor that row's E presser-foot data is automatic. For example, a
        /// request in system 3 whose last real stroke row ran in system 2, with both presser
        /// settings manual, gives true. If that row ran in system 1, the result is false.
        /// </summary>
        private static bool IsNecessaryToAvoidPresserCollisionFrontToRear(RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs,
                                                                  OptimState state, RowDataCache cacheRow) {

            // Autarc-movement, vertical and system S0 requests never need this check.
            if (request.IsAutarcMovementOrVertical() || request.IsSystemS0()) {
                return false;
            }

            // With no rows in the current stroke there is no earlier row to compare against.
            if (state.CurrentStroke == null || state.CurrentStroke.IsEmpty() || !state.CurrentStroke.StrokeRows.Any()) {
                return false;
            }

            if (cacheRow.ControlDataPresserFootW.IsAuto) {
                return false;
            }

            // Walks backwards from the last stroke row and skips autarc-movement or vertical rows,
            // so only the nearest real row decides. A row without an index or without a cache
            // entry ends the search with false.
            for (int ii = state.CurrentStroke.StrokeRows.Count - 1; ii >= 0; ii--) {
                StrokeRowData pRow = state.CurrentStroke.StrokeRows[ii];

                if (!pRow.IsAutarcMovementOrVertical()) {
                    if( !pRow.RowIndex.HasValue) {
                        break;
                    }
                    RowDataCache cachePrevRow = globAccessor.PatternCache.Get(pRow.RowIndex.Value);

                    if (cachePrevRow == null) {
                        break;
                    }

                    // Only the immediately preceding system counts: KnitSys 4 needs the earlier
                    // row in system 3.
                    if (pRow.KnitSystem != request.KnitSys - 1) {
                        return false;
                    }

                    if (cachePrevRow.ControlDataPresserFootE.IsAuto) {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the cached inlay position check result of the requested row. Ok gives false. The
        /// two hard collision results set the status to Failed and return true, whatever the
        /// earlier rows are. The two avoid results give true with NotPossible only when the nearest
        /// real stroke row ran in the preceding system. For the transfer-or-split variant, that row
        /// must also be a transfer row or hold a front or rear split stitch.
        /// </summary>
        private static bool IsAdfYcTypKollissionBaseOnModifiedInlayPositionToAvoid(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus,
                                                                                  OptimState state) {
            if (request.IsAutarcMovementOrVertical() || request.IsSystemS0()) {
                return false;
            }

            if (state.CurrentStroke == null || state.CurrentStroke.IsEmpty() || !state.CurrentStroke.StrokeRows.Any()) {
                return false;
            }

            var cacheRow = globAccessor.PatternCache.Get(request.RowIndex);

            if (cacheRow.InlayPositionCheckData == RowDataCache.InlayPositionCheckResult.Ok) {
                return false;
            }

            // These results mark the whole processing as Failed, not just this stroke attempt, and
            // record the row id for the message.
            if (cacheRow.InlayPositionCheckData == RowDataCache.InlayPositionCheckResult.NeedleSelectionOfCurrentSystemNotPossible) {
                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystem;
                processingAndErrorStatus.RowId = request.RowId;
                return true;
            }


            if (cacheRow.InlayPositionCheckData == RowDataCache.InlayPositionCheckResult.CollisionOfCorrectedInlayWithSinker) {
                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystem;
                processingAndErrorStatus.RowId = request.RowId;
                return true;
            }

            bool isTransferRow = false;

            bool prevRowIsInSameSystem = false;
            // Only the nearest row that is not autarc or vertical is inspected, because the loop
            // breaks after it. A missing index or cache entry returns false at once, so the row is
            // not held back.
            for (int ii = state.CurrentStroke.StrokeRows.Count - 1; ii >= 0; ii--) {
                StrokeRowData pRow = state.CurrentStroke.StrokeRows[ii];

                if (!pRow.IsAutarcMovementOrVertical()) {
                    if( !pRow.RowIndex.HasValue) {
                        return false;
                    }

                    RowDataCache cachePrevRow = globAccessor.PatternCache.Get(pRow.RowIndex.Value);

                    if (cachePrevRow == null) {
                        return false;
                    }

                    // A transfer row, or a split stitch on either bed, is what qualifies the
                    // AvoidUsageOfPreviousSystemIfTransferOrSplit result.
                    isTransferRow = cachePrevRow.IsTransferRow || cachePrevRow.HasFrontSplitStitch || cachePrevRow.HasRearSplitStitch;

                    if (pRow.KnitSystem == request.KnitSys - 1) {
                        prevRowIsInSameSystem = true;
                    }

                    break;
                }
            }


            if (prevRowIsInSameSystem) {
                if (cacheRow.InlayPositionCheckData == RowDataCache.InlayPositionCheckResult.AvoidUsageOfPreviousSystem ||
                    (isTransferRow && cacheRow.InlayPositionCheckData == RowDataCache.InlayPositionCheckResult.AvoidUsageOfPreviousSystemIfTransferOrSplit)) {

                    // The lock makes the contains-then-add on the shared warning set a single step
                    // for any code locking the same set, so the warning is emitted at most once.
                    lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings) {
                        if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem)) {
                            // The column points to the middle of the bed: with 400 needles the
                            // message carries column 200.
                            ProcessingAndErrorState tmpError = new() {
                                ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem,
                                RowId = request.RowId,
                                ColumnIndex = globAccessor.State.NrOfNeedles / 2
                            };
                            // If BuildErrorMessage yields null, no message is added, but the kind
                            // is still recorded and is not retried.
                            EvidenceMessage errMsg = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, tmpError);
                            if (errMsg != null) {
                                globAccessor.PuStrokeGeneration.AddMessage(errMsg);
                            }
                            globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem);
                        }
                    }

                    // NotPossible rather than Failed: the row is left out of this stroke, and
                    // ProcessOneRowForOptimization returns null for this branch.
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the last stroke row ran in the preceding system, the requested row
        /// uses InlayThreadQw carriers, and some carrier of pattern row RowIndex - 1 sits on one of
        /// the same tracks. Example: a Qw carrier on track 5 in this row and any carrier on track 5
        /// in the previous pattern row gives true.
        /// </summary>
        private static bool NeedsToAvoidYcTypeQwKollission(RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus,
                          OptimState state) {

            if (request.IsSystemS0()) {
                return false;
            }

            if (state.CurrentStroke == null || state.CurrentStroke.IsEmpty() || !state.CurrentStroke.StrokeRows.Any()) {
                return false;
            }

            bool prevRowIsInSameSystem = false;
            RowDataCache cacheRow = globAccessor.PatternCache.Get(request.RowIndex);
            // Only the very last stroke row is taken. Unlike the presser and ADF checks, autarc or
            // vertical rows are not skipped here.
            StrokeRowData pRow = state.CurrentStroke.StrokeRows[state.CurrentStroke.StrokeRows.Count - 1];
            if( !pRow.RowIndex.HasValue) {
                return false;
            }

            if (pRow.KnitSystem == request.KnitSys - 1) {
                prevRowIsInSameSystem = true;
            }

            if (!prevRowIsInSameSystem) {
                return false;
            }

            Dictionary<byte, Key16> currentRowTracksWithInlayQw = null;
            // A Qw carrier's track is recorded only if the row holds at least one weft control
            // entry. A track seen again keeps the first carrier key stored for it.
            foreach (var cdYc in cacheRow.ControlDataYcs) {
                foreach (var cdYc2 in cacheRow.ControlDataYcs) {
                    if (cdYc2.IsWeft) {
                        ITableItemRefYc tiYc = globAccessor.YcTable[cdYc.YcColorKey];

                        if (tiYc.YarnCarrierType == YcType.InlayThreadQw) {
                            currentRowTracksWithInlayQw ??= new Dictionary<byte, Key16>();

                            if (!currentRowTracksWithInlayQw.ContainsKey(tiYc.Track)) {
                                currentRowTracksWithInlayQw.Add(tiYc.Track, tiYc.Key);
                            }
                        }
                    }
                }
            }


            if (currentRowTracksWithInlayQw != null && currentRowTracksWithInlayQw.Any()) {
                // The comparison uses the pattern row just before this one by index, not the
                // RowIndex of the last stroke row.
                RowDataCache cachePrevRow = globAccessor.PatternCache.Get(request.RowIndex - 1);

                if (cachePrevRow == null) {
                    return false;
                }

                foreach (var cdPrevRowYc in cachePrevRow.ControlDataYcs) {
                    var tiPrevRowYc = globAccessor.YcTable[cdPrevRowYc.YcColorKey];

                    if (currentRowTracksWithInlayQw.ContainsKey(tiPrevRowYc.Track)) {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Same preconditions as the Qw check, but for carriers of types Qt1, Qt2 and Qt3. It also
        /// takes the largest cabinet width configured for those carriers. The width alone decides
        /// at the extremes. In between, the previous pattern row decides: it gives true if that row
        /// transfers, holds a split stitch, or knits over a front split curve.
        /// </summary>
        private static bool NeedsToAvoidYcTypeQtKollission(RequestedParameters request, [NotNull] StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus,
                                                           OptimState state) {

            if (request.IsSystemS0()) {
                return false;
            }

            if (state.CurrentStroke == null || state.CurrentStroke.IsEmpty() || !state.CurrentStroke.StrokeRows.Any()) {
                return false;
            }

            bool prevRowIsInSameSystem = false;
            RowDataCache cacheRow = globAccessor.PatternCache.Get(request.RowIndex);
            StrokeRowData pRow = state.CurrentStroke.StrokeRows[state.CurrentStroke.StrokeRows.Count - 1];
            if (!pRow.RowIndex.HasValue) {
                return false;
            }

            if (pRow.KnitSystem == request.KnitSys - 1) {
                prevRowIsInSameSystem = true;
            }

            if (!prevRowIsInSameSystem) {
                return false;
            }

            Dictionary<byte, Key16> currentRowTracksWithInlayQt = null;
            // Stays 0 when the machine config, YcStaticPara or the carrier's entry is missing; the
            // width test below then returns false.
            int maxCabinetWidthMm = 0;
            foreach (var cdYc in cacheRow.ControlDataYcs) {
                foreach (var cdYc2 in cacheRow.ControlDataYcs) {
                    if (cdYc2.IsWeft) {
                        ITableItemRefYc tiYc = globAccessor.YcTable[cdYc.YcColorKey];
                        if (tiYc.YarnCarrierType == YcType.InlayThreadQt1 || tiYc.YarnCarrierType == YcType.InlayThreadQt2 || tiYc.YarnCarrierType == YcType.InlayThreadQt3) {
                            currentRowTracksWithInlayQt ??= new Dictionary<byte, Key16>();
                            if (!currentRowTracksWithInlayQt.ContainsKey(tiYc.Track)) {
                                currentRowTracksWithInlayQt.Add(tiYc.Track, tiYc.Key);
                            }
                            if (globAccessor.McConfigData != null) {
                                if (globAccessor.McConfigData.YcStaticPara != null && globAccessor.McConfigData.YcStaticPara.ContainsKey(tiYc.Key)) {
                                    // Takes the largest width over all Qt carriers in the row, so
                                    // one wide carrier is enough to trigger the stricter branches.
                                    maxCabinetWidthMm = System.Math.Max(maxCabinetWidthMm, globAccessor.McConfigData.YcStaticPara[tiYc.Key].CabinetWidthMM);
                                }
                            }
                        }
                    }
                }
            }

            if (currentRowTracksWithInlayQt != null && currentRowTracksWithInlayQt.Any()) {
                // Trace: Qt widths 120 and 160 give a maximum of 160, which is neither at most 142
                // nor above 193, so the previous row's transfer and split flags decide. A maximum
                // of 200 returns true without looking at the previous row.
                if (maxCabinetWidthMm <= 142) {
                    return false;
                }

                if (maxCabinetWidthMm > 193) {
                    return true;
                }

                RowDataCache cachePrevRow = globAccessor.PatternCache.Get(request.RowIndex - 1);

                if (cachePrevRow == null) {
                    return false;
                }

                if (cachePrevRow.IsTransferRow || cachePrevRow.HasFrontSplitStitch || cachePrevRow.HasRearSplitStitch || cachePrevRow.HasSystenFunctionKnittingOverSplitCurveFront) {
                    return true;
                }

                if (false /* other version: cachePrevRow.SysFunc.SystemFunction == SystemFunctionKind.FrontSplitKnitByRow || ... ComRastSplitKnitByRow || ... F_FastSplitKnitByRow */) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each call explores one option for the row. isMsRow is stored on the copy. On success,
        /// the multi-system carrier movement for MsYc is applied to the copy's process state before
        /// the copy is returned.
        /// </summary>
        internal static OptimState ProcessOneRowForOptimization(OptimState state, RequestedParameters request, bool isMsRow, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus) {

            // The row is processed on a copy linked back to the previous state, so the caller
            // keeps the old state unchanged. Any status other than Ok returns null, which includes
            // NotPossible from the collision checks.
            OptimState nextState = new(state);

            nextState.PreviousState = state;
            nextState.IsMS = isMsRow;

            ProcessOneRow(nextState, ref request, globAccessor, processingAndErrorStatus);

            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Ok) {
                // The carrier move happens only after a successful row, so a branch that ends in
                // null never runs it.
                if (request.MsYc.Key != ((Key16)0).Key) {
                    MultiSystemProcessing.MoveYarnCarrierForMultiSystemRowOptimize(request.RowIndex, nextState.ProcStateData, globAccessor, request.MsYc);
                }

                return nextState;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Order matters here. The removal check runs first. The ADF step may rewrite the request
        /// by ref before the compatibility and presser-foot checks read it. The collision probes
        /// run before any stroke is closed, so a rejected row leaves the stroke sequence untouched.
        /// Every early return keeps whatever status the failing step set; only the final line sets
        /// Ok.
        /// </summary>
        private static void ProcessOneRow(OptimState state, ref RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus) {

            ProcessStateData procStateData = state.ProcStateData;
            // Filled by the ADF, presser-foot and stroke-decision steps, and attached to the new
            // stroke row near the end.
            List<StrokeRowModificationInfo> strokeRowModificationInfos = new();

            if (IsRowIsToRemove(request, globAccessor, processingAndErrorStatus, state)) {
                return;
            }

            // Stops on a Failed status raised by the removal check even when it did not ask for
            // removal.
            if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed) {
                return;
            }

            CheckAndTranformRequestForAdf(ref request, globAccessor, processingAndErrorStatus, state, strokeRowModificationInfos);

            if (!IsRequestCompatibleWithRow(ref request, globAccessor, processingAndErrorStatus, procStateData, state)) {
                return;
            }

            if (!CheckAndDeterminePresserFootData(ref request, globAccessor, processingAndErrorStatus, procStateData, state, strokeRowModificationInfos)) {
                return;
            }

            // The collision checks only probe whether the row would join the current stroke. With
            // autarc carriers the inlay-position check applies. Otherwise the Qw and Qt carrier
            // checks apply. Returning with NotPossible leaves the row unprocessed, and the caller then
            // gets null.
            if (globAccessor.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc) {
                // The && operator short-circuits, so the inlay-position check runs only when
                // IsNewStrokeRequired, called as a probe with null infos and false, finds that the
                // row stays in the current stroke.
                if (!IsNewStrokeRequired(state, ref request, globAccessor, null, false) && IsAdfYcTypKollissionBaseOnModifiedInlayPositionToAvoid(ref request, globAccessor, processingAndErrorStatus, state)) {
                    return;
                }
            } else {
                if (globAccessor.McConfigData.IsAnyYcTypeQwUsed || globAccessor.McConfigData.IsAnyYcTypeQtUsed) {
                    // Computed once and shared by the Qw and Qt checks, so both judge the same
                    // probe result.
                    bool existingStrokeIsUsable = !IsNewStrokeRequired(state, ref request, globAccessor, null, false);

                    if (globAccessor.McConfigData.IsAnyYcTypeQwUsed && existingStrokeIsUsable) {
                        if (NeedsToAvoidYcTypeQwKollission(request, globAccessor, processingAndErrorStatus, state)) {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                            return;
                        }
                    }
                    if (globAccessor.McConfigData.IsAnyYcTypeQtUsed && existingStrokeIsUsable) {
                        if (NeedsToAvoidYcTypeQtKollission(request, globAccessor, processingAndErrorStatus, state)) {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                            return;
                        }
                    }
                }
            }


            // Before the stroke decision, any pending clamp job keyed by a carrier this row uses
            // with an instruction other than Clamp is dropped from the pending jobs.
            if (state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Any()) {
                RowDataCache cacheRow = globAccessor.PatternCache.Get(request.RowIndex);
                foreach (var curYc in cacheRow.ControlDataYcs) {
                    if (curYc.Clamp != ClampInstruction.Clamp) {
                        if (state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(curYc.YcColorKey)) {

                            state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Remove(curYc.YcColorKey);
                        }
                    }
                }
            }

            // This call passes the real list and true, unlike the probes above, and may add
            // modification infos. When it requests a new stroke, the row opens a fresh stroke, so
            // infos that tie it to a previous stroke row or create a reverse run are discarded.
            if (IsNewStrokeRequired(state, ref request, globAccessor, strokeRowModificationInfos, true)) {
                // Iterating over a ToArray snapshot allows removing from the list inside the loop.
                foreach (var info in strokeRowModificationInfos.ToArray()) {


                    if ((info.RowModKind == RowModificationKind.UseRackingOfPreviousStrokeRow) || (info.RowModKind == RowModificationKind.CreateReverseRun)) {
                        strokeRowModificationInfos.Remove(info);
                    }
                }

                if (state.CurrentStroke != null) {
                    if (state.CurrentStroke.StrokeRows != null) {
                        if (state.CurrentStroke.StrokeRows.Any()) {
                            // The last row of the stroke being closed gets no following row in
                            // that stroke, so its UseRackingOfFollowingStrokeRow infos are
                            // removed.
                            if ((state.CurrentStroke.StrokeRows.Last().GetStrokeRowModificationInfo() != null) && (state.CurrentStroke.StrokeRows.Last().GetStrokeRowModificationInfo().Any())) {
                                List<StrokeRowModificationInfo> lastRowModInfos = state.CurrentStroke.StrokeRows.Last().GetStrokeRowModificationInfo();
                                foreach (var info in lastRowModInfos.ToArray()) {

                                    if ((info.RowModKind == RowModificationKind.UseRackingOfFollowingStrokeRow)) {
                                        lastRowModInfos.Remove(info);
                                    }
                                }
                            }
                        }
                    }
                }

                // The sequence is: update the length and finish the old stroke, then add the clamp
                // strokes, then any empty stroke, and finally start the new stroke in the
                // request's carriage direction.
                if (state.CurrentStroke != null) {
                    state.CurrentStroke.UpdateStrokeLenghIfNecessary();
                    state.FinishStroke();
                }

                // Clamp strokes go right after the finished stroke and before any empty stroke,
                // which must come last.
                if (AnyYcToClampInSeparateStrokeAvailable(state, globAccessor, null, request.RowId)) {
                    CreateClampStrokes(state, globAccessor, request.RowId);
                }

                // eine "Leeren"-Stroke muss immer an letzter Stelle eingefügt werden, damit das P_CarriageDirection im VisualDebugger stimmt
                Phx.Components.Data.PatternData.State.CarriageDirection? tmpCarrDir = IsEmptyStrokeRequired(state, ref request, globAccessor);
                // A non-null direction from IsEmptyStrokeRequired means an empty stroke in that
                // direction is needed.
                if (tmpCarrDir != null) {
                    RowProcessing.InsertEmptyStroke(state, request.RowId, globAccessor, (Phx.Components.Data.PatternData.State.CarriageDirection)tmpCarrDir);
                }

                state.StartStroke(request.CarriageDir);
            }

            // Created before the clamp step so that the multi-system carrier key can be stored on
            // it.
            StrokeRowData curStrokeRowData = new();
            if (request.MsYc.Key != ((Key16)0).Key) {
                // At the end of a multi-system range, this call also queues the range's
                // clamp-at-end carriers as pending clamp jobs.
                curStrokeRowData.MultiSystemOptimizedYcKey = GetYcColorForMsRowAndProcessClampForMs(request, globAccessor, state);
            }

            // A false result ends processing without setting Ok.
            if (!ProcessClampInstruction(request, globAccessor, state, processingAndErrorStatus, curStrokeRowData)) { return; }

            // Covers the case where no stroke exists yet and IsNewStrokeRequired did not start
            // one.
            if (state.CurrentStroke == null) {
                state.StartStroke(request.CarriageDir);
            }

            // Must follow the stroke creation above, because it writes into CurrentStroke.
            SetPatternRowDataToStroke(state, request, globAccessor);


            curStrokeRowData.CarrDirection = request.CarriageDir;
            curStrokeRowData.RowIndex = request.RowIndex;

            // Links the stroke row to the cached pattern row and the request's row id,
            // multi-system carrier and source area.
            curStrokeRowData.StrokeRowExistingRowData.ExistingRowData = globAccessor.PatternCache.Get(request.RowIndex).Row;
            curStrokeRowData.StrokeRowExistingRowData.RowId = request.RowId;
            curStrokeRowData.StrokeRowExistingRowData.MsYc = request.MsYc;
            curStrokeRowData.StrokeRowExistingRowData.SourceRowArea = request.sourceRowArea;
            curStrokeRowData.KnitSystem = request.KnitSys;


            foreach (StrokeRowModificationInfo info in strokeRowModificationInfos) {
                curStrokeRowData.GetStrokeRowModificationInfo().Add(info);
            }

            // The process state is updated with the completed row data before the row is appended
            // to the stroke.
            procStateData.UpdateAndFinish(request, globAccessor, curStrokeRowData);

            state.AddRowToCurrentStroke(curStrokeRowData);


            // The last pattern row closes the stroke; for example, with 120 rows this is row index
            // 119. Any still-pending clamp jobs then get their own strokes after it.
            if (request.RowIndex == globAccessor.State.NrOfRows - 1) {
                if (procStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Any()) {
                    state.FinishStroke();
                    CreateClampStrokes(state, globAccessor, request.RowId);
                } else {
                    state.FinishStroke();
                }
            }

            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Ok;

        }

        /// <summary>
        /// Copies per-row data into the current stroke. The carriage direction is set only while
        /// the stroke has none and the request's direction is real, so the first such row fixes it.
        /// The needle preset kind is overwritten by every row.
        /// </summary>
        private static void SetPatternRowDataToStroke(OptimState state, RequestedParameters request, StrokeGenGlobAccessor globAccessor) {
            if (!state.CurrentStroke.CarrDirection.HasValue && request.IsCarriageDirectionReal()) {
                state.CurrentStroke.CarrDirection = request.CarriageDir;
            }

            // AdditionalRacking setzen
            var cacheRow = globAccessor.PatternCache.Get(request.RowIndex);

            // Additional racking is taken only for transfers to or from the additional bed when
            // that bed is not divisible. Front-bed crossings set the rear value and rear-bed
            // crossings set the front value, and one row can set both.
            if (cacheRow.HasTransferToAddNb || cacheRow.HasTransferFromAddNb) {
                if (!globAccessor.McConfigData.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible) {
                    if (cacheRow.HasFrontNbReceiveFromAdditionalCross || cacheRow.HasFrontNbDeliverToAdditionalCross) {
                        state.CurrentStroke.AdditionalRacking.RackingAdditionalRearValue = cacheRow.RackingAdditionalRearValue;
                    }
                    if (cacheRow.HasRearNbReceiveFromAdditionalCross || cacheRow.HasRearNbDeliverToAdditionalCross) {
                        state.CurrentStroke.AdditionalRacking.RackingAdditionalFrontValue = cacheRow.RackingAdditionalFrontValue;
                    }
                }
            }

            state.CurrentStroke.KindOfStrokeCalculationForNeedlePreset = request.NeedlePresetKind;
        }

        /// <summary>
        /// Returns MsYc unchanged, or Key16.Empty when MsYc matches the key converted from 0 or the
        /// row has no multi-system range info. On the last row of the range, each clamp-at-end
        /// carrier not yet pending is added with this row's id; existing entries keep their earlier
        /// id.
        /// </summary>
        private static Key16 GetYcColorForMsRowAndProcessClampForMs(RequestedParameters request, StrokeGenGlobAccessor globAccessor, OptimState state) {
            MultiSystemRangeInfo msRangeInfo = globAccessor.PatternCache.Get(request.RowIndex).MsInfo;
            if (request.MsYc.Key == ((Key16)0).Key || msRangeInfo == null) {
                return Key16.Empty;
            }

            if (msRangeInfo.indexLastRow == request.RowIndex) {
                foreach (var curMsYcToClampAtRangeEnd in msRangeInfo.MultiSystemYcToClampAtRangeEnd) {
                    if (!state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(curMsYcToClampAtRangeEnd)) {
                        state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Add(curMsYcToClampAtRangeEnd, request.RowId);
                    }
                }
            }

            return request.MsYc;
        }

        /// <summary>
        /// Returns true when at least one cycle starts at this row and is not of kind
        /// RowIndividualSwitchableRow. It returns false for the int.MinValue index, when there is
        /// no usable previous stroke row, or when both rows have automatic cycle data. Example: the
        /// previous row has cycles {A} and this row has {A, B}; if B is not individually
        /// switchable, the result is true.
        /// </summary>
        internal static bool IsAnyNonIndividualSwitchableCycleStartThisRow(int rowIndex, OptimState state, StrokeGenGlobAccessor globAccessor) {
            if (rowIndex == int.MinValue) {
                return false;
            }

            IControlDataCycles actCycleData = globAccessor.PatternCache.Get(rowIndex).ControlDataCycles;

            StrokeRowData? strokeRowDataOfPreviousRow = RowProcessing.GetPreviousRow(state, false);
            if (strokeRowDataOfPreviousRow == null || !strokeRowDataOfPreviousRow.RowIndex.HasValue || strokeRowDataOfPreviousRow.RowIndex.Value < 0) {
                // evtl. erster Schuss im Optimierungsschritt 2
                return false;
            }

            IControlDataCycles prevCycleData = globAccessor.PatternCache.Get(strokeRowDataOfPreviousRow.RowIndex.Value).ControlDataCycles;

            if (actCycleData.IsAuto && prevCycleData.IsAuto) {
                return false;
            }

            // When this row has explicit cycles and the previous row was automatic, every current
            // key counts as new. Otherwise only keys missing from the previous row count.
            List<Key16> newCycles = actCycleData.Keys.Where(cycleKey => (!actCycleData.IsAuto && prevCycleData.IsAuto) || !prevCycleData.Keys.Contains(cycleKey)).ToList();

            // RemoveAt followed by i-- re-examines the element that shifted into slot i. The count
            // is read again on each pass, so no entry is skipped.
            for (int i = 0; i < newCycles.Count(); i++) {

                Key16 cycleKeyToCheck = newCycles[i];
                if (globAccessor.TableCycle[cycleKeyToCheck].CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow) {
                    newCycles.RemoveAt(i);
                    i--;
                }
            }

            return newCycles.Any();
        }

        /// <summary>
        /// Returns true when actualCycle is not among the cycle keys of the previous stroke row. It
        /// does not look at automatic flags or cycle behavior, and it returns false when there is
        /// no usable previous row.
        /// </summary>
        internal static bool IsCycleStartThisRow(int rowIndex, Key16 actualCycle, OptimState state, StrokeGenGlobAccessor globAccessor) {

            StrokeRowData? strokeRowDataOfPreviousRow = RowProcessing.GetPreviousRow(state, false);
            if (strokeRowDataOfPreviousRow == null || ( !strokeRowDataOfPreviousRow.RowIndex.HasValue || strokeRowDataOfPreviousRow.RowIndex.Value < 0)) {
                // evtl. erster Schuss im Optimierungsschritt 2
                return false;
            }

            Key16[] previousCycles = globAccessor.PatternCache.Get(strokeRowDataOfPreviousRow.RowIndex.Value).ControlDataCycles.Keys;
            if (!previousCycles.Contains(actualCycle)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the cycles of the previous stroke row that are absent from this row. Entries of
        /// kind RowIndividualSwitchableRow are removed, so the list holds only cycles that are not
        /// individually switchable. Row 0, int.MinValue, no usable previous row, or automatic data
        /// on both rows each give an empty list. Example: previous {A, B} and current {A} gives
        /// [B], unless B is individually switchable.
        /// </summary>
        internal static List<Key16> GetIndividualSwitchableCycleEndBeforeThisRow(int rowIndex, OptimState state, StrokeGenGlobAccessor globAccessor) {
            if (rowIndex == 0 || rowIndex == int.MinValue) {
                return new List<Key16>();
            }

            IControlDataCycles actCycleData = globAccessor.PatternCache.Get(rowIndex).ControlDataCycles;

            StrokeRowData? strokeRowDataOfPreviousRow = RowProcessing.GetPreviousRow(state, false);
            if (strokeRowDataOfPreviousRow == null || (!strokeRowDataOfPreviousRow.RowIndex.HasValue || strokeRowDataOfPreviousRow.RowIndex.Value < 0)) {
                // evtl. erster Schuss im Optimierungsschritt 2
                return new List<Key16>();
            }


            IControlDataCycles prevCycleData = globAccessor.PatternCache.Get(strokeRowDataOfPreviousRow.RowIndex.Value).ControlDataCycles;

            if (actCycleData.IsAuto && prevCycleData.IsAuto) {
                return new List<Key16>();
            }

            // When this row is automatic and the previous row was not, every previous key counts
            // as ended.
            List<Key16> curCycleEnd = prevCycleData.Keys.Where(cycleKey => (actCycleData.IsAuto && !prevCycleData.IsAuto) || !actCycleData.Keys.Contains(cycleKey)).ToList();

            for (int i = 0; i < curCycleEnd.Count(); i++) {

                Key16 cycleKeyToCheck = curCycleEnd[i];
                if (globAccessor.TableCycle[cycleKeyToCheck].CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow) {
                    curCycleEnd.RemoveAt(i);
                    i--;
                }
            }

            return curCycleEnd;
        }

        /// <summary>
        /// True when at least one cycle that is not individually switchable ended before this row.
        /// </summary>
        internal static bool IsAnyNonIndividualSwitchableCycleEndBeforeThisRow(int rowIndex, OptimState state, StrokeGenGlobAccessor globAccessor) {
            return GetIndividualSwitchableCycleEndBeforeThisRow(rowIndex, state, globAccessor).Any();
        }
    }
}
