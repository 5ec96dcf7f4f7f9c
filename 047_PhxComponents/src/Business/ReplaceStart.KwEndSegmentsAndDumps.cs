/*
 * Inserts the repeating segments of a start knitting element into a KW design state at its start
 * rows, and formats diagnostic text for the analysis behind that insertion. The main method first
 * computes insert ranges from the repeat segments and tube infos. When outside-pattern errors are
 * recorded, it widens the needle bed on both sides, shifts the tube infos and computes the ranges
 * again. Each range then becomes a set of copy orders, which are applied to every marked start row
 * of the source module. Finally, search rectangles and pins are attached to the KW errors before
 * they are reported. The explicit interface members run the same analysis helpers and pass their
 * results to the Dump methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


#nullable enable
namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Returns without changes when there are no repeat segments or tube infos, when the target
        /// is not a design state, or when isKwStart is false. Otherwise, target rows from
        /// startRowIndex onward are filled with one row for each qualifying source row.
        /// </summary>
        private void WriteKeWithAlternativeEndSegmentsToStateKw(Data.PatternData.State.IStateDataBase targetState, int startRowIndex, Data.PatternData.State.IRowData firstRowOfPattern, Data.PatternData.KnittingElements.IRegionizedModuleData startRegionizedModule,
            Data.PatternData.Start.IStartData sourceStart, Data.PatternData.State.ControlDataRange[] insertRowRanges, IReadOnlyList<IRepeatSegment> repeatSegments, IReadOnlyList<IReplaceStart.TubeInfo> tubeInfosOfPattern)
        {
            if (!repeatSegments.Any())
                return;
            if (tubeInfosOfPattern == null || !tubeInfosOfPattern.Any())
                return;

            if (targetState is not Data.PatternData.State.IDesignStateData targetDesignState)
                return;

            if (!isKwStart)
                return;

            // The masks choose which needle and control data kinds the connector copies. The
            // needle mask depends on the project kind.
            var maskForNeedleData = GetMaskForNeedleData(targetState.PatternProject.ProjectKind);
            var maskForControlData = GetMaskForControlData();
            var connector = DependencyInjectionFactory.GetInstance<Technic.IKEInsert>();


            // errorMessagesKwStart is read right after this call, so the messages it holds at that
            // point decide whether columns are added.
            var insertRangeInfos = CalculateInsertRangesForKwStart(repeatSegments, tubeInfosOfPattern, targetDesignState);

            if (errorMessagesKwStart.Where(a => a.Message is Messages.RST_KwStartCannotInsertSegmentOutsidePatternMessage).Any())
            {
                // add columns

                var leftInsertCount = 0;
                var rightInsertCount = 0;

                // Left growth is 1 - FirstInsertPos when FirstInsertPos is 0 or less, so -2 gives
                // 3. Right growth is the excess over NrOfNeedles. A later message overwrites the
                // count from an earlier one rather than adding to it.
                foreach (var message in errorMessagesKwStart.Select(a => a.Message).OfType<Messages.RST_KwStartCannotInsertSegmentOutsidePatternMessage>().ToArray())
                {
                    if (message.FirstInsertPos <= 0)
                        leftInsertCount = -(message.FirstInsertPos - 1);
                    if (message.LastInsertPos > targetState.NrOfNeedles)
                        rightInsertCount = message.LastInsertPos - targetState.NrOfNeedles;
                }

                // Odd counts are rounded up to even: 3 becomes 4, while 4 stays 4.
                leftInsertCount += leftInsertCount % 2;
                rightInsertCount += rightInsertCount % 2;

                // The offset is fixed at 0, so left columns are always inserted at needle 0.
                var offsetToRightShift = 0;
                var posLeftInsert = offsetToRightShift;
                var countLeftInsert = leftInsertCount;

                if (countLeftInsert > 0)
                {
                    // The left insert raises NrOfNeedles before posRightInsert is read. For
                    // example, 100 needles plus 4 on the left gives posRightInsert 103, and the
                    // new right columns start at 104.
                    targetState.InsertNeedles(posLeftInsert, countLeftInsert, false, false, false);
                    DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwColumnData(targetState, posLeftInsert, countLeftInsert);
                }

                var posRightInsert = targetState.NrOfNeedles - 1;
                var countRightInsert = rightInsertCount;
                if (rightInsertCount > 0)
                {
                    targetState.InsertNeedles(posRightInsert, countRightInsert, true, false, false);
                    DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwColumnData(targetState, posRightInsert + 1, countRightInsert);
                }

                if (leftInsertCount > 0 || rightInsertCount > 0)
                {
                    var colour = targetState.DefaultNeedleData.DefaultNeedleActionRearValue;
                    // A single default filling, initialised with false, serves all newly added
                    // needles in every row.
                    KwBasePatternFillingData defaultKwBasePatternFillingData = new();
                    if (false /* other version: colour == Data.PatternData.State.NeedleActionId.Black */)
                        defaultKwBasePatternFillingData.Init(true);
                    else
                        defaultKwBasePatternFillingData.Init(false);

                    // In each row, the leftmost leftInsertCount and rightmost rightInsertCount
                    // needles are made transparent through direct data. The row is then given KW
                    // needle data for the same columns, using that row's knitting layer. Because
                    // the right loop counts down from the widened NrOfNeedles, it covers exactly
                    // the appended columns.
                    foreach (var row in targetState.Rows)
                    {
                        var transparency = row.GetOrDefault<Data.PatternData.State.INeedleDataTransparency>(Data.PatternData.State.NeedleDataKind.Transparency).GetWriteable();
                        var directData = transparency.OpenDirectData();
                        for (int i = 0; i < leftInsertCount; i++)
                            directData[i] = Data.PatternData.State.NeedleTransparency.Transparent;
                        for (int i = 0; i < rightInsertCount; i++)
                            directData[targetState.NrOfNeedles - (i + 1)] = Data.PatternData.State.NeedleTransparency.Transparent;
                        transparency.CloseDirectData(true);
                        row.Set(Data.PatternData.State.NeedleDataKind.Transparency, transparency);

                        var layer = row.GetOrDefault<Data.PatternData.State.IControlDataKwLayer>(Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer;
                        if (countLeftInsert > 0)
                            DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwNeedleData(row, posLeftInsert, countLeftInsert, defaultKwBasePatternFillingData, layer);
                        if (countRightInsert > 0)
                            DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwNeedleData(row, posRightInsert + 1, countRightInsert, defaultKwBasePatternFillingData, layer);
                    }

                    // Tube positions were computed before the left insertion, so From, To and
                    // every range start move right by leftInsertCount to stay aligned. Each entry
                    // is read, changed and stored back, as value-type entries require. Right-side
                    // growth lies beyond all tubes and needs no shift.
                    if (leftInsertCount > 0)
                    {
                        foreach (var tubeInfo in tubeInfosOfPattern)
                        {
                            tubeInfo.From += leftInsertCount;
                            tubeInfo.To += leftInsertCount;
                            for (var i = 0; i < tubeInfo.Ranges.Count; i++)
                            {
                                var range = tubeInfo.Ranges[i];
                                range.span.Start += leftInsertCount;
                                tubeInfo.Ranges[i] = range;
                            }
                            for (var i = 0; i < tubeInfo.InsideShapeRanges.Count; i++)
                            {
                                var range = tubeInfo.InsideShapeRanges[i];
                                range.Start += leftInsertCount;
                                tubeInfo.InsideShapeRanges[i] = range;
                            }
                            for (var i = 0; i < tubeInfo.OpeningRanges.Count; i++)
                            {
                                var range = tubeInfo.OpeningRanges[i];
                                range.openingRange.Start += leftInsertCount;
                                tubeInfo.OpeningRanges[i] = range;
                            }
                        }
                    }
                }

                // Recomputed against the shifted tubes and the widened state, so later copy
                // positions use the new column indices.
                insertRangeInfos = CalculateInsertRangesForKwStart(repeatSegments, tubeInfosOfPattern, targetDesignState);
            }

            // Each RowRangeInfo is a copy order. Length source columns starting at FromPosKe are
            // copied CountInsert times side by side, beginning at target column ToPosPattern.
            List<RowRangeInfo> insertRangeInfo = new();
            foreach (var insertRangeInfoKw in insertRangeInfos)
            {
                // Left fill places whole segments first, then the remainder taken from the segment
                // start. Example: width 10, segment Count 4 at StartPosition 20, InsertPos 5. This
                // gives 2 copies of length 4 at 5..12, then 1 copy of length 2 from source 20 at
                // 13..14.
                if (insertRangeInfoKw.InsertWidthFromLeft > 0)
                {
                    // insert any '0'-segments from left side
                    var pos = insertRangeInfoKw.InsertPos;
                    RowRangeInfo rri = new RowRangeInfo() { ToPosPattern = pos, CountInsert = insertRangeInfoKw.InsertWidthFromLeft / insertRangeInfoKw.InsertSegment.Count, FromPosKe = insertRangeInfoKw.InsertSegment.StartPosition, Length = insertRangeInfoKw.InsertSegment.Count };
                    if (rri.CountInsert > 0)
                    {
                        insertRangeInfo.Add(rri);
                        pos += rri.CountInsert * rri.Length;
                    }
                    RowRangeInfo rri2 = new RowRangeInfo() { ToPosPattern = pos, CountInsert = 1, FromPosKe = insertRangeInfoKw.InsertSegment.StartPosition, Length = insertRangeInfoKw.InsertWidthFromLeft % insertRangeInfoKw.InsertSegment.Count };
                    if (rri2.Length > 0)
                    {
                        insertRangeInfo.Add(rri2);
                        pos += rri2.CountInsert * rri2.Length;
                    }
                }
                else if (insertRangeInfoKw.InsertWidthFromRight > 0)
                {
                    // insert any '0'-segments from right side
                    RowRangeInfo rri1 = new RowRangeInfo() { ToPosPattern = insertRangeInfoKw.InsertPos + (insertRangeInfoKw.InsertWidthFromRight % insertRangeInfoKw.InsertSegment.Count), CountInsert = insertRangeInfoKw.InsertWidthFromRight / insertRangeInfoKw.InsertSegment.Count, FromPosKe = insertRangeInfoKw.InsertSegment.StartPosition, Length = insertRangeInfoKw.InsertSegment.Count };
                    // Right fill reverses the order. The partial piece sits at InsertPos and the
                    // whole segments follow it. Example: width 10, segment 20..23, InsertPos 5.
                    // The whole copies land at 7 with count 2 (7..14), and the partial piece fills
                    // 5..6.
                    if (rri1.CountInsert > 0)
                        insertRangeInfo.Add(rri1);
                    // The partial piece takes the segment's last remainder columns, EndPosition -
                    // remainder + 1, so it ends where a whole segment would. In the example that
                    // is source 22..23.
                    RowRangeInfo rri2 = new RowRangeInfo() { ToPosPattern = insertRangeInfoKw.InsertPos, CountInsert = 1, FromPosKe = (insertRangeInfoKw.InsertSegment.EndPosition - (insertRangeInfoKw.InsertWidthFromRight % insertRangeInfoKw.InsertSegment.Count) + 1), Length = insertRangeInfoKw.InsertWidthFromRight % insertRangeInfoKw.InsertSegment.Count };
                    if (rri2.Length > 0)
                        insertRangeInfo.Add(rri2);
                }
            }

            // Advances by one for each accepted source row, so target rows are written
            // consecutively. A row with no copy orders still takes up a target row.
            var curTargetRowIndex = startRowIndex;
            // Reused for every copy. X holds the column and Y holds the row index.
            var idxSourceInsertStart = new Data.Position<int>(0, 0);
            var idxTargetInsertStart = new Data.Position<int>(0, 0);

            // identify needle column containing the start element
            var columnIdxOfStartElement = 0;
            // The start marker column comes from the KE tile item's start position uid, resolved
            // to an index. It stays 0 when the module or the tile item is absent.
            if (startRegionizedModule is Data.PatternData.KnittingElements.IModuleData moduleOfStartRows)
            {
                var keTileItem = GetKeTileItem(moduleOfStartRows);
                if (keTileItem != null)
                    columnIdxOfStartElement = moduleOfStartRows.StateData.GetColumnByUid(keTileItem.StartPositionId.X).ColumnIndex;
            }

            // Identify rows to insert at
            var firstInsertRowOfModule = GetFirstInsertRowOfSource(startRegionizedModule, false);

            // identify ke elements (including base pattern) to insert
            foreach (var rowRange in insertRowRanges)
            {
                // Only design rows that have the StartMarker symbol in the start column, at or
                // after the module's first insert row, are copied.
                for (int rowIdx = rowRange.FromRow; rowIdx <= rowRange.ToRow; rowIdx++)
                {
                    // identify ke element
                    if (!startRegionizedModule.StateData.GetRowByIndex(rowIdx).IsDesignRow ||
                        startRegionizedModule.StateData.GetRowByIndex(rowIdx).GetOrDefault<Data.PatternData.State.INeedleDataSymbolId>(Data.PatternData.State.NeedleDataKind.SymbolId)[columnIdxOfStartElement] != Data.PatternData.State.SymbolId.StartMarker ||
                        rowIdx < firstInsertRowOfModule.RowIndex)
                        continue;

                    // check if we can insert into the site pattern, there must be at least one un-reserved (for FormPatterns) design status line
                    var rowOfTargetPattern = targetState.GetRowByIndex(curTargetRowIndex);
                    Data.PatternData.State.INeedleDataTransparencyRw? targetTransparency = null;
                    // Transparency is tracked only when the target row's state is a design state
                    // with no pending forms. Otherwise it stays null and copied needles keep the
                    // target's transparency.
                    if (rowOfTargetPattern.State is Data.PatternData.State.IDesignStateData sf && !sf.SinglePattern.PendingForms.Any())
                        targetTransparency = rowOfTargetPattern.GetOrDefault<Data.PatternData.State.INeedleDataTransparency>(Data.PatternData.State.NeedleDataKind.Transparency).GetWriteable();

                    var tubesAvailable = false;

                    // insert ke element
                    foreach (var insertRangeInfoKw in insertRangeInfo)
                    {
                        if (insertRangeInfoKw.CountInsert == 0)
                            continue;
                        idxSourceInsertStart.X = insertRangeInfoKw.FromPosKe;
                        idxSourceInsertStart.Y = rowIdx;

                        idxTargetInsertStart.X = insertRangeInfoKw.ToPosPattern;
                        idxTargetInsertStart.Y = curTargetRowIndex;

                        // Copies Length source columns, CountInsert times, from the source row
                        // into the current target row.
                        connector.InsertTo(startRegionizedModule.StateData, targetState, idxSourceInsertStart, idxTargetInsertStart,
                            insertRangeInfoKw.Length, insertRangeInfoKw.CountInsert, maskForNeedleData, false, false, Data.PatternData.EdgingType.Exact, false);

                        if (targetTransparency != null)
                        {
                            // Marks the whole copied span InsideForm. For Length 4 and CountInsert
                            // 2, that is 8 needles from ToPosPattern.
                            targetTransparency.Fill(idxTargetInsertStart.X, insertRangeInfoKw.Length * insertRangeInfoKw.CountInsert, Data.PatternData.State.NeedleTransparency.InsideForm /* other version: Opaque */);
                        }

                        // Control data is copied once per target row, on that row's first copy
                        // order. The flag is reset for every row.
                        if (!tubesAvailable)
                        {
                            // insert control data
                            connector.InsertControlDataTo(startRegionizedModule.StateData, targetState,
                                rowIdx, curTargetRowIndex, maskForControlData, true, true, false, false);

                            tubesAvailable = true;
                        }
                    }

                    curTargetRowIndex++;

                    // The writeable transparency is stored back only when a Fill changed it.
                    if (targetTransparency != null && targetTransparency.IsModified)
                    {
                        rowOfTargetPattern.Set(Data.PatternData.State.NeedleDataKind.Transparency, targetTransparency);
                    }
                }
            }

            // Each error gets a rectangle spanning the inserted rows from startRowIndex to the
            // last filled row, across the columns of the error's range, plus a pin at its first
            // column and row. An error is reported even when its columns do not resolve; it then
            // has no query or pin.
            if (errorMessagesKwStart.Any())
            {
                var sp = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

                var firstRow = startRowIndex;
                var lastRow = (curTargetRowIndex - 1);
                var firstRowId = targetState.GetRowByIndex(firstRow).RowId;
                var lastRowId = targetState.GetRowByIndex(lastRow).RowId;

                foreach (var errorMessageInfo in errorMessagesKwStart)
                {
                    // The last column is Range.Start + Range.Count - 1, so start 10 with count 3
                    // gives 12.
                    var firstCol = targetState.GetColumnByIndex(errorMessageInfo.Range.Start)?.ColumnId;
                    var lastCol = targetState.GetColumnByIndex(errorMessageInfo.Range.Start + errorMessageInfo.Range.Count - 1)?.ColumnId;
                    if (firstCol.HasValue && lastCol.HasValue)
                    {
                        var query = sp.SearchRectangleById(firstCol.Value, firstRowId, lastCol.Value, lastRowId);
                        errorMessageInfo.Message.BackReferenceStateSelections.SelectionQueries.Add(query);
                        errorMessageInfo.Message.PinPositions.Add((firstCol, firstRowId, null));
                    }

                    AddError(errorMessageInfo.Message, targetState);
                }
            }
        }

        /// <summary>
        /// Runs both analyses, the pattern into tube infos and the knitting element into repeat
        /// segments, then dumps the insert ranges computed from them.
        /// </summary>
        void IReplaceStart.CalculateAndDumpInsertRangesForKwStart(Data.PatternData.State.IDesignStateData targetDesignState, Data.PatternData.State.IModuleStateData keStateData)
        {
            var tubeInfosOfPattern = AnalyzePattern(targetDesignState, null, null);
            var repeatSegments = AnalyzeStartKnittingElement(keStateData);

            Dump_InsertRangeInfosKw(CalculateInsertRangesForKwStart(repeatSegments, tubeInfosOfPattern, targetDesignState));
        }

        void IReplaceStart.Dump_KwStart_InsideShapeSpans(Data.PatternData.State.IDesignStateData designState)
        {
            // Picks the first rows at or after the check row whose knitting layer is L0 and L1
            // respectively, and compares their inside-shape spans.
            var checkRow = GetCheckRow_KwStart(designState);

            var row1 = designState.Rows.FirstOrDefault(_row => _row.RowIndex >= checkRow.RowIndex && _row.GetOrDefault<Data.PatternData.State.IControlDataKwLayer>(Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer == Data.PatternData.State.KwLayer.L0);
            var row2 = designState.Rows.FirstOrDefault(_row => _row.RowIndex >= checkRow.RowIndex && _row.GetOrDefault<Data.PatternData.State.IControlDataKwLayer>(Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer == Data.PatternData.State.KwLayer.L1);

            Dump_InsideShapeSpans(designState, row1, row2);
        }

        void IReplaceStart.Dump_KwStart_TubeInfos(Data.PatternData.State.IDesignStateData designState)
        {
            var tubeInfosOfPattern = AnalyzePattern(designState, null, null);
            Dump_TubeInfos(designState, tubeInfosOfPattern);
        }

        void IReplaceStart.Dump_KwStart_RepeatSegements(Data.PatternData.State.IModuleStateData keStateData)
        {
            var repeatSegments = AnalyzeStartKnittingElement(keStateData);
            Dump_RepeatSegments(keStateData, repeatSegments);
        }

        /// <summary>
        /// Writes a header, the range count, and one fixed-width line per range with position,
        /// count, left and right widths and the segment.
        /// </summary>
        private static void Dump_InsertRangeInfosKw(IReadOnlyList<InsertRangeInfoKw> insertRangeInfos)
        {
            var dump = new StringBuilder();
            dump.Append("=== CalculateAndDumpInsertRangesForKwStart ====================================\n");
            dump.AppendLine($"03 InsertRangeInfos:   Anzahl={insertRangeInfos.Count}");
            foreach (var insertRangeInfoKw in insertRangeInfos)
            {
                dump.AppendLine($"   -  Pos = {insertRangeInfoKw.InsertPos,3}  Count={insertRangeInfoKw.InsertCount,2}  Width L={insertRangeInfoKw.InsertWidthFromLeft,3} R={insertRangeInfoKw.InsertWidthFromRight,3}  Segement={insertRangeInfoKw.InsertSegment}");
            }
        }

        /// <summary>
        /// Lists each row's inside-shape spans as inclusive start..end pairs, prefixed by its
        /// layer, row number and row id.
        /// </summary>
        private static void Dump_InsideShapeSpans(Data.PatternData.State.IDesignStateData targetDesignState, Data.PatternData.State.IRowData row1, Data.PatternData.State.IRowData row2)
        {
            var row1Spans = row1.GetInsideShapeSpans().ToArray();
            var row2Spans = row2.GetInsideShapeSpans().ToArray();

            var dump = new StringBuilder();
            dump.Append("=== Dump_InsideShapeSpans =====================================================\n");
            dump.AppendLine($"00 'Innerhalb Form'-Bereiche (InsideShapeSpans) of '{targetDesignState?.SinglePattern.Name}':");

            // The layer text falls back to "--" when the row has no knitting layer.
            var s1 = row1.GetOrDefault<Data.PatternData.State.IControlDataKwLayer>(Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer?.ToString() ?? "--";
            var s2 = row2.GetOrDefault<Data.PatternData.State.IControlDataKwLayer>(Data.PatternData.State.ControlDataKind.KwLayer).KnittingLayer?.ToString() ?? "--";
            dump.Append($"  {s1}-Row #{row1.RowNumber} [{row1.RowId}]: ");
            foreach (var range in row1Spans)
            {
                dump.Append($"{range.Start,3}..{(range.Start + range.Count - 1),3}  ");
            }
            dump.AppendLine();

            dump.Append($"  {s2}-Row #{row2.RowNumber} [{row2.RowId}]: ");
            foreach (var range in row2Spans)
            {
                dump.Append($"{range.Start,3}..{(range.Start + range.Count - 1),3}  ");
            }
            dump.AppendLine();
        }

        /// <summary>
        /// For each tube, writes its From..To extent, the inside-shape ranges and excess widths,
        /// the openings per layer, and the combined range list.
        /// </summary>
        public void Dump_TubeInfos(Data.PatternData.State.IDesignStateData targetDesignState, IReadOnlyList<IReplaceStart.TubeInfo> tubeInfos)
        {
            var dump = new StringBuilder();
            dump.Append("=== Dump_TubeInfos ============================================================\n");
            dump.AppendLine($"01 Analysis of Pattern: '{targetDesignState?.SinglePattern.Name}'");

            dump.AppendLine($"  Anzahl der Schläuche (tubes): {tubeInfos.Count}");
            dump.AppendLine($"  Anzahl der Schläuche mit Öffnungen (tubes with openings): {tubeInfos.Count(a => a.HasOpenings)}");

            foreach (var tubeInfo in tubeInfos)
            {
                dump.AppendLine($"  {tubeInfo.Index}. Schlauch: {tubeInfo.From,3}..{tubeInfo.To,3}  ");

                dump.AppendLine($"   - Inside Shape Bereiche:  Anzahl {tubeInfo.InsideShapeRanges.Count}");
                dump.AppendLine($"   - InsertExcessWidth  Left={tubeInfo.InsertExcessWidthLeft}  Right={tubeInfo.InsertExcessWidthRight}");
                dump.Append("     ");
                foreach (var insideRange in tubeInfo.InsideShapeRanges)
                {
                    dump.Append($"{insideRange.Start,3}..{(insideRange.Start + insideRange.Count - 1),3}  ");
                }
                dump.AppendLine();

                dump.AppendLine($"   - Öffnungen:  Anzahl {tubeInfo.OpeningRanges.Count}");
                if (tubeInfo.OpeningRanges.Count > 0)
                {
                    foreach (var openingRange in tubeInfo.OpeningRanges)
                    {
                        var t = openingRange;
                        dump.Append($"      {t.layer} {t.openingRange.Start,3}..{(t.openingRange.Start + t.openingRange.Count - 1),3}  ");
                        // A zero-width opening is labelled as a separation rather than a real gap.
                        if (t.openingRange.Count == 0)
                            dump.Append($" | Trennung!");
                        dump.AppendLine();
                    }
                }

                // Ranges holds inside-shape and opening spans together. isOpening tells them
                // apart, and each span's length is printed with it.
                var allRanges = tubeInfo.Ranges;
                dump.AppendLine($"   - Alle Bereiche (InsideShape + Öffnung):  Anzahl {allRanges.Count}");
                foreach (var range in allRanges)
                {
                    var t = range;
                    dump.Append($"     {t.span.Start,3}..{(t.span.Start + t.span.Count - 1),3}  [L={t.span.Count}]");
                    if (t.isOpening)
                    {
                        dump.Append($" | Öffnung");
                        if (t.span.Count == 0)
                            dump.Append($" durch Trennung!");
                    }
                    dump.AppendLine();
                }
            }
        }
    }
}
