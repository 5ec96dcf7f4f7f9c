using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Data;
using Phx.Components.Technic.Messages;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Singleton which implements the check pre conditions feature.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        #region Def
        /// <summary>The Minimum time between two stitches</summary>
        private readonly int stitchLongTimeNotKnitting = 10;

        private readonly int maxPins = 1000;

        /// <summary>
        /// Filled in the constructor. Check reads it from several threads at once, so it shouldn't
        /// change while a Check is running.
        /// </summary>
        private readonly Dictionary<PreConditions, CheckfunctionPrototype> registry = new();

        private readonly IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

        private readonly Business.ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<Business.ISearchQueryBuilder>();

        private readonly Dictionary<PreConditions, PreConditionMessageType> messageType = new();
        private readonly Dictionary<string, bool> propertyAsBool = new();

        public CheckPreConditions()
        {
            // Maps each precondition to its check function. Dictionary.Add throws on a duplicate
            // key, so each precondition can be registered once. The order here doesn't affect run
            // order; that comes from the array passed to Check.
            registry.Add(PreConditions.DoCheckIfYarnCarrierOutOfShape, CheckIfYarnCarrierOutOfShape);
            registry.Add(PreConditions.DoCheckIfKnittingNeedleIsWithoutYarnCarrier, CheckIfKnittingNeedleIsWithoutYarnCarrier);
            registry.Add(PreConditions.DoCheckForNotAllowedColors, CheckForNotAllowedColors);
            registry.Add(PreConditions.DoCheckForOverlappingCycles, CheckForOverlappingCycles);
            registry.Add(PreConditions.DoCheckForCarriageDirectionAndKnittingSystemError, CheckForCarriageDirectionAndKnittingSystemError);
            registry.Add(PreConditions.DoCheckIfInitialYCPosWrongForCarriageDirection, CheckIfInitialYcPosWrongForCarriageDirection);
            registry.Add(PreConditions.DoCheckIfNeedleActionsConfictWithRacking, CheckIfNeedleActionsConfictWithRacking);
            registry.Add(PreConditions.DoCheckIfPatternConflictsWithNeedleBedWidth, CheckIfPatternConflictsWithNeedleBedWidth);
            registry.Add(PreConditions.DoCheckIfAllNeedleActionsHaveColor, CheckIfAllNeedleActionsHaveColor);
            registry.Add(PreConditions.DoCheckClampConfiguration, CheckClampConfiguration);
            registry.Add(PreConditions.DoCheckADFSystemAndCarriageDir, CheckADFSystemAndCarriageDir);
            registry.Add(PreConditions.DoCheckSystemCount, CheckSystemCount);
            registry.Add(PreConditions.DoCheckNeedleActionInSystem, CheckNeedleActionInSystem);
            registry.Add(PreConditions.DoCheckAuxNeedleBeds, CheckAuxNeedleBeds);
            registry.Add(PreConditions.DoCheckSecondStichLengthAndReclaiming, CheckSecondStichLength);
            registry.Add(PreConditions.DoCheckSymbolId, CheckSymbolId);
            registry.Add(PreConditions.DoCheckClampInPattern, CheckClampInPattern);
            registry.Add(PreConditions.DoCheckIfAllColorsHaveNeedleActions, CheckIfAllColorsHaveNeedleActions);
            registry.Add(PreConditions.DoCheckYcTypeCompatibility, CheckYcTypeCompatibility);
            registry.Add(PreConditions.DoCheckCombinationsOfNeedleActions, CheckCombinationsOfNeedleActions);
            registry.Add(PreConditions.DoCheckForNotAllowedColorsWithBeautifyRows, CheckForNotAllowedColorsWithBeautifyRows);
            registry.Add(PreConditions.DoCheckForClampDisabledAfterKnitIn, CheckForClampDisabledAfterKnitIn);
            registry.Add(PreConditions.DoCheckForDuplicateIndexesInTables, CheckForDuplicateIndexesInTables);

            registry.Add(PreConditions.DoCheckForMissingIndexesInTables, CheckForMissingIndexesInTables);
            registry.Add(PreConditions.DoCheckMultiSystemColorInKnitRow, CheckMultiSystemColorInKnitRow);

            registry.Add(PreConditions.DoCheckForSintralYcOnInvalidTrack, CheckForSintralYcOnInvalidTrack);

            registry.Add(PreConditions.DoCheckAndCorrectNps, CheckAndCorrectNps);

            registry.Add(PreConditions.DoCheckMultiGaugeColor, CheckMultiGaugeColor);

            registry.Add(PreConditions.DoCheckDirectionsInV, CheckDirectionsinV);

            registry.Add(PreConditions.DoCheckThreadDeliverYarnfeeder, CheckThreadDeliverYarnfeeder);

            registry.Add(PreConditions.DoCheckAdfVerticalMove, CheckAdfVerticalMove);

            registry.Add(PreConditions.DoCheckS0WithNeedleAction, CheckS0WithNeedleAction);

            registry.Add(PreConditions.DoCheckMachineStopTime, CheckMachineStopTime);

            registry.Add(PreConditions.DoCheckThreadYarnfeederAndYpi, CheckThreadYarnfeederAndYpi);

            registry.Add(PreConditions.DoCheckCollectionClamp, CheckCollectionClampOpenClose);

            registry.Add(PreConditions.DoCheckNoneLoopSunkenTuck, CheckNoneLoopSunkenTuck);

            registry.Add(PreConditions.DoCheckFournisseurIndex, CheckFournisseurIndex);

            registry.Add(PreConditions.DoCheckMultiPieceKnitting, CheckMultiPieceKnitting);
            registry.Add(PreConditions.DoCheckMultiPieceKnittingPartWidth, CheckMultiPieceKnittingPartWidth);
            registry.Add(PreConditions.DoCheckAndCorretNotSunkenLoopForTuckAndStitch, NkConsistanceCheckAndCorrectingCallAfterTechnic);
            registry.Add(PreConditions.DoCheckDifferntStartEndPatternWidth, CheckDifferntStartEndPatternWidth);
            registry.Add(PreConditions.DoCheckWarpConditionsExtended, CheckWarpConditionsExtended);

            registry.Add(PreConditions.DoCheckThreadDeliverYarnfeederAndSplit, CheckThreadDeliverYarnfeederAndSplit);

            registry.Add(PreConditions.DoCheckDevore1System, CheckDevoreOneSystem);

            registry.Add(PreConditions.DoCheckWarpNotAllowedNeedleAction, CheckWarpNotAllowedNeedleAction);

            registry.Add(PreConditions.DoCheckInvalidNeedleAction, CheckInvalideNeedleActions);
            registry.Add(PreConditions.DoCheckVariableStitchLength, CheckVariableStitchLength);

            registry.Add(PreConditions.DoCheckNPJWithPTS, CheckNPJWithPTS);
            registry.Add(PreConditions.DoCheckQsYarnfeederAndWeavePresserfoot, CheckQsYarnfeederAndWeavePresserfoot);

            registry.Add(PreConditions.DoCheckMissingKnittingLayer, CheckMissingKwKnittingLayer);

            registry.Add(PreConditions.DoCheckNeedlebedDistances, CheckNeedlebedDistances);

            registry.Add(PreConditions.DoCheckColumnCycles, CheckColumnCycles);

            registry.Add(PreConditions.DoCheckRRAndRacking, CheckRRAndRacking);

            registry.Add(PreConditions.DoCheckHangingStitches, CheckHangingStitches);

            registry.Add(PreConditions.DoCheckStitchLongTime, CheckStitchLongTime);

            registry.Add(PreConditions.DoCheckSintralFunction, CheckSintralFunction);

            propertyAsBool.Clear();
        }
        #endregion
        /// <summary>
        /// The enum member's name is used as the short sign string.
        /// </summary>
        public string ShortSign => EvidenceMessageKind.PRE.ToString();

        /// <summary>
        /// Set the message type <see cref="PreConditionMessageType"/> for a precondition check <see cref="PreConditions"/>
        /// </summary>
        /// <param name="message"><see cref="PreConditions"/></param>
        /// <param name="messageType"><see cref="PreConditionMessageType"/></param>
        public void SetMessageType(PreConditions message, PreConditionMessageType messageType)
        {
            // Inserts a new entry or overwrites an existing one. The last call for a precondition
            // wins.
            if (this.messageType.ContainsKey(message))
                this.messageType[message] = messageType;
            else
                this.messageType.Add(message, messageType);
        }

        public bool GetProperty(string name, out bool value)
        {
            // Returns false when the name isn't present. In that case value is false.
            return propertyAsBool.TryGetValue(name, out value);
        }

        public bool Check(ITechnicStateData state, PreConditions[] preConditions, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1, bool isParallelOn = true)
        {
            // A null array returns false and leaves errorList unchanged. An empty array also
            // returns false.
            if (preConditions == null)
                return false;

            bool isError = false;

            // Checks run in parallel only when more than two are requested and isParallelOn is
            // set. With one or two checks the thread overhead is skipped. The single & evaluates
            // both operands, and with bools the result is the same as &&.
            if (preConditions.Length > 2 & isParallelOn)
            {
                // Each check gets its own message list and its own flag slot. This keeps parallel
                // checks from adding to one shared List<T> at the same time. The results are
                // merged after Parallel.For returns.
                List<EvidenceMessage>[] arrayOfMessageLists = new List<EvidenceMessage>[preConditions.Length];
                bool[] isErrorFlags = new bool[preConditions.Length];

                System.Threading.Tasks.Parallel.For(0, preConditions.Length, i =>
                {
                    arrayOfMessageLists[i] = new List<EvidenceMessage>();
                    isErrorFlags[i] = false;

                    // A precondition with no registered check is skipped. It counts as no error
                    // and leaves its list empty.
                    if (registry.TryGetValue(preConditions[i], out CheckfunctionPrototype checkfunction))
                    {
                        // All checks get the same state object and read it concurrently. Only the
                        // message list and the flag are per check.
                        isErrorFlags[i] = checkfunction(state, ref arrayOfMessageLists[i], fromRowIndex, toRowIndex);
                    }
                });

                // The overall result is true if any single check reported a failure.
                isErrorFlags.ForEach(e => isError |= e);

                // Lists are merged in the order of preConditions, not in completion order.
                // Messages therefore come out in the same order as in the sequential path.
                foreach (var messages in arrayOfMessageLists)
                    if (messages != null && messages.Any())
                        errorList.AddRange(messages);
            }
            else
            {
                // The sequential path passes the caller's errorList straight to each check.
                // Messages are added in precondition order.
                foreach (var precondition in preConditions)
                    if (registry.TryGetValue(precondition, out CheckfunctionPrototype checkfunction))
                    {
                        var result = checkfunction(state, ref errorList, fromRowIndex, toRowIndex);
                        isError |= result;
                    }
            }

            return isError;
        }

        /// <summary>
        /// Checks are called via a checkfunction.All checkfunctions have the 
        /// same prototype. This method maps an actively checked precondition to the
        /// correct checkfunction.
        /// </summary>
        /// <param name="state">data object where the pattern data is stored in (OMD/TCD)</param>
        /// <param name="preCondition">Check precondition</param>
        /// <param name="fromRowIndex">first row to check </param>
        /// <param name="toRowIndex">last row to check</param>
        /// <returns>true = the checked pattern does not fullfil the precondition</returns>
        public bool Check(ITechnicStateData state, PreConditions[] preConditions, int fromRowIndex = -1, int toRowIndex = -1, bool isParallelOn = true)
        {
            List<EvidenceMessage> list = new();
            return Check(state, preConditions, ref list, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// If the active YC is already out of the shape its should not be knitted because its not knitting
        /// Moving the active YC out of the shape is physical not possible!  
        /// </summary>
        /// <param name="state">State data</param>
        /// <param name="errorList">error list</param>
        /// <returns></returns>
        public bool CheckIfYarnCarrierOutOfShape(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The bounds are passed by ref, so GetRowRange below uses the adjusted values.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            var hwBitIsSet = false;
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                IControlDataYcs ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                // INeedleDataNeedleAction needleActions = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActions); (other version: read only by the ArcNeedle tests below)
                foreach (IControlDataYc yc in ycs)
                {
                    // Carriers with the YcInZone clamp instruction are skipped.
                    if (false /* yc.Clamp == ClampInstruction.YcInZone: other version */)
                        continue;
                    // An ArcNeedle at a carrier's left or right colour position counts as out of
                    // shape. Both edges are tested separately, so one carrier can add two messages
                    // for the same row.
                    if (false /* needleActions[yc.ColorPosLeftNeedle] == NeedleActionId.ArcNeedle: other version */)
                    {
                        ushort pos = yc.ColorPosLeftNeedle;
                        var message = searchSyntaxGenerator.SearchPointByIndex(pos, row.RowNumber);
                        // Position ids refer to the needle index of the offending edge in this
                        // row.
                        Position<uint> positionId = state.GetPositionIdsAtIndex(pos, row.RowNumber);
                        errorList.Add(new PRE_YarnCarrierOutOfShapeMessage(row.RowNumber, yc.YcColorKey.Key, pos, state, message, positionId));
                        hwBitIsSet = true;
                    }
                    if (false /* needleActions[yc.ColorPosRightNeedle] == NeedleActionId.ArcNeedle: other version */)
                    {
                        ushort pos = yc.ColorPosRightNeedle;
                        var message = searchSyntaxGenerator.SearchPointByIndex(pos, row.RowNumber);
                        Position<uint> positionId = state.GetPositionIdsAtIndex(pos, row.RowNumber);
                        errorList.Add(new PRE_YarnCarrierOutOfShapeMessage(row.RowNumber, yc.YcColorKey.Key, pos, state, message, positionId));
                        hwBitIsSet = true;
                    }
                }
            }
            // True as soon as any carrier edge was reported in the range.
            return hwBitIsSet;
        }

        /// <summary>
        /// If the active YC is already out of the shape its should not be knitted because its not knitting
        /// Moving the active YC out of the shape is physical not possible!  
        /// </summary>
        /// <param name="state">State data</param>
        /// <returns></returns>
        public bool CheckIfYarnCarrierOutOfShape(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1) 
        {
            // Throwaway list: this overload reports only the flag and drops the messages.
            List<EvidenceMessage> list = new();
            return CheckIfYarnCarrierOutOfShape(state, ref list, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// It`s not possible to knit with empty YCs (no YC inside an in-zone).
        /// </summary>
        /// <param name="state">State data</param>
        /// <param name="errorList">error list</param>
        /// <returns></returns>
        public bool CheckIfKnittingNeedleIsWithoutYarnCarrier(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            HashSet<IRowData> rowListWithMissengYCs = new();
            // Only knit rows are considered; other rows may have no carriers. The HashSet keeps
            // each row once.
            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex).Where(r => r.IsKnitRow))
            {
                // A knit row with zero carriers is collected.
                if ((row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).Count) == 0)
                    rowListWithMissengYCs.Add(row);
            }
            var foundError = rowListWithMissengYCs.Any();

            if (foundError)
            {
                // All offending rows go into one combined message, not one message per row.
                List<string> messages = new List<string>();
                List<ValueTuple<uint?, uint, ControlDataKind?>> positionIds = new List<ValueTuple<uint?, uint, ControlDataKind?>>();
                foreach (var r in rowListWithMissengYCs)
                {
                    // Search text and position use RowId, unlike the other checks here, which use
                    // RowNumber.
                    messages.Add(searchSyntaxGenerator.SearchRowById(r.RowId));
                    // Row-only position: the needle index and control data kind are left null.
                    positionIds.Add(new ValueTuple<uint?, uint, ControlDataKind?>(null, r.RowId, null));
                }
                errorList.Add(new PRE_KnittingNeedleWithoutYarnCarrierMessage(state, messages, positionIds));
            }

            return foundError;
        }

        /// <summary>
        /// It`s not possible to knit with empty YCs (no YC inside an in-zone).
        /// </summary>
        /// <param name="state">State data</param>
        /// <returns></returns>
        public bool CheckIfKnittingNeedleIsWithoutYarnCarrier(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> list = new();
            return CheckIfKnittingNeedleIsWithoutYarnCarrier(state, ref list, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Checks a list (not for colors) like eg V-List, System->Color assignments etc.
        /// </summary>
        /// <param name="state">State data (OMD/TCD)</param>
        /// <param name="errorList">error list</param>
        /// <returns>True = check failed</returns>
        public bool CheckForNotAllowedColors(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The registry entry for plain colours uses beautify = false. The WithBeautifyRows
            // variant passes true.
            return CheckForNotAllowedColors(state, false, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Checks a list (not for colors) like eg V-List, System->Color assignments etc.
        /// </summary>
        /// <param name="state">State data (OMD/TCD)</param>
        /// <returns>True = check failed</returns>
        public bool CheckForNotAllowedColors(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> list = null;
            return CheckForNotAllowedColors(state, false, ref list, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Checks a list (not for colors) like eg V-List, System->Color assignments etc.
        /// </summary>
        /// <param name="state">State data (OMD/TCD)</param>
        /// <param name="errorList">error list</param>
        /// <returns>True = check failed</returns>
        public bool CheckForNotAllowedColorsWithBeautifyRows(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Same check as CheckForNotAllowedColors, with the beautify flag set to true.
            return CheckForNotAllowedColors(state, true, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Checks a list (not for colors) like eg V-List, System->Color assignments etc.
        /// </summary>
        /// <param name="state">State data (OMD/TCD)</param>
        /// <returns>True = check failed</returns>
        public bool CheckForNotAllowedColorsWithBeautifyRows(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> list = null;
            return CheckForNotAllowedColors(state, true, ref list, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// From ControlDataLocations of type <see cref="ControlDataKind.SeparatingRows"/> create ranges (From-To-Row) and check this ranges  each each other for overlapping.
        /// </summary>
        /// <param name="state">State data (OMD/TCD)</param>
        /// <param name="errorList">Error list</param>
        /// <returns>True == overlapping cycles found</returns>
        public bool CheckForOverlappingCycles(ITechnicStateData state, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            var hwBitIsSet = false;
            // SeparatingRows ranges within the requested rows, materialised so they can be
            // compared pairwise.
            ControlDataRange[] ranges = Array.Empty<ControlDataRange>();
                // state.GetControlDataRanges(ControlDataKind.SeparatingRows, fromRowIndex, toRowIndex).ToArray(); (other version: no such control data kind here, so no ranges)

            // Each unordered pair is compared once (j starts at i + 1). With fewer than two ranges
            // the loop doesn't run and the result is false.
            for (int i = 0; i < ranges.Length - 1; i++)
            {
                var firstRange = ranges[i];
                for (int j = i + 1; j < ranges.Length; j++)
                {
                    var secondRange = ranges[j];
                    // The first test is closed-interval intersection. The second and third are
                    // each satisfied only when one range ends on the row where the other begins.
                    // Together they hold only for ranges that share a boundary row. Example: 0–5
                    // and 5–9 are reported. 0–5 and 3–9 intersect but fail the second test and are
                    // not reported.
                    if (firstRange.FromRow <= secondRange.ToRow && secondRange.FromRow <= firstRange.ToRow)
                        if (firstRange.FromRow >= secondRange.ToRow || firstRange.ToRow <= secondRange.FromRow)
                            if (secondRange.FromRow >= firstRange.ToRow || secondRange.ToRow <= firstRange.FromRow)
                            {
                                // The search covers the span of both ranges. For 0–5 and 5–9 that
                                // is rows 0 to 9.
                                var message = searchSyntaxGenerator.SearchRowsByIndex(Math.Min(firstRange.FromRow, secondRange.FromRow), Math.Max(firstRange.ToRow, secondRange.ToRow));
                                // The position points at needle index 0 of the earlier starting
                                // row.
                                Position<uint> positionId = state.GetPositionIdsAtIndex(0, Math.Min(firstRange.FromRow, secondRange.FromRow));
                                // One message per offending pair. A range touching two others
                                // yields two messages.
                                errorList.Add(new PRE_OverlappingCyclesMessage(firstRange.FromRow, firstRange.ToRow, secondRange.FromRow, secondRange.ToRow, state, message, positionId));
                                hwBitIsSet = true;
                            }
                }
            }
            // True when at least one pair was reported.
            return hwBitIsSet;
        }

        /// <summary>
        /// From ControlDataLocations of type <see cref="ControlDataKind.SeparatingRows"/> create ranges (From-To-Row) and check this ranges  each each other for overlapping.
        /// </summary>
        /// <param name="state">State data (OMD/TCD)</param>
        /// <returns>True == overlapping cycles found</returns>
        public bool CheckForOverlappingCycles(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Throwaway list: only the flag is returned to the caller.
            List<EvidenceMessage> list = new();
            return CheckForOverlappingCycles(state, ref list, fromRowIndex, toRowIndex);
        }
    }
}
