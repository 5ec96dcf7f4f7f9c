using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Checks a multitude of pre conditions inside the active pattern, which can cause problems when a pattern project is exported.
    /// All checks come in two flavours: With and without the error list parameter.
    /// If the error list parameter is available, the check will generate a message when the check returns true.
    /// If the error list parameter is not available, the check can return true or false, but will not generate a message.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        

        /// <summary>
        /// Checks the ADF vertical move.
        /// </summary>
        /// <param name="fromRowIndex">From row index.</param>
        /// <param name="toRowIndex">To row index.</param>
        /// <returns>True if used.</returns>
        public bool CheckAdfVerticalMove(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // The messages go into a throwaway list, and only the result is returned.
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return CheckAdfVerticalMove(state, ref errorList, fromRowIndex, toRowIndex);
        }


        /// <summary>
        /// Checks the ADF vertical move.
        /// </summary>
        /// <param name="fromRowIndex">From row index.</param>
        /// <param name="toRowIndex">To row index.</param>
        /// <returns>True if used.</returns>
        public bool CheckAdfVerticalMove(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            IMachineData machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            var tableYC = state.SinglePattern.Order.TableYc;

            // Only machines offering an autarkic yarn carrier type are checked. An empty type list
            // also skips the check.
            if (machineData.Attrib.SupportedYc.PossibleYcTypes.All(a => a.YcType != YcType.Autarkic))
            {
                return false;
            }

            List<(int rowIndex, int needleIndex)> invalidRows = new List<(int rowIndex, int needleIndex)>();
            foreach (IRowData rowData in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // Rows without a carriage direction instruction are not checked.
                if (rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.HasValue)
                {
                    CarriageDirection cd = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.Value;
                    switch (cd)
                    {
                        // Only these ADF directions require the row to have no knitting needles.
                        // Every other direction is skipped.
                        // case CarriageDirection.ADF_Down_OUTputFirst: (other version)
                        // case CarriageDirection.ADF_Down_RightFirst: (other version)
                        // case CarriageDirection.ADF_Up_LeftFirst: (other version)
                        //     break;
                        default:
                            continue;
                    }

                    INeedleDataNeedleActionFront naF = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    INeedleDataNeedleActionRear naB = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                    // Miss, K_shallMiss and K_shallMissPreloop count as not knitting. Any other
                    // action on any needle makes the row invalid.
                    var indexF = naF.IndexOf(e => (e != NeedleActionId.Float) && true /* (e != NeedleActionId.K_shallMiss): other version */ && true /* (e != NeedleActionId.K_shallMissPreloop): other version */);
                    // The rear bed is searched only when the front has no knitting needle, so the
                    // recorded index comes from the front whenever both beds knit.
                    if (indexF == -1)
                    {
                        indexF = naB.IndexOf(e => (e != NeedleActionId.Float) && true /* (e != NeedleActionId.K_shallMiss): other version */ && true /* (e != NeedleActionId.K_shallMissPreloop): other version */);
                    }
                    // check that some single array in naF is not miss and <> k1.

                    if (indexF != -1)
                    {
                       invalidRows.Add((rowData.RowIndex, indexF));
                    }
                }
            }
            // All invalid rows are merged into spans and reported in one message, not one per row.
            bool error = invalidRows.Any();
            if (invalidRows.Any())
            {
                var spans = MakePinPositionsToSpans(invalidRows);
                var searchQueries = CreateQueriesForSpans(state, spans);
                errorList.Add(new PRE_AdfVerticalMoveMessage(state, searchQueries, MakePinPositionsForMessage(state, spans)));
            }
            return error;
        }

        /// <summary>
        /// Checks the devore one system.
        /// </summary>
        /// <param name="fromRowIndex">From row index.</param>
        /// <param name="toRowIndex">To row index.</param>
        /// <returns>True if used.</returns>
        public bool CheckDevoreOneSystem(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            List<EvidenceMessage> errorList = null;
            return CheckDevoreOneSystem(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Checks the devore one system.
        /// </summary>
        /// <param name="fromRowIndex">From row index.</param>
        /// <param name="toRowIndex">To row index.</param>
        /// <returns>True if used.</returns>
        public bool CheckDevoreOneSystem(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {

            IMachineData machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }
            bool isDevore = machineData.Attrib.CamModification.HasAnyDevoreOneSystemModificationFront || machineData.Attrib.CamModification.HasAnyDevoreOneSystemModificationRear;
            bool isPlatingUsed = machineData.Attrib.CamModification.HasAnyFlexPlySystemModification;

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            bool sthWrong = false;

            // This check runs whatever cam modifications the machine has. The following checks are
            // combined with |= so every check runs and all messages are collected, instead of
            // stopping at the first failure.
            sthWrong = CheckDevoreFlexPlySysFunction(state, ref errorList, fromRowIndex, toRowIndex);

            if (isDevore)
            {
                sthWrong |= CheckDevoreOneSystemNeedleAction(state, ref errorList, fromRowIndex, toRowIndex);
            }

            if (isPlatingUsed)
            {
                sthWrong |= CheckFlexPlyNeedleAction(state, ref errorList, fromRowIndex, toRowIndex);
            }

            // The yarn feeder and plating color checks apply when either a devore or a flex ply
            // modification is present.
            if (isDevore || isPlatingUsed)
            {
                sthWrong |= CheckDevoreFlexPlyYarnFeeder(state, ref errorList, fromRowIndex, toRowIndex);
                sthWrong |= CheckDevoreFlexPlyPlatingColor(state, ref errorList, fromRowIndex, toRowIndex);
            }

            return sthWrong;
        }

        /// <summary>
        /// Check Clamping needs to be open before
        /// </summary>
        public bool CheckCollectionClampOpenClose(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = new List<EvidenceMessage>();
            return CheckCollectionClampOpenClose(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Check Clamping needs to be open before
        /// </summary>
        public bool CheckCollectionClampOpenClose(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            IMachineData machineData = state.FindMachineData();
            if (machineData == null)
            {
                return false;
            }

            // only once if machine supports it
            if (!machineData.Attrib.Clamp.PossibleConfigurations.Any(e => e.CollectionClamp))
            {
                return false;
            }

            bool error = false;
            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                int l1 = 0;
                int l2 = 0;
                int r1 = 0;
                int r2 = 0;

                foreach (CollectionClampItem cc in row.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).Items)
                {
                    switch (cc.Instruction)
                    {
                        // case CollectionClampInstruction.L1_Open: (other version)
                        // case CollectionClampInstruction.L1_Close: (other version)
                        //     l1++;
                        //     break;
                        // case CollectionClampInstruction.L2_Open: (other version)
                        // case CollectionClampInstruction.L2_Close: (other version)
                        //     l2++;
                        //     break;
                        // case CollectionClampInstruction.R1_Open: (other version)
                        // case CollectionClampInstruction.R1_Close: (other version)
                        //     r1++;
                        //     break;
                        // case CollectionClampInstruction.R2_Open: (other version)
                        // case CollectionClampInstruction.R2_Close: (other version)
                        //     r2++;
                        //     break;

                        default:
                            break;
                    }
                }

                // Only a count of exactly two instructions for one clamp in the same row is
                // reported. For example, L1_Open with L1_Close gives "L1", and if R2 is also
                // doubled the text is "L1,R2".
                if (l1 == 2 || l2 == 2 || r1 == 2 || r2 == 2)
                {
                    int[] clamp = new int[] { l1, l2, r1, r2 };
                    string[] clampNames = new string[] { "L1", "L2", "R1", "R2" };
                    string invalidClamps = "";
                    for (int i = 0; i < clamp.Length; i++)
                    {
                        if (clamp[i] == 2)
                        {
                            if (invalidClamps.Length > 0) invalidClamps += ",";
                            invalidClamps += clampNames[i];
                        }
                    }

                    // The message position is taken at column index 0 of the offending row.
                    Position<uint>? p = state.GetPositionIdsAtIndex(0, row.RowIndex);

                    string findQuery = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                    errorList.Add(new PRE_ClampCollectionOpenCloseMessage(invalidClamps, state, findQuery, p));
                    error = true;
                }

            }
            return error;
        }

        /// <summary>
        /// Check Column cycles: Standard properties
        /// </summary>
        public bool CheckColumnCycles(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            IMachineData machineData = state.FindMachineData();
            if (machineData == null)
            {
                // Unlike the other checks, a missing machine counts as a failure here, with no
                // message added. A missing configuration at 278 does the same.
                return true;
            }

            // Check Column Cycles only if exists
            bool hasColumnCyclesAtColumns = false;
            uint? columnId = null;
            // Only the first column with any cycle key is needed, both to decide whether to check
            // and as the column of the comb message.
            for (int i = 0; i < state.NrOfNeedles; i++)
            {
                if (state.GetColumnByIndex(i).GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles).Keys.Length > 0)
                {
                    columnId = state.GetColumnByIndex(i).ColumnId;
                    hasColumnCyclesAtColumns = true;
                    break;
                }
            }
            if (!hasColumnCyclesAtColumns)
            {
                return false;
            }
            IConfigurationData configurationData = state.FindConfigurationData();
            if (configurationData == null)
            {
                return true;
            }

            // All column cycle messages point at the row just before the last row.
            uint rowId = state.GetRowByIndex(state.LastRow.RowIndex - 1).RowId;
            // A comb without a thread type returns at once with a single message, so the piece
            // checks below do not run in that case.
            if (configurationData.CombUsage == CombUsage.Comb && false /* configurationData.UsedCombThreadType == CombThreadType.None: other version */)
            {
                errorList.Add(new PRE_ColumnCycleWithCombThreadTypeModuleMessage(new Position<uint>(columnId.Value, rowId)));
                return true;
            }
            // ct = CT (Connection Type)
            // mp = MP (Middle Piece)
            List<(Range<int> range, ushort index, ColumnCycleBehaviorType behavior, ushort min, ushort max)> cycleRanges = CheckGetCycleRanges(state);
            bool sthWrong = false;
            // A repetition piece needs at least one middle piece somewhere in the pattern. It is
            // reported at the start column of the first repetition range only.
            if (cycleRanges.Any(c => c.behavior == ColumnCycleBehaviorType.RepetitionPiece))
            {
                if (cycleRanges.All(c => c.behavior != ColumnCycleBehaviorType.MiddlePiece))
                {
                    var cycleCtAtColIndex = cycleRanges.First(range => range.behavior == ColumnCycleBehaviorType.RepetitionPiece);

                    columnId = state.GetColumnByIndex(cycleCtAtColIndex.range.From).ColumnId;
                    errorList.Add(new PRE_ConnectionPieceWithoutMiddlePieceMessage(new Position<uint>(columnId.Value, rowId)));
                    sthWrong = true;
                }
            }

            // 4. also check that: (Middle Piece Cycles between CT Cycles should not use the same cycle for different sizes (read in row ()
            List<ushort> usedCycleKeysByAllMp = new List<ushort>();
            HashSet<ushort> sameCycleKeyForMultipleSizes = new HashSet<ushort>();

            // Each middle piece range claims every size from min to max. A size claimed by a
            // second range is a duplicate. With ranges of sizes 2..4 and 4..6, size 4 is reported.
            // A range whose min is above its max claims nothing.
            foreach (var mp in cycleRanges.Where(cr => cr.behavior == ColumnCycleBehaviorType.MiddlePiece))
            {
                for (UInt16 keyMp = mp.min; keyMp <= mp.max; keyMp++)
                {
                    if (usedCycleKeysByAllMp.Contains(keyMp))
                    {
                        sameCycleKeyForMultipleSizes.Add(keyMp);
                    }
                    else
                    {
                        usedCycleKeysByAllMp.Add(keyMp);
                    }
                }
            }

            if (sameCycleKeyForMultipleSizes.Any())
            {
                // Add Error:
                StringBuilder keysBuilder = new StringBuilder();
                bool isFirst = true;
                // iterate in sequential order:
                foreach (ushort invalidKey in sameCycleKeyForMultipleSizes.ToList().OrderBy(x => x))
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        keysBuilder.Append(',');
                    }
                    keysBuilder.Append(invalidKey);
                }

                // We have to collect all columns:
                HashSet<uint> columnsIdSet = new HashSet<uint>();
                // Each middle piece range covering any duplicated size adds its start column once.
                // The set merges ranges that start in the same column.
                foreach (var mp in cycleRanges.Where(r => r.behavior == ColumnCycleBehaviorType.MiddlePiece))
                {
                    var currentCycleRange = mp; // the loop variable is re-used and can therefore not been accessed from a closure!
                    foreach (var invalidKey in sameCycleKeyForMultipleSizes)
                    {
                        if (currentCycleRange.min <= invalidKey && currentCycleRange.max >= invalidKey)
                        {
                            columnsIdSet.Add(state.GetColumnByIndex(currentCycleRange.range.From).ColumnId);
                            break; // break from invalidKey loop
                        }
                    }
                }
                var columnAndRowPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlKind)>();
                foreach (var item in columnsIdSet)
                {
                    columnAndRowPositions.Add((item, rowId, null));
                }
                errorList.Add(new PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePieceMessage(keysBuilder.ToString(), columnAndRowPositions));
                sthWrong = true;
            }

            return sthWrong;
        }

        /// <summary>
        /// Sweeps the needle columns left to right and turns each column cycle key into contiguous
        /// column ranges with the behavior and size limits from the column cycle table. A key at
        /// columns 2, 3 and 4 gives one range 2..4. If the key stops at 5 and comes back at 7, a
        /// second range starts at 7.
        /// </summary>
        static List<(Range<int> range, ushort index, ColumnCycleBehaviorType behavior, ushort min, ushort max)> CheckGetCycleRanges(ITechnicStateData state)
        {
            List<(Range<int> range, ushort index, ColumnCycleBehaviorType behavior, ushort min, ushort max)> cycleRanges = new List<(Range<int> range, ushort index, ColumnCycleBehaviorType behavior, ushort min, ushort max)>();
            List<(ushort index, ColumnCycleBehaviorType behavior, int startIndex, ushort minSize, ushort maxSize)> cycleLastAtPrevRangeIndex = new List<(ushort index, ColumnCycleBehaviorType behavior, int startIndex, ushort minSize, ushort maxSize)>();
            ITableRefColumnCycle tabelCC = state.PatternProject.TableColumnCycle;

            for (int i = 0; i < state.NrOfNeedles; i++)
            {
                List<ushort> columnCycleKeys = state.GetColumnByIndex(i).GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles).Keys.Select(k => k.Key).ToList();

                // For each column cycle index check the column cycles of the previous indices. If
                // a column cycle of the previous indices does not exist at the current index, then
                // add the column cycle to the results, else it will be checked for the next
                // indices.
                List<(ushort index, ColumnCycleBehaviorType behavior, int startIndex, ushort minSize, ushort maxSize)> cyclesNotInCurrentRange = new List<(ushort index, ColumnCycleBehaviorType behavior, int startIndex, ushort minSize, ushort maxSize)>();
                // Rebuilds the open list for this column: keys still present stay open with their
                // original start index, and the rest are closed.
                foreach (var cyclePrev in cycleLastAtPrevRangeIndex)
                {
                    if (columnCycleKeys.Contains(cyclePrev.index))
                    {
                        cyclesNotInCurrentRange.Add(cyclePrev);
                    }
                    else
                    {
                        // The key is missing at column i, so its range ends at the previous column
                        // i - 1.
                        cycleRanges.Add((new Range<int>(cyclePrev.startIndex, i - 1), cyclePrev.index, cyclePrev.behavior, cyclePrev.minSize, cyclePrev.maxSize));
                    }
                }
                foreach (var currentCycleKey in columnCycleKeys)
                {
                    // A key that was not open in the previous column starts a new range at column
                    // i.
                    if (cycleLastAtPrevRangeIndex.All(c => c.index != currentCycleKey))
                    {
                        // Keys that are not in the column cycle table are never tracked and
                        // produce no range.
                        if (tabelCC.ContainsKey((Key16)currentCycleKey))
                        {
                            var row = tabelCC[(Key16)currentCycleKey];
                            cyclesNotInCurrentRange.Add((row.Key.Key, row.CycleBehavior, i, row.MinValue, row.MaxValue));
                        }
                    }
                }
                cycleLastAtPrevRangeIndex = cyclesNotInCurrentRange;
            }
            // append remaining ranges
            foreach (var c in cycleLastAtPrevRangeIndex)
            {
                // Ranges still open after the last column end at NrOfNeedles - 1.
                cycleRanges.Add((new Range<int>(c.startIndex, state.NrOfNeedles - 1), c.index, c.behavior, c.minSize, c.maxSize));
            }
            return cycleRanges;
        }
    }
}
