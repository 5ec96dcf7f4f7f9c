/*
 * Maps the rows of a knitting element (the whole KE state, or only the row range of its tile) onto
 * rows of the destination state and records the result as insert positions on the passed data. The
 * source is grouped into visual rows and stored in keRowInfoData, where a null entry marks a
 * skipped source row. The destination is read visual row by visual row from RowUidTo into
 * destRowInfoData, with optional front color keys and KW layer matching. The two lists are then
 * walked in step: GetFirstRowsOfAssignment picks an anchor pair, CalculateSuitableRowsDown/Up fill
 * destStateRowIdList, and the lower and upper border rows limit what may be written. Mapped rows
 * become KEIPosInsert, destination rows in the covered range that stay unmapped become
 * DefKEIPosInsert, and in KA mode the reference row may get a fading start symbol.
 */
namespace Phx.Components.Technic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.KnittingElements;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Windows.Media.TextFormatting;
    using NCalc;

    partial class KEInsert : IKEInsert
    {
        /// <summary>
        /// Runs in fixed phases: source rows, destination rows, color keys, anchor and fill per
        /// visual row, then building the output lists. Each phase reads what the earlier ones left
        /// in instance fields (keRowInfoData, destRowInfoData, reference row ids, border uids), so
        /// their order must be kept.
        /// </summary>
        protected void CalculateKEIPositions(IKEIStruct ikeisData)
        {
            // Both result fields are cleared before any early return, so a null input or an
            // assignment-list case leaves no rows from an earlier call behind.
            keRowInfoData = null;
            destRowInfoData = null;
            if (ikeisData == null)
            {
                return;
            }
            // When the destination already has assignment-list rows, nothing is calculated and
            // both row info fields stay null.
            if (HasAssignmentListDestinationRows(ikeisData))
            {
                return;
            }
            // -1 is the "no border" marker tested throughout the method, so outside technic mode
            // every border check below is skipped.
            if (!IsTechnicMode)
            {
                LowerBorderRowUid = -1;
                UpperBorderRowUid = -1;
            }
            // The border rows are looked up by uid. A missing row or a null DestStateData yields
            // index -1, and then the borders are left as they are.
            if (-1 != LowerBorderRowUid && -1 != UpperBorderRowUid)
            {
                int? upperBorderRowIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)UpperBorderRowUid)?.RowIndex;
                int upperBorderRowIndex = upperBorderRowIndexOrNull.GetValueOrDefault(-1);
                int? lowerBorderRowIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)LowerBorderRowUid)?.RowIndex;
                int lowerBorderRowIndex = lowerBorderRowIndexOrNull.GetValueOrDefault(-1);
                // When the upper border sits at a smaller row index than the lower one, one row is
                // inserted at the lower border index and both border uids move to it. For example,
                // upper 5 and lower 8 give a new row at 8 that acts as both borders.
                if ((-1 != lowerBorderRowIndex) && (-1 != upperBorderRowIndex) && (upperBorderRowIndex < lowerBorderRowIndex))
                {
                    var ikeLastRow = ikeisData.DestStateData.InsertRows(lowerBorderRowIndex, 1, true, false, false).FirstOrDefault();
                    LowerBorderRowUid = (int)ikeLastRow.RowId;
                    UpperBorderRowUid = (int)ikeLastRow.RowId;
                }
            }
            // The source walk starts at state row 0. nrOfRows holds the number of visual rows
            // here, but the tile branch below resets it to the number of entries it actually adds.
            uint rowId = ikeisData.KEStateData.GetRowByIndex(0).RowId;
            int nrOfRows = ikeisData.KEStateData.GetNrOfVisualRows();
            // In technic mode only technic rows are gathered into a visual row; otherwise design
            // rows are gathered as well.
            RowDataType findRowType = (IsTechnicMode) ? RowDataType.TechnicRowType : RowDataType.DesignRowType | RowDataType.TechnicRowType;
            if (!IsTechnicMode)
            {
                // Color alignment is forced off outside technic mode, so neither color-key block
                // below collects anything there.
                IsColorAlignment = false;
            }
            // The set of protected destination rows is created once and reused on later calls; it
            // is never replaced here.
            if (HasNotOverWriteAdditionalRows && protectedDestinationRows == null)
            {
                protectedDestinationRows = new HashSet<IRowData>();
            }
            // Special Part:
            int keTileRowIndexFirst = -1;
            int keTileRowIndexLast = -1;
            // The tile counts as empty when it is null or when both its first and last row indices
            // come out as -1. In that case the whole KE state is used instead of the tile's range.
            bool keIsNullOrEmpty = (ikeisData.KETile == null);
            if (!keIsNullOrEmpty)
            {
                keTileRowIndexFirst = ikeisData?.KETile?.RowList?.FirstOrDefault()?.RowIndex ?? -1;
                keTileRowIndexLast = ikeisData?.KETile?.RowList?.LastOrDefault()?.RowIndex ?? -1;
                keIsNullOrEmpty = ((-1 == keTileRowIndexFirst) && (-1 == keTileRowIndexLast));
            }
            // keRowInfoData gets one slot per source visual row. A null slot means the row is
            // skipped, but the slot is kept so that position i still lines up with destination
            // visual row i.
            keRowInfoData = new();
            if (keIsNullOrEmpty)
            {
                for (int actualVisualRow = 0; actualVisualRow < nrOfRows; actualVisualRow++)
                {
                    // GetVisRowRange returns the rows that form the visual row starting at rowId
                    // and reports the state index of its last row in visRowEnd. The next visual
                    // row begins at visRowEnd + 1.
                    IList<IRowData> visRows = GetVisRowRange(ikeisData.KEStateData, rowId, findRowType, out int visRowEnd);
                    // With transparency, a visual row in which no row has any needle marked
                    // InsideForm lies entirely outside the form and gets a null slot.
                    if (UseTransparency && !visRows.Any((row) => row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable().Contains(NeedleTransparency.InsideForm)))
                    {
                        keRowInfoData.Add(null);
                    }
                    else
                    {
                        keRowInfoData.Add(CalculateKeRowInfoData(visRows, ikeisData.KEStateData, -1, HasIgnoreTypeOrder));
                    }
                    int rowNextIndex = visRowEnd + 1;
                    // The loop stops once there is no state row after the current visual row, so
                    // keRowInfoData may end up shorter than nrOfRows.
                    if (rowNextIndex >= ikeisData.KEStateData.NrOfRows)
                    {
                        break;
                    }
                    var nextRow = ikeisData.KEStateData.GetRowByIndex(rowNextIndex);
                    rowId = nextRow.RowId;
                }
            }
            else
            {
                // In the tile branch nrOfRows is recounted. It is raised only when a slot is
                // added, so every later loop runs over the tile's visual rows.
                var rows = ikeisData.KEStateData.Rows.ToArray();
                KeTile.RowData[]? tileRows = ikeisData.KETile?.RowList?.ToArray();
                nrOfRows = 0;
                // rowIndex is the lowest state index still to be handled. After a visual row is
                // handled it jumps to visRowEnd1 + 1, so the remaining rows of that visual row
                // fail the range test.
                int rowIndex = keTileRowIndexFirst;
                foreach (var row in rows)
                {
                    if ((row.RowIndex >= rowIndex) && (row.RowIndex <= keTileRowIndexLast))
                    {
                        if (tileRows != null)
                        {
                            int tileRowIndex = -1;
                            // Only state rows listed in the tile's row list are handled; other
                            // rows in the range are passed over.
                            if (-1 != (tileRowIndex = Array.FindIndex(tileRows, i => i.RowIndex == row.RowIndex)))
                            {
                                IEnumerable<IRowData> visRows1 = GetVisRowRange(ikeisData.KEStateData, ikeisData.KETile, row.RowIndex, RowDataType.TechnicRowType, out int visRowEnd1);
                                if (visRows1 != null)
                                {
                                    // For an empty visual row, attribute, repeat and search rows
                                    // still take a null slot and move rowIndex on. Any other empty
                                    // row adds no slot and leaves rowIndex where it was.
                                    if (!visRows1.Any())
                                    {
                                        int tileRowIndex1 = tileRows[tileRowIndex].RowIndex;
                                        // Bei KW Designblock von KE gibt es eine transparente Zeile
                                        // Bei Fangwahl und Fadenliefersignal gibt es "EmptyRow/NotRow"
                                        // Bei "EmptyRow/NoRow" muss diese ausgegeben werden, sonst stimmt die KeRepeat
                                        if ((KnittingElementDataExtensions.IsAttributeRow(tileRows[tileRowIndex].SymbolId) || KnittingElementDataExtensions.IsRepeatRow(tileRows[tileRowIndex].SymbolId) || KnittingElementDataExtensions.IsSearchRow(tileRows[tileRowIndex].SymbolId)))
                                        {
                                            keRowInfoData.Add(null);
                                            nrOfRows++;
                                            rowIndex = visRowEnd1 + 1;
                                            continue;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // The enumeration is materialized once so that the Any
                                        // checks and the filtering below do not enumerate it
                                        // again.
                                        var visRows = visRows1 as IRowData[] ?? visRows1.ToArray();
                                        // Bei KW Designblock von KE gibt es eine transparente Zeile
                                        // Bei Fangwahl und Fadenliefersignal gibt es "EmptyRow/NotRow"
                                        // Bei "EmptyRow/NoRow" muss diese ausgegeben werden, sonst stimmt die KeRepeat
                                        if (KnittingElementDataExtensions.IsAttributeRow(tileRows[tileRowIndex].SymbolId) 
                                            || KnittingElementDataExtensions.IsRepeatRow(tileRows[tileRowIndex].SymbolId) 
                                            || KnittingElementDataExtensions.IsSearchRow(tileRows[tileRowIndex].SymbolId)
                                            || (UseTransparency && !visRows.Any((r) => r.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable().Contains(NeedleTransparency.InsideForm))))
                                        {
                                            // This null slot counts toward nrOfRows and moves
                                            // rowIndex past the visual row, just like a real
                                            // entry.
                                            keRowInfoData.Add(null);
                                            nrOfRows++;
                                            rowIndex = visRowEnd1 + 1;
                                            continue;
                                        }
                                        else
                                        {
                                            // nicht sichtbare Bereiche (schwarz bei KW) vorab bereits löschen
                                            if(UseTransparency && HasIgnoreTransparentAreaForRowComparison) 
                                            {
                                                // Keeps only the rows that have transparency byte 0
                                                // at one or more needles of a previous KEIPosInsert
                                                // span, checking X up to X + SpanLength - 1. For
                                                // example, X 4 and span 3 check needles 4, 5 and 6.
                                                // When no row qualifies, visRows becomes null and
                                                // the visual row gets a null slot.
                                                List<IRowData>? newRows = null;
                                                foreach (IRowData row_i in visRows)
                                                {
                                                    NeedleTransparency[] needleTransparencyArray;
                                                    row_i.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out needleTransparencyArray);
                                                    bool isEmpty = false;
                                                    foreach (var pos in ikeisData.KEIPosInsert)
                                                    {
                                                        for (int xPos = pos.XYFrom.X; xPos < pos.XYFrom.X + pos.SpanLength; xPos++)
                                                        {
                                                            if ((byte)needleTransparencyArray[xPos] == 0)
                                                            {
                                                                isEmpty = true;
                                                                break;
                                                            }
                                                        }
                                                        if (isEmpty)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (isEmpty)
                                                    {
                                                        newRows ??= new List<IRowData>();
                                                        newRows.Add(row_i);
                                                    }
                                                }
                                                visRows = newRows?.ToArray() ?? null;
                                            }

                                            if (visRows == null)
                                            {
                                                keRowInfoData.Add(null);
                                            }
                                            else
                                            {
                                                // overWriteIndex is the row index of the first tile
                                                // row between this visual row's first and last row
                                                // index whose symbol is an execute-row-overwrite
                                                // reference. It is -1 when there is none and is
                                                // handed on to CalculateKeRowInfoData.
                                                int firstTileRowIndex = visRows?.FirstOrDefault()?.RowIndex ?? -1;
                                                int lastTileRowIndex = visRows?.LastOrDefault()?.RowIndex ?? -1;
                                                int overWriteIndex = (ikeisData.KETile?.RowList?.FirstOrDefault(i => (firstTileRowIndex <= i.RowIndex) && (i.RowIndex <= lastTileRowIndex) && (KnittingElementDataExtensions.IsExecuteRowOverwriteRef(i.SymbolId)))?.RowIndex ?? -1);
                                                keRowInfoData.Add(CalculateKeRowInfoData(visRows, ikeisData.KEStateData, overWriteIndex, HasIgnoreTypeOrder));
                                            }
                                        }
                                        // A null slot from the transparency filter is also counted
                                        // here, so the slot count and nrOfRows stay equal.
                                        nrOfRows++;
                                        rowIndex = visRowEnd1 + 1;
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // For each source row info, the scan records the front color key of the first needle
            // that has a non-empty key and does not carry InsertFloats1 or InsertFloats1Dyn. It
            // also records the YC definition key at that needle when that key is not empty. With
            // keys [Empty, A, B] and InsertFloats1 on needle 1, only B is taken.
            if (IsColorAlignment)
            {
                keRowInfoData.ForEach(i => i?.ForEach(j =>
                {
                    var colorIndexFrontRw = j.IRowData?.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var symbolIdRw = j.IRowData?.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    var ycDefinitionColorKeyFront = j.IRowData?.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                    bool stitchSymbolCheck = false;
                    if (colorIndexFrontRw != null)
                    {
                        for (int xPos = 0; xPos < colorIndexFrontRw.Length; xPos++)
                        {
                            if (Key16.Empty.Key != colorIndexFrontRw[xPos].Key)
                            {
                                stitchSymbolCheck = (symbolIdRw != null) && (SymbolId.InsertFloats1 == symbolIdRw[xPos] || SymbolId.InsertFloats1Dyn == symbolIdRw[xPos]);
                                if (!stitchSymbolCheck)
                                {
                                    j.ColorKey16s.Add(colorIndexFrontRw[xPos]);
                                    if (ycDefinitionColorKeyFront != null && Key16.Empty.Key != ycDefinitionColorKeyFront[xPos].Key)
                                    {
                                        j.ColorYCKey16s.Add(ycDefinitionColorKeyFront[xPos]);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }));
            }
            if (keRowInfoData == null)
            {
                return;
            }
            // The reference ids use -1 for "none". The destination id is filled in later by the
            // first anchor flagged as a reference.
            ReferenzRowIdSrc = -1;
            ReferenzRowIdDest = -1;
            HasSetReferenzRow = false;
            // Suche im KeStartReferenzbereich nach der Referenzzeile
            {
                // The search stops at the first reference row in the earliest visual row that has
                // one. HasKeAnyReferenceRow is only ever set to true here, never cleared.
                foreach (var rowItemList in keRowInfoData)
                {
                    // Null slots are skipped through the null-conditional operator, so only real
                    // row info lists are searched.
                    RowInfoData? rInfo = rowItemList?.FirstOrDefault(i => (bool)i?.IsReferenceRow);
                    if (rInfo != null)
                    {
                        HasKeAnyReferenceRow = true;
                        HasSetReferenzRow = true;
                        ReferenzRowIdSrc = rInfo.IRowData.RowId;
                        break;
                    }
                }
            }
            destRowInfoData = new();
            // RowUidTo is read as a signed value. Zero or more names a destination row whose
            // visual row number is the start. A negative value gives that many leading slots with
            // no destination row; for example, -2 leaves slots 0 and 1 null and starts reading at
            // destination row index 0.
            uint firstUid = ikeisData.RowUidTo;
            int startDestVisRow;
            int startDestStateRow;
            if (0 <= (int)firstUid)
            {
                var row = ikeisData.DestStateData.GetRowByUid(firstUid);
                startDestVisRow = row.VisualRowNumber;
                startDestStateRow = startDestVisRow;
            }
            else
            {
                startDestVisRow = (int)firstUid;
                startDestStateRow = (int)firstUid;
            }
            // Routine zum Anpassen der Zielzeilenreihenfolge
            findRowType = (IsTechnicMode) ? RowDataType.TechnicRowType : RowDataType.DesignRowType | RowDataType.TechnicRowType;
            // Builds destRowInfoData with one entry per source slot, so both lists can be indexed
            // by the same actualVisualRow.
            for (int actualVisualRow = 0; actualVisualRow < nrOfRows; actualVisualRow++)
            {
                bool actualVisualRowIsNull = false;
                // bei Rapport nach oben KE da nur speichern aber keine DestZeilen da
                if (startDestVisRow < 0 || null == keRowInfoData.ElementAt(actualVisualRow))
                {
                    destRowInfoData.Add(null);
                    actualVisualRowIsNull = true;
                }
                if (startDestVisRow < 0)
                {
                    startDestVisRow++;
                }
                else
                {
                    if (startDestVisRow == 0)
                    {
                        // When the start counter reaches 0, reading begins at destination state
                        // row 0. This covers both a counted-up negative start and a start row
                        // whose visual row number is 0.
                        firstUid = ikeisData.DestStateData.GetRowByIndex(0).RowId;
                    }
                    // alle von VisRow zugehörigen Zeilen holen
                    IList<IRowData> visRows = GetVisRowRange(ikeisData.DestStateData, firstUid, findRowType, out int endDestVisRow);
                    if (!actualVisualRowIsNull)
                    {
                        List<RowInfoData> currentRowInfo = CalculateKeRowInfoData(visRows, ikeisData.DestStateData, -1, false);
                        // In KW mode, while the layer of the first source row differs from the
                        // destination layer at XYTo.X, the next destination visual row is tried
                        // and startDestVisRow moves with it. At the end of the state the loop
                        // stops, and the last row tried is stored.
                        if (IsKwMode)
                        {
                            // KW Layer vergleichen, muss für Ziel gleich sein wie für Quelle
                            // Quelle holen
                            // Position ist immer X=0
                            RowInfoData curKERowInfo = keRowInfoData.ElementAt(actualVisualRow).FirstOrDefault();
                            // Ziel
                            RowInfoData destRowInfo = currentRowInfo.FirstOrDefault();
                            // Wenn Layer gleich, dann alles OK, ansonsten nach der nächsten Zeile in Ziel suchen die passt
                            while (curKERowInfo.GetKwLayer() != destRowInfo.GetKwLayer(ikeisData.XYTo.X))
                            {
                                int rowDestIndex = endDestVisRow;
                                rowDestIndex++;
                                startDestVisRow++;
                                if (rowDestIndex >= ikeisData.DestStateData.NrOfRows)
                                {
                                    break;
                                }
                                var nextDestRow = ikeisData.DestStateData.GetRowByIndex(rowDestIndex);
                                firstUid = nextDestRow.RowId;
                                // alle von VisRow zugehörigen Zeilen holen
                                visRows = GetVisRowRange(ikeisData.DestStateData, firstUid, findRowType, out endDestVisRow);
                                currentRowInfo = CalculateKeRowInfoData(visRows, ikeisData.DestStateData, -1, false);
                                // Ziel
                                destRowInfo = currentRowInfo.FirstOrDefault();
                            }
                        }
                        // Liste anlegen
                        destRowInfoData.Add(currentRowInfo);
                    }
                    // The next destination visual row starts right after the last row of this one.
                    // The walk ends early when the destination state runs out.
                    int rowNextIndex = endDestVisRow;
                    rowNextIndex++;
                    startDestVisRow++;
                    if (rowNextIndex >= ikeisData.DestStateData.NrOfRows)
                    {
                        break;
                    }
                    var nextRow = ikeisData.DestStateData.GetRowByIndex(rowNextIndex);
                    firstUid = nextRow.RowId;
                }
            }
            if (destRowInfoData == null)
            {
                return;
            }
            // For destination rows, every non-empty front color key inside the search area is
            // collected as a set. A Count of 0 means the area runs up to the last needle; for
            // example, Start 10 and Count 5 give needles 10 to 14.
            if (IsColorAlignment)
            {
                int firstX = ikeisData.SearchAreaDest.Start;
                int lastX = ikeisData.SearchAreaDest.Count > 0 ? firstX + ikeisData.SearchAreaDest.Count - 1 : ikeisData.DestStateData.NrOfNeedles - 1;
                destRowInfoData?.ForEach(i => i?.ForEach(j =>
                                {
                                    j.ColorKey16s = j.IRowData?.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)?
                                                                .Where((c, n) => firstX <= n && n <= lastX && c.Key != Key16.Empty.Key)
                                                                .ToHashSet();
                                }));
                // Überprüfung, ob KE ausgeführt wird, wenn ja, darf YCKey nicht mit ColorKey überprüft werden
                NeedleDataKind[]? againUsedNodelDataKind = destRowInfoData?.FirstOrDefault()?.FirstOrDefault()?.IRowData?.UsedNeedleData;
                // Nur wenn auch verwendetet
                if (againUsedNodelDataKind != null && againUsedNodelDataKind.Contains(NeedleDataKind.YcDefinitionColorKeyFront))
                {
                    destRowInfoData.ForEach(i => i?.ForEach(j => j.ColorYCKey16s = j.IRowData?.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront)?
                                    .Where((c, n) => firstX <= n && n <= lastX && c.Key != Key16.Empty.Key)
                                    .ToHashSet()));
                }
            }


            // rowitems anpassen
            isAlignmentDesignColor = true;
            // isAlignmentDesignColor is left true unless both source and destination hold at least
            // one YC color key. Null slots are filtered out before the check.
            bool keAnyColorYCKey16s = keRowInfoData?.Where(s => s != null).SelectMany(s => s).Any(i => i.ColorYCKey16s.Any()) ?? false;
            bool destAnyColorYCKey16s = destRowInfoData?.Where(s => s != null).SelectMany(s => s).Any(i => i.ColorYCKey16s.Any()) ?? false;
            if (keAnyColorYCKey16s && destAnyColorYCKey16s)
            {
                isAlignmentDesignColor = false;
            }
            // zuerst uids alles auf -1 setzen, da es jetzt auch zu Lücken in der Übernahme kommen kann
            // Wichtig!!!, die Zeile muss ermittelt werden für die Quelle und nicht für das Ziel, da am Ziel die Zeilen gewechselt haben
            long referenceSrcStateRowIndex = -1;
            // destStateRowIdList is indexed by source state row index. It starts at -2 for design
            // rows, which are blocked, and -1 for unassigned rows; later it holds the destination
            // RowId for that row. The source reference row's index is noted at the same time.
            List<long> destStateRowIdList = new List<long>();
            for (int i = 0; i < ikeisData.KEStateData.NrOfRows; i++)
            {
                var row = ikeisData.KEStateData.GetRowByIndex(i);
                // Vor/Nachspalten oder spezielle Zeilen blockieren
                destStateRowIdList.Add(row.IsDesignRow ? -2 : -1);
                if ((-1 != ReferenzRowIdSrc) && (row.RowId == (uint)ReferenzRowIdSrc))
                {
                    referenceSrcStateRowIndex = i;
                }
            }
            int keRowNrOfElements = destRowInfoData.Count();
            // The loop runs only over visual rows that exist in both lists. A pair is processed
            // only when both slots are non-null.
            for (int actualVisualRow = 0; ((actualVisualRow < nrOfRows) && (actualVisualRow < keRowNrOfElements)); actualVisualRow++)
            {
                List<RowInfoData> keRowItem = keRowInfoData.ElementAt(actualVisualRow);
                List<RowInfoData> destRowItem = destRowInfoData.ElementAt(actualVisualRow);
                if ((keRowItem != null) && (destRowItem != null))
                {
                    long firstKEKUidRow = -1;
                    long firstDestKUidRow = -1;
                    bool setDestReferenceRow;
                    // GetFirstRowsOfAssignment delivers the source anchor uid, the destination
                    // anchor uid, an optional overwrite destination uid and a reference flag, each
                    // -1 or false when absent. It also receives destStateRowIdList by reference.
                    GetFirstRowsOfAssignment(keRowInfoData, destRowInfoData, actualVisualRow, ref destStateRowIdList, out firstKEKUidRow, out long firstDestUidRowOverWrite, out firstDestKUidRow, out setDestReferenceRow);
                    if (setDestReferenceRow)
                    {
                        // Only the first destination reference anchor is kept. Clearing
                        // HasSetReferenzRow means the fading-start step at the end runs only when
                        // no destination reference was taken here.
                        if ((-1 != firstDestKUidRow) && (-1 == ReferenzRowIdDest))
                        {
                            HasSetReferenzRow = false;
                            ReferenzRowIdDest = firstDestKUidRow;

                        }
                    }
                    // Falls vorhanden, die Überschreibezeile verwenden
                    if (-1 != firstDestUidRowOverWrite)
                    {
                        // An overwrite row found by GetFirstRowsOfAssignment replaces the normal
                        // destination anchor.
                        firstDestKUidRow = firstDestUidRowOverWrite;
                    }
                    // X) überprüfe Mustergrenze (Ü-Boden und Ü-Kante)
                    {
                        // Nicht über die Grenzen schreiben bzw. nicht im Überboden oder Überkante
                        if ((-1 != LowerBorderRowUid) || (-1 != UpperBorderRowUid))
                        {
                            // Border rules for the destination anchor. An anchor that cannot be
                            // found becomes -1. An anchor below the lower border, when both
                            // borders are known, becomes -1. An anchor above the upper border
                            // skips the whole visual row when its last destination row is still
                            // below that border; otherwise the anchor becomes -1.
                            int? upperBorderRowIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)UpperBorderRowUid)?.RowIndex;
                            int upperBorderRowIndex = upperBorderRowIndexOrNull.GetValueOrDefault(-1);
                            int? lowerBorderRowIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)LowerBorderRowUid)?.RowIndex;
                            int lowerBorderRowIndex = lowerBorderRowIndexOrNull.GetValueOrDefault(-1);
                            int? destRowuidKERowByUidIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)firstDestKUidRow)?.RowIndex;
                            int destRowuidKERowByUidIndex = destRowuidKERowByUidIndexOrNull.GetValueOrDefault(-1);
                            if (-1 == destRowuidKERowByUidIndex)
                            {
                                // Wert immer UINT, besondere Werte daher auf -1 setzen,
                                firstDestKUidRow = -1;
                            }
                            else if (-1 != firstDestKUidRow)
                            {
                                // Unterboden der Mustergrenze checken
                                // Wenn das Ziel größer ist als der Unterboden, dann Ziel=-1 setzen 
                                // damit wird ab der Quellzeile bzw. ab der erkannten Zeile einfach eingetragen 
                                // Wichtig: immer auf das Ziel testen damit nicht versch().

                                // für Richtung unten bis zu überboden darf Zeile nicht überschritten werden = ERROR!!!
                                if ((-1 != destRowuidKERowByUidIndex) && (-1 != lowerBorderRowIndex) && (-1 != upperBorderRowIndex) && (destRowuidKERowByUidIndex < lowerBorderRowIndex))
                                {
                                    firstDestKUidRow = -1;
                                }
                                // für Richtung oben bis zu überkante darf muüss die Zeile überschritten werden, ansonsten ERROR!!!
                                if ((-1 != destRowuidKERowByUidIndex) && (-1 != upperBorderRowIndex) && (destRowuidKERowByUidIndex > upperBorderRowIndex))
                                {
                                    // Test ob last destRow größer ist, dann ebenso ERROR
                                    int lastDestRowIndex = destRowItem.LastOrDefault()?.IRowData.RowIndex ?? -1;
                                    if ((-1 == lastDestRowIndex) || (upperBorderRowIndex > lastDestRowIndex))
                                    {
                                        continue;
                                    }
                                    firstDestKUidRow = -1;
                                }
                            }
                        }
                    }
                    // There are four cases: both anchors, only a destination anchor, only a source
                    // anchor, or neither. Each case fills destStateRowIdList for this visual row
                    // differently.
                    if ((-1 != firstKEKUidRow) && (-1 != firstDestKUidRow))
                    {
                        // The anchor pair is mapped first. The rows before each anchor in the row
                        // info lists are then filled downward and the rows after it upward,
                        // starting one step away from the anchor on both sides.
                        int index = ikeisData.KEStateData.GetRowByUid((uint)firstKEKUidRow).RowIndex;
                        destStateRowIdList[index] = ikeisData.DestStateData.GetRowByUid((uint)firstDestKUidRow).RowId;
                        // Tauschbefehle/Leerzeilen bereits am Anfang vorab abarbeiten, damit nach unten bearbeitet wird
                        int keIndexFirst = keRowItem.FindIndex((item) => (item.UidRow == firstKEKUidRow));
                        int destIndexFirst = destRowItem.FindIndex((item) => (item.UidRow == firstDestKUidRow));
                        CalculateSuitableRowsDown(actualVisualRow, ref destStateRowIdList, keIndexFirst - 1, destIndexFirst - 1, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                        // nach oben, die Tauschkommandos nach unten können Rows nach unten verschieben (diese sind schon abgearbeitet), NICHT in der Menge bearbeiten
                        CalculateSuitableRowsUp(actualVisualRow, ref destStateRowIdList, keIndexFirst + 1, destIndexFirst + 1, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                    }
                    else if ((-1 == firstKEKUidRow) && (-1 != firstDestKUidRow))
                    {
                        // Leerzeilen bzw. am Anfang überspringen (Leerzeilen vorab am Anfang bearbeiten)
                        int keIndexStart = 0;
                        // With no source anchor, the upward fill starts at source index 0. When
                        // every source row is empty or a non-row, the destination index moves back
                        // one so the fill starts at the anchor itself rather than after it.
                        int destIndex = destRowItem.FindIndex((item) => (item.UidRow == firstDestKUidRow));
                        if (keRowItem.All((item) => item.IRowData.IsEmptyOrNANotRow))
                        {
                            destIndex--;
                        }
                        CalculateSuitableRowsUp(actualVisualRow, ref destStateRowIdList, keIndexStart, destIndex + 1, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                    }
                    else if ((-1 != firstKEKUidRow) && (-1 == firstDestKUidRow))
                    {
                        // With only a source anchor, the destination start is the first row, or
                        // with a lower border the first row at or above it. A source anchor
                        // missing from this visual row falls back to index 0.
                        int keIndexFirst = keRowItem.FindIndex((item) => (item.UidRow == firstKEKUidRow));
                        // KA, bei neu zugefügten wird die erste KE Zeile gesucht
                        if (-1 == keIndexFirst)
                        {
                            keIndexFirst = 0;
                        }
                        RowInfoData curKERowInfo = keRowItem.ElementAt(keIndexFirst);
                        int keRowInfoValuesCount = keRowItem.Count;
                        int destIndexPartLowerFirst = 0;
                        RowInfoData destPartLowerFirst = null;
                        // Mustertrenner beachten, im unteren Bereich
                        if (-1 != LowerBorderRowUid)
                        {
                            // When the lower border uid is set but its row is unknown, or no
                            // destination row lies at or above it, the index stays negative and
                            // this visual row gets no assignment.
                            destIndexPartLowerFirst = -1;
                            int? lowerBorderRowIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)LowerBorderRowUid)?.RowIndex;
                            int kRowDown = lowerBorderRowIndexOrNull.GetValueOrDefault(-1);
                            if (-1 != kRowDown)
                            {
                                destIndexPartLowerFirst = destRowItem.FindIndex((i) => (i.IRowData.RowIndex >= kRowDown));
                            }
                        }
                        if (0 <= destIndexPartLowerFirst)
                        {
                            destPartLowerFirst = destRowItem.ElementAt(destIndexPartLowerFirst);
                        }
                        if (null != destPartLowerFirst)
                        {
                            // nu ggf. inkrement überspringen bei keyMatch weil empty oder design
                            bool increment = false;
                            // Design rows, and empty rows when they are to be ignored, cannot be
                            // matched. The source index moves forward to the first usable row and
                            // increment records that it moved.
                            if (curKERowInfo.IRowData.IsDesignRow || IgnoreEmptyRowsForRowComparison(hasIgnoreEmptyRowsForRowComparison, curKERowInfo))
                            {
                                keIndexFirst++;
                                for (; keIndexFirst < keRowInfoValuesCount; keIndexFirst++)
                                {
                                    curKERowInfo = keRowItem.ElementAt(keIndexFirst);
                                    if (!curKERowInfo.IRowData.IsDesignRow && !IgnoreEmptyRowsForRowComparison(hasIgnoreEmptyRowsForRowComparison, curKERowInfo))
                                    {
                                        break;
                                    }
                                }
                                increment = true;
                            }
                            // RowCanBeUsed checks the current source row against the first allowed
                            // destination row. If it fits, they are mapped and the neighbours are
                            // filled: downward only when source rows exist before it, and upward
                            // in every case.
                            if (RowCanBeUsed(curKERowInfo, destPartLowerFirst, IsColorAlignment, insertControlData, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode))
                            {
                                int rowIndex = curKERowInfo.IRowData.RowIndex;
                                destStateRowIdList[rowIndex] = destPartLowerFirst.IRowData.RowId;
                                if (0 < keIndexFirst)
                                {
                                    CalculateSuitableRowsDown(actualVisualRow, ref destStateRowIdList, keIndexFirst - 1, destIndexPartLowerFirst - 1, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                                }
                                CalculateSuitableRowsUp(actualVisualRow, ref destStateRowIdList, keIndexFirst + 1, destIndexPartLowerFirst + 1, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                            }
                            else
                            {
                                // Überbodenbetrachtung
                                if ((-1 != LowerBorderRowUid) && (-1 != UpperBorderRowUid))
                                {
                                    // bei emptyRow in der Quelle und oben in der Boden bzw. Decke der Mustergrenze, wurde die Zeile bereits in der Musterbeschreibung kompl. belegt, daher keyMatch wird dann ignoriert
                                    // Dann zurück zum Anfang-EmptyRowVergleich
                                    if (increment == false)
                                    {
                                        // Between two borders, a source index that did not move
                                        // forward is stepped back one, so the downward fill below
                                        // starts just before it.
                                        keIndexFirst--;
                                    }
                                }
                                else
                                {
                                    // wenn nicht compatible vorsematisch bei nächstem Element preüfen bwz. nach unten bis die KE Zeile gefunden wurde
                                    keIndexFirst = Math.Max(0, keRowItem.FindIndex((item) => (item.UidRow == firstKEKUidRow)));
                                    for (; keIndexFirst < keRowInfoValuesCount; keIndexFirst++)
                                    {
                                        curKERowInfo = keRowItem.ElementAt(keIndexFirst);
                                        if (!curKERowInfo.IRowData.IsKnitRow && (curKERowInfo.IsReferenceRow != true))
                                        {
                                            keIndexFirst--;
                                            break;
                                        }
                                    }
                                    if (keIndexFirst >= keRowInfoValuesCount)
                                    {
                                        keIndexFirst = keRowInfoValuesCount - 1;
                                    }
                                }
                                // The downward fill runs only when the index was not moved
                                // forward. The upward fill then starts one after the chosen index,
                                // provided such a row exists.
                                if ((keIndexFirst >= 0) && (false == increment))
                                {
                                    CalculateSuitableRowsDown(actualVisualRow, ref destStateRowIdList, keIndexFirst, destIndexPartLowerFirst, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                                }
                                if (increment)
                                {
                                    keIndexFirst--;
                                }
                                if (keIndexFirst + 1 < keRowInfoValuesCount)
                                {
                                    CalculateSuitableRowsUp(actualVisualRow, ref destStateRowIdList, keIndexFirst + 1, destIndexPartLowerFirst, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Überschreibesignal ausführen
                        // mit Überboden oder Überkante nur den danach folgenden Bereich überschreiben
                        int keIndexFirst = 0;
                        // With neither anchor, the source rows from index 0 are filled upward from
                        // the first destination row, or from the first row at or above the lower
                        // border when one is set.
                        int destIndexStart = 0;
                        if ((-1 != LowerBorderRowUid))
                        {
                            destIndexStart = -1;
                            int? lowerBorderRowIndexOrNull = ikeisData.DestStateData?.GetRowByUid((uint)LowerBorderRowUid)?.RowIndex;
                            int kRowDown = lowerBorderRowIndexOrNull.GetValueOrDefault(-1);
                            if (-1 != kRowDown)
                            {
                                destIndexStart = destRowItem.FindIndex((i) => (i.IRowData.RowIndex >= kRowDown));
                            }
                        }
                        if (destIndexStart >= 0)
                        {
                            CalculateSuitableRowsUp(actualVisualRow, ref destStateRowIdList, keIndexFirst, destIndexStart, ikeisData.XYTo.X, ikeisData.SearchAreaDest, IsKwMode);
                        }
                    }
                }
            }
            // Row Uids neu sammeln in richtiger Reihenfolge
            long[] destRowUids = destStateRowIdList.ToArray();
            // Collects every destination row in the covered visual range, startDestStateRow up to
            // startDestStateRow + nrOfRows - 1, then removes those already used as a target. The
            // -1 and -2 markers never match a RowId because RowId is unsigned.
            IRowData[] allDestRows = ikeisData.DestStateData.Rows.ToArray();
            List<IRowData> visDestRows = new List<IRowData>();
            for (int handleVisRow = startDestStateRow; handleVisRow < (startDestStateRow + nrOfRows); handleVisRow++)
            {
                visDestRows.AddRange(allDestRows.Where(row => (handleVisRow == row.VisualRowNumber)));
            }
            // Set als FlatList von rows
            HashSet<long> setAvailableRows = new HashSet<long>();
            foreach (long value in destRowUids)
            {
                setAvailableRows.Add(value);
            }
            if (destIsKA)
            {
                // In KA mode the first destination row also counts as taken, so it never receives
                // a default position.
                setAvailableRows.Add(allDestRows[0].RowId);
            }
            // In visDestRows die Diff suchen
            for (int destIndex = visDestRows.Count - 1; 0 <= destIndex; destIndex--)
            {
                if (setAvailableRows.Contains(visDestRows.ElementAt(destIndex).RowId))
                {
                    visDestRows.RemoveAt(destIndex);
                }
            }
            // By default positions start at X 0 and span the whole KE needle width. When previous
            // positions exist, curIndexDesignList stays 0 in this loop, so each position takes X
            // and span from the first previous entry.
            int destX = 0;
            int spanLength = ikeisData.KEStateData.NrOfNeedles;
            // Offset der Design Spalte bzw. des ganzen Strickbildes bestimmen
            List<Phx.Components.Data.Position<int>> designColumnListFrom = null;
            List<int> designColumnListSpanLength = null;
            if (ikeisData.KEIPosInsert != null)
            {
                designColumnListFrom = ikeisData.KEIPosInsert.Select(i => i.XYFrom).ToList();
                designColumnListSpanLength = ikeisData.KEIPosInsert.Select(i => i.SpanLength).ToList();
            }
            // The previous positions were copied into the two lists above before the list is
            // replaced.
            ikeisData.KEIPosInsert = null;
            ikeisData.KEIPosInsert = new();
            IRowData referenceRow = null;

            // Zu den Listen jetzt die Spanbereiche eintragen
            int curIndexDesignList = 0;
            // Each source row index that holds a destination id yields one position from (destX,
            // source row) to (XYTo.X, destination row index). For example, [-2, 17, -1] gives one
            // position, from row 1 to the row with uid 17.
            for (int curKE = 0; curKE < destRowUids.Count(); curKE++)
            {
                if ((-2 != destRowUids[curKE]) && (-1 != destRowUids[curKE]))
                {
                    IKEIPositions keiPos;
                    // Creating instances from the factory is serialized on this object's monitor.
                    lock (this)
                    {
                        keiPos = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                    }
                    if (null != designColumnListFrom)
                    {
                        if (curIndexDesignList < designColumnListFrom.Count)
                        {
                            destX = designColumnListFrom.ElementAt(curIndexDesignList).X;
                            spanLength = designColumnListSpanLength.ElementAt(curIndexDesignList);
                        }
                    }
                    keiPos.XYFrom = new Phx.Components.Data.Position<int>(destX, curKE);
                    keiPos.SpanLength = spanLength;
                    var currentRowData = ikeisData.DestStateData.GetRowByUid((uint)destRowUids[curKE]);
                    keiPos.XYTo = new Phx.Components.Data.Position<int>(ikeisData.XYTo.X, currentRowData.RowIndex);
                    ikeisData.KEIPosInsert.Add(keiPos);
                    // rows neu schreiben, wo die Uids bei den Keys nicht drinnen standen 
                    if ((-1 != referenceSrcStateRowIndex) && (referenceSrcStateRowIndex == curKE))
                    {
                        referenceRow = currentRowData;
                    }
                }
            }
            ikeisData.DefKEIPosInsert = null;
            ikeisData.DefKEIPosInsert = new();
            // Default positions span the full KE needle width from X 0. For regionized module
            // data, the design drawing size and start are used instead.
            var startPoint = (Start: 0, Count: 0);
            int width = ikeisData.KEStateData.NrOfNeedles;
            if (ikeisData.KEStateData is IRegionizedModuleData regionizedModuleData)
            {
                width = regionizedModuleData.GetDrawingSizeOfKnittingElementDesign(out startPoint).Width;
            }
            IRowData[] destRows = visDestRows.ToArray();
            // Every leftover destination row in the covered range gets one default position, from
            // (start, 0) to (XYTo.X, that row's index).
            for (int destIndex = 0; destIndex < visDestRows.Count(); destIndex++)
            {
                IKEIPositions keiPos;
                lock (this)
                {
                    keiPos = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                }
                keiPos.XYFrom = new Phx.Components.Data.Position<int>(startPoint.Start, 0);
                keiPos.SpanLength = width;
                var currentRowData = destRows[destIndex];
                keiPos.XYTo = new Phx.Components.Data.Position<int>(ikeisData.XYTo.X, currentRowData.RowIndex);
                ikeisData.DefKEIPosInsert.Add(keiPos);
            }
            // Reset Reference FadingSequence Start
            if (HasSetReferenzRow && referenceRow != null)
            {
                if (destIsKA)
                {
                    var referenceSymbolIdRw = referenceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    if (referenceSymbolIdRw != null)
                    {
                        referenceSymbolIdRw[0] = SymbolId.FadingSequenceStart;
                        referenceRow.Set(NeedleDataKind.SymbolId, referenceSymbolIdRw);
                    }
                }
            }
        }
    }
}
