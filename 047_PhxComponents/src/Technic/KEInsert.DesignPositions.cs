/*
 * Maps the design rows of an insert pattern (KE) onto rows of a destination pattern and inserts
 * destination rows where none fits. CalculateKEIPositionsDesign fills the shared keRowInfoData and
 * destRowInfoData lists with one entry per KE design row, where null marks a row that is left out.
 * It then turns the matching pairs into the KEIPosInsert list of the IKEIStruct.
 * CalculateSuitableRowsDown depends on those two lists being filled first. For one design row it
 * walks source and destination rows from a start index towards index 0 and writes destination row
 * uids into an assignment vector indexed by source row index. The PreCheckBlockedRows helpers and
 * GetRowToInsertFor support that walk: the first can reject a pairing, the second finds an
 * insertion anchor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    internal partial class KEInsert : IKEInsert
    {
        #region private Members

        // check Referenzrow
        private bool HasSetReferenzRow { get; set; }
        private long ReferenzRowIdSrc { get; set; }
        private long ReferenzRowIdDest { get; set; }

        #endregion

        #region protected Methodes

        // src orig -> Elektronik
        protected void CalculateKEIPositionsDesign(IKEIStruct ikeisData)
        {
            // Both shared lists are reset first, so an early return below leaves them null rather
            // than holding results of an earlier call; CalculateSuitableRowsDown reads them by
            // design-row index.
            keRowInfoData = null;
            destRowInfoData = null;

            if (null == ikeisData)
                return;

            // An assignment list that already carries a destination row (any entry whose XYTo.Y is
            // not -1) is kept as it is, and nothing is recalculated.
            if (HasAssignmentListDestinationRows(ikeisData))
                return;

            //insert & destination is always inserting, or inserting/updating MASCHINE_warenzeichen, so no color alignment is wanted
            IsColorAlignment = false;

            var l_VisRowsKe = GetDesignRowsOfKe(ikeisData);
            // A null result leaves both shared lists null.
            if (null == l_VisRowsKe)
                return;

            // check all designrows of KE, get rowInforation into vector
            keRowInfoData = new List<List<RowInfoData>>();
            // Each KE design row produces exactly one entry, so index i in keRowInfoData is the
            // i-th design row; a null entry is a placeholder that keeps this alignment.
            foreach (var iRow in l_VisRowsKe)
            {
                // With transparency on, only rows whose writeable transparency set contains
                // InsideForm take part; all others get a null placeholder.
                if (this.UseTransparency && !iRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable().Contains(NeedleTransparency.InsideForm))
                {
                    keRowInfoData.Add(null);
                    continue;
                }
                var psTmp = new List<IRowData>();
                // The row is wrapped in a one-element list because CalculateKeRowInfoData takes a
                // list of rows.
                psTmp.Add(iRow);
                keRowInfoData.Add(CalculateKeRowInfoData(psTmp, ikeisData.KEStateData, -1, HasIgnoreTypeOrder));
            }
            // Without any design rows, destRowInfoData stays null.
            if (!keRowInfoData.Any())
                return;

            // check all destination rows, get rowInforation into vector
            destRowInfoData = new List<List<RowInfoData>>();

            int idxCt;
            // RowUidTo doubles as a signed offset. Read as int, a non-negative value is a row uid
            // whose visual row number becomes the counter, and a negative value is the counter
            // itself. Example: with (int)RowUidTo == -2, the first two KE rows get null
            // destinations and the third is mapped starting at destination row index 0.
            uint uRow = ikeisData.RowUidTo;
            if (0 <= (int)uRow)
                idxCt = ikeisData.DestStateData.GetRowByUid(uRow).VisualRowNumber;
            else
                idxCt = (int)uRow;
            // ki is the next destination row index, ke the number of KE design rows, and ior
            // receives the end index of the current destination row range from GetVisRowRange.
            int ki, ke = keRowInfoData.Count();
            int ior;
            int i = 0;
            for (; i < ke; i++)
            {
                var l_Skip = false;
                // A null destination entry is added both for rows before the target and for KE
                // rows excluded above, which keeps destRowInfoData aligned with keRowInfoData.
                if (idxCt < 0 || keRowInfoData.ElementAt(i) == null)
                {
                    destRowInfoData.Add(null);
                    l_Skip = true;
                }

                // While the counter is negative, no destination row is consumed.
                if (idxCt < 0)
                {
                    idxCt++;
                    continue;
                }
                else if (0 == idxCt)
                {
                    // At counter 0 the walk starts at the first row of the destination state; this
                    // also replaces the uid from RowUidTo when that row's visual row number is 0.
                    uRow = ikeisData.DestStateData.GetRowByIndex(0).RowId;
                }

                // A KE row with a null entry still consumes a destination row range here, so
                // source and destination advance together.
                var l_Rows = GetVisRowRange(ikeisData.DestStateData, uRow, RowDataType.DesignRowType, out ior);
                if (!l_Skip)
                {
                    var l_DestRows = CalculateKeRowInfoData(l_Rows, ikeisData.DestStateData, -1, false);
                    bool l_Cont = true;
                    // check of there are One Colors KW on the destination pattern get another destination row & wait until the destination was a corect one
                    if (IsKwMode)
                    {
                        // In KW mode the first source row info is compared with the first
                        // destination row info; the destination layer is read at the target X
                        // column.
                        var l_FirstRowInfoSource = keRowInfoData.ElementAt(i).FirstOrDefault();
                        var l_FirstRowInfoDest = l_DestRows?.FirstOrDefault();
                        if (l_FirstRowInfoSource != null && l_FirstRowInfoDest != null)
                        {
                            // Each mismatch moves to the row after the current range and also
                            // bumps the counter; reaching the end of the destination state stops
                            // the search with l_Cont false.
                            while (l_FirstRowInfoSource.GetKwLayer(-1) != l_FirstRowInfoDest.GetKwLayer(ikeisData.XYTo.X))
                            {
                                ki = ior;
                                ki++;
                                idxCt++;
                                if (ki >= ikeisData.DestStateData.NrOfRows)
                                {
                                    l_Cont = false;
                                    break;
                                }

                                uRow = ikeisData.DestStateData.GetRowByIndex(ki).RowId;
                                l_Rows = GetVisRowRange(ikeisData.DestStateData, uRow, RowDataType.DesignRowType, out ior);

                                l_DestRows = CalculateKeRowInfoData(l_Rows, ikeisData.DestStateData, -1, false);
                                l_FirstRowInfoDest = l_DestRows.FirstOrDefault();
                            }
                        }
                    }

                    // When no matching destination was found, nothing is added and destRowInfoData
                    // becomes shorter; ior still points at the last range, so the check below ends
                    // the outer loop.
                    if (l_Cont)
                        destRowInfoData.Add(l_DestRows);
                }

                // Advances to the row after the range just consumed; once past NrOfRows, the
                // remaining KE rows get no destination entry at all.
                ki = ior;
                ki++;
                idxCt++;
                if (ki >= ikeisData.DestStateData.NrOfRows)
                    break;

                uRow = ikeisData.DestStateData.GetRowByIndex(ki).RowId;
            }

            // With no destination entries, KEIPosInsert is left untouched.
            if (!destRowInfoData.Any())
                return;

            // now adapt assignment-vector to real bitmaps
            int ci = destRowInfoData.Count();

            // From here KEIPosInsert holds only the entries built below.
            ikeisData.KEIPosInsert = null;
            ikeisData.KEIPosInsert = new List<IKEIPositions>();
            // Pairs are taken by index up to the shorter list. Pairs with a null side or an empty
            // info list are skipped, so KEIPosInsert can hold fewer entries than there are design
            // rows.
            for (i = 0; i < ke && i < ci; i++)
            {
                var infoRow = keRowInfoData.ElementAt(i);
                var infoDestRow = destRowInfoData.ElementAt(i);
                if (null == infoRow || null == infoDestRow)
                    continue;

                var rowsSrc = infoRow.FirstOrDefault();
                var rowDest = infoDestRow.FirstOrDefault();
                if (null == rowsSrc || null == rowDest)
                    continue;

                // we are using the (visual) row index to set the position, row id will change because of the AddRowsBelowCommand/AddRowAboveCommand.
                IKEIPositions l_Entry;

                // in MultiThreading mode we cannot use a shared service, so we use the DependencyInjectionFactory
                lock (this)
                {
                    l_Entry = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                }
                // The source side always starts at column 0 and spans the needle count of the
                // source row's state; only the destination column comes from XYTo.X.
                l_Entry.XYFrom = new Position<int>(0, rowsSrc.IRowData.RowIndex);
                l_Entry.SpanLength = rowsSrc.IRowData.State.NrOfNeedles;

                l_Entry.XYTo = new Position<int>(ikeisData.XYTo.X, rowDest.IRowData.RowIndex);
                ikeisData.KEIPosInsert.Add(l_Entry);
            }
        }

        /// <summary>
        /// Returns true only when the list exists and at least one entry has a destination row set;
        /// a null or empty list, or one where every XYTo.Y is -1, gives false.
        /// </summary>
        private bool HasAssignmentListDestinationRows(IKEIStruct ikeisData)
        {
            if (null != ikeisData.KEIPosInsert)
            {
                if (ikeisData.KEIPosInsert.Any(i => -1 != i.XYTo.Y))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the flag is set and the row reports IsAllNotOffInRow; the row walks skip
        /// such rows just like design rows.
        /// </summary>
        private bool IgnoreEmptyRowsForRowComparison(bool hasIgnoreEmptyRowsForRowComparison, RowInfoData keRID)
        {
            if (!hasIgnoreEmptyRowsForRowComparison || !keRID.IsAllNotOffInRow)
                return false;

            return true;
        }

        // if row has been inserted or updated once before, look if there is place for the next source row above
        private bool PreCheckBlockedRowsUp(RowInfoData keRID, RowInfoData destRID, int iIdx, int dIdx, int countKe, int countDest, ref List<RowInfoData> keRowsList, ref List<RowInfoData> destRowlList, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer)
        {
            // Invalid indices, non-positive counts or null rows return false, which the caller
            // reads as no conflict.
            if (iIdx < 0 || dIdx < 0 || countKe <= 0 || countDest <= 0 || iIdx >= countKe || dIdx >= countDest)
                return false;
            if (null == keRID || null == destRID)
                return false;

            if (!keRID.IsTransferRow)
                return false;

            // Finds the next KE row after iIdx that is neither a design row nor an ignored empty
            // row; FindIndex gives -1 when there is none.
            int i1 = keRowsList.FindIndex(iIdx + 1, (r => !r.IRowData.IsDesignRow && !IgnoreEmptyRowsForRowComparison(hasIgnoreEmptyRowsForRowComparison, r)));
            if (-1 == i1)
                return false;

            var what = keRowsList.ElementAt(i1);
            if (!what.IsTransferRow)
                return false;

            // The check only continues when the current source row blocks this next one first.
            if (!keRID.IsFirstBlocked(what))
                return false;

            int di = dIdx + 1;
            if (di >= countDest)
                return false;

            var Ot1 = destRowlList.ElementAt(di);
            // If the next destination row can already take the next source row, there is no
            // conflict and false is returned.
            if (RowCanBeUsed(what, Ot1, IsColorAlignment, isAlignmentDesignColor, nxDest, searchAreaDest, hasConsiderKwLayer, false))
                return false;

            if (Ot1.IsKeRackingOrderBigger(what, keRID, destRID))
                return false;

            // True means the next source row is blocked by this one, cannot use the next
            // destination row, and IsKeRackingOrderBigger does not hold for that destination row.
            return true;
        }

        // we should check if the up moved toTechnicRows blocks a row (if eg. we want to add a needle 2black7white, we should move the up positioned row one row back down
        private bool PreCheckBlockedRowsDown(RowInfoData keRID, RowInfoData destRID, int iIdx, int dIdx, int countKe, int countDest, ref List<RowInfoData> keRowsList, ref List<RowInfoData> destRowlList, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer)
        {
            // Same guard as the up check: invalid indices or null rows give false, so the caller
            // may use the pairing.
            if (iIdx < 0 || dIdx < 0 || countKe <= 0 || countDest <= 0 || iIdx >= countKe || dIdx >= countDest)
                return false;
            if (null == keRID || null == destRID)
                return false;

            if (!keRID.IsTransferRow)
                return false;
            RowInfoData l_RIDker = null;
            // Searches backwards from iIdx for the previous source row that is not a design row or
            // an ignored empty row.
            int ki1 = iIdx - 1;
            for (; 0 <= ki1; ki1--)
            {
                var l_RID = keRowsList.ElementAt(ki1);
                if (!l_RID.IRowData.IsDesignRow && !IgnoreEmptyRowsForRowComparison(hasIgnoreEmptyRowsForRowComparison, l_RID))
                {
                    l_RIDker = l_RID;
                    break;
                }
            }

            if (l_RIDker == null)
                return false;

            if (!l_RIDker.IsTransferRow)
                return false;

            if (!keRID.IsBlocked(l_RIDker))
                return false;

            // ki1 is non-negative here because a row was found, so only a missing destination row
            // below dIdx ends the check with false.
            int di = dIdx - 1;
            if (ki1 < 0 || di < 0)
                return false;

            var p_RIDKeFrom = keRID;
            var p_RIDDestFrom = destRID;
            var p_RIDDestTo = destRowlList.ElementAt(di);
            if (p_RIDDestTo == null)
                return false;

            // Walks source and destination rows back in step; each pass uses the pair just checked
            // as the "from" rows of the next pass.
            while (0 <= ki1 && 0 <= di)
            {
                // blocking found ?, looking for row positions for row of KeRef ?, so we do not want to have any place for removing rows -> yes
                if (l_RIDker.IsFirstBlocked(p_RIDKeFrom))
                {
                    // When the source rows block each other, the pairing is allowed (false) only
                    // if the destination pair is blocked in a compatible way and the lower
                    // destination row can take the lower source row; otherwise true is returned.
                    if (p_RIDDestTo.IsFirstBlocked(p_RIDDestFrom) || !p_RIDDestFrom.IsBlocked(p_RIDDestTo))
                    {
                        if (RowCanBeUsed(l_RIDker, p_RIDDestTo, IsColorAlignment, isAlignmentDesignColor, nxDest, searchAreaDest, hasConsiderKwLayer, false))
                            return false;
                    }

                    return true;
                }
                else
                {
                    // Without blocking, a lower source row that cannot use its lower destination
                    // row makes the method return true.
                    if (!RowCanBeUsed(l_RIDker, p_RIDDestTo, IsColorAlignment, isAlignmentDesignColor, nxDest, searchAreaDest, hasConsiderKwLayer, false))
                        return true;
                }

                ki1--;
                di--;

                if (ki1 < 0 || di < 0)
                    break;

                p_RIDKeFrom = l_RIDker;
                p_RIDDestFrom = p_RIDDestTo;

                // Unlike the search above, these steps take the next rows by index without
                // skipping design rows or ignored empty rows.
                l_RIDker = keRowsList.ElementAt(ki1);
                p_RIDDestTo = destRowlList.ElementAt(di);

                if (l_RIDker == null || p_RIDDestTo == null)
                    break;
            }

            // Running out of rows on either side also returns true, which stops
            // CalculateSuitableRowsDown from assigning the candidate destination row directly.
            return true;
        }

        /// <summary>
        /// set IKEUsed complete for all needles of a design row, if a needle has been used
        /// </summary>
        /// <param name="stateData">source state</param>
        /// <param name="dRow">design row for ckecking for connected technic rows</param>
        private void SetUsedFlagsForTechnicRowsOfDesignRow(IStateDataBase stateData, IRowData dRow)
        {
            // Only the technic rows in the visual range of the design row are examined, and what
            // gets recorded is the colours they use.
            var visTechRows = GetVisRowRange(stateData, dRow.RowId, RowDataType.TechnicRowType, out int end);
            visTechRows.ForEach(r =>
            {
                // used colors
                var colorFrontSrc = r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                if (null != colorFrontSrc)
                {
                    foreach (var color in colorFrontSrc)
                    {
                        // Key 0 is skipped, so colour index 0 is never marked as used.
                        if (0 == color.Key)
                            continue;

                        ikNdUsed.CheckTableKeySize(color.Key);
                        // An entry whose key is still 0 is marked by storing the colour index in
                        // it; an entry already set is left alone, so repeated colours change
                        // nothing.
                        if (0 == ikNdUsed.ColorFrontRearw[color.Key].Key)
                        {
                            ikNdUsed.ColorFrontRearw[color.Key].Key = color.Key;
                        }
                    }
                }

                // Rear colours are handled the same way and write into the same table as front
                // colours.
                var colorRearSrc = r.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                if (null != colorRearSrc)
                {
                    foreach (var color in colorRearSrc)
                    {
                        if (0 == color.Key)
                            continue;

                        ikNdUsed.CheckTableKeySize(color.Key);
                        if (0 == ikNdUsed.ColorFrontRearw[color.Key].Key)
                        {
                            ikNdUsed.ColorFrontRearw[color.Key].Key = color.Key;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Finds the nearest assigned destination uid beside index in the assignment vector, where
        /// -1 and -2 mean unassigned. Searching up checks higher indices and asks to insert before
        /// the found row; searching down checks lower indices and leaves bInsertBefore false.
        /// Example: for [10, -1, -2, 42] and index 2, down gives 10, and up gives 42 with
        /// bInsertBefore true.
        /// </summary>
        private bool GetRowToInsertFor(ref List<long> assignVec, int index, bool bUp,
                                            out long uidRow, out bool bInsertBefore)
        {
            uidRow = -1;
            bInsertBefore = false;

            int i, c = assignVec.Count();
            // An index outside the vector returns false, with uidRow left at -1.
            if (index < 0 || index >= c)
                return false;

            if (bUp)
            {
                for (i = index + 1; i < c; i++)
                {
                    if (-1 != assignVec[i] && -2 != assignVec[i])
                    {
                        uidRow = assignVec[i];
                        bInsertBefore = true;
                        return true;
                    }
                }

                return false;
            }

            for (i = index - 1; 0 <= i; i--)
            {
                if (-1 != assignVec[i] && -2 != assignVec[i])
                {
                    uidRow = assignVec[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Assigns destination rows to the source rows of one KE design row. It walks both lists
        /// from ikeIdx and idestIdx towards index 0, and each non-design source row either takes a
        /// usable destination row or gets a newly inserted one. Returns the number of rows
        /// inserted.
        /// </summary>
        private int CalculateSuitableRowsDown(int keVisRow, ref List<long> assignVec, int ikeIdx, int idestIdx,
                                int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer)
        {
            int countInserted = 0;
            // keVisRow indexes the lists filled by CalculateKEIPositionsDesign, so that method
            // must have run and left non-null entries at this index.
            var destRowCollection = destRowInfoData.ElementAt(keVisRow);

            var _State = destRowCollection.First().IStateData;
            // Without a destination state, nothing is inserted and 0 is returned.
            if (null == _State)
                return countInserted;

            var keRowInfoDataRowCollection = keRowInfoData.ElementAt(keVisRow);
            int iLast = keRowInfoDataRowCollection.Count,
                iLastDest = destRowCollection.Count;
            int iSource = ikeIdx, iDest = idestIdx;
            // The previously used source and destination rows feed IsKeRackingOrderBigger; the
            // border rows are kept as anchors for the fallback insertion after the inner loop.
            RowInfoData l_DestRowPreviousUsed = null, l_KeRowPrevUsed = null;
            RowInfoData l_RID_LowerBorder = null, l_RID_UpperBorder = null;
            // Passed as the last RowCanBeUsed argument; it stays true only until the first source
            // row has been assigned or given an inserted row.
            bool l_ChangeNxDest = true;

            while (0 <= iSource)
            {
                var l_RIDker = keRowInfoDataRowCollection.ElementAt(iSource);
                // Design rows and ignored empty rows get no assignment.
                if (l_RIDker.IRowData.IsDesignRow || IgnoreEmptyRowsForRowComparison(hasIgnoreEmptyRowsForRowComparison, l_RIDker))
                {
                    --iSource;
                    continue;
                }

                // The source row index is the key into assignVec.
                int keRow1 = l_RIDker.IRowData.RowIndex;

                bool l_DoMainBreak = false;

                // iDest is not reset between source rows, so destination rows already passed are
                // not tried again for later source rows.
                while (0 <= iDest)
                {
                    // we need the row destRID for getting the visRow for inserting row if a row has not been found
                    var destRID = destRowCollection.ElementAt(iDest);

                    // both boders not changed since last try and both not used ? -> try's wont make any mistake
                    if (IsColorAlignment &&
                        (-1 != assignVec[keRow1] && assignVec[keRow1] != (long)(ulong)destRID.IRowData.RowId))
                    {
                        // With colour alignment, a source row already bound to a different
                        // destination row skips this destination row.
                        l_DestRowPreviousUsed = destRID;
                        iDest--;
                        continue;
                    }

                    // look if there is a LowerBorderRow, if so, we do not scroll below it
                    if (-1 != LowerBorderRowUid)
                    {
                        // A destination row with a smaller row index than the lower border row
                        // ends the search; the border's info becomes the anchor for the fallback
                        // insertion.
                        IRowData rowInst = _State.GetRowByUid((uint)LowerBorderRowUid);
                        if (null != rowInst)
                        {
                            int visRowIdx = rowInst.RowIndex;
                            if (-1 != visRowIdx && destRID.IRowData.RowIndex < visRowIdx)
                            {
                                l_RID_LowerBorder = CalculateKeRowInfoData(rowInst, _State, false);
                                break;
                            }
                        }
                    }

                    // look if there is an UpperBorderRow, if so, we do not scroll above it
                    if (-1 != UpperBorderRowUid)
                    {
                        // Destination rows with a larger index than the upper border row are
                        // skipped, and the border is remembered once; reaching a row at or below
                        // it clears the border again.
                        IRowData rowInst = _State.GetRowByUid((uint)UpperBorderRowUid);
                        int visRowIdx = null != rowInst ? rowInst.RowIndex : -1;
                        if (-1 != visRowIdx && destRID.IRowData.RowIndex > visRowIdx)
                        {
                            if (null == l_RID_UpperBorder)
                                l_RID_UpperBorder = CalculateKeRowInfoData(rowInst, _State, false);
                            l_DestRowPreviousUsed = destRID;
                            iDest--;
                            continue;
                        }
                        else
                            l_RID_UpperBorder = null;
                    }

                    // A row is taken directly only if it is usable and the down check finds no
                    // conflict with the source rows below.
                    if (RowCanBeUsed(l_RIDker, destRID, IsColorAlignment, isAlignmentDesignColor, nxDest, searchAreaDest, hasConsiderKwLayer, l_ChangeNxDest) &&
                        !PreCheckBlockedRowsDown(l_RIDker, destRID, iSource, iDest, iLast, iLastDest, ref keRowInfoDataRowCollection, ref destRowCollection, nxDest, searchAreaDest, hasConsiderKwLayer))
                    {
                        // ok, for a move we do have enough destination rows, just use them
                        assignVec[keRow1] = (long)destRID.IRowData.RowId;
                        l_DestRowPreviousUsed = destRID;
                        iDest--;
                        l_DoMainBreak = true;
                        break;
                    }

                    // Set when the insertion anchor comes from a lower assignment; it decides
                    // whether the current destination row stays available afterwards.
                    bool l_lowerShouldInst = false;
                    // we cannot move top to bottom, we need to insert a (source)row, but we should be careful about inserting to much times
                    if (destRID.IsKeRackingOrderBigger(l_RIDker, l_KeRowPrevUsed, l_DestRowPreviousUsed) ||
                        (IsColorAlignment && -1 != assignVec.FindIndex(0, keRow1, (i => i.Equals((long)destRID.IRowData.RowId)))))
                    {
                        // Insertion is needed when IsKeRackingOrderBigger holds, or, with colour
                        // alignment, when a lower source row index already took this destination
                        // row.
                        int visRow;
                        long uidRow;
                        bool visRowInsertBefore;
                        // Anchors on the nearest assigned source row below. A downward search
                        // never sets insert-before, so l_lowerShouldInst becomes true whenever an
                        // anchor is found.
                        if (GetRowToInsertFor(ref assignVec, keRow1, false, out uidRow, out visRowInsertBefore))
                        {
                            l_lowerShouldInst = !visRowInsertBefore;

                            visRow = _State.GetRowByUid((uint)uidRow).RowIndex;
                        }
                        else
                        {
                            // we have no insertion position, so we should move down the destination pos and look if we can have a better one
                            if (0 < iDest)
                            {
                                // Without an anchor, lower destination rows are tried first; only
                                // at the last one is the row inserted at that row's position.
                                l_DestRowPreviousUsed = destRID;
                                iDest--;
                                continue;
                            }

                            visRow = destRID.IRowData.RowIndex;
                        }

                        // The new row takes the visual row number of the destination row it is
                        // placed by, so it joins that visual row.
                        int visRowStart = destRID.IRowData.VisualRowNumber;
                        IRowData[] newRows = InsertRowsEx4KeInsert(_State, visRow, 1, destIsKA, l_lowerShouldInst, false, true);
                        if (null != newRows)
                        {
                            newRows.ForEach((i => {
                                // other version: i.Remove(ControlDataKind.SearchHit);
                                // i.Remove(ControlDataKind.InfoSeze);
                                // i.Remove(ControlDataKind.InfoPitch);
                                // i.Remove(ControlDataKind.Comment);
                                // i.Remove(ControlDataKind.KeState);
                            }));
                            insertedRowList.AddRange(newRows);
                        }
                        // A failed insertion ends the method and returns the count so far; the
                        // current source row stays unassigned.
                        if (null == newRows)
                            return countInserted;

                        countInserted++;
                        newRows[0].VisualRowNumber = visRowStart;
                        InsertNewRowsDeligate?.Invoke(newRows);
                        assignVec[keRow1] = (long)newRows[0].RowId;
                        l_DoMainBreak = true;

                        // The destination row stays available for the next source row when rows
                        // remain below it or a lower anchor was used; it is consumed only at the
                        // last row when no anchor exists.
                        if (iDest > 0 || l_lowerShouldInst)
                            break;

                        l_DestRowPreviousUsed = destRID;
                        iDest--;
                        break;
                    }

                    // This row is neither usable nor a reason to insert, so the next lower
                    // destination row is tried.
                    l_DestRowPreviousUsed = destRID;
                    iDest--;
                }

                // check loops break, see above
                if (l_DoMainBreak)
                    l_ChangeNxDest = false;

                // we have not been able to update, so we have to insert rows and get the positions first
                if (!l_DoMainBreak && 0 <= iSource)
                {
                    // Reached when the destination rows ran out or the lower border stopped the
                    // search: this and every remaining source row get an inserted row at the same
                    // position. isInst never changes, so each insertion is passed false.
                    bool isInst = false;
                    // destination range for insert / update maybe blocked, look for reference base position to insert new stuff
                    RowInfoData l_DestRowInfoDataRef = l_RID_LowerBorder ?? destRowCollection.First();
                    // l_Cont is false when anchoring after the upper border; it is passed as the
                    // last InsertRowsEx4KeInsert argument.
                    bool l_Cont = true;
                    int visRow, visRowStart;
                    if (null == l_RID_UpperBorder)
                    {
                        // Without an upper border, the anchor is the first technic row in the
                        // visual range of the lower border row, or of the first destination row.
                        l_DestRowInfoDataRef = new RowInfoData(GetVisRowRange(_State, l_DestRowInfoDataRef.UidRow, RowDataType.TechnicRowType, out int end).First(), _State);
                        visRow = l_DestRowInfoDataRef.IRowData.RowIndex;
                        visRowStart = l_DestRowInfoDataRef.IRowData.VisualRowNumber;
                    }
                    else
                    {
                        // With an upper border, rows go directly after it and take its visual row
                        // number.
                        visRow = _State.GetNextRow(l_RID_UpperBorder.IRowData).RowIndex;
                        visRowStart = l_RID_UpperBorder.IRowData.VisualRowNumber;
                        l_Cont = false;
                    }
                    IRowData[] rowsNew = null;
                    while (0 <= iSource)
                    {
                        l_RIDker = keRowInfoDataRowCollection.ElementAt(iSource);
                        if (l_RIDker.IRowData.IsDesignRow || IgnoreEmptyRowsForRowComparison(hasIgnoreEmptyRowsForRowComparison, l_RIDker))
                        {
                            --iSource;
                            continue;
                        }

                        keRow1 = l_RIDker.IRowData.RowIndex;

                        rowsNew = InsertRowsEx4KeInsert(_State, visRow, 1, destIsKA, isInst, false, l_Cont);
                        if (null != rowsNew)
                        {
                            if (l_Cont)
                            {
                                rowsNew.ForEach(i => {
                                    // other version: i.Remove(ControlDataKind.SearchHit);
                                    // i.Remove(ControlDataKind.InfoSeze);
                                    // i.Remove(ControlDataKind.InfoPitch);
                                    // i.Remove(ControlDataKind.Comment);
                                    // i.Remove(ControlDataKind.KeState);
                                });
                            }
                            insertedRowList.AddRange(rowsNew);
                        }
                        if (null == rowsNew)
                            return countInserted;

                        // A new row placed at a smaller index than the current lower border
                        // becomes the new lower border, so LowerBorderRowUid follows the lowest
                        // inserted row.
                        if (-1 != LowerBorderRowUid && null != l_RID_LowerBorder && rowsNew[0].RowIndex < l_RID_LowerBorder.IRowData.RowIndex)
                            LowerBorderRowUid = (int)rowsNew[0].RowId;

                        countInserted++;
                        rowsNew[0].VisualRowNumber = visRowStart;
                        InsertNewRowsDeligate?.Invoke(rowsNew);

                        assignVec[keRow1] = (long)rowsNew[0].RowId;
                        l_KeRowPrevUsed = l_RIDker;

                        // After this loop iSource is -1, so the outer loop ends after the
                        // decrement below.
                        iSource--;
                    }
                }

                // Each outer pass handles one source row, which becomes the previous source row
                // for the racking order check of the next pass.
                l_KeRowPrevUsed = l_RIDker;
                iSource--;
            }

            return (countInserted);
        }
        #endregion
    }
}
