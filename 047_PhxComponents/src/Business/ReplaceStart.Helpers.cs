using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// Helpers the pieces call and no file holds, written from their callers: the graded start's
    /// row clearing (ReplaceStart.GradedStart) and the segment filling of a gap between two shapes
    /// (ReplaceStart.RepeatRangesAndExcessWidth), placed as the first pass of ComputeRepeatRangesForAlternativeEndSegments
    /// places the segments inside a shape.
    /// </summary>
    partial class ReplaceStart
    {
        /// <summary>
        /// Resets the needle data of count rows from fromRowIndex to their defaults, so the start
        /// is written into clean rows.
        /// </summary>
        private static void ClearRows(IStateDataBase state, int fromRowIndex, int count)
        {
            for (var rowIndex = fromRowIndex; rowIndex < fromRowIndex + count && rowIndex < state.NrOfRows; rowIndex++)
            {
                state.GetRowByIndex(rowIndex).ResetNeedleData(0, state.NrOfNeedles, false, Array.Empty<NeedleDataKind>());
            }
        }

        /// <summary>
        /// Places the fixed segment at the left end of the gap (as much of it as fits).
        /// </summary>
        private static void FillFixedLeft(ref List<RowRangeInfo> rangeList, PhxSpan<int>[] insideShapeSpans, PhxSpan<int> formInfoCenter,
            IRepeatSegment fixLeftSegment, IStateDataBase targetStateData)
        {
            if (fixLeftSegment == null || formInfoCenter.Count <= 0)
            {
                return;
            }

            var length = Math.Min(fixLeftSegment.Count, formInfoCenter.Count);
            rangeList.Add(new RowRangeInfo
            {
                ToPosPattern = formInfoCenter.Start,
                CountInsert = 1,
                FromPosKe = fixLeftSegment.StartPosition,
                Length = length,
            });
        }

        /// <summary>
        /// Places the fixed segment at the right end of the gap; when it does not fit, its
        /// trailing columns are taken, so it still ends at the gap's right end.
        /// </summary>
        private static void FillFixedRight(ref List<RowRangeInfo> rangeList, PhxSpan<int>[] insideShapeSpans, PhxSpan<int> formInfoCenter,
            IRepeatSegment fixRightSegment, IStateDataBase targetStateData)
        {
            if (fixRightSegment == null || formInfoCenter.Count <= 0)
            {
                return;
            }

            var length = Math.Min(fixRightSegment.Count, formInfoCenter.Count);
            rangeList.Add(new RowRangeInfo
            {
                ToPosPattern = formInfoCenter.Start + formInfoCenter.Count - length,
                CountInsert = 1,
                FromPosKe = fixRightSegment.StartPosition + fixRightSegment.Count - length,
                Length = length,
            });
        }

        /// <summary>
        /// Fills the part of the gap that the fixed segments left free with whole repeats of the
        /// repetition segment and one partial repeat: left to right the partial piece is the
        /// segment's leading part at the right end, right to left its trailing part at the left end.
        /// </summary>
        private static void FillRepeatInFormArea(ref List<RowRangeInfo> rangeList, PhxSpan<int> formInfoCenter, IRepeatSegment primarySegment)
        {
            if (primarySegment == null || primarySegment.Count <= 0 || formInfoCenter.Count <= 0)
            {
                return;
            }

            var occupied = new HashSet<int>(rangeList.SelectMany(range => Enumerable.Range(range.ToPosPattern, range.Length * range.CountInsert)));
            var start = formInfoCenter.Start;
            var end = formInfoCenter.Start + formInfoCenter.Count - 1;
            while (start <= end && occupied.Contains(start))
            {
                start++;
            }

            while (end >= start && occupied.Contains(end))
            {
                end--;
            }

            var freeCount = end - start + 1;
            if (freeCount <= 0)
            {
                return;
            }

            var numberOfRepeat = freeCount / primarySegment.Count;
            var rest = freeCount % primarySegment.Count;
            var x = start;
            if (rest > 0 && primarySegment.RepeatDirection != RepeatDirection.LeftToRight)
            {
                rangeList.Add(new RowRangeInfo { ToPosPattern = x, CountInsert = 1, FromPosKe = primarySegment.StartPosition + primarySegment.Count - rest, Length = rest });
                x += rest;
            }

            if (numberOfRepeat > 0)
            {
                rangeList.Add(new RowRangeInfo { ToPosPattern = x, CountInsert = numberOfRepeat, FromPosKe = primarySegment.StartPosition, Length = primarySegment.Count });
                x += numberOfRepeat * primarySegment.Count;
            }

            if (rest > 0 && primarySegment.RepeatDirection == RepeatDirection.LeftToRight)
            {
                rangeList.Add(new RowRangeInfo { ToPosPattern = x, CountInsert = 1, FromPosKe = primarySegment.StartPosition, Length = rest });
            }
        }
    }
}
