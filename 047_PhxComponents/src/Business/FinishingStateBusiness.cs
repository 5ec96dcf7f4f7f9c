namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Linq;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// Keeps the finishing data in place relative to the anchor of the pattern's first pending form
    /// when needles or rows are inserted into or removed from the design state. The design state
    /// already inserts and removes the same needles and rows in its finishing state; this class moves
    /// the finishing data on the anchor's far side back, so the form keeps its distance to the anchor
    /// (the callers split the removed ranges at the anchor: ascending at or above it, descending
    /// below it, the only order in which these moves keep every range's data). With no pending form
    /// nothing is moved, as the removal callers do not call without an anchor.
    /// </summary>
    [UsedImplicitly]
    internal class FinishingStateBusiness : IFinishingStateBusiness
    {
        public void MoveNeedleDataInFinishingStateAfterInsertOfNeedles(IFinishingStateData finishingState, int insertNeedleIndex, int insertWidth)
        {
            var anchor = finishingState.SinglePattern.PendingForms.FirstOrDefault()?.ColumnOfAnchor;
            if (anchor != null)
            {
                MoveNeedles(finishingState, PlanAfterInsert(anchor.ColumnIndex, insertNeedleIndex, insertWidth, finishingState.NrOfNeedles));
            }
        }

        public void MoveNeedleDataInFinishingStateBeforeRemovingNeedles(IFinishingStateData finishingState, int removeNeedleIndex, int width)
        {
            var anchor = finishingState.SinglePattern.PendingForms.FirstOrDefault()?.ColumnOfAnchor;
            if (anchor != null)
            {
                MoveNeedles(finishingState, PlanBeforeRemove(anchor.ColumnIndex, removeNeedleIndex, width, finishingState.NrOfNeedles));
            }
        }

        public void MoveRowsInFinishingStateAfterInsertOfRows(IFinishingStateData finishingState, int insertRowIndex, int insertHeight, bool isInsertAbove)
        {
            var anchor = finishingState.SinglePattern.PendingForms.FirstOrDefault()?.RowOfAnchor;
            if (anchor != null)
            {
                // The state inserts above insertRowIndex from the next row on, else at it.
                var firstNewRowIndex = isInsertAbove ? insertRowIndex + 1 : insertRowIndex;
                MoveRows(finishingState, PlanAfterInsert(anchor.RowIndex, firstNewRowIndex, insertHeight, finishingState.NrOfRows));
            }
        }

        public void MoveRowsInFinishingStateBeforeRemovingRows(IFinishingStateData finishingState, int removeRowIndex, int height)
        {
            var anchor = finishingState.SinglePattern.PendingForms.FirstOrDefault()?.RowOfAnchor;
            if (anchor != null)
            {
                MoveRows(finishingState, PlanBeforeRemove(anchor.RowIndex, removeRowIndex, height, finishingState.NrOfRows));
            }
        }

        /// <summary>
        /// After inserting count lines at firstNew (anchor index read after the insert): below the
        /// anchor, the lines under the insert move up by count; above it, the lines over the insert
        /// move down by count. The lines left free are cleared.
        /// </summary>
        private static (int From, int To, int Count, int ClearAt, int ClearCount) PlanAfterInsert(int anchorIndex, int firstNew, int count, int length)
        {
            if (count <= 0)
            {
                return (0, 0, 0, 0, 0);
            }

            return anchorIndex >= firstNew + count
                ? (0, count, firstNew, 0, count)
                : (firstNew + count, firstNew, length - firstNew - count, length - count, count);
        }

        /// <summary>
        /// Before removing count lines at start: at or above the anchor, the lines from start on move
        /// up by count (the topmost are dropped); below it, the lines under the range move down by
        /// count (the lowest are dropped). The removed lines take the old data with them.
        /// </summary>
        private static (int From, int To, int Count, int ClearAt, int ClearCount) PlanBeforeRemove(int anchorIndex, int start, int count, int length)
        {
            if (count <= 0)
            {
                return (0, 0, 0, 0, 0);
            }

            return start >= anchorIndex
                ? (start, start + count, length - start - count, 0, 0)
                : (count, 0, start, 0, 0);
        }

        private static void MoveNeedles(IFinishingStateData finishingState, (int From, int To, int Count, int ClearAt, int ClearCount) plan)
        {
            if (plan.Count <= 0 && plan.ClearCount <= 0)
            {
                return;
            }

            foreach (var row in finishingState.Rows)
            {
                foreach (var kind in row.UsedNeedleData.Where(kind => kind != NeedleDataKind.VisualSymbol))
                {
                    var data = row.GetOrDefault(kind);
                    var writeable = data.GetWriteable();
                    if (plan.Count > 0)
                    {
                        writeable.CopyFrom(plan.To, data, plan.From, plan.Count);
                    }

                    if (plan.ClearCount > 0)
                    {
                        writeable.Delete(plan.ClearAt, plan.ClearCount);
                    }

                    row.Set(kind, writeable);
                }
            }
        }

        private static void MoveRows(IFinishingStateData finishingState, (int From, int To, int Count, int ClearAt, int ClearCount) plan)
        {
            var rows = finishingState.Rows.ToArray();
            // The source rows' data is taken before any row is written, as the two blocks overlap.
            var moved = rows.Skip(plan.From).Take(plan.Count)
                .Select(row => row.UsedNeedleData.Where(kind => kind != NeedleDataKind.VisualSymbol).ToDictionary(kind => kind, kind => row.GetOrDefault(kind).PhxClone()))
                .ToArray();

            for (var i = 0; i < moved.Length; i++)
            {
                SetNeedleData(rows[plan.To + i], moved[i]);
            }

            for (var i = plan.ClearAt; i < plan.ClearAt + plan.ClearCount; i++)
            {
                SetNeedleData(rows[i], new Dictionary<NeedleDataKind, INeedleDataBaseRw>());
            }
        }

        private static void SetNeedleData(IRowData target, Dictionary<NeedleDataKind, INeedleDataBaseRw> data)
        {
            foreach (var kind in target.UsedNeedleData.Where(kind => kind != NeedleDataKind.VisualSymbol && !data.ContainsKey(kind)).ToArray())
            {
                target.Set(kind, null);
            }

            foreach (var entry in data)
            {
                target.Set(entry.Key, entry.Value);
            }
        }
    }
}
