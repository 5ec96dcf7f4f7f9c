#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Extensions;
using static System.Linq.Enumerable;

#endregion

namespace Phx.Components.Technic
{
    /// <summary>
    /// Klasse für das Erstellen einer KA bzw. einer Teilmenge einer KA
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Hier kommt der nuechste welcher von oben oder unten gefunden wird, in die Ecke
        /// zu stehen. Dies wird verwendet, wenn ein Version einer Stoffkante mit einer M/N-Kante
        /// die Farbe an der Kante vorfindet die aber TRANSPARENT ist.
        /// </summary>
        /// <param name="xStart"></param>
        /// <param name="colorArray"></param>
        private void SearchNearestColor(int xStart, Key16[] colorArray)
        {
            // Only an empty cell (key 0) is filled; a cell that already holds a colour is left as
            // it is.
            if (colorArray[xStart].Key != 0) return;

            int nSize = colorArray.Length;
            // Search outward in both directions at once. At each distance the left neighbour is
            // tested before the right one, so a tie goes to the left. Example: xStart = 5, with
            // colours at 3 and 7, takes the colour at 3.
            for (int i = xStart, j = xStart;
                (0 <= i) || (j < nSize);
                i--, j++)
            {
                // The left index runs below zero before the right one reaches the end, so each
                // side is bounds-checked on its own. The loop keeps going while either side is
                // still in range.
                if (0 <= i)
                {
                    if (colorArray[i].Key != 0)
                    {
                        colorArray[xStart] = colorArray[i];
                        // gefunden, also fertig
                        break;
                    }
                }

                // If no cell holds a colour, the loop runs out on both sides and
                // colorArray[xStart] stays empty.
                if (j < nSize)
                {
                    if (colorArray[j].Key != 0)
                    {
                        colorArray[xStart] = colorArray[j];
                        // gefunden, also fertig
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// sucht die Referenzzeile aus der Vektor heraus
        /// </summary>
        /// <param name="paAssignVec"></param>
        /// <returns></returns>
        private uint GetAssignedRefRowI(MAPatternRow[] paAssignVec)
        {
            // Returns the index of the first reference row only. uint.MaxValue means the vector
            // has no reference row, and callers have to test for it.
            int nLen = paAssignVec.Length;

            for (uint iRow = 0; iRow < nLen; iRow++)
            {
                if (paAssignVec[iRow].IsReferenceRow) return iRow;
            }

            return uint.MaxValue;
        }

        /// <summary>
        /// Fills aColor[0] (front) and aColor[1] (rear) with the row's colours from needle nx on.
        /// Needles whose symbol is YC_blank count as empty.
        /// </summary>
        private static void GetColorValue(IRowData iRD, int nx, int nWidth, Key16[][] aColor, int nBufferSizex)
        {
            if (null == iRD) return;

            int nSizeMuster = iRD.State.NrOfNeedles;
            // The copy length is limited by the requested width, the buffer width and the needles
            // left after nx. Example: 200 needles, nx = 190 and width 50 copy 10 cells. A length
            // of zero or less leaves the buffers untouched, and they are not cleared.
            int nSize = Math.Min(nWidth, nBufferSizex);
            nSize = Math.Min(nSize, (nSizeMuster - nx));
            if (nSize <= 0) return;

            int iFront = 0;
            int iRear = 1;
            // Both buffers are cleared before copying, so cells past nSize stay empty instead of
            // keeping old data.
            Array.Clear(aColor[iFront], 0, nBufferSizex);
            Array.Clear(aColor[iRear], 0, nBufferSizex);

            iRD.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] col);
            iRD.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colRear);
            if (col != null && colRear != null)
            {
                // Work on copies, so that blanking YC_blank positions does not change the row's
                // own colour buffers.
                var arrCol = col.ToArray();
                var arrRearCol = colRear.ToArray();
                // Needle action
                iRD.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolId);
                if (symbolId != null)
                {
                    for (int i = 0; i < symbolId.Length; i++)
                    {
                        if (symbolId[i] == SymbolId.YC_blank)
                        {
                            arrCol[i] = Key16.Empty;
                            arrRearCol[i] = Key16.Empty;
                        }
                    }
                }
                // The source is read from index nx, but the target is written from index 0, so the
                // buffer holds colours relative to nx.
                Array.Copy(arrCol, nx, aColor[iFront], 0, nSize);
                Array.Copy(arrRearCol, nx, aColor[iRear], 0, nSize);
            }
        }

        /// <summary>
        /// Same input as GetColorValue, but it merges instead of overwriting. A buffer cell is
        /// filled only while it is still empty, so colours that are already set take priority.
        /// </summary>
        private static void GetColorForEmptyPosition(IRowData iRD, int nx, int nWidth, Key16[][] aColor, int nBufferSizex)
        {
            if (null == iRD) return;

            int nSizeMuster = iRD.State.NrOfNeedles;
            int nSize = Math.Min(nWidth, nBufferSizex);
            nSize = Math.Min(nSize, (nSizeMuster - nx));
            if (nSize <= 0) return;

            int iFront = 0;
            int iRear = 1;

            iRD.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] col);
            iRD.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colRear);
            if (col != null && colRear != null)
            {
                var arrCol = col.ToArray();
                var arrRearCol = colRear.ToArray();
                // Needle action
                iRD.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolId);
                if (symbolId != null)
                {
                    for (int i = 0; i < symbolId.Length; i++)
                    {
                        if (symbolId[i] == SymbolId.YC_blank)
                        {
                            arrCol[i] = Key16.Empty;
                            arrRearCol[i] = Key16.Empty;
                        }
                    }
                }

                // As in GetColorValue, the buffers hold the colours relative to nx; the loop runs
                // over the range from nx to nx + nSize.
                for (int i = nx; i < nx + nSize; i++)
                {
                    if (Key16.Empty.Key != arrCol[i].Key && Key16.Empty.Key == aColor[iFront][i - nx].Key)
                    {
                        aColor[iFront][i - nx] = arrCol[i];
                    }
                    if (Key16.Empty.Key != arrRearCol[i].Key && Key16.Empty.Key == aColor[iRear][i - nx].Key)
                    {
                        aColor[iRear][i - nx] = arrRearCol[i];
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any front or rear colour is set within the range starting at nx. If
        /// pBEnablePositionRow is given, it is indexed relative to nx, and positions outside it or
        /// set to false are skipped.
        /// </summary>
        private static bool AnyColorInRange(IRowData iRD, int nx, bool[]? pBEnablePositionRow, int nWidth)
        {
            if (null == iRD) return false;

            int nSize = Math.Min(nWidth, iRD.State.NrOfNeedles);
            nSize = Math.Min(nSize, iRD.State.NrOfNeedles - nx);
            if (nSize <= 0) return false;

            iRD.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] col);
            iRD.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colRear);

            // Without both colour buffers there is no colour to report. The loop is also limited by the
            // shorter buffer.
            if (col == null || colRear == null) return false;
            int nSizeMin = Math.Min(col.Length, colRear.Length);
            // The condition i < nx + nSize stays within the width. The upper bound
            // against nSizeMin keeps this inside the buffers.
            for (int i = nx; ((i < nx + nSize) && (i < nSizeMin)); i++)
            {
                if (pBEnablePositionRow != null && !((0 <= i - nx) && (i - nx < pBEnablePositionRow.Length) && pBEnablePositionRow[i - nx])) continue;

                if (col[i].Key != Key16.Empty.Key) return true;
                if (colRear[i].Key != Key16.Empty.Key) return true;
            }

            return false;
        }

        /// <summary>
        /// For each side (0 = front, 1 = rear), replaces every colour that equals the lookup's
        /// ColorSet with its ColoNew. Each side only touches its own aColors[nB] row, so the two
        /// sides can run in parallel.
        /// </summary>
        private void BalanceColors(IColorLut[][] aColorLut, int nWidth, Key16[][] aColors, bool bAnfangsKa, int nShiftRear)
        {
            var nFrontB = 0;
            int nSeiten = 2;
            int nSizex = SrcState.NrOfNeedles;
            int nMinSize = Math.Min(nWidth, nSizex);

            // nFrontB is only read inside the lambda, so sharing it across the parallel iterations
            // is harmless.
            Parallel.For(0, nSeiten, nB =>
            {
                int nShift = 0;
                // Rueckseitiger KA-Anfang um einen Ring versetzt
                if (bAnfangsKa && nFrontB < nB)
                {
                    nShift = nShiftRear;
                }
                for (int nx = 0; nx < nMinSize; nx++)
                {
                    // With a shift, the rear side reads the lookup at nx - nShift. Example: with
                    // nShiftRear = 1, colour cell 5 is compared with lookup entry 4. Where the
                    // shifted index falls outside, the unshifted entry is used.
                    if ((0 <= nx - nShift) && (nx - nShift < nWidth) && (nx - nShift < nSizex))
                    {
                        if (aColors[nB][nx].Key == aColorLut[nB][nx - nShift].ColorSet.Key)
                        {
                            aColors[nB][nx].Key = aColorLut[nB][nx - nShift].ColoNew.Key;
                        }
                    }
                    else if (aColors[nB][nx].Key == aColorLut[nB][nx].ColorSet.Key)
                    {
                        aColors[nB][nx].Key = aColorLut[nB][nx].ColoNew.Key;
                    }
                }
            });
        }

        /// <summary>
        /// Repeats the source block [nxFrom, nxFrom+nSrcWidth) to its right for nDestWidth needles
        /// on both sides, stopping at the needle count. Nothing happens if the source block goes
        /// past the last needle.
        /// </summary>
        private void CopyColorValue(int nxFrom, int nSrcWidth, int nDestWidth, Key16[][] aColors)
        {
            int nx1, nx2;
            int nSizex = SrcState.NrOfNeedles;
            if ((nxFrom + nSrcWidth) > nSizex) return;

            for (int nB = 0; nB < 2; nB++)
            {
                nx1 = nxFrom;
                nx2 = nxFrom + nSrcWidth;
                while (nx2 < (nxFrom + nSrcWidth + nDestWidth) && nx2 < nSizex)
                {
                    // Wrap the read index back to the block start so the pattern repeats. Example:
                    // with nxFrom = 10 and nSrcWidth = 3, needles 13, 14, 15, 16 get the colours
                    // from 10, 11, 12, 10.
                    if (nx1 >= (nxFrom + nSrcWidth)) nx1 = nxFrom;

                    aColors[nB][nx2] = aColors[nB][nx1];
                    nx2++;
                    nx1++;
                }
            }
        }


        /// <summary>
        /// Returns the resulting row uid, or uint.MaxValue on failure. Only on success in non-KW
        /// mode is aAssignVec added to aAssignListMAPattern. KW mode is delegated completely.
        /// </summary>
        private uint CalculateInsertRowRange(ICalculateInsertRows iCalcRows, uint nFromRow, uint nToRow, MAPatternRow[] aAssignVec, KwLayer layerLocal, bool bCATransferDefault)
        {
            uint uid = iCalcRows.RowData.RowId;

            if (IsKwMode)
            {
                uid = CalculateInsertRowRangeKw(iCalcRows, nFromRow, nToRow, aAssignVec, layerLocal, bCATransferDefault);
                return uid;
            }
            // zuerst schauen, ob die individuelle Zeile einen Schlaessel fuer die aktuelle Abrbeit besitzt,
            // sonst von der aktuellen Zeile schauen und falls nichts vorhanden ist
            // nach einen Key der aktuellen Arbeit suchen

            if (!CheckMapKeyAndMaKey(uid, pKAArrangementData.KaNumber, dictWorkUidRow, out var pTAssignRow))
            {
                bool bFoundKey = false;
                IRowData iRowDat;

                var markRow = ik?.GetVisRowRange(SrcState, iCalcRows.RowData.RowId, RowDataType.TechnicRowType, out var iRow);

                if (markRow != null)
                {
                    // When the row has no key of its own, the marked range is searched from the
                    // end backwards. The last row in that range that has a key for this KA number
                    // is used, and the row itself is skipped.
                    for (int i = markRow.Count() - 1; i >= 0; i--)
                    {
                        iRowDat = markRow.ElementAt(i);

                        if (!ReferenceEquals(iCalcRows.RowData, iRowDat))
                            if (CheckMapKeyAndMaKey(iRowDat.RowId, pKAArrangementData.KaNumber, dictWorkUidRow, out pTAssignRow))
                            {
                                bFoundKey = true;
                                uid = iRowDat.RowId;
                                break;
                            }
                    }
                }

                if (!bFoundKey)
                {
                    return uint.MaxValue;
                }
            }


            //ist eine Referenzzeile vorhanden
            if (uint.MaxValue != pTAssignRow.UidReferenceRow)
            {
                // weist alle KA-Zeilen der MA-Zeile zu
                // suche per dictionary die zugewiesenen ma-Zeilen der KA-KA-Bereiche heraus. Parameter: Dictionary, Zeilenvariable(hier die komplette KA)

                IRowData? iRowDat = SrcState.GetRowByUid(uid);

                // Clear the flags so that, after the assignment, HasUsedAvailableRow marks only
                // the rows used by this call. The loop check below relies on that.
                Array.ForEach(aAssignVec, i => { i.HasUsedAvailableRow = false; });

                uid = SearchInDictForKeyAndAssignRows(iRowDat, iCalcRows, pKAArrangementData, aAssignVec, true,
                        layerLocal, (int)iCalcRows.RowData.RowId, bCATransferDefault, nFromRow, nToRow, dictWorkUidRow, iCalcRows.PostTransferNr, false, false);

                // Prüfen ob eine Loop Transferkulierung/CastOff in der KA-Range ist.
                // Wird nur bei Transfer einer Form durchgeführt auf die erste transferzeile da dadurch der KA-Range geändert wird.
                if (0 == iCalcRows.PostTransferNr && iCalcRows.IsFormTransfer && !iCalcRows.HasIgnoreCheckNaInRange)
                {
                    ShapeEntryDirection dir = ShapeEntryDirection.ToRight;
                    if (0 > iCalcRows.SpanLen)
                    {
                        // Falls eine negative NA aus einem negativen Sprung erstellt wird, müssen die ma-Zeilen zugewiesen werden, wenn ein Loop in dessen Suchrange liegt.
                        dir = ShapeEntryDirection.ToLeft;
                    }

                    // Only rows that were actually used in this assignment are checked for a loop
                    // transfer or cast-off in the search range.
                    var lstmaRows = aAssignVec.Where(i => i.UidRow != uint.MaxValue && i.HasUsedAvailableRow).Select(s => SrcState.GetRowByUid(s.UidRow)).ToList();
                    if (moveRange.IsTransferOrCastOffLoopSinkInRange(lstmaRows, iCalcRows.NX, Math.Abs(iCalcRows.SpanLen), dir))
                    {
                        // Weise die ausgewählten Zeilen nocheimal zu und nehme die KA-Zeile mit der Transferklasse 3
                        // Reihenfolge muss so sein da die auf der AssignRow gesetzte Transferklasse, die auf der Ma-Pattern-Zeile überschreibt
                        Array.ForEach(aAssignVec, i => { i.Init(); }); // Lösche den Inhalt des realen AssignVector für die Nätherei.
                        // The second pass uses postTransferNr 1 so that a post key is built. It
                        // reassigns the vector, and the counter on iCalcRows is raised afterwards
                        // so that later calls see the added transfer.
                        uid = SearchInDictForKeyAndAssignRows(iRowDat, iCalcRows, pKAArrangementData, aAssignVec, true,
                            layerLocal, (int)iCalcRows.RowData.RowId, bCATransferDefault, nFromRow, nToRow, dictWorkUidRow, 1u, false, false);
                        iCalcRows.PostTransferNr++;

                        // Fehler beim Erstellen der NA.
                        if (uint.MaxValue == uid)
                        {
                            return uid;
                        }
                    }
                }
            }
            // Es gibt keine Ref Zeile wird nur eine KA hinzugefügt
            else
            {
                // bei SetRowRange muss man darauf achten ausserhalb der markierten KA einzufügen (setze Eintrag mit der ID 128 ein (FreeSpace - kein KA bzw. Mapping, Zeile gefüllt im Source mode))
                layerLocal = FreeSpaceLayer;

                IRowData? iRowDat = SrcState.GetRowByUid(uid);

                uid = InsertAssignRows(iRowDat, iCalcRows.NX, pKAArrangementData, pTAssignRow, true, layerLocal, uid, iCalcRows.XMaPosition,
                    iCalcRows.SpanLen, uid, bCATransferDefault, false, nFromRow, nToRow);

                // Fehler beim Einfügen sind Aufgetreten wird eine NA übersprungen
                if (uint.MaxValue == uid)
                {
                    return uid;
                }
                uint nNumNaRow = (uint)pKAArrangementData.KA.StateData.NrOfRows;
                // Use the explicit row range only if it ends before the last KA row. Otherwise the
                // overload without a range is called.
                if (nToRow < nNumNaRow - 1)
                {
                    pKAArrangementData.AssignKaRowsToVector((TAssignRow)pTAssignRow, aAssignVec, bCATransferDefault, nFromRow, nToRow, iCalcRows.XMaPosition, false, false, iCalcRows.IsFormTransfer, false);
                }
                else
                {
                    pKAArrangementData.AssignKaRowsToVector((TAssignRow)pTAssignRow, aAssignVec, bCATransferDefault, iCalcRows.XMaPosition, false, false, iCalcRows.IsFormTransfer, false);
                }
            }

            aAssignListMAPattern.Add(aAssignVec);
            return uid;
        }

        /// <summary>
        /// KW mode. Form transfers get a single assignment over the given range. Otherwise the
        /// range is first recomputed from the KA itself (first exception row up to the last
        /// knitting row).
        /// </summary>
        private uint CalculateInsertRowRangeKw(ICalculateInsertRows iCalcRows, uint nFromRow, uint nToRow, MAPatternRow[] aAssignVec, KwLayer layer, bool bCATransferDefault)
        {
            bool bRefRowInSegment = false;
            bool bTransferRowsInKA = false;
            uint nSrcUid = iCalcRows.RowData.RowId;
            IRowData srcRow = iCalcRows.RowData;
            uint iUid = uint.MaxValue;

            if (null == SrcState.GetRowByUid(nSrcUid))
            {
                return uint.MaxValue; //Fehler: uid ist nicht im Muster vorhanden. Es muss der Muster-Index übergeben werden.
            }
            //Der Start-Zeilenbereich für das KA-Mapping
            long nKaMappingStartRow = -1; //-1 = kein Start-Zeilenbreich, nExcptRowId = Inc.-Zeile, >-1 = Start-Zeilenbereich}
            long nKaMappingEndRow = -1; //-1 = kein End-Zeilenbereich, >-1 = End-Zeilenbereich}

            nKaMappingStartRow = pKAArrangementData.GetKnitRowReferenceInKASegment(iCalcRows.XMaPosition);
            // -3 is the "none found" value returned by the segment lookups, both here and for the
            // transfer rows below.
            if (-3L != nKaMappingStartRow)
            {
                //eine Knitting-, Reference-Zeile ist im Segment enthalten.
                bRefRowInSegment = true;
            }

            int knitRowsInSegId = pKAArrangementData.GetFirstTransfRowSeg(iCalcRows.XMaPosition, false);
            if (-3 != knitRowsInSegId)
            {
                bTransferRowsInKA = true;
            }

            nKaMappingEndRow = (long)pKAArrangementData.GetLastKnitAbwKulRowSeg(iCalcRows.XMaPosition, false);
            if (iCalcRows.IsFormTransfer)
            {
                // Suche den gleichen Key in der bereits erstellten KA, und weise ma-Zeilen zu. 
                iUid = SearchInDictForKeyAndAssignRows(srcRow, iCalcRows, pKAArrangementData, aAssignVec, true, FreeSpaceLayer,
                        (int)srcRow.RowId, bCATransferDefault, nFromRow, nToRow, dictWorkUidRow, iCalcRows.PostTransferNr, false, false);
                aAssignListMAPattern.Add(aAssignVec);

                return iUid;
            }
            // Normale Kulierung.
            // Wird dies auf die KW Kulierung übernommen dann Exceptions M/N Referenzzeile (dann war die Spalte mit M/N voll).
            nFromRow = (uint)pKAArrangementData.GetKaFirstExcRowIndex();
            // nKaMappingEndRow can be -1. Casting it to uint then gives uint.MaxValue as the end
            // of the range.
            nToRow = (uint)nKaMappingEndRow;

            // Ka-Rand als Einfügebereich.
            uint currentPatternUid = SearchInDictForKeyAndAssignRows(srcRow, iCalcRows, pKAArrangementData, aAssignVec, true, FreeSpaceLayer,
                (int)srcRow.RowId, bCATransferDefault, nFromRow, nToRow, dictWorkUidRow, iCalcRows.PostTransferNr, false, false);

            // Spezial-Variante
            if (iCalcRows.IsSpecialMode)
            {
                aAssignListMAPattern.Add(aAssignVec);
                if (uint.MaxValue != currentPatternUid)
                {
                    return currentPatternUid;
                }

                return nSrcUid;
            }

            // Wenn ein Transfer in der KA schon existiert, dann kann für diesen Transfer der Transfer erst nach der Konturlinie anfangen eingefügt zu werden.
            // Es wird ein expliziter Ziel-Bereich für den Transfer erstellt.
            if (bTransferRowsInKA)
            {
                // Prüfung, der Referenz-Zeile die für das Mapping der KA und für die Rekonstruktion der KA verwendet wird.
                if (bRefRowInSegment)
                {
                    // Beachte: Das nach der Konturlinie nur die VKontur-, MouseXV-Arbeit eingefügt wird...
                    nFromRow = (uint)(nKaMappingEndRow + 1);
                    nToRow = (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1);
                }
                else
                {
                    // Das nach der Konturlinie alle Arbeiten (Transferarbeiten) eingefügt werden, jedoch nicht in dne freien KA-Bereich...
                    nFromRow = (uint)pKAArrangementData.GetKnitRowReferenceId(false);
                    //Die Contour-Up-Zeile wird jetzt weiterghend automatisch isInside}
                    nToRow = (uint)(pKAArrangementData.KA.StateData.NrOfRows - 1);
                }

                // The row is searched against the span direction (-SpanLen) on the same layer, and
                // the transfer dictionary is used instead of dictWorkUidRow.
                IRowData? iRowDat = rowColDataCache.GetNextRowUidSameLayer(srcRow, iCalcRows.NX, -iCalcRows.SpanLen, layer, true, true, false, true, false);

                // Suche den gleichen Key in der bereits erstellten KA, und weise ma-Zeilen zu.
                iUid = SearchInDictForKeyAndAssignRows(iRowDat, iCalcRows, pKAArrangementData, aAssignVec, true, layer,
                        (int)srcRow.RowId, bCATransferDefault, nFromRow, nToRow, dictTransferRanges, iCalcRows.PostTransferNr, true, true);
            }

            aAssignListMAPattern.Add(aAssignVec);

            // Priority of the result: the main assignment's uid, then the transfer assignment's
            // uid, then the source row's uid.
            if (uint.MaxValue != currentPatternUid)
            {
                return currentPatternUid;
            }
            else
            {
                if (uint.MaxValue != iUid)
                {
                    return iUid;
                }
            }

            return nSrcUid;
        }

        /// <summary>
        /// Sucht den im DictRowKeyMA den entsprechenden Eintrag wenn vorhanden brin dann zuweisen, 
        /// ansonsten den als referenceKey definierten Key.
        /// Der nvCalcRows enhat die Eckdaten für die Einfügung (berechnete Position, Abstand)
        /// </summary>
        /// <param name="iRowDat"></param>
        /// <param name="iCalcRows"></param>
        /// <param name="pKARR"></param>
        /// <param name="paAssignVec"></param>
        /// <param name="bProvePatternRow"></param>
        /// <param name="layer"></param>
        /// <param name="nUidRowRefVersatz"></param>
        /// <param name="bCATransferDefault"></param>
        /// <param name="nFromRow"></param>
        /// <param name="nToRow"></param>
        /// <param name="pDictUidRow"></param>
        /// <returns></returns>
        private uint SearchInDictForKeyAndAssignRows(IRowData iRowDat,
                                                    ICalculateInsertRows iCalcRows,
                                                    KAArrangement pKARR,
                                                    MAPatternRow[] paAssignVec, bool bProvePatternRow,
                                                    KwLayer layer, int nUidRowRefVersatz,
                                                    bool bCATransferDefault,
                                                    uint nFromRow, uint nToRow,
                                                    Dictionary<uint, ITAssignRow> pDictUidRow,
                                                    uint postTransferNr, bool isStructureTransfer, bool isTansferDictionary,
                                                    uint nUidUpperMapRangeBorder = uint.MaxValue, bool isFFAndInsertRowUsePatRefRow = false)
        {
            // sucht den im DictRowKeyMA den entsprechenden Eintrag wenn vorhanden brin dann zuweisen, 
            // ansonsten den als referenceKey definierten Key. 
            // Der nvCalcRows enhat die Eckdaten für die Einfügung (berechnete Position, Abstand)

            if (iRowDat == null || uint.MaxValue == iRowDat.RowId)
            {
                return uint.MaxValue;
            }

            int nx = iCalcRows.NX;
            int nXMaPosition = iCalcRows.XMaPosition;
            int nSpanLen = iCalcRows.SpanLen;

            uint uidRow = iRowDat.RowId;
            uint uidNeu = uidRow;
            bool bIsKaContourTransferKA = isStructureTransfer;

            //Falls eine Postransfer vorliegt, also eine bereits bestehende Transferzeile gekappt werden muss
            if (postTransferNr > 0)
            {
                // Sonderfall nur im Kw Modus, deshalb wird hier schon rausgesprungen
                if (FreeSpaceLayer != layer) return uint.MaxValue;
                // A post transfer gets its own key derived from the row uid and the transfer
                // number. This lets each cut transfer line have its own dictionary entry.
                uidRow = GetPostKey(uidRow, postTransferNr);

                if (!pDictUidRow.TryGetValue(uidRow, out ITAssignRow? pTAssignRowI))
                {
                    IRowData iRowSrc = SrcState.GetRowByUid(uidNeu);
                    IRowData? iRowDatLast = iRowSrc;
                    uint uidRowSearch = uidNeu;
                    int index;

                    // For a follow-up transfer (number > 1), the new row is placed at the end of
                    // the map range of the previous transfer. The first transfer goes at the
                    // source row.
                    if (postTransferNr > 1)
                    {
                        uidRowSearch = GetPostKey(uidRowSearch, postTransferNr - 1);
                    }
                    if (pDictUidRow.TryGetValue(uidRowSearch, out pTAssignRowI))
                    {
                        uint lastUidPatternRow = GetLastValidUidRowOfMapRange(uidRowSearch, pDictUidRow);

                        if (uint.MaxValue != lastUidPatternRow)
                        {
                            iRowDatLast = SrcState.GetRowByUid(lastUidPatternRow);

                            index = iRowDatLast.RowIndex;
                        }
                        else
                        { //passiert normalerweise nicht
                            index = iRowSrc.RowIndex;
                        }
                    }
                    else
                    {	//die einzufügende Zeile in der alle Kulieraktionen aufsummiert werden
                        index = iRowSrc.RowIndex;
                    }

                    // Insert one row at index. Shape and control data are copied from the
                    // reference row, but the racking kinds are left out, and AutoKa and KaNumber
                    // are always added.
                    IRowData[] newRows = SrcState.InsertRows(index, 1, true, false, false);
                    int nNrOfNeedles = SrcState.NrOfNeedles;


                    // Farben der Zeile kopieren
                    ControlDataKind[] pDataKindsAllIns;
                    if (bCATransferDefault)
                    {
                        pDataKindsAllIns = ConstDataValues.KAControlDataKindsAllIns;
                    }
                    else
                    {
                        pDataKindsAllIns = ConstDataValues.KAControlDataKindsAllNMIns;
                    }

                    pDataKindsAllIns = pDataKindsAllIns.Where(i => !ConstDataValues.KAControlDataKindsRackingIns.Contains(i)).ToArray();

                    // other version: pDataKindsAllIns = pDataKindsAllIns.Append(ControlDataKind.AutoKa).ToArray();
                    // other version: pDataKindsAllIns = pDataKindsAllIns.Append(ControlDataKind.KaNumber).ToArray();


                    CopyShapeAndControlData(SrcState,
                        iRowDatLast, 0,
                        nNrOfNeedles, newRows,
                        pDataKindsAllIns, null, true, false);

                    // Umlegen der Kuli in die neue Zeile
                    // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): ik?.InsertControlDataTo(
                                            // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): iRowSrc,
                                             // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): newRows[0],
                                            // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): new ControlDataKind[] { ControlDataKind.CounterTrans,
                                                                    // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): ControlDataKind.RackingTrans,
                                                                    // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): ControlDataKind.DRTrans },
                                            // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): true,
                                            // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): false,
                                            // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): false,
                                            // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): false
                                        // other version (its control data kinds CounterTrans/RackingTrans/DRTrans): );

                    uidNeu = newRows[0].RowId;
                }
            }

            // Can replace the key with the one of an overlapping MA entry. pTAssignRow is null
            // when no entry exists.
            uidRow = CheckKeyForMaIntersection(uidRow, pKARR, pDictUidRow, out ITAssignRow? pTAssignRow);

            // Falls ein Eintrag im Dictionary vorhanden ist, nehme diesen, ansonsten erstelle einen
            if (null != pTAssignRow)
            {
                // aktiviere das ,,finden'' der vorhandenen MA-Zeile in der
                // Sub-Routine, wenn als Refernezzeile ein Key zurück geliefert wurde
                // wird dieser als Startpunkt für die Einfügung der restlichen Zeilen
                // benutzt.
                // Falls an dieser Stelle UidReferenceRow nun auf uint.MaxValue gesetzt wird 
                // bedeutet das uint.MaxValue wird annotiert
                // eine neue MaZeile erstellen für die Fälle, dass auch die Exception mit dem
                // Exception-Muster nicht mehr ausreicht.
                if (uint.MaxValue == pTAssignRow.UidReferenceRow)
                {
                    IRowData last;
                    last = SrcState.GetRowByUid(uidRow);

                    InsertAssignRows(last, nx, pKARR, pTAssignRow, bProvePatternRow,
                        layer, (uint)nUidRowRefVersatz, nXMaPosition, nSpanLen, last.RowId, bCATransferDefault, isStructureTransfer,
                        nFromRow, nToRow, nUidUpperMapRangeBorder, isTansferDictionary);
                }

                // weist alle KA-Zeilen der MA-Zeile zu
                // suche per dictionary die zugewiesenen ma-Zeilen der KA-KA-Bereiche heraus
                // Parameter: Dictionary, Zeilenvariable(hier die komplette KA)
                pKARR.AssignKaRowsToVector((TAssignRow)pTAssignRow, paAssignVec, bCATransferDefault,
                                nFromRow, nToRow, nXMaPosition, isStructureTransfer, bIsKaContourTransferKA, iCalcRows.IsFormTransfer, isTansferDictionary);

                // For an existing entry, the dictionary is not changed.
                return pTAssignRow.UidReferenceRow;
            }

            // der nächste name ist falsch falls die uid_row != der übergebenen row ist, da dann eine andere existiert
            IRowData SrcRow = iRowDat;
            if (!ReferenceEquals(iRowDat, null) && (iRowDat.RowId != uidNeu))
            {
                SrcRow = SrcState.GetRowByUid(uidNeu);
            }
            // Outside FreeSpace (or when the pattern reference row is forced), and without the
            // default transfer, the new row is built from the reference offset row. A missing row
            // aborts with uint.MaxValue.
            if (((FreeSpaceLayer != layer) || isFFAndInsertRowUsePatRefRow) && !bCATransferDefault)
            {

                // Reset
                // so sichergestellt dass oben der richtige Key gefunden werden kann
                // passiert nur bei der Farbanordnung nicht bei der expliziten Arbeit
                if (uidNeu != (uint)nUidRowRefVersatz)
                {
                    uidNeu = (uint)nUidRowRefVersatz;
                    SrcRow = SrcState.GetRowByUid(uidNeu);
                }

                if (null == SrcRow)
                {
                    return uint.MaxValue;
                }
            }

            // erstelle eine neue Row
            TAssignRow tAssignRow = new TAssignRow();
            tAssignRow.Init();

            // ist kein Eintrag im Dictionary vorhanden, erstelle mittels des ,,NULL-Keys'' eine neue MA-Zeile
            InsertAssignRows(SrcRow, nx, pKARR, tAssignRow, bProvePatternRow, layer, (uint)nUidRowRefVersatz, nXMaPosition, nSpanLen, uidRow, bCATransferDefault, isStructureTransfer,
                nFromRow, nToRow, nUidUpperMapRangeBorder, isTansferDictionary);

            // weist alle KA-Zeilen der MA-Zeile zu
            // suche per dictionary die zugewiesenen ma-Zeilen der KA-KA-Bereiche heraus
            // Parameter: Dictionary, Zeilenvariable(hier die komplette KA)
            pKARR.AssignKaRowsToVector(tAssignRow, paAssignVec, bCATransferDefault, nFromRow, nToRow, nXMaPosition, isStructureTransfer, bIsKaContourTransferKA, iCalcRows.IsFormTransfer, isTansferDictionary);

            // Add throws if uidRow is already present. The lookup above returned no entry for this
            // key, which is what allows the new one to be stored.
            pDictUidRow.Add(uidRow, tAssignRow);

            return tAssignRow.UidReferenceRow;
        }

        /// <summary>
        /// Prüft, ob im Bereich ab nx mit der Breite nWidth vorne oder hinten gestrickt wird
        /// </summary>
        /// <param name="iRowDat"></param>
        /// <param name="nx"></param>
        /// <param name="nWidth"></param>
        /// <returns></returns>
        private bool IsKnittingInArea(IRowData iRowDat, int nx, int nWidth)
        {
            int nNumNeedles = iRowDat.State.NrOfNeedles;
            int nxTo = nx + nWidth;

            iRowDat.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFront);
            iRowDat.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRear);

            for (int i = nx; i < nxTo && i < nNumNeedles; i++)
            {
                if ((NeedleActionIdExtensionInData.IsKnitting(naFront[i])) || (NeedleActionIdExtensionInData.IsKnitting(naRear[i])))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
