/*
 * Runs prepare-time checks over pattern state, each adding EvidenceMessage objects to a caller's
 * list and returning whether it found problems. CheckNPJWithPTS scans the rows in an optional row
 * range for neighbouring positions whose stitch lengths differ while both use fixed power tension
 * settings, and reports every hit in one message. CheckWarpConditionsExtended first checks that
 * the machine supports an autarc warp carrier type, then runs a series of warp checks, including
 * CheckWarpAutarcOnCorrectRail, and ORs their results. CheckWarpConditions is the obsolete path,
 * which checks warp runs per row itself. Row bounds of -1 mean the first or the last row.
 */
namespace Phx.Components.Technic
{
    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.Technic.Messages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Checks at Prepare-time.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Checks for used Positions at St column with PTS set
        /// </summary>
        /// <param name="state">TechnicState</param>
        /// <param name="errorList">errorlist</param>
        /// <param name="fromRowIndex">From Row</param>
        /// <param name="toRowIndex">To Row</param>
        /// <returns>Always false; found positions are added to the error list</returns>
        public bool CheckNPJWithPTS(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {

            // Negative bounds mean open ends. The range is clamped to 0..NrOfRows-1 and swapped if
            // reversed. For example, with 10 rows, (-1, -1) becomes 0..9, (7, 15) becomes 7..9 and
            // (7, 3) becomes 3..7.
            fromRowIndex = fromRowIndex < 0 ? 0 : fromRowIndex;
            toRowIndex = toRowIndex < 0 ? state.NrOfRows - 1 : toRowIndex;
            toRowIndex = toRowIndex >= state.NrOfRows ? state.NrOfRows - 1 : toRowIndex;
            (fromRowIndex, toRowIndex) = fromRowIndex > toRowIndex ? (toRowIndex, fromRowIndex) : (fromRowIndex, toRowIndex);

            // Filled across all rows and both bed sides, so that one
            // PRE_ConsecutiveStichlengthWithPTSMessage can select every offending row and mark
            // each position.
            var searchQueries = new List<string>();
            var markerElements = new List<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Attrib)>();

            var errorOccured = false;
            // The shared helper gets the state before its table entries are queried for the
            // clamped row range. The result is indexed by table kind.
            var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            processUnitSharedMethods.State = state;
            var usedTableData = processUnitSharedMethods.GetTableEntriesFromState(fromRowIndex, toRowIndex);

            // Find Tablestichlengths with PTS
            var usedSLwithPTS = state.PatternProject.TableStitchLength
                .Where(e => e.GetPowerTensionSettings(state.SinglePattern) == PowerTensionSettingsMode.Fixed && usedTableData[Data.PatternData.Tables.TableKind.StitchLength].Contains(e.Key))
                .Select(e => e.Key).ToArray();
            // When no stitch length used in the range has fixed power tension settings, no row is
            // scanned and no message is added.
            if (usedSLwithPTS.Length == 0)
            {
                return false;
            }

            foreach (var currentRow in state.Rows)
            {
                // state.Rows is walked in full, and rows outside the clamped range are skipped by
                // RowIndex.
                if (currentRow.RowIndex < fromRowIndex || currentRow.RowIndex > toRowIndex)
                {
                    continue;
                }

                var StFront = currentRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(Data.PatternData.State.NeedleDataKind.StitchLengthIndexFront);
                var StRear = currentRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(Data.PatternData.State.NeedleDataKind.StitchLengthIndexRear);
                var NaFront = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(Data.PatternData.State.NeedleDataKind.NeedleActionFront);
                var NaRear = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(Data.PatternData.State.NeedleDataKind.NeedleActionRear);

                // A bed side is scanned only when its stitch-length data has more than one
                // occurrence entry.
                bool frontStichlengthDif = StFront.Occurrences.Count > 1;
                bool rearStichlengthDif = StRear.Occurrences.Count > 1;

                if (frontStichlengthDif)
                {
                    // Starts at the first action of the row and looks for a different SL in the same row. If one is found the loop stops
                    for (int i = NaFront.IndexOf(ena => ena > NeedleActionId.Not), end = NaFront.LastIndexOf(ena => ena > NeedleActionId.Not); i < end - 1; i++)
                    {
                        var FN1 = StFront[i];
                        var FN2 = StFront[i + 1];
                        // A pair counts only when the keys differ and both entries are among the
                        // fixed-tension stitch lengths. The break after the first hit records at
                        // most one marker per bed side per row.
                        if (FN1.Key != FN2.Key && usedSLwithPTS.Contains(FN1) && usedSLwithPTS.Contains(FN2))
                        {
                            // If a different Stichlength was found its position and row are selected using the searchSyntaxGenerator
                            var idxPos = state.GetPositionIdsAtIndex(i, currentRow.RowIndex);
                            // The marker holds the position ids of the left index of the pair and
                            // a null control-data kind.
                            markerElements.Add((idxPos.X, idxPos.Y, default));
                            searchQueries.Add(searchSyntaxGenerator.SearchRowById(currentRow.RowId));

                            errorOccured = true;
                            break;
                        }
                    }
                }

                // The rear side is checked on its own in the same way. A row with hits on both
                // sides therefore adds two markers and its row query twice.
                if (rearStichlengthDif)
                {
                    for (int i = NaRear.IndexOf(ena => ena > NeedleActionId.Not), end = NaRear.LastIndexOf(ena => ena > NeedleActionId.Not); i < end - 1; i++)
                    {
                        var RN1 = StRear[i];
                        var RN2 = StRear[i + 1];
                        if (RN1.Key != RN2.Key && usedSLwithPTS.Contains(RN1) && usedSLwithPTS.Contains(RN2))
                        {
                            var idxPos = state.GetPositionIdsAtIndex(i, currentRow.RowIndex);
                            markerElements.Add((idxPos.X, idxPos.Y, default));
                            searchQueries.Add(searchSyntaxGenerator.SearchRowById(currentRow.RowId));

                            errorOccured = true;
                            break;
                        }
                    }
                }
            }

            // All hits become one message. The method still returns false, so callers learn of the
            // finding only through errorList.
            if (errorOccured)
            {
                errorList.Add(new PRE_ConsecutiveStichlengthWithPTSMessage(state, searchQueries, markerElements));
            }

            return false;
        }

#pragma warning disable S1133 // Deprecated code should be removed

        /// <summary>
        /// Checks the warp conditions.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The error list.</param>
        /// <param name="fromRowIndex">From row index.</param>
        /// <param name="toRowIndex">To row index.</param>
        [Obsolete("Use CheckWarpConditionsExtended")]
        public bool CheckWarpConditions(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {

            // Without machine data, or when the machine lists none of the three autarc warp types
            // among its possible types, this returns true without checking any rows.
            // CheckWarpConditionsExtended returns false in the same cases.
            var machineData = state.FindMachineData();
            if (machineData == null)
            {
                return true;
            }

            if (machineData.Attrib.SupportedYc.PossibleYcTypes.All(e => e.YcType != YcType.AutarcWarp1Inch && e.YcType != YcType.AutarcWarp2Inch && e.YcType != YcType.AutarcWarpHole))
            {
                return true;
            }

            var usedYcs = state.SinglePattern.Order.TableYc;

            var errors = new Dictionary<CheckPreConditionsMessageKind, EvidenceMessage>();

            // Expected run length per warp track: tracks 5 and 8 need one position, track 7 needs
            // the density truncated to int, and track 6 needs twice that. For example, density 5
            // gives 1, 10, 5 and 1 for tracks 5 to 8.
            var autarcWarpLength = machineData.Attrib.Gauges.Density;
            Dictionary<int, int> commandCount = new Dictionary<int, int>()
            {
                { 5, 1 },
                { 6, (int)autarcWarpLength * 2 },
                { 7, (int)autarcWarpLength },
                { 8, 1 },
            };

            // Negative bounds mean open ends here, but the range is neither clamped nor swapped,
            // so a reversed range selects no rows.
            foreach (var row in state.Rows.Where(e => e.RowIndex >= (fromRowIndex < 0 ? 0 : fromRowIndex)).Where(e => e.RowIndex <= (toRowIndex < 0 ? int.MaxValue : toRowIndex)))
            {
                var warpRotation = row.GetOrDefault<INeedleDataWarpRotation>(Data.PatternData.State.NeedleDataKind.WarpRotation);
                var warpYc = row.GetOrDefault<INeedleDataWarpYcColorKey>(Data.PatternData.State.NeedleDataKind.WarpYcColorKey);

                // tmpX and tmpY hold the first and last index of the current run of positions that
                // share one warp rotation and warp colour. A value of -1 means no run has begun.
                int tmpX = -1;

                int tmpY = -1;
                // Rotation 0 with colour key 0 marks an empty position, which never starts or
                // extends a run.
                WarpRotationKind lastRotation = 0;
                var lastWarpYcColor = new Key16(0);
                var checkPreConditions = false;

                for (int n = 0; n < warpRotation.Length; n++)
                {
                    // A run ends when rotation or colour changes after a non-empty position, and
                    // it is evaluated before the current position is handled. For example,
                    // rotations A, A, B at indices 3 to 5 close the run 3..4 at index 5.
                    if (!(warpRotation[n] == lastRotation && warpYc[n].Key == lastWarpYcColor.Key))
                    {
                        if (!(lastRotation == 0 && lastWarpYcColor.Key == 0))
                        {
                            checkPreConditions = tmpX >= 0;
                        }
                    }

                    if (checkPreConditions)
                    {
                        // A run whose colour is not a yarn-carrier colour is reported as an
                        // invalid colour. Its index rectangle in the current row is used as the
                        // selection.
                        var colorType = lastWarpYcColor.GetTableColorType();
                        if (colorType != Data.PatternData.Tables.TableColorTypes.YarnCarrierColor)
                        {
                            var query = searchSyntaxGenerator.SearchRectangleByIndex(tmpX, row.RowIndex, tmpY, row.RowIndex);
                            // Only one message per kind is created, and it keeps the first run's
                            // position. Later runs of the same kind only add their rectangle to
                            // that message's SelectionQueries.
                            if (!errors.ContainsKey(CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed))
                            {
                                var pos = state.GetPositionIdsAtIndex(tmpX, row.RowIndex);
                                errors[CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed] = new PRE_WarpInvalidColorUsedMessage(state, query, pos);
                            }
                            else
                            {
                                errors[CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed].SelectionQueries.Add(query);
                            }
                        }
                        else
                        {
                            // A colour without a matching carrier in the order's carrier table
                            // raises no error.
                            var refYc = usedYcs.FirstOrDefault(e => e.Key == lastWarpYcColor);
                            if (refYc != null)
                            {
                                // Carriers on tracks outside 5 to 8 are invalid for warp. On
                                // tracks 5 to 8 the run length tmpY - tmpX + 1 must equal
                                // commandCount; for example, a run from 12 to 21 has 10 positions
                                // and passes on track 6 with density 5.
                                if (refYc.Track < 5 || refYc.Track > 8)
                                {
                                    var query = searchSyntaxGenerator.SearchRectangleByIndex(tmpX, row.RowIndex, tmpY, row.RowIndex);
                                    if (!errors.ContainsKey(CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed))
                                    {
                                        var pos = state.GetPositionIdsAtIndex(tmpX, row.RowIndex);
                                        errors[CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed] = new PRE_WarpInvalidColorUsedMessage(state, query, pos);
                                    }
                                    else
                                    {
                                        errors[CheckPreConditionsMessageKind.PRE_WarpInvalidColorUsed].SelectionQueries.Add(query);
                                    }
                                }
                                else if (commandCount[refYc.Track] != (tmpY - tmpX) + 1)
                                {
                                    var query = searchSyntaxGenerator.SearchRectangleByIndex(tmpX, row.RowIndex, tmpY, row.RowIndex);
                                    if (!errors.ContainsKey(CheckPreConditionsMessageKind.PRE_WarpInvalidPositionCnt))
                                    {
                                        var pos = state.GetPositionIdsAtIndex(tmpX, row.RowIndex);
                                        errors[CheckPreConditionsMessageKind.PRE_WarpInvalidPositionCnt] = new PRE_WarpInvalidPositionCntMessage(state, query, pos);
                                    }
                                    else
                                    {
                                        errors[CheckPreConditionsMessageKind.PRE_WarpInvalidPositionCnt].SelectionQueries.Add(query);
                                    }
                                }
                            }
                        }

                        // Reset after evaluation, so that the current position, if not empty,
                        // starts a fresh run below.
                        tmpX = tmpY = -1;

                        checkPreConditions = false;
                    }

                    // Empty positions leave the run bounds untouched. Any other position sets the
                    // start once and moves the end to n.
                    if (!(warpRotation[n] == 0 && warpYc[n].Key == 0))
                    {
                        tmpX = tmpX == -1 ? n : tmpX;
                        tmpY = n;
                    }

                    lastRotation = warpRotation[n];
                    lastWarpYcColor = warpYc[n];
                }
            }

            // At most two messages are added here, one per message kind.
            foreach (var error in errors)
            {
                errorList.Add(error.Value);
            }

            return errors.Count > 0;
        }

        /// <summary>
        /// Checks the warp conditions.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The error list.</param>
        /// <param name="fromRowIndex">From row index.</param>
        /// <param name="toRowIndex">To row index.</param>
        public bool CheckWarpConditionsExtended(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        { 
            // Without machine data, or without any supported autarc warp carrier type, none of the
            // warp checks runs and the result is false.
            var machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            if (machineData.Attrib.SupportedYc.AllSupportedYcTypes.All(e => e.YcType != YcType.AutarcWarp1Inch && e.YcType != YcType.AutarcWarp2Inch && e.YcType != YcType.AutarcWarpHole))
            {
                return false;
            }

            // The constant false operand makes this always false. So
            // CheckWarpActionWithoutAutarcWarp always runs, and CheckWarpActionWithoutNeedleaction
            // never does.
            var isStateCompleteAndValid = false /* state.StateKind == StateKind.NeedleFormed: other version */ && state.IsCompleteAndValid;

            var warpYcOnCorrectRailErrors = CheckWarpAutarcOnCorrectRail(state, ref errorList);

            var warpActionAndWarpToolkitErrors = false;
            if (!isStateCompleteAndValid)
            {
                warpActionAndWarpToolkitErrors = this.CheckWarpActionWithoutAutarcWarp(state, ref errorList, fromRowIndex, toRowIndex);
            }

            var warpPreparingSystemErrors = this.CheckWarpPreparingSystem(state, ref errorList, fromRowIndex, toRowIndex);

            var warpActionErrors = false;
            var configData = state.FindConfigurationData();
            // Apart from the completeness flag, this also needs configuration data with
            // IsWarpUsingSwinging set.
            if (isStateCompleteAndValid && configData != null && configData.IsWarpUsingSwinging)
            {
                warpActionErrors = this.CheckWarpActionWithoutNeedleaction(state, ref errorList, fromRowIndex, toRowIndex);
            }

            var warpCollectErrors = this.CheckWarpCollectNeedle(state, ref errorList, fromRowIndex, toRowIndex);

            var warpActionsInSameRowErrors = this.CheckWarpSameWarpActionInRow(state, ref errorList, fromRowIndex, toRowIndex);

            // Each result was stored before being combined, so the || cannot skip a check. Every
            // check has already added its messages to errorList.
            return warpYcOnCorrectRailErrors
                || warpActionAndWarpToolkitErrors
                || warpPreparingSystemErrors
                || warpActionErrors
                || warpCollectErrors
                || warpActionsInSameRowErrors;
        }

#pragma warning restore S1133

        /// <summary>
        /// Checks the warp autarc on correct rail.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorList">The error list.</param>
        public bool CheckWarpAutarcOnCorrectRail(ITechnicStateData state, ref List<EvidenceMessage> errorList)
        {
            var machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            // These are the autarc warp carrier types the machine supports, each with the rails it
            // is available on.
            var autarcWarpYcTypes = machineData
                .Attrib.SupportedYc.AllSupportedYcTypes
                .Where(e => e.YcType == YcType.AutarcWarp1Inch || e.YcType == YcType.AutarcWarp2Inch || e.YcType == YcType.AutarcWarpHole)
                .ToArray();

            // Only carriers that are marked as used in the order's carrier table and have an
            // autarc warp type are checked. With none, the method returns false.
            var usedAutarcWarpYcs = state.SinglePattern.Order.TableYc
                .Where(e => e.IsUsed)
                .Where(e => e.YarnCarrierType == YcType.AutarcWarp1Inch || e.YarnCarrierType == YcType.AutarcWarp2Inch || e.YarnCarrierType == YcType.AutarcWarpHole)
                .ToArray();

            if (usedAutarcWarpYcs.Length == 0)
            {
                return false;
            }

            var messageAdded = false;

            foreach (var yc in usedAutarcWarpYcs)
            {
                // A carrier whose type the machine does not list is skipped. A listed type whose
                // AvailableOnRails lacks the carrier's track adds one message for that carrier.
                if (autarcWarpYcTypes.Any(e => e.YcType == yc.YarnCarrierType) && !autarcWarpYcTypes.First(e => e.YcType == yc.YarnCarrierType).AvailableOnRails.Contains(yc.Track))
                {
                    // calculate the HB based on the track
                    var hbNum = (yc.Track % 2) == 0 ? (byte)(yc.Track / 2) : (byte)((yc.Track + 1) / 2);
                    // hbNum is the track halved and rounded up; for example, tracks 5 and 6 both
                    // give 3, and track 1 gives 1.
                    var message = new PRE_WarpYcTypeOnRailNotAllowedMessage(yc.Track, hbNum, null);
                    errorList.Add(message);
                    messageAdded = true;
                }
            }

            // True when at least one used carrier sits on a rail its type does not allow.
            return messageAdded;
        }
    }
}
