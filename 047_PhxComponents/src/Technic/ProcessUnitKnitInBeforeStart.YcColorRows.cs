namespace Phx.Components.Technic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Config;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.Technic.Messages;

    /// <summary>
    /// Process unit to insert in design main unit.
    /// </summary>
    public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
    {
        /// <summary>
        /// Determines order of the floats with the selected yarn colors.
        /// </summary>
        private enum FloatAndLock
        {
            /// <summary>
            /// RIGHT_IN stands for design main area, right margin, inner group.
            /// </summary>
            RightInInnerGroup = 30101, 

            /// <summary>
            /// RIGHT_IN stands for design main area, right margin, outer group.
            /// </summary>
            RightInOuterGroup = 30102, 

            /// <summary>
            /// RIGHT_OUT stands for design main area, right margin, inner group.
            /// </summary>
            RightOutInnerGroup = 30103, 

            /// <summary>
            /// RIGHT_OUT stands for design main area, right margin, outer group.
            /// </summary>
            RightOutOuterGroup = 30104, 

            /// <summary>
            /// LEFT_IN stands for design main area, left margin, inner group.
            /// </summary>
            LeftInInnerGroup = 30111, 

            /// <summary>
            /// LEFT_IN stands for design main area, left margin, outer group.
            /// </summary>
            LeftInOuterGroup = 30112, 

            /// <summary>
            /// LEFT_OUT stands for design main area, left margin, inner group.
            /// </summary>
            LeftOutInnerGroup = 30113, 

            /// <summary>
            /// LEFT_OUT stands for design main area, left margin, outer group.
            /// </summary>
            LeftOutOuterGroup = 30114
        }

        /// <summary>
        /// Evaluates and inserts the row with the Yc color repeats.
        /// </summary>
        /// <returns>The success.</returns>
        private bool EvaluateAndInsertYcColorRows()
        {
            // Sorts the ranges by start row so that both float lists below are built in row order.
            // The subtraction comparator assumes FromRow values are far enough from int limits not
            // to overflow.
            this.markRowRanges.Sort((a, b) => a.FromRow - b.FromRow);
            this.ycListSortedInner.Clear();
            this.ycListSortedOuter.Clear();

            // right margin
            if (this.hasRightYc)
            {
                // preset the "right" sorted lists
                this.ComputeSortedYcLists(false, true);
                if (this.hasRightOuterGroup)
                {
                    this.ComputeSortedYcLists(false, false);
                }

                if (machineData.Attrib.SupportedYc.IsYcTypeAutarc)
                {
                    // Correct yc inner and outer group if count of inner yc is greater than max. count of the allowed yc per Yc-carrier-rail.
                    int countInner = ycListSortedInner.Count;
                    // When the rail-limited carrier type has more than 8 inner carriers, the first
                    // (n + 1) / 2 are moved to the outer group. For example, 9 inner gives 5 moved
                    // and 4 kept, and 10 inner gives 5 and 5.
                    if (countInner > 8)
                    {
                        for (int ycNumber = 0; ycNumber < (countInner + 1) / 2; ycNumber++)
                        {
                            // Always takes the head of the list, so the carriers that move are the
                            // first ones in sorted order and keep that order in the outer list.
                            YcInfo ycInfo = ycListSortedInner.First();
                            ycInfo.inner = false;
                            ycListSortedOuter.Add(ycInfo);
                            ycListSortedInner.RemoveAt(0);
                        }

                        // Set so that outer-group ranges pass the filter below and
                        // InsertYcColorRows gets a non-empty outer list.
                        this.hasRightOuterGroup = true;
                    }
                }

                // a) merge the two yarn column groups
                // b) sort according row index
                // c) insert at the top of the list if nessary
                if (!this.hasRightOuterGroup && this.insertRowListYcInRightOuterGroup != null)
                {
                    // With no outer group but an outer insert list present, every inner carrier is
                    // moved to the outer group. The inner list is then empty, so inner-group
                    // ranges are skipped below.
                    foreach (YcInfo ycInfo in ycListSortedInner)
                    {
                        ycInfo.inner = false;
                        ycListSortedOuter.Add(ycInfo);
                    }

                    ycListSortedInner.Clear();
                    this.hasRightOuterGroup = true;
                }

                List<FloatAndLock> floats = new List<FloatAndLock>();
                int insertIndex = 0;

                // determine the right group order
                foreach (ControlDataRange range in this.markRowRanges)
                {
                    // Only right-margin keys are taken here. An inner-group key is kept only if
                    // inner carriers exist, and an outer-group key only if outer carriers exist.
                    if ((range.Key.Key == (uint)FloatAndLock.RightInInnerGroup) || (range.Key.Key == (uint)FloatAndLock.RightInOuterGroup)
                        || (range.Key.Key == (uint)FloatAndLock.RightOutInnerGroup) || (range.Key.Key == (uint)FloatAndLock.RightOutOuterGroup))
                    {
                        // block to check Yc's in inner group
                        if ((range.Key.Key != (uint)FloatAndLock.RightInInnerGroup && range.Key.Key != (uint)FloatAndLock.RightOutInnerGroup)
                            || ycListSortedInner.Any())
                        {
                            // block to check yc's in outer group
                            if ((range.Key.Key != (uint)FloatAndLock.RightInOuterGroup && range.Key.Key != (uint)FloatAndLock.RightOutOuterGroup)
                                || ycListSortedOuter.Any())
                            {
                                // Ranges before the reference row are appended in row order and
                                // move insertIndex forward. Later ranges are inserted at
                                // insertIndex, so they end up in reverse row order after the
                                // earlier ones. For example, with reference row 8 and ranges at
                                // rows 2, 5, 10 and 12, the order is 2, 5, 12, 10.
                                if (range.FromRow < this.rowIndexKeRef)
                                {
                                    floats.Add((FloatAndLock)range.Key.Key);
                                    insertIndex++;
                                }
                                else
                                {
                                    // Insert at Count would also work, but the explicit Add covers
                                    // the first range that starts at or after the reference row.
                                    if (insertIndex >= floats.Count)
                                    {
                                        floats.Add((FloatAndLock)range.Key.Key);
                                    }
                                    else
                                    {
                                        floats.Insert(insertIndex, (FloatAndLock)range.Key.Key);
                                    }
                                }
                            }
                        }
                    }
                }

                // calculate and insert the right Yc items (corresponding to the list order before)
                foreach (FloatAndLock floatAndLockGroup in floats)
                {
                    // Stops at the first group whose insert point is missing. Rows already
                    // inserted for earlier groups stay in the pattern and in insertedRows.
                    if (this.InsertYcColorRows(floatAndLockGroup) == false)
                    {
                        return false;
                    }
                }

                // Cleared so the left margin starts from empty lists and does not reuse
                // right-margin carriers.
                this.ycListSortedInner.Clear();
                this.ycListSortedOuter.Clear();
            }

            // left margin
            if (this.hasLeftYc)
            {
                // preset the "left" sorted lists
                this.ComputeSortedYcLists(true, true);
                if (this.hasLeftOuterGroup)
                {
                    this.ComputeSortedYcLists(true, false);
                }

                // Same split as for the right margin: above 8 inner carriers, the first (n + 1) /
                // 2 move to the outer group.
                if (machineData.Attrib.SupportedYc.IsYcTypeAutarc)
                {
                    // Correct yc inner and outer group if count of inner yc is greater than max. count of the allowed yc per Yc-carrier-rail.
                    int countInner = ycListSortedInner.Count;
                    if (countInner > 8)
                    {
                        for (int ycNumber = 0; ycNumber < (countInner + 1) / 2; ycNumber++)
                        {
                            YcInfo ycInfo = ycListSortedInner.First();
                            ycInfo.inner = false;
                            ycListSortedOuter.Add(ycInfo);
                            ycListSortedInner.RemoveAt(0);
                        }

                        this.hasLeftOuterGroup = true;
                    }
                }

                // a) merge the two yarn column groups
                // b) sort according row index
                // c) insert at the top of the list if nessary
                if (!this.hasLeftOuterGroup && this.insertRowListYcInLeftOuterGroup != null)
                {
                    // Same merge as for the right margin: all inner carriers go to the outer group
                    // when only an outer insert list exists.
                    foreach (YcInfo ycInfo in ycListSortedInner)
                    {
                        ycInfo.inner = false;
                        ycListSortedOuter.Add(ycInfo);
                    }

                    ycListSortedInner.Clear();
                    this.hasLeftOuterGroup = true;
                }

                // determine the left group order
                List<FloatAndLock> floats = new List<FloatAndLock>();
                int insertIndex = 0;

                foreach (ControlDataRange range in this.markRowRanges)
                {
                    // Only left-margin keys are taken, and group ranges are kept only when their
                    // carrier list is non-empty.
                    if ((range.Key.Key == (uint)FloatAndLock.LeftInInnerGroup) || (range.Key.Key == (uint)FloatAndLock.LeftInOuterGroup)
                        || (range.Key.Key == (uint)FloatAndLock.LeftOutInnerGroup) || (range.Key.Key == (uint)FloatAndLock.LeftOutOuterGroup))
                    {
                        // block to check Yc's in inner group
                        if ((range.Key.Key != (uint)FloatAndLock.LeftInInnerGroup && range.Key.Key != (uint)FloatAndLock.LeftOutInnerGroup)
                            || ycListSortedInner.Any())
                        {
                            // block to check yc's in outer group
                            if ((range.Key.Key != (uint)FloatAndLock.LeftInOuterGroup && range.Key.Key != (uint)FloatAndLock.LeftOutOuterGroup)
                                || ycListSortedOuter.Any())
                            {
                                // Same ordering rule as for the right margin: ranges before the
                                // reference row come first in row order, and later ranges follow
                                // in reverse row order.
                                if (range.FromRow < this.rowIndexKeRef)
                                {
                                    floats.Add((FloatAndLock)range.Key.Key);
                                    insertIndex++;
                                }
                                else
                                {
                                    if (insertIndex >= floats.Count)
                                    {
                                        floats.Add((FloatAndLock)range.Key.Key);
                                    }
                                    else
                                    {
                                        floats.Insert(insertIndex, (FloatAndLock)range.Key.Key);
                                    }
                                }
                            }
                        }
                    }
                }

                // calculate and insert the right Yc items (corresponding to the list order before)
                foreach (FloatAndLock floatAndLockGroup in floats)
                {
                    // A failure returns at once and leaves the rows already inserted for this and
                    // the right margin in place.
                    if (this.InsertYcColorRows(floatAndLockGroup) == false)
                    {
                        return false;
                    }
                }

                // Leaves both lists empty for the next caller.
                this.ycListSortedInner.Clear();
                this.ycListSortedOuter.Clear();
            }

            return true;
        }

        /// <summary>
        /// Inserts the Yc color rows.
        /// </summary>
        /// <param name="floatAndLockGroup">The group to insert.</param>
        /// <returns>The success.</returns>
        private bool InsertYcColorRows(FloatAndLock floatAndLockGroup)
        {
            int rowIndex;
            int ycIndex = 0;
            var ycFromTo = new Position<int>(0, 0);
            var ycColorRowFromTo = new Position<int>(0, 0);
            List<YcInfo> sortedYcList;
            List<RowRangeInfo> sortedIndexList;

            // determine needle area of the Position<int> list to sort
            switch (floatAndLockGroup)
            {
                case FloatAndLock.RightInInnerGroup:
                    // The group needs an insert point keyed by its enum value. Without one, a
                    // message is added and the whole evaluation fails.
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.RightInInnerGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatRightInInnerMessage(null));
                        return false;
                    }

                    // The literal key equals the enum value checked above, so the lookup matches
                    // that check.
                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30101]).RowIndex;
                    sortedYcList = this.ycListSortedInner;
                    sortedIndexList = this.insertRowListYcInRightInnerGroup;
                    break;
                case FloatAndLock.RightOutInnerGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.RightOutInnerGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatRightOutInnerMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30103]).RowIndex;
                    sortedYcList = this.ycListSortedInner;
                    sortedIndexList = this.insertRowListYcOutRightInnerGroup;
                    break;
                case FloatAndLock.RightInOuterGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.RightInOuterGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatRightInOuterMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30102]).RowIndex;
                    sortedYcList = this.ycListSortedOuter;
                    // The outer group falls back to the inner insert list when its own list is
                    // null or empty. The carriers are still taken from the outer list.
                    sortedIndexList = this.insertRowListYcInRightOuterGroup != null
                          ? this.insertRowListYcInRightOuterGroup.Any() ? this.insertRowListYcInRightOuterGroup : this.insertRowListYcInRightInnerGroup
                          : this.insertRowListYcInRightInnerGroup;
                    break;
                case FloatAndLock.RightOutOuterGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.RightOutOuterGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatRightOutOuterMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30104]).RowIndex;
                    sortedYcList = this.ycListSortedOuter;
                    // Same fallback: the inner list is used when the outer list is null or empty.
                    sortedIndexList = this.insertRowListYcOutRightOuterGroup != null
                          ? this.insertRowListYcOutRightOuterGroup.Any() ? this.insertRowListYcOutRightOuterGroup : this.insertRowListYcOutRightInnerGroup
                          : this.insertRowListYcOutRightInnerGroup;
                    break;
                case FloatAndLock.LeftInInnerGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.LeftInInnerGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatLeftInInnerMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30111]).RowIndex;
                    sortedYcList = this.ycListSortedInner;
                    sortedIndexList = this.insertRowListYcInLeftInnerGroup;
                    break;
                case FloatAndLock.LeftOutInnerGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.LeftOutInnerGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatLeftOutInnerMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30113]).RowIndex;
                    sortedYcList = this.ycListSortedInner;
                    sortedIndexList = this.insertRowListYcOutLeftInnerGroup;
                    break;
                case FloatAndLock.LeftInOuterGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.LeftInOuterGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatLeftInOuterMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30112]).RowIndex;
                    sortedYcList = this.ycListSortedOuter;
                    // Same fallback to the inner insert list as on the right margin.
                    sortedIndexList = this.insertRowListYcInLeftOuterGroup != null
                          ? this.insertRowListYcInLeftOuterGroup.Any() ? this.insertRowListYcInLeftOuterGroup : this.insertRowListYcInLeftInnerGroup
                          : this.insertRowListYcInLeftInnerGroup;
                    break;
                case FloatAndLock.LeftOutOuterGroup:
                    if (!this.rowInsertPoints.ContainsKey((int)FloatAndLock.LeftOutOuterGroup))
                    {
                        this.AddMessage(new KIS_KeNoRowRepeatLeftOutOuterMessage(null));
                        return false;
                    }

                    rowIndex = this.State.GetRowByUid(this.rowInsertPoints[30114]).RowIndex;
                    sortedYcList = this.ycListSortedOuter;
                    // Same fallback to the inner insert list as on the right margin.
                    sortedIndexList = this.insertRowListYcOutLeftOuterGroup != null
                          ? this.insertRowListYcOutLeftOuterGroup.Any() ? this.insertRowListYcOutLeftOuterGroup : this.insertRowListYcOutLeftInnerGroup
                          : this.insertRowListYcOutLeftInnerGroup;
                    break;
                default:
                    // Only the eight enum members are handled. Any other value, such as an
                    // unchecked cast from a range key, throws.
                    throw new ArgumentOutOfRangeException("floatAndLockGroup", floatAndLockGroup, null);
            }

            foreach (YcInfo ycInfo in sortedYcList)
            {
                // Carriers cycle through the insert ranges. With 5 carriers and 2 ranges, the
                // ranges used are 0, 1, 0, 1, 0. The range list must hold at least one entry
                // whenever the carrier list is non-empty.
                if (ycIndex >= sortedIndexList.Count)
                {
                    ycIndex = 0;
                }

                RowRangeInfo rowRangeInfo = sortedIndexList[ycIndex];
                // Only ranges with this symbol and sub-symbol pair get a row. Otherwise ycIndex
                // does not advance, so the next carrier meets the same range again.
                if (rowRangeInfo.symbol == (SymbolId)Symbols.KeHebUebergangFF
                    && rowRangeInfo.subSymbol == (SymbolId)SubSymbols.KeHebUebergangFF)
                {
                    // Ranges after the reference row insert before the insert point, and the
                    // others insert after it.
                    bool insertRowBefore = rowRangeInfo.rowIndexKe > this.rowIndexKeRef;
                    IRowData dataInsert = this.State.InsertRows(rowIndex, 1, insertRowBefore, false, false).First();
                    this.insertedRows.Add(dataInsert);
                    // rowIndex moves by one on every insertion, so successive carriers stack rows
                    // in carrier order. dataRowIndex picks the neighbouring row whose data is
                    // copied below.
                    int dataRowIndex = insertRowBefore ? rowIndex++ : ++rowIndex;

                    IRowData dataBefore = this.State.GetRowByIndex(dataRowIndex);
                    // Source row and needle (other version: single control and cam row numbers) are cloned from the
                    // neighbouring row, so the new row is not left with empty source data and
                    // shares no instances.
                    dataInsert.Set(NeedleDataKind.SourceRow, dataBefore.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                    dataInsert.Set(NeedleDataKind.SourceNeedle, dataBefore.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                    // other version: dataInsert.Set(NeedleDataKind.ControlSingle, dataBefore.GetOrDefault<INeedleDataBase>(NeedleDataKind.ControlSingle).PhxClone());
                    // other version: dataInsert.Set(NeedleDataKind.STCRowNumbersNeedleCam, dataBefore.GetOrDefault<INeedleDataBase>(NeedleDataKind.STCRowNumbersNeedleCam).PhxClone());

                    IControlDataStitchLengthFrontRw cdDevFront = dataInsert.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                    IControlDataStitchLengthRearRw cdDevRear = dataInsert.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();

                    // Stitch length is set to automatic on both beds instead of being taken from
                    // the neighbour. The writeable copies must be set back for the change to take
                    // effect.
                    cdDevFront.IsAuto = true;
                    cdDevRear.IsAuto = true;

                    dataInsert.Set(ControlDataKind.StitchLengthFront, cdDevFront);
                    dataInsert.Set(ControlDataKind.StitchLengthRear, cdDevRear);

                    // X of both positions stays 0. Only the end row, meaning the source range row
                    // and the new row, is passed on.
                    ycFromTo.Y = rowRangeInfo.rowIndexKe;
                    ycColorRowFromTo.Y = dataInsert.RowIndex;
                    ycIndex++;

                    // prepare 0x2003 for puncard device
                    this.SetOutsideFormToRow(ycColorRowFromTo.Y);

                    // Always passed as inner group, even for the outer-group floats.
                    this.SetNeedleDataToRow(ycFromTo, ycColorRowFromTo, ycInfo.designMainColorIndex, ycInfo.ycDefinitionColor, InsertKind.InnerGroup, ycInfo.isFloatFFTransitionSet);
                }
            }

            return true;
        }

        /// <summary>
        /// Checks inserted cycle rows.
        /// </summary>
        private void CheckCycles()
        {
            // Nothing was inserted, so there are no cycles to carry over.
            if (this.insertedRows.Count == 0)
            {
                return;
            }

            // sort lists (ascending)
            this.insertedRows.Sort((a, b) => a.RowIndex - b.RowIndex);

            // update cycles
            int lowerRowIndex = this.insertedRows.First().RowIndex - 1;
            int upperRowIndex;
            int nextRowIndex = lowerRowIndex;
            foreach (IRowData rowData in this.insertedRows)
            {
                // check next row
                if (rowData.RowIndex == nextRowIndex + 1)
                {
                    nextRowIndex = rowData.RowIndex;
                }
                else
                {
                    upperRowIndex = nextRowIndex + 1;

                    // check first block
                    if (lowerRowIndex < 0)
                    {
                        lowerRowIndex = rowData.RowIndex - 1;
                        nextRowIndex = rowData.RowIndex;
                    }
                    else
                    {
                        // check pattern problem
                        if (upperRowIndex >= this.State.NrOfRows)
                        {
                            break;
                        }

                        // Uses the rows bordering the finished block on both sides, for example 3
                        // and 7 for the block 4–6.
                        this.CorrectCycles(lowerRowIndex, upperRowIndex);
                        lowerRowIndex = rowData.RowIndex - 1;
                        nextRowIndex = rowData.RowIndex;
                    }
                }
            }

            // check last block
            upperRowIndex = this.insertedRows.Last().RowIndex + 1;
            // The final block is corrected only when it has a row on both sides.
            if (lowerRowIndex < 0 || upperRowIndex >= this.State.NrOfRows)
            {
                return;
            }

            this.CorrectCycles(lowerRowIndex, upperRowIndex);
        }

        /// <summary>
        /// Corrects inserted cycles
        /// </summary>
        /// <param name="lowerRowIndex">The row index lower.</param>
        /// <param name="upperRowIndex">The row index upper.</param>
        private void CorrectCycles(int lowerRowIndex, int upperRowIndex)
        {
            // find needed row cycles
            IControlDataCycles cyclesInLowerRow = this.State.GetRowByIndex(lowerRowIndex).GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            // Cycles are carried over only when both bordering rows have cycles.
            if (cyclesInLowerRow.Count() == 0)
            {
                return;
            }

            IControlDataCycles cyclesInUpperRow = this.State.GetRowByIndex(upperRowIndex).GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            if (cyclesInUpperRow.Count() == 0)
            {
                return;
            }

            // find cycles which have to be added to the inserted rows
            List<Key16> cyclesToCorrect = cyclesInLowerRow.Keys.Where(cycle
                => cyclesInUpperRow.Keys.Any(y => y.Key == cycle.Key /* other version: && y.Track == cycle.Track */) && cycle.Key != 0 /* other version: && cycle.Key != (Key16)InternalDataRow.UNDEFINED_CYCLE_KEY */).ToList();
            if (!cyclesToCorrect.Any())
            {
                return;
            }

            // set cycles in inserted rows
            foreach (IRowData row in this.insertedRows.Where(row => row.RowIndex >= lowerRowIndex && row.RowIndex <= upperRowIndex).ToList())
            {
                var cyclesToInsert = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                bool wasRowAlteredByCorrection = false;

                foreach (Key16 cycle in cyclesToCorrect)
                {
                    // Skips cycles the row already has with the same key, so a row
                    // touched by several blocks gets no duplicates.
                    if (!cyclesToInsert.Keys.Any(y => y.Key == cycle.Key /* other version: && y.Track == cycle.Track */))
                    {
                        cyclesToInsert.Add(cycle);
                        wasRowAlteredByCorrection = true;
                    }
                }

                // Writes back only when something was added.
                if (wasRowAlteredByCorrection)
                {
                    row.Set(ControlDataKind.Cycles, cyclesToInsert);
                }
            }
        }

        /// <summary>
        /// If possible (Clamp: Yarn carrier delivery), returns the highest Yc number which delivers the base yarn color.
        /// If not possible / clamp off, returns highest Yc number of the given (v5: current) profile/basecolors/inserted yc colors
        /// </summary>
        /// <returns>Yc found.</returns>
        private YcInfo GetUsedBaseYc()
        {
            var baseYcColor = new YcInfo();

            // Takes carriers whose assigned yarn colour is the base colour of some fabric piece,
            // or, for a technic colour base, the carrier that colour is assigned to. Only the
            // first match in table order is used.
            foreach (ITableItemRefYc item in this.tableYc.Where(yc => dataByFabricPieces.Any(fabricPieceData
                => ((fabricPieceData.Value.baseYcColorIndex.Key == yc.AssignedYarnColor.Key)
                    ||
                    ((fabricPieceData.Value.baseYcColorIndex.GetTableColorType() == TableColorTypes.TechnicColor) &&
                    (this.tableYc.TableTechnicColor[fabricPieceData.Value.baseYcColorIndex].AssignedYarnCarrierKey.Key == yc.Key.Key))))))
            {
                // determine the color corresponding to the base yarn color
                ITableItemRefTechnicColor ycDevice = this.tableYc.TableTechnicColor.FirstOrDefault(technicColor => technicColor.Key.Key == item.Key.Key);

                // A technic colour with the same key as the carrier supplies all three colour
                // indices. Otherwise the main number of the carrier key is used.
                if (ycDevice != null)
                {
                    baseYcColor.designMainColorIndex = ycDevice.Key;
                    baseYcColor.ycColorMainColorIndex = ycDevice.Key;
                    baseYcColor.ycDefinitionColor = ycDevice.Key;
                }
                else
                {
                    // compute the new color
                    baseYcColor.designMainColorIndex = (Key16)item.Key.GetColorKeyMainNumber();

                    // YC defintion color defines the color function, information needed (only) for table output
                    baseYcColor.ycColorMainColorIndex = (Key16)0;
                    baseYcColor.ycDefinitionColor = (Key16)0;
                }

                baseYcColor.track = item.Track;
                baseYcColor.left = IsYcLeft(item);
                baseYcColor.inner = true;
                baseYcColor.basePos = item.BasePosition;

                // Returns after the first match. With no match, the default YcInfo is returned as
                // it was constructed.
                return baseYcColor;
            }

            return baseYcColor;
        }

        /// <summary>
        /// Gets the Yc definition key table to knit-in.
        /// </summary>
        /// <returns>List of used Yc.</returns>
        private Key16[] GetYcToKnitIn()
        {
            List<Key16> ycToKnitIn;

            // With the feature off, an empty array is returned and no carrier is knitted in.
            if (this.configurationData.KnitInBeforeStart == KnitInBeforeStartKind.Off)
            {
                // KnitInBeforeStart feature is switched of, so return an empty list of used Yc's
                return new List<Key16>().ToArray();
            }

            // In clamp mode, only used carriers with a used technic colour from a Sintral function
            // whose main number is 208 are knitted in. The pattern's own carrier list is ignored.
            if (machineData.Attrib.Clamp.UsedConfig.CollectionClamp && configurationData.UseClamp)
            {
                // Clamp: knit-in the user selected Yc's (for Yarn carrier delivery) and Yc's selected
                // for striping function and internal defined Yc's
                ycToKnitIn = new List<Key16>();

                // block to determine the Yc's which are at "alle" inserted yarn carrier
                foreach (var yc in this.tableYc)
                {
                    // ignore unused yc
                    if (yc.IsUsed)
                    {
                        // block to check the if Yc used for the Baustein-Farbtabelle
                        if (this.tableYc.TableTechnicColor.ToList().Where(technicColor
                                => technicColor.AssignedYarnCarrierKey.Key == yc.Key.Key).ToList()
                            .Any(technicColorItem => technicColorItem.IsUsed && technicColorItem.IsFromSintralFunction && technicColorItem.Key.GetColorKeyMainNumber() == 208))
                        {
                            ycToKnitIn.Add(yc.Key);
                        }
                    }
                }
            }
            else
            {
                // Without clamp, all carriers the pattern uses are candidates.
                ycToKnitIn = this.State.UsedYarnCarriers.ToList();
            }

            // The list is materialised first because ycToKnitIn is changed inside the loop.
            // Entries with key 65535 are never removed here.
            foreach (var entry in this.tableYc.Where(entry => ycToKnitIn.Contains(entry.Key) && !(entry.Key.Key == 65535)).ToList())
            {
                // Unless the mode is On, only carriers flagged for knit-in before start are kept.
                if (ycToKnitIn.Contains(entry.Key) && this.configurationData.KnitInBeforeStart != KnitInBeforeStartKind.On && !entry.IsKnitInBeforeStart)
                {
                    ycToKnitIn.Remove(entry.Key);
                }
            }

            return ycToKnitIn.ToArray();
        }
    }
}
