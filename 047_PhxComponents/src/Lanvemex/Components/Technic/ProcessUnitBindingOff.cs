/*
 * Reworks the binding-off ranges held by the process unit so their symbols sit on suitable earlier
 * knit rows. Ranges on one row and piece whose first colour is a multi-system colour are paired as
 * 2YC, moved together to an earlier row, and then removed from bindingOffRanges. Ranges that touch
 * a shape border on one side only are moved back to a knit row with the matching carriage
 * direction. The needle area they leave behind is cleared in the skipped rows and in the following
 * rows that stay empty or hold only end-of-border actions. Last, any range covered by another
 * range on the same row is discarded.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
    {
        #region Update Shape Borders
        /// <summary>
        /// Runs three phases over bindingOffRanges: pairing and shifting 2YC ranges, moving
        /// single-sided shape-border ranges to earlier rows, and dropping covered ranges. Each step
        /// ends by returning true.
        /// </summary>
        private bool AdjustShapeBorder()
        {
            ITableRefMultiSystemColor colors = PatternProject.TableMultiSystemColor;

            foreach (RangeInfo range in bindingOffRanges)
            {
                if (range.IsTwoYc == false)
                {
                    // A range can start a pair only if its first colour is a multi-system colour
                    // whose table entry holds at least two colour keys.
                    if ((range.Colors.FirstOrDefault().GetTableColorType() == TableColorTypes.MultiSystemColor) &&
                        colors.ToList().Find(entry => entry.Key.Key == range.Colors.FirstOrDefault().Key).ColorKeys.Count() >= 2)
                    {
                        // The inner loop does not check the partner's number of colour keys; it
                        // needs only the partner's first colour to be a multi-system colour.
                        foreach (RangeInfo rangeInfo in bindingOffRanges)
                        {
                            if (rangeInfo.IsTwoYc == false)
                            {
                                // A partner must be a different object on the same piece and row
                                // index, with a different original start needle, so a range is
                                // never paired with itself.
                                if (!ReferenceEquals(range, rangeInfo) &&
                                    (range.MultiPieceNumber == rangeInfo.MultiPieceNumber) &&
                                    (range.Row.RowIndex == rangeInfo.Row.RowIndex) &&
                                    (range.FromNeedleOrg != rangeInfo.FromNeedleOrg) &&
                                    (rangeInfo.Colors.FirstOrDefault().GetTableColorType() == TableColorTypes.MultiSystemColor))
                                {
                                    // 2YC
                                    RangeInfoPair2Yc rangeInfoPair2Yc = new RangeInfoPair2Yc();
                                    // The pair is ordered by original start needle; for example,
                                    // starts 40 and 12 make the range at 12 rangeLeft.
                                    if (range.FromNeedleOrg < rangeInfo.FromNeedleOrg)
                                    {
                                        rangeInfoPair2Yc.rangeLeft  = range;
                                        rangeInfoPair2Yc.rangeRight = rangeInfo;
                                    }
                                    else
                                    {
                                        rangeInfoPair2Yc.rangeLeft  = rangeInfo;
                                        rangeInfoPair2Yc.rangeRight = range;
                                    }

                                    // Flagging both ranges keeps the outer loop from using the
                                    // partner as a new starting range, and the break ends the
                                    // search after the first match, so each range ends up in at
                                    // most one pair.
                                    range.IsTwoYc = true;
                                    rangeInfo.IsTwoYc = true;

                                    bindingOffRanges2Yc.Add(rangeInfoPair2Yc);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // runs all 2YC ranges
            foreach (RangeInfoPair2Yc infoPair in bindingOffRanges2Yc)
            {
                // Each pair is shifted before the flagged ranges are removed, because the shift
                // works on the RangeInfo objects held in the pair.
                ShiftInfoPairToPrevRow(infoPair);
            }

            // From here on, bindingOffRanges holds only ranges that were not paired.
            bindingOffRanges.RemoveAll(entry => entry.IsTwoYc);

            foreach (RangeInfo info in bindingOffRanges)
            {
                // Only ranges with a shape border on exactly one side are moved; ranges bordered
                // on both sides or on neither side stay where they are.
                if (info.IsLeftSideAtShapeBorder != info.IsRightSideAtShapeBorder)
                {
                    IRowData row = info.Row;
                    // The direction is found with the range's own Ycolors on its current row and
                    // compared below with the direction stored in the range.
                    CarriageDirection? bindOffDir = GetCarriageDirection(row, info.FromNeedle, info.ToNeedle, info.Ycolors);
                    // The row after the original row is taken before any shift, because the
                    // clearing loop further down starts from it.
                    IRowData nextRow = State.GetNextRow(row);

                    // No end of a shape border anymore at the last row                    
                    if (nextRow == null && info.IsLeftSideAtShapeBorder && info.IsRightSideAtShapeBorder)
                        continue;

                    // No direction stitches, new binding off row
                    bool isNewBindingOffRow = false;

                    if (false /* other version: row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction is 
                        YpiInstructionKind.Yp or YpiInstructionKind.Gr or YpiInstructionKind.Ge or 
                        YpiInstructionKind.Ac or YpiInstructionKind.Rs */)
                        isNewBindingOffRow = true;

                    //Direct neighbor rows can have the same bind-off direction, because of color yarn (binding off colors need different directions). 
                    if (!isNewBindingOffRow && info.BindOffDirection == bindOffDir)
                        continue;


                    // The module data is looked up by the range's KeKey and then chosen by its
                    // multi-piece number; if no entry matches, the range is not moved.
                    if (dictKeRegionDatasFabricNumberLocal.TryGetValue(info.KeKey, out List<(byte, IRegionizedModuleData)> moduleDatas))
                    {
                        // Is the shape border not on the outermost edge
                        var pair = moduleDatas?.FirstOrDefault(i => i.Item1 == info.MultiPieceNumber);
                        IRegionizedModuleData moduleData = pair.HasValue ? pair.Value.Item2 : null;

                        if (moduleData != null)
                        {
                            // The tiles cover every row of the module, from 0 to NrOfRows - 1.
                            List<KeTile> tiles = moduleData.GetTilesOfKe(0, moduleData.StateData.NrOfRows - 1).ToList();

                            // A left border is moved only if some tile allows right-to-left
                            // knitting, and a right border only if some tile allows left-to-right
                            // knitting.
                            if (info.IsLeftSideAtShapeBorder)
                            {
                                if (tiles.Any(i => i.AttribValues.Directions.Contains(CarriageDirection.RightToLeft)) == false)
                                    continue;
                            }

                            if (info.IsRightSideAtShapeBorder)
                            {
                                if (tiles.Any(i => i.AttribValues.Directions.Contains(CarriageDirection.LeftToRight)) == false)
                                    continue;
                            }

                            // DistToKnit is set on the range before the shift, using the needle
                            // data of the original row.
                            GetDistToKnit(row, info, info.IsLeftSideAtShapeBorder);  
                            
                            // The returned row equals the original row when no matching earlier
                            // knit row exists, and in that case nothing below runs.
                            IRowData newRow = ShiftBindingOffSymbolsToPrevRow(row, info);

                            if (newRow.RowIndex != row.RowIndex)
                            {
                                // The cleared area stretches from the current needles to the
                                // original needles on the bordered side. For example, with a left
                                // border, FromNeedleOrg 20, FromNeedle 18 and ToNeedle 30, minSR
                                // is 18, maxSR is 30 and rangeLength is 13.
                                int minSR = info.FromNeedle;
                                int maxSR = info.ToNeedle;

                                if (info.IsLeftSideAtShapeBorder)
                                {
                                    minSR = Math.Min(info.FromNeedleOrg, info.FromNeedle);
                                }
                                else if (info.IsRightSideAtShapeBorder)
                                {
                                    maxSR = Math.Max(info.ToNeedleOrg, info.ToNeedle);
                                }

                                int rangeLength = maxSR - minSR + 1;

                            
                                // Clear all attribute values between the rows of the shape border
                                for (int rowIndex = newRow.RowIndex + 1; rowIndex < row.RowIndex; rowIndex++)
                                {
                                    IRowData rowTemp = State.GetRowByIndex(rowIndex);
                                    ClearRangeInRow(rowTemp, minSR, maxSR, clearOnlyLastRGroupEle: true);
                                }


                                // The first row below the old row is compared with the visual row
                                // of the old row; -1 is used when there is no following row.
                                int visualRowNo;
                                if (nextRow != null)
                                {
                                    visualRowNo = row.VisualRowNumber;
                                }
                                else
                                {
                                    visualRowNo = -1;
                                }

                                // Rows after the old row keep being cleared while they are empty
                                // on both beds, or while they share the previous row's visual row
                                // number and every action in the window is 1 or lower, a cast-off
                                // loop sinking, or a transfer. The first row that fails these
                                // tests stops the loop.
                                while (nextRow != null)
                                {
                                    // Sets formModuleKeys
                                    bool hasTransferInFormModules = nextRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                                        .GetWriteable()
                                        .Skip(info.FromNeedleOrg)
                                        .Take(rangeLength)
                                        .Any(entry => entry.Key != 0 && false /* other version: PatternProject.ModuleCollection.GetModuleType(entry) == ModuleTypes.Transfer */);

                                    // check if need to clear values
                                    INeedleDataNeedleActionFrontRw needleDataFrontRw = nextRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                    INeedleDataNeedleActionRearRw needleDataRearRw = nextRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                                    // The checked window starts at FromNeedleOrg and spans
                                    // rangeLength needles, while ClearRangeInRow is given minSR
                                    // and maxSR.
                                    NeedleActionId[] allRange_front = needleDataFrontRw.Skip(info.FromNeedleOrg).Take(rangeLength).ToArray();
                                    NeedleActionId[] allRange_back = needleDataRearRw.Skip(info.FromNeedleOrg).Take(rangeLength).ToArray();
                                    // Action ids whose byte value is 0 count as empty in the same
                                    // way as NeedleActionId.Undefined.
                                    bool noNA_in_front = !allRange_front.Any(entry => entry != NeedleActionId.Undefined && (byte)entry != 0);
                                    bool noNA_in_back = !allRange_back.Any(entry => entry != NeedleActionId.Undefined && (byte)entry != 0);

                                    bool endOfShapeBorderLeft = allRange_front.All(entry => (byte)entry <= 1u
                                    || entry.IsCastOffLoopSinking() || entry.IsTransfer());
                                    bool endOfShapeBorderRight = allRange_back.All(entry => (byte)entry <= 1u
                                    || entry.IsCastOffLoopSinking() || entry.IsTransfer());

                                    if (!hasTransferInFormModules && !(noNA_in_front && noNA_in_back) &&
                                        !(visualRowNo == nextRow.VisualRowNumber && endOfShapeBorderLeft && endOfShapeBorderRight))
                                        break;


                                    ClearRangeInRow(nextRow, minSR, maxSR, clearOnlyLastRGroupEle: true);
                                    // The visual row number moves along with each cleared row, so
                                    // each comparison is made with the row just before.
                                    visualRowNo = nextRow.VisualRowNumber;
                                    nextRow = State.GetNextRow(nextRow); 
                                }

                                // The original needles are reset to the moved position, and the
                                // update rows are set around info.Row, which the shift has already
                                // moved to the new row.
                                info.FromNeedleOrg = info.FromNeedle;
                                info.ToNeedleOrg = info.ToNeedle;
                                info.FirstUpdateRow = State.GetPreviousRow(info.Row);
                                info.LastUpdateRow = State.GetNextRow(info.Row);
                            }
                        }
                    }
                } 
            }


            // A range is dropped when another range on the same row starts at or before it and
            // ends at or after it. Of two identical ranges only the first is removed.
            foreach (RangeInfo range in bindingOffRanges)
            {
                if (bindingOffRanges.Any(i => !ReferenceEquals(i, range)
                                              && i.IsValid
                                              && i.Row.RowId == range.Row.RowId
                                              && i.FromNeedle <= range.FromNeedle
                                              && !(range.ToNeedle > i.ToNeedle)))
                {
                    range.IsValid = false;
                }
            }
            
            // Ranges marked invalid by the loop above are removed in one pass, so the loop never
            // changes the list it is iterating.
            bindingOffRanges.RemoveAll(entry => entry.IsValid == false);

            return true;
        }
        #endregion


        #region 2YC Handling
        /// <summary>
        /// Moves both ranges of a 2YC pair to the same earlier row. The carriage direction is
        /// checked only over the needles of rangeLeft.
        /// </summary>
        private void ShiftInfoPairToPrevRow(RangeInfoPair2Yc infoPair)
        {
            IRowData row = infoPair.rangeLeft.Row;
            IRowData prevRow = row;
            IRowData row2 = State.GetPreviousRow(row);
            IRowData prevRowReal = null;

            // Find row for binding off symbol
            while (row2 != null)
            {
                // Rows that are not knit rows are skipped and never chosen as the target row.
                if (row2.IsKnitRow == false)
                {
                    row2 = State.GetPreviousRow(row2);
                    continue;
                }

                IRowData checkRow = row2;
                IRowData row3 = row2;

                // Loop through all knit rows until another binding off row
                while ((row3 = State.GetPreviousRow(row3)) != null)
                {
                    if (row3.IsKnitRow)
                        break;
                }

                if (row3 != null)
                {
                    CarriageDirection? bindOffDirLocal1 = GetCarriageDirection(checkRow, infoPair.rangeLeft.FromNeedle, infoPair.rangeLeft.ToNeedle, null);
                    CarriageDirection? bindOffDirLocal2 = GetCarriageDirection(row3, infoPair.rangeLeft.FromNeedle, infoPair.rangeLeft.ToNeedle, null);

                    // The target is the knit row examined just before checkRow. For example, with
                    // knit rows 9 and 8 going left to right, row 7 going right to left, and the
                    // pair on row 10: checkRow 9 compared with 8 gives no change, then checkRow 8
                    // compared with 7 differs, so prevRowReal is row 9.
                    if (bindOffDirLocal1 != bindOffDirLocal2)
                    {
                        prevRowReal = prevRow;
                        break;
                    }
                }

                prevRow = checkRow;
                row2 = State.GetPreviousRow(checkRow);
            }

            // No shift happens when no direction change was found or when the target is the pair's
            // own row.
            if (prevRowReal != null && !ReferenceEquals(prevRowReal, row))
            {
                ShiftBindingOffSymbols(row, prevRowReal, infoPair.rangeLeft);
                infoPair.rangeLeft.Row = prevRowReal;
                IRowData row5 = infoPair.rangeLeft.Row;
                infoPair.rangeLeft.FirstUpdateRow = State.GetPreviousRow(row5);
                infoPair.rangeLeft.LastUpdateRow = State.GetNextRow(row5);

                ShiftBindingOffSymbols(row, prevRowReal, infoPair.rangeRight);
                infoPair.rangeRight.Row = prevRowReal;
                IRowData row6 = infoPair.rangeRight.Row;
                infoPair.rangeRight.FirstUpdateRow = State.GetPreviousRow(row6);
                infoPair.rangeRight.LastUpdateRow = State.GetNextRow(row6);

                // Once both ranges are on the target row, any YcColorRanges metadata stored on
                // that row is removed.
                if (prevRowReal.MetaData.GetCustomMetaData("YcColorRanges") != null)
                {
                    prevRowReal.MetaData.RemoveCustomMetaData("YcColorRanges");
                }
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Walks back from the range's row to the first knit row where GetKnittingRange succeeds
        /// and the carriage direction equals BindOffDirection. It moves the symbols there and
        /// returns that row; otherwise it returns the original row unchanged.
        /// </summary>
        private IRowData ShiftBindingOffSymbolsToPrevRow(IRowData row, RangeInfo info)
        {
            bool isKnitRangeFound = false;
            IRowData row2 = row;
            IRowData rowResult = row;
            // When the range has no stored direction, there is nothing to match, so the range
            // stays where it is.
            if (info.BindOffDirection == null)
                return row;

            while ((row2 = State.GetPreviousRow(row2)) != null)
            {
                if (row2.IsKnitRow && GetKnittingRange(row2, info, info.IsLeftSideAtShapeBorder, info.IsRightSideAtShapeBorder))
                {
                    CarriageDirection? direction = GetCarriageDirection(row2, info.FromNeedle, info.ToNeedle, null);

                    if (!(direction != info.BindOffDirection))
                    {
                        isKnitRangeFound = true;
                        rowResult = row2;
                        break;
                    }
                }
            }
            
            if (isKnitRangeFound)
            {
                ShiftBindingOffSymbols(row, rowResult, info);
                // row2 equals rowResult here, because the loop breaks on the row that it records.
                info.Row = row2;
            }

            return rowResult;
        }

        /// <summary>
        /// Sets info.DistToKnit as the number of needles between the range edge and the first
        /// outside needle the loop accepts. The condition accepts the first needle it checks. On
        /// the left, FromNeedle 10 checks needle 9 and gives 0; FromNeedle 0 leaves the value
        /// unchanged.
        /// </summary>
        private void GetDistToKnit(IRowData row, RangeInfo info, bool isShapeBorderLeft)
        {
            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] actionFronts);
            row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).TryGetInternalBuffer(out FormPieceSeparationFlags[] formPceSepFlagss);
            if (isShapeBorderLeft)
            {
                // A nonzero separation flag at the range's start needle leaves DistToKnit
                // unchanged.
                if (formPceSepFlagss[info.FromNeedle] != 0)
                    return; //zeigt an, dass diese addierte Nadel das Ende der linken Schnittkannte ist

                for (int i3 = info.FromNeedle - 1; i3 >= 0; i3--)
                {
                    if (true /* other version: actionFronts[i3] != NeedleActionId.Tucked */)
                    {
                        info.DistToKnit = info.FromNeedle - i3 - 1;
                        return;
                    }
                }
            }
            else
            {
                // On the right, ToNeedle 30 checks needle 31 and gives 0 unless needle 31 carries
                // a separation flag, in which case DistToKnit is left unchanged.
                for (int i4 = info.ToNeedle + 1; i4 < State.NrOfNeedles; i4++)
                {
                    if (true /* other version: actionFronts[i4] != NeedleActionId.Tucked */)
                    {
                        if (formPceSepFlagss[i4] != 0)
                            return; //zeigt an, dass diese addierte Nadel das Ende der rechten Schnittkannte ist

                        info.DistToKnit = i4 - info.ToNeedle - 1;
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
