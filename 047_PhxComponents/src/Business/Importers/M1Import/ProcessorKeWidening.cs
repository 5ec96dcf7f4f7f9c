/*
 * Rewrites marker symbols in the first column of the current module's rows and tracks the
 * horizontal insert positions of modules. ProcessKeNarrowingFormModuleSymbolIds walks the rows
 * once as a state machine. A 2530, 2520, 2522 header sequence opens a block; the first column of
 * the rows that follow is then set to 2534, 2535 or 2536, depending on the 2563 and 2531 markers,
 * on knit rows and on visual row boundaries, and a technical row is inserted where a stretch gets
 * no knit mark. ElementInsertData records where a module sits relative to a shared anchor, with
 * its deltas and gaps, and MinMax derives the needle span covered by a filtered set of these
 * records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF
    {
        private partial class ProcessorKeWidening
        {
            #region KeNarrowingFormModuleSymbolIds

            /// <summary>
            /// Add SymId 2531 und 2534 to marked Rows due to technical rows
            /// </summary>
            private void ProcessKeNarrowingFormModuleSymbolIds(IModuleData element)
            {
                // The scan looks this dictionary up by a.VisualRowNumber, so every visual row it
                // reaches inside a block needs an entry; the Dictionary indexer throws when the
                // key is missing.
                Dictionary<int, AnalysedVisualRowData> visualRows = new Dictionary<int, AnalysedVisualRowData>();
                P.AnalyseKeVisualRows4ProcessSymbolIds(visualRows);
                IRowData af, a;
                a = null;
                af = null;
                INeedleDataSymbolId afrsr = null;
                // repeatHsNeedleIndex comes from the repeat row, height counts the 2534 marks set
                // in the first range, and firstIndex and lastIndex track stretches in the second
                // range. wasKnitProcessed tells whether the current stretch already holds its
                // first mark.
                InsertSymIdProcessState s = InsertSymIdProcessState.ProcessAttribRow;
                bool wasKnitProcessed = false;
                int repeatHsNeedleIndex = 0;
                int firstIndex = 0;
                int height = 0;
                int lastIndex = 0;

                // The row count is read again on each pass, so rows inserted during the scan
                // extend the loop.
                for (int j = 0; j < P.currentModuleData.StateData.Rows.Count() - 1; j++)
                {
                    // af is set before the column guard, so it is the row at the previous index
                    // even when that row was passed over; after a j-- retry, it is the same row as
                    // a.
                    af = a;
                    a = P.currentModuleData.StateData.GetRowByIndex(j);
                    afrsr = a.GetOrDefault<INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId);
                    // Rows with fewer than 3 symbol ids are passed over and the state does not
                    // change.
                    if (afrsr.Count() >= 3)
                    {
                        switch (s)
                        {
                            case InsertSymIdProcessState.ProcessAttribRow:
                                // Any row whose first symbol is not 2530 is skipped here; a 2530
                                // row opens a block.
                                if (afrsr[0] != (SymbolId)2530)
                                    continue;
                                s = InsertSymIdProcessState.ProcessRepeatRow;
                                continue;
                            case InsertSymIdProcessState.ProcessRepeatRow:
                                if (afrsr[0] != (SymbolId)2520)
                                {
                                    // Together with continue, j-- examines this same row again in
                                    // ProcessAttribRow, so a row that broke the sequence can still
                                    // start a new block.
                                    j--;
                                    s = InsertSymIdProcessState.ProcessAttribRow;
                                    continue;
                                }
                                s = InsertSymIdProcessState.ProcessSearchRow;
                                // Keeps the column that holds 2521 in the repeat row.
                                // InsertTechnicRow receives it, and Range3 uses it minus 1 as the
                                // right limit of the transparency test.
                                repeatHsNeedleIndex = afrsr.IndexOf((SymbolId)2521);
                                continue;
                            case InsertSymIdProcessState.ProcessSearchRow:
                                if (afrsr[0] != (SymbolId)2522)
                                {
                                    j--;
                                    s = InsertSymIdProcessState.ProcessAttribRow;
                                    continue;
                                }
                                // A 2522 row resets height and the knit flag, so each block counts
                                // its own marks.
                                wasKnitProcessed = false;
                                height = 0;
                                s = InsertSymIdProcessState.ProcessAdditionalVisualRows;
                                continue;
                            case InsertSymIdProcessState.ProcessAdditionalVisualRows:
                                // In the first range, 2563 opens the second range and remembers
                                // its row, 2531 starts a new stretch, and 1563 rows are marked;
                                // any other symbol ends the block.
                                if (afrsr[0] == (SymbolId)2563)
                                {
                                    s = InsertSymIdProcessState.ProcessAdditionalVisualRowsRange2;
                                    wasKnitProcessed = false;
                                    firstIndex = j;
                                    lastIndex = 0;
                                    ReplaceTransparentSymbolIdsWithEmpty(a);
                                    continue;
                                }
                                else if (afrsr[0] == (SymbolId)2531)
                                {
                                    wasKnitProcessed = false;
                                    ReplaceTransparentSymbolIdsWithEmpty(a);        // support for wrongly surrounded areas
                                    continue;
                                }
                                else if (afrsr[0] != (SymbolId)1563)
                                {
                                    j--;
                                    s = InsertSymIdProcessState.ProcessAttribRow;
                                    continue;
                                }
                                {
                                    INeedleDataSymbolIdRw col0 = null;
                                    AnalysedVisualRowData avr = visualRows[a.VisualRowNumber];
                                    // The first knit row of a stretch gets 2534 and counts in
                                    // height. Later knit rows and all non-knit rows get 2536, and
                                    // a non-knit row also flags its visual row's entry. For
                                    // example, the rows 1563 knit, 1563 knit, 2531, 1563 knit end
                                    // up as 2534, 2536, 2531, 2534, with height 2.
                                    if (a.IsKnitRow)
                                    {
                                        col0 = afrsr.GetWriteable();
                                        if (wasKnitProcessed == false)
                                        {
                                            col0[0] = (SymbolId)2534;
                                            height++;
                                            wasKnitProcessed = true;
                                        }
                                        else
                                        {
                                            col0[0] = (SymbolId)2536;
                                        }
                                        a.SetEx(NeedleDataKind.SymbolId, col0, true);
                                    }
                                    else
                                    {
                                        col0 = afrsr.GetWriteable();
                                        col0[0] = (SymbolId)2536;
                                        avr.tempRefOrOverwriteRowInserted = true;
                                        a.SetEx(NeedleDataKind.SymbolId, col0, true);
                                    }
                                    ReplaceTransparentSymbolIdsWithEmpty(a);
                                    continue;
                                }
                            case InsertSymIdProcessState.ProcessAdditionalVisualRowsRange2:
                                // Each 2531 row closes the stretch that began at firstIndex. A
                                // technical row with 2534 is inserted there only if the stretch
                                // got no 2534, the first range left height at 0, and this is not
                                // the first 2531 of the range. The stretch from the 2563 row up to
                                // the first 2531 therefore never gets an inserted row.
                                if (afrsr[0] == (SymbolId)2531)
                                {
                                    if (wasKnitProcessed == false && height == 0 && lastIndex > 0)
                                    {
                                        IRowData data = P.currentModuleData.StateData.GetRowByIndex(firstIndex);
                                        IRowData newR = P.InsertTechnicRow(P.currentModuleData, firstIndex, repeatHsNeedleIndex, new[] { (SymbolId)2534 },
                                                                            (SymbolId)61, null);
                                        CopyRangeMarks(data, newR);
                                        ReplaceTransparentSymbolIdsWithEmpty(newR);
                                        // The new row sits at firstIndex, which is at or before j,
                                        // so j++ keeps j on the current row; the next pass then
                                        // moves past it instead of visiting it again.
                                        j++;
                                    }
                                    lastIndex++;
                                    firstIndex = j;
                                    wasKnitProcessed = false;
                                    ReplaceTransparentSymbolIdsWithEmpty(a);
                                    continue;
                                }
                                else if (afrsr[0] == (SymbolId)2563)
                                {
                                    // The 2563 row that opens the third range closes the last
                                    // stretch with the same insert, but without the lastIndex
                                    // test.
                                    if (wasKnitProcessed == false && height == 0)
                                    {
                                        IRowData data = P.currentModuleData.StateData.GetRowByIndex(firstIndex);
                                        IRowData newR = P.InsertTechnicRow(P.currentModuleData, firstIndex, repeatHsNeedleIndex, new[] { (SymbolId)2534 },
                                                                            (SymbolId)61, null);
                                        CopyRangeMarks(data, newR);
                                        ReplaceTransparentSymbolIdsWithEmpty(newR);
                                        j++;
                                    }
                                    wasKnitProcessed = false;
                                    s = InsertSymIdProcessState.ProcessAdditionalVisualRowsRange3;
                                    ReplaceTransparentSymbolIdsWithEmpty(a);
                                    continue;
                                }
                                else if (afrsr[0] != (SymbolId)1563)
                                {
                                    j--;
                                    s = InsertSymIdProcessState.ProcessAttribRow;
                                    continue;
                                }
                                {
                                    INeedleDataSymbolIdRw col0 = null;
                                    col0 = afrsr.GetWriteable();
                                    // A 2534 is set only while height is still 0 from the first
                                    // range. height is not increased here, so it keeps the first
                                    // range's count.
                                    if (height == 0 && a.IsKnitRow && wasKnitProcessed == false)
                                    {
                                        wasKnitProcessed = true;
                                        col0[0] = (SymbolId)2534;
                                    }
                                    else
                                    {
                                        col0[0] = (SymbolId)2536;
                                    }
                                    a.SetEx(NeedleDataKind.SymbolId, col0, true);
                                    ReplaceTransparentSymbolIdsWithEmpty(a);
                                    continue;
                                }
                            case InsertSymIdProcessState.ProcessAdditionalVisualRowsRange3:
                                if (afrsr[0] != (SymbolId)1563 && afrsr[0] != (SymbolId)2531)
                                {
                                    j--;
                                    s = InsertSymIdProcessState.ProcessAttribRow;
                                    continue;
                                }
                                // A change of visual row from the previous index starts a new
                                // stretch. af is not null at this point, because the block's
                                // header rows came before.
                                if (af.VisualRowNumber != a.VisualRowNumber)
                                    wasKnitProcessed = false;

                                if (afrsr[0] == (SymbolId)2531)
                                {
                                    wasKnitProcessed = false;
                                    ReplaceTransparentSymbolIdsWithEmpty(a);        // support for wrongly surrounded areas
                                    continue;
                                }
                                // afrsr[0] == (SymbolId)1563)
                                bool insertTechnicRow = false;
                                // The first 1563 row of a stretch gets 2535 when it is a knit row,
                                // or when its visual row has a single row and is transparent from
                                // column 1 to repeatHsNeedleIndex - 1. After a 2535, the rows that
                                // follow get 2536 until a 2531 or a new visual row. If neither
                                // condition holds, the flag stays false, so a later row of the
                                // stretch can still get 2535.
                                if (!wasKnitProcessed)
                                {
                                    if (a.IsKnitRow)
                                        insertTechnicRow = true;
                                    else if (visualRows[a.VisualRowNumber].countRows == 1 && P.IsTransparentRow(a, 1, repeatHsNeedleIndex - 1))
                                        insertTechnicRow = true;
                                }
                                INeedleDataSymbolIdRw tcol0 = afrsr.GetWriteable();
                                tcol0[0] = (SymbolId)(insertTechnicRow ? 2535 : 2536);
                                if (insertTechnicRow)
                                    wasKnitProcessed = true;
                                a.SetEx(NeedleDataKind.SymbolId, tcol0, true);
                                ReplaceTransparentSymbolIdsWithEmpty(a);
                                continue;
                        }
                        s = InsertSymIdProcessState.ProcessAttribRow;
                    }
                }
            }
            #endregion

            /// <summary>
            /// Places one module on the needle axis: its left edge is kept as an offset from an
            /// anchor, its width comes from the module or from a set value, and deltas and gaps
            /// widen it.
            /// </summary>
            private class ElementInsertData
            {
                /// <summary>
                /// The Value of this RefInt is the base of ModuleInsertPositionX; elements that
                /// hold the same anchor move together when that Value changes.
                /// </summary>
                private RefInt anchor;
                private int x;
                public IModuleData KnitElement;
                public ImportedKnittingElementMetaData MetaData;
                /// <summary>
                /// This is the offset from Anchor.Value; the absolute position is not stored.
                /// </summary>
                private int insertPosXrelative2Anchor;

                /// <summary>
                /// The new element adds itself to the list when one is passed. A negative
                /// additionalGapSize becomes 0, and the same gap is used on both sides: -2 gives 0
                /// and 0, while 3 gives 3 on the left and 3 on the right.
                /// </summary>
                public ElementInsertData(string sDbgName, List<ElementInsertData> elmentInsertDataList, int rowId, bool isEnabled = true, int additionalGapSize = 0, RefInt usedAnchor = null)
                {
                    IsEnabled4MinMax = isEnabled;
                    if (elmentInsertDataList != null)
                        elmentInsertDataList.Add(this);
                    // Without a given anchor, the element gets a RefInt of its own and shares its
                    // base with no other element until Anchor is set.
                    if (usedAnchor == null)
                        anchor = new RefInt("dummy");
                    else
                        anchor = usedAnchor;
                    MetaData = new ImportedKnittingElementMetaData();
                    RowId = rowId;
                    AdditionalGapAtLeftSide = additionalGapSize >= 0 ? additionalGapSize : 0;
                    AdditionalGapAtRightSide = additionalGapSize >= 0 ? additionalGapSize : 0;
                }

                public RefInt Anchor
                {
                    get { return anchor; }
                    set
                    {
                        // Replacing one anchor with another keeps the absolute position. With an
                        // old Value of 10 and an offset of 5, the position 15 is read first; the
                        // offset then becomes 3 against a new Value of 12. Assigning null, or
                        // replacing a null anchor, keeps the offset instead.
                        if (value != null && anchor != null)
                        {
                            int modulePositionX = this.ModuleInsertPositionX;
                            this.anchor = value;
                            ModuleInsertPositionX = modulePositionX;
                        }
                        else
                            this.anchor = value;
                    }
                }

                public int LeftDeltaX { get; set; }

                public int RightDeltaX { get; set; }

                public int X
                {
                    // While a module is attached, the width is its needle count, and a value set
                    // through X is ignored until KnitElement is null again.
                    get { return KnitElement != null ? KnitElement.StateData.NrOfNeedles : x; }
                    set { x = value; }
                }

                public int InsertPositionYInKnitRow { get; set; }

                public int ModuleInsertPositionX
                {
                    // Anchor 20 with offset -4 gives 16; if the anchor's Value becomes 25, the
                    // position follows to 21 without this element changing.
                    get { return Anchor.Value + insertPosXrelative2Anchor; }
                    set
                    {
                        insertPosXrelative2Anchor = value - Anchor.Value;
                    }
                }

                public bool IsEnabled4MinMax { get; set; }

                public int AdditionalGapAtLeftSide { get; set; }

                public int AdditionalGapAtRightSide { get; set; }

                public int RowId { get; set; }

                public void Mirror()
                {
                    // Maps each needle n of the span to -1 - n. Position 3 with X 4 and no deltas
                    // covers 3..6, and afterwards covers -7..-4. The deltas and the gaps swap
                    // sides to match.
                    ModuleInsertPositionX = -ModuleInsertPositionX - X - LeftDeltaX - RightDeltaX;

                    int swap = this.LeftDeltaX;
                    this.LeftDeltaX = this.RightDeltaX;
                    this.RightDeltaX = swap;

                    swap = this.AdditionalGapAtLeftSide;
                    this.AdditionalGapAtLeftSide = this.AdditionalGapAtRightSide;
                    this.AdditionalGapAtRightSide = swap;
                }

                public int Min(bool ignoreGapAtLeftSide=false)
                {
                    // This is the left edge including the left gap: position 10 with a left gap of
                    // 3 gives 7. LeftDeltaX does not move it.
                    return ModuleInsertPositionX - ((!ignoreGapAtLeftSide) ? AdditionalGapAtLeftSide : 0);
                }

                public int Max(bool ignoreGapAtRightSide = false)
                {
                    // Both deltas extend the span to the right. Position 10, X 5, LeftDeltaX 1,
                    // RightDeltaX 2 and a right gap of 3 give 10 + 5 - 1 + 1 + 2 + 3 = 20.
                    return ModuleInsertPositionX + X - 1 + LeftDeltaX + RightDeltaX + ((!ignoreGapAtRightSide) ? AdditionalGapAtRightSide : 0);
                }

                public static bool MinMax(List<ElementInsertData> elmentInsertDataList, ref int xMin, ref int xMax, 
                                            RefInt anchor, int usedLowerRowId, int usedHigherRoeId, bool ignoreEnabledFlag,
                                            bool onlyModules = true, bool ignoreGapAtLeftSide = false, bool ignoreGapAtRightSide = false)
                {
                    // Elements that fail a filter map to int.MaxValue or int.MinValue, so they
                    // never win. The filters are the enabled flag unless ignoreEnabledFlag is set,
                    // the anchor when one is given, a KnitElement when onlyModules is set, and a
                    // RowId within usedLowerRowId..usedHigherRoeId inclusive. The list must not be
                    // empty, because Enumerable.Min and Max throw on an empty sequence.
                    xMin = elmentInsertDataList.Min(x => (ignoreEnabledFlag || x.IsEnabled4MinMax)
                                                        && (anchor == null || anchor == x.Anchor)
                                                        && (!onlyModules || x.KnitElement != null)
                                                        && (x.RowId >= usedLowerRowId && x.RowId <= usedHigherRoeId) ?
                                                        x.Min(ignoreGapAtLeftSide) : int.MaxValue);
                    xMax = elmentInsertDataList.Max(x => (ignoreEnabledFlag || x.IsEnabled4MinMax)
                                                        && (anchor == null || anchor == x.Anchor)
                                                        && (!onlyModules || x.KnitElement != null)
                                                        && (x.RowId >= usedLowerRowId && x.RowId <= usedHigherRoeId) ?
                                                        x.Max(ignoreGapAtRightSide) : int.MinValue);

                    // No element matched. With an anchor the result is the empty range
                    // Value..Value-1: anchor 8 gives xMin 8 and xMax 7, a width of xMax - xMin + 1
                    // = 0. Without an anchor both are 0, and false is returned in either case.
                    if (xMin == int.MaxValue || xMax == int.MinValue)
                    {
                        if (anchor == null)
                        {
                            xMax = 0;
                            xMin = 0;
                            return false;
                        }
                        xMax = anchor.Value - 1;
                        xMin = anchor.Value;
                        return false;
                    }
                    return true;
                }

                public int GetXWithDeltaAndRightGap()
                {
                    // This equals Max() - ModuleInsertPositionX + 1, the width from the left edge
                    // up to and including the right gap, without the left gap. With the numbers
                    // above it is 20 - 10 + 1 = 11.
                    return X + LeftDeltaX + RightDeltaX + AdditionalGapAtRightSide;
                }
            }
        }
    }
}
