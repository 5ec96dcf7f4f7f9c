/*
 * Checks a range of rows for transfers that lift needles to an auxiliary needle bed and transfers
 * that bring them down again. When such transfers would collide with each other or with normal
 * front/rear transfers, it rewrites the row sequence. Start runs CheckTransfers, which gets each
 * row's TransferMask from GetTransferMask and, for each transfer-up row it reaches, has
 * SearchNextPossibleRow find the later row that completes it, appending RowRangeCollision entries
 * in processing order. If a change is needed and no down transfer lacked a matching up transfer,
 * ChangeTransferSequence replays those entries against the rows, inserting rows and moving needle
 * spans through SeparateTransfers; otherwise the collected messages are reported. The entry list,
 * the mask cache, the needle bed center and the density are instance state that Start and
 * CheckTransfers must set up before the other methods use them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Represents a process unit for sorting additional transfers.
    /// </summary>
    public class ProcessUnitSortAdditionalTransfer : ProcessUnitBase, IProcessUnitSortAdditionalTransfer
    {
        /// <summary>
        /// Holds at most one message per kind. The first problem of a kind creates the message with
        /// the positions found at that point, and each later problem of the same kind only adds
        /// another selection query to it. Nothing in this class removes entries, so they carry over
        /// between calls to Start on the same instance.
        /// </summary>
        private readonly Dictionary<ProcessUnitSortAdditionalTransferMessageKind, Infrastructure.EvidenceMessage> satErrorMessages = new();
        /// <summary>
        /// Builds the selection queries that point a message at a needle index in a row; it is
        /// resolved once, when the unit is created.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        #region TransferFormat

        /// <summary>
        /// One bit per kind of transfer found in a row, and GetTransferMask ORs together every kind
        /// the row contains, so a row can be TransferUpFrontToAuxRear | TransferFrontToRear at
        /// once. Undefined (zero) is never stored for a row because NoTransfer is set instead,
        /// which lets a zero mask mark a cache miss.
        /// </summary>
        [Flags]
        private enum TransferMask
        {
            Undefined = 0,

            NoTransfer = 1 << 0,
            TransferFrontToRear = 1 << 1,
            TransferRearToFront = 1 << 2,
            TransferUpFrontToAuxRear = 1 << 3,
            TransferUpRearToAuxFront = 1 << 4,
            TransferDownAuxFrontToRear = 1 << 5,
            TransferDownAuxRearToFront = 1 << 6
        }

        /// <summary>
        /// Cache of masks already computed, keyed by row id and searched linearly; Start recreates
        /// it, so masks from an earlier run are never reused.
        /// </summary>
        private List<(uint rowId, TransferMask rowTransferMask)> transferMasks;

        /// <summary>
        /// One step of the resequencing plan: a row plus the needle spans that belong to it.
        /// FrontSpans and RearSpans hold runs of normal transfer needles in the row's buffer
        /// indices, while AuxFrontSpans and AuxRearSpans hold runs of aux positions that were
        /// lifted and later brought down. Entries are appended in the order ChangeTransferSequence
        /// visits them, and a transfer-up row and its completion row are appended as a pair.
        /// </summary>
        private class RowRangeCollision
        {
            /// <summary>
            /// Not readonly: ChangeTransferSequence replaces it with the row it inserts, so
            /// SeparateTransfers and later steps act on the moved content.
            /// </summary>
            public IRowData row;
            /// <summary>
            /// Set when normal front/rear spans collide with aux spans of the same entry;
            /// SeparateTransfers always splits an entry carrying this flag.
            /// </summary>
            public bool IsCollisionNormalAndAux;
            /// <summary>
            /// Set when the aux-front and aux-rear blocks of the entry collide; SeparateTransfers
            /// then skips its mask-based split rules and splits only if IsCollisionNormalAndAux is
            /// also set.
            /// </summary>
            public bool IsCollisionAux;
            public readonly List<PhxSpan<int>> FrontSpans;
            public readonly List<PhxSpan<int>> RearSpans;
            public readonly List<PhxSpan<int>> AuxFrontSpans;
            public readonly List<PhxSpan<int>> AuxRearSpans;

            public RowRangeCollision(IRowData row, bool isCollisionNormalAndAux, bool isCollisionAux)
            {
                this.row = row;
                this.IsCollisionNormalAndAux = isCollisionNormalAndAux;
                this.IsCollisionAux = isCollisionAux;

                // Every list starts empty, so an entry for a row without transfers is still usable
                // and simply moves nothing.
                FrontSpans = new List<PhxSpan<int>>();
                RearSpans = new List<PhxSpan<int>>();
                AuxFrontSpans = new List<PhxSpan<int>>();
                AuxRearSpans = new List<PhxSpan<int>>();
            }
        }

        /// <summary>
        /// The ordered plan built by CheckTransfers and SearchNextPossibleRow and consumed by
        /// ChangeTransferSequence. Several steps address entries relative to the end (Last, Count -
        /// 2, Count - 3), so the order of the Add calls in SearchNextPossibleRow is part of its
        /// logic and must be kept when changing it.
        /// </summary>
        private List<RowRangeCollision> rowRangeCollisions;

        /// <summary>
        /// Column index of the needle bed center, or -1 when no column is flagged; CheckTransfers
        /// sets it, and IsCollisionTransferBlock uses it as the origin of the aux-bed needle
        /// groups.
        /// </summary>
        private int centerPosition = 0;
        /// <summary>
        /// Gauge density from the machine data, used as the width of an aux-bed needle group;
        /// CheckTransfers sets it before any collision test runs.
        /// </summary>
        private double density = 0;

        #endregion TransferFormat

        /// <inheritdoc />
        public override string UnitAbbreviation => Infrastructure.EvidenceMessageKind.SAT.ToString();

        /// <inheritdoc />
        /// <remarks>
        /// This method is used to start the process unit for sorting additional transfers.
        /// </remarks>
        public override void Start()
        {
            // Covers every row; with zero rows the end index is -1, so the range is empty and
            // nothing is checked.
            Start(0, State.NrOfRows - 1);
        }

        /// <inheritdoc />
        /// <remarks>
        /// This method is used to start the process unit for sorting additional transfers.
        /// </remarks>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            // Both indices are inclusive and are passed unchanged to CheckTransfers and, when
            // needed, to ChangeTransferSequence.
            Trace.WriteLine("ProcessUnitSortAdditionalTransfer started...");

            // Check if the necessary control data is available
            if (!MachineData.IsControlDataAvailable(Data.PatternData.State.ControlDataKind.RackingAdditionalFrontValue)
                || !MachineData.IsControlDataAvailable(Data.PatternData.State.ControlDataKind.RackingAdditionalRearValue))
            {
                // Without both additional racking values there is nothing to check; returning here
                // also skips rebuilding the entry list and the cache, and no message is reported.
                return;
            }

            // Both lists are rebuilt for each run; satErrorMessages is not, so entries from
            // earlier runs also take part in the decision below.
            rowRangeCollisions = new List<RowRangeCollision>();
            transferMasks = new List<(uint rowId, TransferMask rowTransferMask)>();

            // Start the transfer check process
            if (CheckTransfers(fromRowIndex, toRowIndex)
                && !satErrorMessages.ContainsKey(ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp))
            {
                // Resequencing runs only when some transfer-up row needs it and no down transfer
                // lacked a matching up transfer. A failed completion search makes CheckTransfers
                // return false, so the rows are never rewritten while a completion row is missing.
                ChangeTransferSequence(fromRowIndex, toRowIndex);
            }
            else
            {
                // Any other outcome reports each recorded message; when nothing was recorded, for
                // example because no change was needed, the run ends without output.
                foreach (KeyValuePair<ProcessUnitSortAdditionalTransferMessageKind, Infrastructure.EvidenceMessage> message in satErrorMessages)
                {
                    if (message.Value != null)
                    {
                        AddMessage(message.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the transfers in the specified row range to determine if they collide with other transfers.
        /// </summary>
        /// <param name="fromRowIndex">The starting row index of the range to check.</param>
        /// <param name="toRowIndex">The ending row index of the range to check.</param>
        /// <returns>True if the transfer sequence has to be changed; otherwise, false.</returns>
        /// <remarks>
        /// This method iterates through the specified row range, checking each row for transfer masks and potential collisions.
        /// It handles different scenarios such as transfer up and down, and checks for collisions with other rows.
        /// If no completion row is found for a transfer up, it stops the process and returns false.
        /// </remarks>
        private bool CheckTransfers(int fromRowIndex, int toRowIndex)
        {
            // A negative center means no column is flagged. The whole check is skipped and false
            // is returned without messages, because the aux-bed grouping in
            // IsCollisionTransferBlock needs a center.
            centerPosition = this.GetNeedleBedCenter();
            if (centerPosition < 0)
            {
                return false;
            }

            // Density is the group width used by IsCollisionTransferBlock, so it must be set
            // before the first search.
            this.density = this.MachineData.Attrib.Gauges.Density;

            // Becomes true once any transfer-up row asks for a change and stays true, unless a
            // later search fails.
            bool result = false;
            for (int indexRow = fromRowIndex; indexRow <= toRowIndex; indexRow++)
            {
                IRowData row = State.GetRowByIndex(indexRow);
                // The mask is cached, so a row already classified while another row searched for
                // its completion is not scanned again.
                TransferMask actTransferMask = this.GetTransferMask(row.RowId);

                // A row with any transfer-up bit takes this branch even if it also has
                // transfer-down bits; the search appends the entries for this row and for its
                // completion row itself.
                if ((actTransferMask & TransferMask.TransferUpFrontToAuxRear) != 0 || (actTransferMask & TransferMask.TransferUpRearToAuxFront) != 0)
                {
                    if (this.SearchNextPossibleRow(row, actTransferMask, out _, out bool doChangeRow) == false)
                    {
                        // A missing completion row overrides any earlier request for a change and
                        // stops the scan, so later rows are neither checked nor given entries;
                        // Start then reports the messages instead of resequencing.
                        result = false;
                        break;
                    }

                    // Combined with OR: one row needing a change is enough for the whole range.
                    result |= doChangeRow;
                }
                else if ((actTransferMask & TransferMask.TransferDownAuxFrontToRear) != 0 || (actTransferMask & TransferMask.TransferDownAuxRearToFront) != 0)
                {
                    // A transfer-down row gets an entry only when it also holds normal transfers
                    // and the last entry is not already this row, which is the case when the
                    // search has just appended it as a completion row. A row with only down
                    // transfers gets no entry of its own here.
                    if ((((actTransferMask & TransferMask.TransferFrontToRear) != 0) || ((actTransferMask & TransferMask.TransferRearToFront) != 0))
                        && (rowRangeCollisions.Any() == false || rowRangeCollisions.Last().row != row))
                    {
                        RowRangeCollision rrc = new RowRangeCollision(row, false, false);
                        rowRangeCollisions.Add(rrc);
                    }
                }
                else
                {
                    // Rows without aux transfers, including rows with no transfer at all, get an
                    // empty entry so that ChangeTransferSequence can match rows and entries in
                    // order.
                    RowRangeCollision rrc = new RowRangeCollision(row, false, false);
                    rowRangeCollisions.Add(rrc);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the ColumnIndex of the first column flagged as the needle bed center, or -1 when
        /// none is flagged.
        /// </summary>
        private int GetNeedleBedCenter()
        {
            var center = -1;

            var cols = State.Columns;

            foreach (var col in cols)
            {
                if (col.IsNeedleBedCenter)
                {
                    center = col.ColumnIndex;
                    break;
                }
            }

            return center;
        }

        /// <summary>
        /// Builds the mask from which action IDs occur anywhere on the row's front and rear bed,
        /// not per needle, and caches it. Example: a row with 64 somewhere on the front bed and 66
        /// somewhere on the rear bed gets TransferFrontToRear | TransferDownAuxFrontToRear.
        /// </summary>
        private TransferMask GetTransferMask(uint actRowId)
        {
            // FirstOrDefault returns the default tuple (0, Undefined) on a miss.
            var rowTransferMask = transferMasks.FirstOrDefault(a => a.rowId == actRowId);

            // Stored masks are never Undefined, so a cached entry is recognised even for a row id
            // of 0.
            if (rowTransferMask.rowId != 0 || rowTransferMask.rowTransferMask != 0)
            {
                return rowTransferMask.rowTransferMask;
            }

            // The row is looked up by id, not by index, so the result does not depend on where the
            // row currently sits.
            IRowData curRow = State.GetRowByUid(actRowId);
            // Sets of the distinct action IDs make each test below a single lookup, whatever the
            // number of needles.
            HashSet<NeedleActionId> needleActionIdsFront = curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToHashSet();
            HashSet<NeedleActionId> needleActionIdsRear = curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToHashSet();

            var transferMask = TransferMask.Undefined;

            // Transfer up Front To AuxRear
            if (needleActionIdsFront.Contains((NeedleActionId)65)
                || needleActionIdsFront.Contains((NeedleActionId)68))
            {
                transferMask |= TransferMask.TransferUpFrontToAuxRear;
            }

            // Transfer up Rear To AuxFront
            if (needleActionIdsRear.Contains((NeedleActionId)65)
                || needleActionIdsRear.Contains((NeedleActionId)68))
            {
                transferMask |= TransferMask.TransferUpRearToAuxFront;
            }

            // Transfer down AuxRear To Front
            if (needleActionIdsFront.Contains((NeedleActionId)66)
                || needleActionIdsFront.Contains((NeedleActionId)69))
            {
                transferMask |= TransferMask.TransferDownAuxRearToFront;
            }

            // Transfer down AuxFront To Rear
            if (needleActionIdsRear.Contains((NeedleActionId)66)
                || needleActionIdsRear.Contains((NeedleActionId)69))
            {
                transferMask |= TransferMask.TransferDownAuxFrontToRear;
            }

            // Transfer Front To Rear
            if (needleActionIdsFront.Contains((NeedleActionId)64)
                || needleActionIdsFront.Contains((NeedleActionId)67)
                || needleActionIdsFront.Contains((NeedleActionId)71))
            {
                transferMask |= TransferMask.TransferFrontToRear;
            }

            // Transfer Rear To Front
            if (needleActionIdsRear.Contains((NeedleActionId)64)
                || needleActionIdsRear.Contains((NeedleActionId)67)
                || needleActionIdsRear.Contains((NeedleActionId)71))
            {
                transferMask |= TransferMask.TransferRearToFront;
            }

            // A row with no transfer action gets NoTransfer, which keeps every stored mask
            // non-zero.
            if (transferMask == 0)
            {
                transferMask |= TransferMask.NoTransfer;
            }

            // Each row id is added only once, because a cached id returns early above.
            transferMasks.Add((actRowId, transferMask));

            return transferMask;
        }

        /// <summary>
        /// For a row with transfer up, searches the following transfer rows for where each lifted
        /// position is brought down again, records the spans of both rows in rowRangeCollisions and
        /// decides whether the transfers must be spread over more rows. Returns true only when the
        /// row that ends the search matched; nextRow is then the last row with a match, and
        /// doChangeSequence reports a collision or a gap between the two rows. On failure it
        /// records SAT_NoCompletionRowFound for each lifted position still open.
        /// </summary>
        private bool SearchNextPossibleRow(IRowData row, TransferMask actTransferMask, out IRowData nextRow, out bool doChangeSequence)
        {
            nextRow = null;

            // Matched positions in the completion row, in that row's buffer indices; they are
            // later tested for being free in every row in between.
            var arFrontForCheck = new int[State.NrOfNeedles];
            var arRearForCheck = new int[State.NrOfNeedles];

            // Aux positions of this row's transfer ups still waiting for a transfer down.
            // arFrontForUpCheck holds rear-bed needles lifted to aux front, and arRearForUpCheck
            // holds front-bed needles lifted to aux rear; matched entries are set to -1.
            var arFrontForUpCheck = new int[State.NrOfNeedles];
            var arRearForUpCheck = new int[State.NrOfNeedles];

            // Direct per-needle action arrays, indexed by needle from 0 to NrOfNeedles - 1.
            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontAct);
            row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearAct);

            var cntFrontForCheck = 0;
            var cntRearForCheck = 0;
            var cntFrontForUpCheck = 0;
            var cntRearForUpCheck = 0;
            // Latest aux position seen on each side; it stays -1 until the first transfer up on
            // that side, and the single-position collision test treats -1 as no collision.
            var rowIndForUpCheckFront = -1;
            var rowIndForUpCheckRear = -1;
            var isCollisionTransferBlock = false;
            var isCollisionTransferBlockNormalAndAux = false;

            var rackingRearAct = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            var rackingRearAdditionalFrontAct = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
            var rackingRearAdditionalRearAct = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);

            // Offsets from a needle index to its aux position. Example: rear racking 3 and
            // additional front racking 1 give rackingRearRange 2, so rear needle 10 maps to
            // aux-front position 12; additional rear racking 2 gives rackingAuxRange -2, so front
            // needle 10 maps to aux-rear position 8.
            var rackingRearRange = rackingRearAct.Value.GetValueOrDefault() - rackingRearAdditionalFrontAct.Value.GetValueOrDefault();
            var rackingAuxRange = -rackingRearAdditionalRearAct.Value.GetValueOrDefault();

            doChangeSequence = false;

            // Collects every transfer-up position of this row and checks whether its aux-front and
            // aux-rear blocks collide with each other.
            for (int indexNeedle = 0; indexNeedle < State.NrOfNeedles; ++indexNeedle)
            {
                if (naRearAct[indexNeedle] == (NeedleActionId)65
                    || naRearAct[indexNeedle] == (NeedleActionId)68)
                {
                    // The stored value is the aux position and can fall below 0 with a negative
                    // offset; such values are skipped later, like matched ones.
                    arFrontForUpCheck[cntFrontForUpCheck] = indexNeedle + rackingRearRange;
                    ++cntFrontForUpCheck;

                    rowIndForUpCheckFront = indexNeedle + rackingRearRange;

                    // After the first collision the remaining needles are only collected, not
                    // tested again.
                    if (isCollisionTransferBlock == false)
                    {
                        // Compares the latest aux-front position with the latest aux-rear
                        // position, each with its additional racking, so every new transfer up is
                        // tested against the last one seen on the other side.
                        if (this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.AuxFront, rowIndForUpCheckFront, rackingRearAdditionalFrontAct.Value.GetValueOrDefault(), IControlDataEnums.NeedleBed.AuxRear, rowIndForUpCheckRear, rackingRearAdditionalRearAct.Value.GetValueOrDefault()))
                        {
                            isCollisionTransferBlock = true;
                            doChangeSequence = true;
                        }
                    }
                }

                if (naFrontAct[indexNeedle] == (NeedleActionId)65
                    || naFrontAct[indexNeedle] == (NeedleActionId)68)
                {
                    // Front-bed transfer ups land on aux rear, so they are shifted by
                    // rackingAuxRange instead.
                    arRearForUpCheck[cntRearForUpCheck] = indexNeedle + rackingAuxRange;
                    ++cntRearForUpCheck;

                    rowIndForUpCheckRear = indexNeedle + rackingAuxRange;

                    if (isCollisionTransferBlock == false)
                    {
                        if (this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.AuxFront, rowIndForUpCheckFront, rackingRearAdditionalFrontAct.Value.GetValueOrDefault(), IControlDataEnums.NeedleBed.AuxRear, rowIndForUpCheckRear, rackingRearAdditionalRearAct.Value.GetValueOrDefault()))
                        {
                            isCollisionTransferBlock = true;
                            doChangeSequence = true;
                        }
                    }
                }
            }

            // The row's own entry is added before any completion row, so the pair built below is
            // (this row, completion row); IsCollisionAux carries the block collision found above.
            var rrc = new RowRangeCollision(row, false, isCollisionTransferBlock);
            rowRangeCollisions.Add(rrc);

            // True until the first completion row is found, so the first match reuses the entry
            // above instead of adding another entry for this row.
            var isCollisionTransfer = true;

            // The up row's normal transfers are collected only when it lifts at least one needle;
            // their spans go to the row's entry, which is Last at this point.
            if (0 < cntFrontForUpCheck || 0 < cntRearForUpCheck)
            {
                if (((actTransferMask & TransferMask.TransferFrontToRear) != 0) || ((actTransferMask & TransferMask.TransferRearToFront) != 0))
                {
                    // Normal transfers in both directions in the same row always require a change.
                    if ((actTransferMask & TransferMask.TransferFrontToRear) != 0 && (actTransferMask & TransferMask.TransferRearToFront) != 0)
                    {
                        doChangeSequence = true;
                    }

                    PhxSpan<int> spanCollisionFront = PhxSpan<int>.Empty;
                    PhxSpan<int> spanCollisionRear = PhxSpan<int>.Empty;

                    // Builds runs of consecutive needles with action 64 or 67; 71 counts for the
                    // mask but not for the spans. Example: needles 4, 5, 6 and 9 give span (4, 3),
                    // stored when needle 9 breaks the run, and span (9, 1), stored after the loop.
                    for (int indexNeedle = 0; indexNeedle < State.NrOfNeedles; ++indexNeedle)
                    {
                        if (naFrontAct[indexNeedle] == (NeedleActionId)64
                            || naFrontAct[indexNeedle] == (NeedleActionId)67)
                        {
                            // Empty marks that no run is open yet on this bed.
                            if (spanCollisionFront == PhxSpan<int>.Empty)
                            {
                                spanCollisionFront = new PhxSpan<int>(indexNeedle, 1);
                            }
                            else
                            {
                                if ((spanCollisionFront.Start + spanCollisionFront.Count) == indexNeedle)
                                {
                                    ++spanCollisionFront.Count;
                                }
                                else
                                {
                                    rowRangeCollisions.Last().FrontSpans.Add(spanCollisionFront);

                                    spanCollisionFront = new PhxSpan<int>(indexNeedle, 1);
                                }
                            }
                        }

                        if (naRearAct[indexNeedle] == (NeedleActionId)64
                            || naRearAct[indexNeedle] == (NeedleActionId)67)
                        {
                            if (spanCollisionRear == PhxSpan<int>.Empty)
                            {
                                spanCollisionRear = new PhxSpan<int>(indexNeedle, 1);
                            }
                            else
                            {
                                if ((spanCollisionRear.Start + spanCollisionRear.Count) == indexNeedle)
                                {
                                    ++spanCollisionRear.Count;
                                }
                                else
                                {
                                    rowRangeCollisions.Last().RearSpans.Add(spanCollisionRear);

                                    spanCollisionRear = new PhxSpan<int>(indexNeedle, 1);
                                }
                            }
                        }
                    }

                    // The run still open after the last needle is stored here, otherwise it would
                    // be lost.
                    if (spanCollisionFront != PhxSpan<int>.Empty)
                    {
                        rowRangeCollisions.Last().FrontSpans.Add(spanCollisionFront);
                    }

                    if (spanCollisionRear != PhxSpan<int>.Empty)
                    {
                        rowRangeCollisions.Last().RearSpans.Add(spanCollisionRear);
                    }
                }
            }

            #region row search

            // The search goes down the rows until every lifted position is matched, a row that is
            // neither a transfer row nor empty is reached, or a down transfer without an up
            // transfer is found.
            var isFoundNextRow = false;

            var indexRowFound = -1;

            var cntRowCheckedFront = 0;
            var cntRowCheckedRear = 0;
            var isDownUpMessage = false;

            for (int indexRow = row.RowIndex + 1; indexRow < State.NrOfRows; ++indexRow)
            {
                // Counters and isFoundNextRow are reset for each row, so after the loop they
                // describe only the row that ended the search. A search that stops at a
                // non-transfer row therefore counts as not found even if earlier rows matched.
                cntRowCheckedFront = 0;
                cntRowCheckedRear = 0;

                isFoundNextRow = false;

                var actRow = State.GetRowByIndex(indexRow);
                // Rows that are neither transfer rows nor empty end the search before any of their
                // needles are read.
                if (!actRow.IsTransferRow && !actRow.IsEmptyOrNANotRow)
                {
                    break;
                }
                var rackingRearInd = actRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                var rackingRearAdditionalFrontInd = actRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                var rackingRearAdditionalRearInd = actRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);

                // Same offsets as above, taken from the candidate row, because each row has its
                // own racking.
                var rackingRearRangeInd = rackingRearInd.Value.GetValueOrDefault() - rackingRearAdditionalFrontInd.Value.GetValueOrDefault();
                var rackingAuxRangeInd = -rackingRearAdditionalRearInd.Value.GetValueOrDefault();

                // check down transfer
                actRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontNextRow);
                actRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearNextRow);

                // Checks every down transfer on the candidate's rear bed. The loop index is an
                // aux-front position, and each array is read at that position shifted back by its
                // own row's rackingRearRange; a down transfer is accepted if this row or an
                // earlier transfer row lifts that position.
                for (int indexNeedle = 0; indexNeedle < State.NrOfNeedles; ++indexNeedle)
                {
                    // 0 stands for no action wherever the shifted index falls outside the needle
                    // range.
                    NeedleActionId naRearActOld = 0;
                    NeedleActionId naRearNextRowOld = 0;

                    if (indexNeedle - rackingRearRange >= 0 && indexNeedle - rackingRearRange < State.NrOfNeedles)
                    {
                        naRearActOld = naRearAct[indexNeedle - rackingRearRange];
                    }
                    if (indexNeedle - rackingRearRangeInd >= 0 && indexNeedle - rackingRearRangeInd < State.NrOfNeedles)
                    {
                        naRearNextRowOld = naRearNextRow[indexNeedle - rackingRearRangeInd];
                    }

                    if (naRearNextRowOld == (NeedleActionId)66
                        || naRearNextRowOld == (NeedleActionId)69)
                    {
                        // Anschließend darf keine Hochhub-Transferposition folgen!
                        switch (naRearActOld)
                        {
                            // continue here continues the needle loop, not the switch, so a
                            // position lifted by this row is accepted without the backward search.
                            case (NeedleActionId)65:
                                continue;
                            case (NeedleActionId)68:
                                continue;
                        }

                        var valFollowHighOrLowTransfer = false;
                        // Looks back from the row above the candidate, through this row and
                        // earlier ones, for a transfer up at the same aux position; the walk stops
                        // at the first row that is neither a transfer row nor empty.
                        for (int indexRowInner = indexRow - 1; indexRowInner >= 0; --indexRowInner)
                        {
                            var curRow = State.GetRowByIndex(indexRowInner);
                            if (!curRow.IsTransferRow && !curRow.IsEmptyOrNANotRow)
                            {
                                break;
                            }
                            var rackingRearOld = curRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                            var rackingRearAdditionalFront = curRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                            // Each earlier row is read through its own racking so that the same
                            // aux position is compared.
                            var rackingRearRangeOld = rackingRearOld.Value.GetValueOrDefault() - rackingRearAdditionalFront.Value.GetValueOrDefault();

                            curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naOldRearRow);

                            var naRearOld = (NeedleActionId)0;

                            if (indexNeedle - rackingRearRangeOld >= 0 && indexNeedle - rackingRearRangeOld < State.NrOfNeedles)
                            {
                                naRearOld = naOldRearRow[indexNeedle - rackingRearRangeOld];
                            }

                            if (naRearOld == (NeedleActionId)65
                                || naRearOld == (NeedleActionId)68)
                            {
                                valFollowHighOrLowTransfer = true;
                                break;
                            }
                        }

                        // No transfer up was found: the candidate's needle, in its buffer index,
                        // is recorded under SAT_TransferDownWithoutTransferUp and the search ends
                        // after this row.
                        if (!valFollowHighOrLowTransfer)
                        {
                            var searchQuery = this.searchSyntaxGenerator.SearchPointByIndex(indexNeedle - rackingRearRangeInd, actRow.RowIndex);
                            if (satErrorMessages.ContainsKey(ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp) == false)
                            {
                                Position<uint> positionsAtIndex = this.State.GetPositionIdsAtIndex(indexNeedle - rackingRearRangeInd, actRow.RowIndex);
                                this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp] =
                                    new SAT_TransferDownWithoutTransferUpMessage(this.State, searchQuery, positionsAtIndex);
                            }
                            else
                            {
                                this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp].SelectionQueries.Add(searchQuery);
                            }
                            isDownUpMessage = true;
                        }
                    }
                }

                // Same check for down transfers on the candidate's front bed, using the additional
                // rear racking offsets that map front-bed needles to aux-rear positions.
                for (int indexNeedle = 0; indexNeedle < State.NrOfNeedles; ++indexNeedle)
                {
                    NeedleActionId naFrontActOld = 0;
                    NeedleActionId naRearRowNext = 0;

                    if (indexNeedle - rackingAuxRange >= 0 && indexNeedle - rackingAuxRange < State.NrOfNeedles)
                    {
                        naFrontActOld = naFrontAct[indexNeedle - rackingAuxRange];
                    }
                    if (indexNeedle - rackingAuxRangeInd >= 0 && indexNeedle - rackingAuxRangeInd < State.NrOfNeedles)
                        naRearRowNext = naFrontNextRow[indexNeedle - rackingAuxRangeInd];

                    if (naRearRowNext == (NeedleActionId)66
                        || naRearRowNext == (NeedleActionId)69)
                    {
                        // Anschließend darf keine Hochhub-Transferposition folgen!
                        switch (naFrontActOld)
                        {
                            case (NeedleActionId)65:
                                continue;
                            case (NeedleActionId)68:
                                continue;
                        }

                        var valFollowHighOrLowTransfer = false;
                        for (int indexRowInner = indexRow - 1; indexRowInner >= 0; --indexRowInner)
                        {
                            var curRow = State.GetRowByIndex(indexRowInner);
                            if (!curRow.IsTransferRow && !curRow.IsEmptyOrNANotRow)
                            {
                                break;
                            }
                            var rackingRearAdditionalFrontOld = curRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);
                            // The earlier row's offset is the negated additional rear racking,
                            // matching rackingAuxRange.
                            var rackingAuxRangeOld = -rackingRearAdditionalFrontOld.Value.GetValueOrDefault();

                            curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontRowOld);

                            var naFrontOld = (NeedleActionId)0;

                            if (indexNeedle - rackingAuxRangeOld >= 0 && indexNeedle - rackingAuxRangeOld < State.NrOfNeedles)
                            {
                                naFrontOld = naFrontRowOld[indexNeedle - rackingAuxRangeOld];
                            }

                            if (naFrontOld == (NeedleActionId)65
                                || naFrontOld == (NeedleActionId)68)
                            {
                                valFollowHighOrLowTransfer = true;
                                break;
                            }
                        }

                        if (!valFollowHighOrLowTransfer)
                        {
                            var searchQuery = this.searchSyntaxGenerator.SearchPointByIndex(indexNeedle - rackingAuxRangeInd, actRow.RowIndex);
                            if (this.satErrorMessages.ContainsKey(ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp) == false)
                            {
                                Position<uint> positionsAtIndex = this.State.GetPositionIdsAtIndex(indexNeedle - rackingAuxRangeInd, actRow.RowIndex);
                                this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp] =
                                    new SAT_TransferDownWithoutTransferUpMessage(this.State, searchQuery, positionsAtIndex);
                            }
                            else
                            {
                                this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp].SelectionQueries.Add(searchQuery);
                            }
                            isDownUpMessage = true;
                        }
                    }
                }

                // Runs of aux positions matched in this candidate row; each closed run is added to
                // both entries of the current pair.
                var spanCollisionFront = PhxSpan<int>.Empty;
                var spanCollisionRear = PhxSpan<int>.Empty;

                // Tries every open aux-front position against a down transfer on the candidate's
                // rear bed at that position shifted back by the candidate's offset. Example: open
                // position 12 with rackingRearRangeInd 2 looks at rear needle 10.
                for (int indexPosFor = 0; indexPosFor < cntFrontForUpCheck; ++indexPosFor)
                {
                    var indexPos = arFrontForUpCheck[indexPosFor];

                    // Negative values are positions already matched, set to -1, or positions
                    // shifted below the first needle; both are skipped.
                    if (0 <= indexPos)
                    {
                        NeedleActionId naRearActOld = 0;

                        // A shift outside the needles reads as no action, so such a position stays
                        // open.
                        if (indexPos - rackingRearRangeInd >= 0 && indexPos - rackingRearRangeInd < State.NrOfNeedles)
                        {
                            naRearActOld = naRearNextRow[indexPos - rackingRearRangeInd];
                        }

                        if (naRearActOld == (NeedleActionId)66
                            || naRearActOld == (NeedleActionId)69)
                        {
                            ++cntRowCheckedFront;
                            // Marking the position as matched keeps it out of later candidate
                            // rows, out of the continue test and out of the not-found messages.
                            arFrontForUpCheck[indexPosFor] = -1;

                            isFoundNextRow = true;

                            // Save the rear positions to check if there are collisions
                            arRearForCheck[cntRearForCheck] = indexPos - rackingRearRangeInd;
                            // These indices are what the rows between the two are tested against
                            // after the search.
                            ++cntRearForCheck;

                            // The first match in a new candidate row opens a new pair: if an
                            // earlier row already matched, another entry for this row is added
                            // first, then the candidate's entry, so the current pair is always at
                            // Count - 2 and Count - 1.
                            if (indexRow != indexRowFound)
                            {
                                if (isCollisionTransfer == false)
                                {
                                    var rrcSav = new RowRangeCollision(row, false, false);
                                    rowRangeCollisions.Add(rrcSav);
                                }

                                rrc = new RowRangeCollision(actRow, false, false);
                                rowRangeCollisions.Add(rrc);

                                isCollisionTransfer = false;

                                indexRowFound = indexRow;
                            }

                            if (spanCollisionFront == PhxSpan<int>.Empty)
                            {
                                spanCollisionFront = new PhxSpan<int>(indexPos, 1);
                            }
                            else
                            {
                                if (spanCollisionFront.Start + spanCollisionFront.Count == indexPos)
                                {
                                    ++spanCollisionFront.Count;
                                }
                                else
                                {
                                    // A closed run is stored on both entries of the pair, and the
                                    // row entry gets its own copy.
                                    rowRangeCollisions[rowRangeCollisions.Count - 2].AuxFrontSpans.Add(new PhxSpan<int>(spanCollisionFront.Start, spanCollisionFront.Count));
                                    rowRangeCollisions[rowRangeCollisions.Count - 1].AuxFrontSpans.Add(spanCollisionFront);

                                    spanCollisionFront = new PhxSpan<int>(indexPos, 1);
                                }
                            }
                        }
                    }
                }

                // Same matching for the aux-rear positions against down transfers on the
                // candidate's front bed; these matches feed arFrontForCheck and the AuxRearSpans.
                for (int indexPosRowFor = 0; indexPosRowFor < cntRearForUpCheck; ++indexPosRowFor)
                {
                    var indexPosRow = arRearForUpCheck[indexPosRowFor];

                    if (0 <= indexPosRow)
                    {
                        NeedleActionId naFrontRowOld = 0;

                        if (indexPosRow - rackingAuxRangeInd >= 0 && indexPosRow - rackingAuxRangeInd < State.NrOfNeedles)
                        {
                            naFrontRowOld = naFrontNextRow[indexPosRow - rackingAuxRangeInd];
                        }

                        if (naFrontRowOld == (NeedleActionId)66
                            || naFrontRowOld == (NeedleActionId)69)
                        {
                            ++cntRowCheckedRear;
                            arRearForUpCheck[indexPosRowFor] = -1;

                            isFoundNextRow = true;

                            // Save the front positions to check if there are collisions
                            arFrontForCheck[cntFrontForCheck] = indexPosRow - rackingAuxRangeInd;
                            ++cntFrontForCheck;

                            if (indexRow != indexRowFound)
                            {
                                if (isCollisionTransfer == false)
                                {
                                    var rrcSav = new RowRangeCollision(row, false, false);
                                    rowRangeCollisions.Add(rrcSav);
                                }

                                rrc = new RowRangeCollision(actRow, false, false);
                                rowRangeCollisions.Add(rrc);

                                isCollisionTransfer = false;

                                indexRowFound = indexRow;
                            }

                            if (spanCollisionRear == PhxSpan<int>.Empty)
                            {
                                spanCollisionRear = new PhxSpan<int>(indexPosRow, 1);
                            }
                            else
                            {
                                if ((spanCollisionRear.Start + spanCollisionRear.Count) == indexPosRow)
                                {
                                    ++spanCollisionRear.Count;
                                }
                                else
                                {
                                    rowRangeCollisions[rowRangeCollisions.Count - 2].AuxRearSpans.Add(new PhxSpan<int>(spanCollisionRear.Start, spanCollisionRear.Count));
                                    rowRangeCollisions[rowRangeCollisions.Count - 1].AuxRearSpans.Add(spanCollisionRear);

                                    spanCollisionRear = new PhxSpan<int>(indexPosRow, 1);
                                }
                            }
                        }
                    }
                }

                // A down transfer without an up transfer ends the search before this row's open
                // runs are stored.
                if (isDownUpMessage)
                {
                    break;
                }

                // Stores the runs still open after this candidate row on both entries of the pair.
                if (spanCollisionFront != PhxSpan<int>.Empty)
                {
                    rowRangeCollisions[rowRangeCollisions.Count - 2].AuxFrontSpans.Add(new PhxSpan<int>(spanCollisionFront.Start, spanCollisionFront.Count));
                    rowRangeCollisions[rowRangeCollisions.Count - 1].AuxFrontSpans.Add(spanCollisionFront);
                }

                if (spanCollisionRear != PhxSpan<int>.Empty)
                {
                    rowRangeCollisions[rowRangeCollisions.Count - 2].AuxRearSpans.Add(new PhxSpan<int>(spanCollisionRear.Start, spanCollisionRear.Count));
                    rowRangeCollisions[rowRangeCollisions.Count - 1].AuxRearSpans.Add(spanCollisionRear);
                }

                // The search moves on to the next row only while some lifted position is still
                // unmatched.
                var doContinue = false;
                for (int indexPosFor = 0; indexPosFor < cntFrontForUpCheck; ++indexPosFor)
                {
                    if (-1 != arFrontForUpCheck[indexPosFor])
                    {
                        doContinue = true;
                        break;
                    }
                }

                for (int indexPosRowFor = 0; indexPosRowFor < cntRearForUpCheck; ++indexPosRowFor)
                {
                    if (-1 != arRearForUpCheck[indexPosRowFor])
                    {
                        doContinue = true;
                        break;
                    }
                }

                if (!doContinue)
                {
                    break;
                }
            }
            #endregion row search

            // Reused below as the flag for a blocked needle in the rows between the two.
            isDownUpMessage = false;

            if (isFoundNextRow)
            {
                // indexRowFound is the last row where a match was made, which here is the row that
                // ended the search.
                var iFound = indexRowFound;
                nextRow = State.GetRowByIndex(iFound);
                var rackingRearAdditionalFrontFound = nextRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                var rackingRearAdditionalRearFound = nextRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);

                TransferMask nextRowTransferMask = this.GetTransferMask(nextRow.RowId);

                // A block collision in the up row is resolved by moving the aux-rear spans into a
                // second pair. A new entry for this row takes the aux-rear spans of the pair's row
                // entry, then three from the end, and a new entry for the completion row does the
                // same with the completion entry. ChangeTransferSequence then handles the
                // aux-front and aux-rear parts as separate steps.
                if (isCollisionTransferBlock)
                {
                    rrc = new RowRangeCollision(row, false, false);
                    rowRangeCollisions.Add(rrc);

                    for (int i = 0; i < rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Count; i++)
                    {
                        var spn = new PhxSpan<int>(rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Start, rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Count);
                        rowRangeCollisions.Last().AuxRearSpans.Add(spn);
                    }

                    rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Clear();

                    rrc = new RowRangeCollision(nextRow, false, false);
                    rowRangeCollisions.Add(rrc);

                    for (int i = 0; i < rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Count; i++)
                    {
                        var spn = new PhxSpan<int>(rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Start, rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Count);
                        rowRangeCollisions.Last().AuxRearSpans.Add(spn);
                    }

                    rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Clear();
                }
                else if (0 < cntRowCheckedFront && 0 < cntRowCheckedRear)
                {
                    var spansAuxFront = rowRangeCollisions.Last().AuxFrontSpans;
                    var spansAuxRear = rowRangeCollisions.Last().AuxRearSpans;

                    if (this.IsCollisionTransferBlock(
                            IControlDataEnums.NeedleBed.AuxFront,
                            spansAuxFront,
                            rackingRearAdditionalFrontFound.Value.GetValueOrDefault(),
                            IControlDataEnums.NeedleBed.AuxRear,
                            spansAuxRear,
                            rackingRearAdditionalRearFound.Value.GetValueOrDefault()))
                    {
                        isCollisionTransferBlockNormalAndAux = true;
                        doChangeSequence = true;
                    }

                    // On collision both entries of the existing pair are marked IsCollisionAux,
                    // and the aux-rear spans are moved into a second pair in the same way as
                    // above, also marked IsCollisionAux.
                    if (isCollisionTransferBlockNormalAndAux)
                    {
                        rowRangeCollisions[rowRangeCollisions.Count - 2].IsCollisionAux = true;
                        rowRangeCollisions[rowRangeCollisions.Count - 1].IsCollisionAux = true;

                        rrc = new RowRangeCollision(row, false, true);
                        rowRangeCollisions.Add(rrc);

                        for (int i = 0; i < rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Count; i++)
                        {
                            var spn = new PhxSpan<int>(rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Start, rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Count);
                            rowRangeCollisions.Last().AuxRearSpans.Add(spn);
                        }

                        rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Clear();

                        rrc = new RowRangeCollision(nextRow, false, true);
                        rowRangeCollisions.Add(rrc);

                        for (int i = 0; i < rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Count; i++)
                        {
                            var spn = new PhxSpan<int>(rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Start, rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans[i].Count);
                            rowRangeCollisions.Last().AuxRearSpans.Add(spn);
                        }

                        rowRangeCollisions[rowRangeCollisions.Count - 3].AuxRearSpans.Clear();
                    }
                }

                // A completion row that brings down both aux sides and also does normal transfers
                // in both directions needs a change.
                if ((((nextRowTransferMask & TransferMask.TransferFrontToRear) != 0) || ((nextRowTransferMask & TransferMask.TransferRearToFront) != 0))
                    && 0 < cntRowCheckedFront && 0 < cntRowCheckedRear)
                {
                    if ((((nextRowTransferMask & TransferMask.TransferFrontToRear) != 0) && ((nextRowTransferMask & TransferMask.TransferRearToFront) != 0)))
                    {
                        doChangeSequence = true;
                    }
                }

                // The completion row's normal transfer runs go to the last entry, which is the
                // completion row's entry of the last pair added.
                if (((nextRowTransferMask & TransferMask.TransferFrontToRear) != 0) || ((nextRowTransferMask & TransferMask.TransferRearToFront) != 0))
                {
                    nextRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontFound);
                    nextRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearFound);

                    PhxSpan<int> spanCollisionFront = PhxSpan<int>.Empty;
                    PhxSpan<int> spanCollisionRear = PhxSpan<int>.Empty;

                    for (int i = 0; i < State.NrOfNeedles; ++i)
                    {
                        NeedleActionId naFround = naFrontFound[i];

                        if (naFround == (NeedleActionId)64
                            || naFround == (NeedleActionId)67)
                        {
                            if (spanCollisionFront == PhxSpan<int>.Empty)
                            {
                                spanCollisionFront = new PhxSpan<int>(i, 1);
                            }
                            else
                            {
                                if ((spanCollisionFront.Start + spanCollisionFront.Count) == i)
                                {
                                    ++spanCollisionFront.Count;
                                }
                                else
                                {
                                    rowRangeCollisions.Last().FrontSpans.Add(spanCollisionFront);

                                    spanCollisionFront = new PhxSpan<int>(i, 1);
                                }
                            }
                        }

                        NeedleActionId naRound = naRearFound[i];

                        if (naRound == (NeedleActionId)64
                            || naRound == (NeedleActionId)67)
                        {
                            if (spanCollisionRear == PhxSpan<int>.Empty)
                            {
                                spanCollisionRear = new PhxSpan<int>(i, 1);
                            }
                            else
                            {
                                if ((spanCollisionRear.Start + spanCollisionRear.Count) == i)
                                {
                                    ++spanCollisionRear.Count;
                                }
                                else
                                {
                                    rowRangeCollisions.Last().RearSpans.Add(spanCollisionRear);

                                    spanCollisionRear = new PhxSpan<int>(i, 1);
                                }
                            }
                        }
                    }

                    if (spanCollisionFront != PhxSpan<int>.Empty)
                    {
                        rowRangeCollisions.Last().FrontSpans.Add(spanCollisionFront);
                    }

                    if (spanCollisionRear != PhxSpan<int>.Empty)
                    {
                        rowRangeCollisions.Last().RearSpans.Add(spanCollisionRear);
                    }
                }

                // Every row between the up row and the completion row must leave the matched
                // needles and the completion entry's normal spans free, apart from down transfers;
                // the needles are read at the completion row's indices without any racking shift.
                for (int indexRow = row.RowIndex + 1; indexRow < nextRow.RowIndex; ++indexRow)
                {
                    var curRow = State.GetRowByIndex(indexRow);

                    // check if needles are free between content Rows
                    curRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontOuter);
                    curRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearOuter);

                    // A blocked matched position makes the search count as not found.
                    for (int indexPos = 0; indexPos < cntFrontForCheck; ++indexPos)
                    {
                        // The matched positions themselves are tested here.
                        if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naFrontOuter[arFrontForCheck[indexPos]]) == false
                            && naFrontOuter[arFrontForCheck[indexPos]] != (NeedleActionId)66
                            && naFrontOuter[arFrontForCheck[indexPos]] != (NeedleActionId)69)
                        {
                            isDownUpMessage = true;
                            isFoundNextRow = false;
                            break;
                        }
                    }

                    // The break above leaves only the front loop, so the rear positions are still
                    // checked.
                    for (int indexPos = 0; indexPos < cntRearForCheck; ++indexPos)
                    {
                        if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naRearOuter[arRearForCheck[indexPos]]) == false
                            && naRearOuter[arRearForCheck[indexPos]] != (NeedleActionId)66
                            && naRearOuter[arRearForCheck[indexPos]] != (NeedleActionId)69)
                        {
                            isDownUpMessage = true;
                            isFoundNextRow = false;
                            break;
                        }
                    }

                    // A blocked needle in the normal spans does not undo the match; it only drops
                    // those spans from the completion entry below.
                    if (!isDownUpMessage)
                    {
                        for (int indexPos = 0; indexPos < rowRangeCollisions.Last().FrontSpans.Count; indexPos++)
                        {
                            int posFrom = rowRangeCollisions.Last().FrontSpans[indexPos].Start;
                            int posTo = rowRangeCollisions.Last().FrontSpans[indexPos].Start + rowRangeCollisions.Last().FrontSpans[indexPos].Count;

                            for (int iCheckPos = posFrom; iCheckPos < posTo; ++iCheckPos)
                            {
                                if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naFrontOuter[iCheckPos]) == false
                                    && naFrontOuter[iCheckPos] != (NeedleActionId)66
                                    && naFrontOuter[iCheckPos] != (NeedleActionId)69)
                                {
                                    isDownUpMessage = true;
                                    break;
                                }
                            }
                            if (isDownUpMessage)
                            {
                                break;
                            }
                        }
                    }

                    if (!isDownUpMessage)
                    {
                        for (int indexPos = 0; indexPos < rowRangeCollisions.Last().RearSpans.Count; indexPos++)
                        {
                            int posFrom = rowRangeCollisions.Last().RearSpans[indexPos].Start;
                            int posTo = rowRangeCollisions.Last().RearSpans[indexPos].Start + rowRangeCollisions.Last().RearSpans[indexPos].Count;

                            for (long iCheckPos = posFrom; iCheckPos < posTo; ++iCheckPos)
                            {
                                if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naRearOuter[iCheckPos]) == false
                                    && naRearOuter[iCheckPos] != (NeedleActionId)66
                                    && naRearOuter[iCheckPos] != (NeedleActionId)69)
                                {
                                    isDownUpMessage = true;
                                    break;
                                }
                            }
                            if (isDownUpMessage)
                            {
                                break;
                            }
                        }
                    }

                    // On any block the completion entry's normal spans are cleared and the
                    // remaining rows in between are not checked.
                    if (isDownUpMessage)
                    {
                        rowRangeCollisions.Last().FrontSpans.Clear();
                        rowRangeCollisions.Last().RearSpans.Clear();
                        break;
                    }
                }
            }

            // Reset so that from here the flag tracks collisions between normal and aux spans.
            isCollisionTransferBlockNormalAndAux = false;

            if (isFoundNextRow)
            {
                // Only done when the up row also does normal transfers.
                if (((actTransferMask & TransferMask.TransferFrontToRear) != 0) || ((actTransferMask & TransferMask.TransferRearToFront) != 0))
                {
                    // Only the last four entries are searched for this row's entry, and the first
                    // one found is used; Math.Max keeps the start at 0 when fewer entries exist.
                    for (int indexRange = Math.Max(0, rowRangeCollisions.Count - 4); indexRange < rowRangeCollisions.Count; indexRange++)
                    {
                        if (rowRangeCollisions[indexRange].row == row)
                        {
                            List<PhxSpan<int>> spansFront = rowRangeCollisions[indexRange].FrontSpans;
                            List<PhxSpan<int>> spansRear = rowRangeCollisions[indexRange].RearSpans;
                            List<PhxSpan<int>> spansAuxFront = rowRangeCollisions[indexRange].AuxFrontSpans;
                            List<PhxSpan<int>> spansAuxRear = rowRangeCollisions[indexRange].AuxRearSpans;

                            // Normal spans are tested against aux spans in a fixed order: front
                            // with aux front, front with aux rear, then rear with aux front; the
                            // first hit marks the entry and skips the rest. Front needles use
                            // racking 0, rear needles the rear racking, and the aux beds their
                            // additional racking.
                            if (isCollisionTransferBlockNormalAndAux == false
                                && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Front, spansFront, 0, IControlDataEnums.NeedleBed.AuxFront, spansAuxFront, rackingRearAdditionalFrontAct.Value.GetValueOrDefault()))
                            {
                                isCollisionTransferBlockNormalAndAux = true;
                                rowRangeCollisions[indexRange].IsCollisionNormalAndAux = true;
                                doChangeSequence = true;
                            }

                            if (isCollisionTransferBlockNormalAndAux == false
                                && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Front, spansFront, 0, IControlDataEnums.NeedleBed.AuxRear, spansAuxRear, rackingRearAdditionalRearAct.Value.GetValueOrDefault()))
                            {
                                isCollisionTransferBlockNormalAndAux = true;
                                rowRangeCollisions[indexRange].IsCollisionNormalAndAux = true;
                                doChangeSequence = true;
                            }

                            if (isCollisionTransferBlockNormalAndAux == false
                                && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Rear, spansRear, rackingRearAct.Value.GetValueOrDefault(), IControlDataEnums.NeedleBed.AuxFront, spansAuxFront, rackingRearAdditionalFrontAct.Value.GetValueOrDefault()))
                            {
                                isCollisionTransferBlockNormalAndAux = true;
                                rowRangeCollisions[indexRange].IsCollisionNormalAndAux = true;
                                doChangeSequence = true;
                            }

                            if (isCollisionTransferBlockNormalAndAux)
                            {
                                break;
                            }

                            // Reached only when none of the three tests above hit; a hit here
                            // marks the entry without setting the flag.
                            if (this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Rear, spansRear, rackingRearAct.Value.GetValueOrDefault(), IControlDataEnums.NeedleBed.AuxRear, spansAuxRear, rackingRearAdditionalRearAct.Value.GetValueOrDefault()))
                            {
                                rowRangeCollisions[indexRange].IsCollisionNormalAndAux = true;
                                doChangeSequence = true;
                            }

                            // Only the first matching entry for this row is tested.
                            break;
                        }
                    }

                    // Reset so the completion row's tests start independently of the up row's
                    // result.
                    isCollisionTransferBlockNormalAndAux = false;

                    // The completion row's entry is tested the same way, with the completion row's
                    // own rackings, provided it is the last entry.
                    var numRangeCollision = rowRangeCollisions.Count - 1;
                    if (rowRangeCollisions[numRangeCollision].row == nextRow)
                    {
                        var rackingRear = nextRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        var rackingRearAdditionalFront = nextRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                        var rackingRearAdditionalRear = nextRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);

                        List<PhxSpan<int>> spansFront = rowRangeCollisions[numRangeCollision].FrontSpans;
                        List<PhxSpan<int>> spansRear = rowRangeCollisions[numRangeCollision].RearSpans;
                        List<PhxSpan<int>> spansAuxFront = rowRangeCollisions[numRangeCollision].AuxFrontSpans;
                        List<PhxSpan<int>> spansAuxRear = rowRangeCollisions[numRangeCollision].AuxRearSpans;

                        // Here all four tests are chained by the flag, so once one hits, the ones
                        // after it are skipped, including the rear-with-aux-rear test.
                        if (isCollisionTransferBlockNormalAndAux == false
                            && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Front, spansFront, 0, IControlDataEnums.NeedleBed.AuxFront, spansAuxFront, rackingRearAdditionalFront.Value.GetValueOrDefault()))
                        {
                            isCollisionTransferBlockNormalAndAux = true;
                            rowRangeCollisions[numRangeCollision].IsCollisionNormalAndAux = true;
                            doChangeSequence = true;
                        }

                        if (isCollisionTransferBlockNormalAndAux == false
                            && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Front, spansFront, 0, IControlDataEnums.NeedleBed.AuxRear, spansAuxRear, rackingRearAdditionalRear.Value.GetValueOrDefault()))
                        {
                            isCollisionTransferBlockNormalAndAux = true;
                            rowRangeCollisions[numRangeCollision].IsCollisionNormalAndAux = true;
                            doChangeSequence = true;
                        }

                        if (isCollisionTransferBlockNormalAndAux == false
                            && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Rear, spansRear, rackingRear.Value.GetValueOrDefault(), IControlDataEnums.NeedleBed.AuxFront, spansAuxFront, rackingRearAdditionalFront.Value.GetValueOrDefault()))
                        {
                            isCollisionTransferBlockNormalAndAux = true;
                            rowRangeCollisions[numRangeCollision].IsCollisionNormalAndAux = true;
                            doChangeSequence = true;
                        }

                        if (isCollisionTransferBlockNormalAndAux == false
                            && this.IsCollisionTransferBlock(IControlDataEnums.NeedleBed.Rear, spansRear, rackingRear.Value.GetValueOrDefault(), IControlDataEnums.NeedleBed.AuxRear, spansAuxRear, rackingRearAdditionalRear.Value.GetValueOrDefault()))
                        {
                            rowRangeCollisions[numRangeCollision].IsCollisionNormalAndAux = true;
                            doChangeSequence = true;
                        }
                    }
                }
            }

            if (isFoundNextRow)
            {
                // Even without a collision, a completion row that is not directly below the up row
                // requires a change. Example: up row 5 and completion row 8 set doChangeSequence.
                if (!doChangeSequence && (row.RowIndex + 1) != nextRow.RowIndex)
                {
                    doChangeSequence = true;
                }
            }
            else
            {
                // not found message
                for (int indexPosFor = 0; indexPosFor < cntFrontForUpCheck; ++indexPosFor)
                {
                    var indexPos = arFrontForUpCheck[indexPosFor];

                    if (0 <= indexPos)
                    {
                        var searchQuery = this.searchSyntaxGenerator.SearchPointByIndex(indexPos - rackingRearRange, row.RowIndex);
                        if (this.satErrorMessages.ContainsKey(ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound) == false)
                        {
                            Position<uint> positionsAtIndex = this.State.GetPositionIdsAtIndex(indexPos - rackingRearRange, row.RowIndex);
                            this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound] =
                                new SAT_NoCompletionRowFoundMessage(this.State, searchQuery, positionsAtIndex);
                        }
                        else
                        {
                            this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound].SelectionQueries.Add(searchQuery);
                        }
                    }
                }

                // Same for the open aux-rear positions, using rackingAuxRange.
                for (int indexPos = 0; indexPos < cntRearForUpCheck; ++indexPos)
                {
                    var indexPos3 = arRearForUpCheck[indexPos];

                    if (0 <= indexPos3)
                    {
                        var searchQuery = this.searchSyntaxGenerator.SearchPointByIndex(indexPos3 - rackingAuxRange, row.RowIndex);
                        if (this.satErrorMessages.ContainsKey(ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound) == false)
                        {
                            Position<uint> positionsAtIndex = this.State.GetPositionIdsAtIndex(indexPos3 - rackingAuxRange, row.RowIndex);
                            this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound] =
                                new SAT_NoCompletionRowFoundMessage(this.State, searchQuery, positionsAtIndex);
                        }
                        else
                        {
                            this.satErrorMessages[ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound].SelectionQueries.Add(searchQuery);
                        }
                    }
                }
            }

            // nextRow stays set when the free-needle test cleared the flag; CheckTransfers ignores
            // nextRow and acts only on the return value.
            return isFoundNextRow;
        }

        /// <summary>
        /// Tests two span lists for any pair of facing or overlapping needles that collide under
        /// the given beds and rackings. For a span of list 2 lying to the right of a span of list
        /// 1, only span 1's end and span 2's start are tested. For spans lying to the left, only
        /// the last one is tested, with span 1's start against its end. The cursor into spanRanges2
        /// is never reset, so both lists must be in ascending order, as the needle scans build
        /// them.
        /// </summary>
        private bool IsCollisionTransferBlock(IControlDataEnums.NeedleBed needleBed1, IReadOnlyList<PhxSpan<int>> spanRanges1, int rackingValue1, IControlDataEnums.NeedleBed needleBed2, IReadOnlyList<PhxSpan<int>> spanRanges2, int rackingValue2)
        {
            var coll = false;
            // Shared cursor over spanRanges2 that only advances, so each span of list 2 is passed
            // once, except those handed on to the next span of list 1.
            int indexRow = 0;
            for (int i = 0; i < spanRanges1.Count; i++)
            {
                for (; indexRow < spanRanges2.Count; indexRow++)
                {
                    // Example: span 1 (10, 3) covers needles 10 to 12 and span 2 starts at 15, so
                    // needles 12 and 15 are compared.
                    if (spanRanges2[indexRow].Start > (spanRanges1[i].Start + spanRanges1[i].Count - 1))
                    {
                        // A span of list 2 that also lies beyond the next span of list 1 is left
                        // for that span, and the cursor stays on it.
                        if ((i + 1) < spanRanges1.Count && spanRanges2[indexRow].Start > (spanRanges1[i + 1].Start + spanRanges1[i + 1].Count - 1))
                        {
                            break;
                        }

                        if (this.IsCollisionTransferBlock(needleBed1, (spanRanges1[i].Start + spanRanges1[i].Count - 1), rackingValue1, needleBed2, spanRanges2[indexRow].Start, rackingValue2))
                        {
                            coll = true;
                            break;
                        }
                    }
                    else if ((spanRanges2[indexRow].Start + spanRanges2[indexRow].Count - 1) < spanRanges1[i].Start)
                    {
                        // Only the last span of list 2 that ends before span 1 is tested, since it
                        // has the edge nearest to span 1; earlier ones are passed over.
                        if ((indexRow + 1) >= spanRanges2.Count || (spanRanges2[indexRow + 1].Start + spanRanges2[indexRow + 1].Count - 1) >= spanRanges1[i].Start)
                        {
                            if (this.IsCollisionTransferBlock(needleBed1, spanRanges1[i].Start, rackingValue1, needleBed2, (spanRanges2[indexRow].Start + spanRanges2[indexRow].Count - 1), rackingValue2))
                            {
                                coll = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Overlapping spans have no facing edges, so their needles are tested
                        // pairwise.
                        for (int pos1 = spanRanges1[i].Start; pos1 < spanRanges1[i].Start + spanRanges1[i].Count && !coll; pos1++)
                        {
                            for (int pos2 = spanRanges2[indexRow].Start; pos2 < spanRanges2[indexRow].Start + spanRanges2[indexRow].Count; pos2++)
                            {
                                if (this.IsCollisionTransferBlock(needleBed1, pos1, rackingValue1, needleBed2, pos2, rackingValue2))
                                {
                                    coll = true;
                                    break;
                                }
                            }
                        }

                        if (coll)
                        {
                            break;
                        }

                        // A span that also reaches the next span of list 1 is handed over to it.
                        if ((i + 1) < spanRanges1.Count && (spanRanges2[indexRow].Start + spanRanges2[indexRow].Count - 1) >= spanRanges1[i + 1].Start)
                        {
                            break;
                        }
                    }
                }

                if (coll)
                {
                    break;
                }
            }

            return coll;
        }

        /// <summary>
        /// Tests whether two positions overlap after racking. A front or rear position is a single
        /// needle, while an aux position is widened to its group of density needles counted from
        /// centerPosition. Example with center 100 and density 2: position 103 gives ceil(1.5) = 2
        /// and the group 103 to 104, and position 102 gives 1 and the group 101 to 102. Both
        /// intervals are then shifted by their racking, and any overlap, including shared edges,
        /// counts as a collision.
        /// </summary>
        private bool IsCollisionTransferBlock(IControlDataEnums.NeedleBed needleBed1, int pos1, int rackingValue1, IControlDataEnums.NeedleBed needleBed2, int pos2, int rackingValue2)
        {
            // Negative positions, including the -1 for a side not seen yet, never collide.
            if (0 > pos1 || 0 > pos2)
            {
                return false;
            }

            int posFrom1;
            int posTo1;

            if (needleBed1 == IControlDataEnums.NeedleBed.Front || needleBed1 == IControlDataEnums.NeedleBed.Rear)
            {
                posFrom1 = pos1;
                posTo1 = pos1;
            }
            else
            {
                // The int difference is divided by the double density, so the fraction is kept
                // until Math.Ceiling rounds it up.
                var density1 = (int)Math.Ceiling((pos1 - centerPosition) / density);
                posFrom1 = (int)((density1 - 1) * density + centerPosition + 1);
                posTo1 = (int)(density1 * density + centerPosition);
            }

            int posFrom2;
            int posTo2;

            if (needleBed2 == IControlDataEnums.NeedleBed.Front || needleBed2 == IControlDataEnums.NeedleBed.Rear)
            {
                posFrom2 = pos2;
                posTo2 = pos2;
            }
            else
            {
                var density2 = (int)Math.Ceiling((pos2 - centerPosition) / density);
                posFrom2 = (int)((density2 - 1) * density + centerPosition + 1);
                posTo2 = (int)(density2 * density + centerPosition);
            }

            // Example: front needle 12 with racking 0 gives 12 to 12, and an aux group 11 to 12
            // with racking 1 gives 12 to 13; the two overlap, so this is a collision.
            if ((posFrom1 + rackingValue1) <= (posTo2 + rackingValue2)
                && (posTo1 + rackingValue1) >= (posFrom2 + rackingValue2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replays rowRangeCollisions against the rows of the range. When the next entry belongs to
        /// the current row, that row is handed to SeparateTransfers. An entry for a different row,
        /// such as a completion row further down or a second pair, gets a new row inserted near the
        /// current one and filled with that entry's shape, control data and the spans moved out of
        /// the entry's row. rowIdDups tracks rows whose content was moved this way, and rowIdFlags
        /// tracks rows that SeparateTransfers inserted after a row.
        /// </summary>
        private void ChangeTransferSequence(int fromRowIndex, int toRowIndex)
        {
            // Cursor into rowRangeCollisions; it only advances, so entries are used in the order
            // they were appended.
            int indexRCollision = 0;
            var rowIdDups = new List<uint>();
            var rowIdFlags = new List<uint>();

            for (int indexRow = fromRowIndex; indexRow <= toRowIndex; indexRow++)
            {
                var row = State.GetRowByIndex(indexRow);

                // Rows that SeparateTransfers inserted after a row were filled there and have no
                // entry, so they are skipped.
                if (rowIdFlags.Contains(row.RowId))
                {
                    continue;
                }

                // Consumes entries until one belongs to the current row; each entry for a
                // different row before it inserts a row.
                while (indexRCollision < rowRangeCollisions.Count)
                {
                    var actRow = rowRangeCollisions[indexRCollision].row;

                    if (row.RowId != actRow.RowId)
                    {
                        // The current row already had its content moved into an inserted row. If
                        // no later entry refers to it, it is removed, and indexRow and toRowIndex
                        // are decremented so that the for loop's increment lands on the same index
                        // again.
                        if (rowIdDups.Contains(row.RowId))
                        {
                            var removeRowInclusDup = false;
                            for (int indexDup = indexRCollision + 1; indexDup < rowRangeCollisions.Count; indexDup++)
                            {
                                if (row.RowId == rowRangeCollisions[indexDup].row.RowId)
                                {
                                    removeRowInclusDup = true;
                                    break;
                                }
                            }

                            if (!removeRowInclusDup)
                            {
                                --indexRow;
                                --toRowIndex;

                                this.State.RemoveRow(row);
                                break;
                            }
                        }
                        else
                        {
                            // The first time an entry's row is moved out, its id is remembered so
                            // the row itself can be removed when the loop reaches it.
                            rowIdDups.Add(actRow.RowId);
                        }

                        var actTransferMask = this.GetTransferMask(actRow.RowId);

                        // The third argument is true when the entry's row lies above the current
                        // loop index.
                        var destRow = this.State.InsertRows(row.RowIndex - 1, 1, actRow.RowIndex < indexRow, false, false).First();

                        // Each inserted row adds one to the range, so the loop index and the end
                        // index advance together.
                        ++indexRow;
                        ++toRowIndex;

                        var needleDataFormPieceSeparation = actRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation);

                        INeedleDataFormPieceSeparationRw needleDataFormPieceSeparationRw = destRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();

                        FormPieceSeparationFlags[] separationNumbers = needleDataFormPieceSeparationRw.OpenDirectData();
                        var changeFormPieceSepNeedles = false;

                        INeedleDataNeedleActionRw needleDataNeedleActionRowFrontRw = destRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        INeedleDataNeedleActionRw needleDataNeedleActionRowRearRw = destRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                        // The new row starts as OutsideForm everywhere and Not inside the entry
                        // row's shape spans, so it takes that row's shape but has no actions.
                        needleDataNeedleActionRowFrontRw.Fill(0, this.State.NrOfNeedles, NeedleActionId.OutsideForm);
                        needleDataNeedleActionRowRearRw.Fill(0, this.State.NrOfNeedles, NeedleActionId.OutsideForm);

                        var spans = actRow.GetInsideShapeSpansWithPieceNumbers();

                        foreach ((PhxSpan<int> span, byte pieceNumber, byte kwNumber) span in spans)
                        {
                            needleDataNeedleActionRowFrontRw.Fill(span.span.Start, span.span.Count, NeedleActionId.Not);
                            needleDataNeedleActionRowRearRw.Fill(span.span.Start, span.span.Count, NeedleActionId.Not);

                            // Separation flags are checked only at the first needle of each shape
                            // span; where the entry's row has a multi-piece or kw separation
                            // there, the span's piece number or kw number is added to the new
                            // row's flags.
                            if (((byte)needleDataFormPieceSeparation[span.span.Start] & (byte)FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0)
                            {
                                FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref separationNumbers[span.span.Start], span.pieceNumber);
                                changeFormPieceSepNeedles = true;
                            }

                            if (((byte)needleDataFormPieceSeparation[span.span.Start] & (byte)FormPieceSeparationFlags.AnyKwPieceSeparations) != 0)
                            {
                                FormPieceSeparationFlagsEncoder.AddKwFormPieceSeparationNumber(ref separationNumbers[span.span.Start], span.kwNumber);
                                changeFormPieceSepNeedles = true;
                            }
                        }

                        needleDataFormPieceSeparationRw.CloseDirectData(changeFormPieceSepNeedles);

                        destRow.Set(NeedleDataKind.FormPieceSeparation, needleDataFormPieceSeparationRw);
                        destRow.Set(NeedleDataKind.NeedleActionFront, needleDataNeedleActionRowFrontRw);
                        destRow.Set(NeedleDataKind.NeedleActionRear, needleDataNeedleActionRowRearRw);

                        // Control data and the source row and needle data are copied, so the new
                        // row carries the same racking and origin as the entry's row.
                        actRow.CopyControlDataTo(destRow);
                        destRow.Set(NeedleDataKind.SourceRow, actRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                        destRow.Set(NeedleDataKind.SourceNeedle, actRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());

                        var rackingAuxFront = actRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                        var rackingAuxRear = actRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);

                        // Aux spans are aux positions; adding the additional racking gives the
                        // index passed to CopyNeedles. Example: span start 12 with additional
                        // front racking 1 copies from 13.
                        for (int indexPos = 0; indexPos < rowRangeCollisions[indexRCollision].AuxFrontSpans.Count; ++indexPos)
                        {
                            int from = rowRangeCollisions[indexRCollision].AuxFrontSpans[indexPos].Start + rackingAuxFront.Value.GetValueOrDefault();
                            int count = rowRangeCollisions[indexRCollision].AuxFrontSpans[indexPos].Count;
                            // Copying and then clearing moves the needles. The data kinds used by
                            // the current row are copied into the new row and then cleared in the
                            // entry's row.
                            actRow.CopyNeedles(from, from, count, row.UsedNeedleData, ConsiderRacking.SourceAndDestinationPosition, destRow);

                            var listNeedleData = row.UsedNeedleData.ToList();
                            actRow.ClearNeedles(from, count, false, [.. listNeedleData]);
                        }

                        for (int indexPos = 0; indexPos < rowRangeCollisions[indexRCollision].AuxRearSpans.Count; ++indexPos)
                        {
                            int from = rowRangeCollisions[indexRCollision].AuxRearSpans[indexPos].Start + rackingAuxRear.Value.GetValueOrDefault();
                            int count = rowRangeCollisions[indexRCollision].AuxRearSpans[indexPos].Count;
                            actRow.CopyNeedles(from, from, count, row.UsedNeedleData, ConsiderRacking.SourceAndDestinationPosition, destRow);

                            var listNeedleData = row.UsedNeedleData.ToList();
                            actRow.ClearNeedles(from, count, false, [.. listNeedleData]);
                        }

                        // From here the entry refers to the new row, so SeparateTransfers acts on
                        // the moved content.
                        rowRangeCollisions[indexRCollision].row = destRow;

                        // Normal spans are already buffer indices and are moved without any
                        // offset.
                        for (int indexPos = 0; indexPos < rowRangeCollisions[indexRCollision].FrontSpans.Count; ++indexPos)
                        {
                            int from = rowRangeCollisions[indexRCollision].FrontSpans[indexPos].Start;
                            int count = rowRangeCollisions[indexRCollision].FrontSpans[indexPos].Count;
                            actRow.CopyNeedles(from, from, count, row.UsedNeedleData, ConsiderRacking.SourceAndDestinationPosition, destRow);

                            var listNeedleData = row.UsedNeedleData.ToList();
                            actRow.ClearNeedles(from, count, false, [.. listNeedleData]);
                        }

                        for (int indexPos = 0; indexPos < rowRangeCollisions[indexRCollision].RearSpans.Count; ++indexPos)
                        {
                            int from = rowRangeCollisions[indexRCollision].RearSpans[indexPos].Start;
                            int count = rowRangeCollisions[indexRCollision].RearSpans[indexPos].Count;
                            actRow.CopyNeedles(from, from, count, row.UsedNeedleData, ConsiderRacking.SourceAndDestinationPosition, destRow);

                            var listNeedleData = row.UsedNeedleData.ToList();
                            actRow.ClearNeedles(from, count, false, [.. listNeedleData]);
                        }

                        // The new row is passed as both source and target; if SeparateTransfers
                        // inserts a further row, the range grows by one again.
                        if (this.SeparateTransfers(
                                destRow,
                                actTransferMask,
                                rowRangeCollisions[indexRCollision],
                                out var isDupRowAfter,
                                out var insertedRowId,
                                destRow))
                        {
                            ++indexRow;
                            ++toRowIndex;

                            if (isDupRowAfter)
                            {
                                rowIdFlags.Add(insertedRowId);
                            }
                        }
                    }
                    else
                    {
                        // The entry belongs to this row: SeparateTransfers splits it in place if
                        // needed, then the cursor moves past the entry and the for loop continues
                        // with the next row.
                        TransferMask actTransferMask = this.GetTransferMask(row.RowId);
                        if (this.SeparateTransfers(row, actTransferMask, rowRangeCollisions[indexRCollision], out var isDupRowAfter, out var insertedRowId) == true)
                        {
                            ++indexRow;
                            ++toRowIndex;

                            if (isDupRowAfter)
                            {
                                rowIdFlags.Add(insertedRowId);
                            }
                        }

                        indexRCollision++;
                        break;
                    }
                    // Moves past the entry just handled for another row; the while loop then looks
                    // at the next entry for the same current row.
                    ++indexRCollision;
                }
            }
        }

        /// <summary>
        /// Decides whether an entry's normal transfers must leave its row and, if so, moves its
        /// FrontSpans and RearSpans into a free neighbouring row or into a newly inserted row. A
        /// split is needed when the entry is marked IsCollisionNormalAndAux. Without
        /// IsCollisionAux, it is also needed when the row transfers up in both directions or down
        /// in both directions while also doing normal transfers in both directions. Returns true
        /// only when a row was inserted and filled.
        /// </summary>
        private bool SeparateTransfers(IRowData srcRow, TransferMask actTransferMask, RowRangeCollision rowRange, out bool isDupRowAfter, out uint insertedRowId, IRowData dstRow = null)
        {
            isDupRowAfter = false;
            // uint.MaxValue means that no row was inserted.
            insertedRowId = uint.MaxValue;

            var doSeparateTransfers = false;
            // srcRowTemp gives the position for the neighbour lookup and the insertion, while
            // dstRowTemp is the row whose content is moved and cleared; when dstRow is given, the
            // position comes from it.
            var srcRowTemp = srcRow;
            var dstRowTemp = srcRow;

            if (dstRow != null)
            {
                srcRowTemp = dstRow;
            }

            if (rowRange.IsCollisionAux == false)
            {
                // Each condition here effectively requires both directions, because the first half
                // of each test is implied by its second half.
                if ((((actTransferMask & TransferMask.TransferUpFrontToAuxRear) != 0) || ((actTransferMask & TransferMask.TransferUpRearToAuxFront) != 0))
                    && ((actTransferMask & TransferMask.TransferUpFrontToAuxRear) != 0 && (actTransferMask & TransferMask.TransferUpRearToAuxFront) != 0))
                {
                    if ((((actTransferMask & TransferMask.TransferFrontToRear) != 0) || ((actTransferMask & TransferMask.TransferRearToFront) != 0))
                        && ((actTransferMask & TransferMask.TransferFrontToRear) != 0 && (actTransferMask & TransferMask.TransferRearToFront) != 0))
                    {
                        doSeparateTransfers = true;
                    }
                }
                else if ((((actTransferMask & TransferMask.TransferDownAuxFrontToRear) != 0) || ((actTransferMask & TransferMask.TransferDownAuxRearToFront) != 0))
                    && ((actTransferMask & TransferMask.TransferDownAuxFrontToRear) != 0 && (actTransferMask & TransferMask.TransferDownAuxRearToFront) != 0)
                    && (((actTransferMask & TransferMask.TransferFrontToRear) != 0) || ((actTransferMask & TransferMask.TransferRearToFront) != 0))
                    && ((actTransferMask & TransferMask.TransferFrontToRear) != 0 && (actTransferMask & TransferMask.TransferRearToFront) != 0))
                {
                    doSeparateTransfers = true;
                }
            }

            // A collision between normal and aux spans forces the split, whatever the mask.
            if (rowRange.IsCollisionNormalAndAux)
            {
                doSeparateTransfers = true;
            }

            if (doSeparateTransfers == false)
            {
                return false;
            }

            IRowData destRow;
            IRowData nextRow = null;

            // For transfer-up rows the neighbour is the row above, otherwise the row below; at
            // either end of the state it stays null.
            if ((actTransferMask & TransferMask.TransferUpFrontToAuxRear) != 0 || (actTransferMask & TransferMask.TransferUpRearToAuxFront) != 0)
            {
                if (srcRowTemp.RowIndex > 0)
                {
                    nextRow = State.GetRowByIndex(srcRowTemp.RowIndex - 1);
                }
            }
            else
            {
                if (srcRowTemp.RowIndex < State.NrOfRows - 1)
                {
                    nextRow = State.GetRowByIndex(srcRowTemp.RowIndex + 1);
                }
            }

            // True means a new row is needed; it becomes false only when the neighbour can take
            // the spans.
            var isEqualRacking = true;
            if (nextRow != null)
            {
                TransferMask nextTransferMask = this.GetTransferMask(nextRow.RowId);
                // The neighbour can take the spans only if it does normal transfers and no aux
                // transfer at all.
                if ((((nextTransferMask & TransferMask.TransferFrontToRear) != 0) || ((nextTransferMask & TransferMask.TransferRearToFront) != 0))
                    && ((nextTransferMask & TransferMask.TransferUpFrontToAuxRear) == 0 && (nextTransferMask & TransferMask.TransferUpRearToAuxFront) == 0 && (nextTransferMask & TransferMask.TransferDownAuxFrontToRear) == 0 && (nextTransferMask & TransferMask.TransferDownAuxRearToFront) == 0))
                {
                    var rackInd = srcRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                    var rackFound = nextRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                    sbyte? valRack = rackInd.Value;
                    // Rear rackings are compared as nullable ints, so two missing values count as
                    // equal, and a missing value differs from any set one.
                    int? valRackInt = valRack.HasValue ? (int)(int)valRack : null;
                    sbyte? valRackFound = rackFound.Value;
                    int? valRackIntFound = valRackFound.HasValue ? (int)(int)valRackFound : null;
                    if (valRackInt == valRackIntFound)
                    {
                        nextRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontFound);
                        nextRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearFound);

                        // The neighbour is assumed free until an occupied needle is found in one
                        // of the spans.
                        isEqualRacking = false;

                        for (int i = 0; i < rowRange.FrontSpans.Count; i++)
                        {
                            var posFrom = rowRange.FrontSpans[i].Start;
                            var posTo = rowRange.FrontSpans[i].Start + rowRange.FrontSpans[i].Count - 1;

                            for (long iPos = posFrom; iPos <= posTo; ++iPos)
                            {
                                // Any needle in the neighbour at a span position that is not empty
                                // or NANot rules the neighbour out; spans are compared at the same
                                // indices without racking.
                                if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naFrontFound[iPos]) == false)
                                {
                                    isEqualRacking = true;
                                    break;
                                }
                            }
                        }

                        if (isEqualRacking == false)
                        {
                            for (int i = 0; i < rowRange.RearSpans.Count; i++)
                            {
                                var posFrom = rowRange.RearSpans[i].Start;
                                var posTo = rowRange.RearSpans[i].Start + rowRange.RearSpans[i].Count - 1;

                                for (long iPos = posFrom; iPos <= posTo; ++iPos)
                                {
                                    if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naRearFound[iPos]) == false)
                                    {
                                        isEqualRacking = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            var changedSequence = false;

            if (isEqualRacking)
            {
                // A new row is inserted only when there are normal spans to move; otherwise
                // destRow is the neighbour and nothing is moved.
                if (0 < rowRange.FrontSpans.Count || 0 < rowRange.RearSpans.Count)
                {
                    if ((actTransferMask & TransferMask.TransferUpFrontToAuxRear) != 0 || (actTransferMask & TransferMask.TransferUpRearToAuxFront) != 0)
                    {
                        // Transfer-up rows get the new row without isDupRowAfter; the other case
                        // sets it, so ChangeTransferSequence skips the inserted row.
                        destRow = this.State.InsertRows(srcRowTemp.RowIndex, 1, false, false, false).First();
                    }
                    else
                    {
                        destRow = this.State.InsertRows(srcRowTemp.RowIndex, 1, true, false, false).First();
                        isDupRowAfter = true;
                    }

                    insertedRowId = destRow.RowId;

                    // The new row takes shape, separation flags, control data and source data from
                    // the row being split, in the same way as in ChangeTransferSequence.
                    var needleDataFormPieceSeparation = dstRowTemp.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation);

                    INeedleDataFormPieceSeparationRw needleDataFormPieceSeparationRw = destRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();

                    FormPieceSeparationFlags[] separationNumbers = needleDataFormPieceSeparationRw.OpenDirectData();
                    var changeFormPieceSepNeedles = false;

                    INeedleDataNeedleActionRw needleDataNeedleActionRowFrontRw = destRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRw needleDataNeedleActionRowRearRw = destRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                    needleDataNeedleActionRowFrontRw.Fill(0, this.State.NrOfNeedles, NeedleActionId.OutsideForm);
                    needleDataNeedleActionRowRearRw.Fill(0, this.State.NrOfNeedles, NeedleActionId.OutsideForm);

                    var spans = dstRowTemp.GetInsideShapeSpansWithPieceNumbers();

                    foreach ((PhxSpan<int> phxSpan, byte pieceNumber, byte kwNumber) span in spans)
                    {
                        needleDataNeedleActionRowFrontRw.Fill(span.phxSpan.Start, span.phxSpan.Count, NeedleActionId.Not);
                        needleDataNeedleActionRowRearRw.Fill(span.phxSpan.Start, span.phxSpan.Count, NeedleActionId.Not);

                        if (((byte)needleDataFormPieceSeparation[span.phxSpan.Start] & (byte)FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0)
                        {
                            FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref separationNumbers[span.phxSpan.Start], span.pieceNumber);
                            changeFormPieceSepNeedles = true;
                        }

                        if (((byte)needleDataFormPieceSeparation[span.phxSpan.Start] & (byte)FormPieceSeparationFlags.AnyKwPieceSeparations) != 0)
                        {
                            FormPieceSeparationFlagsEncoder.AddKwFormPieceSeparationNumber(ref separationNumbers[span.phxSpan.Start], span.kwNumber);
                            changeFormPieceSepNeedles = true;
                        }
                    }

                    needleDataFormPieceSeparationRw.CloseDirectData(changeFormPieceSepNeedles);

                    destRow.Set(NeedleDataKind.FormPieceSeparation, needleDataFormPieceSeparationRw);
                    destRow.Set(NeedleDataKind.NeedleActionFront, needleDataNeedleActionRowFrontRw);
                    destRow.Set(NeedleDataKind.NeedleActionRear, needleDataNeedleActionRowRearRw);

                    dstRowTemp.CopyControlDataTo(destRow);
                    destRow.Set(NeedleDataKind.SourceRow, dstRowTemp.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                    destRow.Set(NeedleDataKind.SourceNeedle, dstRowTemp.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                }
                else
                {
                    destRow = nextRow;
                }
            }
            else
            {
                // The neighbour takes the spans and no row is inserted, so the result below is
                // false even though needles are moved.
                destRow = nextRow;
            }

            // Rear spans are shifted by the row's rear racking before copying, and front spans are
            // not. Example: rear span start 10 with rear racking 3 copies from 13.
            var rackRear = dstRowTemp.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

            for (int indexPos = 0; indexPos < rowRange.FrontSpans.Count; ++indexPos)
            {
                int from = rowRange.FrontSpans[indexPos].Start;
                int count = rowRange.FrontSpans[indexPos].Count;
                // destRow is null only when there are no spans to move, so these loops never copy
                // into a missing row.
                dstRowTemp.CopyNeedles(from, from, count, dstRowTemp.UsedNeedleData, ConsiderRacking.SourceAndDestinationPosition, destRow);

                var listNeedleData = dstRowTemp.UsedNeedleData.ToList();
                dstRowTemp.ClearNeedles(from, count, false, [.. listNeedleData]);

                changedSequence = true;
            }

            for (int indexPos = 0; indexPos < rowRange.RearSpans.Count; ++indexPos)
            {
                int from = rowRange.RearSpans[indexPos].Start + rackRear.Value.GetValueOrDefault();
                int count = rowRange.RearSpans[indexPos].Count;
                dstRowTemp.CopyNeedles(from, from, count, dstRowTemp.UsedNeedleData, ConsiderRacking.SourceAndDestinationPosition, destRow);

                var listNeedleData = dstRowTemp.UsedNeedleData.ToList();
                dstRowTemp.ClearNeedles(from, count, false, [.. listNeedleData]);

                changedSequence = true;
            }

            // The inserted row holds only normal transfers, so the additional rackings copied into
            // it are set to 0; a missing value compares as non-zero and is set as well.
            if (changedSequence && isEqualRacking && destRow != null)
            {
                IControlDataRackingAdditionalFrontValueRw rackingAuxFrontFoundRw = destRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                var sVal = rackingAuxFrontFoundRw.Value;
                int? valVal = sVal.HasValue ? (int)(int)sVal : null;

                if (valVal != 0)
                {
                    rackingAuxFrontFoundRw.SetValue(0);
                    destRow.Set(ControlDataKind.RackingAdditionalFrontValue, rackingAuxFrontFoundRw);
                }

                IControlDataRackingAdditionalRearValueRw rackingAuxRearFoundRw = destRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                sVal = rackingAuxRearFoundRw.Value;
                valVal = sVal.HasValue ? (int)(int)sVal : null;

                if (valVal != 0)
                {
                    rackingAuxRearFoundRw.SetValue(0);
                    destRow.Set(ControlDataKind.RackingAdditionalRearValue, rackingAuxRearFoundRw);
                }
            }

            // True only when a row was inserted and received spans, which tells the caller to
            // advance its indices.
            return isEqualRacking && changedSequence;
        }
    }
}
