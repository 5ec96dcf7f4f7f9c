/*
 * Adapts a CA clone to the bind-off widths found in the pattern rows. CalculateBindOffAdaptions
 * skips clones without bind-off and checks shape columns. It then asks CheckBindOffAdaptions for
 * change orders. CheckBindOffAdaptions walks each segment's selected repeat ranges row by row and
 * layer by layer, maps each CA row to a source row through GetNr, and locates the segment's colors
 * inside that row's knit area. It keeps one BindOffChangeOrder per segment start color column.
 * When an order asks for a change, the caller replaces the clone with one built from
 * CreateBindOffCloneData under a fresh internal index. Both methods write error messages into the
 * shared caExpandErrorMessages, one message per kind, with later hits appended as pins and
 * queries.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        /// <summary>
        /// Returns true when there is no bind-off or nothing needs changing. Returns false when the
        /// shape-column check fails, when no change orders come back, or when any order carries an
        /// error code. caClone is passed by ref because it is swapped for the adapted clone before
        /// the error codes are evaluated.
        /// </summary>
        private bool CalculateBindOffAdaptions(ref CaCloneData caClone)
        {
            // Without bind-off there is nothing to adapt, which counts as success.
            if (!caClone.HasBindOff)
                return true;

            // A failing check stops the method before any change orders are computed.
            if (!CheckShapeColumns(caClone))
                return false;

            // A null result means no orders could be produced, and that is reported as failure.
            var bindOffCaChanges = CheckBindOffAdaptions(caClone);
            if (bindOffCaChanges == null)
                return false;

            // Materialized once because it is enumerated several times below and also handed to
            // CreateBindOffCloneData.
            var changeList = bindOffCaChanges.ToList();
            // An order with DoChange false found a pattern width equal to the CA's repetition
            // columns, so the clone is kept as it is.
            if (!changeList.Any(bo => bo.DoChange))
                return true;

            // Builds copy span lists from the change orders; the first pattern column index it
            // reports goes into the new clone's constructor.
            List<List<CaCloneData.CopySpanData>> allDataList = caClone.CreateBindOffCloneData(changeList, out int firstColumnIndexInPattern);

            // The adapted clone gets its own internal index so it does not share one with the
            // clone it is derived from.
            int csInternalIndex = GetNextFreeInternalCaIndex();
            // From here on the caller's variable refers to the adapted clone, even if error codes
            // below make the method return false.
            caClone = new CaCloneData(caClone, csInternalIndex, false, firstColumnIndexInPattern, allDataList);
            // Stored under the same CaKey as the source clone, so lookups by key find the adapted
            // variant.
            allDupCas[caClone.CaKey].Add(caClone);

            allDupCas[caClone.CaKey].Add(caClone);

            // Any error code on any order turns the result false; the clone swap above is not
            // undone.
            bool noErrors = true;
            foreach (var celcius in changeList)
            {
                foreach (ErrorCodeBindOff errorCode in celcius.ErrorCodes)
                {
                    noErrors = false;
                    (uint? colId, uint rowId, ControlDataKind? controlDataName) pinPosition = (State.GetColumnByIndex(celcius.DestStartColumnInPattern).ColumnId, State.GetRowByIndex(celcius.DestRowIndexInPattern).RowId, null);
                    // The selection query points at the same pattern cell as the pin and is stored
                    // with it.
                    string pinSelectQuery = searchSyntaxGenerator.SearchPointByIndex(celcius.DestStartColumnInPattern, celcius.DestRowIndexInPattern);

                    // Each of the four listed codes maps to one message kind. Any other code still
                    // sets noErrors to false but adds no message.
                    switch (errorCode)
                    {
                        case ErrorCodeBindOff.PatternWidthMinSimpleRepetitionCnt:
                            // The first hit creates the message with the CA name and a one-based
                            // CA column (StartColumnInCa 0 is shown as 1). Later hits only append
                            // their pin and query, so one message lists every affected position.
                            if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns))
                            {
                                IEnumerable<(uint? colId, uint rowId, ControlDataKind? controlDataName)> pinPositionsSimpleRep = new List<(uint? colId, uint rowId, ControlDataKind? controlDataName)> { pinPosition };
                                List<string> pinSelectQueriesSimpleRep = new List<string> { pinSelectQuery };
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns] =
                                    new ECA_BindOffWidthInPatternMinSimpleRepColumnsMessage(caClone.CaName, celcius.StartColumnInCa + 1, State, pinSelectQueriesSimpleRep, pinPositionsSimpleRep);
                            }
                            else
                            {
                                // Pins and queries are appended in pairs, keeping both lists
                                // index-aligned.
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns].PinPositions.Add(pinPosition);
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns].SelectionQueries.Add(pinSelectQuery);
                            }
                            break;
                        // Same create-or-append handling as above, for a width below the minimum
                        // start repeat range.
                        case ErrorCodeBindOff.PatternWidthMinStartRangeCnt:
                            if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange))
                            {
                                IEnumerable<(uint? colId, uint rowId, ControlDataKind? controlDataName)> pinPositionsSimpleRep = new List<(uint? colId, uint rowId, ControlDataKind? controlDataName)> { pinPosition };
                                List<string> pinSelectQueriesSimpleRep = new List<string> { pinSelectQuery };
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange] =
                                    new ECA_BindOffWidthInPatternMinStartRepeatRangeMessage(caClone.CaName, celcius.StartColumnInCa + 1, State, pinSelectQueriesSimpleRep, pinPositionsSimpleRep);
                            }
                            else
                            {
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange].PinPositions.Add(pinPosition);
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange].SelectionQueries.Add(pinSelectQuery);
                            }
                            break;
                        // Same create-or-append handling, for a width that depends on the X
                        // offset.
                        case ErrorCodeBindOff.WidthDependsOnXOffset:
                            if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset))
                            {
                                IEnumerable<(uint? colId, uint rowId, ControlDataKind? controlDataName)> pinPositionsSimpleRep = new List<(uint? colId, uint rowId, ControlDataKind? controlDataName)> { pinPosition };
                                List<string> pinSelectQueriesSimpleRep = new List<string> { pinSelectQuery };
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset] =
                                    new ECA_BindOffWidthInPatternDependsOnXOffsetMessage(caClone.CaName, celcius.StartColumnInCa + 1, State, pinSelectQueriesSimpleRep, pinPositionsSimpleRep);
                            }
                            else
                            {
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset].PinPositions.Add(pinPosition);
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset].SelectionQueries.Add(pinSelectQuery);
                            }
                            break;
                        // Same create-or-append handling, for a segment where no repeat columns
                        // were found.
                        case ErrorCodeBindOff.NoRepeatColumnsFound:
                            if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns))
                            {
                                var pinPositionsSimpleRep = new List<(uint? colId, uint rowId, ControlDataKind? controlDataName)> { pinPosition };
                                var pinSelectQueriesSimpleRep = new List<string> { pinSelectQuery };
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns] =
                                    new ECA_BindOffWidthNoRepeatColumnsMessage(caClone.CaName, celcius.StartColumnInCa + 1, State, pinSelectQueriesSimpleRep, pinPositionsSimpleRep);
                            }
                            else
                            {
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns].PinPositions.Add(pinPosition);
                                caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns].SelectionQueries.Add(pinSelectQuery);
                            }
                            break;
                    }
                }
            }
            // True only if no order carried any error code.
            return noErrors;
        }

        /// <summary>
        /// Orders are keyed by the segment's start color column and looked up with FirstOrDefault.
        /// As a result, a segment gets a single order that later rows update or are compared
        /// against, not one order per row. The method returns early with the orders gathered so far
        /// when a segment has no search colors, or when two rows give different span widths.
        /// </summary>
        private IEnumerable<BindOffChangeOrder> CheckBindOffAdaptions(CaCloneData srcClone)
        {
            //Initialize
            CalculatedColorDataList = new List<CalculatedColorData>();
            // Collected across all segments and returned to the caller as the change list.
            var changes = new List<BindOffChangeOrder>();
            // Accumulated needle numbers are one-based source row numbers, so values above this
            // count have no source row, and valid ones are indexed at number - 1.
            var srcRowCnt = srcRowDataList.Count;

            // Maps a segment's reference column to the source row number examined last. A row
            // reached again through another repeat range is then not searched twice.
            var rowSegmentColorsSearchedDict = new Dictionary<int, int>();

            //One color column group search per segment
            foreach (var cs in srcClone.Segments)
            {
                // A segment without repeat ranges has no width to adapt.
                if (cs.RepeatRanges.Count == 0)
                    continue;

                // Only the first multi-repetition column group is used. Without one, the start is
                // -1, the count is 0 and the symbol is 0.
                var csc = cs.CaMultiRepetitionColumns.FirstOrDefault();
                int repetitionCaColumnStart = csc?.CaColumnStart ?? -1;
                int repetitionCaColumnCount = csc?.CaColumnCnt ?? 0;
                SymbolId symbolId = (SymbolId)(ushort)(csc?.CaRepetitionSymbol ?? 0);
                // The expected width is multi-repetition columns plus the left and right simple
                // repetition columns. For example, 4 + 1 + 1 = 6, so a found span of 6 columns
                // gives DoChange false.
                int simpleRepetitionCaColumnCountLeft = cs.CaSimpleRepetitionColumnsLeft.FirstOrDefault()?.CaColumnCnt ?? 0;
                int simpleRepetitionCaColumnCountRight = cs.CaSimpleRepetitionColumnsRight.FirstOrDefault()?.CaColumnCnt ?? 0;

                //foreach marked repeat span:
                foreach (var caRapertorRepeatRange in cs.RepeatRanges.Where(rr => false /* other version: rr.RepeatRangeKind == NeedleRangeMark.Rapertor */))
                {
                    //foreach row in span:
                    for (int ca_rel_rowIdx = caRapertorRepeatRange.VerticalSpan.Start; ca_rel_rowIdx < (caRapertorRepeatRange.VerticalSpan.Start + caRapertorRepeatRange.VerticalSpan.Count); ca_rel_rowIdx++)
                    {
                        // Each valid layer is checked on its own, so one source row can be skipped
                        // for one layer and searched for another.
                        foreach (var layerInfo in this.validLayers)
                        {
                            //get accumulated needle number
                            bool isDeepGround;
                            bool isSkipRow;
                            int accumulatedNeedleNumber;
                            // GetNr maps the segment's reference column and the relative CA row to
                            // a source row number for this layer; when it fails, this layer is
                            // skipped.
                            if (!srcClone.GetNr(cs.CaReferenceColumn, ca_rel_rowIdx, layerInfo, out accumulatedNeedleNumber, out isDeepGround, out isSkipRow))
                                continue;

                            // For a row past the end of the source, a placeholder order is
                            // recorded unless the segment already has one. The placeholder has
                            // DoChange false, width 0 and start -1, and is pinned on the first
                            // source row. A later row that yields a span fills it in through the
                            // zero-width branch below.
                            if (accumulatedNeedleNumber > srcRowCnt)
                            {
                                //silently ignore row
                                var orphanCsChange = changes.FirstOrDefault(bo => bo.StartColumnInCa == cs.CaColorColumns.Start);
                                if (orphanCsChange == null)
                                {
                                    orphanCsChange = new BindOffChangeOrder()
                                    {
                                        DoChange = false,
                                        StartColumnInCa = cs.CaColorColumns.Start,
                                        ColumnCntInCa = cs.CaColorColumns.Count,
                                        DestColumnCntInPattern = 0,
                                        DestRowIndexInPattern = srcRowDataList.First().CopyRow.RowNumber - 1,
                                        DestRowIdInPattern = srcRowDataList.First().CopyRow.RowId,
                                        DestStartColumnInPattern = -1,
                                        RepeatSymbolSpan = new PhxSpan<int>(repetitionCaColumnStart, repetitionCaColumnCount),
                                        DoCopyLeftToRight = symbolId == SymbolId.ArrowPlusRight || symbolId == SymbolId.ArrowPlusLeft
                                    };
                                    changes.Add(orphanCsChange);
                                }
                                continue;
                            }

                            // Deep-ground positions contribute no width.
                            if (isDeepGround)
                                continue;

                            //Check if cs (color cluster) for this row has already been done
                            if (rowSegmentColorsSearchedDict.ContainsKey(cs.CaReferenceColumn))
                            {
                                //if start color column is the same it is "another repeat span" in this row, and is already examined -> next row
                                if (rowSegmentColorsSearchedDict[cs.CaReferenceColumn] == accumulatedNeedleNumber)
                                    break;
                                else
                                    rowSegmentColorsSearchedDict[cs.CaReferenceColumn] = accumulatedNeedleNumber;
                            }
                            else
                            {
                                // First row seen for this segment.
                                rowSegmentColorsSearchedDict.Add(cs.CaReferenceColumn, accumulatedNeedleNumber);
                            }

                            // Converts the one-based row number to a list index.
                            var sourceRow = srcRowDataList[accumulatedNeedleNumber - 1].CopyRow;

                            var knittingLayer = sourceRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                            // In Kw mode, rows on layer L1 are not searched on the rear layer.
                            if (IsKw && knittingLayer != null && knittingLayer.KnittingLayer == KwLayer.L1 && layerInfo == ExpandCaData.LayerInfo.Rear)
                                continue;

                            // Rows on layer L0 are not searched on the front layer, whether or not
                            // Kw mode is on.
                            if ((knittingLayer?.KnittingLayer) == KwLayer.L0 && layerInfo == ExpandCaData.LayerInfo.Front)
                                continue;

                            // Raw color index and jacquard key buffers of the source row, read
                            // directly for the position search.
                            sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexBuffer);
                            sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var jacquardKeyBuffer);

                            // The segment's start and end X indices in this row's knit areas for
                            // this layer; a row without them is skipped.
                            if (!this.GetKnitAreaPositions(cs, srcRowDataList[accumulatedNeedleNumber - 1].KnitAreaSpansWithPieceNumbers, layerInfo, out int xIndexStartRow, out int xIndexEndRow))
                                continue;

                            // This return ends the whole method, not only this segment, so
                            // segments after it get no orders.
                            if (cs.SearchColors.Count == 0)
                                return changes;

                            var jacKey = cs.JacKey;
                            var targetColorCluster = cs.SearchColors;
                            // A non-positive jacquard key together with placeholder colors means
                            // the colors to search are resolved from what this row actually
                            // contains between the knit area bounds.
                            if (jacKey.Key <= 0
                                && srcClone.PlaceHolderColors.Count != 0)
                            {
                                targetColorCluster = this.EvaluateColorsInRow(sourceRow.RowId, colorIndexBuffer, xIndexStartRow, xIndexEndRow, targetColorCluster, srcClone, cs, layerInfo).ToHashSet();
                            }

                            // If no color of the cluster appears in the row, a placeholder order
                            // is recorded as above, but pinned on this row.
                            if (!FindFirstAndLastColorPosition(colorIndexBuffer, jacquardKeyBuffer, xIndexStartRow, xIndexEndRow, jacKey, targetColorCluster,
                                out int firstMatchingPosition, out int lastMatchingPosition))
                            {
                                var orphanCsChange = changes.FirstOrDefault(bo => bo.StartColumnInCa == cs.CaColorColumns.Start);
                                if (orphanCsChange == null)
                                {
                                    orphanCsChange = new BindOffChangeOrder()
                                    {
                                        DoChange = false,
                                        StartColumnInCa = cs.CaColorColumns.Start,
                                        ColumnCntInCa = cs.CaColorColumns.Count,
                                        DestColumnCntInPattern = 0,
                                        DestRowIndexInPattern = sourceRow.RowNumber - 1,
                                        DestRowIdInPattern = sourceRow.RowId,
                                        DestStartColumnInPattern = -1,
                                        RepeatSymbolSpan = new PhxSpan<int>(repetitionCaColumnStart, repetitionCaColumnCount),
                                        DoCopyLeftToRight = symbolId == SymbolId.ArrowPlusRight || symbolId == SymbolId.ArrowPlusLeft
                                    };
                                    changes.Add(orphanCsChange);
                                }
                                continue;
                            }

                            sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formingFlagsBuffer);
                            // Collects the spans where the target colors (or the jacquard key)
                            // match in this row, also passing the row's forming flags.
                            IList<PhxSpan<int>> spans = this.FindSpansInPattern(jacKey, targetColorCluster, jacquardKeyBuffer, colorIndexBuffer,
                                                                                formingFlagsBuffer, xIndexStartRow, xIndexEndRow, false);

                            // Each found span is compared with the segment's existing order, or
                            // starts a new one.
                            foreach (var newBoSpan in spans)
                            {
                                var boInList = changes.FirstOrDefault(bo => bo.StartColumnInCa == cs.CaColorColumns.Start);
                                if (boInList != null)
                                {
                                    // A span with the width already recorded is accepted; its
                                    // start position is not compared.
                                    if (boInList.DestColumnCntInPattern == newBoSpan.Count)
                                        continue;  //same distance and cnt as previous;

                                    // A placeholder order takes the first real width, row and
                                    // start, and DoChange is decided by the expected width.
                                    if (boInList.DestColumnCntInPattern == 0)
                                    {
                                        boInList.DoChange = !(newBoSpan.Count == (repetitionCaColumnCount + simpleRepetitionCaColumnCountLeft + simpleRepetitionCaColumnCountRight));
                                        boInList.DestColumnCntInPattern = newBoSpan.Count;
                                        boInList.DestRowIndexInPattern = sourceRow.RowNumber - 1;
                                        boInList.DestRowIdInPattern = sourceRow.RowId;
                                        boInList.DestStartColumnInPattern = newBoSpan.Start;
                                        continue;
                                    }

                                    // A different width is an error. It is pinned on the row where
                                    // the first width was recorded, with a query covering that row
                                    // to the current one, and the search stops with the orders so
                                    // far.
                                    var searchQuerry = searchSyntaxGenerator.SearchRowsById(boInList.DestRowIdInPattern, sourceRow.RowId);
                                    (uint? colId, uint rowId, ControlDataKind? controlDataName) pinPosition = (null, boInList.DestRowIdInPattern, ControlDataKind.CaColorIndex_Front);
                                    if (!caExpandErrorMessages.ContainsKey(ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern))
                                    {
                                        IEnumerable<(uint? colId, uint rowId, ControlDataKind? controlDataName)> pinPositionsSpanWidth = new List<(uint? colId, uint rowId, ControlDataKind? controlDataName)>() { pinPosition };
                                        List<string> pinSelectQueriesSpanWidth = new List<string> { searchQuerry };
                                        caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern] = new ECA_BindOffDifferentWidthInPatternMessage(srcClone.CaName, boInList.StartColumnInCa + 1, State, pinSelectQueriesSpanWidth, pinPositionsSpanWidth);
                                    }
                                    else
                                    {
                                        this.caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern].PinPositions.Add(pinPosition);
                                        this.caExpandErrorMessages[ProcessUnitExpandCaMessageKind.ECA_BindOffDifferentWidthInPattern].SelectionQueries.Add(searchQuerry);
                                    }
                                    //one of the rows has a different repeat distance, evaluate and add error.
                                    return changes;
                                }
                                else
                                {
                                    // First order for this segment, built from this row's span.
                                    BindOffChangeOrder newChange = new BindOffChangeOrder
                                    {
                                        DoChange = !(newBoSpan.Count == (repetitionCaColumnCount + simpleRepetitionCaColumnCountLeft + simpleRepetitionCaColumnCountRight)),
                                        StartColumnInCa = cs.CaColorColumns.Start,
                                        ColumnCntInCa = cs.CaColorColumns.Count,
                                        DestColumnCntInPattern = newBoSpan.Count,
                                        DestRowIndexInPattern = sourceRow.RowNumber - 1,
                                        DestRowIdInPattern = sourceRow.RowId,
                                        DestStartColumnInPattern = newBoSpan.Start,
                                        RepeatSymbolSpan = new PhxSpan<int>(repetitionCaColumnStart, repetitionCaColumnCount),
                                        DoCopyLeftToRight = symbolId == SymbolId.ArrowPlusRight || symbolId == SymbolId.ArrowPlusLeft
                                    };
                                    changes.Add(newChange);
                                }
                            }  //End Spans in row
                        }  //End Layer
                    }  //End Rows in Span
                }  //End Spans
            }  //End Segments
            // Every segment has been scanned without a width mismatch or a missing color set.
            return changes;
        }
    }
}
