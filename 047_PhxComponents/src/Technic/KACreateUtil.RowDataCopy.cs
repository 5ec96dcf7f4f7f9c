/*
 * Copies the per-needle data of one row block into another: needle actions, color indices,
 * stitch-length indices, system modifications, second stitch lengths, and KeKey with its X/Y
 * offsets. Front and rear beds are handled separately, and the copy can be repeated side by side
 * with a gap between copies. Unless colors are passed in, GetRowDataAndCopyRowData first snapshots
 * the destination's colors, stitch lengths and system modifications into class-level save buffers,
 * which act as fallbacks when the source holds an empty value. For each position it copies
 * non-empty source values, clears values where neither bed knits, fills an empty color from the
 * other bed, and records every written key in the ikeNeedleDataUsed tables. In a full copy, each
 * destination buffer is opened for direct writing, closed with a flag telling whether it changed,
 * and set back into the destination row.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary> Utilities, Erstellen von KeInsert </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Kopiert die Maschendaten von einem Zeilenblock in einen anderen.
        /// Wenn überfüllte Zeilen in eine normale Zeile eingefügt werden oder umgekehrt
        /// werden Maschen verschoben, oder fehlende Maschen durch die Nachbarmaschen ersetzt.
        /// </summary>
        /// <param name="srcStateData">
        /// Quell-StateManager
        /// </param>
        /// <param name="destStateData">
        /// Ziel-StateManager
        /// </param>
        /// <param name="iSrcRowDat">
        /// Quell-Zeilendaten
        /// </param>
        /// <param name="iDestRowDat">
        /// Ziel-Zeilendaten
        /// </param>
        /// <param name="nPosFrom">
        /// Kopierstartposition in der Quellzeile
        /// </param>
        /// <param name="nPosTo">
        /// Kopierstartpostion in der Zielzeile
        /// </param>
        /// <param name="nLen">
        /// Anzahl der Maschen für das Kopieren
        /// </param>
        /// <param name="nMdtModNr">
        /// MDT-Nr.
        /// </param>
        /// <param name="paubColor">
        /// abweichende Farben
        /// </param>
        /// <param name="pbEnablePosition">
        /// maschengenaue Kopierfreigabe
        /// </param>
        /// <param name="nNAShiftRear">
        /// rückseitige Nadel-Schiebung
        /// </param>
        /// <param name="nNAShiftFront">
        /// vorderseitige Nadel-Schiebung
        /// </param>
        /// <param name="isOnlyGetColorAndMlData">
        /// nur ColorIndex- und ML-Daten sichern
        /// </param>
        private bool GetRowDataAndCopyRowData(IStateDataBase srcStateData, IStateDataBase destStateData, IRowData iSrcRowDat, IRowData iDestRowDat, int nPosFrom, int nPosTo, int nLen, int nMdtModNr, Key16[][] paubColor, bool isOnlyGetColorAndMlData, int nCount = 1, int nOffsetMultipleInsert = 0, bool[][] pbEnablePosition = null, int nNAShiftRear = 0, int nNAShiftFront = 0, int nCeckTransferShiftDiff = 0)
        {
            int n, m; // Schleifenvariablen

            // Anzahl Maschen
            int nSourceCount = srcStateData.NrOfNeedles;
            // nDestCount bounds every destination index below, while nSourceCount only limits how
            // far the source window reaches from nPosFrom.
            int nDestCount = destStateData.NrOfNeedles;

            // Prüfung auf gültigkeit der Anfangswerte
            if (iSrcRowDat == null || iDestRowDat == null)
                return false;

            // Offset-Wert
            int offsetGEQ = 0;

            // A negative start is clamped to 0 and its magnitude is kept in offsetGEQ, which later
            // skips that many source positions in the first pass only. Example: nPosTo = -3 and
            // nPosFrom = 10 give lnPosTo = 0 and offsetGEQ = 3, so copying starts at source 13
            // into destination 0.
            int lnPosTo = nPosTo;
            if (lnPosTo < 0)
            {
                offsetGEQ -= lnPosTo;
                lnPosTo = 0;
            }

            // Kopierbreite
            int lenFrom = Math.Min(nLen, nSourceCount - nPosFrom);
            // The destination width covers all nCount copies with nOffsetMultipleInsert positions
            // between them, cut at the row end. Example: nLen = 4, nCount = 3 and offset 2 give 4
            // + 6 * 2 = 16; with nDestCount = 100 and nPosTo = 90 this becomes 10. The unclamped
            // nPosTo is used here, and imax is cut again further down.
            int lenTo = Math.Min(nLen + (nLen + nOffsetMultipleInsert) * (nCount - 1), nDestCount - nPosTo);
            int nOffset = nOffsetMultipleInsert;

            // nMdtModNr as a key selects the pusModulNrAnfang entries that decide isNANoCopy, and
            // it is the KeKey value written into the destination.
            KeKey16 ikeKeyWord = new KeKey16() { Key = (ushort)nMdtModNr };
            bool isNANoCopy = false; // GNA/Lochenfolge
            // isNANoCopy is true when the pusModulNrAnfang entry for either the unflagged key or
            // the key itself is non-empty; a key beyond the table leaves it false. When false, the
            // rear destination window is shifted by nNAShiftRear; when true, the shift is applied
            // to the saved rear colors instead.
            if (ikeKeyWord.Key < pusModulNrAnfang.Length)
                isNANoCopy = Key16.Empty.Key != pusModulNrAnfang[(int)ikeKeyWord.UnFlaggedKey.Key].Key || Key16.Empty.Key != pusModulNrAnfang[(int)ikeKeyWord.Key].Key;

            // These two flags form the return value; they start false and are only set after the
            // copy loop.
            bool isNeedleDataUsed = false;
            bool isRearNeedleDataUsed = false;

            // If there is nothing to copy, or the start lies beyond the source row, the call ends
            // with false before any buffer is opened.
            if (lenFrom <= 0 || lenTo <= 0)
                return false;

            // iFrom and imax describe the front destination window, iTo and imaxRear the rear one;
            // they start equal and differ only through the rear shift.
            int iFrom = lnPosTo;
            int iTo = lnPosTo;
            int imax = lenTo;
            int imaxRear = lenTo;

            if (!isNANoCopy)
            {
                // A rear shift that moves the start below 0 shortens the rear window by the
                // overhang. Example: nNAShiftRear = -2 with lnPosTo = 0 gives iTo = 0 and imaxRear
                // = lenTo - 2.
                iTo += nNAShiftRear;
                if (iTo < 0)
                {
                    imaxRear += iTo;
                    iTo = 0;
                }
            }

            // A window that starts past the destination row fails before any buffer is opened.
            if (iFrom >= nDestCount || iTo >= nDestCount)
                return false;

            // Each window is cut at the row end. Example: iFrom = 95, imax = 10 and nDestCount =
            // 100 leave imax = 5.
            if (iFrom + imax > nDestCount)
                imax -= iFrom + imax - nDestCount;

            if (iTo + imaxRear > nDestCount)
                imaxRear -= iTo + imaxRear - nDestCount;

            // The destination color, stitch-length and system-modification buffers are opened here
            // because the snapshot below reads them; in a full copy the matching CloseDirectData
            // calls follow the copy loop.
            INeedleDataColorIndexFrontRw storeColorFront = iDestRowDat.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            INeedleDataColorIndexRearRw storeColorRear = iDestRowDat.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            Key16[] aubColorRowStoreFront = storeColorFront.OpenDirectData();
            Key16[] aubColorRowStoreRear = storeColorRear.OpenDirectData();

            Key16[] arstichLengthLamelleIndexFront;
            // Source buffers are read through TryGetInternalBuffer and indexed by the source
            // position m, while destination arrays are indexed by the front or rear destination
            // cursor.
            iSrcRowDat.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out arstichLengthLamelleIndexFront);
            INeedleDataStitchLengthIndexFrontRw storeSttichlengthIndexFront = iDestRowDat.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            Key16[] arstitchLengthLamelleIndexFront = storeSttichlengthIndexFront.OpenDirectData();

            Key16[] arstichLengthLamelleIndexRear;
            iSrcRowDat.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out arstichLengthLamelleIndexRear);
            INeedleDataStitchLengthIndexRearRw storeSttichlengthIndexRear = iDestRowDat.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
            Key16[] arstitchLengthLamelleIndexRear = storeSttichlengthIndexRear.OpenDirectData();

            SystemModificationKind[] asySysModFront;
            iSrcRowDat.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out asySysModFront);
            INeedleDataSystemModificationFrontRw storeSysModFront = iDestRowDat.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
            SystemModificationKind[] arsystemModificationFront = storeSysModFront.OpenDirectData();

            SystemModificationKind[] asysModificationRear;
            iSrcRowDat.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out asysModificationRear);
            INeedleDataSystemModificationRearRw storeSysModRear = iDestRowDat.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
            SystemModificationKind[] arsystemModificationRear = storeSysModRear.OpenDirectData();

            // Slot indices into the two-row save buffers: slot 0 (iarrIndexSrc) holds front values
            // and slot 1 (iarrIndexDest) holds rear values.
            int iarrIndexSrc = 0;
            int iarrIndexDest = 1;

            // Passed-in colors replace the color snapshot, but the stitch-length and
            // system-modification fallbacks still read aMLSave and aNotSunkenSave as an earlier
            // call left them.
            Key16[][] arrColorSave = paubColor;
            if (paubColor == null)
            {
                #region Prüfung ändern und speichern ColorIndexFront und Rear

                // Only the two color save slots are reset over the full row width; the
                // stitch-length and system-modification saves are overwritten just for the copied
                // window.
                Array.Copy(aEmptyArray[iarrIndexSrc], 0, aColorSave[iarrIndexSrc], 0, nDestCount);
                Array.Copy(aEmptyArray[iarrIndexDest], 0, aColorSave[iarrIndexDest], 0, nDestCount);

                // The snapshot is taken from the clipped destination windows, so index 0 of each
                // slot matches iFrom or iTo.
                Array.Copy(aubColorRowStoreFront, iFrom, aColorSave[iarrIndexSrc], 0, imax);
                Array.Copy(aubColorRowStoreRear, iTo, aColorSave[iarrIndexDest], 0, imaxRear);

                Array.Copy(arstitchLengthLamelleIndexFront, iFrom, aMLSave[iarrIndexSrc], 0, imax);
                Array.Copy(arstitchLengthLamelleIndexRear, iTo, aMLSave[iarrIndexDest], 0, imaxRear);

                Array.Copy(arsystemModificationFront, iFrom, aNotSunkenSave[iarrIndexSrc], 0, imax);
                Array.Copy(arsystemModificationRear, iTo, aNotSunkenSave[iarrIndexDest], 0, imaxRear);

                // Front and rear saved colors are made to agree. A non-zero front color is copied
                // to the rear slot; otherwise the front slot takes the rear color. Example: front
                // [3, 0] and rear [5, 7] become [3, 7] in both slots.
                for (m = 0; m < imax; m++)
                {
                    if (aColorSave[iarrIndexSrc][m].Key != 0)
                        aColorSave[iarrIndexDest][m] = aColorSave[iarrIndexSrc][m];
                    else
                        aColorSave[iarrIndexSrc][m] = aColorSave[iarrIndexDest][m];
                }
                // With isNANoCopy the rear window was not shifted, so the saved rear colors are
                // moved by nNAShiftRear instead; targets outside 0 to nDestCount - 1 are dropped.
                if (isNANoCopy && nNAShiftRear != 0)
                {
                    for (m = 0; m < imax; m++)
                    {
                        if (m + nNAShiftRear >= 0 && m + nNAShiftRear < nDestCount)
                            aColorSave[iarrIndexDest][m + nNAShiftRear] = aColorSave[iarrIndexSrc][m];
                    }
                }
                arrColorSave = aColorSave;

                #endregion
            }

            // In snapshot-only mode the save buffers are filled and true is returned before
            // anything in the destination row is written.
            if (isOnlyGetColorAndMlData)
                return true;

            // There is one flag per destination buffer, raised when that buffer receives a
            // different value; when the buffer is closed, each flag is combined with isChanged or
            // isRearChanged.
            bool isChanged = false;
            bool isRearChanged = false;

            bool isColorChanged = false;
            bool isRearColorChanged = false;

            bool isNAChanged = false;
            bool isRearModification = false;

            bool isStichLength = false;
            bool isSystemModFront = false;
            bool isSourceNeedleChanged = false;
            bool isStitch2 = false;
            bool isStitch2Rear = false;
            bool isSystemModRear = false;
            bool isStichLengthRear = false;

            bool isAll;
            // isAll marks a changed source-row buffer, and isAll1 marks that a KE position was
            // written, which covers the KeKey, KeOffsetX and KeOffsetY buffers.
            bool isAll1 = isAll = false;

            // Source needle and source row are read and written only in the destination row.
            INeedleDataSourceNeedleRw storeSourceNe = iDestRowDat.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
            INeedleDataSourceRowRw storeSourceRow = iDestRowDat.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
            ushort[] wstrsrcneedle = storeSourceNe.OpenDirectData();
            UInt32[] wstrsrcrow = storeSourceRow.OpenDirectData();

            NeedleActionId[] anainFront;
            iSrcRowDat.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out anainFront);
            // Needle actions are read from the source and opened for writing in the destination;
            // these, like the second stitch lengths, are opened only for a full copy.
            INeedleDataNeedleActionFrontRw storeNAFront = iDestRowDat.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            NeedleActionId[] ainFront = storeNAFront.OpenDirectData();

            NeedleActionId[] anainRear;
            iSrcRowDat.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out anainRear);
            INeedleDataNeedleActionRearRw storeNARear = iDestRowDat.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            NeedleActionId[] ainRear = storeNARear.OpenDirectData();

            StitchLengthSecondKind[] anstitch2Front;
            iSrcRowDat.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).TryGetInternalBuffer(out anstitch2Front);

            INeedleDataStitchLengthSecondFrontRw storeStitchLSecFront = iDestRowDat.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
            StitchLengthSecondKind[] istitch2Front = storeStitchLSecFront.OpenDirectData();

            StitchLengthSecondKind[] anstitch2Rear;
            iSrcRowDat.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).TryGetInternalBuffer(out anstitch2Rear);

            INeedleDataStitchLengthSecondRearRw storeStitchLSecRear = iDestRowDat.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
            StitchLengthSecondKind[] istitch2Rear = storeStitchLSecRear.OpenDirectData();

            KeKey16[] aubKeKeyFront;
            iSrcRowDat.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out aubKeKeyFront);
            // ToArray gives a private copy, so the overwrite below does not alter the source row's
            // KeKey buffer.
            KeKey16[] ubKeKeyFront = aubKeKeyFront.ToArray();
            int subKeKeyFront = ubKeKeyFront.Length;

            // bei KE-Einfügung, wird der Empty-Wert als KE-Vorlage geschrieben
            // aber man will überall dort, wo KE-Maschen liegen,
            // die erste KE-Variante haben. Damit verbessert sich die Erfolgsrate
            // beim KE-Wizard-Araneus
            if (ikeKeyWord.Key != 0)
            {
                // With a non-zero key, every copied position passes the KE test further down and
                // receives this key together with its source offsets.
                for (int ike = 0; ike < subKeKeyFront; ike++)
                    ubKeKeyFront[ike] = ikeKeyWord;
            }

            // KeKey and its X/Y offsets are written only at KE positions.
            INeedleDataKeKeyRw storeKeKey = iDestRowDat.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            KeKey16[] ubKeKey = storeKeKey.OpenDirectData();

            ushort[] aubKeOffsetXFront;
            iSrcRowDat.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out aubKeOffsetXFront);
            INeedleDataKeOffsetXRw storeKeOffsetX = iDestRowDat.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            ushort[] awXOffset = storeKeOffsetX.OpenDirectData();

            ushort[] aubKeOffsetYFront;
            iSrcRowDat.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out aubKeOffsetYFront);
            INeedleDataKeOffsetYRw storeKeOffsetY = iDestRowDat.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            ushort[] awYOffset = storeKeOffsetY.OpenDirectData();

            // These are the destination cursors for front and rear; they advance together for each
            // processed position and start apart only by the rear shift.
            int aubKeKeyFrontIndex = iFrom;
            int aubKeKeyRearIndex = iTo;

            // These cursors index the save buffers (or paubColor). They advance in step with the
            // destination cursors and start at offsetGEQ in the first pass.
            int isrcinf = 0;
            int isrcrear = 0;

            int aIndei = offsetGEQ;

            isrcinf += aIndei;
            isrcrear += aIndei;

            // The source row index picks the row of pbEnablePosition used as the copy mask, and
            // mask columns are positions relative to nPosFrom.
            int ipos = iSrcRowDat.RowIndex;
            int maxPositions = 0;
            if (pbEnablePosition != null)
            {
                // maxPositions is the length of the longest mask row; positions at or beyond it
                // are always copied.
                maxPositions = pbEnablePosition.Max(r => r.Length);

                if (aEnablePositions == null || maxPositions > aEnablePositions.Length)
                    aEnablePositions = new bool[maxPositions];

                // The whole buffer is reset, including entries beyond maxPositions left over from
                // a longer earlier mask.
                for (int it = 0; it < aEnablePositions.Length; it++)
                    aEnablePositions[it] = false;

                // Every row of the mask contributes to the union of positions enabled in any
                // row. The buffer only grows and is cleared before each use.
                for (int ikel = 0; ikel < pbEnablePosition.Length; ikel++)
                    for (int jkel = 0; jkel < pbEnablePosition[ikel].Length; jkel++)
                        if (pbEnablePosition[ikel][jkel])
                            aEnablePositions[jkel] = true;
            }

            // Each pass copies the source window once, and afterwards the cursors jump by nOffset.
            // Example: nPosFrom = 10, lenFrom = 4, nCount = 2, nOffset = 2 and iFrom = 0 write
            // source 10 to 13 into destination 0 to 3, then again into 6 to 9.
            for (n = 0; n < nCount; n++)
            {
                for (m = nPosFrom + aIndei; m < nPosFrom + lenFrom; m++)
                {
                    // At a masked-out position nothing is copied. If neither bed knits there and
                    // the position is enabled in some other mask row, the front and rear colors
                    // are cleared; the rear color is touched only when that front condition held.
                    if (pbEnablePosition != null && (0 <= m - nPosFrom && m - nPosFrom < maxPositions && !pbEnablePosition[ipos][m - nPosFrom]))
                    {
                        bool isNoChange = false;

                        // The inner test belongs to this if, so isNoChange needs both a
                        // non-knitting position and a set union bit.
                        if (!ainFront[aubKeKeyFrontIndex].IsKnitting() && !ainRear[aubKeKeyRearIndex].IsKnitting())
                            if (aEnablePositions[m - nPosFrom])
                            {
                                isNoChange = true;

                                if (aubColorRowStoreFront[aubKeKeyFrontIndex].Key != 0)
                                {
                                    ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreFront[aubKeKeyFrontIndex].Key);
                                    // Clearing frees the color's usage entry by resetting
                                    // ColorFrontRearw at that key to 0; CheckTableKeySize is
                                    // called with the key before each such access.
                                    ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key = 0;
                                    aubColorRowStoreFront[aubKeKeyFrontIndex] = (Key16)0;
                                    isColorChanged = true;
                                }
                            }
                        if (isNoChange && aubColorRowStoreRear[aubKeKeyRearIndex].Key != 0)
                        {
                            ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreRear[aubKeKeyRearIndex].Key);
                            ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key = 0;
                            aubColorRowStoreRear[aubKeKeyRearIndex] = (Key16)0;
                            isRearColorChanged = true;
                        }

                        // Skipped positions still advance both the destination and save cursors,
                        // keeping the window aligned with the source.
                        aubKeKeyFrontIndex++;
                        isrcinf++;

                        aubKeKeyRearIndex++;
                        isrcrear++;

                        // The pass ends as soon as either destination cursor reaches the row end;
                        // it continues only while both are inside.
                        if (aubKeKeyFrontIndex >= nDestCount)
                            break;
                        if (aubKeKeyRearIndex < nDestCount)
                            continue;
                        break;
                    }
                    // The same bound applies to copied positions, because the rear cursor can run
                    // ahead of the front one by the rear shift.
                    if (aubKeKeyFrontIndex >= nDestCount || aubKeKeyRearIndex >= nDestCount)
                        break;
                    if (true /* other version: NeedleActionId.AUS != anainFront[m] */)
                    {
                        // isChanged is raised by the first unmasked position and gates all front
                        // buffer commits at the end.
                        isChanged = true;
                        if (ainFront[aubKeKeyFrontIndex] != anainFront[m])
                        {
                            #region NeedleAction vorne

                            // The needle action is copied first, so the IsKnitting tests on the
                            // destination below see the new action.
                            ainFront[aubKeKeyFrontIndex] = anainFront[m];
                            isNAChanged = true;

                            #endregion
                        }

                        if (arrColorSave != null)
                        {
                            #region Farbindex

                            // With a ColorCount of 1 or more, the saved or passed front color is
                            // always taken; otherwise it is taken only where the destination front
                            // knits. A newly written key whose usage entry is 0 sets that entry to
                            // the key itself; for example, color 5 sets ColorFrontRearw[5] to 5.
                            if (1 <= ColorCount)
                            {
                                if (aubColorRowStoreFront[aubKeKeyFrontIndex].Key != arrColorSave[iarrIndexSrc][isrcinf].Key)
                                {
                                    aubColorRowStoreFront[aubKeKeyFrontIndex] = arrColorSave[iarrIndexSrc][isrcinf];
                                    isColorChanged = true;
                                    ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreFront[aubKeKeyFrontIndex].Key);
                                    if (ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key == 0)
                                        ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key = aubColorRowStoreFront[aubKeKeyFrontIndex].Key;
                                }
                            }
                            else if (ainFront[aubKeKeyFrontIndex].IsKnitting())
                                if (aubColorRowStoreFront[aubKeKeyFrontIndex].Key != arrColorSave[iarrIndexSrc][isrcinf].Key)
                                {
                                    aubColorRowStoreFront[aubKeKeyFrontIndex] = arrColorSave[iarrIndexSrc][isrcinf];
                                    isColorChanged = true;
                                    ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreFront[aubKeKeyFrontIndex].Key);
                                    if (ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key == 0)
                                        ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key = aubColorRowStoreFront[aubKeKeyFrontIndex].Key;
                                }
                            #endregion
                        }

                        // A knitting front needle left without a color is handed to
                        // SearchNearestColor, together with the front color array, to be filled.
                        if (aubColorRowStoreFront[aubKeKeyFrontIndex].Key == 0 && ainFront[aubKeKeyFrontIndex].IsKnitting())
                        {
                            SearchNearestColor(aubKeKeyFrontIndex, aubColorRowStoreFront);
                            isColorChanged = true;
                        }
                    }
                    if (false /* other version: NeedleActionId.UEBER == ainFront[aubKeKeyFrontIndex] */ || false /* other version: NeedleActionId.UEBER_AUS == ainFront[aubKeKeyFrontIndex] */)
                    {
                        bSplitGNAFlottung = true;
                    }
                    #region stitchLengthIndexFront
                    // A non-empty source stitch length always wins. Otherwise, unless isNoCopyML
                    // is set, an empty stitch length on a knitting destination is restored from
                    // the snapshot. Example: source empty, destination empty and knitting, and
                    // aMLSave[0][isrcinf] = 7 give 7, and StichLengthFrontRearw[7] is marked.
                    if (defaultData.EmptyStitchLengthIndexFrontValue.Key != arstichLengthLamelleIndexFront[m].Key)
                    {
                        if (arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key != arstichLengthLamelleIndexFront[m].Key)
                        {
                            arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex] = arstichLengthLamelleIndexFront[m];
                            isStichLength = true;
                            ikeNeedleDataUsed.CheckTableKeySize(arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key);
                            if (ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key].Key == 0)
                                ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key].Key = arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key;
                        }
                    }
                    else if (defaultData.EmptyStitchLengthIndexFrontValue.Key == arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key && !isNoCopyML && ainFront[aubKeKeyFrontIndex].IsKnitting() && arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key != aMLSave[iarrIndexSrc][isrcinf].Key)
                    {
                        // This restore reads slot 0 of aMLSave at isrcinf; when paubColor was
                        // passed, it holds whatever an earlier snapshot stored.
                        arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex] = aMLSave[iarrIndexSrc][isrcinf];
                        isStichLength = true;
                        ikeNeedleDataUsed.CheckTableKeySize(arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key);
                        if (ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key].Key == 0)
                            ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key].Key = arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key;
                    }
                    #endregion

                    #region SystemModificationKindFront

                    // The system modification follows the same rule, with isNoCopySunken blocking
                    // the restore from aNotSunkenSave; no usage table is kept for it.
                    if(defaultData.EmptySystemModificationFrontValue != asySysModFront[m])
                    {
                        if (arsystemModificationFront[aubKeKeyFrontIndex] != asySysModFront[m])
                        {
                            arsystemModificationFront[aubKeKeyFrontIndex] = asySysModFront[m];
                            isSystemModFront = true;
                        }
                    }
                    else if (defaultData.EmptySystemModificationFrontValue == arsystemModificationFront[aubKeKeyFrontIndex] && !isNoCopySunken && ainFront[aubKeKeyFrontIndex].IsKnitting() && arsystemModificationFront[aubKeKeyFrontIndex] != aNotSunkenSave[iarrIndexSrc][isrcinf])
                    {
                        arsystemModificationFront[aubKeKeyFrontIndex] = aNotSunkenSave[iarrIndexSrc][isrcinf];
                        isSystemModFront = true;
                    }

                    #endregion

                    #region StichFront
                    // The second stitch length is copied only from non-empty source values, with
                    // no snapshot fallback, and its usage key is the byte value.
                    if (defaultData.EmptyStitchLengthSecondFrontValue != anstitch2Front[m])
                    {
                        if (istitch2Front[aubKeKeyFrontIndex] != anstitch2Front[m])
                        {
                            istitch2Front[aubKeKeyFrontIndex] = anstitch2Front[m];
                            isStitch2 = true;
                            ikeNeedleDataUsed.CheckTableKeySize((byte)istitch2Front[aubKeKeyFrontIndex]);
                            if (ikeNeedleDataUsed.StichSecondFrontRearw[(int)(byte)istitch2Front[aubKeKeyFrontIndex]].Key == 0)
                                ikeNeedleDataUsed.StichSecondFrontRearw[(int)(byte)istitch2Front[aubKeKeyFrontIndex]].Key = (byte)istitch2Front[aubKeKeyFrontIndex];
                        }

                    }
                    #endregion

                    // At a KE position in the copied source keys, the destination gets ikeKeyWord
                    // rather than the source key, plus the source X/Y offsets.
                    if (true /* other version: NeedleActionId.AUS != anainFront[m] */ && ubKeKeyFront[m].Key != 0)
                    {
                        // Masche unterstützt KeKey-Companys
                        ubKeKey[aubKeKeyFrontIndex] = ikeKeyWord;
                        awXOffset[aubKeKeyFrontIndex] = aubKeOffsetXFront[m];
                        awYOffset[aubKeKeyFrontIndex] = aubKeOffsetYFront[m];
                        isAll1 = true;

                        // Masche benutzt KeKey-Companys -> aber nun werden nur noch normale Silhouettenmaschen gewünscht
                        if (false /* other version: NeedleActionId.NADEL == ainFront[aubKeKeyFrontIndex] */ && true /* other version: NeedleActionId.NADEL != anainFront[m] */)
                        {
                            ubKeKey[aubKeKeyFrontIndex] = KeKey16.Empty;
                            awXOffset[aubKeKeyFrontIndex] = 0;
                            awYOffset[aubKeKeyFrontIndex] = 0;
                        }

                    }

                    // Rückseite

                    if (true /* other version: NeedleActionId.AUS != anainRear[m] */)
                    {
                        // The rear copy mirrors the front but reads slot 1 of the saved colors
                        // through isrcrear and commits under isRearChanged.
                        isRearChanged = true;

                        if (ainRear[aubKeKeyRearIndex] != anainRear[m])
                        {
                            // isRearModification flags the rear needle action change, which feeds
                            // the return value.
                            ainRear[aubKeKeyRearIndex] = anainRear[m];
                            isRearModification = true;
                        }

                        if (arrColorSave != null)
                        {
                            // Rear colors from the save are always taken only when ColorCount
                            // exceeds 1; otherwise they are taken only where the destination rear
                            // knits.
                            if (1 < ColorCount)
                            {
                                if (aubColorRowStoreRear[aubKeKeyRearIndex].Key != arrColorSave[iarrIndexDest][isrcrear].Key)
                                {
                                    aubColorRowStoreRear[aubKeKeyRearIndex] = arrColorSave[iarrIndexDest][isrcrear];
                                    isRearColorChanged = true;
                                    ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreRear[aubKeKeyRearIndex].Key);
                                    if (ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key == 0)
                                        ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key = aubColorRowStoreRear[aubKeKeyRearIndex].Key;
                                }
                            }
                            else if (ainRear[aubKeKeyRearIndex].IsKnitting())
                                if (aubColorRowStoreRear[aubKeKeyRearIndex].Key != arrColorSave[iarrIndexDest][isrcrear].Key)
                                {
                                    aubColorRowStoreRear[aubKeKeyRearIndex] = arrColorSave[iarrIndexDest][isrcrear];
                                    isRearColorChanged = true;
                                    ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreRear[aubKeKeyRearIndex].Key);
                                    if (ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key == 0)
                                        ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key = aubColorRowStoreRear[aubKeKeyRearIndex].Key;
                                }
                        }

                        // A knitting rear needle without a color is handed to SearchNearestColor
                        // together with the rear color array.
                        if (aubColorRowStoreRear[aubKeKeyRearIndex].Key == 0 && ainRear[aubKeKeyRearIndex].IsKnitting())
                        {
                            SearchNearestColor(aubKeKeyRearIndex, aubColorRowStoreRear);
                            isRearColorChanged = true;
                        }
                    }

                    #region NA-Shift prüfen

                    if (!isNANoCopy)
                    {
                        if (isNAChanged && nCeckTransferShiftDiff != 0)
                        {
                            if (true /* other version: NeedleActionId.TRANSFERFELD != ainFront[aubKeKeyFrontIndex] */ && true /* other version: NeedleActionId.NADEL != ainFront[aubKeKeyFrontIndex] */)
                                if (0 <= aubKeKeyRearIndex + nCeckTransferShiftDiff && aubKeKeyRearIndex + nCeckTransferShiftDiff < ainRear.Length)
                                    if (false /* other version: NeedleActionId.TRANSFERFELD == ainRear[aubKeKeyRearIndex + nCeckTransferShiftDiff] */)
                                    {
                                        { /* other version: ainRear[aubKeKeyRearIndex + nCeckTransferShiftDiff] = NeedleActionId.NADEL; */ }

                                        if (false /* other version: NeedleActionId.TRANSFERFELD == ainFront[aubKeKeyRearIndex + nCeckTransferShiftDiff] */)
                                            { /* other version: ainFront[aubKeKeyRearIndex + nCeckTransferShiftDiff] = NeedleActionId.NADEL; */ }

                                        isRearModification = true;

                                        if (destStateData.DefaultNeedleData.DefaultSourceNeedleValue == wstrsrcneedle[aubKeKeyRearIndex + nCeckTransferShiftDiff])
                                        {
                                            wstrsrcneedle[aubKeKeyRearIndex + nCeckTransferShiftDiff] = wstrsrcneedle[aubKeKeyFrontIndex];
                                            isSourceNeedleChanged = true;
                                        }
                                        if (destStateData.DefaultNeedleData.DefaultSourceRowValue == wstrsrcrow[aubKeKeyRearIndex + nCeckTransferShiftDiff])
                                        {
                                            wstrsrcrow[aubKeKeyRearIndex + nCeckTransferShiftDiff] = wstrsrcrow[aubKeKeyFrontIndex];
                                            isAll = true;
                                        }

                                    }
                        }
                        if (isRearModification && nCeckTransferShiftDiff != 0)
                        {
                            if (true /* other version: NeedleActionId.TRANSFERFELD != ainRear[aubKeKeyRearIndex] */ && true /* other version: NeedleActionId.NADEL != ainRear[aubKeKeyRearIndex] */)
                                if (0 <= aubKeKeyFrontIndex - nCeckTransferShiftDiff && aubKeKeyFrontIndex - nCeckTransferShiftDiff < ainFront.Length)
                                    if (false /* other version: NeedleActionId.TRANSFERFELD == ainFront[aubKeKeyFrontIndex - nCeckTransferShiftDiff] */)
                                    {
                                        { /* other version: ainFront[aubKeKeyFrontIndex - nCeckTransferShiftDiff] = NeedleActionId.NADEL; */ }
                                        if (false /* other version: NeedleActionId.TRANSFERFELD == ainRear[aubKeKeyFrontIndex - nCeckTransferShiftDiff] */)
                                            { /* other version: ainRear[aubKeKeyFrontIndex - nCeckTransferShiftDiff] = NeedleActionId.NADEL; */ }

                                        isNAChanged = true;
                                        if (destStateData.DefaultNeedleData.DefaultSourceNeedleValue == wstrsrcneedle[aubKeKeyFrontIndex - nCeckTransferShiftDiff])
                                        {
                                            wstrsrcneedle[aubKeKeyFrontIndex - nCeckTransferShiftDiff] = wstrsrcneedle[aubKeKeyRearIndex];
                                            isSourceNeedleChanged = true;
                                        }
                                        if (destStateData.DefaultNeedleData.DefaultSourceRowValue == wstrsrcrow[aubKeKeyFrontIndex - nCeckTransferShiftDiff])
                                        {
                                            wstrsrcrow[aubKeKeyFrontIndex - nCeckTransferShiftDiff] = wstrsrcrow[aubKeKeyRearIndex];
                                            isAll = true;
                                        }
                                    }
                        }
                    }
                    else
                    {
                        if (isNAChanged && nCeckTransferShiftDiff != 0)
                        {
                            if (ainFront[aubKeKeyFrontIndex].IsDeliver() || ainFront[aubKeKeyFrontIndex].IsReceive())
                                if (0 <= aubKeKeyRearIndex + nCeckTransferShiftDiff && aubKeKeyRearIndex + nCeckTransferShiftDiff < ainRear.Length)
                                    if (ainRear[aubKeKeyRearIndex + nCeckTransferShiftDiff].IsOutsideForm())
                                        { /* other version: ainFront[aubKeKeyFrontIndex] = NeedleActionId.MITTENABGABEN; */ }
                        }
                        if (isRearModification && nCeckTransferShiftDiff != 0)
                        {
                            if (ainRear[aubKeKeyRearIndex].IsDeliver() || ainRear[aubKeKeyRearIndex].IsReceive())
                                if (0 <= aubKeKeyFrontIndex - nCeckTransferShiftDiff && aubKeKeyFrontIndex - nCeckTransferShiftDiff < ainFront.Length)
                                    if (ainFront[aubKeKeyFrontIndex - nCeckTransferShiftDiff].IsOutsideForm())
                                        { /* other version: ainRear[aubKeKeyRearIndex] = NeedleActionId.MITTENABGABEN; */ }
                        }
                    }
                    #endregion

                    // prüfen, ob Außenform/Strickform-Maschen kopiert wurden
                    bool isAusenformCopyToRearAndColorFrontRemove = false;
                    // Where neither bed knits after the copy, the front and then the rear color,
                    // stitch length and system modification are cleared. Color and stitch length
                    // become Key16.Empty with their usage entries reset to 0, and any non-zero
                    // system modification becomes NotSunken.
                    if (!ainFront[aubKeKeyFrontIndex].IsKnitting() && !ainRear[aubKeKeyRearIndex].IsKnitting())
                    {
                        isAusenformCopyToRearAndColorFrontRemove = true;

                        if(Key16.Empty.Key != aubColorRowStoreFront[aubKeKeyFrontIndex].Key)
                        {
                            ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreFront[aubKeKeyFrontIndex].Key);
                            ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key = 0;
                            aubColorRowStoreFront[aubKeKeyFrontIndex] = Key16.Empty;
                            isColorChanged = true;
                        }
                        if (Key16.Empty.Key != arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key)
                        {
                            ikeNeedleDataUsed.CheckTableKeySize(arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key);
                            ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex].Key].Key = 0;
                            arstitchLengthLamelleIndexFront[aubKeKeyFrontIndex] = Key16.Empty;
                            isStichLength = true;
                        }
                        if ((byte)arsystemModificationFront[aubKeKeyFrontIndex] != 0)
                        {
                            arsystemModificationFront[aubKeKeyFrontIndex] = SystemModificationKind.NotSunken;
                            isSystemModFront = true;
                        }
                    }

                    if (isAusenformCopyToRearAndColorFrontRemove)
                    {
                        // Rear clearing runs only when the non-knitting test above held.
                        if (Key16.Empty.Key != aubColorRowStoreRear[aubKeKeyRearIndex].Key)
                        {
                            ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreRear[aubKeKeyRearIndex].Key);
                            ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key = 0;
                            aubColorRowStoreRear[aubKeKeyRearIndex] = Key16.Empty;
                            isRearColorChanged = true;
                        }
                        if (Key16.Empty.Key != arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key)
                        {
                            ikeNeedleDataUsed.CheckTableKeySize(arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key);
                            ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key].Key = 0;
                            arstitchLengthLamelleIndexRear[aubKeKeyRearIndex] = Key16.Empty;
                            isStichLengthRear = true;
                        }
                        if ((byte)arsystemModificationRear[aubKeKeyRearIndex] != 0)
                        {
                            arsystemModificationRear[aubKeKeyRearIndex] = SystemModificationKind.NotSunken;
                            isSystemModRear = true;
                        }
                    }
                    else if (Key16.Empty.Key == aubColorRowStoreFront[aubKeKeyFrontIndex].Key)
                    {
                        aubColorRowStoreFront[aubKeKeyFrontIndex] = aubColorRowStoreRear[aubKeKeyRearIndex];
                        isColorChanged = true;
                        ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreFront[aubKeKeyFrontIndex].Key);
                        if (ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key == 0)
                            ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreFront[aubKeKeyFrontIndex].Key].Key = aubColorRowStoreFront[aubKeKeyFrontIndex].Key;
                    }
                    else if (Key16.Empty.Key == aubColorRowStoreRear[aubKeKeyRearIndex].Key)
                    {
                        // When the front color is set and the rear is empty, the rear takes the
                        // front color.
                        aubColorRowStoreRear[aubKeKeyRearIndex] = aubColorRowStoreFront[aubKeKeyFrontIndex];
                        isRearColorChanged = true;
                        ikeNeedleDataUsed.CheckTableKeySize(aubColorRowStoreRear[aubKeKeyRearIndex].Key);
                        if (ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key == 0)
                            ikeNeedleDataUsed.ColorFrontRearw[(int)aubColorRowStoreRear[aubKeKeyRearIndex].Key].Key = aubColorRowStoreRear[aubKeKeyRearIndex].Key;
                    }
                    #region Rear
                    if (false /* other version: NeedleActionId.UEBER == ainRear[aubKeKeyRearIndex] */ || false /* other version: NeedleActionId.UEBER_AUS == ainRear[aubKeKeyRearIndex] */)
                    {
                        bSplitGNAFlottung = true;
                    }
                    // Rear stitch length, system modification and second stitch length follow the
                    // front rules. They run after the clearing above, so a non-empty source value
                    // is still written at a position that was just cleared.
                    if (defaultData.EmptyStitchLengthIndexRearValue.Key != arstichLengthLamelleIndexRear[m].Key)
                    {
                        if (arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key != arstichLengthLamelleIndexRear[m].Key)
                        {
                            arstitchLengthLamelleIndexRear[aubKeKeyRearIndex] = arstichLengthLamelleIndexRear[m];
                            isStichLengthRear = true;
                            ikeNeedleDataUsed.CheckTableKeySize(arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key);
                            if (ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key].Key == 0)
                                ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key].Key = arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key;
                        }
                    }
                    else if (defaultData.EmptyStitchLengthIndexRearValue.Key == arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key && !isNoCopyML && ainRear[aubKeKeyRearIndex].IsKnitting() && arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key != aMLSave[iarrIndexDest][isrcrear].Key)
                    {
                        // The restore reads slot 1 of aMLSave at isrcrear.
                        arstitchLengthLamelleIndexRear[aubKeKeyRearIndex] = aMLSave[iarrIndexDest][isrcrear];
                        isStichLengthRear = true;
                        ikeNeedleDataUsed.CheckTableKeySize(arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key);
                        if (ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key].Key == 0)
                            ikeNeedleDataUsed.StichLengthFrontRearw[(int)arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key].Key = arstitchLengthLamelleIndexRear[aubKeKeyRearIndex].Key;
                    }

                    if(defaultData.EmptySystemModificationRearValue != asysModificationRear[m])
                    {
                        if (arsystemModificationRear[aubKeKeyRearIndex] != asysModificationRear[m])
                        {
                            arsystemModificationRear[aubKeKeyRearIndex] = asysModificationRear[m];
                            isSystemModRear = true;
                        }
                    }
                    else if (defaultData.EmptySystemModificationRearValue == arsystemModificationRear[aubKeKeyRearIndex] && !isNoCopySunken && ainRear[aubKeKeyRearIndex].IsKnitting() && arsystemModificationRear[aubKeKeyRearIndex] != aNotSunkenSave[iarrIndexDest][isrcrear])
                    {
                        // The restore reads slot 1 of aNotSunkenSave at isrcrear, unless
                        // isNoCopySunken is set.
                        arsystemModificationRear[aubKeKeyRearIndex] = aNotSunkenSave[iarrIndexDest][isrcrear];
                        isSystemModRear = true;
                    }
                    if (defaultData.EmptyStitchLengthSecondRearValue != anstitch2Rear[m])
                    {
                        if (istitch2Rear[aubKeKeyRearIndex] != anstitch2Rear[m])
                        {
                            istitch2Rear[aubKeKeyRearIndex] = anstitch2Rear[m];
                            isStitch2Rear = true;
                            ikeNeedleDataUsed.CheckTableKeySize((byte)istitch2Rear[aubKeKeyRearIndex]);
                            if (ikeNeedleDataUsed.StichSecondFrontRearw[(int)(byte)istitch2Rear[aubKeKeyRearIndex]].Key == 0)
                                ikeNeedleDataUsed.StichSecondFrontRearw[(int)(byte)istitch2Rear[aubKeKeyRearIndex]].Key = (byte)istitch2Rear[aubKeKeyRearIndex];
                        }
                    }
                    #endregion

                    // All four cursors advance for the next position.
                    aubKeKeyFrontIndex++;
                    isrcinf++;

                    aubKeKeyRearIndex++;
                    isrcrear++;

                }

                // The gap between repeated copies is skipped in both the destination and the save
                // buffers.
                aubKeKeyFrontIndex += nOffset;
                aubKeKeyRearIndex += nOffset;
                isrcinf += nOffset;
                isrcrear += nOffset;

                // Only the first pass skips offsetGEQ source positions; later passes start at
                // nPosFrom.
                aIndei = 0;
                // Repetition stops once either destination cursor has reached the row end.
                if (aubKeKeyFrontIndex >= nDestCount || aubKeKeyRearIndex >= nDestCount)
                    break;
            }

            // Front buffers are committed here. Each flag is true only if the buffer changed and
            // at least one unmasked position was processed, and every store is then set back into
            // the destination row even if unchanged.
            storeKeKey.CloseDirectData(isChanged & isAll1);
            storeKeOffsetX.CloseDirectData(isChanged & isAll1);
            storeKeOffsetY.CloseDirectData(isChanged & isAll1);
            storeNAFront.CloseDirectData(isChanged & isNAChanged);
            storeSysModFront.CloseDirectData(isChanged & isSystemModFront);
            storeColorFront.CloseDirectData(isChanged & isColorChanged);
            storeSttichlengthIndexFront.CloseDirectData(isChanged & isStichLength);
            storeStitchLSecFront.CloseDirectData(isChanged & isStitch2);

            iDestRowDat.Set(NeedleDataKind.KeKey, storeKeKey);
            iDestRowDat.Set(NeedleDataKind.KeOffsetX, storeKeOffsetX);
            iDestRowDat.Set(NeedleDataKind.KeOffsetY, storeKeOffsetY);
            iDestRowDat.Set(NeedleDataKind.NeedleActionFront, storeNAFront);
            iDestRowDat.Set(NeedleDataKind.SystemModificationFront, storeSysModFront);
            iDestRowDat.Set(NeedleDataKind.ColorIndexFront, storeColorFront);
            iDestRowDat.Set(NeedleDataKind.StitchLengthIndexFront, storeSttichlengthIndexFront);
            iDestRowDat.Set(NeedleDataKind.StitchLengthSecondFront, storeStitchLSecFront);

            // Rear buffers use the same scheme, gated by isRearChanged.
            storeNARear.CloseDirectData(isRearChanged & isRearModification);
            storeSysModRear.CloseDirectData(isRearChanged & isSystemModRear);
            storeColorRear.CloseDirectData(isRearChanged & isRearColorChanged);
            storeSttichlengthIndexRear.CloseDirectData(isRearChanged & isStichLengthRear);
            storeStitchLSecRear.CloseDirectData(isRearChanged & isStitch2Rear);

            iDestRowDat.Set(NeedleDataKind.NeedleActionRear, storeNARear);
            iDestRowDat.Set(NeedleDataKind.SystemModificationRear, storeSysModRear);
            iDestRowDat.Set(NeedleDataKind.ColorIndexRear, storeColorRear);
            iDestRowDat.Set(NeedleDataKind.StitchLengthIndexRear, storeSttichlengthIndexRear);
            iDestRowDat.Set(NeedleDataKind.StitchLengthSecondRear, storeStitchLSecRear);

            // The result reflects needle action changes only: it is true when the front or rear
            // needle action array received a new value.
            if (isChanged)
                isNeedleDataUsed = isNAChanged | isNeedleDataUsed;
            if (isRearChanged)
                isRearNeedleDataUsed = isRearModification | isRearNeedleDataUsed;

            // Source needle and source row are committed if either bed was processed and their own
            // flag was raised.
            storeSourceNe.CloseDirectData((isChanged | isRearChanged) & isSourceNeedleChanged);

            storeSourceRow.CloseDirectData((isChanged | isRearChanged) & isAll);

            iDestRowDat.Set(NeedleDataKind.SourceNeedle, storeSourceNe);
            iDestRowDat.Set(NeedleDataKind.SourceRow, storeSourceRow);

            // Color, stitch-length, KeKey and system-modification changes on their own leave the
            // result false.
            return isNeedleDataUsed | isRearNeedleDataUsed;
        }
    }
}
