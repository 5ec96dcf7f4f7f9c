/*
 * Runs post-processing steps of the knit in/out process unit on the shared pattern State, editing
 * per-needle row data and adding or removing rows. Left/Right range marks are paired per needle so
 * that needle actions in the rows between them are remapped, and the marks are then erased. Runs
 * of consecutive cast-off rows are merged into their first row. Kick-back records are regrouped by
 * vRowIndex before SetKickBackRow is called on them, and In_0 needles lose their color data.
 * Search helpers walk rows in either direction for a YcColorRanges entry with a given main yc
 * color, skipping rows listed in kickBackRowsInserted and knotRowsInserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows; // MessageBox
using System.Windows.Threading;
using System.Xml.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        /// <summary>
        /// Works in three passes: it collects every Left/Right mark across all rows, pairs the
        /// marks per needle and remaps the actions between each pair, then erases all Left/Right
        /// marks.
        /// </summary>
        private void ChangeNeedleActionsInPattern()
        {
            // One entry per Left or Right mark, holding its row and needle position; isValid is
            // cleared once the mark has been used in a pair.
            List<NeedleRangeMarkPos> needleRangesMarkPos = new List<NeedleRangeMarkPos>();
            foreach (var row in State.Rows)
            {
                INeedleDataRangeMarks rangeMarks = row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                for (int n = 0; n < rangeMarks.Length; n++)
                {
                    if (rangeMarks[n] == NeedleRangeMark.Left || rangeMarks[n] == NeedleRangeMark.Right)
                    {
                        NeedleRangeMarkPos needleRangeMarkPos = new NeedleRangeMarkPos();
                        needleRangeMarkPos.row = row;
                        needleRangeMarkPos.pos = n;
                        needleRangeMarkPos.mark = rangeMarks[n];
                        needleRangeMarkPos.isValid = true;
                        needleRangesMarkPos.Add(needleRangeMarkPos);
                    }
                }
            }
            // When no row has a Left or Right mark, there is nothing to pair or clear.
            if (!needleRangesMarkPos.Any()) return;

            // Marks for a needle keep the order of State.Rows, because the list was built row by
            // row. Each valid Left pairs with the first later valid Right, greedily rather than
            // nested. For example, needle 5 with marks in rows 2(L), 4(L), 7(R) and 9(R) yields
            // the pairs (2,7) and (4,9).
            for (int ii = 0; ii < State.NrOfNeedles; ii++)
            {
                List<NeedleRangeMarkPos> range = needleRangesMarkPos.FindAll(e => e.pos == ii);
                if (range.Any())
                {
                    // The last entry is not tried as a Left, since no later entry could close it.
                    for (int i = 0; i < range.Count - 1; i++)
                    {
                        if (range[i].mark == NeedleRangeMark.Left && range[i].isValid)
                        {
                            for (int j = i + 1; j < range.Count; j++)
                            {
                                if (range[j].mark == NeedleRangeMark.Right && range[j].isValid)
                                {
                                    ChangeNeedleAction(range[i].row, range[j].row, ii);
                                    // Invalidating both marks means each mark closes at most one
                                    // pair. A Left with no later valid Right changes nothing.
                                    range[i].isValid = false;
                                    range[j].isValid = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Erases every Left/Right mark, including unpaired ones. The row is written back only
            // when at least one mark changed.
            foreach (var row in State.Rows)
            {
                bool modified = false;
                INeedleDataRangeMarksRw rangeMarks = row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                for (int m = 0; m < rangeMarks.Length; m++)
                {
                    if (rangeMarks[m] == (NeedleRangeMark.Left) || rangeMarks[m] == (NeedleRangeMark.Right))
                    {
                        rangeMarks[m] = (NeedleRangeMark.None);
                        modified = true;
                    }
                }

                if (modified)
                {
                    row.Set(NeedleDataKind.NeedleRangeMarks, rangeMarks);
                }
            }
        }

        /// <summary>
        /// Remaps the front and rear action at one needle position in every knit row strictly
        /// between the two rows: Knit_L/Knit_D become Knit_B, Tuck_F becomes Tuck_E, Slip_T/Slip_A
        /// become Slip_R, and No_M becomes No_Mo.
        /// </summary>
        private void ChangeNeedleAction(IRowData fromRow, IRowData toRow, int position)
        {
            // A missing bound row makes the call do nothing.
            if (fromRow == null || toRow == null) return;
            // Both bounds are exclusive. With fromRow index 3 and toRow index 7, rows 4, 5 and 6
            // are visited. Adjacent or reversed bounds visit no row.
            for (int row = fromRow.RowIndex + 1; row < toRow.RowIndex; row++)
            {
                IRowData newRow = State.GetRowByIndex(row);
                // Rows that are not knit rows keep their actions unchanged.
                if (newRow.IsKnitRow)
                {
                    bool modified_front = false;
                    bool modified_rear = false;
                    INeedleDataNeedleActionFrontRw needleActionFront =
                        newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRearRw needleActionRear =
                        newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                    if (needleActionFront[position] == NeedleActionId.Knit_L || needleActionFront[position] == NeedleActionId.Knit_D)
                    {
                        needleActionFront[position] = NeedleActionId.Knit_B;
                        modified_front = true;
                    }

                    if (needleActionFront[position] == NeedleActionId.Tuck_F)
                    {
                        needleActionFront[position] = NeedleActionId.Tuck_E;
                        modified_front = true;
                    }

                    if (needleActionFront[position] == NeedleActionId.Slip_T || needleActionFront[position] == NeedleActionId.Slip_A)
                    {
                        needleActionFront[position] = NeedleActionId.Slip_R;
                        modified_front = true;
                    }

                    if (needleActionFront[position] == NeedleActionId.No_M)
                    {
                        needleActionFront[position] = NeedleActionId.No_Mo;
                        modified_front = true;
                    }

                    if (needleActionRear[position] == NeedleActionId.Knit_L || needleActionRear[position] == NeedleActionId.Knit_D)
                    {
                        needleActionRear[position] = NeedleActionId.Knit_B;
                        modified_rear = true;
                    }

                    if (needleActionRear[position] == NeedleActionId.Tuck_F)
                    {
                        needleActionRear[position] = NeedleActionId.Tuck_E;
                        modified_rear = true;
                    }

                    if (needleActionRear[position] == NeedleActionId.Slip_T || needleActionRear[position] == NeedleActionId.Slip_A)
                    {
                        needleActionRear[position] = NeedleActionId.Slip_R;
                        modified_rear = true;
                    }

                    if (needleActionRear[position] == NeedleActionId.No_M)
                    {
                        needleActionRear[position] = NeedleActionId.No_Mo;
                        modified_rear = true;
                    }

                    // Each side is written back only when one of its checks changed the value.
                    if (modified_front)
                    {
                        newRow.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                    }
                    if (modified_rear)
                    {
                        newRow.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts rowsWithCastOff and splits it into runs whose RowIndex values increase by one,
        /// then merges each run. For example, indexes 3,4,5,8,9 give the run [3,4,5], which is
        /// flushed at the 5→8 gap, and then [8,9], which is flushed on the last iteration.
        /// </summary>
        private void ShiftRowsWithCastOffTogether()
        {
            // With zero or one cast-off row no run of two can exist.
            if (rowsWithCastOff.Count <= 1) return;
            // The adjacency test below compares list neighbours, so it depends on this sorted
            // order.
            rowsWithCastOff.Sort(new RowComparer());
            List<IRowData> contiguesRows = new List<IRowData>();

            for (int i = 0; i < rowsWithCastOff.Count - 1; i++)
            {
                if (rowsWithCastOff[i].RowIndex + 1 == rowsWithCastOff[i + 1].RowIndex)
                {
                    // A middle row is the second row of one pair and the first of the next, so
                    // Contains keeps it from being added twice.
                    if (!contiguesRows.Contains(rowsWithCastOff[i]))
                        contiguesRows.Add(rowsWithCastOff[i]);
                    if (!contiguesRows.Contains(rowsWithCastOff[i + 1]))
                        contiguesRows.Add(rowsWithCastOff[i + 1]);
                }
                else
                {
                    // A gap ends the current run. The overload ignores lists with fewer than two
                    // rows, so flushing an empty list is harmless.
                    ShiftRowsWithCastOffTogether(contiguesRows);
                    contiguesRows.Clear();
                }

                // The loop has no step after the last pair, so the final run is flushed here. If
                // the last pair was a gap, the list was just cleared and nothing happens.
                if (i == rowsWithCastOff.Count - 2)
                {
                    ShiftRowsWithCastOffTogether(contiguesRows);
                }
            }
        }

        /// <summary>
        /// Merges every row after the first into the first row. At each needle where a later row
        /// has a front or rear action other than Stitch, Tuck or Empty, that action is copied
        /// together with the row's KeKey and X/Y offsets. The later row is then removed from State.
        /// </summary>
        private void ShiftRowsWithCastOffTogether(List<IRowData> contiguesRows)
        {
            // Nothing to merge unless there are at least two rows.
            if (contiguesRows == null || contiguesRows.Count < 2) return;
            IRowData firstRow = contiguesRows.First();
            // These writable copies are taken once and reused across all merged rows, so changes
            // accumulate in them.
            INeedleDataKeKeyRw keKeyFirstRow = firstRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            INeedleDataKeOffsetXRw offsetXFirstRow = firstRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            INeedleDataKeOffsetYRw offsetYFirstRow = firstRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            INeedleDataNeedleActionFrontRw needleActionFrontFirstRow =
                firstRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            INeedleDataNeedleActionRearRw needleActionRearFirstRow =
                firstRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            // The walk runs from the last row back to the second. When several rows have a special
            // action on the same needle, the one nearest the first row writes last and wins.
            for (int i = contiguesRows.Count - 1; i >= 1; i--)
            {
                IRowData rowToRemove = contiguesRows[i];
                INeedleDataNeedleActionFront needleActionFrontRowToRemove = rowToRemove.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear needleActionRearRowToRemove = rowToRemove.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                INeedleDataKeKey keKeyRowToRemove = rowToRemove.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                INeedleDataKeOffsetX offsetXRowToRemove = rowToRemove.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                INeedleDataKeOffsetY offsetYRowToRemove = rowToRemove.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);

                // The loop is bounded by the front length but indexes the rear, KeKey and offset
                // data with the same j, so it relies on equal lengths.
                for (int j = 0; j < needleActionFrontRowToRemove.Length; j++)
                {
                    if ((needleActionFrontRowToRemove[j] != NeedleActionId.Stitch) &&
                        (needleActionFrontRowToRemove[j] != NeedleActionId.Tuck) &&
                        (needleActionFrontRowToRemove[j] != NeedleActionId.Empty))
                    {
                        needleActionFrontFirstRow[j] = needleActionFrontRowToRemove[j];
                        keKeyFirstRow[j] = keKeyRowToRemove[j];
                        offsetXFirstRow[j] = offsetXRowToRemove[j];
                        offsetYFirstRow[j] = offsetYRowToRemove[j];
                    }

                    if ((needleActionRearRowToRemove[j] != NeedleActionId.Stitch) &&
                        (needleActionRearRowToRemove[j] != NeedleActionId.Tuck) &&
                        (needleActionRearRowToRemove[j] != NeedleActionId.Empty))
                    {
                        needleActionRearFirstRow[j] = needleActionRearRowToRemove[j];
                        // KeKey and offsets are shared by both sides. When front and rear both
                        // qualify, they copy the same values from the same row and needle.
                        keKeyFirstRow[j] = keKeyRowToRemove[j];
                        offsetXFirstRow[j] = offsetXRowToRemove[j];
                        offsetYFirstRow[j] = offsetYRowToRemove[j];
                    }
                }
                // The accumulated data is written before the source row is removed.
                firstRow.Set(NeedleDataKind.NeedleActionFront, needleActionFrontFirstRow);
                firstRow.Set(NeedleDataKind.NeedleActionRear, needleActionRearFirstRow);
                firstRow.Set(NeedleDataKind.KeKey, keKeyFirstRow);
                firstRow.Set(NeedleDataKind.KeOffsetX, offsetXFirstRow);
                firstRow.Set(NeedleDataKind.KeOffsetY, offsetYFirstRow);
                State.RemoveRow(rowToRemove);
            }
        }

        /// <summary>
        /// Handles rowsWithKickBack one vRowIndex at a time, in four groups: in-left, in-right,
        /// out-left and out-right. For each non-empty group, the row of the group's first entry is
        /// given to every entry, and SetKickBackRow is called from the last entry to the first. For
        /// example, entries A, B and C of one group are passed in the order C, B, A, all carrying
        /// A.row.
        /// </summary>
        private void ComputeRowsForKickBack()
        {
            // The set ensures each virtual row index is processed once, however many records share
            // it.
            HashSet<int> vRowNumbers = new HashSet<int>();
            foreach (var kb in rowsWithKickBack)
            {
                vRowNumbers.Add(kb.vRowIndex);
            }

            foreach (var number in vRowNumbers)
            {
                // In - Left
                List<InsertInfoKickBack> LeftFrontIn = rowsWithKickBack.FindAll(e => e.vRowIndex == number && e.isKnitIn == true && e.isLeft == true);
                if (LeftFrontIn.Any())
                {
                    // The row is read before Reverse, so it comes from the entry that appears
                    // first in rowsWithKickBack.
                    IRowData row = LeftFrontIn.First().row;
                    LeftFrontIn.Reverse();
                    foreach (var kickBack in LeftFrontIn)
                    {
                        // FindAll returns the same record objects, so this assignment is also
                        // visible through rowsWithKickBack.
                        kickBack.row = row;
                        SetKickBackRow(kickBack);
                    }
                }

                // In - Right
                LeftFrontIn = rowsWithKickBack.FindAll(e => e.vRowIndex == number && e.isKnitIn == true && e.isLeft == false);
                // The same grouping for knit-in records on the right side; the list variable is
                // reused for all four groups.
                if (LeftFrontIn.Any())
                {
                    IRowData row = LeftFrontIn.First().row;
                    LeftFrontIn.Reverse();
                    foreach(var kickBack in LeftFrontIn)
                    { 
                        kickBack.row = row;
                        SetKickBackRow(kickBack);
                    }
                }

                // Out - Left
                LeftFrontIn = rowsWithKickBack.FindAll(e => e.vRowIndex == number && e.isKnitIn == false && e.isLeft == true);
                // The same grouping for knit-out records on the left side.
                if (LeftFrontIn.Any())
                {
                    IRowData row = LeftFrontIn.First().row;
                    LeftFrontIn.Reverse();
                    foreach (var kickBack in LeftFrontIn)
                    {
                        kickBack.row = row;
                        SetKickBackRow(kickBack);
                    }
                }

                // Out - Right
                LeftFrontIn = rowsWithKickBack.FindAll(e => e.vRowIndex == number && e.isKnitIn == false && e.isLeft == false);
                // The same grouping for knit-out records on the right side.
                if (LeftFrontIn.Any())
                {
                    IRowData row = LeftFrontIn.First().row;
                    LeftFrontIn.Reverse();
                    foreach (var kickBack in LeftFrontIn)
                    {
                        kickBack.row = row;
                        SetKickBackRow(kickBack);
                    }
                }
            }
        }

        /// <summary>
        /// A row is removed when In_0 is the only id in both its front and rear Occurrences.
        /// Otherwise, on each side that contains In_0, the color index and yc definition color key
        /// are set to Key16.Empty at every In_0 needle whose color key is not 0.
        /// </summary>
        private void CleanOutsideForm()
        {
            // Iterates a snapshot because rows may be removed from State inside the loop.
            foreach (var row in State.Rows.ToList())
            {
                INeedleDataNeedleAction needleActionF = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleAction needleActionR = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
                List<NeedleActionId> actionF = needleActionF.Occurrences.ToList();
                List<NeedleActionId> actionR = needleActionR.Occurrences.ToList();
                bool actF = actionF.Contains(NeedleActionId.In_0);
                bool actR = actionR.Contains(NeedleActionId.In_0);
                // Contains combined with Count == 1 means In_0 is the only listed id on that side.
                if (actF && actR && actionF.Count == 1 && actionR.Count == 1)
                {
                    State.RemoveRow(row);
                }
                else
                {
                    if ((actF))
                    {
                        INeedleDataColorIndexFront indexF = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                        INeedleDataYcDefinitionColorKeyFront ycFront = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);
                        INeedleDataColorIndexFrontRw _indexF  = null;
                        INeedleDataYcDefinitionColorKeyFrontRw _ycFront = null;
                        for (int i = 0; i < needleActionF.Length; i++)
                        {
                            // Needles whose color key is already 0 are left untouched.
                            if (needleActionF[i] == NeedleActionId.In_0 && indexF[i].Key != 0)
                            {
                                // The writable copies are created lazily, so rows with nothing to
                                // clear are neither copied nor written back.
                                if(_indexF == null)
                                {
                                    _indexF = indexF.GetWriteable();
                                    _ycFront = ycFront.GetWriteable();
                                }

                                _indexF[i] = Key16.Empty;
                                _ycFront[i] = Key16.Empty;
                            }
                        }

                        // Written back only when at least one needle was cleared.
                        if(_indexF != null)
                        { 
                        row.Set(NeedleDataKind.ColorIndexFront, _indexF);
                        row.Set(NeedleDataKind.YcDefinitionColorKeyFront, _ycFront);
                        }
                    }

                    // The rear side follows the same rule with the rear color index and rear yc
                    // key.
                    if (actR)
                    {
                        INeedleDataColorIndexRear indexR = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                        INeedleDataYcDefinitionColorKeyRear ycRear = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear);
                        INeedleDataColorIndexRearRw _indexR = null;
                        INeedleDataYcDefinitionColorKeyRearRw _ycRear = null;
                        for (int i = 0; i < needleActionR.Length; i++)
                        {
                            if (needleActionR[i] == NeedleActionId.In_0 && indexR[i].Key != 0)
                            {
                                if (_indexR == null)
                                {
                                    _indexR = indexR.GetWriteable();
                                    _ycRear = ycRear.GetWriteable();
                                }

                                _indexR[i] = Key16.Empty;
                                _ycRear[i] = Key16.Empty;
                            }
                        }

                        if(_indexR != null)
                        { 
                        row.Set(NeedleDataKind.ColorIndexRear, _indexR);
                        row.Set(NeedleDataKind.YcDefinitionColorKeyRear, _ycRear);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Finds the next row with the same yc color
        /// Ignores kickback rows inserted
        /// </summary>
        private IRowData GetNextOverwriteRow(IRowData row, Key16 ycColor)
        {
            // Walks State.GetNextRow from the given row. It returns the first row, not listed in
            // kickBackRowsInserted, whose YcColorRanges list has a range with SingleMainYcColor
            // equal to ycColor.Key, or null at the end of the rows.
            IRowData nextRow = row;
            while ((nextRow = State.GetNextRow(nextRow)) != null)
            {
                if (!kickBackRowsInserted.Contains(nextRow))
                {
                    List<YcRangeInfo> ranges = null;
                    // Rows without this metadata, or whose metadata item is not a
                    // CustomMetaDataItem, are skipped.
                    if (nextRow.MetaData.GetCustomMetaData("YcColorRanges") is CustomMetaDataItem metaDataItem)
                    {
                        // The value must be a List<YcRangeInfo>; any other type makes this cast
                        // throw.
                        ranges = (List<YcRangeInfo>)metaDataItem.Value;
                    }
                    if (ranges != null && ranges.Count > 0)
                    {
                        if (ranges.Any(x => x.SingleMainYcColor == ycColor.Key))
                        {
                            return nextRow;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the overwrite row downwards
        /// </summary>
        private IRowData FindOverwriteRowDownwards(IRowData row, Key16 ycColor)
        {
            // Same search as GetNextOverwriteRow, but it walks with State.GetPreviousRow and also
            // skips rows listed in knotRowsInserted.
            IRowData nextRow = row;
            while ((nextRow = State.GetPreviousRow(nextRow)) != null)
            {
                if (!knotRowsInserted.Contains(nextRow) && !kickBackRowsInserted.Contains(nextRow))
                {
                    List<YcRangeInfo> ranges = null;
                    if (nextRow.MetaData.GetCustomMetaData("YcColorRanges") is CustomMetaDataItem metaDataItem)
                    {
                        ranges = (List<YcRangeInfo>)metaDataItem.Value;
                    }
                    if (ranges != null && ranges.Count > 0)
                    {
                        if (ranges.Any(x => x.SingleMainYcColor == ycColor.Key))
                        {
                            return nextRow;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies control data over to inserted row
        /// - row data controls are copied over
        /// - pattern data source references are cloned and set
        /// - prepared pattern data reference isn't copied
        /// - clean up color detects
        /// </summary>
        private void CopyControlDataFromOrgRowToInsertedRow(IRowData rowOrg, IRowData rowInserted)
        {
            // The two daily meter kinds are the needle data kinds passed to CopyRowData along with
            // the control kinds.
            NeedleDataKind[] patternDataKinds = [NeedleDataKind.DailyMeterFirstOcc, NeedleDataKind.DailyMeterLastOcc];
            List<ControlDataKind> controlDataCopyKinds = new List<ControlDataKind>();
            // The copy group depends on whether the inserted row is a knit row.
            if (rowInserted.IsKnitRow)
            {
                controlDataCopyKinds = ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertKnitRow, true).ToList();
            }
            else
            {
                controlDataCopyKinds = ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow, true).ToList();
            }

            // List.Remove does nothing if the kind is absent from the group.
            controlDataCopyKinds.Remove(ControlDataKind.PreparedPatternData);

            rowInserted.CopyRowData(rowOrg, controlDataCopyKinds.ToArray(), patternDataKinds, true, false, false);
            // This must come after CopyRowData, or the copy could set color detects on the
            // inserted row again.
            rowInserted.Set(ControlDataKind.ColorDetects, (IControlDataBaseRw)null);
            // Each clone gives the inserted row its own source row and source needle data object.
            rowInserted.Set(NeedleDataKind.SourceRow, (INeedleDataBaseRw)rowOrg.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
            rowInserted.Set(NeedleDataKind.SourceNeedle, (INeedleDataBaseRw)rowOrg.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
        }
        /// <summary>
        /// Invoke runs UpdateTransactionClient on the UI dispatcher and waits for it to finish. The
        /// message box is then shown from the calling thread, which stays blocked until the box is
        /// closed.
        /// </summary>
        private void DebugBreak(string msg)
        {
            ApplicationSettings.UIDispatcher.Invoke(() =>
            {
                State.UpdateTransactionClient();

            });
            MessageBox.Show(msg);
        }

        /// <summary>
        /// Check if a knit insert row is overwriting other colors
        /// </summary>
        private bool IsOverwriteOtherColors(KnitInsertInfo insertInfo)
        {
            // Reads the YcColorRanges list of the reference row and looks for a range that uses
            // neither the insert's yc definition color key nor a matching single yc definition
            // color and whose span overlaps the insert span. For example, with ranges using colors
            // 5 and 7, an insert of color 5 that overlaps the color 7 range returns true, while
            // one overlapping only the color 5 range returns false.
            List<YcRangeInfo> yc_ranges = null;
            if (insertInfo.refRow.MetaData.GetCustomMetaData("YcColorRanges") is CustomMetaDataItem metaDataItem)
            {
                yc_ranges = (List<YcRangeInfo>)metaDataItem.Value;
            }
            // With no ranges, or only one, the check reports no overwrite.
            if (yc_ranges == null || yc_ranges.Count <= 1)
            {
                return false;
            }
            foreach (var yc_range in yc_ranges)
            {
                if(!yc_range.UsedColors.Any(x => x.YcDefinitionColor == insertInfo.ycDefinitionColor.Key || x.SingleYcDefinitionColor == insertInfo.ycDefinitionColor.Key))
                { 
                    // The false argument and the discarded out value are passed through to
                    // SpansOverlap; the first overlapping foreign range ends the search.
                    if (SpansOverlap(insertInfo.span, yc_range.Span, false, out _))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
