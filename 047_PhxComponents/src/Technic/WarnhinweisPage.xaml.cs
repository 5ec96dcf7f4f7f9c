/*
 * Builds, for one tile, the list of overlap entries that tells where each range mark of the tile's
 * search row sits, which side and how many needles it covers, and how many rows down its marks
 * appear. It also holds helpers that the build and its callers use. GetRangeMarkRanges splits a
 * row into runs of equal range marks and is called first, because each overlap entry is matched
 * against those runs. Other helpers find one mark's needle span in a row, count needle beds, get
 * and set the pattern and insert state, map a tile entry onto a pattern span, and choose the
 * needle where a follow-up insert starts. The members share class state: actRegionizedKe,
 * errorList, isValid, isTct, is1X1, keInsert, insertState and actInfoOfRange.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        /// <summary>
        /// Collects one entry per overlap symbol in the tile's search row and stores them in
        /// tileEx.shapeBorderOptions. Returns false when the tile has no search row, lacks the
        /// AccMarksFrom or BackingEnd range, or yields fewer than two entries or no entry for one
        /// of the four marks; only the missing-mark case adds an error and clears isValid.
        /// </summary>
        bool GetShapeBorderOptionsFromTile(KeTileExt tileEx)
        {
            // Entries gather here and reach tileEx.shapeBorderOptions only at the end, so every
            // early false return leaves the tile's previous options in place.
            List<SingelRangeInfoOfTile> listLocal = new List<SingelRangeInfoOfTile>();
            // The tile's rows carry a symbol id and a row index into state data; the first row
            // tagged as the search row is the only one read for needle symbols and marks.
            KeTile.RowData row = tileEx.tile.RowList.FirstOrDefault((entry) => entry.SymbolId == SymbolId.TransferKeSearchRow);
            if (row == null)
                return false;

            // The tile row index is resolved in actRegionizedKe's state data, not in
            // tileEx.tile.StateData, which the non-TCT branch walks further down.
            IRowData searchRow = actRegionizedKe.StateData.GetRowByIndex(row.RowIndex);
            // Stored on tileEx so that the overlap loop below can find the range holding each
            // overlap needle.
            tileEx.rangeMarksOfSearchRow = GetRangeMarkRanges(searchRow, tileEx.tile.FromNeedle, tileEx.tile.ToNeedle);

            if (tileEx.rangeMarksOfSearchRow.Find(entry => false /* other version: entry.RangeMark == NeedleRangeMark.AccMarksFrom */) == null || tileEx.rangeMarksOfSearchRow.Find(entry => false /* other version: entry.RangeMark == NeedleRangeMark.BackingEnd */) == null)
            {
                // The message is built with a null argument and queued in errorList; clearing
                // isValid lets callers see the failure beyond this false return.
                Messages.FID_KeNotValidMessage msg = new Messages.FID_KeNotValidMessage(null);
                this.errorList.Add(msg);
                this.isValid = false;
                return false;
            }

            // A range whose mark is 0 gets one entry even without an overlap symbol. It is added
            // before the loop, so it is always listLocal's first entry, which the step after the
            // count check relies on.
            KeTile.NeedleRangeMarkItem removeItem = tileEx.rangeMarksOfSearchRow.FirstOrDefault((entry) => entry.RangeMark == 0);
            if (removeItem != null)
            {
                SingelRangeInfoOfTile singleInfo = new SingelRangeInfoOfTile { rmItem = removeItem };
                singleInfo.position = singleInfo.rmItem.FromNeedle;
                // Side and width here are placeholders; once at least two entries exist they are
                // copied from the second entry.
                singleInfo.isBelow = true;
                singleInfo.coverWidth = 1;
                singleInfo.span.Start = singleInfo.rmItem.FromNeedle;
                // Needle bounds are inclusive: FromNeedle 10 and ToNeedle 14 give Start 10 and
                // Count 5.
                singleInfo.span.Count = singleInfo.rmItem.ToNeedle - singleInfo.rmItem.FromNeedle + 1;
                listLocal.Add(singleInfo);
            }

            // Holds the symbol id of each needle in the search row, indexed by needle number.
            INeedleDataSymbolId collection = searchRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            for (int i = tileEx.tile.FromNeedle; i <= tileEx.tile.ToNeedle; i++)
            {
                bool below;
                byte width;
                // The digit in the symbol name sets the width (1 to 6), and Back symbols set below
                // to true while Front symbols set it to false. Alt and KE variants map like the
                // plain ones, TG protrude and 3-point KE symbols count as back, and any other
                // symbol gets width 0.
                switch (collection[i])
                {
                    case SymbolId.Overlap1Back:
                    case SymbolId.Overlap1BackAlt: below = true; width = 1; break;
                    case SymbolId.Overlap2Back:
                    case SymbolId.Overlap2BackAlt: below = true; width = 2; break;
                    case SymbolId.Overlap3Back:
                    case SymbolId.Overlap3BackAlt: below = true; width = 3; break;
                    case SymbolId.Overlap4Back:
                    case SymbolId.Overlap4BackAlt: below = true; width = 4; break;
                    case SymbolId.Overlap5Back:
                    case SymbolId.Overlap5BackAlt: below = true; width = 5; break;
                    case SymbolId.Overlap6Back:
                    case SymbolId.Overlap6BackAlt: below = true; width = 6; break;
                    case SymbolId.Overlap1Front:
                    case SymbolId.Overlap1FrontAlt: below = false; width = 1; break;
                    case SymbolId.Overlap2Front:
                    case SymbolId.Overlap2FrontAlt: below = false; width = 2; break;
                    case SymbolId.Overlap3Front:
                    case SymbolId.Overlap3FrontAlt: below = false; width = 3; break;
                    case SymbolId.Overlap4Front:
                    case SymbolId.Overlap4FrontAlt: below = false; width = 4; break;
                    case SymbolId.Overlap5Front:
                    case SymbolId.Overlap5FrontAlt: below = false; width = 5; break;
                    case SymbolId.Overlap6Front:
                    case SymbolId.Overlap6FrontAlt: below = false; width = 6; break;
                    case SymbolId.OverlapTG1BackProtrude:
                    case SymbolId.OverlapTG1BackProtrudeAlt: below = true; width = 1; break;
                    case SymbolId.OverlapTG2BackProtrude:
                    case SymbolId.OverlapTG2BackProtrudeAlt: below = true; width = 2; break;
                    case SymbolId.Overlap1BackKE: below = true; width = 1; break;
                    case SymbolId.Overlap2BackKE: below = true; width = 2; break;
                    case SymbolId.Overlap3BackKE: below = true; width = 3; break;
                    case SymbolId.Overlap4BackKE: below = true; width = 4; break;
                    case SymbolId.Overlap5BackKE: below = true; width = 5; break;
                    case SymbolId.Overlap6BackKE: below = true; width = 6; break;
                    case SymbolId.Overlap1FrontKE: below = false; width = 1; break;
                    case SymbolId.Overlap2FrontKE: below = false; width = 2; break;
                    case SymbolId.Overlap3FrontKE: below = false; width = 3; break;
                    case SymbolId.Overlap4FrontKE: below = false; width = 4; break;
                    case SymbolId.Overlap5FrontKE: below = false; width = 5; break;
                    case SymbolId.Overlap6FrontKE: below = false; width = 6; break;
                    case SymbolId.Overlap1Back3PointKE: below = true; width = 1; break;
                    case SymbolId.Overlap2Back3PointKE: below = true; width = 2; break;
                    default: below = false; width = 0; break;
                }
                // Only overlap symbols get an entry, one per needle that carries such a symbol.
                if (0 < width)
                {
                    SingelRangeInfoOfTile singleInfo = new SingelRangeInfoOfTile
                    {
                        position = i,
                        isBelow = below,
                        coverWidth = width,
                        rmItem = tileEx.rangeMarksOfSearchRow.Find(entry => entry.FromNeedle <= i && entry.ToNeedle >= i)
                    };
                    // The span covers the whole range of the mark, not just the overlap width. For
                    // example, an overlap at needle 12 inside a range from 10 to 14 gets Start 10
                    // and Count 5.
                    singleInfo.span.Start = singleInfo.rmItem.FromNeedle;
                    singleInfo.span.Count = singleInfo.rmItem.ToNeedle - singleInfo.rmItem.FromNeedle + 1;

                    listLocal.Add(singleInfo);
                }
            }

            // In TCT mode, offsets are counted from the tile's first relevant row. Otherwise they
            // are counted from the row reached after the first transfer row and the distribute
            // rows that follow it.
            if (isTct)
            {
                KeTile.RowData tileStartRow = tileEx.tile?.RowList.FirstOrDefault();
                if (tileStartRow != null)
                {
                    // The start is the first row that is not an ignore row. It falls back to the
                    // first row's index when every row is an ignore row.
                    int startRowIndex = tileEx.tile.RowList.FirstOrDefault(i => !KnittingElementDataExtensions.IsIgnoreRow(i.SymbolId))?.RowIndex ?? tileStartRow.RowIndex;
                    // The entry with mark 0 gets no offsets or mark rows.
                    foreach (SingelRangeInfoOfTile info in listLocal.Where(entry => entry.rmItem.RangeMark != 0))
                    {
                        // Only the first unbroken run of transfer rows that carry this mark
                        // counts. Rows before that run are skipped, and the first row after it
                        // that lacks the mark ends the scan. Example: the mark appears in rows 20,
                        // 21 and 22, is missing in 23 and appears again in 24, so the run is 20 to
                        // 22.
                        bool isFirst = true;
                        foreach (KeTile.RowData rowData in tileEx.tile.RowList.Where(entry => entry.SymbolId == SymbolId.TkNpCurrentTransRow))
                        {
                            //Das hinzufügen einer Leerzeile an einer beliebigen Stelle führt zu rowData.RangeMarkRanges == null
                            //wenn die Zeile gleich wie die vorherige ist, müssen wir eben mit der nächsten Zeile arbeiten.
                            if (rowData.RangeMarkRanges == null)
                            {
                                if (isFirst)
                                    continue;
                                else
                                    break;
                            }

                            if (rowData.RangeMarkRanges.FirstOrDefault(entry => entry.RangeMark == info.rmItem.RangeMark) == null)
                            {
                                if (isFirst)
                                    continue;
                                else
                                    break;
                            }
                            if (isFirst)
                            {
                                // Example: startRowIndex 10 and a first mark row of 14 give
                                // verticalOffset 4.
                                info.verticalOffset = rowData.RowIndex - startRowIndex;
                                isFirst = false;
                                info.firstMarkRowIndex = rowData.RowIndex;
                            }
                            // Rewritten for each row in the run, so it ends as the run's last row.
                            info.lastMarkRowIndex = rowData.RowIndex;
                        }
                    }
                }
            }
            else
            {
                KeTile.RowData tileStartRow = tileEx.tile?.RowList.FirstOrDefault();
                if (tileStartRow != null)
                {
                    int startRowIndex = tileEx.tile.RowList.FirstOrDefault(i => !KnittingElementDataExtensions.IsIgnoreRow(i.SymbolId))?.RowIndex ?? tileStartRow.RowIndex;
                    // If no transfer row follows the start, followUpRow ends as null, the racking
                    // loop is skipped and the offsets count from startRowIndex.
                    int searchRowIndex = startRowIndex;
                    int countDistributeRows = 0;
                    // Walks the tile's own state data row by row until the first transfer row;
                    // that row is where the racking check begins.
                    IRowData followUpRow = tileEx.tile.StateData.GetRowByIndex(startRowIndex);
                    while (followUpRow != null)
                    {
                        if (followUpRow.IsTransferRow)
                        {
                            searchRowIndex = followUpRow.RowIndex;
                            break;
                        }
                        followUpRow = tileEx.tile.StateData.GetNextRow(followUpRow);
                    }

                    // Walks forward while racking is absent, zero, or left to a left or right maximum.
                    // Each such row counts as a distribute row and moves searchRowIndex on by one.
                    while (followUpRow != null)
                    {
                        IControlDataRackingRearValue controlData = followUpRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        if(!(controlData.Value == null || controlData.Value == 0 || false /* other version: controlData.RackingMaxInstruction == RackingMax.Custom */ || controlData.RackingMaxInstruction == RackingMax.LMax || controlData.RackingMaxInstruction == RackingMax.RMax /* Max: other version, either side */ || false /* other version: controlData.RackingRelationInstruction == RackingRelation.Auto */))
                        {
                            break;
                        }
                        // searchRowIndex steps by one per row, so it equals the stop row's index
                        // only when GetNextRow returns consecutive indices. Example: transfer row
                        // 30 has racking 0, row 31 is LMax, and row 32 has a plain racking value,
                        // so the loop stops with searchRowIndex 32 and countDistributeRows 2.
                        searchRowIndex++;
                        countDistributeRows++;
                        followUpRow = tileEx.tile.StateData.GetNextRow(followUpRow);
                    }
                    // As in the TCT branch, the entry with mark 0 is left without offsets.
                    foreach (SingelRangeInfoOfTile info in listLocal.Where(entry => entry.rmItem.RangeMark != 0))
                    {
                        bool isFirst = true;
                        foreach (KeTile.RowData rowData in tileEx.tile.RowList.Where(entry => entry.SymbolId == SymbolId.TkNpCurrentTransRow))
                        {
                            // Transfer rows above the point reached by the racking walk are
                            // ignored.
                            if (rowData.RowIndex < searchRowIndex)
                                continue;

                            if (rowData.RangeMarkRanges != null)
                            {
                                KeTile.NeedleRangeMarkItem searchRange = rowData.RangeMarkRanges.FirstOrDefault(entry => entry.RangeMark == info.rmItem.RangeMark);
                                if (searchRange != null)
                                {
                                    if (isFirst)
                                    {
                                        // Example: searchRowIndex 32 and a first mark row of 35
                                        // give verticalOffset 3. The distribute-row count is
                                        // stored only on entries whose mark is found.
                                        info.verticalOffset = rowData.RowIndex - searchRowIndex;
                                        isFirst = false;
                                        info.firstMarkRowIndex = rowData.RowIndex;
                                        info.countDistributeRows = countDistributeRows;
                                    }
                                    info.lastMarkRowIndex = rowData.RowIndex;
                                }
                                // Before the first match, rows without the mark are skipped. After
                                // it, the first row without the mark ends the scan.
                                if (searchRange != null || isFirst)
                                    continue;
                                else
                                    break;
                            }
                            // A row with no range list is skipped before the first match and ends
                            // the scan after it.
                            if (!isFirst)
                                break;
                        }
                    }
                }
            }

            // At least two entries are needed, which the following ElementAt(1) also relies on.
            if (listLocal.Count < 2)
                return false;

            if (removeItem != null)
            {
                // The second entry comes from the leftmost overlap needle, because the loop runs
                // in needle order. The mark-0 placeholder takes its side and width.
                listLocal.First().isBelow = listLocal.ElementAt(1).isBelow;
                listLocal.First().coverWidth = listLocal.ElementAt(1).coverWidth;
            }

            SingelRangeInfoOfTile first = listLocal.Find(entry => false /* other version: entry.rmItem.RangeMark == NeedleRangeMark.AccMarksFrom */);
            SingelRangeInfoOfTile second = listLocal.Find(entry => false /* other version: entry.rmItem.RangeMark == NeedleRangeMark.AccMarksTo */);
            SingelRangeInfoOfTile third = listLocal.Find(entry => false /* other version: entry.rmItem.RangeMark == NeedleRangeMark.Backing */);
            SingelRangeInfoOfTile forth = listLocal.Find(entry => false /* other version: entry.rmItem.RangeMark == NeedleRangeMark.BackingEnd */);
            // Each later mark's vertical offset is measured from the last row of the previous
            // mark, not from the tile start. Example: AccMarksFrom last seen in row 12 and
            // AccMarksTo first seen in row 15 give an offset of 3. This needs AccMarksFrom,
            // AccMarksTo, Backing and BackingEnd all present with an overlap symbol inside their
            // range; otherwise the method returns false here.
            if (first == null || second == null || third == null || forth == null)
                return false;
            second.verticalOffset = second.firstMarkRowIndex - first.lastMarkRowIndex;
            third.verticalOffset = third.firstMarkRowIndex - second.lastMarkRowIndex;
            forth.verticalOffset = forth.firstMarkRowIndex - third.lastMarkRowIndex;
            // The stored list still includes the mark-0 entry when one exists; that entry has no
            // offsets.
            tileEx.shapeBorderOptions = listLocal;
            return true;
        }

        /// <summary>
        /// Splits the needles from "from" to "to" into runs of equal range mark. Leading needles
        /// whose front colour key is 0 are skipped; if every key is 0, the scan starts at "from". A
        /// run is kept only when the colour key at its first needle is nonzero. Example: with keys
        /// 0 at needles 0 and 1 and marks A at 2 to 4, B at 5 and 6 and C at 7 to 9, the runs are A
        /// 2–4, B 5–6 and C 7–9.
        /// </summary>
        private List<KeTile.NeedleRangeMarkItem> GetRangeMarkRanges(IRowData row, int from, int to)
        {
            KeTile.NeedleRangeMarkItem item;
            INeedleDataRangeMarks marks = row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            INeedleDataColorIndexFront color = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            List<KeTile.NeedleRangeMarkItem> list = new List<KeTile.NeedleRangeMarkItem>();
            int startPos = from;
            for (int i = startPos; i <= to; i++)
            {
                if (color[i].Key != 0)
                {
                    startPos = i;
                    break;
                }
            }
            // endPos holds the first needle of the run being built, not its end.
            int endPos = startPos;
            NeedleRangeMark currentMark = marks[startPos];
            if (true /* other version: currentMark != NeedleRangeMark.Normal */)
            {
                endPos = startPos;
                currentMark = marks[startPos];
            }
            for (int i = startPos; i <= to; i++)
            {
                // A run closes when the mark changes; the changed needle opens the next run.
                if (marks[i] != currentMark)
                {
                    item = new KeTile.NeedleRangeMarkItem
                    {
                        FromNeedle = endPos,
                        ToNeedle = i - 1,
                        RangeMark = currentMark
                    };
                    // Only the run's first needle decides, so a run that starts on colour key 0 is
                    // dropped even if later needles in it have colour.
                    if (color[endPos].Key != 0)
                    {
                        list.Add(item);
                    }
                    currentMark = marks[i];
                    endPos = i;
                }
            }
            // The loop only emits runs on a mark change, so the last run is closed here and always
            // ends at "to".
            item = new KeTile.NeedleRangeMarkItem
            {
                FromNeedle = endPos,
                ToNeedle = to,
                RangeMark = currentMark
            };
            if (color[endPos].Key != 0)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Returns the first unbroken run of the given mark within the tile's needle range of that
        /// row. Example: a tile from 0 to 20 with the mark at needles 5 to 8 gives Start 5 and
        /// Count 4. If the mark is absent, the span keeps its default values.
        /// </summary>
        private PhxSpan<int> GetRangeOfKeRow(KeTileExt tileEx, IRowData rowOfKe, NeedleRangeMark mark)
        {
            bool markStarted = false;
            PhxSpan<int> span = new PhxSpan<int>();
            INeedleDataRangeMarks marks = rowOfKe.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
            for (int i = tileEx.tile.FromNeedle; i <= tileEx.tile.ToNeedle; i++)
            {
                if (marks[i] == mark && !markStarted)
                {
                    markStarted = true;
                    span.Start = i;
                }
                else if (markStarted && marks[i] != mark)
                {
                    // Count is exclusive of the needle that broke the run: a start of 5 and a
                    // break at 9 give Count 4.
                    span.Count = i - span.Start;
                    markStarted = false;
                    break;
                }
            }
            if (markStarted)
            {
                // A run that reaches the tile's last needle has no break needle, so it is closed
                // here inclusive of ToNeedle.
                span.Count = tileEx.tile.ToNeedle - span.Start + 1;
            }
            return span;
        }

        /// <summary>
        /// The bed count is read from the regionized state data; more than two beds counts as
        /// having auxiliary beds.
        /// </summary>
        private bool KeHasAuxNeedleBeds()
        {
            int countNeadleBeads = keInsert.GetCountNeedleBeds(actRegionizedKe.StateData);
            return countNeadleBeads > 2;
        }

        private IStateDataBase GetPatternState()
        {
            return this.State;
        }

        /// <summary>
        /// The insert state is kept in the insertState field, and these two accessors are the way
        /// to read and replace it.
        /// </summary>
        private IStateDataBase GetInsertState()
        {
            return this.insertState;
        }

        private void SetInsertState(IStateDataBase state)
        {
            this.insertState = state;
        }

        /// <summary>
        /// Maps a tile entry onto needles of the pattern. The count starts from the pattern entry's
        /// needle count, and the start depends on the side: on the right side it starts at the
        /// pattern position.
        /// </summary>
        private PhxSpan<int> GetSpanInPattern(SingelRangeInfoOfTile infoTile, SingleRangeInfoOfPattern infoPattern,
            SingelRangeInfoOfTile nextInfoTile, bool left, bool isWidening)
        {
            PhxSpan<int> span = new PhxSpan<int>();
            // Every path begins with the pattern's needle count and then adjusts it.
            span.Count = infoPattern.countNeedles;
            if (left)
            {
                if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.Normal */)
                {
                    span.Start = infoPattern.position - infoPattern.countNeedles + 1;
                }
                else if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.AccMarksFrom ||
                    infoTile.rmItem.RangeMark == NeedleRangeMark.AccMarksTo ||
                    infoTile.rmItem.RangeMark == NeedleRangeMark.Backing */)
                {
                    SingelRangeInfoOfTile keepTile = nextInfoTile;
                    int numberOfNeedlesLeft = infoTile.span.Start + infoTile.span.Count - 1 - infoTile.position;
                    int numberOfNeedlesLeftKeep = 0;
                    if (keepTile != null)
                    {
                        numberOfNeedlesLeftKeep = keepTile.span.Start + keepTile.span.Count - 1 - keepTile.position;
                    }
                    span.Start = infoPattern.position - infoPattern.countNeedles + 1 + numberOfNeedlesLeftKeep;
                    span.Count -= numberOfNeedlesLeftKeep;
                    span.Count += numberOfNeedlesLeft;
                    if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.AccMarksFrom */ &&
                        isWidening &&
                        is1X1 &&
                        this.actInfoOfRange.shapeBorderOptions.Count == 1)
                    {
                        span.Start = infoPattern.position - infoPattern.countNeedles + 1;
                        span.Count = infoPattern.countNeedles + 1;
                    }
                }
                else if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.BackingEnd */)
                {
                    int numberOfNeedlesLeft = infoTile.span.Start + infoTile.span.Count - 1 - infoTile.position;
                    span.Start = infoPattern.position - infoPattern.countNeedles + 1;
                    span.Count += numberOfNeedlesLeft;
                }                
            }
            else
            {
                // On the right side the span begins at the pattern position itself.
                span.Start = infoPattern.position;
                if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.Normal */)
                {
                    span.Start = infoPattern.position;
                }
                else if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.AccMarksFrom ||
                    infoTile.rmItem.RangeMark == NeedleRangeMark.AccMarksTo ||
                    infoTile.rmItem.RangeMark == NeedleRangeMark.Backing */)
                {
                    SingelRangeInfoOfTile nextTile = nextInfoTile;
                    int numberOfNeedlesRight = infoTile.position - infoTile.span.Start;
                    int numberOfNeedlesRightKeep = 0;
                    if (nextTile != null)
                    {
                        numberOfNeedlesRightKeep = nextTile.position - nextTile.span.Start;
                    }
                    span.Start = infoPattern.position - numberOfNeedlesRight;
                    span.Count -= numberOfNeedlesRightKeep;
                    span.Count += numberOfNeedlesRight;
                }
                else if (false /* other version: infoTile.rmItem.RangeMark == NeedleRangeMark.BackingEnd */)
                {
                    int numberOfNeedlesRight = infoTile.position - infoTile.span.Start;
                    span.Start = infoPattern.position - numberOfNeedlesRight;
                    span.Count += numberOfNeedlesRight;
                }
            }
            return span;
        }

        /// <summary>
        /// Finds the outermost needle used by insert rows above refRow and returns the needle just
        /// outside it on the requested side.
        /// </summary>
        private int GetInsertPosForFollowUp(IRowData refRow, RangeInfoOfPattern infoOfRange, bool left)
        {
            int limitPos = 0;
            int startPos = 0;

            // On the left the minimum needle is wanted, so the search starts at Int32.MaxValue; on
            // the right it starts at 0 to collect a maximum.
            if (left)
                startPos = Int32.MaxValue;

            foreach (InsertRowInfo info in infoOfRange.insertedRowInfos.Where(entry => entry.rowInPattern.RowIndex < refRow.RowIndex && false /* other version: entry.mark == NeedleRangeMark.Backing */))
            {
                //our insert row
                IRowData rowInPattern = info.rowInPattern;

                INeedleDataNeedleActionFront actionsFront = rowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear actionsRear = rowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                if (left)
                {
                    // Scans the range from its left end and stops at the first needle that passes
                    // the check.
                    for (int i = infoOfRange.startPos; i < infoOfRange.startPos + infoOfRange.spanCount; i++)
                    {
                        if (true /* other version: actionsFront[i] != NeedleActionId.EngagedKnitting || actionsRear[i] != NeedleActionId.EngagedKnitting */)
                        {
                            limitPos = i;
                            break;
                        }
                    }
                    // Across all matching insert rows, the smallest limit is kept for the left
                    // side.
                    if (limitPos < startPos)
                        startPos = limitPos;
                }
                else
                {
                    // Scans the range from its right end inward and stops at the first needle that
                    // passes the check.
                    for (int i = infoOfRange.startPos + infoOfRange.spanCount - 1; i >= infoOfRange.startPos; i--)
                    {
                        if (true /* other version: actionsFront[i] != NeedleActionId.EngagedKnitting || actionsRear[i] != NeedleActionId.EngagedKnitting */)
                        {
                            limitPos = i;
                            break;
                        }
                    }
                    // For the right side, the largest limit across rows is kept.
                    if (limitPos > startPos)
                        startPos = limitPos;
                }
            }
            // When no insert row matches, the result is Int32.MaxValue - 1 on the left, and 1 (or
            // 2 for 1x1) on the right.
            if (left)
            {
                startPos--;
            }
            else
            {
                // The right side steps past the limit by two needles in 1x1 and by one otherwise.
                // Example: a limit of 40 gives 42 or 41.
                if (is1X1)
                    startPos += 2;
                else
                    startPos++;
            }
            return startPos;
        }
    }
}
