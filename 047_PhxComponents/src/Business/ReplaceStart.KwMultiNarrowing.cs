/*
 * Checks whether a pattern's repeat segments line up with the tube layout of a start, and applies
 * multi-narrowing around a start. SetMultiNarrowingKw walks back from the first row after the
 * start to find the start's definition row, keeping only L1 rows with knitting inside the tube's
 * column range. It then counts the transparent columns cut off at each side of the widened tube
 * and passes both counts to SetMultiNarrowingKwInRow.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Collections.Generic;
using System.Linq;
using System;


namespace Phx.Components.Business;

partial class ReplaceStart : IReplaceStart
{
    /// <summary>
    /// Pairs groups of repeat segments with tube infos by position and returns false at the first
    /// mismatch. A mismatch is a different group and tube count, an OutsideShape count that differs
    /// from the number of gaps between tubes, a repetition segment count that differs from a tube's
    /// Ranges count, or mixed repeat directions within a group.
    /// </summary>
    static bool CheckMatchingOfKwStart(IReadOnlyList<IRepeatSegment> repeatSegments, IReadOnlyList<IReplaceStart.TubeInfo> tubeInfos)
    {
        // Groups keep the order in which each InsideShapeIndex first appears, so group i is
        // compared with tubeInfos[i]; the order of repeatSegments therefore matters.
        var allGroupRepeatSegments = repeatSegments.GroupBy(a => a.InsideShapeIndex).ToArray();
        var groupCount = allGroupRepeatSegments.Count();
        if (tubeInfos.Count != groupCount)
            return false;

        var exInsertedRangesInStartPattern2 = new List<PhxSpan<int>>();

        // With a single tube this loop does not run, so no OutsideShape count is checked. For n
        // tubes, n-1 OutsideShape segments are required; three tubes need exactly two.
        for (int i = 0; i < tubeInfos.Count - 1; i++)
        {
            var left = tubeInfos[i];
            var right = tubeInfos[i + 1];
            // The gap between neighbouring tubes: left.To=9 and right.From=15 give a span starting
            // at 10 with length 5.
            var a = left.To + 1;
            var b = right.From - 1;
            var exInsertedRangesInStartPattern = new PhxSpan<int>(a, b - a + 1);
            exInsertedRangesInStartPattern2.Add(exInsertedRangesInStartPattern);
            var area = repeatSegments.Where(a => a.ShapeStatus == ShapeStatus.OutsideShape).ToArray();
            if (area.Length != tubeInfos.Count - 1)
                return false;
        }

        for (int i = 0; i < tubeInfos.Count; i++)
        {
            var groupSegments = allGroupRepeatSegments[i];
            var tubeInfo = tubeInfos[i];

            // Only in-shape repetition segments count, and each must match one entry of the tube's
            // Ranges.
            var shapeSegments = groupSegments.Where(
                a => a.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment &&
                a.ShapeStatus != ShapeStatus.OutsideShape
                ).ToArray();

            if (tubeInfo.Ranges.Count != shapeSegments.Length)
                return false;

            // The direction comes from the group's first segment of any kind, and every in-shape
            // repetition segment must share it.
            var insertRepeatDirection = groupSegments.First().RepeatDirection;
#pragma warning disable IDE0059 // make it easier to analyze
            var insertRepeatIndex = shapeSegments.First().RepeatIndex;
#pragma warning restore IDE0059

            if (!shapeSegments.All(a => a.RepeatDirection == insertRepeatDirection))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Walks backwards one row at a time from the row before firstRowAfterStart and records the
    /// nearest row whose KwLayer is L1. The walk ends at the pattern's first row or once both rows
    /// are found; either element of the result may be null.
    /// </summary>
    static (IRowData RowOfStartDef, IRowData RowBeforeStartDef) GetLastRowsOfStartInPattern(IRowData firstRowAfterStart)
    {
        // どちらも Null 許容

        var state = firstRowAfterStart.State;


        IRowData rowOfStartDef = null;
        IRowData rowBeforeStartDef = null;
        var checkRow = state.GetPreviousRow(firstRowAfterStart);
        // そのまま。パターンを走査して、Start を見つける

        while (checkRow != null)
        {
            var knittingLayer = checkRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

            if (rowOfStartDef == null)
                if (knittingLayer == KwLayer.L1)
                {
                    rowOfStartDef = checkRow;
                }

            if (rowBeforeStartDef == null)
                if (false /* other version: knittingLayer == KwLayer.Layer2 */)
                {
                    rowBeforeStartDef = checkRow;
                }

            if ((rowOfStartDef != null) && (rowBeforeStartDef != null))
                break;

            checkRow = state.GetPreviousRow(checkRow);
        }
        return (rowOfStartDef, rowBeforeStartDef);
    }

    /// <summary>
    /// Same backward walk, but an L1 row only counts when HasKnittingActionInModule finds knitting
    /// for it in checkRange, so L1 rows knitting outside the tube are passed over.
    /// </summary>
    static (IRowData RowOfStartDef, IRowData RowBeforeStartDef) GetLastRowsOfStartInPatternWhichKnittingInRange(IRowData firstRowAfterStart, PhxSpan<int> checkRange, IRegionizedModuleData startRegionizedModule)
    {
        // どちらも Null 許容

        var state = firstRowAfterStart.State;

        IRowData rowOfStartDef = null;
        IRowData rowBeforeStartDef = null;
        var checkRow = state.GetPreviousRow(firstRowAfterStart);
        // そのまま。パターンを走査して、Start を見つける

        while (checkRow != null)
        {
            var knittingLayer = checkRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

            if (rowOfStartDef == null)
                if (knittingLayer == KwLayer.L1)
                    if (HasKnittingActionInModule(checkRow, checkRange, startRegionizedModule))
                    {
                        rowOfStartDef = checkRow;
                    }

            if (rowBeforeStartDef == null)
                if (false /* other version: knittingLayer == KwLayer.Layer2 */)
                    if (HasKnittingActionInModule(checkRow, checkRange, startRegionizedModule))
                    {
                        rowBeforeStartDef = checkRow;
                    }

            if ((rowOfStartDef != null) && (rowBeforeStartDef != null))
                break;

            checkRow = state.GetPreviousRow(checkRow);
        }
        return (rowOfStartDef, rowBeforeStartDef);
    }

    /// <summary>
    /// Returns true only when every key in the column range equals the module's unflagged key, and
    /// a technical row of the referenced design row has a nonzero front or rear needle action at
    /// one of the offset columns. An empty range or any other key returns false.
    /// </summary>
    static bool HasKnittingActionInModule(IRowData patternRow, PhxSpan<int> checkRange, IRegionizedModuleData startRegionizedModule)
    {
        var keyModule = startRegionizedModule.Key.UnFlaggedKey;
        var keyOfRows = patternRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Skip(checkRange.Start).Take(checkRange.Count).ToHashSet();
        if (keyOfRows == null)
            return false;
        if (!keyOfRows.Any())
            return false;

        if (keyOfRows.Any(a => a != keyModule))
        {
            // 移動系のときの挙動は保留
            return false;
        }

        // The OffsetX values of the range become the column indexes checked in the needle action
        // buffers, and an OffsetY value selects the design row whose VisualRowNumber picks the
        // technical rows.
        var posOfYsByColumn = patternRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).Skip(checkRange.Start).Take(checkRange.Count).ToHashSet();
        var posOfXsByColumn = patternRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).Skip(checkRange.Start).Take(checkRange.Count).ToHashSet();
        if (posOfXsByColumn == null)
            return false;
        // If the range holds several distinct OffsetY values, only one of them is used.
        var y = posOfXsByColumn.FirstOrDefault();
        var visualRowNumber = startRegionizedModule.StateData.DesignRows[y].VisualRowNumber;

        // Several technical rows can share one visual row; an action in any one of them is enough.
        foreach (var designChkRow in startRegionizedModule.StateData.TechnicalRows.Where(a => a.VisualRowNumber == visualRowNumber).ToArray())
        {
            designChkRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var naFrontBuffer);
            designChkRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var naRearBuffer);

            if (posOfYsByColumn.Any(xPos => (naFrontBuffer[xPos] != 0) || (naRearBuffer[xPos] != 0)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts from the row right after the last row of the inserted start when one is found,
    /// otherwise from the state's first row.
    /// </summary>
    IRowData GetCheckRow_KwStart(IDesignStateData targetDesignState)
    {
        var raw = targetDesignState.Rows.First();
        if (GetFirstAndLastRowOfInsertedStart(targetDesignState.SinglePattern.StartData.StartElementKeyOrId, targetDesignState, out _, out var a))
        {
            raw = targetDesignState.GetRowByIndex(a.RowIndex + 1);
        }
        return raw;
    }

    /// <summary>
    /// Does nothing when there is no doubling element, or when the doubling element has no
    /// regionized module of the chosen region kind.
    /// </summary>
    public void SetMultiNarrowingKw(IRowData firstRowAfterStart, IStartData startDataOfTube, bool isAlwaysCalculate, IRegionizedModuleData startRegionizedModule, IReplaceStart.TubeInfo tubeInfoOfPattern)
    {
        // SM 対象外でも処理構造上は下から呼ばれるので、判定はしない

        if (startDataOfTube.DoublingElementKeyOrId.IsEmpty)
        {
            return;
        }

        var state = firstRowAfterStart.State;

        // 対象 Module
        // 判定は複製と同じ
        var moduleRegionKind = this.is1X1Start ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft; // other version: Front | Rear (the region SetMultiNarrowing chooses for the same doubling element)
        var module = state.FindModulesDataPresenter().GetModuleRegionHost(startDataOfTube.DoublingElementKeyOrId.Key)?.GetRegionizedModule(moduleRegionKind);
        if (module == null)
        {
            return;
        }
        var key = module.Key;

        // Tube span in pattern columns: From=10 and To=20 give start 10 and count 11.
        var startPosRange = new PhxSpan<int>(tubeInfoOfPattern.From, tubeInfoOfPattern.To - tubeInfoOfPattern.From + 1);

        (var rowOfStartDef, var rowBeforeStartDef) = GetLastRowsOfStartInPatternWhichKnittingInRange(firstRowAfterStart, startPosRange, startRegionizedModule);

        var excessWidthRanges = tubeInfoOfPattern.InsideShapeRanges;

        var excessAtLeft = (ushort)0;
        var excessAtRight = (ushort)0;

        // The scan widens the tube on each side by its inserted excess width.
        var fromInPattern = tubeInfoOfPattern.From - tubeInfoOfPattern.InsertExcessWidthLeft;
        var toInPattern = tubeInfoOfPattern.To + tubeInfoOfPattern.InsertExcessWidthRight;

        // どれくらい切られる（ltr）か
        var symbolRow = state.GetRowByIndex(firstRowAfterStart.RowIndex - 1);
        symbolRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var nasSymbolId);
        firstRowAfterStart.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var nasTransparency);
        // Counts transparent columns from the left edge. Columns with symbol 133 are skipped
        // without counting, a transparent column adds one, and the first other column stops the
        // scan. For example, from=8 with 8 transparent, 9 symbol 133, 10 transparent and 11 opaque
        // gives excessAtLeft=2.
        for (int pos = fromInPattern; pos <= toInPattern; pos++)
        {
            if (nasSymbolId[pos] != (SymbolId)133)
            {
                if (nasTransparency[pos] == (NeedleTransparency)3) // 透明
                {
                    excessAtLeft += 1;
                    // 本来は透明マークを見て、透明なら続ける
                    continue;
                }
                break;
            }
        }
        // どれくらい切られる（rtl）か
        for (int pos = toInPattern; pos >= fromInPattern; pos--)
        {
            if (nasSymbolId[pos] != (SymbolId)133)
            {
                if (nasTransparency[pos] == (NeedleTransparency)3) // 透明
                {
                    excessAtRight += 1;
                    // 本来は透明マークを見て、透明なら続ける
                    continue;
                }
                break;
            }
        }

        // Both candidate rows get the same excess counts, and each row is passed on as found, null
        // included.
        SetMultiNarrowingKwInRow(excessWidthRanges, rowOfStartDef, startDataOfTube, startRegionizedModule, key, isAlwaysCalculate, excessAtLeft, excessAtRight);
        SetMultiNarrowingKwInRow(excessWidthRanges, rowBeforeStartDef, startDataOfTube, startRegionizedModule, key, isAlwaysCalculate, excessAtLeft, excessAtRight);
        return;
    }
}
