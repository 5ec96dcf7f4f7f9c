/*
 * Holds one row's pattern spans together with the needle data, knit-out metadata and Yc range data
 * tied to them, and copies or moves spans between two such rows. CopySpanTo and RemoveSpan do the
 * per-span work. The plural and Move methods call them in loops or pairs, so a move is a copy into
 * the destination followed by a removal here. Both single-span methods first check that the span
 * belongs to this row, and return false with nothing changed otherwise.
 */
using Phx.Components.Data;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class SrcAndDestDataRow
    {
        public IList<BindedPatternSpan> BindedPatternSpanList;
        public bool IsInsertedRow;
        public bool DoRemoveRow;

        public int OriginalRowIndex;
        public int OriginalVisRowNumber;
        public bool IsNewVisualRow;

        public HashSet<KnitInAndOutInfo> MetaDataKnitOutInfo { get; set; }
        public bool DoSuppressKnitIn { get; set; }

        public CarriageDirection? OriginalCarriageDirection;
        public CarriageDirection? CalculatedCarriageDirection;

        public INeedleDataKeKey NdKeKey { get; set; }
        public INeedleDataKeOffsetY NdKeOffsetY { get; set; }
        public INeedleDataFormModuleKey NdFormModuleKey { get; set; }

        public List<ShapeSpanData> ShapeSpans { get; set; }
        public List<YcRangeInfo> YcRangesOfRow;
        public bool IsCaSet;
        public bool IsVNeckStandardSituationFound;
        public bool IsBindOffInserted;

        public SrcAndDestDataRow(int originalRowIndex)
        {
            OriginalRowIndex = originalRowIndex;
            OriginalVisRowNumber = -1;
            IsNewVisualRow = true;

            BindedPatternSpanList = [];
            IsInsertedRow = false;
            DoRemoveRow = false;

            OriginalCarriageDirection = null;
            CalculatedCarriageDirection = null;

            MetaDataKnitOutInfo = null;
            DoSuppressKnitIn = false;

            // The needle data properties stay null here. They must be set before CopySpanTo or
            // RemoveSpan run, since both call GetWriteable on them.
            NdKeKey = null;
            NdKeOffsetY = null;
            NdFormModuleKey = null;

            ShapeSpans = [];
            YcRangesOfRow = [];
            IsCaSet = false;
            IsVNeckStandardSituationFound = false;
            IsBindOffInserted = false;
        }

        public bool MoveSpansTo(IList<BindedPatternSpan> moveSpans, SrcAndDestDataRow destData, bool moveKnitOutInfoOnlyIfLast)
        {
            var allOk = true;

            // Runs from the last span to the first, so the destination receives the spans in
            // reverse order. If moveSpans is this row's own BindedPatternSpanList, removing an
            // element does not shift the indices still to be visited. A failure is recorded but
            // the loop goes on, so the result is false if any span failed.
            for (var i = moveSpans.Count - 1; i >= 0; i--)
            {
                if (CopySpanTo(moveSpans.ElementAt(i), destData, moveKnitOutInfoOnlyIfLast) == false)
                {
                    allOk = false;
                }

                // Removal runs even when the copy failed; both fail for a span that is not in this
                // row's list.
                if (RemoveSpan(moveSpans.ElementAt(i), moveKnitOutInfoOnlyIfLast) == false)
                {
                    allOk = false;
                }
            }

            return allOk;
        }

        public bool MoveSpanTo(BindedPatternSpan moveSpan, SrcAndDestDataRow destData, bool moveKnitOutInfoOnlyIfLast)
        {
            // Unlike MoveSpansTo, this stops at the first failure, so a span that could not be
            // copied is not removed.
            if (CopySpanTo(moveSpan, destData, moveKnitOutInfoOnlyIfLast) == false)
            {
                return false;
            }

            if (RemoveSpan(moveSpan, moveKnitOutInfoOnlyIfLast) == false)
            {
                return false;
            }

            return true;
        }

        public bool CopySpansTo(IList<BindedPatternSpan> copySpans, SrcAndDestDataRow destData, bool copyKnitOutInfoOnlyIfLast)
        {
            var allOk = true;

            // Uses the same reverse order as MoveSpansTo, but this row keeps every span.
            for (var i = copySpans.Count - 1; i >= 0; i--)
            {
                if (CopySpanTo(copySpans.ElementAt(i), destData, copyKnitOutInfoOnlyIfLast) == false)
                {
                    allOk = false;
                }
            }

            return allOk;
        }

        public bool CopySpanTo(BindedPatternSpan copySpan, SrcAndDestDataRow destData, bool copyKnitOutInfoOnlyIfLast)
        {
            if (BindedPatternSpanList.Contains(copySpan) == false)
            {
                return false;
            }

            // The same span object is added, without a check for one already present, so both rows
            // hold it until the source removes it.
            destData.BindedPatternSpanList.Add(copySpan);

            // The needle data for the span's needle range is written into the writeable needle
            // data of the destination.
            destData.NdKeKey.GetWriteable().CopyFrom(copySpan.Span.Start, NdKeKey, copySpan.Span.Start, copySpan.Span.Count);
            destData.NdKeOffsetY.GetWriteable().CopyFrom(copySpan.Span.Start, NdKeOffsetY, copySpan.Span.Start, copySpan.Span.Count);
            destData.NdFormModuleKey.GetWriteable().CopyFrom(copySpan.Span.Start, NdFormModuleKey, copySpan.Span.Start, copySpan.Span.Count);

            if (MetaDataKnitOutInfo is not null)
            {
                // Only colours of the span that have a knit-out entry here are handled, with
                // entries matched by ColorKey.Key.
                foreach (var mainColor in copySpan.YcColorKeys.Where(color => MetaDataKnitOutInfo.Any(koi => koi.ColorKey.Key == color.Key)))
                {
                    // With the flag set, an entry stays behind while another span of this row
                    // still uses the colour, so it moves only with the last span carrying that
                    // colour. RemoveSpan applies the matching test after the span has left the
                    // list.
                    if (copyKnitOutInfoOnlyIfLast && BindedPatternSpanList.Any(ps => ps != copySpan && ps.YcColorKeys.Contains(mainColor)))
                    {
                        continue;
                    }

                    var metaKoi = MetaDataKnitOutInfo.FirstOrDefault(koi => koi.ColorKey.Key == mainColor.Key);
                    // The destination set is created on first use; as a HashSet, it ignores an
                    // entry that is already present.
                    destData.MetaDataKnitOutInfo ??= [];
                    destData.MetaDataKnitOutInfo.Add(metaKoi);
                }
            }

            if (YcRangesOfRow is not null)
            {
                // The end position is inclusive: a span with Start 10 and Count 5 covers needles
                // 10 to 14.
                CopyYcRangeDataTo(destData, copySpan.YcColorKeys, copySpan.Span.Start, copySpan.Span.Start + copySpan.Span.Count - 1);
            }

            return true;
        }

        public bool RemoveSpans(IList<BindedPatternSpan> spans, bool removeKnitOutInfoOnlyIfLast)
        {
            var allOk = true;

            // Each handled entry is removed from spans, so the caller's list ends up empty.
            while (spans.Any())
            {
                // A span whose start matches a Yc range start, or whose exclusive end matches a
                // range's exclusive end, is taken first; otherwise the last remaining span is
                // taken. For example, a span with Start 12 and Count 4 (end 16) is picked first if
                // some range has Start 12 or Start + Count equal to 16.
                var rs = spans.FirstOrDefault(rs => YcRangesOfRow is not null && YcRangesOfRow.Any(yc => yc.Span.Start == rs.Span.Start || yc.Span.Start + yc.Span.Count == rs.Span.Start + rs.Span.Count)) ?? spans.Last();

                if (RemoveSpan(rs, removeKnitOutInfoOnlyIfLast) == false)
                {
                    allOk = false;
                }

                spans.Remove(rs);
            }

            return allOk;
        }

        public bool RemoveSpan(BindedPatternSpan span, bool removeKnitOutInfoOnlyIfLast)
        {
            if (BindedPatternSpanList.Contains(span) == false)
            {
                return false;
            }

            // The span leaves the list before the knit-out check below, so that check sees only
            // the spans that remain.
            BindedPatternSpanList.Remove(span);

            // The span's needle range is cleared to empty keys and a zero offset.
            NdKeKey.GetWriteable().Fill(span.Span.Start, span.Span.Count, KeKey16.Empty);
            NdKeOffsetY.GetWriteable().Fill(span.Span.Start, span.Span.Count, 0);
            NdFormModuleKey.GetWriteable().Fill(span.Span.Start, span.Span.Count, KeKey16.Empty);

            if (MetaDataKnitOutInfo is not null)
            {
                foreach (var mainColor in span.YcColorKeys.Where(color => MetaDataKnitOutInfo.Any(koi => koi.ColorKey.Key == color.Key)))
                {
                    // With the flag set, an entry is kept while any remaining span still uses the
                    // colour.
                    if (removeKnitOutInfoOnlyIfLast && BindedPatternSpanList.Any(ps => ps.YcColorKeys.Contains(mainColor)))
                    {
                        continue;
                    }

                    var metaKoi = MetaDataKnitOutInfo.FirstOrDefault(koi => koi.ColorKey.Key == mainColor.Key);
                    MetaDataKnitOutInfo.Remove(metaKoi);
                }
            }

            if (YcRangesOfRow is not null)
            {
                RemoveYcRangeData(span.YcColorKeys, span.Span.Start, span.Span.Start + span.Span.Count - 1);
            }

            return true;
        }

        private void CopyYcRangeDataTo(SrcAndDestDataRow destData, IEnumerable<Key16> mainColors, int fromPos, int toPos)
        {
            // Picks ranges whose main colour is in mainColors and that overlap the inclusive range
            // fromPos..toPos.
            var srcYcrList = YcRangesOfRow.Where(ycr => mainColors.Contains((Key16)ycr.SingleMainYcColor) && fromPos <= ycr.Span.Start + ycr.Span.Count - 1 && !(toPos < ycr.Span.Start)).ToList();
            destData.YcRangesOfRow ??= [];

            // These two values are not reset per range. Each keeps the design colour from the last
            // range that had a used colour at the clipped start or end, or stays Empty when none
            // did.
            var bkImg = Key16.Empty.Key;
            var fkImg = Key16.Empty.Key;
            foreach (var srcRange in srcYcrList)
            {
                // Clips the range to the copied part: a range 8..20 with fromPos 10 and toPos 14
                // gives 10..14.
                var copyFromPos = Math.Max(fromPos, srcRange.Span.Start);
                var copyToPos = Math.Min(toPos, srcRange.Span.Start + srcRange.Span.Count - 1);

                var bkImgInfo = srcRange.UsedColors.FirstOrDefault(uc => uc.Span.Start <= copyFromPos && !(uc.Span.Start + uc.Span.Count - 1 < copyFromPos));
                if (bkImgInfo is not null)
                {
                    bkImg = bkImgInfo.DesignColor;
                }

                var fkImgInfo = srcRange.UsedColors.FirstOrDefault(uc => uc.Span.Start <= copyToPos && !(uc.Span.Start + uc.Span.Count - 1 < copyToPos));
                if (fkImgInfo is not null)
                {
                    fkImg = fkImgInfo.DesignColor;
                }

                YcRangeInfo destRange;
                // A destination range with the same main colour is reused, and the data is copied
                // into it. Otherwise a new range is built from the clipped start and count (14 -
                // 10 + 1 = 5 in the example), with the destination's row index.
                if (destData.YcRangesOfRow.Any(ycr => ycr.SingleMainYcColor == srcRange.SingleMainYcColor))
                {
                    destRange = destData.YcRangesOfRow.First(ycr => ycr.SingleMainYcColor == srcRange.SingleMainYcColor);
                }
                else
                {
                    destRange = new YcRangeInfo(srcRange.SingleMainYcColor, copyFromPos, copyToPos - copyFromPos + 1, srcRange.MultiPieceNumber, srcRange.KwPieceNumber, destData.OriginalRowIndex);
                    destData.YcRangesOfRow.Add(destRange);
                }

                srcRange.CopyDataTo(destRange, copyFromPos, copyToPos);
            }

            // Destination ranges ending just left of fromPos (Start + Count == fromPos, e.g. Start
            // 5 and Count 5 for fromPos 10) get bkImg as their right neighbour colour. Their
            // border, outside and spickel flags are cleared.
            foreach (var ycRange in destData.YcRangesOfRow.Where(ycr => ycr.Span.Start + ycr.Span.Count == fromPos))
            {
                ycRange.RightNeighbor.designColor = bkImg;

                ycRange.RightNeighbor.isBorder = false;
                ycRange.RightNeighbor.isOutside = false;
                ycRange.RightNeighbor.isSpickel = false;
            }

            // Likewise, ranges starting at toPos + 1 get fkImg as their left neighbour colour,
            // with the same flags cleared.
            foreach (var ycRange in destData.YcRangesOfRow.Where(ycr => ycr.Span.Start - 1 == toPos))
            {
                ycRange.LeftNeighbor.designColor = fkImg;

                ycRange.LeftNeighbor.isBorder = false;
                ycRange.LeftNeighbor.isOutside = false;
                ycRange.LeftNeighbor.isSpickel = false;
            }
        }

        private void RemoveYcRangeData(IEnumerable<Key16> mainColors, int fromPos, int toPos)
        {
            var ycRList = YcRangesOfRow
                .Where(ycr => mainColors.Contains((Key16)ycr.SingleMainYcColor) && fromPos <= ycr.Span.Start + ycr.Span.Count - 1 && !(toPos < ycr.Span.Start))
                .ToList();

            // A matching range lying wholly within fromPos..toPos is dropped. One that starts at
            // or after fromPos, or ends at or before toPos, has its data for those positions
            // removed by RemoveData. A range reaching past both ends matches neither branch and
            // stays unchanged.
            for (var i = ycRList.Count - 1; i >= 0; i--)
            {
                var ycr = ycRList[i];
                if (ycr.Span.Start >= fromPos && ycr.Span.Start + ycr.Span.Count - 1 <= toPos)
                {
                    YcRangesOfRow.Remove(ycr);
                }
                else if (ycr.Span.Start >= fromPos || ycr.Span.Start + ycr.Span.Count - 1 <= toPos)
                {
                    ycr.RemoveData(fromPos, toPos);
                }
            }
        }
    }
}
