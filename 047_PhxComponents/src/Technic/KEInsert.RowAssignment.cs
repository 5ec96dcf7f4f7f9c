/*
 * Pairs the rows of one visual row on the KE side with rows of a destination state, and adds
 * destination rows where no partner exists. GetFirstRowsOfAssignment finds each side's starting
 * row through GetFirstKnitRowInVisRowRange. With colour alignment on, it also fills the shared
 * assignVec from the map that CheckColorAssignment builds. CalculateSuitableRowsUp walks both row
 * lists, honours entries already in assignVec and the upper and lower border rows, and writes its
 * own pairings into assignVec, keyed by source RowIndex and holding destination RowIds or -1. New
 * rows go to insertedRowList and InsertNewRowsDeligate.
 */
using Phx.Components.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    internal partial class KEInsert : IKEInsert
    {
        #region Methods private/protected
        /// <summary>
        /// Versucht die zeilen der Quell-VisRow in den Ziel-VisRow zu integrieren
        /// </summary>
        /// <param name="keVisRow"></param>
        /// <param name="assignVec"></param>
        /// <param name="ikeIdx"></param>
        /// <param name="idestIdx"></param>
        /// <param name="nxDest"></param>
        /// <param name="searchAreaDest"></param>
        /// <param name="hasConsiderKwLayer"></param>
        /// <returns>Anzahl reingelegter Reihen</returns>
        private int CalculateSuitableRowsUp(int keVisRow, ref List<long> assignVec, int ikeIdx, int idestIdx, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer)
        {
            // Walks the source rows of visual row keVisRow from ikeIdx and the destination rows
            // from idestIdx in step. Each source row takes an existing destination row (step 1) or
            // gets a new row inserted at a destination row (step 2). Once the destinations run
            // out, it and all remaining source rows get new rows (step 3). The return value counts
            // only newly inserted rows, not reused ones.
            int insertedRowsCount = 0;

            // First() throws when this list is empty, so every visual row handled here needs at
            // least one destination row.
            List<RowInfoData> destRowInfoDataVisRow = destRowInfoData.ElementAt(keVisRow);
            IStateDataBase stateData = destRowInfoDataVisRow.First().IStateData;
            // Without a state no border row can be resolved and no row inserted, so nothing is
            // paired and 0 is returned.
            if (stateData == null)
            {
                return insertedRowsCount;
            }

            List<RowInfoData> keRowInfoDataVisRow = keRowInfoData.ElementAt(keVisRow);

            int countRowsKE = keRowInfoDataVisRow.Count;
            int countRowsDest = destRowInfoDataVisRow.Count;

            int ike = ikeIdx;
            int idest = idestIdx;

            // The previous rows on each side feed IsKeRackingOrderBigger in step 2;
            // rowInfoDataKEPrev is only updated once a source row is finished.
            RowInfoData rowInfoDataKEPrev = null;
            RowInfoData rowInfoDataDestPrev = null;

            // These hold the RowInfoData of the border rows once they are met, and they pick where
            // step 3 inserts. Both can stay null when CalculateKeRowInfoData rejects the border
            // row.
            RowInfoData rowKELower = null;
            RowInfoData rowKEUpper = null;

            // Stays true until the first source row has been paired or given a new row, and is
            // passed on to RowCanBeUsed.
            bool hadAddInsertedRows = true;

            while (ike < countRowsKE)
            {
                RowInfoData rowInfoDataKE = keRowInfoDataVisRow.ElementAt(ike);

                // Design rows and, when hasIgnoreEmptyRowsForRowComparison is set, empty rows take
                // no destination and get no assignVec entry.
                if (rowInfoDataKE.IRowData.IsDesignRow || this.IgnoreEmptyRowsForRowComparison(this.hasIgnoreEmptyRowsForRowComparison, rowInfoDataKE))
                {
                    ++ike; continue;
                }

                // Counts knit rows from this source row to the end of the list, this row included.
                // Step 2 compares it with the same count on the destination side.
                int countKnitRowsKE = GetCountKnitRows(keRowInfoDataVisRow, ike, true);

                // assignVec is indexed by this RowIndex, so it must hold an entry for every source
                // row index.
                int visualRownumberSrc = rowInfoDataKE.IRowData.RowIndex;
                bool hasInsertedRows = false;

                // idest is not reset per source row, so destinations are used in order, and a
                // destination row passed over here is never offered to a later source row.
                while (idest < countRowsDest)
                {
                    int knitRowsCount = GetCountKnitRows(destRowInfoDataVisRow, idest, true);

                    RowInfoData rowInfoDataDest = destRowInfoDataVisRow.ElementAt(idest);

                    // With colour alignment, a pre-assigned source row only accepts its own
                    // destination. If assignVec holds 42 and this row's RowId is 40, the row is
                    // passed over; -1 means no pre-assignment.
                    if (IsColorAlignment && -1 != assignVec[visualRownumberSrc] && assignVec[visualRownumberSrc] != rowInfoDataDest.IRowData.RowId)
                    {
                        rowInfoDataDestPrev = rowInfoDataDest;
                        ++idest; continue;
                    }

                    // The upper border row is resolved by uid for each destination row, and an
                    // unresolved row gives -1 and skips the check. A destination row with a
                    // greater RowIndex ends the scan, so the source row stays unmatched and step 3
                    // takes over.
                    if (-1 != this.UpperBorderRowUid)
                    {
                        IRowData rowData = stateData.GetRowByUid((uint)this.UpperBorderRowUid);
                        var rowDataRowIndex = rowData != null ? rowData.RowIndex : -1;
                        if (-1 != rowDataRowIndex && rowInfoDataDest.IRowData.RowIndex > rowDataRowIndex)
                        {
                            // Only the first crossing records rowKEUpper; later source rows keep
                            // that border row.
                            if (rowKEUpper != null) break;
                            rowKEUpper = CalculateKeRowInfoData(rowData, stateData);
                            break;
                        }
                    }

                    // Destination rows with a smaller RowIndex than the lower border row are
                    // skipped without pairing. rowKELower remembers the border row and is cleared
                    // again as soon as a row at or past the border is reached.
                    if (-1 != this.LowerBorderRowUid)
                    {
                        IRowData rowData = stateData.GetRowByUid((uint)this.LowerBorderRowUid);
                        var rowDataRowIndex = rowData != null ? rowData.RowIndex : -1;
                        if (-1 != rowDataRowIndex && rowInfoDataDest.IRowData.RowIndex < rowDataRowIndex)
                        {
                            if (rowKELower == null)
                            {
                                rowKELower = CalculateKeRowInfoData(rowData, stateData);
                            }

                            rowInfoDataDestPrev = rowInfoDataDest;
                            ++idest; continue;
                        }
                        else
                        {
                            rowKELower = null;
                        }
                    }



                    //1. Falls es möglich ist, wird wenn der aktuelle Rand-Abschnitt zuvor ausgewählt und eingefügt wird (mit anschließendem abschneiden)
                    //   und anschließend zum Rand-Abschnitt mittig eine Zeile gesetzt wird. Beispiel:
                    //
                    // - border-1	aaa		|
                    // - border-l	aaa		|	3
                    //              zzz     -
                    if (this.RowCanBeUsed(rowInfoDataKE, rowInfoDataDest, this.IsColorAlignment, this.isAlignmentDesignColor, nxDest, searchAreaDest, hasConsiderKwLayer, hadAddInsertedRows) && !this.PreCheckBlockedRowsUp(rowInfoDataKE, rowInfoDataDest,
                        ike, idest, countRowsKE, countRowsDest,
                        ref keRowInfoDataVisRow, ref destRowInfoDataVisRow,
                        nxDest, searchAreaDest, hasConsiderKwLayer))
                    {
                        // Step 1: the destination row is usable and not blocked, so the source row
                        // is paired with its RowId and the destination cursor moves on; the source
                        // cursor advances after the inner loop.
                        assignVec[visualRownumberSrc] = rowInfoDataDest.IRowData.RowId;
                        rowInfoDataDestPrev = rowInfoDataDest;
                        ++idest;

                        hasInsertedRows = true;
                        break;
                    }

                    //2. Falls aktuelle Ziels-Zeile über/vor einer KE vorkommt (sie kommt erst nachdam die KE abgearbeitet wurde), füge eine neue Zeile ein.  Beispiel:
                    //
                    // - Z1 - Z2 - KE2    77      (Z1 + KE1 müssen vorher bereits abgearbeitet werden gem. KE-Reinpack-Reihenfolge)
                    //        Z3 - KE1	71
                    //        Z4
                    // Ziel:
                    // - Z1 - Z2 - Z3 - Z4 - KE2    73
                    //        ab               KE1	71

                    if (rowInfoDataDest.IsKeRackingOrderBigger(rowInfoDataKE, rowInfoDataKEPrev, rowInfoDataDestPrev) ||
                        ((rowInfoDataDest.IsKnitRow && (knitRowsCount <= countKnitRowsKE)) || (IsColorAlignment && -1 != assignVec.FindIndex(visualRownumberSrc + 1, (i) => i.Equals(rowInfoDataDest.IRowData.RowId)))))
                    {
                        // Step 2 applies in three cases: the destination row ranks later in the
                        // racking order; it is a knit row and no more destination knit rows remain
                        // than source knit rows (2 left against 3, say); or colour alignment
                        // already gives it to a later source row in assignVec.
                        bool noSpecialCheckNeeded = false;
                        // A source knit row facing a non-knit destination row gets no new row
                        // while a destination knit row still follows; the scan just moves on to
                        // that row.
                        if ((idest + 1 < countRowsDest) && !rowInfoDataDest.IsKnitRow && rowInfoDataKE.IsKnitRow)
                        {
                            if (-1 != destRowInfoDataVisRow.FindIndex(idest + 1, (i) => { return i.IsKnitRow; }))
                            {
                                noSpecialCheckNeeded = true;
                            }
                        }

                        if (!noSpecialCheckNeeded)
                        {
                            bool isUp = false;
                            int rowIndex = rowInfoDataDest.IRowData.RowIndex;
                            int destVisRow = rowInfoDataDest.IRowData.VisualRowNumber;
                            // Asks for one row at the destination row's RowIndex. A null result
                            // means nothing was added, and this destination row is then passed
                            // over like an unusable one.
                            var addInsertedRows = InsertRowsEx4KeInsert(stateData, rowIndex, count: 1, destIsKA, isUp, false, true);
                            if (addInsertedRows != null)
                            {
                                addInsertedRows.ForEach(i =>
                                {
                                    // other version: i.Remove(ControlDataKind.KuechenBrushing);
                                    // i.Remove(ControlDataKind.KuechenOpenPosition);
                                    // i.Remove(ControlDataKind.KuechenEntriesSlideMask);
                                    // i.Remove(ControlDataKind.KuechenOpenPositionDestinations);
                                    // i.Remove(ControlDataKind.KuechenEntriesDestinations);
                                });
                                // Every row created here is kept in insertedRowList and also
                                // reported through InsertNewRowsDeligate.
                                this.insertedRowList.AddRange(addInsertedRows);
                            }
                            else
                            {
                                rowInfoDataDestPrev = rowInfoDataDest;
                                ++idest; continue;
                            }

                            // The return value sums the rows added in steps 2 and 3.
                            insertedRowsCount += 1;

                            // A null return from the call above skips this destination row, so
                            // addInsertedRows is set from here on.
                            addInsertedRows[0].VisualRowNumber = destVisRow;

                            // The visual row number is set before the delegate runs, so the
                            // delegate receives rows that already carry destVisRow.
                            this.InsertNewRowsDeligate?.Invoke(addInsertedRows);

                            // Only one row was requested, so only the first returned row is paired
                            // with the source row.
                            assignVec[visualRownumberSrc] = addInsertedRows[0].RowId;
                            hasInsertedRows = true;
                            break;
                        }
                    }
                    // Neither step applied: this destination row stays unpaired and the scan tries
                    // the next one for the same source row.
                    rowInfoDataDestPrev = rowInfoDataDest;
                    ++idest;
                }

                // After the first source row is paired or given a row, hadAddInsertedRows stays
                // false for the rest of the call.
                if (hasInsertedRows)
                {
                    hadAddInsertedRows = false;
                }

                //3. Falls kein gefundendendes Reihe für KA-KE gefunden wurde, füge am Ziel eine neue Zeile unterhalb einfügen. Beispiel:
                //
                // - a z

                //
                // - a z
                //        KE1
                if (!hasInsertedRows && ike < countRowsKE)
                {
                    // Step 3: no destination row was found for this source row, so it and every
                    // later source row get new rows in one batch, and the outer loop ends
                    // afterwards.
                    bool isUp = true;
                    int nrx = 0;
                    int dvr = 0;
                    // The anchor is the upper border row when it was met, otherwise the last
                    // destination row of this visual row. It fixes the visual row number dvr and,
                    // unless a lower border row is pending, the start index nrx.
                    RowInfoData rid = ((rowKEUpper != null)
                                      ? rowKEUpper
                                      : destRowInfoDataVisRow.Last());
                    if (rowKEUpper == null)
                    {
                        rowKEUpper = rid;
                    }
                    IRowData crdn = rid.IRowData;
                    nrx = rid.IRowData.RowIndex;
                    dvr = crdn.VisualRowNumber;
                    // A pending lower border row moves the start index to its RowIndex, while dvr
                    // keeps the anchor's visual row number.
                    if (rowKELower != null)
                    {
                        rid = rowKELower;
                        nrx = rid.IRowData.RowIndex;
                    }
                    while (ike < countRowsKE)
                    {
                        rowInfoDataKE = keRowInfoDataVisRow.ElementAt(ike);

                        if (rowInfoDataKE.IRowData.IsDesignRow || this.IgnoreEmptyRowsForRowComparison(this.hasIgnoreEmptyRowsForRowComparison, rowInfoDataKE))
                        {
                            ++ike; continue;
                        }

                        visualRownumberSrc = rowInfoDataKE.IRowData.RowIndex;
                        // nrx grows by one after each insert, so consecutive source rows request
                        // consecutive indices: with nrx at 12 and three source rows, rows are
                        // requested at 12, 13 and 14.
                        var addInsertedRows = InsertRowsEx4KeInsert(stateData, nrx, count: 1, destIsKA, isUp, false, true);
                        if (addInsertedRows != null)
                        {
                            addInsertedRows.ForEach(i =>
                            {
                                // other version: i.Remove(ControlDataKind.KuechenBrushing);
                                // i.Remove(ControlDataKind.KuechenOpenPosition);
                                // i.Remove(ControlDataKind.KuechenEntriesSlideMask);
                                // i.Remove(ControlDataKind.KuechenOpenPositionDestinations);
                                // i.Remove(ControlDataKind.KuechenEntriesDestinations);
                            });
                            this.insertedRowList.AddRange(addInsertedRows);
                        }
                        else
                        {
                            // A failed insert leaves this source row without a pairing and moves
                            // on to the next one.
                            rowInfoDataKEPrev = rowInfoDataKE;
                            ++ike; continue;
                        }
                        // When the new row has a greater RowIndex than the recorded upper border
                        // row, its RowId becomes UpperBorderRowUid, so the border follows the
                        // inserted block.
                        if (-1 != this.UpperBorderRowUid && rowKEUpper != null && addInsertedRows[0].RowIndex > rowKEUpper.IRowData.RowIndex)
                        {
                            this.UpperBorderRowUid = (int)addInsertedRows[0].RowId;
                        }
                        insertedRowsCount += 1;

                        addInsertedRows[0].VisualRowNumber = dvr;

                        this.InsertNewRowsDeligate?.Invoke(addInsertedRows);

                        assignVec[visualRownumberSrc] = addInsertedRows[0].RowId;
                        nrx++;
                        rowInfoDataKEPrev = rowInfoDataKE;
                        ++ike;
                    }
                    // ike now equals countRowsKE, so continue ends the outer loop.
                    continue;
                }
                // Reached only after a pairing in step 1 or 2; the next source row resumes
                // scanning at the current idest.
                rowInfoDataKEPrev = rowInfoDataKE;
                ++ike;
            }
            return insertedRowsCount;
        }

        /// <summary>
        /// Berechnet alle wichtigen Datenstrukturen für eine gegebene Liste von Rowdaten
        /// </summary>
        /// <param name="rowDataList"></param>
        /// <param name="stateData"></param>
        /// <param name="referenceRow"></param>
        /// <param name="isIgnoreTypeOrder"></param>
        /// <returns></returns>
        private List<RowInfoData> CalculateKeRowInfoData(IList<IRowData> rowDataList, IStateDataBase stateData, int referenceRow = -1, bool isIgnoreTypeOrder = false)
        {
            // Wraps each row in a RowInfoData and marks at most one reference row, then drops
            // needle allocation rows. With a referenceRow index, the first row whose RowIndex
            // equals it is marked. Without one, the row's own IsReferenceRow or its custom
            // IsReferenceRow metadata decides, and once a row is found later rows keep the value
            // they were built with. isIgnoreTypeOrder empties every row's type order.
            List<RowInfoData> riList = new List<RowInfoData>();
            bool hasReferenceRow = false;
            if (-1 != referenceRow)
            {
                foreach (IRowData rd in rowDataList)
                {
                    RowInfoData ri = new RowInfoData(rd, stateData);
                    if (!hasReferenceRow && referenceRow == ri.IRowData.RowIndex)
                    {
                        ri.IsReferenceRow = true;
                        hasReferenceRow = true;
                    }
                    if (isIgnoreTypeOrder)
                    {
                        ri.EmptyTypeOrder();
                    }
                    riList.Add(ri);
                }
            }
            else
            {
                foreach (IRowData rd in rowDataList)
                {
                    RowInfoData ri = new RowInfoData(rd, stateData);
                    if (!hasReferenceRow)
                    {
                        // The cast reads the value set by the constructor. When that is false, the
                        // metadata flag is tried and written back, so the row carries whichever
                        // source marked it.
                        hasReferenceRow = (bool)ri.IsReferenceRow;
                        if (!hasReferenceRow)
                        {
                            hasReferenceRow = (rd?.MetaData?.GetCustomMetaData("IsReferenceRow")?.Value as bool?).GetValueOrDefault();// !! Has to be called IsReferenceRow for consistency reasons
                            ri.IsReferenceRow = hasReferenceRow;
                        }
                    }
                    if (isIgnoreTypeOrder)
                    {
                        ri.EmptyTypeOrder();
                    }
                    riList.Add(ri);
                }
            }
            // Filtering runs after marking, so a marked row that is a needle allocation row is
            // removed, and the list is then left without a reference row.
            riList = riList.Where((i) => { return !i.IsSearchRowNeedleAllocationRow; }).Select((s) => s).ToList();

            // Callers get null rather than an empty list when every row is filtered out.
            if (riList.Any())
            {
                return riList;
            }

            return null;
        }

        /// <summary>
        /// Berechnet alle wichtigen Datenstrukturen für eine Zeile
        /// </summary>
        /// <param name="rowData"></param>
        /// <param name="stateData"></param>
        /// <param name="isIgnoreTypeOrder"></param>
        private RowInfoData CalculateKeRowInfoData(IRowData rowData, IStateDataBase stateData, bool isIgnoreTypeOrder = false)
        {
            // Single-row form with the same rules: the type order is optionally emptied, and a
            // needle allocation row gives null. CalculateSuitableRowsUp stores this result as a
            // border row, which can therefore be null.
            var ri = new RowInfoData(rowData, stateData);
            if (isIgnoreTypeOrder)
            {
                ri.EmptyTypeOrder();
            }

            if (!ri.IsSearchRowNeedleAllocationRow)
            {
                return ri;
            }

            return null;
        }


        /// <summary>
        /// Ermittelt den Index der ersten Strickreihe eines VisRows und gibt deren UID
        /// ( + den Index der ReferenzRow)
        /// </summary>
        /// <param name="visRowRange"></param>
        /// <param name="indexRefRow"></param>
        /// <param name="referenceRow"></param>
        /// <returns></returns>
        private long GetFirstKnitRowInVisRowRange(RowInfoData[] visRowRange, out int indexRefRow, IRowData referenceRow)
        {
            // Lookup order: a row flagged as reference, then the row with referenceRow's RowId,
            // then the first knit row. Only the first two set indexRefRow. For design, knit uid 7,
            // flagged knit uid 9, the result is 9 with index 2; without the flag and without
            // referenceRow, it is 7 with index -1. Array.FindIndex throws on a null array.
            indexRefRow = -1;
            int ii = Array.FindIndex(visRowRange, (i) => i.IsReferenceRow.HasValue && i.IsReferenceRow.Value);

            if (-1 != ii)
            {
                indexRefRow = ii;
                return visRowRange[ii].IRowData.RowId;
            }

            if (referenceRow != null)
            {
                ii = Array.FindIndex(visRowRange, (i) => i.IRowData.RowId == referenceRow.RowId);
                if (-1 != ii)
                {
                    indexRefRow = ii;
                    return visRowRange[ii].IRowData.RowId;
                }
            }

            ii = Array.FindIndex(visRowRange, (i) =>
            {
                return i.IsKnitRow;
            });

            if (-1 != ii)
            {
                return visRowRange[ii].IRowData.RowId;
            }

            return -1;
        }

        /// <summary>
        /// Koordiniert eine Farbausrichtung
        /// </summary>
        /// <param name="visRowRangeKE"></param>
        /// <param name="visRowRangeDest"></param>
        /// <param name="indexRefKE"></param>
        /// <param name="indexRefDest"></param>
        /// <summary>
        /// Two rows have the same colour when they share a design colour or neither has one: this
        /// version keeps a row's colours in ColorKey16s (a KE row its first design colour, a
        /// destination row those of the search area) instead of one colour index per row.
        /// </summary>
        private static bool HasSameRowColor(RowInfoData a, RowInfoData b) =>
            (a.ColorKey16s?.Count ?? 0) == 0 ? (b.ColorKey16s?.Count ?? 0) == 0 : b.ColorKey16s?.Overlaps(a.ColorKey16s) ?? false;

        /// <summary>
        /// Builds a KE-to-destination map for one visual row: entry ii holds the UidRow given to KE
        /// row ii, or -1. Only knit rows on both sides take part. With isAlignmentDesignColor a
        /// match uses HasSameRowColor; otherwise the destination row must have no colours. The four
        /// branches differ in where matching starts: KE index 0, the first KE row matching the
        /// destination reference colour, the KE reference row, or both reference rows pinned
        /// together.
        /// </summary>
        private long[] CheckColorAssignment(RowInfoData[] visRowRangeKE, RowInfoData[] visRowRangeDest, int indexRefKE, int indexRefDest)
        {
            // Without colour alignment nothing is mapped and null is returned.
            if (!IsColorAlignment) return null;

            RowInfoData[] rowKeDatas = visRowRangeKE;
            RowInfoData[] rowDestDatas = visRowRangeDest;

            long[] uidRows = new long[rowKeDatas.Length];
            // Vorbelegen, damit man das Array ohne nachlesen von aussen unkorrumpiert stehen bleibt!!!
            for (int ii = 0; ii < rowKeDatas.Length; ++ii)
            {
                uidRows[ii] = -1;
            }

            // Kein Referenzzeile gesetzt
            if (-1 == indexRefKE && -1 == indexRefDest)
            {
                // jj is the last destination index used, and a match is taken only when it lies
                // beyond jj, so assignments keep destination order. FindIndex returns the first
                // match: with destination colours A, B, A and KE rows A, A, the first KE row gets
                // index 0, while the second finds 0 again and stays -1.
                int jj = -1;
                // Alle Rows der vis rows der ke Seite durchlaufen
                for (int ii = 0; ii < rowKeDatas.Length;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { ++ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        // Every KE knit row searches for the same first uncoloured destination
                        // knit row, so only the first one reached can take it.
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    ++ii;
                }
                return uidRows;
            }


            // Nur Ref-Ziel-Zeile gesetzt
            if (-1 == indexRefKE && -1 != indexRefDest)
            {
                // The forward pass starts at the first KE knit row whose colour matches the
                // destination reference row, or at index 0 when none does.
                int iii = Array.FindIndex(rowKeDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowDestDatas[indexRefDest]); });
                if (-1 == iii) iii = 0;

                int jj = -1;

                // Alle Rows der vis rows der ke Seite durchlaufen
                for (int ii = iii; ii < rowKeDatas.Length;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { ++ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    ++ii;
                }

                // The backward bound starts at the position of the first filled entry, or at the
                // last position when nothing was filled. Going down, a match must lie before the
                // bound, so the rows below the start are filled in falling destination order.
                jj = Array.FindIndex(uidRows, (i) => { return -1 != i; });
                if (-1 == jj) jj = uidRows.Length - 1;

                for (int ii = iii - 1; ii >= 0;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { --ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && findIndex < jj)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && findIndex < jj)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    --ii;
                }

                return uidRows;
            }

            // Nur Ref-Ursprungs-Zeile gesetzt
            if (-1 != indexRefKE && -1 == indexRefDest)
            {
                int jj = -1;

                // Alle Rows der vis rows der ke Seite durchlaufen
                int iii;
                // The KE reference row is only the start here; it is matched by colour like any
                // other row, not pinned to a destination row.
                iii = indexRefKE;
                for (int ii = iii; ii < rowKeDatas.Length;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { ++ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    ++ii;
                }

                iii = indexRefKE - 1;
                jj = Array.FindIndex(uidRows, (i) => { return -1 != i; });
                if (-1 == jj) jj = uidRows.Length - 1;

                for (int ii = iii; ii >= 0;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { --ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && findIndex < jj)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && findIndex < jj)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    --ii;
                }

                return uidRows;
            }

            // Ref-Ziel-Ursprungs-Zeile gesetzt
            if (-1 != indexRefKE && -1 != indexRefDest)
            {
                // Both reference rows are known, so they are paired directly, and the forward pass
                // starts after them with the destination bound at indexRefDest.
                uidRows[indexRefKE] = rowDestDatas[indexRefDest].UidRow;

                int jj = indexRefDest;
                for (int ii = indexRefKE + 1; ii < rowKeDatas.Length;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { ++ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && jj < findIndex)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    ++ii;
                }

                jj = Array.FindIndex(uidRows, (i) => { return -1 != i; });
                if (-1 == jj) jj = uidRows.Length - 1;

                for (int ii = indexRefKE - 1; ii >= 0;)
                {
                    // Bei designzeilen ist die Farbausrichten zweitranging (ist im Database nochmal dokumentiert)
                    if (!rowKeDatas[ii].IsKnitRow) { --ii; continue; }

                    // Die Ziel Zeilen durchlaufen
                    if (isAlignmentDesignColor)
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && HasSameRowColor(i, rowKeDatas[ii]); });
                        if (-1 != findIndex && findIndex < jj)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }
                    else
                    {
                        int findIndex = Array.FindIndex(rowDestDatas, (i) => { return i.IsKnitRow && !(i.ColorKey16s?.Count > 0); });
                        if (-1 != findIndex && findIndex < jj)
                        {
                            uidRows[ii] = rowDestDatas[findIndex].UidRow;
                            jj = findIndex;
                        }
                    }

                    --ii;
                }

                return uidRows;
            }

            return null;

        }

        /// <summary>
        /// Zählt die Strickreihen ab einem Startindex aufwärts oder abwärts
        /// </summary>
        /// <param name="visRowRange"></param>
        /// <param name="indexStart"></param>
        /// <param name="isUp"></param>
        /// <returns>Anzahl Strickreihen</returns>
        private int GetCountKnitRows(List<RowInfoData> visRowRange, int indexStart, bool isUp)
        {
            // Counts knit rows from indexStart to the end when isUp is set, otherwise down to 0,
            // indexStart included. For knit, design, knit, knit and indexStart 1, this gives 2
            // upward and 1 downward. A null list or an index out of range gives 0.
            int countKnitRows = 0;
            if (visRowRange == null || indexStart < 0 || indexStart >= visRowRange.Count)
            {
                return countKnitRows;
            }

            if (isUp)
            {
                for (int ii = indexStart; ii < visRowRange.Count; ++ii)
                {
                    if (visRowRange[ii].IsKnitRow)
                    {
                        ++countKnitRows;
                    }
                }
            }
            else
            {
                for (int ii = indexStart; ii >= 0; --ii)
                {
                    if (visRowRange[ii].IsKnitRow)
                    {
                        ++countKnitRows;
                    }
                }
            }

            return countKnitRows;
        }

        /// <summary>
        /// Ermittelt die ersten Zeilen der Zuordnung zwischen Quelle und Ziel einer VisRow
        /// </summary>
        /// <param name="keRowInfoData"></param>
        /// <param name="destRowInfoData"></param>
        /// <param name="keVisRow"></param>
        /// <param name="assignVec"></param>
        /// <param name="firstKEKUidRow"></param>
        /// <param name="firstUseDestKUidRow"></param>
        /// <param name="firstDestKUidRow"></param>
        /// <param name="isFirstDestKUidRowReferenceRow"></param>
        private void GetFirstRowsOfAssignment(List<List<RowInfoData>> keRowInfoData, List<List<RowInfoData>> destRowInfoData, int keVisRow, ref List<long> assignVec, out long firstKEKUidRow, out long firstUseDestKUidRow, out long firstDestKUidRow, out bool isFirstDestKUidRowReferenceRow)
        {
            // All outputs start at -1 or false and keep that value where no row is found.
            firstKEKUidRow = -1;
            firstUseDestKUidRow = -1;
            firstDestKUidRow = -1;
            isFirstDestKUidRowReferenceRow = false;

            // The KE array's positions line up with the entries of the uidRows map built below.
            RowInfoData[] visRowRangeKE = this.keRowInfoData.ElementAt(keVisRow)?.ToArray();
            RowInfoData[] visRowRangeDest = this.destRowInfoData.ElementAt(keVisRow)?.ToArray();

            // These are the reference row or first knit row of each side. firstUseDestKUidRow
            // begins as the destination one and may be replaced under colour alignment.
            firstKEKUidRow = GetFirstKnitRowInVisRowRange(visRowRangeKE, out int indexRefKE, referenceRowSrc);
            firstDestKUidRow = GetFirstKnitRowInVisRowRange(visRowRangeDest, out int indexRefDest, referenceRowDest);
            firstUseDestKUidRow = firstDestKUidRow;

            // Every destination row of this visual row except the first used one goes into
            // protectedDestinationRows. This runs before colour alignment can change
            // firstUseDestKUidRow, so the row left out is the one GetFirstKnitRowInVisRowRange
            // found.
            if (HasNotOverWriteAdditionalRows)
            {
                long notFirstDestKUidRow = firstUseDestKUidRow;
                if (visRowRangeDest != null)
                {
                    visRowRangeDest.Where((i) => notFirstDestKUidRow != i.IRowData.RowId).ForEach((i) => { protectedDestinationRows.Add(i.IRowData); });
                }
            }

            if (IsColorAlignment)
            {
                // The map is copied into assignVec at each KE row's RowIndex. Entries of -1 are
                // not copied, so existing assignVec values at those positions remain.
                long[] uidRows = CheckColorAssignment(visRowRangeKE, visRowRangeDest, indexRefKE, indexRefDest);
                if (uidRows != null)
                {
                    for (int ii = 0; ii < uidRows.Length; ++ii)
                    {
                        if (-1 != uidRows[ii] && visRowRangeKE != null)
                        {
                            int rowIndex = visRowRangeKE[ii].IRowData.RowIndex;
                            assignVec[rowIndex] = uidRows[ii];
                        }
                    }
                }

                // With only a KE reference row, the destination row mapped to it becomes the first
                // used destination row.
                if (-1 != indexRefKE && -1 == indexRefDest && uidRows != null && -1 != uidRows[indexRefKE])
                {
                    firstUseDestKUidRow = uidRows[indexRefKE];
                }

                // With only a destination reference row, firstKEKUidRow becomes the KE row mapped
                // to it. If no KE row is mapped to it, both first rows move to the first mapped
                // pair instead.
                if (-1 == indexRefKE && -1 != indexRefDest)
                {
                    long destKUidRow = firstUseDestKUidRow;
                    int findIndex = uidRows != null ? Array.FindIndex(uidRows, (a) => a == destKUidRow) : -1;
                    if (-1 != findIndex)
                    {
                        if (visRowRangeKE != null)
                        {
                            firstKEKUidRow = visRowRangeKE[findIndex].IRowData.RowId;
                        }
                    }
                    else
                    {
                        findIndex = uidRows != null ? Array.FindIndex(uidRows, (a) => -1 != a) : -1;
                        if (-1 != findIndex)
                        {
                            if (visRowRangeKE != null)
                            {
                                firstKEKUidRow = visRowRangeKE[findIndex].IRowData.RowId;
                            }
                            firstUseDestKUidRow = uidRows[findIndex];
                        }
                    }
                }

                // With no reference row on either side, the first mapped pair in KE order becomes
                // the starting pair.
                if (-1 == indexRefKE && -1 == indexRefDest)
                {
                    int findIndex = uidRows != null ? Array.FindIndex(uidRows, (a) => -1 != a) : -1;
                    if (-1 != findIndex)
                    {
                        if (visRowRangeKE != null)
                        {
                            firstKEKUidRow = visRowRangeKE[findIndex].IRowData.RowId;
                        }
                        firstUseDestKUidRow = uidRows[findIndex];
                    }
                }

                // The flag needs a destination reference row, and under colour alignment also a
                // first used destination row other than -1.
                if (-1 != indexRefDest && -1 != firstUseDestKUidRow)
                {
                    isFirstDestKUidRowReferenceRow = true;
                }
            }
            else if (-1 != indexRefDest)
            {
                isFirstDestKUidRowReferenceRow = true;
            }
        }

        /// <summary>
        /// Größte Anzahl von Nadelbetten wird benötigt
        /// </summary>
        /// <param name="stateData"></param>
        /// <returns></returns>
        public int GetCountNeedleBeds(IStateDataBase stateData)
        {
            // Without a state the result is 4.
            if (stateData == null)
            {
                return 4;
            }

            // Priority 1
            IDataContract xData = stateData.FindModulesDataPresenter();
            {
                // Machine data reached from the state's pattern project wins, and its needle bed
                // count is returned as is.
                var patternProject = (xData as IPatternProjectData);
                var dMachine = patternProject?.PatternCollection?.MachineData;
                if (dMachine != null)
                {
                    return dMachine.Attrib.NeedleBed.Count;
                }
            }

            if (false /* other version: stateData.StateKind == StateKind.Invalid || StateKind.Data2Base == stateData.StateKind || StateKind.Data2 == stateData.StateKind || StateKind.Data3 == stateData.StateKind */)
            {
                IMachineData x = stateData.FindMachineData();
                if (x != null)
                {
                    return x.Attrib.NeedleBed.Count;
                }
            }

            // Otherwise the rows decide: 4 when IsAnyAuxNeedleActionInRow holds for any non-null
            // row, else 2.
            if (stateData.Rows.Any((i) => { return i != null && i.IsAnyAuxNeedleActionInRow(); }))
            {
                return 4;
            }

            return 2;
        }
        #endregion

        /// <summary>
        /// Copies spanLength elements from source at nsrcXPos to target at ndestXPos, insertCount
        /// times back to back, because the target offset i keeps growing across repeats. With
        /// source a, b, c, nsrcXPos 0, ndestXPos 1, insertCount 2, spanLength 3 and a target of 8,
        /// positions 1 to 6 become a, b, c, a, b, c. A span is cut short when either array ends.
        /// </summary>
        private static void AreaCopy<T>(T[] source, T[] target, int nsrcXPos, int ndestXPos, int insertCount, int spanLength)
        {
            int i = 0;
            int ncount = source.Length;
            int ntar = target.Length;
            for (int ii = 0; ii < insertCount; ++ii)
            {
                for (int jj = 0; jj < spanLength; ++jj)
                {
                    if ((nsrcXPos + jj >= ncount) ||
                        (ndestXPos + i >= ntar))
                    {
                        break;
                    }
                    target[ndestXPos + i] = source[nsrcXPos + jj];
                    ++i;
                }
            }
        }


    }
}
