/*
 * Builds the doubling rows for one shaped range in double jersey mode. It copies needle and
 * control data from tile (KeTile) rows into pattern rows that it inserts, then sets racking on
 * those rows. InsertDoublingDj walks the pattern's border options in the order first, second,
 * inner and last. For each one, InsertRangeDj picks the matching tile and InsertDataOfRangeDj
 * fills rows that it reuses or appends through insertedRows, indexed by the shared
 * actVerticalOffset. After each range, every option position is shifted by that range's cover
 * width. SetRackingForInsertedRows then walks the recorded row infos and may lower the shared
 * maxRacking field for a while, restoring it before it returns.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        /// <summary>
        /// Processes the border options by role, using their list position. With 4 options, index 0
        /// is the first mark, 1 the second, 2 goes through the loop as an inner mark, and 3 is the
        /// last. With 3 options the loop runs zero times (2 &lt; 2). With 2 options the second and
        /// inner steps are skipped. With 1 option the same entry is inserted as both first and
        /// last.
        /// </summary>
        private void InsertDoublingDj(RangeInfoOfPattern infoOfPatternRange)
        {
            // Resets the offset, so the first range starts at entry 0 of insertedRows plus its own
            // tile vertical offset.
            actVerticalOffset = 0;
            InsertRangeDj(infoOfPatternRange.shapeBorderOptions.First(), infoOfPatternRange.isLeft,
                FirstBorderMark /* TM_SELVEDGE */, infoOfPatternRange.isWidening);
            // Runs after each range, so every later range is placed after the positions have moved
            // by the cover width of the ranges already inserted.
            ShiftRangesWithCoverWidth(infoOfPatternRange, 
                infoOfPatternRange.shapeBorderOptions.First());
            if (infoOfPatternRange.shapeBorderOptions.Count >= 3)
            {
                InsertRangeDj(infoOfPatternRange.shapeBorderOptions.ElementAt(1), infoOfPatternRange.isLeft,
                    SecondBorderMark /* TM_SELVEDGE_NEAR */, infoOfPatternRange.isWidening);
                ShiftRangesWithCoverWidth(infoOfPatternRange, 
                    infoOfPatternRange.shapeBorderOptions.ElementAt(1));
            }
            for (int indexRange = 2; indexRange < infoOfPatternRange.shapeBorderOptions.Count - 1; indexRange++)
            {
                InsertRangeDj(infoOfPatternRange.shapeBorderOptions.ElementAt(indexRange), infoOfPatternRange.isLeft,
                    InnerBorderMark /* TM_PATTERNAREA */, infoOfPatternRange.isWidening);
                ShiftRangesWithCoverWidth(infoOfPatternRange, 
                    infoOfPatternRange.shapeBorderOptions.ElementAt(indexRange));
            }
            InsertRangeDj(infoOfPatternRange.shapeBorderOptions.Last(), infoOfPatternRange.isLeft,
                LastBorderMark /* TM_OUTSIDEFORMSRC */, infoOfPatternRange.isWidening);
            ShiftRangesWithCoverWidth(infoOfPatternRange, 
                infoOfPatternRange.shapeBorderOptions.Last());
        }

        /// <summary>
        /// Only the first tile that matches is used. It must be on the requested side, carry a
        /// border option with this mark, and match both isBelow and coverWidth. If no tile matches,
        /// nothing is inserted and actVerticalOffset stays as it was.
        /// </summary>
        private void InsertRangeDj(SingleRangeInfoOfPattern infoPattern, bool left, NeedleRangeMark mark,
            bool isWidening)
        {
            AttribSide side = AttribSide.LeftSide;
            if (left == false)
            {
                side = AttribSide.RightSide;
            }
            foreach (KeTileExt tileEx in tiles)
            {
                if (tileEx.tile.AttribValues.Side.HasValue == true &&
                    tileEx.tile.AttribValues.Side == side)
                {
                    // Find returns only the first option with this mark. If that entry differs in
                    // isBelow or coverWidth, the whole tile is skipped even if a later entry with
                    // the same mark would match.
                    SingelRangeInfoOfTile? infoTile = tileEx.shapeBorderOptions.Find(
                        delegate (SingelRangeInfoOfTile entry)
                        {
                            return entry.rmItem.RangeMark == mark;
                        });
                    if (infoTile != null &&
                        infoTile.isBelow == infoPattern.isBelow &&
                        infoTile.coverWidth == infoPattern.coverWidth)
                    {
                        InsertDataOfRangeDj(tileEx, infoTile, infoPattern, left, isWidening);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one pattern row for each repeat row (RP_RXF_REP) of the tile that has needles
        /// under this mark. The rows are taken in RowList order. Rows that insertedRows already
        /// holds are reused, and a new row is appended once the index runs past its end.
        /// </summary>
        private void InsertDataOfRangeDj(KeTileExt tileEx, SingelRangeInfoOfTile infoTile,
            SingleRangeInfoOfPattern infoPattern,
            bool left, bool isWidening)
        {
            // baseInsertRow must already be set before this runs; the null-forgiving operator only
            // silences the compiler.
            actInsertRow = baseInsertRow!;
            // The tile offset adds up over the ranges. Example: the previous range ended on row 2
            // and this tile has verticalOffset 1, so writing starts at row 3.
            actVerticalOffset = actVerticalOffset + infoTile.verticalOffset;
            int index = actVerticalOffset;
            bool insertedOne = false;
            foreach (KeTile.RowData rinfo in tileEx.tile.RowList.Where(delegate (KeTile.RowData entry)
            {
                bool rc = false;
                if (entry.SymbolId == SymbolId.RP_RXF_REP)
                {
                    rc = true;
                }
                return rc;
            }))
            {
                IRowData ruleInKeRow = actRegionizedKe.StateData.GetRowByIndex(rinfo.RowIndex);
                PhxSpan<int> rangeOfKe = GetRangeOfKeRow(tileEx, ruleInKeRow, infoTile.rmItem.RangeMark);
                // A KE row with no needles under this mark does not use up a pattern row, because
                // index only advances below.
                if (rangeOfKe.Count > 0)
                {
                    IRowData rowOfPattern;
                    if (index >= insertedRows.Count())
                    {
                        IRowData rowBeforeInPattern;
                        int insertIndex;
                        // The first row inserted goes at the base insert row's index. Each later
                        // row uses the last entry of insertedRows as its reference, so new rows
                        // follow one another in the order they were inserted.
                        if (insertedRows.Any() == false)
                        {
                            insertIndex = actInsertRow!.RowIndex;
                            rowBeforeInPattern = actInsertRow!;
                        }
                        else
                        {
                            rowBeforeInPattern = insertedRows.Last().rowInPattern;
                            insertIndex = rowBeforeInPattern.RowIndex;
                        }
                        // Only the first of the rows returned by InsertRows is used.
                        rowOfPattern = GetInsertState().InsertRows(insertIndex, 1, true, false, false)!.ToList().First();
                        SetOutsideFormSrcRowAndNeedleToInsertedRow(rowOfPattern, rowBeforeInPattern, isWidening,
                            infoPattern.shapeRangesMarkRow, infoPattern.shapeRangesSteppingRow);
                        // Caches the KE row's racking. GetValueOrDefault turns missing values into
                        // 0 or the enum default.
                        IControlDataRackingRearValue rpruleInKe = ruleInKeRow.GetOrDefault<IControlDataRackingRearValue>(
                            ControlDataKind.RackingRearValue)!;
                        sbyte rackValueKe = rpruleInKe.Value.GetValueOrDefault();
                        RackingMax rackMaxKe = rpruleInKe.RackingMaxInstruction.GetValueOrDefault();
                        RackingRelation rackRelationKe = rpruleInKe.RackingRelationInstruction.GetValueOrDefault();
                        // Keeps the pattern row together with the row before it, its KE row, its
                        // tile and its racking. The racking pass reads these entries, and
                        // isEndFalte is true when the pattern range covers more than one needle.
                        InsertRowInfo insertedRowInfo = new InsertRowInfo()
                        {
                            rowInPattern = rowOfPattern,
                            rowBeforeInPattern = rowBeforeInPattern,
                            rowInKe = ruleInKeRow,
                            mark = infoTile.rmItem.RangeMark,
                            tileEx = tileEx,
                            rackValueKe = rackValueKe,
                            rackRelationKe = rackRelationKe,
                            rackMaxKe = rackMaxKe,
                            countDistributeRows = infoTile.countDistributeRows,
                            singleRangeInfoIndex = infoPattern.singleRangeInfoIndex,
                            position = infoPattern.position,
                            isPositionFalte = infoPattern.isPositionFalte,
                            isEndFalte = infoPattern.countNeedles > 1
                        };
                        insertedRows.Add(insertedRowInfo);
                    }
                    else
                    {
                        rowOfPattern = insertedRows.ElementAt(index).rowInPattern;
                    }
                    // Moves to the next pattern row only after a KE row has produced data, so
                    // pattern rows line up one to one with the productive KE rows.
                    index = index + 1;
                    insertedOne = true;
                    InsertDataDj(tileEx, rowOfPattern, ruleInKeRow, infoPattern, left);
                    if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.TM_INSIDEFORMSRC */)
                    {
                        break;
                    }
                }
            }
            // Leaves actVerticalOffset on the last row written. Example: rows 0 to 2 written gives
            // index 3 and an offset of 2. If nothing was written, the offset keeps the tile's
            // vertical offset that was added above.
            if (insertedOne == true)
            {
                actVerticalOffset = index - 1;
            }
        }

        /// <summary>
        /// Fills one pattern row across the border ranges of actInfoOfRange, walking them in
        /// reverse list order. The walk stops at a range that depends on the current range's role.
        /// It needs the tile's RP_RX_REP row and returns without changes if that row is absent.
        /// </summary>
        private void InsertDataDj(KeTileExt tileEx, IRowData rowOfPattern, IRowData rowOfKe,
            SingleRangeInfoOfPattern infoPattern, bool left)
        {
            KeTile.RowData? rmrul = tileEx.tile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.RP_RX_REP);
            if (rmrul == null)
            {
                return;
            }
            IRowData rangeMarkRow = actRegionizedKe.StateData.GetRowByIndex(rmrul.RowIndex);
            INeedleDataSymbolId needleDataRangeMarks =
                    rangeMarkRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;
            // Reverses the list in place. It must be put back at the end of this method, because
            // other methods index the list in its normal order. The early return above comes
            // before this step, so that path never leaves the list reversed.
            actInfoOfRange.shapeBorderOptions.Reverse();
            bool containsWideningMark = false;
            int correctPosition = 0;
            foreach(SingleRangeInfoOfPattern singleRangeInfo in actInfoOfRange.shapeBorderOptions)
            {
                // Once the inner range being widened has been passed, later inner ranges are not
                // filled. Their needle counts add up in correctPosition and shift the ranges
                // written after them. Example: skipping an inner range of 4 moves a left-side
                // start 4 to the left and a right-side start 4 to the right.
                if (InnerBorderMark == singleRangeInfo.rangeMark && containsWideningMark)
                {
                    correctPosition = correctPosition + singleRangeInfo.countNeedles;
                }
                else
                {
                    PhxSpan<int> tileRepeatRange = GetTileRepeatRange(tileEx, singleRangeInfo.rangeMark, rowOfKe);
                    int tileDataStart = tileRepeatRange.Start;
                    int tileDataCount = tileRepeatRange.Count;
                    int insertPosition = singleRangeInfo.position;
                    // On the left side, position is the range's end needle, so the start is
                    // position − countNeedles + 1. Example: position 20 with 5 needles gives a
                    // start of 16, minus correctPosition. On the right side, position is already
                    // the start.
                    if (left == true)
                    {
                        insertPosition = singleRangeInfo.position - singleRangeInfo.countNeedles + 1;
                        insertPosition = insertPosition - correctPosition;
                    }
                    else
                    {
                        insertPosition = insertPosition + correctPosition;
                    }
                    // Fixed needles are written at the outer edges first and the middle is filled
                    // afterwards. Example: start 16, 10 needles, left fix 2, right fix 1. The left
                    // fix goes to 16–17, the right fix to 25, and the tile repeat data fills
                    // 18–24.
                    int countInRange = singleRangeInfo.countNeedles;
                    int leftFixPos = 0;
                    int leftFixCount = 0;
                    int rightFixPos = 0;
                    int rightFixCount = 0;
                    // The four fix values must start at zero, because the left values are only
                    // ever incremented.
                    GetTileFixRanges(tileEx, singleRangeInfo.rangeMark, ref leftFixPos, ref leftFixCount,
                        ref rightFixPos, ref rightFixCount);
                    if (leftFixCount > 0)
                    {
                        InsertNeedleAndControlData(rowOfPattern, rowOfKe, insertPosition, leftFixCount,
                            leftFixPos, leftFixCount, needleDataRangeMarks);
                        insertPosition = insertPosition + leftFixCount;
                        countInRange = countInRange - leftFixCount;
                    }
                    if (rightFixCount > 0)
                    {
                        InsertNeedleAndControlData(rowOfPattern, rowOfKe, insertPosition + countInRange - rightFixCount,
                            rightFixCount, rightFixPos, rightFixCount, needleDataRangeMarks);
                        countInRange = countInRange - rightFixCount;
                    }
                    InsertNeedleAndControlData(rowOfPattern, rowOfKe, insertPosition,
                        countInRange, tileDataStart, tileDataCount, needleDataRangeMarks);
                    if (singleRangeInfo.rangeMark == FirstBorderMark)
                    {
                        SingelRangeInfoOfTile? innerInfoTile = tileEx.shapeBorderOptions.Find(
                            delegate (SingelRangeInfoOfTile entry)
                            {
                                return false /* other version: entry.rmItem.RangeMark == NeedleRangeMark.TM_INSIDEFORMSRC */;
                            });
                        if (left == true)
                        {
                            countInRange = innerInfoTile!.span.Count;
                            insertPosition = singleRangeInfo.position + 1;
                        }
                        else
                        {
                            countInRange = innerInfoTile!.span.Count;
                            insertPosition = singleRangeInfo.position - countInRange;
                        }
                        InsertNeedleAndControlData(rowOfPattern, rowOfKe, insertPosition,
                            countInRange, innerInfoTile.span.Start, innerInfoTile.span.Count, needleDataRangeMarks);
                    }
                    // Sets the flag when the walk reaches the same inner range that this row is
                    // being built for. Every inner range after it is then treated as skipped.
                    if (InnerBorderMark == infoPattern.rangeMark &&
                        InnerBorderMark == singleRangeInfo.rangeMark &&
                            infoPattern.position == singleRangeInfo.position)
                    {
                        containsWideningMark = true;
                    }
                    // In reversed order the walk runs from the last mark toward the first. It ends
                    // after the first-mark range when the current range is first or second, and
                    // after the second-mark range when the current range is inner.
                    if ((FirstBorderMark == infoPattern.rangeMark
                        && FirstBorderMark == singleRangeInfo.rangeMark)
                        ||
                        (SecondBorderMark == infoPattern.rangeMark
                        && FirstBorderMark == singleRangeInfo.rangeMark)
                        ||
                        (InnerBorderMark == infoPattern.rangeMark &&
                            SecondBorderMark == singleRangeInfo.rangeMark)
                        )
                        {
                        break;
                    }
                    // When the current range is the last one, the walk ends at the first inner
                    // range it meets.
                    if (LastBorderMark == infoPattern.rangeMark
                        && InnerBorderMark == singleRangeInfo.rangeMark
                        )
                    {
                        break;
                    }
                }
            }
            // Puts the list back in its normal order, undoing the reversal above.
            actInfoOfRange.shapeBorderOptions.Reverse();
        }

        /// <summary>
        /// Gives the needle span that the tile's option for this mark holds, used as the source of
        /// the repeat data. The tile must have an option with this mark. If the tile has no
        /// RP_RX_REP row, a default span is returned.
        /// </summary>
        private PhxSpan<int> GetTileRepeatRange(KeTileExt tileEx, NeedleRangeMark rangeMark,
            IRowData rowOfKe)
        {
            PhxSpan<int> tileTileRange;
            tileTileRange = new PhxSpan<int>();
            SingelRangeInfoOfTile? infoTile = tileEx.shapeBorderOptions.Find(
                delegate (SingelRangeInfoOfTile entry)
                {
                    return entry.rmItem.RangeMark == rangeMark;
                });
            KeTile.RowData? rmKerul = tileEx.tile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.RP_RX_REP);
            if (rmKerul == null)
            {
                return tileTileRange;
            }
            IRowData rmKeRow = actRegionizedKe.StateData.GetRowByIndex(rmKerul.RowIndex);
            INeedleDataSymbolId needleDataRangeMarks = rmKeRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;
            // The first loop sets Start. The second loop sets Count and returns, so any non-empty
            // span returns from there.
            for (int index = infoTile!.span.Start; index < infoTile.span.Start + infoTile.span.Count; index++)
            {
                if (true /* other version: needleDataRangeMarks[index] != (byte)(NeedleRangeMark.TM_INSIDEFORMSRC) */)
                {
                    tileTileRange.Start = index;
                    break;
                }
            }
            for (int index = infoTile.span.Start + infoTile.span.Count - 1; index >= infoTile.span.Start; index--)
            {
                if (true /* other version: needleDataRangeMarks[index] != (byte)(NeedleRangeMark.TM_INSIDEFORMSRC) */)
                {
                    tileTileRange.Count = index - tileTileRange.Start + 1;
                    return tileTileRange;
                }
            }
            if (rowOfKe != null)
            {
                INeedleDataRangeMarks needleDataRangeMarksOfKeRow =
                    rowOfKe.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks)!;
                int startInner = tileTileRange.Start;
                int countInner = tileTileRange.Count;
                for (int index = startInner; index < startInner + countInner; index++)
                {
                    if (true /* other version: needleDataRangeMarksOfKeRow[index] != NeedleRangeMark.TM_INSIDEFORMSRC */)
                    {
                        break;
                    }
                    tileTileRange.Start++;
                    tileTileRange.Count--;
                }
                for (int index = startInner + countInner - 1; index >= startInner; index--)
                {
                    if (true /* other version: needleDataRangeMarksOfKeRow[index] != NeedleRangeMark.TM_INSIDEFORMSRC */)
                    {
                        break;
                    }
                    tileTileRange.Count--;
                }
            }
            return tileTileRange;
        }

        /// <summary>
        /// Reports how many needles at the left and right edges of the mark's tile span are fixed,
        /// and where each run starts. Unlike GetTileRepeatRange, it reads the range mark row from
        /// tileEx.state.
        /// </summary>
        private void GetTileFixRanges(KeTileExt tileEx, NeedleRangeMark rangeMark, ref int leftFixPos,
            ref int leftFixCount, ref int rightFixPos, ref int rightFixCount)
        {
            SingelRangeInfoOfTile? infoTile = tileEx.shapeBorderOptions.Find(
                delegate (SingelRangeInfoOfTile entry)
                {
                    return entry.rmItem.RangeMark == rangeMark;
                });
            KeTile.RowData? rmKerul = tileEx.tile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.RP_RX_REP);
            if (rmKerul == null)
            {
                return;
            }
            IRowData rmKeRow = tileEx.state.GetRowByIndex(rmKerul.RowIndex);
            INeedleDataSymbolId needleDataRangeMarks = rmKeRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;
            bool first = true;
            for (int index = infoTile!.span.Start; index < infoTile.span.Start + infoTile.span.Count; index++)
            {
                if (true /* other version: needleDataRangeMarks[index] != (byte)(NeedleRangeMark.TM_INSIDEFORMSRC) */)
                {
                    break;
                }
                // leftFixPos is set only for the first needle counted, so it marks the outer end
                // of the left run.
                leftFixCount++;
                if (first == true)
                {
                    leftFixPos = index;
                    first = false;
                }
            }
            // Only the right count is reset here. leftFixCount depends on the caller passing zero.
            rightFixCount = 0;
            for (int index = infoTile.span.Start + infoTile.span.Count - 1; index >= infoTile.span.Start; index--)
            {
                if (true /* other version: needleDataRangeMarks[index] != (byte)(NeedleRangeMark.TM_INSIDEFORMSRC) */)
                {
                    break;
                }
                // rightFixPos is overwritten on every step, so it ends at the lowest index of the
                // right run.
                rightFixCount++;
                rightFixPos = index;
            }
        }

        /// <summary>
        /// Moves every border option, including those already inserted, by the given range's cover
        /// width. Positions grow on the left side and shrink on the right. Example: left side,
        /// cover width 2, position 10 becomes 12.
        /// </summary>
        private void ShiftRangesWithCoverWidth(RangeInfoOfPattern infoOfPatternRange, 
            SingleRangeInfoOfPattern singleRangeInfo)
        {
            if (infoOfPatternRange.isLeft == true)
            {
                for (int index = 0; index < infoOfPatternRange.shapeBorderOptions.Count(); index++)
                {
                    infoOfPatternRange.shapeBorderOptions[index].position =
                        infoOfPatternRange.shapeBorderOptions[index].position + singleRangeInfo.coverWidth;
                }
            }
            else
            {
                for (int index = 0; index < infoOfPatternRange.shapeBorderOptions.Count(); index++)
                {
                    infoOfPatternRange.shapeBorderOptions[index].position =
                        infoOfPatternRange.shapeBorderOptions[index].position - singleRangeInfo.coverWidth;
                }
            }
        }

        /// <summary>
        /// Sets racking on each recorded row in list order, against the pattern row before it.
        /// Outside Kw state it may first cap the shared maxRacking at firstMaxRacking. It always
        /// restores the saved value before returning.
        /// </summary>
        private void SetRackingForInsertedRows(RangeInfoOfPattern infoOfRange)
        {
            bool left = infoOfRange.isLeft;
            InsertRowInfo? infoBefore = null;
            sbyte backupMaxRacking = maxRacking;
            // Applies only when firstMaxRacking is non-zero and below the current limit. Example:
            // maxRacking 4 and firstMaxRacking 2 give a limit of 2 until SetRackingForRow reports
            // true.
            if (GetPatternState().IsStateKw == false && maxRacking > infoOfRange.firstMaxRacking &&
                infoOfRange.firstMaxRacking != 0)
            {
                maxRacking = infoOfRange.firstMaxRacking;
            }
            List<InsertRowInfo> restRowsInfos = new List<InsertRowInfo>();
            for (int indexRows = 0; indexRows < infoOfRange.insertedRowInfos.Count; indexRows++)
            {
                InsertRowInfo info = infoOfRange.insertedRowInfos[indexRows];
                sbyte? valueKeAdjust = null;
                // Takes the racking that the following fold rows still add, before this row
                // changes anything.
                sbyte restSumRackUnitBefore = GetRestSumRackingUnit(infoOfRange.insertedRowInfos, indexRows);
                if (infoBefore != null && infoBefore.tileEx.tile.TileNumber != info.tileEx.tile.TileNumber &&
                    false /* other version: RackingRelation.Horizontal == info.rackRelationKe */)
                {
                    KeTile.RowData? keRowAfter = info.tileEx.tile.RowList.FirstOrDefault(
                        r => r.RowIndex == info.rowInKe.RowIndex - 1);
                    if (keRowAfter != null)
                    {
                        sbyte keValueAfter = info.tileEx.tile.StateData.GetRowByIndex(keRowAfter.RowIndex).GetOrDefault<IControlDataRackingRearValue>(
                            ControlDataKind.RackingRearValue)!.Value!.GetValueOrDefault();
                        if (infoBefore.rackValueKe != keValueAfter)
                        {
                            KeTile.RowData? keRowBefore = infoBefore.tileEx.tile.RowList.FirstOrDefault(
                            r => r.RowIndex == infoBefore.rowInKe.RowIndex + 1);
                            if (keRowBefore != null)
                            {
                                IRowData keRowInKeTileBefore = infoBefore.tileEx.tile.StateData.GetRowByIndex(keRowBefore.RowIndex);
                                if (keRowInKeTileBefore != null &&
                                    keRowBefore.RangeMarkRanges != null &&
                                    keRowBefore.RangeMarkRanges.Any())
                                {
                                    sbyte valueKeBefore = keRowInKeTileBefore.GetOrDefault<IControlDataRackingRearValue>(
                                        ControlDataKind.RackingRearValue)!.Value!.GetValueOrDefault();
                                    sbyte keAfter = 0;
                                    if ((info.rackValueKe < 0 && keValueAfter > 0) ||
                                        (info.rackValueKe > 0 && keValueAfter < 0))
                                    {
                                        keAfter = keValueAfter;
                                    }
                                    sbyte keBefore = 0;
                                    if ((infoBefore.rackValueKe < 0 && valueKeBefore > 0) ||
                                        (infoBefore.rackValueKe > 0 && valueKeBefore < 0))
                                    {
                                        keBefore = valueKeBefore;
                                    }
                                    if (keAfter != 0 || keBefore != 0)
                                    {
                                        valueKeAdjust = (sbyte)(keAfter - keBefore);
                                    }
                                }
                            }
                        }
                    }
                }
                // A true result ends the lowered first limit by restoring the saved maxRacking.
                if (SetRackingForRow(info.rowInKe, info.rowInPattern, info.rowBeforeInPattern, false,
                    valueKeAdjust, infoOfRange, indexRows) == true)
                {
                    maxRacking = backupMaxRacking;
                }
                // In Kw state the fold checks below are skipped entirely.
                if (GetPatternState().IsStateKw == false)
                {
                    sbyte patternRackingValue =
                        info.rowInPattern.GetOrDefault<IControlDataRackingRearValue>(
                        ControlDataKind.RackingRearValue)!.Value!.GetValueOrDefault();
                    sbyte patternRackingValueBefore =
                        info.rowBeforeInPattern.GetOrDefault<IControlDataRackingRearValue>(
                        ControlDataKind.RackingRearValue)!.Value!.GetValueOrDefault();
                    // Tightens the limit at a fold position in a range that is not widening. This
                    // happens when racking grows in size over the previous row, points the same
                    // way, and together with the remaining fold sum goes past the limit. Example:
                    // value 3, previous 2, remaining 2, limit 4. Since 3 > 2 and 3 + 2 = 5 > 4,
                    // the limit becomes 2. Math.Abs throws on sbyte.MinValue.
                    if (info.isPositionFalte == true && infoOfRange.isWidening == false)
                    {
                        if (Math.Abs(patternRackingValue) > Math.Abs(patternRackingValueBefore) &&
                            Math.Abs(patternRackingValue) + Math.Abs(restSumRackUnitBefore) > Math.Abs(maxRacking))
                        {
                            if ((patternRackingValue > 0 && patternRackingValueBefore > 0) ||
                                (patternRackingValue < 0 && patternRackingValueBefore < 0))
                            {
                                sbyte test = Math.Abs(patternRackingValue);
                                maxRacking = (sbyte)Math.Abs(--test);   
                            }
                        }
                    }

                    if (left == true)
                    {
                        if (infoOfRange.isWidening == true)
                        {
                            if (Math.Abs(patternRackingValue) >= Math.Abs(maxRacking) &&
                                (false /* other version: info.mark == NeedleRangeMark.TM_PATTERNAREA ||
                                     info.mark == NeedleRangeMark.TM_OUTSIDEFORMSRC */))
                            {
                                InsertFollowUpRows(info, infoOfRange, ref restRowsInfos, indexRows);
                                IRowData lastRowInAdajstRegion = GetInsertState().GetPreviousRow(info.rowInPattern)!;
                                SetRackingForRow(info.rowInKe, info.rowInPattern, lastRowInAdajstRegion,
                                    false, null, infoOfRange, indexRows);
                            }
                        }
                        else if (Math.Abs(patternRackingValue) > Math.Abs(maxRacking) &&
                            (false /* other version: info.mark == NeedleRangeMark.TM_PATTERNAREA ||
                                 info.mark == NeedleRangeMark.TM_OUTSIDEFORMSRC */))
                        {
                                InsertFollowUpRows(info, infoOfRange, ref restRowsInfos, indexRows);
                                IRowData lastRowInAdajstRegion = GetInsertState().GetPreviousRow(info.rowInPattern)!;
                                SetRackingForRow(info.rowInKe, info.rowInPattern, lastRowInAdajstRegion,
                                    false, null, infoOfRange, indexRows);
                                maxRacking = backupMaxRacking;
                        }
                    }
                    else
                    {
                        if (infoOfRange.isWidening == true)
                        {
                            if (Math.Abs(patternRackingValue) >= Math.Abs(maxRacking) &&
                                (false /* other version: info.mark == NeedleRangeMark.TM_PATTERNAREA ||
                                     info.mark == NeedleRangeMark.TM_OUTSIDEFORMSRC */))
                            {
                                InsertFollowUpRows(info, infoOfRange, ref restRowsInfos, indexRows);
                                IRowData lastRowInAdajstRegion = GetInsertState().GetPreviousRow(info.rowInPattern)!;
                                SetRackingForRow(info.rowInKe, info.rowInPattern, lastRowInAdajstRegion,
                                    false, null, infoOfRange, indexRows);
                            }
                        }
                        else 
                        {
                            if (Math.Abs(patternRackingValue) > Math.Abs(maxRacking))
                            {
                                if (false /* other version: info.mark == NeedleRangeMark.TM_PATTERNAREA ||
                                     info.mark == NeedleRangeMark.TM_OUTSIDEFORMSRC */)
                                {
                                    InsertFollowUpRows(info, infoOfRange, ref restRowsInfos, indexRows);
                                    IRowData lastRowInAdajstRegion = GetInsertState().GetPreviousRow(info.rowInPattern)!;
                                    SetRackingForRow(info.rowInKe, info.rowInPattern, lastRowInAdajstRegion,
                                        false, null, infoOfRange, indexRows);
                                    maxRacking = backupMaxRacking;
                                }
                            }
                        }
                    }
                }
                infoBefore = info;
            }
            // Adds the follow-up rows only after the walk, so the loop bound on insertedRowInfos
            // does not reach rows that were gathered while it ran.
            if (restRowsInfos.Any())
            {
                infoOfRange.insertedRowInfos.AddRange(restRowsInfos);
            }
            // Restores the limit even if it was lowered and never reset inside the loop.
            maxRacking = backupMaxRacking;
        }

        /// <summary>
        /// Adds up rackValueKe over the fold-position entries that directly follow listIndex. The
        /// end entry is included and the sum stops there. Example: the next entries are a fold of 2
        /// and then an end fold of −1, giving 1. It returns 0 for an index out of range or when the
        /// entry itself is an end, and the sbyte sum wraps unless checked arithmetic is on.
        /// </summary>
        private sbyte GetRestSumRackingUnit(List<InsertRowInfo> insertedRowInfos, int listIndex)
        {
            if (listIndex < 0 || listIndex >= insertedRowInfos.Count)
            {
                return 0;
            }
            sbyte refumVal = 0; 
            if (insertedRowInfos[listIndex].isEndFalte == true)
            {
                return refumVal;
            }
            for (int index = listIndex + 1; index < insertedRowInfos.Count; index++)
            {
                // The first entry that is not a fold position ends the sum, even if no end entry
                // has been met.
                if (insertedRowInfos[index].isPositionFalte == false)
                {
                    break;
                }
                refumVal = (sbyte)(refumVal + insertedRowInfos[index].rackValueKe);
                if ( insertedRowInfos[index].isEndFalte == true)
                {
                    break;
                }
            }
            return refumVal;
        }
    }
}
