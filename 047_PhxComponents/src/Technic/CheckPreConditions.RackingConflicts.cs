/*
 * Validates a pattern state against the machine it targets: racking values within per-bed limits,
 * needle actions that suit each row's racking type, pattern width against the needle bed and its
 * sens systems, colors on knitting needles, and clamp use against mounted clamps. Most checks come
 * in pairs: one overload appends EvidenceMessage entries to a caller-owned list passed by ref and
 * returns true when it added one, and the other builds a throwaway list and returns only the flag.
 * Row-scanning checks first adjust the row range with CorrectRowRangeIndexes, then collect
 * offending rows or (row, needle) positions. Positions are grouped into spans and turned into
 * search queries and message positions by shared helpers.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

#endregion

namespace Phx.Components.Technic
{
    /// <summary>
    /// Checks preconditions when changing data
    /// In all of these functions there is a param errorList where the user can pass his own errorList
    /// Where have all the messages to evaluate. For the users who don't pass their own errorList there
    /// are these functions without the param errorList. The functions which are used for internal checks
    /// and for the Machine Control are CheckIfNeedleActionsConfictWithRacking, CheckIfPatternConflictsWithNeedleBedWidth,
    /// CheckIfAllNeedleActionsHaveColor
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Scans the row range once, sorting offenders into three row sets (racking out of range
        /// per bed) and four position lists (needle actions that clash with the row's racking
        /// type). It then emits at most one message per non-empty collection, so up to seven
        /// messages can be added in one call. The return value is true if any of them was added.
        /// </summary>
        public bool CheckIfNeedleActionsConfictWithRacking(Phx.Components.Data.PatternData.State.ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Local classifier, consulted for a needle pair only while the row's split flag is
            // still unset.
            bool IsNeedleActionSplit(NeedleActionId na)
            {
                return false /* na == NeedleActionId.En: other version */ || false /* na == NeedleActionId.El: other version */ || false /* na == NeedleActionId.Ea: other version */ || false /* na == NeedleActionId.Et: other version */;
            }
            // Local classifier, used only in the Half racking branch to keep float actions out of
            // its last conflict condition.
            bool IsNeedleActionFloat(NeedleActionId na)
            {
                return false /* na == NeedleActionId.E: other version */ || false /* na == NeedleActionId.Ef: other version */ || false /* na == NeedleActionId.Eg: other version */;
            }

            // Adjusts the requested range in place before any row is read, so GetRowRange below
            // receives the adjusted bounds.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            IMachineData machine = state.FindMachineData();
            // The gauge supplies NeedlesPerInch, which converts the machine's maximum rack values
            // into needle counts. An unknown gauge id stops the whole check with an exception
            // instead of returning a result.
            var gaugeElement = GaugeDefinition.Find(machine.Attrib.Gauges.GaugeId);
            if (gaugeElement == null)
            {
                throw new System.Exception("Invalid gauge id found!");
            }

            // Allowed main-bed racking is half of MaxRackRear times NeedlesPerInch, truncated to
            // int; for example, 4 and 12 give 24, so racking values from -24 to 24 pass.
            var minimumMaximumRackValueNeedleBed = (int)((machine.Attrib.NeedleBed.MaxRackRear * gaugeElement.NeedlesPerInch) / 2);
            // These limits stay 0 on machines with two beds or fewer, but they are only compared
            // when the bed count is above 2.
            int minimumMaximumRackValueAdditionalNeedleBedFront = 0;
            int minimumMaximumRackValueAdditionalNeedleBedRear = 0;

            // The additional-bed limits use the same half-of-product formula as the main bed.
            if (machine.Attrib.NeedleBed.Count > 2)   /*Maschine hat mindestens 4 Nadelbetten also auch ein zweites Nadelbett*/
            {
                minimumMaximumRackValueAdditionalNeedleBedFront = (int)((machine.Attrib.NeedleBed.MaxRackAdditionalBedFront * gaugeElement.NeedlesPerInch) / 2);
                minimumMaximumRackValueAdditionalNeedleBedRear = (int)((machine.Attrib.NeedleBed.MaxRackAdditionalBedRear * gaugeElement.NeedlesPerInch) / 2);
            }

            // Row collections for the racking-range messages; each row lands in a set at most
            // once, since every row is visited once.
            HashSet<IRowData> wrongRackingsNeedleBed = new();
            HashSet<IRowData> wrongRackingsAdditionalNeedleBedFront = new();
            HashSet<IRowData> wrongRackingsAdditionalNeedleBedRear = new();
            // (row index, needle index) positions for the action conflicts; they are later merged
            // into spans for the messages.
            List<(int RowIndex, int NeedleIndex)> normalNeedleActionInFullRackingMode = new();
            List<(int RowIndex, int NeedleIndex)> normalNeedleActionInHalfRackingMode = new();
            List<(int RowIndex, int NeedleIndex)> splitInHalfRackingMode = new();
            List<(int RowIndex, int NeedleIndex)> transferInHalfRackingMode = new();

            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // A row without a rear racking value is treated as racking 0. The main-bed check
                // uses the absolute value, so a racking of -25 fails a limit of 24 just as 25
                // does.
                sbyte rackingNB = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
                if (Math.Abs(rackingNB) > minimumMaximumRackValueNeedleBed)
                {
                    wrongRackingsNeedleBed.Add(row);
                }

                // The additional front and rear racking values are checked only on machines with
                // more than two needle beds; a missing value counts as 0.
                if (machine.Attrib.NeedleBed.Count > 2) /*Maschine hat mindestens 4 Nadelbetten also auch ein zweites Nadelbett*/
                {
                    if ((row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value ?? 0) > minimumMaximumRackValueAdditionalNeedleBedFront)
                    {
                        wrongRackingsAdditionalNeedleBedFront.Add(row);
                    }

                    if ((row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value ?? 0) > minimumMaximumRackValueAdditionalNeedleBedRear)
                    {
                        wrongRackingsAdditionalNeedleBedRear.Add(row);
                    }
                }

                // A row without a racking type is handled as Normal racking.
                RackingTypeKind rackingType = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).RackingType ?? RackingTypeKind.Normal;
                INeedleDataNeedleActionFront needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleAction needleActionRear = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);


                // These flags are reset per row, not per needle. Once one becomes true it stays
                // true for the rest of that row, so a condition met at one needle also affects
                // every later needle in the row.
                bool isSplitOnlyInMove = false;
                bool isTransferOnlyInMove = false;
                bool isSplitInKnitting = false;
                bool isSplitHappend = false;
                // Iterates over the front buffer length, pairing each front needle with the rear
                // needle it faces under the current racking.
                for (int x = 0; x < needleActionFront.Length; x++)
                {
                    NeedleActionId naFront = needleActionFront[x];
                    // The facing rear needle is x minus the racking; for example, racking 2 puts
                    // front needle 5 opposite rear needle 3.
                    NeedleActionId naRear = needleActionRear[x - rackingNB];
                    // The split test only runs until the first hit in the row; after that,
                    // isSplitHappend marks every following needle in the Normal and Half branches.
                    if (!isSplitHappend)
                    {
                        if (IsNeedleActionSplit(naFront) || IsNeedleActionSplit(naRear))
                        {
                            isSplitHappend = true;
                        }
                    }


                    // In Normal racking, a needle is flagged when the first condition holds or
                    // once a split has been seen at or before this needle in the row.
                    if (rackingType == RackingTypeKind.Normal)
                    {
                        bool isConflict = false;
                        if (false /* (naFront & NeedleActionId.Tu) != 0: other version */ || false /* (naRear & NeedleActionId.Tu) != 0: other version */)
                        {
                            isConflict = true;
                        }
                        else if (isSplitHappend)
                        {
                            isConflict = true;
                        }

                        if (isConflict)
                        {
                            normalNeedleActionInFullRackingMode.Add((row.RowIndex, x));
                        }
                    }
                    else if (rackingType == RackingTypeKind.Half)
                    {
                        bool isConflict = false;
                        if (false /* (naFront & NeedleActionId.Tu) != 0: other version */ || false /* (naRear & NeedleActionId.Tu) != 0: other version */)
                        {
                            isConflict = true;
                        }
                        else if (isSplitHappend)
                        {
                            isConflict = true;
                        }
                        else if ((false /* (naFront & NeedleActionId.Ti) != 0: other version */ || false /* (naFront & NeedleActionId.Te) != 0: other version */)
                            && !IsNeedleActionFloat(naFront) && (false /* (naRear & NeedleActionId.Ti) != 0: other version */ || false /* (naRear & NeedleActionId.Te) != 0: other version */)
                            && !IsNeedleActionFloat(naRear))
                        {
                            isConflict = true;
                        }

                        if (isConflict)
                        {
                            normalNeedleActionInHalfRackingMode.Add((row.RowIndex, x));
                        }
                    }
                    else if (rackingType == RackingTypeKind.Transfer)
                    {
                        if ((false /* naFront == NeedleActionId.Tov: other version */ || false /* naFront == NeedleActionId.Toh: other version */ || false /* naFront == NeedleActionId.Toa: other version */ || false /* naFront == NeedleActionId.TovNeutral: other version */) && (false /* naRear == NeedleActionId.Tov: other version */ || false /* naRear == NeedleActionId.Toh: other version */ || false /* naRear == NeedleActionId.Toa: other version */ || false /* naRear == NeedleActionId.TovNeutral: other version */))
                        {
                            isTransferOnlyInMove = true;
                        }

                        if (false /* (naFront & NeedleActionId.Tu) != 0: other version */ || false /* (naRear & NeedleActionId.Tu) != 0: other version */)
                        {
                            isSplitInKnitting = true;
                        }

                        if ((false /* naFront == NeedleActionId.Spl: other version */ && false /* naRear == NeedleActionId.Spl: other version */) || (false /* naFront == NeedleActionId.Spr: other version */ || false /* naRear == NeedleActionId.Spr: other version */))
                        {
                            isSplitOnlyInMove = true;
                        }

                        // Records the current needle once the row has shown both the move-only
                        // transfer and the knitting condition.
                        if (isTransferOnlyInMove && isSplitInKnitting)
                        {
                            transferInHalfRackingMode.Add((row.RowIndex, x));
                        }

                        // Records the current needle once a move-only split and an earlier split
                        // have both been seen in the row.
                        if (isSplitOnlyInMove && isSplitHappend)
                        {
                            splitInHalfRackingMode.Add((row.RowIndex, x));
                        }
                    }
                }
            }

            // Becomes true as soon as any message below is added; this is the method's return
            // value.
            bool isConflictHappend = false;
            if (wrongRackingsNeedleBed.Any())
            {
                // Each offending row contributes one search query and one row entry that points at
                // the rear racking value column. The program number stays null.
                List<string> searchQueries = new List<string>();
                List<(uint? programNumber, uint rowId, ControlDataKind? columns)> rowDataList = new List<(uint? programNumber, uint rowId, ControlDataKind? columns)>();
                foreach (IRowData rowData in wrongRackingsNeedleBed)
                {
                    searchQueries.Add(this.searchSyntaxGenerator.SearchRowById(rowData.RowId));
                    rowDataList.Add((null, rowData.RowId, ControlDataKind.RackingRearValue));
                }

                errorList.Add(new PRE_WrongNBRearRackingValueMessage(state, searchQueries, rowDataList));
                isConflictHappend = true;
            }

            // Same reporting for the additional front bed; the set can only be non-empty on
            // machines with more than two beds.
            if (wrongRackingsAdditionalNeedleBedFront.Any())
            {
                List<string> searchQueries = new List<string>();
                List<(uint? programNumber, uint rowId, ControlDataKind? columns)> rowDataList = new List<(uint? programNumber, uint rowId, ControlDataKind? columns)>();
                foreach (IRowData rowData in wrongRackingsAdditionalNeedleBedFront)
                {
                    searchQueries.Add(this.searchSyntaxGenerator.SearchRowById(rowData.RowId));
                    rowDataList.Add((null, rowData.RowId, ControlDataKind.RackingAdditionalFrontValue));
                }
                errorList.Add(new PRE_WrongAdditionalNBFrontRackingValueMessage(state, searchQueries, rowDataList));
                isConflictHappend = true;
            }

            // Same reporting for the additional rear bed, pointing at its own racking column.
            if (wrongRackingsAdditionalNeedleBedRear.Any())
            {
                List<string> searchQueries = new List<string>();
                List<(uint? programNumber, uint rowId, ControlDataKind? columns)> rowDataList = new List<(uint? programNumber, uint rowId, ControlDataKind? columns)>();
                foreach (IRowData rowData in wrongRackingsAdditionalNeedleBedRear)
                {
                    searchQueries.Add(this.searchSyntaxGenerator.SearchRowById(rowData.RowId));
                    rowDataList.Add((null, rowData.RowId, ControlDataKind.RackingAdditionalRearValue));
                }
                errorList.Add(new PRE_WrongAdditionalNBRearRackingValueMessage(state, searchQueries, rowDataList));
                isConflictHappend = true;
            }


            // Positions are grouped into spans first; the queries and message positions are both
            // built from those spans.
            if (normalNeedleActionInHalfRackingMode.Any())
            {
                var pinPositionsForSpans = MakePinPositionsToSpans(normalNeedleActionInHalfRackingMode);
                List<string> searchQueries = CreateQueriesForSpans(state, pinPositionsForSpans);
                errorList.Add(new PRE_HalfRackingConflictsWithNeedleActionsMessage(state, searchQueries, MakePinPositionsForMessage(state, pinPositionsForSpans)));
                isConflictHappend = true;
            }

            // Conflicts found in Normal racking rows are reported with the same message type as
            // the Half racking conflicts.
            if (normalNeedleActionInFullRackingMode.Any())
            {
                var pinPositionsForSpans = MakePinPositionsToSpans(normalNeedleActionInFullRackingMode);
                List<string> searchQueries = CreateQueriesForSpans(state, pinPositionsForSpans);
                errorList.Add(new PRE_HalfRackingConflictsWithNeedleActionsMessage(state, searchQueries, MakePinPositionsForMessage(state, pinPositionsForSpans)));
                isConflictHappend = true;
            }

            // Transfer conflicts are also reported with the half-racking message type.
            if (transferInHalfRackingMode.Any())
            {
                var pinPositionsForSpans = MakePinPositionsToSpans(transferInHalfRackingMode);
                List<string> searchQueries = CreateQueriesForSpans(state, pinPositionsForSpans);
                errorList.Add(new PRE_HalfRackingConflictsWithNeedleActionsMessage(state, searchQueries, MakePinPositionsForMessage(state, pinPositionsForSpans)));
                isConflictHappend = true;
            }

            // Split conflicts in Transfer rows get their own message type.
            if (splitInHalfRackingMode.Any())
            {
                var pinPositionsForSpans = MakePinPositionsToSpans(splitInHalfRackingMode);
                List<string> searchQueries = CreateQueriesForSpans(state, pinPositionsForSpans);
                errorList.Add(new PRE_TransferRackingConflictsWithSplitMessage(state, searchQueries, MakePinPositionsForMessage(state, pinPositionsForSpans)));
                isConflictHappend = true;
            }
            
            return isConflictHappend;
        }

        /// <summary>
        /// Runs the full check but discards the collected messages, returning only whether a
        /// conflict was found.
        /// </summary>
        public bool CheckIfNeedleActionsConfictWithRacking(Phx.Components.Data.PatternData.State.ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new();
            return CheckIfNeedleActionsConfictWithRacking(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Stops at the first failed rule, so at most one message is added. The row range
        /// parameters are not read here, because the check looks only at the pattern width and
        /// configuration.
        /// </summary>
        public bool CheckIfPatternConflictsWithNeedleBedWidth(Phx.Components.Data.PatternData.State.ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            IMachineData machine = state.FindMachineData();
            // Without machine data, no width conflict is reported.
            if (machine == null)
            {
                return false;
            }

            // With tandem enabled, the pattern must fit within the tandem needle count.
            if (machine.Attrib.Tandem.IsEnabled && machine.Attrib.Tandem.NeedleCount < state.NrOfNeedles)
            {
                errorList.Add(new PRE_PatternConflictsWithNeedleBedWidthMessage(machine.Attrib.Tandem.NeedleCount, null));
                return true;
            }

            byte usedSensCount = state.SinglePattern.Configuration.SensUsed;
            // Tandem or any nonzero comb usage forces the calculation to a single sens system,
            // whatever SensUsed holds.
            bool useCombOrTandem = machine.Attrib.Tandem.IsEnabled || state.SinglePattern.Configuration.CombUsage != 0;
            if (useCombOrTandem)
            {
                usedSensCount = 1;
            }

            // With one system, the pattern only has to fit within the gauge's needle count.
            if (usedSensCount == 1 && machine.Attrib.Gauges.NeedleCount < state.NrOfNeedles)
            {
                errorList.Add(new PRE_PatternConflictsWithNeedleBedWidthMessage(machine.Attrib.Gauges.NeedleCount, null));
                return true;
            }
            
            // The gap between systems is a tenth of SenDistance times the gauge density, rounded
            // up; for example, 25 and 10 give 25 needles.
            int senSpace = (int)Math.Ceiling(0.1 * state.SinglePattern.Configuration.SenDistance * machine.Attrib.Gauges.Density); // attention if the distance gets a decimal number use double for the distance
            // Needed width is every system's copy of the pattern plus one gap between neighbours;
            // for example, 3 systems, 100 needles and a gap of 25 give 300 + 50 = 350. With one
            // system, no gap is added.
            int minimumNeedlesForSenSystem = (usedSensCount * state.NrOfNeedles) + ((usedSensCount - 1) * senSpace);

            // A needle bed of 340 needles would fail the 350-needle example above.
            if (machine.Attrib.Gauges.NeedleCount < minimumNeedlesForSenSystem)
            {
                errorList.Add(new PRE_NeedleBedWidthWithSENMessage(usedSensCount, minimumNeedlesForSenSystem, machine.Attrib.Gauges.NeedleCount, null));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Convenience overload that discards the message and returns only the conflict flag.
        /// </summary>
        public bool CheckIfPatternConflictsWithNeedleBedWidth(Phx.Components.Data.PatternData.State.ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new();
            return CheckIfPatternConflictsWithNeedleBedWidth(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Collects positions in knit rows where a knitting needle has a zero color key, or where
        /// the facing front and rear needles both have nonzero keys that differ. All hits go into
        /// one list and produce at most one message.
        /// </summary>
        public bool CheckIfAllNeedleActionsHaveColor(Phx.Components.Data.PatternData.State.ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            List<(int RowIndex, int NeedleIndex)> noColorInFront = new();

            // The loop bound is the state's needle count, not the length of each row's buffers.
            int needleCount = state.NrOfNeedles;
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // Rows that are not knit rows are skipped entirely.
                if (row.IsKnitRow)
                {
                    // Each row's action and color buffers are read directly through
                    // TryGetInternalBuffer.
                    row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[]? needleActionFront);
                    row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[]? needleActionRear);
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[]? colorFront);
                    row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[]? colorRear);
                    // Needed to find which rear needle faces each front needle; a missing value
                    // counts as 0.
                    sbyte rackingRearValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

                    for (int x = 0; x < needleCount; x++)
                    {
                        if (needleActionFront[x].IsKnitting() && colorFront[x].Key == 0)
                        {
                            noColorInFront.Add((row.RowIndex, x));
                        }

                        // Rear-side hits are stored in the same list as the front-side ones, at
                        // the same needle index x.
                        if (needleActionRear[x].IsKnitting() && colorRear[x].Key == 0)
                        {
                            noColorInFront.Add((row.RowIndex, x));
                        }

                        // Unlike the racking check, the facing index is bounds-checked here. For
                        // example, racking 3 at x = 2 gives -1 and is skipped, while racking -1 at
                        // x = 0 gives 1.
                        int rearPosition = x - rackingRearValue;
                        if (rearPosition >= 0 && rearPosition < needleCount && colorFront[x].Key != 0 && colorRear[rearPosition].Key != 0 && colorFront[x].Key != colorRear[rearPosition].Key)
                        {
                            noColorInFront.Add((row.RowIndex, x));
                        }
                    }
                }
            }

            // All recorded positions become spans and produce one combined message.
            bool isConflict = noColorInFront.Any();
            if (isConflict)
            {
                var pinPositionsForSpans = MakePinPositionsToSpans(noColorInFront);
                List<string> searchQueries = CreateQueriesForSpans(state, pinPositionsForSpans);
                errorList.Add(new PRE_NeedleactionInFrontWithoutColorMessage(state, searchQueries, MakePinPositionsForMessage(state, pinPositionsForSpans)));
            }

            return isConflict;
        }

        /// <summary>
        /// Convenience overload that discards the message and returns only the conflict flag.
        /// </summary>
        public bool CheckIfAllNeedleActionsHaveColor(Phx.Components.Data.PatternData.State.ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new();
            return CheckIfAllNeedleActionsHaveColor(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Convenience overload that discards the message and returns only the conflict flag.
        /// </summary>
        public bool CheckClampConfiguration(Phx.Components.Data.PatternData.State.ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new();
            return CheckClampConfiguration(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Reports a conflict only when the pattern asks for the clamp and the machine has no clamp
        /// positions on either side. The row range is adjusted but not otherwise used.
        /// </summary>
        public bool CheckClampConfiguration(Phx.Components.Data.PatternData.State.ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            // Design states read the clamp flag from their own pattern configuration; other states
            // use FindConfigurationData.
            bool isClampInDesignUsed = state is IDesignStateData designState ? designState.SinglePattern.Configuration.UseClamp : state.FindConfigurationData().UseClamp;

            IMachineData machine = state.FindMachineData();
            // Counts as mounted if either side has at least one clamp position. A null machine
            // yields false in both operands, so it is treated as having no clamp.
            bool isClampMounted = machine != null && machine.Attrib.Clamp.UsedConfig.CountClampPosLeft > 0 || machine?.Attrib.Clamp.UsedConfig.CountClampPosRight > 0;
            if (isClampInDesignUsed && !isClampMounted)
            {
                errorList.Add(new PRE_MachineClampConfigurationMessage(null));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other convenience overloads, this one passes a null list reference to the ref
        /// overload instead of an empty list.
        /// </summary>
        public bool CheckADFSystemAndCarriageDir(Phx.Components.Data.PatternData.State.ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage>? errorList = null;
            return CheckADFSystemAndCarriageDir(state, ref errorList, fromRowIndex, toRowIndex);
        }
    }
}
