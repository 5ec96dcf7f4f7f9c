/*
 * Inserts new pattern rows around a given pattern row so that they line up with the KA
 * arrangement's rows below and above its reference row, and records the resulting row uids in an
 * ITAssignRow. InsertAssignRows picks the KA reference row and asks CheckPatternRowAndKaRowType
 * whether the pattern row itself can stand for it. It copies racking data, then handles the lower
 * rows (ADown) and the upper rows (AUp, AConnect), each in two passes: one counts and inserts
 * rows, the other assigns their uids. Every insertion shifts row indices in SrcState, so indices
 * are re-read from the row objects afterwards. The two instance flags
 * isPatternRowIsKnitRowCanNotUsed and isPatternRowIsNoKnitRowCanNotUsed are reset and possibly set
 * by each call. The remaining helpers resolve assign-row dictionary keys per KA number, read a
 * needle's layer, and map a visual row of KE data to reference, up and down technic row ids.
 */
namespace Phx.Components.Technic
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class that provides utilities for pattern row creation together with ka.
    /// </summary>
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Insert assign rows internal.
        /// </summary>
        /// <param name="iRowDat">IRowData.</param>
        /// <param name="nx">x.</param>
        /// <param name="pKARR">KAArrangement.</param>
        /// <param name="pTASSRow">ITAssignRow.</param>
        /// <param name="bProvePatternRow">Prove pattern row.</param>
        /// <param name="layer">KwLayer.</param>
        /// <param name="unUidRowRefVersatz">Ref versatz.</param>
        /// <param name="nxMaPos">nxMaPos.</param>
        /// <param name="spanLength">span length.</param>
        /// <param name="nNextUidRowSameLage">Next uid row same layer.</param>
        /// <param name="bCATransferDefault">CA row transfer.</param>
        /// <param name="isStructureTransfer">Structure transfer.</param>
        /// <param name="nFromKRow">From icon row.</param>
        /// <param name="nToKRow">To icon row.</param>
        /// <param name="uidUpperMapRangeBorder">Upper borderrow of the original map range.</param>
        /// <param name="isIgnoreNotDown">Ignore nit down.</param>
        /// <returns>Row id.</returns>
        private uint InsertAssignRows(IRowData iRowDat, int nx, KAArrangement pKARR, ITAssignRow pTASSRow, bool bProvePatternRow, KwLayer layer, uint unUidRowRefVersatz, int nxMaPos, int spanLength = 1, uint nNextUidRowSameLage = uint.MaxValue, bool bCATransferDefault = false, bool isStructureTransfer = true, uint nFromKRow = uint.MaxValue, uint nToKRow = uint.MaxValue, uint uidUpperMapRangeBorder = uint.MaxValue, bool isIgnoreNotDown = false)
        {
            // The result starts as the given row's uid and is replaced only in the mismatch case,
            // where the first upper row becomes the reference row.
            uint result = iRowDat.RowId;
            IRowInfoData iROWInKa = this.ik.GetRowInfoDataI(iRowDat, this.SrcState);
            bool isKeyPatternRowAndKaRowDontMatch = false;
            // Both flags are cleared on each call and set only in the mismatch branch further
            // down, so they describe the latest call alone.
            this.isPatternRowIsKnitRowCanNotUsed = false;
            this.isPatternRowIsNoKnitRowCanNotUsed = false;
            bool isPatRowUnpaired = false;

            uint nAktUid;
            uint rowUid;

            // The needle count is read before any insertion and passed as the width to every
            // CopyShapeAndControlData call.
            int nNeedleNr = this.SrcState.NrOfNeedles;
            int indexPatRow = iRowDat.RowIndex;
            bool pNewRowIsKnit = iRowDat.IsKnitRow;
            ControlDataKind[] nDefaultValues;

            // The chosen control-data kinds are the defaults written into every row inserted by
            // this call: the AllIns set for transfer-default calls or non-knit rows, and the
            // AllNMIns set for knit rows otherwise.
            if (bCATransferDefault || !pNewRowIsKnit)
            {
                nDefaultValues = ConstDataValues.KAControlDataKindsAllIns;
            }
            else
            {
                nDefaultValues = ConstDataValues.KAControlDataKindsAllNMIns;
            }

            KeKaSegment pMMSAktRowInKa = null;

            // The segment is fetched only for a non-negative position; with a negative position it
            // stays null, and the insertion loops below take their branches that do not consult
            // the segment.
            if (0 <= nxMaPos)
            {
                pMMSAktRowInKa = pKARR.GetSegAtPos(nxMaPos);
            }

            // Rows count as inserted by the form module exactly when this is not a structure
            // transfer.
            pTASSRow.IsRowsInsertByFormModul = !isStructureTransfer;

            int nKnitRowRefArr;

            // find the transfer row for a transfer instruction
            bool haveFoundRackingInKa = false;

            // Transfer-default calls and non-knit pattern rows start from the arrangement's
            // transfer reference row and then try to find a transfer row whose racking matches the
            // pattern row; finding one sets haveFoundRackingInKa, which
            // CheckPatternRowAndKaRowType uses later.
            if (bCATransferDefault || !pNewRowIsKnit)
            {
                nKnitRowRefArr = pKARR.GetTransferRowReferenceId();
                pTASSRow.IsReferencePatternIsKnitRow = false;

                if (bCATransferDefault && 0 <= nxMaPos)
                {
                    // With transfer default, the scan runs from the segment's first transfer row
                    // up to the last KA row and takes the first transfer-type row with the same
                    // rack values; without a match the value from GetTransferRowReferenceId stays.
                    int tFirstTransfRow = pKARR.GetFirstTransfRowSeg(nxMaPos, false);

                    if (-3 != tFirstTransfRow)          // wenn spezialTransfer aus Curve vorhanden -> sonst ignorieren (bei SpurArt -> Der GesamtUpDown Transfer fuehrt automatisch aus)
                    {
                        for (int v = pKARR.KA.StateData.NrOfRows, w = tFirstTransfRow; w < v; w++)
                        {
                            if (pKARR.IsRowOfTransferType(pMMSAktRowInKa, w) && iROWInKa.SameRackValue(pKARR.KaIRowInfoData[w], false))
                            {
                                nKnitRowRefArr = w;             // at first set by GetTransferRowReferenceId
                                haveFoundRackingInKa = true;
                                break;
                            }
                        }
                    }
                }
                else if (0 <= nxMaPos)
                {
                    // Without transfer default only the segment's first transfer row itself is
                    // tested, not the rows above it.
                    int tFirstTransfRow = pKARR.GetFirstTransfRowSeg(nxMaPos, false);

                    if (-3 != tFirstTransfRow && iROWInKa.SameRackValue(pKARR.KaIRowInfoData[tFirstTransfRow], false))
                    {
                        nKnitRowRefArr = tFirstTransfRow;
                        haveFoundRackingInKa = true;
                    }
                }
                else if (-3 != nKnitRowRefArr && iROWInKa.SameRackValue(pKARR.KaIRowInfoData[nKnitRowRefArr], false))
                {
                    haveFoundRackingInKa = true;
                }

                // If still no transfer row was found (the value -3), the knit reference row is
                // used instead and the assignment is marked as knit-referenced.
                if (-3 == nKnitRowRefArr)
                {
                    nKnitRowRefArr = pKARR.GetKnitRowReferenceId(true);
                    pTASSRow.IsReferencePatternIsKnitRow = true;
                }
            }
            else
            {
                nKnitRowRefArr = pKARR.GetKnitRowReferenceId(true);
                pTASSRow.IsReferencePatternIsKnitRow = true;
            }

            // From here on nKnitRowRefArr is the KA row index that every lower and upper row is
            // measured from.
            pTASSRow.MaKnitReferenceRow = (uint)nKnitRowRefArr;
            pTASSRow.UidRefeferenceRowRacking = unUidRowRefVersatz;
            pTASSRow.MaNumber = pKARR.KaNumber;

            // Evaluated before any rows are inserted; a true result lets the pattern row itself
            // serve as the reference row in the upper pass.
            bool ACEqualRowsInPosition = this.CheckPatternRowAndKaRowType(iROWInKa, pKARR, nKnitRowRefArr, bCATransferDefault, haveFoundRackingInKa);

            // These count the KA rows above and below the reference. Example: 10 KA rows,
            // reference index 6 and first exc row index 2 give a backward count of 3 (rows 7 to 9)
            // and a forward count of 4 (rows 2 to 5).
            int nBackwardRowInsertionCount = (pKARR.KA.StateData.NrOfRows - 1) - nKnitRowRefArr;
            int nForwardRowInsertionCount = nKnitRowRefArr - pKARR.GetKaFirstExcRowIndex();

            // The row at the racking reference uid is the default source for every racking copy in
            // this method.
            IRowData rowDatKAaktuell = this.SrcState.GetRowByUid(unUidRowRefVersatz);
            IRowInfoData rowDatKAaktuellIroinDat = this.ik.GetRowInfoDataI(rowDatKAaktuell, this.SrcState);

            // Set when either of the two lowest bits of KnittingInRacking is set; it is the
            // default copy-to-row-bound flag for each CopyRackingData call.
            bool bUpdateRacking = (3 & (int)iROWInKa.KnittingInRacking) != 0;

            if (bCATransferDefault)
            {
                if (!pNewRowIsKnit && iROWInKa.IsRackingEmpty)
                {
                    // When the KA reference row uses relative racking, the pattern row's previous
                    // row becomes the source instead, and the copy then always goes to the row
                    // bound; with no previous row the default source stays.
                    IRowInfoData copySource = rowDatKAaktuellIroinDat;
                    bool copyRowInfoToRowBound = bUpdateRacking;

                    if (RackingRelation.Relative == pKARR.KaIRowInfoData[nKnitRowRefArr].RackingRelationInstruction)
                    {
                        IRowData previousRow = this.SrcState.GetPreviousRow(iROWInKa.IRowData);

                        if (previousRow != null)
                        {
                            copySource = this.ik.GetRowInfoDataI(previousRow, this.SrcState);
                            copyRowInfoToRowBound = true;
                        }
                    }

                    this.CopyRackingData(copySource, pKARR.KaIRowInfoData[nKnitRowRefArr], iROWInKa.IRowData, copyRowInfoToRowBound);

                    // If the KA reference row has no racking either, the row's rear racking type
                    // is read (or defaulted) and written back, so the row ends up holding an
                    // explicit RackingRearType entry.
                    if (pKARR.KaIRowInfoData[nKnitRowRefArr].IsRackingEmpty)
                    {
                        IControlDataRackingRearTypeRw row_rack = iROWInKa.IRowData.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                        if (true /* other version: RackingTypeKind.RackingTypLinks != row_rack.RackingType */)
                        {
                            // other version: row_rack.SetRackingType(RackingTypeKind.RackingTypLinks);

                            iROWInKa.IRowData.Set(ControlDataKind.RackingRearType, row_rack);
                        }
                    }
                }
                else if (!pNewRowIsKnit)
                {
                    // A non-knit row that already has racking keeps it; only its rear racking type
                    // entry is written back.
                    IControlDataRackingRearTypeRw row_rack = iROWInKa.IRowData.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();

                    if (true /* other version: RackingTypeKind.RackingTypLinks != row_rack.RackingType */)
                    {
                        // other version: row_rack.SetRackingType(RackingTypeKind.RackingTypLinks);

                        iROWInKa.IRowData.Set(ControlDataKind.RackingRearType, row_rack);
                    }
                }
            }
            else if (iROWInKa.IsRackingEmpty)
            {
                IRowInfoData copySource = rowDatKAaktuellIroinDat;
                bool copyRowInfoToRowBound = bUpdateRacking;

                if (RackingRelation.Relative == pKARR.KaIRowInfoData[nKnitRowRefArr].RackingRelationInstruction)
                {
                    IRowData previousRow = this.SrcState.GetPreviousRow(iROWInKa.IRowData);

                    if (previousRow != null)
                    {
                        copySource = this.ik.GetRowInfoDataI(previousRow, this.SrcState);
                        copyRowInfoToRowBound = true;
                    }
                }

                this.CopyRackingData(copySource, pKARR.KaIRowInfoData[nKnitRowRefArr], iROWInKa.IRowData, copyRowInfoToRowBound);
            }

            // compute the shift
            pTASSRow.NAShiftRear = 0;
            pTASSRow.NAShiftFront = 0;

            // Only a global start KA gets a rear shift taken from the reference row; every other
            // arrangement starts with both shifts at zero.
            if (pKARR.IsGlobalStartKA)
            {
                pTASSRow.NAShiftRear = pKARR.GetShiftValue(nKnitRowRefArr, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.Front);
            }

            // transfer ActualRow = MA_Rack = Map_RackStart || Pat_Map_Rack = [P,P]
            bool bKARRActualWithRowBoundReferenceRepairIsEnabled = (2 & (int)iROWInKa.KnittingInRacking) != 0;
            bool bKARRActualWithRowBoundMaEnoughtFirstTransfer = (1 & (int)iROWInKa.KnittingInRacking) != 0;
            bool bTransferWithRelation = pMMSAktRowInKa.ARackingRelation.Any(ra => ra == RackingRelation.Relative);

            // Shift the sinker underneath the needles: Both cases is minimum one, so for this case only one shift is needed.
            pTASSRow.IsShiftRelativeRacking = !bKARRActualWithRowBoundReferenceRepairIsEnabled && !bKARRActualWithRowBoundMaEnoughtFirstTransfer && bTransferWithRelation;

            // When the racking-reference row and the KA reference row differ on either bed, the
            // rear shift is overridden by the negated front-minus-rear rack of the
            // racking-reference row. Example: front 3 and rear 1 give a rear shift of -2.
            if (!bCATransferDefault && (bKARRActualWithRowBoundMaEnoughtFirstTransfer || bTransferWithRelation))
            {
                // transfer ActualRow = [KA_2, KA_1] is transfer with Start at RidChFx [P,P] || transfer Racking [Abs; RidChFx]
                if ((rowDatKAaktuellIroinDat.RackValue[(int)IControlDataEnums.NeedleBed.Front] - pKARR.KaIRowInfoData[nKnitRowRefArr].RackValue[(int)IControlDataEnums.NeedleBed.Front] != 0) ||
                    (rowDatKAaktuellIroinDat.RackValue[(int)IControlDataEnums.NeedleBed.Rear] - pKARR.KaIRowInfoData[nKnitRowRefArr].RackValue[(int)IControlDataEnums.NeedleBed.Rear] != 0))
                {
                    pTASSRow.NAShiftRear = (-1) * (rowDatKAaktuellIroinDat.RackValue[(int)IControlDataEnums.NeedleBed.Front] - rowDatKAaktuellIroinDat.RackValue[(int)IControlDataEnums.NeedleBed.Rear]);
                }
            }

            // The lower walk starts one KA row below the reference. The KA index window defaults
            // to 0 up to that row, or to the caller's range when both nFromKRow and nToKRow are
            // given.
            int indexPatRowDown = nKnitRowRefArr - 1;                                         // start indexPatRowDown
            uint nFromI = 0;
            uint toKnitRow = (uint)indexPatRowDown;
            if (uint.MaxValue != nFromKRow && uint.MaxValue != nToKRow)
            {
                nFromI = nFromKRow;
                toKnitRow = nToKRow;
            }

            // insert the needed rows in pattern && remember the refs to the new pattern rows down
            if (0 < nForwardRowInsertionCount)
            {
                // First pass, counted from the lowest KA row upward. Knit rows met before the
                // first in-range, non-ignorable non-knit row go into validDownIndices and get no
                // new pattern row; every later in-range, non-ignorable row is counted. Example:
                // rows 2 to 5 being knit, knit, transfer, knit gives indices {2, 3} and a count of
                // 2.
                int tCounterNotIgnored = 0;
                List<int> validDownIndices = new List<int>();

                bool isKnitRowAllowed = true;

                if (pKARR != null && pMMSAktRowInKa != null)
                {

                    for (int v = pKARR.GetKaFirstExcRowIndex(), w = indexPatRowDown; v <= w; v++)
                    {
                        if (!pKARR.IsRowIgnorable(pMMSAktRowInKa, v, isStructureTransfer, isIgnoreNotDown) && nFromI <= v && v <= toKnitRow)
                        {
                            if (isKnitRowAllowed && pKARR.IsRowOfKnitType(pMMSAktRowInKa, v))
                            {
                                validDownIndices.Add(v);
                                continue;
                            }
                            else
                            {
                                ++tCounterNotIgnored;

                                isKnitRowAllowed = false;
                            }
                        }
                    }
                }
                else
                {
                    // Without a segment, every KA row below the reference gets a new pattern row.
                    tCounterNotIgnored = nForwardRowInsertionCount;
                }

                bool bAssignRows = false;

                if (0 < tCounterNotIgnored)
                {
                    // The rows are inserted at the pattern row's index, which moves the pattern
                    // row up by the count; the row fetched at the shifted index is the template
                    // whose shape and control data fill the new rows. bNewRow is true only in the
                    // Design state.
                    IRowData[] insertedRows = this.SrcState.InsertRows(indexPatRow, tCounterNotIgnored, bAssignRows, false, false);
                    IRowData tRowDownStart = this.SrcState.GetRowByIndex(indexPatRow + tCounterNotIgnored);
                    bool bNewRow = StateKind.Design == this.SrcState.StateKind;

                    this.CopyShapeAndControlData(this.SrcState, tRowDownStart, 0, nNeedleNr, insertedRows, nDefaultValues, null, false, bNewRow);
                }

                IRowData tRefRowDown = iRowDat;
                IRowData tRowDown;

                // Second pass, walking KA rows downward from just below the reference. While
                // inserted rows remain, they are handed out from the highest one down. After that,
                // rows listed in validDownIndices map to the next same-layer row below the last
                // reference (or the plain previous row), and other rows map to the previous row.
                // Ignored or out-of-window rows get uint.MaxValue.
                for (int v = nForwardRowInsertionCount, twSpan = tCounterNotIgnored; 0 < v; v--)
                {
                    tRowDown = null;

                    if (pKARR != null && pMMSAktRowInKa != null)
                    {
                        if (!pKARR.IsRowIgnorable(pMMSAktRowInKa, indexPatRowDown, isStructureTransfer, isIgnoreNotDown) && nFromI <= indexPatRowDown && indexPatRowDown <= toKnitRow)
                        {
                            if (0 < twSpan)
                            {
                                tRowDown = this.SrcState.GetRowByIndex(indexPatRow + twSpan - 1);
                                rowUid = tRowDown.RowId;
                                tRefRowDown = tRowDown;
                                --twSpan;
                            }
                            else
                            {
                                if (validDownIndices.Contains(indexPatRowDown))
                                {
                                    var previousLayerRow = this.rowColDataCache.GetNextRowUidSameLayer(tRefRowDown, nx, spanLength, NoLayer, false, true, true, true, false);

                                    // If neither lookup finds a row, tRefRowDown becomes null and
                                    // the uid is uint.MaxValue.
                                    tRefRowDown = (previousLayerRow != null) ? previousLayerRow : tRefRowDown.State.GetPreviousRow(tRefRowDown);

                                    rowUid = (tRefRowDown != null) ? tRefRowDown.RowId : uint.MaxValue;
                                }
                                else
                                {
                                    tRefRowDown = tRefRowDown.State.GetPreviousRow(tRefRowDown);
                                    rowUid = (tRefRowDown != null) ? tRefRowDown.RowId : uint.MaxValue;
                                }
                            }
                        }
                        else
                        {
                            rowUid = uint.MaxValue;
                        }
                    }
                    else
                    {
                        // Without a segment, the inserted rows are taken by index, highest first,
                        // one per KA row.
                        tRowDown = this.SrcState.GetRowByIndex(indexPatRow + v - 1);
                        rowUid = tRowDown.RowId;
                    }

                    StructStructTranfer structLowTransf = new StructStructTranfer();
                    structLowTransf.RowUid = rowUid;
                    structLowTransf.IsBStructTranfer = isStructureTransfer;

                    // Both branches put the entry at the front, so once the loop ends ADown[0]
                    // belongs to the lowest KA row handled.
                    if (0 < pTASSRow.ADown.Count)
                    {
                        pTASSRow.ADown.Insert(0, structLowTransf);
                    }
                    else
                    {
                        pTASSRow.ADown.Add(structLowTransf);
                    }

                    // Racking is copied only into freshly inserted rows; reused rows leave
                    // tRowDown null. The relation is read from the KA row being mapped, not from
                    // the reference row.
                    if (uint.MaxValue != rowUid && tRowDown != null)
                    {
                        IRowInfoData copySource = rowDatKAaktuellIroinDat;
                        bool copyRowInfoToRowBound = bUpdateRacking;

                        if (RackingRelation.Relative == pKARR.KaIRowInfoData[indexPatRowDown].RackingRelationInstruction)
                        {
                            IRowData previousRow = this.SrcState.GetPreviousRow(tRowDown);

                            if (previousRow != null)
                            {
                                copySource = this.ik.GetRowInfoDataI(previousRow, this.SrcState);
                                copyRowInfoToRowBound = true;
                            }
                        }

                        this.CopyRackingData(copySource, pKARR.KaIRowInfoData[indexPatRowDown], tRowDown, copyRowInfoToRowBound);
                    }

                    --indexPatRowDown;
                }
            }

            // The index is read again because the lower insertion shifted the pattern row.
            indexPatRow = iRowDat.RowIndex;

            // insert the pattern data ref. row which aren't in the map (or where the ma order has not been followed )
            if (ACEqualRowsInPosition || !bProvePatternRow)
            {
                // Pattern row is the same row than map row for ref (or taken row by B)
                pTASSRow.UidReferenceRow = iRowDat.RowId;                                  // transimit ref val to pTASSRow
                indexPatRowDown = nKnitRowRefArr + 1;
            }
            else
            {
                isKeyPatternRowAndKaRowDontMatch = true;
                if (pNewRowIsKnit)
                {
                    this.isPatternRowIsKnitRowCanNotUsed = true;
                }
                else
                {
                    this.isPatternRowIsNoKnitRowCanNotUsed = true;
                }

                /* Keine Row in der Arr, dann ist bei rechter Row immer der Folgeindex 
                bei linke Row der Aktuelle Index genommen (dadurch doppelter Eintrag (unten und oben),
                wenn keine Match zwischen Ref && Pat vorhanden (im 1. Lauf) -> 2 Upper rows.
                 */
                ++nBackwardRowInsertionCount;
                indexPatRowDown = nKnitRowRefArr;
            }

            // nAktUid is the row above which upper rows go, and it is the source of knit control
            // data for them; a layered call may redirect it below.
            nAktUid = iRowDat.RowId;
            nFromI = (uint)indexPatRowDown;

            uint uidRowSameLayer = uint.MaxValue;

            // For a layered call, the next row in the same layer (given by the caller or found
            // through the cache) replaces the pattern row. If no valid row exists, only the lower
            // part has been done and the pattern row's uid is returned.
            if (NoLayer != layer)
            {
                if (uint.MaxValue != nNextUidRowSameLage)
                {
                    uidRowSameLayer = nNextUidRowSameLage;
                }
                else
                {
                    IRowData nextRowSameLayer = this.rowColDataCache.GetNextRowUidSameLayer(iRowDat, nx, -1, layer, true, true, false, true, false);
                    uidRowSameLayer = (nextRowSameLayer != null) ? nextRowSameLayer.RowId : uint.MaxValue;
                }

                if (this.rowColDataCache.IsRowUidValid(uidRowSameLayer))
                {
                    isPatRowUnpaired = true;
                    nAktUid = uidRowSameLayer;
                }
                else
                {
                    return iRowDat.RowId;
                }
            }

            // The upper window runs from the walk's start up to the KA row count, unless the
            // caller gave an explicit range.
            toKnitRow = (uint)pKARR.KA.StateData.NrOfRows;
            if (uint.MaxValue != nFromKRow && uint.MaxValue != nToKRow)
            {
                nFromI = nFromKRow;
                toKnitRow = nToKRow;
            }

            // insert the needed rows in pattern && remember the refs to the new pattern rows up
            if (0 < nBackwardRowInsertionCount)
            {
                int newUpperRowsCount;

                // The count is made before inserting. In the mismatch case the reference row
                // always counts; every other row counts if it is not ignorable (with
                // isIgnoreNotDown forced to false) and lies in the window.
                if (pKARR != null && pMMSAktRowInKa != null)
                {
                    newUpperRowsCount = 0;

                    /**
                     * (!) Count is determined before actual insertion (!)
                     */

                    for (int v = pKARR.KA.StateData.NrOfRows, w = indexPatRowDown; w < v; w++)
                    {
                        if (isKeyPatternRowAndKaRowDontMatch && w == nKnitRowRefArr)
                        {
                            ++newUpperRowsCount;
                        }
                        else if (!pKARR.IsRowIgnorable(pMMSAktRowInKa, w, isStructureTransfer, false) && nFromI <= w && w <= toKnitRow)
                        {
                            ++newUpperRowsCount;
                        }
                    }
                }
                else
                {
                    newUpperRowsCount = nBackwardRowInsertionCount;
                }

                // For an unpaired row the rows go in at the upper map range border, or else at the
                // same-layer row; if that row can't be found, the method returns early with the
                // pattern row's uid.
                if (isPatRowUnpaired)
                {
                    if (uint.MaxValue != uidUpperMapRangeBorder)
                    {
                        indexPatRow = this.SrcState.GetRowByUid(uidUpperMapRangeBorder)?.RowIndex ?? -1;
                    }
                    else
                    {
                        indexPatRow = this.SrcState.GetRowByUid(nAktUid)?.RowIndex ?? -1;
                    }

                    if (-1 == indexPatRow)
                    {
                        return iRowDat.RowId;
                    }

                    if (0 < newUpperRowsCount)
                    {
                        IRowData[] insertedRows = this.SrcState.InsertRows(indexPatRow, newUpperRowsCount, false, false, false);
                        bool bNewRow = StateKind.Design == this.SrcState.StateKind;
                        IRowData tRowUpStart = this.SrcState.GetRowByIndex(indexPatRow + newUpperRowsCount);
                        this.CopyShapeAndControlData(this.SrcState, tRowUpStart, 0, nNeedleNr, insertedRows, nDefaultValues, null, false, bNewRow);

                        // Stepping back one index lets the pre-increment in the loop land on the
                        // first inserted row.
                        indexPatRow--;
                    }
                }
                else
                {
                    // In the paired case the rows are inserted at the pattern row's index with
                    // bAssignRows set, and the pattern row itself is the template.
                    bool bAssignRows = true;

                    if (0 < newUpperRowsCount)
                    {
                        IRowData[] insertedRows = this.SrcState.InsertRows(indexPatRow, newUpperRowsCount, bAssignRows, false, false);
                        bool bNewRow = StateKind.Design == this.SrcState.StateKind;
                        this.CopyShapeAndControlData(this.SrcState, iRowDat, 0, nNeedleNr, insertedRows, nDefaultValues, null, false, bNewRow);
                    }
                }

                // Each step maps one KA row above the walk start. Rows that are in the window and
                // not ignorable (or that are the reference in the mismatch case) take the next
                // pattern row by index; all others get uint.MaxValue. The connect value is read
                // from the segment only when one is present.
                for (int v = 0; v < nBackwardRowInsertionCount; v++)
                {
                    IRowData tRowUp = null;
                    byte nConnectWrd = 0;

                    if (pKARR != null && pMMSAktRowInKa != null)
                    {
                        if ((isKeyPatternRowAndKaRowDontMatch && indexPatRowDown == nKnitRowRefArr) ||
                            !pKARR.IsRowIgnorable(pMMSAktRowInKa, indexPatRowDown, isStructureTransfer, false))
                        {
                            if (nFromI <= indexPatRowDown && indexPatRowDown <= toKnitRow)
                            {
                                ++indexPatRow;
                                tRowUp = this.SrcState.GetRowByIndex(indexPatRow);
                                rowUid = tRowUp.RowId;
                            }
                            else
                            {
                                rowUid = uint.MaxValue;
                            }
                        }
                        else
                        {
                            rowUid = uint.MaxValue;
                        }

                        nConnectWrd = pMMSAktRowInKa.AConnect[indexPatRowDown];
                    }
                    else
                    {
                        ++indexPatRow;
                        tRowUp = this.SrcState.GetRowByIndex(indexPatRow);
                        rowUid = tRowUp.RowId;
                    }

                    // In the mismatch case the first mapped row becomes both the reference row and
                    // the method's result, and it is not added to AUp; the flag is cleared so
                    // later rows are added normally.
                    if (isKeyPatternRowAndKaRowDontMatch)
                    {
                        result = rowUid;
                        pTASSRow.UidReferenceRow = rowUid;

                        isKeyPatternRowAndKaRowDontMatch = false;
                    }
                    else
                    {
                        StructStructTranfer structTransfUp = new StructStructTranfer();
                        structTransfUp.RowUid = rowUid;
                        structTransfUp.IsBStructTranfer = isStructureTransfer;
                        pTASSRow.AUp.Add(structTransfUp);

                        /**
                         * Conindex is decoded in rows where structure will be transfered.
                        */
                        pTASSRow.AConnect.Add(nConnectWrd);
                    }

                    // Racking is copied as in the lower pass. For knit-type KA rows, and only
                    // outside a global start KA, the knit-relevant control data of the nAktUid row
                    // is also copied into the new row.
                    if (uint.MaxValue != rowUid && tRowUp != null)
                    {
                        IRowInfoData copySource = rowDatKAaktuellIroinDat;
                        bool copyRowInfoToRowBound = bUpdateRacking;

                        if (RackingRelation.Relative == pKARR.KaIRowInfoData[indexPatRowDown].RackingRelationInstruction)
                        {
                            IRowData previousRow = this.SrcState.GetPreviousRow(tRowUp);

                            if (previousRow != null)
                            {
                                copySource = this.ik.GetRowInfoDataI(previousRow, this.SrcState);
                                copyRowInfoToRowBound = true;
                            }
                        }

                        this.CopyRackingData(copySource, pKARR.KaIRowInfoData[indexPatRowDown], tRowUp, copyRowInfoToRowBound);

                        if (pKARR.IsRowOfKnitType(pMMSAktRowInKa, indexPatRowDown) && !pKARR.IsGlobalStartKA)
                        {
                            ControlDataKind[] NListAllKnitRowRelevantData = ConstDataValues.KEControlDataKindsKnit;
                            IRowData irowInPattern = this.SrcState.GetRowByUid(nAktUid);
                            IRowData irowdatWork = this.SrcState.GetRowByIndex(indexPatRow);

                            this.ik.InsertControlDataTo(irowInPattern, irowdatWork, NListAllKnitRowRelevantData, false, true, false, false);
                        }
                    }

                    ++indexPatRowDown;
                }
            }

            return result;
        }

        /// <summary>
        /// Decides whether the pattern row can stand for the KA reference row. A knit pattern row
        /// matches a knit or empty/NA KA row, and any knit/non-knit mismatch fails.
        /// Transfer-default calls also need matched racking and reject a transfer row paired with a
        /// cast-off row in either order. Other calls reject two transfer rows with unmatched
        /// racking and the same transfer/cast-off pairs. Any other combination matches.
        /// </summary>
        private bool CheckPatternRowAndKaRowType(IRowInfoData iRowInfPat, KAArrangement pKARR, int nKnitRowRefArr, bool bCATransferDefault, bool bMaAndPatRackingMatched)
        {
            if (null == pKARR)
            {
                return false;
            }

            if (iRowInfPat.IsKnitRow)
            {
                if (pKARR.KaIRowInfoData[nKnitRowRefArr].IsKnitRow || pKARR.KaIRowInfoData[nKnitRowRefArr].IsEmptyOrNANotRow)
                {
                    return true;
                }
            }

            // A knit pattern row reaches this line only when the KA row is neither knit nor empty,
            // so it always fails here; past this point the pattern row is non-knit.
            if (iRowInfPat.IsKnitRow && !pKARR.KaIRowInfoData[nKnitRowRefArr].IsKnitRow)
            {
                return false;
            }

            if (!iRowInfPat.IsKnitRow && pKARR.KaIRowInfoData[nKnitRowRefArr].IsKnitRow)
            {
                return false;
            }

            if (bCATransferDefault)
            {
                if (!bMaAndPatRackingMatched)
                {
                    return false;
                }

                if (iRowInfPat.IsTransferRow && pKARR.KaIRowInfoData[nKnitRowRefArr].IsCastOffLoopSinkRow)
                {
                    return false;
                }

                if (iRowInfPat.IsCastOffLoopSinkRow && pKARR.KaIRowInfoData[nKnitRowRefArr].IsTransferRow)
                {
                    return false;
                }
            }
            else
            {
                if (!bMaAndPatRackingMatched && iRowInfPat.IsTransferRow && pKARR.KaIRowInfoData[nKnitRowRefArr].IsTransferRow)
                {
                    return false;
                }

                if (iRowInfPat.IsTransferRow && pKARR.KaIRowInfoData[nKnitRowRefArr].IsCastOffLoopSinkRow)
                {
                    return false;
                }

                if (iRowInfPat.IsCastOffLoopSinkRow && pKARR.KaIRowInfoData[nKnitRowRefArr].IsTransferRow)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the dictionary key for unUidKeyRow in the current KA context. It returns
        /// uint.MaxValue for null inputs. The key itself is returned when it is absent (value
        /// null), when its entry has the same KA number, or when the dictionary is the work
        /// dictionary. Otherwise the key is offset by 10000 and value holds that key's entry or
        /// null. Example: uid 42 owned by another KA gives 10042.
        /// </summary>
        private uint CheckKeyForMaIntersection(uint unUidKeyRow, KAArrangement pKARR, Dictionary<uint, ITAssignRow> pDictUidRow, out ITAssignRow value)
        {
            // checks if the uid can be used for another ma-kontext:
            // the concatedModulArea does not have transferline (made by ka with preplanned transfer !!!);
            // --> if the uidKey has been used for another ma-kontext, one has got to use a new Key!
            value = null;

            if (null == pKARR || null == pDictUidRow)
            {
                return UInt32.MaxValue;
            }

            bool bKeyVorhanden = pDictUidRow.TryGetValue(unUidKeyRow, out value);
            if (!bKeyVorhanden)
            {
                return unUidKeyRow;
            }

            if (value.MaNumber == pKARR.KaNumber)
            {
                return unUidKeyRow;
            }
            else
            {
                if (GetDictionaryWorkUidRow() == pDictUidRow)
                {
                    return unUidKeyRow;
                }

                pDictUidRow.TryGetValue(unUidKeyRow + 10000U, out value);       //    1. dictindexrow = Originalreihe (Zwischenwert) -> dann doppelteinträge
                return unUidKeyRow + 10000U;
            }
        }

        /// <summary>
        /// Returns the uid of the last AUp entry that holds a real uid, searching from the top. It
        /// returns uint.MaxValue for a null dictionary, a missing key, or an AUp list whose entries
        /// are all uint.MaxValue.
        /// </summary>
        private uint GetLastValidUidRowOfMapRange(uint unUidRow, Dictionary<uint, ITAssignRow> pDictUidRow)
        {
            if (null == pDictUidRow)
            {
                return UInt32.MaxValue;
            }

            int checkNUp;

            bool tKeyVorhanden = pDictUidRow.TryGetValue(unUidRow, out ITAssignRow tValue);

            if (!tKeyVorhanden)
            {
                return UInt32.MaxValue;
            }

            for (checkNUp = tValue.AUp.Count - 1; 0 <= checkNUp; --checkNUp)
            {
                if (UInt32.MaxValue != tValue.AUp[checkNUp].RowUid)
                {
                    return tValue.AUp[checkNUp].RowUid;
                }
            }

            return UInt32.MaxValue;
        }

        /// <summary>
        /// Returns true, with value set, when the key exists and its entry has the given KA number
        /// or has no reference row uid. In every other case, including a negative KA number or a
        /// null dictionary, it returns false with value null.
        /// </summary>
        private bool CheckMapKeyAndMaKey(uint unUidKeyRow, int kaNumber, Dictionary<uint, ITAssignRow> pDictUidRow, out ITAssignRow value)
        {
            value = null;

            if (kaNumber < 0 || null == pDictUidRow)
            {
                return false;
            }

            // checks if the uidKey for a map-row and the map-row belongs to the current ma-kontext
            bool bKeyVorhanden = pDictUidRow.TryGetValue(unUidKeyRow, out value);

            if (!bKeyVorhanden)
            {
                return false;
            }

            if (value.MaNumber == kaNumber)
            {
                return true;
            }
            else if (UInt32.MaxValue == value.UidReferenceRow)
            {
                return true;                  // case: first row (pattern down) has no Uid of Reference
            }

            value = null;

            return false;
        }
        
        /// <summary>
        /// Scans backward from the entry before nAktRowIndex and returns the first UidRow that is
        /// not uint.MaxValue. An index equal to the array length is allowed and starts the scan at
        /// the last entry. Example: UidRows [5, Max, Max] with index 3 gives 5.
        /// </summary>
        private uint GetPreviousValidUidRow(int nAktRowIndex, MAPatternRow[] paAssignVec)
        {
            if (null == paAssignVec || paAssignVec.Length == 0 || nAktRowIndex < 0 || nAktRowIndex > paAssignVec.Length)
            {
                return UInt32.MaxValue;
            }

            for (int checkPos = nAktRowIndex - 1; 0 <= checkPos; --checkPos)
            {
                if (UInt32.MaxValue != paAssignVec[checkPos].UidRow)
                {
                    return paAssignVec[checkPos].UidRow;
                }
            }

            return UInt32.MaxValue;
        }

        /// <summary>
        /// GetPostKey.
        /// </summary>
        /// <param name="unBaseKeyRow">Base key.</param>
        /// <param name="postTransferNr">Post transfer number.</param>
        /// <returns>Post key.</returns>
        private uint GetPostKey(uint unBaseKeyRow, uint postTransferNr)
        {
            // Example: base key 5 and post transfer number 2 give 5 + 10000 + 1000 + 2 = 11007.
            return unBaseKeyRow + 10000U + 1000U + postTransferNr;
        }

        /// <summary>
        /// GetKwLayer.
        /// </summary>
        /// <param name="row">IRowData.</param>
        /// <param name="needle">Needle.</param>
        /// <returns>KwLayer.</returns>
        private Data.PatternData.State.KwLayer GetKwLayer(Data.PatternData.State.IRowData row, int needle)
        {
            // A null row or an out-of-range needle yields the default layer rather than an error.
            if (null == row)
            {
                return default(Data.PatternData.State.KwLayer);
            }

            if (0 > needle || needle >= row.State.NrOfNeedles)
            {
                return default(Data.PatternData.State.KwLayer);
            }

            // When the row has no per-needle layer data, the row-wide KwLayer control data applies
            // to every needle, falling back to the default layer.
            if (row.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).IsDefault)
            {
                return row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default(Data.PatternData.State.KwLayer);
            }

            row.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).TryGetInternalBuffer(out KwLayer[] aLayer);

            return aLayer[needle];
        }

        /// <summary>
        /// GetAssociatedRowsOfKeToKa.
        /// </summary>
        /// <param name="keData">IKeData.</param>
        /// <param name="tileNumber">Tile number.</param>
        /// <param name="vRowIndex">Visual row index.</param>
        /// <param name="pMMS">IKeKaSegment.</param>
        /// <param name="indexReferenceRowKa">Index of reference row ka.</param>
        /// <param name="knitRowKeToKaRefOut">Knit row ke to ka ref out.</param>
        /// <param name="knitRowKeToKaUpOut">Knit row ke to ka up out.</param>
        /// <param name="knitRowKeToKaDownOut">Knit row ke to ka down out.</param>
        /// <returns>True if successful.</returns>
        public bool GetAssociatedRowsOfKeToKa(IKeData keData, int tileNumber, int vRowIndex, IKeKaSegment pMMS, int indexReferenceRowKa, out int knitRowKeToKaRefOut, out int knitRowKeToKaUpOut, out int knitRowKeToKaDownOut)
        {
            // All three outputs start at -1. An output that stays -1 means there is no such
            // neighbour row inside the visual row, and all three stay -1 when false is returned.
            knitRowKeToKaRefOut = -1;
            knitRowKeToKaUpOut = -1;
            knitRowKeToKaDownOut = -1;

            if (vRowIndex < 0 || tileNumber < 0 || vRowIndex >= keData.NumberVisualRows || tileNumber >= keData.NumberTiles)
            {
                return false;
            }

            // The technic row taken is the first entry of this visual row's state array with bit
            // 128 set; all row ids below are offsets from it.
            int tVRowId = Array.FindIndex(keData.KeVisualRowState[tileNumber][vRowIndex], i => (i & 128) != 0);

            if (-1 == tVRowId)                                                     // error -> no new row kind
            {
                return false;
            }

            int numberVerticalRows = keData.VisualRowRowsCount[tileNumber][vRowIndex];

            // With bit 64 set, the row is its own reference. Up and down are set only when a
            // neighbour exists inside the visual row's vertical rows.
            if ((keData.KeVisualRowState[tileNumber][vRowIndex][tVRowId] & 64) != 0)
            {
                knitRowKeToKaRefOut = (int)keData.VisualRowTechnicRowId[tileNumber][vRowIndex] + tVRowId;                   // references is self

                if (tVRowId + 1 < numberVerticalRows)
                {
                    knitRowKeToKaUpOut = knitRowKeToKaRefOut + 1;
                }

                if (0 <= tVRowId - 1)
                {
                    knitRowKeToKaDownOut = knitRowKeToKaRefOut - 1;
                }

                return true;
            }
            else if ((keData.KeVisualRowState[tileNumber][vRowIndex][tVRowId] & 1) != 0)
            {
                // test for a module transfer
                int nFirstTrans = pMMS.ModulAreaTyp.IndexOf((int)RowInfoDataNsp.KEAreaTyp.eTransferTyp /* other version: (byte)KATransKind.Transfer */);

                if (-1 != nFirstTrans)
                {
                    int checkValue = nFirstTrans - indexReferenceRowKa;

                    if (0 == checkValue)
                    {
                        // Transfer row -> references is self
                        knitRowKeToKaRefOut = (int)keData.VisualRowTechnicRowId[tileNumber][vRowIndex] + tVRowId;

                        if (tVRowId + 1 < numberVerticalRows)
                        {
                            knitRowKeToKaUpOut = knitRowKeToKaRefOut + 1;
                        }

                        if (0 <= tVRowId - 1)
                        {
                            knitRowKeToKaDownOut = knitRowKeToKaRefOut - 1;
                        }
                    }
                    else if (0 < checkValue)
                    {
                        // one or more Transferrows down -> references is the first transfer down
                        knitRowKeToKaUpOut = (int)keData.VisualRowTechnicRowId[tileNumber][vRowIndex] + tVRowId;

                        if (0 <= tVRowId - 1)
                        {
                            knitRowKeToKaRefOut = knitRowKeToKaUpOut - 1;
                        }

                        if (0 <= tVRowId - 2)
                        {
                            knitRowKeToKaDownOut = knitRowKeToKaUpOut - 2;
                        }
                    }
                    else
                    {
                        // one or more Transferrows up -> references is the first transfer up
                        knitRowKeToKaDownOut = (int)keData.VisualRowTechnicRowId[tileNumber][vRowIndex] + tVRowId;

                        if (tVRowId + 1 < numberVerticalRows)
                        {
                            knitRowKeToKaRefOut = knitRowKeToKaDownOut + 1;
                        }

                        if (tVRowId + 2 < numberVerticalRows)
                        {
                            knitRowKeToKaUpOut = knitRowKeToKaDownOut + 2;
                        }
                    }

                    return true;
                }
            }

            // references is self
            knitRowKeToKaRefOut = (int)keData.VisualRowTechnicRowId[tileNumber][vRowIndex] + tVRowId;

            if (tVRowId + 1 < numberVerticalRows)
            {
                knitRowKeToKaUpOut = knitRowKeToKaRefOut + 1;
            }

            if (0 <= tVRowId - 1)
            {
                knitRowKeToKaDownOut = knitRowKeToKaRefOut - 1;
            }

            return true;
        }
    }
}
