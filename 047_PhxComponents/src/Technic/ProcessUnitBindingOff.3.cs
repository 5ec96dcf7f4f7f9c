/*
 * Builds and orders the insert records for a binding-off region, and computes the racking for each
 * record. ComputeOverwriteRows walks the rows of actKeTile and makes a RangeInsertInfo for each
 * BindingOffMark row. It then searches forward and backward from the mark row so that further mark
 * and end template rows are matched to knitting rows of State. Every record gets its racking from
 * ComputeRackingForRow and is added to the shared insertList, which is sorted at the end.
 * InsertBindingOffInRange walks markRanges in order and chains their row offsets.
 * ComputeRackingForRow leaves its result in the actAbsoluteRacking field, so one call can see the
 * value left by the call before it.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Framework;
using System;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
    {
        #region private methods

        /// <summary>
        /// Fills insertList in three passes: the mark rows themselves, then template rows after the
        /// anchor mark row, then template rows before it. Each state row found moves
        /// actStateMarkRow on, so later template rows map to later (or earlier) knitting rows.
        /// </summary>
        private void ComputeOverwriteRows()
        {
            foreach (var rowData in actKeTile.RowList)
            {
                // Only BindingOffMark rows produce records in this first pass; start, end and
                // other rows are handled by the searches below or not at all.
                if (rowData.SymbolId == SymbolId.BindingOffMark)
                {
                    // With no range marks the row yields a single record at x 0 with length 0,
                    // tied to the mark row of actRangeInfo.
                    if (rowData.RangeMarkRanges == null)
                    {
                        var insertInfo = new RangeInsertInfo
                        {
                            keTile = actKeTile,
                            key = keRegionizedBindingOff.Key,
                            rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(rowData.RowIndex),
                            rowInState = actRangeInfo.Row,
                            xPosInKe = 0,
                            xPoxInState = 0,
                            length = 0,
                            color = (0 < actRangeInfo.Colors.Count) && (0 <= actRangeInfo.RefColorIndex) ? actRangeInfo.Colors[actRangeInfo.RefColorIndex] : Key16.Empty,
                            ycolor = (0 < actRangeInfo.Ycolors.Count) && (0 <= actRangeInfo.RefColorIndex) ? actRangeInfo.Ycolors[actRangeInfo.RefColorIndex] : Key16.Empty,
                            isInserted = false,
                            symbol = rowData.SymbolId
                        };

                        // The first CenterPunch symbol in the KE row's needle data sets xPosCp.
                        // For example, data [X, CenterPunch, CenterPunch] gives xPosCp 1 and hasCp
                        // true.
                        var needleDataS = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.CenterPunchSet);
                        if (needleDataS.Contains(SymbolId.CenterPunch))
                        {
                            insertInfo.xPosCp = needleDataS.ToList().FindIndex(e => e == SymbolId.CenterPunch);
                            insertInfo.hasCp = true;
                        }

                        insertInfo.isNotRangeMark = true;
                        insertInfo.isVJAvV = actRangeInfo.IsVjavV;
                        insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
                        // The racking is computed before the record is added, so the lookup of
                        // earlier records in ComputeRackingForRow cannot find this record itself.
                        ComputeRackingForRow(insertInfo, true, insertInfo.rowInState);
                        insertList.Add(insertInfo);
                    }
                    else
                    {
                        // One record is made per pair of a range mark on the KE row and a
                        // markRanges entry with the same mark; a mark with no matching entry adds
                        // nothing.
                        foreach (var rangeMarkItem in rowData.RangeMarkRanges)
                        {
                            foreach (var rmi in markRanges.Where(e => e.mark == rangeMarkItem.RangeMark))
                            {
                                var insertInfo = new RangeInsertInfo { keTile = actKeTile, key = keRegionizedBindingOff.Key };
                                // The needle bounds are inclusive: FromNeedle 3 and ToNeedle 7
                                // give length 5, with xPosInKe 3 and the state x position taken
                                // from the matching entry.
                                var length = rangeMarkItem.ToNeedle - rangeMarkItem.FromNeedle + 1;

                                insertInfo.rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(rowData.RowIndex);
                                insertInfo.rowInState = actRangeInfo.Row;
                                insertInfo.xPosInKe = rangeMarkItem.FromNeedle;
                                insertInfo.xPoxInState = rmi.xPos;
                                insertInfo.length = length;
                                insertInfo.color = (0 < actRangeInfo.Colors.Count) && (0 <= actRangeInfo.RefColorIndex) ? actRangeInfo.Colors[actRangeInfo.RefColorIndex] : Key16.Empty;
                                insertInfo.ycolor = (0 < actRangeInfo.Ycolors.Count) && (0 <= actRangeInfo.RefColorIndex) ? actRangeInfo.Ycolors[actRangeInfo.RefColorIndex] : Key16.Empty;
                                insertInfo.isInserted = false;
                                // Range-marked records start with hasCp false, and the check below
                                // leaves it false.
                                insertInfo.hasCp = false;
                                insertInfo.symbol = rowData.SymbolId;

                                var needleDataS = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.CenterPunchSet);
                                if (needleDataS.Contains(SymbolId.CenterPunch) && false /* other version: rangeMarkItem.RangeMark == NeedleRangeMark.NormalBindingOff */)
                                {
                                    insertInfo.xPosCp = needleDataS.ToList().FindIndex(e => e == SymbolId.CenterPunch);
                                    insertInfo.hasCp = true;
                                }

                                insertInfo.isNotRangeMark = false;
                                insertInfo.isVJAvV = actRangeInfo.IsVjavV;
                                insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
                                ComputeRackingForRow(insertInfo, true, insertInfo.rowInState);
                                insertList.Add(insertInfo);
                            }
                        }
                    }
                }
            }

            // The anchor is the first BindingOffMark row, else the first BindingOffMarkStart row.
            // If neither exists, FindIndex gives -1: the forward pass then scans from row 0 and
            // the backward pass does not run.
            var rows = actKeTile.RowList.ToList();
            var actKeMarkRow = rows.FindIndex(entry => entry.SymbolId == SymbolId.BindingOffMark);
            if (actKeMarkRow == -1)
            {
                actKeMarkRow = rows.FindIndex(entry => entry.SymbolId == SymbolId.BindingOffMarkStart);
            }

            // This is the state row index the searches move from. It is advanced or decreased once
            // per state row stepped over, not once per template row.
            var actStateMarkRow = actRangeInfo.Row.RowIndex;
            // colorInRow is not changed inside the loop, so every forward record gets the same
            // colour index.
            var colorInRow = actRangeInfo.RefColorIndex + 1;

            // Only rows without range marks and with symbol BindingOffMark or BindingOffMarkEnd
            // are matched here. Other rows are skipped and do not move the state position.
            for (var next = actKeMarkRow + 1; next < rows.Count; next++)
            {
                if (rows[next].RangeMarkRanges == null)
                {
                    if (rows[next].SymbolId == SymbolId.BindingOffMark || rows[next].SymbolId == SymbolId.BindingOffMarkEnd)
                    {
                        // Steps through State from the current position to the next row that knits
                        // within FromNeedle..ToNeedle. Non-knitting rows in between are passed
                        // over.
                        var nextRowInState = State.GetRowByIndex(actStateMarkRow);
                        while ((nextRowInState = State.GetNextRow(nextRowInState)) != null)
                        {
                            actStateMarkRow++;
                            if (sharedMethods.IsRangeKnitting(nextRowInState, actRangeInfo.FromNeedle, actRangeInfo.ToNeedle))
                            {
                                break;
                            }
                        }

                        // If State runs out before a knitting row is found, no record is made for
                        // this template row.
                        if (nextRowInState != null)
                        {
                            var insertInfo = new RangeInsertInfo
                            {
                                keTile = actKeTile,
                                key = keRegionizedBindingOff.Key,
                                rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(rows[next].RowIndex),
                                rowInState = nextRowInState,
                                xPosInKe = 0,
                                xPoxInState = 0,
                                length = 0
                            };
                            // Colors must be non-empty here, because an integer remainder by zero
                            // throws. For example, 3 colours with RefColorIndex 2 give (2 + 1) % 3
                            // = 0. Ycolors is indexed with the same i, so it needs at least as
                            // many entries.
                            var i = Math.Abs(colorInRow % actRangeInfo.Colors.Count);
                            insertInfo.color = actRangeInfo.Colors[i];
                            insertInfo.ycolor = actRangeInfo.Ycolors[i];
                            insertInfo.isInserted = false;
                            insertInfo.symbol = rows[next].SymbolId;

                            var needleDataS = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.CenterPunchSet);
                            if (needleDataS.Contains(SymbolId.CenterPunch))
                            {
                                insertInfo.xPosCp = needleDataS.ToList().FindIndex(e => e == SymbolId.CenterPunch);
                                insertInfo.hasCp = true;
                            }

                            insertInfo.isNotRangeMark = true;
                            insertInfo.isVJAvV = actRangeInfo.IsVjavV;
                            insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
                            // These rows are matched to real state rows, so the racking can read
                            // the neighbouring state rows directly.
                            ComputeRackingForRow(insertInfo, true, insertInfo.rowInState);
                            insertList.Add(insertInfo);
                        }
                    }
                }
            }

            // Resets both the state position and the colour index so the backward pass also starts
            // at the mark row of actRangeInfo.
            actStateMarkRow = actRangeInfo.Row.RowIndex;
            colorInRow = actRangeInfo.RefColorIndex - 1;
            for (var previous = actKeMarkRow - 1; previous >= 0; previous--)
            {
                if (rows[previous].RangeMarkRanges == null)
                {
                    if (rows[previous].SymbolId == SymbolId.BindingOffMark || rows[previous].SymbolId == SymbolId.BindingOffMarkEnd)
                    {
                        // Starts from the current state position, which moves further back after
                        // each matched template row.
                        var rowInState = State.GetRowByIndex(actStateMarkRow);

                        // Mirror of the forward search. When no earlier knitting row exists, this
                        // template row is dropped.
                        while ((rowInState = State.GetPreviousRow(rowInState)) != null)
                        {
                            actStateMarkRow--;
                            if (sharedMethods.IsRangeKnitting(rowInState, actRangeInfo.FromNeedle, actRangeInfo.ToNeedle))
                            {
                                break;
                            }
                        }

                        if (rowInState == null)
                        {
                            continue;
                        }

                        // Same shape as the forward records: x 0, length 0, tied to the knitting
                        // state row that was found.
                        var insertInfo = new RangeInsertInfo
                        {
                            keTile = actKeTile,
                            key = keRegionizedBindingOff.Key,
                            rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(rows[previous].RowIndex),
                            rowInState = rowInState,
                            xPosInKe = 0,
                            xPoxInState = 0,
                            length = 0
                        };

                        // Going backwards starts from RefColorIndex - 1, which can be negative.
                        // With 3 colours and RefColorIndex 0, the index wraps round to 2, so the
                        // backward cycle mirrors the forward one.
                        var i = ((colorInRow % actRangeInfo.Colors.Count) + actRangeInfo.Colors.Count) % actRangeInfo.Colors.Count;
                        // Like the forward pass, every backward record shares this one colour
                        // index, because colorInRow stays fixed.
                        insertInfo.color = actRangeInfo.Colors[i];
                        insertInfo.ycolor = actRangeInfo.Ycolors[i];
                        insertInfo.isInserted = false;
                        insertInfo.symbol = rows[previous].SymbolId;

                        var needleDataS = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.CenterPunchSet);
                        if (needleDataS.Contains(SymbolId.CenterPunch))
                        {
                            insertInfo.xPosCp = needleDataS.ToList().FindIndex(e => e == SymbolId.CenterPunch);
                            insertInfo.hasCp = true;
                        }

                        insertInfo.isNotRangeMark = true;
                        insertInfo.isVJAvV = actRangeInfo.IsVjavV;
                        insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
                        ComputeRackingForRow(insertInfo, true, insertInfo.rowInState);
                        insertList.Add(insertInfo);
                    }
                }
            }

            // The passes append records out of row order (mark rows, then forward rows, then
            // backward rows); RangeComparer sets the final order of insertList.
            insertList.Sort(new RangeComparer());
        }

        /// <summary>
        /// Does nothing unless mark ranges were found. Otherwise it adds the rows of each
        /// markRanges entry in list order, each starting where the previous one ended.
        /// </summary>
        private void InsertBindingOffInRange()
        {
            if (!isMarkRangesFound)
            {
                return;
            }

            // The offset begins at the state mark row and grows by the row count that
            // AddRowsOfMarkRangeToInsertList returns for each range.
            var offset = actRangeInfo.Row.RowIndex;
            foreach (var markRange in markRanges)
            {
                var yOffset = 0;
                // NormalNeedleRange2, 3 and 4 take entries 0, 1 and 2 of the y-offset list when it
                // is long enough; any other mark, or a short list, keeps yOffset 0. With two
                // entries, NormalNeedleRange4 gets 0.
                if (NeedleRangeMark.NormalNeedleRange2 == markRange.mark && yoffsetsOfMarkNeedleRanges != null && 0 < yoffsetsOfMarkNeedleRanges.Count)
                {
                    yOffset = yoffsetsOfMarkNeedleRanges[0];
                }

                if (NeedleRangeMark.NormalNeedleRange3 == markRange.mark && yoffsetsOfMarkNeedleRanges != null && 1 < yoffsetsOfMarkNeedleRanges.Count)
                {
                    yOffset = yoffsetsOfMarkNeedleRanges[1];
                }

                if (NeedleRangeMark.NormalNeedleRange4 == markRange.mark && yoffsetsOfMarkNeedleRanges != null && 2 < yoffsetsOfMarkNeedleRanges.Count)
                {
                    yOffset = yoffsetsOfMarkNeedleRanges[2];
                }

                // yOffset is passed by ref, but it is reset to 0 for each range, so a change made
                // by the callee does not reach the next range.
                offset += AddRowsOfMarkRangeToInsertList(markRange.mark, markRange.xPos, offset, ref yOffset);
            }
        }

        /// <summary>
        /// Sets rackingRear, hasKeRowRackValue and possibly isVJAvV on insertInfo, using the
        /// keRacking entry whose row index matches the KE row. Calls in this part always pass
        /// isOverwriteRow true.
        /// </summary>
        private void ComputeRackingForRow(RangeInsertInfo insertInfo, bool isOverwriteRow, IRowData rowInState)
        {
            // The additional front and rear racking are read only with hasKeAdditionalNB on an
            // mcType_t machine; a missing value becomes 0.
            if (hasKeAdditionalNB && mcTypeKind == McTypeKind.mcType_t)
            {
                insertInfo.rackingAdditionalFront = insertInfo.rowInKe.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value ?? 0;
                insertInfo.rackingAdditionalRear = insertInfo.rowInKe.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value ?? 0;
            }

            var keRackingInfo = keRacking.Find(entry => entry.rowIndex == insertInfo.rowInKe.RowIndex);
            if (false /* other version: keRackingInfo.max == RackingMax.Min */)
            {
                var remainder = maxRacking - startRackingInfo.value;
                if (remainder < 0)
                {
                    startRackingInfo.value -= (sbyte)(maxRacking * 2);
                }

                if (remainder > 0)
                {
                    actAbsoluteRacking = (sbyte) -(startRackingInfo.value / 2);
                }
                else
                {
                    actAbsoluteRacking = (sbyte) -maxRacking;
                }
            }
            else if (false /* other version: keRackingInfo.max == RackingMax.Max */)
            {
                var remainder = maxRacking + startRackingInfo.value;
                if (remainder < 0)
                {
                    startRackingInfo.value += (sbyte)(maxRacking * 2);
                }

                if (remainder > 0)
                {
                    actAbsoluteRacking = (sbyte) -(startRackingInfo.value / 2);
                }
                else
                {
                    actAbsoluteRacking = maxRacking;
                }
            }
            else if (keRackingInfo.relation == RackingRelation.Absolute)
            {
                if (isOverwriteRow)
                {
                    if (!keRackingInfo.hasKeRowRackValue)
                    {
                        actAbsoluteRacking = rowInState != null ? rowInState.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0 : (sbyte)0;
                    }
                    else
                    {
                        actAbsoluteRacking = (sbyte)keRackingInfo.value;
                    }
                }
                else
                {
                    if (!keRackingInfo.hasKeRowRackValue)
                    {
                        var prevRow = rowInState != null ? State.GetPreviousRow(rowInState) : null;
                        actAbsoluteRacking = prevRow != null ? prevRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0 : (sbyte)0;
                    }
                    else
                    {
                        actAbsoluteRacking = (sbyte)keRackingInfo.value;
                    }
                } 
            }
            else
            {
                // Relative racking adds the KE value to a base: the previous state row's rear
                // racking, or, without a state row, the rackingRear of an already listed record on
                // the row before insertInfo.rowInState. When no base is found, actAbsoluteRacking
                // keeps the value left by the previous call.
                if (rowInState != null)
                {
                    var prevRow = State.GetPreviousRow(rowInState);
                    if (prevRow != null)
                    {
                        actAbsoluteRacking = prevRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
                    }
                }
                else
                {
                    var prevRow = State.GetPreviousRow(insertInfo.rowInState);
                    if (prevRow != null)
                    {
                        var lastInsertedInfo = insertList.Find(e => e.rowInState.RowIndex == prevRow.RowIndex);
                        if (lastInsertedInfo != null)
                        {
                            actAbsoluteRacking = lastInsertedInfo.rackingRear;
                        }
                    }
                }

                // For example, a base of 2 and a KE value of -1 give 1. The cast to sbyte wraps if
                // the sum leaves -128..127.
                actAbsoluteRacking += (sbyte)keRackingInfo.value;
            }

            // isVJAvV set earlier from actRangeInfo is kept; the racking entry can only turn it
            // on.
            insertInfo.isVJAvV = insertInfo.isVJAvV || keRackingInfo.isVJAvV;
            insertInfo.rackingRear = actAbsoluteRacking;
            insertInfo.hasKeRowRackValue = keRackingInfo.hasKeRowRackValue;
        }

        #endregion private methods
    }
}
