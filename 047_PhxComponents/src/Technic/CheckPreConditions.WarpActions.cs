/*
 * Runs pre-condition checks on warp rotation and warp cam data, row by row, over an inclusive
 * range of row indexes. Each public method first lets CorrectRowRangeIndexes adjust the range,
 * then walks state.Rows and skips rows outside it. Offending rows or slots are collected into
 * position lists, and at most one EvidenceMessage per problem kind is appended to errorList,
 * together with the search queries built from those positions. Each method returns true when it
 * added at least one message, so true means problems were found. CheckWarpCollectNeedle alone
 * keeps state across rows, pairing a remembered preparing row with a later row.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Checks for PreConditions
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Checks if rows with warp rotation and knitting warp cams use the warp preparing knitting system
        /// </summary>
        /// <param name="state">The state to check</param>
        /// <param name="errorList">error list</param>
        /// <param name="fromRowIndex">The first row that should be checked</param>
        /// <param name="toRowIndex">The last row that should be checked</param>
        public bool CheckWarpPreparingSystem(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Every entry added here has a null rowNr and identifies the row only by RowId, with
            // KnittingSystem as the control data to change.
            List<(uint? rowNr, uint rowId, ControlDataKind? controlDataKind)> errorPositions = new List<(uint? rowNr, uint rowId, ControlDataKind? controlDataKind)>();
            // The -1 defaults are passed by reference so CorrectRowRangeIndexes can rewrite them
            // before the inclusive range test below uses them.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            foreach (var row in state.Rows)
            {
                // Both ends are inclusive, so with fromRowIndex 2 and toRowIndex 4 the rows with
                // index 2, 3 and 4 are checked.
                if (row.RowIndex < fromRowIndex || row.RowIndex > toRowIndex)
                {
                    continue;
                }

                WarpRotationKind[] warpRotations;
                row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation).TryGetInternalBuffer(out warpRotations);
                // Rows where every slot is NoRotation, or that have no slots at all (Any is false
                // on an empty buffer), need no warp preparation and are skipped.
                if (!warpRotations.Any(e => e != WarpRotationKind.NoRotation))
                {
                    continue;
                }

                IControlDataWarpCamElementFront warpCamFront = row.GetOrDefault<IControlDataWarpCamElementFront>(ControlDataKind.WarpCamElementFront);
                IControlDataWarpCamElementRear warpCamRear = row.GetOrDefault<IControlDataWarpCamElementRear>(ControlDataKind.WarpCamElementRear);
                var isWarpCamFront = warpCamFront.Instruction.HasValue && false /* warpCamFront.Instruction == WarpCamElementInstruction.Knit: other version */;
                var isWarpCamRear = warpCamRear.Instruction.HasValue && false /* warpCamRear.Instruction == WarpCamElementInstruction.Knit: other version */;

                // The knitting system is only looked at when one of the two cam flags is set for
                // this row.
                if (isWarpCamFront || isWarpCamRear)
                {
                    IControlDataEnums.KnittingSystem? knittingSystemInstruction = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
                    if (knittingSystemInstruction.HasValue && true /* knittingSystemInstruction.Value != IControlDataEnums.KnittingSystem.Gwr: other version */)
                    {
                        // Only the row id is recorded; the message and the query below work from
                        // row ids, not slot positions.
                        errorPositions.Add((null, row.RowId, ControlDataKind.KnittingSystem));
                    }
                }
            }

            // success only means that errors exist; a row range with no problems yields false and
            // leaves errorList untouched.
            var success = errorPositions.Any();
            if (success)
            {
                var queryList = new List<string>();
                // Duplicate row ids cannot arise here because each row adds at most one entry.
                var rowIds = errorPositions.Select(e => e.rowId).ToArray();
                // All failing rows are folded into one query, so the message carries one search
                // string that covers every offending row.
                queryList.Add(this.searchSyntaxGenerator.SearchControlDataToSetByRowId(rowIds, ControlDataKind.KnittingSystem));
                errorList.Add(new PRE_WarpWrongPreparedSystemMessage(state, queryList, errorPositions));
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Checks if there are warp actions with no needle action performed
        /// </summary>
        /// <param name="state">The state to check</param>
        /// <param name="errorList">error list</param>
        /// <param name="fromRowIndex">The first row that should be checked</param>
        /// <param name="toRowIndex">The last row that should be checked</param>
        public bool CheckWarpActionWithoutNeedleaction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            if (true /* state.StateKind != StateKind.KnitState: other version */ || !state.IsCompleteAndValid)
            {
                return false;
            }

            // Two separate lists let one row be reported for its knitting system, its carriage
            // direction, or both, each in its own message.
            List<(uint? rowNr, uint rowId, ControlDataKind? controlDataKind)> knittingSystemErrorPositions = new List<(uint? rowNr, uint rowId, ControlDataKind? controlDataKind)>();
            List<(uint? rowNr, uint rowId, ControlDataKind? controlDataKind)> direcitonErrorPositions = new List<(uint? rowNr, uint rowId, ControlDataKind? controlDataKind)>();

            // Same range handling as in the other checks: the range is adjusted by reference
            // first, then applied inclusively per row.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            foreach (var row in state.Rows)
            {
                if (row.RowIndex < fromRowIndex || row.RowIndex > toRowIndex)
                {
                    continue;
                }

                INeedleDataWarpRotation warpRotationData = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                // Only rows that rotate the warp in at least one slot can have a warp action
                // without a needle action, so all other rows are skipped.
                if (!warpRotationData.Any(e => e != WarpRotationKind.NoRotation))
                {
                    continue;
                }

                INeedleDataNeedleActionFront na_f = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear na_r = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // IsNeedleAction decides per slot what counts as a needle action; one such slot on
                // either bed is enough for the row to pass.
                bool hasActionF = na_f.Any(e => IsNeedleAction(e));
                bool hasActionR = na_r.Any(e => IsNeedleAction(e));

                // The rest of the loop only runs for rows that rotate the warp while neither the
                // front nor the rear bed performs any needle action.
                if (hasActionF || hasActionR)
                {
                    continue;
                }

                // Both instructions are nullable; a row without a value is reported in neither
                // list, because each test below starts with HasValue.
                var knittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
                var direction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;

                // This test is independent of the direction test that follows, so a row can be
                // added to both lists.
                if (knittingSystem.HasValue && true /* knittingSystem.Value != IControlDataEnums.KnittingSystem.UnknownOrNotValid: other version */ && true /* knittingSystem.Value != IControlDataEnums.KnittingSystem.Gwc: other version */)
                {
                    knittingSystemErrorPositions.Add((null, row.RowId, ControlDataKind.KnittingSystem));
                }

                if (direction.HasValue && true /* direction.Value != CarriageDirection.CarriageStays: other version */)
                {
                    direcitonErrorPositions.Add((null, row.RowId, ControlDataKind.CarriageDirection));
                }
            }

            // One flag per message kind; the method returns true if either message was added.
            var succeesKnittingErrors = false;
            var succeesDirectionErrors = false;

            if (knittingSystemErrorPositions.Any())
            {
                var queryList = new List<string>();
                var rowIds = knittingSystemErrorPositions.Select(e => e.rowId).ToArray();
                // The row ids become a single query for the knitting-system message, mirroring the
                // handling in CheckWarpPreparingSystem.
                queryList.Add(this.searchSyntaxGenerator.SearchControlDataToSetByRowId(rowIds, ControlDataKind.KnittingSystem));
                errorList.Add(new PRE_WarpWrongSystemWithNoNeedleActionMessage(state, queryList, knittingSystemErrorPositions));
                succeesKnittingErrors = true;
            }

            if (direcitonErrorPositions.Any())
            {
                var queryList = new List<string>();
                var rowIds = direcitonErrorPositions.Select(e => e.rowId).ToArray();
                // The direction message gets its own query built from the direction error rows,
                // even though it uses the same ControlDataKind argument as the knitting-system
                // query.
                queryList.Add(this.searchSyntaxGenerator.SearchControlDataToSetByRowId(rowIds, ControlDataKind.KnittingSystem));
                errorList.Add(new PRE_WarpWrongDirectionWithNoNeedleActionMessage(state, queryList, direcitonErrorPositions));
                succeesDirectionErrors = true;
            }

            // True when at least one of the two messages was appended.
            return succeesKnittingErrors || succeesDirectionErrors;
        }

        /// <summary>
        /// Checks if there are pins that don't collect
        /// </summary>
        /// <param name="state">The state to check</param>
        /// <param name="errorList">error list</param>
        /// <param name="fromRowIndex">The first row that should be checked</param>
        /// <param name="toRowIndex">The last row that should be checked</param>
        public bool CheckWarpCollectNeedle(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Positions here are (RowIndex, slot) pairs rather than row ids, because these
            // problems are reported per needle slot and later grouped into spans.
            List<(int rowIndex, int slotIndex)> noCollectPositions = new List<(int rowIndex, int slotIndex)>();
            List<(int rowIndex, int slotIndex)> more2BranchingsPositions = new List<(int rowIndex, int slotIndex)>();

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            // Remembers the last preparing row that rotated the warp, so a later row can be
            // compared with it slot by slot; it is cleared once such a later row has been
            // evaluated.
            IRowData gwrData = null;

            foreach (var row in state.Rows)
            {
                if (row.RowIndex < fromRowIndex || row.RowIndex > toRowIndex)
                {
                    continue;
                }

                var control_knittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;

                // Rows whose knitting-system instruction has a value but fails this test are
                // skipped entirely; rows without a value go on to the branches below.
                if (control_knittingSystem.HasValue &&
                    true /* control_knittingSystem.Value != IControlDataEnums.KnittingSystem.Gw: other version */ && true /* control_knittingSystem.Value != IControlDataEnums.KnittingSystem.Gwr: other version */)
                {
                    continue;
                }

                if (control_knittingSystem.HasValue && false /* control_knittingSystem.Value == IControlDataEnums.KnittingSystem.Gwr: other version */)
                {
                    var warpRotation = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                    // A preparing row is only remembered if it rotates at least one slot; a newer
                    // qualifying row replaces the earlier one.
                    if (warpRotation.Any(e => e != WarpRotationKind.NoRotation))
                    {
                        gwrData = row;
                    }
                }
                else if (control_knittingSystem.HasValue && false /* control_knittingSystem.Value == IControlDataEnums.KnittingSystem.Gw: other version */)
                {
                    // A later row with nothing remembered before it has nothing to collect from,
                    // so it is skipped.
                    if (gwrData == null)
                    {
                        continue;
                    }

                    IControlDataWarpCamElementFront warpCamFront = row.GetOrDefault<IControlDataWarpCamElementFront>(ControlDataKind.WarpCamElementFront);
                    IControlDataWarpCamElementRear warpCamRear = row.GetOrDefault<IControlDataWarpCamElementRear>(ControlDataKind.WarpCamElementRear);
                    var isWarpCamFront = warpCamFront.Instruction.HasValue && false /* warpCamFront.Instruction == WarpCamElementInstruction.Knit: other version */;
                    var isWarpCamRear = warpCamRear.Instruction.HasValue && false /* warpCamRear.Instruction == WarpCamElementInstruction.Knit: other version */;
                    // The slot comparisons run only when a cam flag is set; otherwise gwrData
                    // stays set and can still pair with a following row.
                    if (isWarpCamFront || isWarpCamRear)
                    {
                        INeedleDataNeedleActionFront gwr_na_f = gwrData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        INeedleDataNeedleActionRear gwr_na_r = gwrData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                        // The has_ flags with no suffix describe the remembered preparing row, and
                        // the flags ending in 2 describe the current row, for each bed.
                        var has_NsOrTr_f = gwr_na_f.Any(e => IsTuckOrNeedleSinking(e));
                        var has_NsOrTr_r = gwr_na_r.Any(e => IsTuckOrNeedleSinking(e));

                        INeedleDataNeedleActionFront na_f = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                        INeedleDataNeedleActionRear na_r = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                        var has_NsOrTr_f2 = na_f.Any(e => IsTuckOrNeedleSinking(e));
                        var has_NsOrTr_r2 = na_r.Any(e => IsTuckOrNeedleSinking(e));

                        // Front side: only relevant when the front cam flag is set and the
                        // preparing row had at least one matching action on the front bed.
                        if (isWarpCamFront && has_NsOrTr_f)
                        {
                            // If the current row has no matching front action at all, nothing
                            // collects, and only the first matching slot of the preparing row is
                            // reported.
                            if (!has_NsOrTr_f2)
                            {
                                // The slot comes from the preparing row, but the position is filed
                                // under the current row's index.
                                var slotIndex = gwr_na_f.IndexOf(e => IsTuckOrNeedleSinking(e));
                                noCollectPositions.Add((row.RowIndex, slotIndex));
                            }
                            else
                            {
                                INeedleDataWarpRotation warpRotation = gwrData.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                                int firstRotationIndex = warpRotation.IndexOf(e => e != WarpRotationKind.NoRotation);
                                int lastRotationIndex = warpRotation.LastIndexOf(e => e != WarpRotationKind.NoRotation);

                                // Only the span from the first to the last rotated slot of the
                                // preparing row is compared; each slot there that had a matching
                                // action before but not now is a separate no-collect position.
                                for (int i = firstRotationIndex; i <= lastRotationIndex; i++)
                                {
                                    if (IsTuckOrNeedleSinking(gwr_na_f[i]) && !IsTuckOrNeedleSinking(na_f[i]))
                                    {
                                        noCollectPositions.Add((row.RowIndex, i));
                                    }
                                }

                                // These are the rotated slots where the preparing row's action is
                                // followed by a tuck-or-loop-sinking action in the current row,
                                // i.e. the slots that do collect.
                                var indexNsOrTr = new List<int>();
                                for (int i = firstRotationIndex; i <= lastRotationIndex; i++)
                                {
                                    if (warpRotation[i] != WarpRotationKind.NoRotation &&
                                        IsTuckOrNeedleSinking(gwr_na_f[i]) &&
                                        IsTuckOrLoopSinking(na_f[i]))
                                    {
                                        indexNsOrTr.Add(i);
                                    }
                                }

                                if (indexNsOrTr.Any())
                                {
                                    // Any tuck-or-loop-sinking slot in the whole current row
                                    // outside the collecting set is a second branching; the break
                                    // limits this to one report per bed per row. For example, if
                                    // slots 3 and 4 collect and slots 3, 4 and 7 match, slot 7 is
                                    // reported.
                                    for (int i = 0; i < na_f.Length; i++)
                                    {
                                        if (IsTuckOrLoopSinking(na_f[i]) && !indexNsOrTr.Contains(i))
                                        {
                                            more2BranchingsPositions.Add((row.RowIndex, i));
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Rear side: the same logic as the front block, using the rear cam flag
                        // and the rear needle actions of both rows.
                        if (isWarpCamRear && has_NsOrTr_r)
                        {
                            if (!has_NsOrTr_r2)
                            {
                                // As on the front, only the first matching slot of the preparing
                                // row is reported when the current row has no matching rear
                                // action.
                                var slotIndex = gwr_na_r.IndexOf(e => IsTuckOrNeedleSinking(e));
                                noCollectPositions.Add((row.RowIndex, slotIndex));
                            }
                            else
                            {
                                INeedleDataWarpRotation warpRotation = gwrData.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                                int firstRotationIndex = warpRotation.IndexOf(e => e != WarpRotationKind.NoRotation);
                                int lastRotationIndex = warpRotation.LastIndexOf(e => e != WarpRotationKind.NoRotation);

                                // Compares the rotated span of the preparing row with the current
                                // row, on the rear bed.
                                for (int i = firstRotationIndex; i <= lastRotationIndex; i++)
                                {
                                    if (IsTuckOrNeedleSinking(gwr_na_r[i]) && !IsTuckOrNeedleSinking(na_r[i]))
                                    {
                                        noCollectPositions.Add((row.RowIndex, i));
                                    }
                                }

                                // Collects the rear slots that rotate and where the preparing
                                // row's action is followed by a tuck-or-loop-sinking action in the
                                // current row.
                                var indexNsOrTr = new List<int>();
                                for (int i = firstRotationIndex; i <= lastRotationIndex; i++)
                                {
                                    if (warpRotation[i] != WarpRotationKind.NoRotation &&
                                        IsTuckOrNeedleSinking(gwr_na_r[i]) &&
                                        IsTuckOrLoopSinking(na_r[i]))
                                    {
                                        indexNsOrTr.Add(i);
                                    }
                                }

                                if (indexNsOrTr.Any())
                                {
                                    // Reports at most the first rear slot that matches but lies
                                    // outside the collecting set.
                                    for (int i = 0; i < na_r.Length; i++)
                                    {
                                        if (IsTuckOrLoopSinking(na_r[i]) && !indexNsOrTr.Contains(i))
                                        {
                                            more2BranchingsPositions.Add((row.RowIndex, i));
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Clearing the remembered row means each preparing row is evaluated
                        // against one later cam row at most.
                        gwrData = null;
                    }
                }

                // Local functions can be called from the lambdas above because they are in scope
                // in their whole enclosing block; this one classifies current-row actions for the
                // collect and branching scans.
                bool IsTuckOrLoopSinking(NeedleActionId id) =>
                    id switch
                    {
                        // NeedleActionId.LsF => true, (other version)
                        // NeedleActionId.LsB => true, (other version)
                        // NeedleActionId.TrF => true, (other version)
                        _ => false,
                    };

                // Declared nowhere; written from its name: a tuck (this version has no needle
                // sinking action).
                bool IsTuckOrNeedleSinking(NeedleActionId id) => id == NeedleActionId.Tuck;
            }

            // Both position lists are checked independently, so one call can append a no-collect
            // message, a branching message, or both.
            var success = false;

            if (noCollectPositions.Any())
            {
                success = true;
                // The same grouped spans feed both the search queries and the positions shown in
                // the message, so the two stay consistent.
                var groupedPinPositions = MakePinPositionsToSpans(noCollectPositions);
                var queryList = CreateQueriesForSpans(state, groupedPinPositions);
                errorList.Add(new PRE_WarpNoCollectMessage(state, queryList, MakePinPositionsForMessage(state, groupedPinPositions)));
            }

            if (more2BranchingsPositions.Any())
            {
                success = true;
                var groupedPinPositions = MakePinPositionsToSpans(more2BranchingsPositions);
                // Branching positions hold at most one slot per bed per row, because of the break
                // in the scans above.
                var queryList = CreateQueriesForSpans(state, groupedPinPositions);
                errorList.Add(new PRE_WarpCollectAndTuckMessage(state, queryList, MakePinPositionsForMessage(state, groupedPinPositions)));
            }

            return success;
        }

        /// <summary>
        /// Checks if there are rows with different warp actions
        /// </summary>
        /// <param name="state">The state to check</param>
        /// <param name="errorList">error list</param>
        /// <param name="fromRowIndex">The first row that should be checked</param>
        /// <param name="toRowIndex">The last row that should be checked</param>
        public bool CheckWarpSameWarpActionInRow(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // One entry per distinct rotation kind in each failing row, at the first slot where
            // that kind appears.
            List<(int rowIndex, int slotIndex)> errorPositions = new List<(int rowIndex, int slotIndex)>();
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            var success = false;

            foreach (var row in state.Rows)
            {
                if (row.RowIndex < fromRowIndex || row.RowIndex > toRowIndex)
                {
                    continue;
                }

                // Rows where only one rotation kind is used besides NoRotation pass; NoRotation
                // itself never counts as a different action.
                INeedleDataWarpRotation rotationOrg = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
                // The query is lazy and is enumerated twice, once by Count and once by the
                // foreach, which works because rotationOrg is not changed in between.
                var rotations = rotationOrg.Distinct().Where(e => e != WarpRotationKind.NoRotation);

                // For example, slots [NoRotation, A, A, B] give the kinds {A, B}, so the count is
                // 2 and the row fails.
                if (rotations.Count() > 1)
                {
                    foreach (var rotation in rotations)
                    {
                        // IndexOf returns the first slot with this kind, so in the example above
                        // slots 1 and 3 are recorded.
                        int slotIndex = rotationOrg.IndexOf(rotation);
                        errorPositions.Add((row.RowIndex, slotIndex));
                    }

                    // success is set by any failing row in the range, and the single message below
                    // covers all of them.
                    success = true;
                }
            }

            if (success)
            {
                // Positions are grouped into spans before the queries and message positions are
                // built, in the same way as in CheckWarpCollectNeedle.
                var groupedPinPositions = MakePinPositionsToSpans(errorPositions);
                var queryList = CreateQueriesForSpans(state, groupedPinPositions);
                errorList.Add(new PRE_WarpDifferentWarpActionInRowMessage(state, queryList, MakePinPositionsForMessage(state, groupedPinPositions)));
            }

            return success;
        }
    }
}
