/*
 * Copies comments from a design state onto the rows of an expanded or technic state. Each target
 * row links back to the design through its SourceNeedle data (design needle index) and its
 * SourceRow data (design row id). Both overloads do nothing when the design has no comments.
 * Otherwise they remove every existing target comment and map each design needle index to its
 * column id. Then, for each target needle whose source matches a design comment's row and column,
 * they add a clone placed at the target column and row.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal class StateCommentTransfer : IStateCommentTransfer
    {
        public void CopyComments(IDesignStateData designState, IExpandedStateData expandedState)
        {
            // Returning here leaves the target's existing comments in place when the design has
            // none.
            if (designState.Comments.Count == 0)
            {
                return;
            }
            // The ToList snapshot lets comments be removed without changing the collection being
            // enumerated.
            expandedState.Comments.ToList().ForEach(expandedState.RemoveComment);
            var designComments = designState.Comments.Select(a => (a.ColumnId, a.RowId, a)).ToList();

            // Covers needle indexes 0 to NrOfNeedles-1; source indexes outside that range fail the
            // ContainsKey check below and match nothing.
            var designColumnMap = new Dictionary<ushort, uint>();
            for (ushort i = 0; i < designState.NrOfNeedles; i++)
            {
                designColumnMap[i] = designState.GetColumnByIndex(i).ColumnId;
            }

            foreach (var row in expandedState.Rows)
            {

                if (!row.IsDefault(NeedleDataKind.SourceNeedle)
                    && !row.IsDefault(NeedleDataKind.SourceRow))
                {
                    // Entry x of both buffers describes target needle x: which design needle and
                    // which design row it came from.
                    row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).TryGetInternalBuffer(out ushort[] columnIndexes);
                    row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out uint[] rowsIds);
                    for (int x = 0; x < columnIndexes.Length; x++)
                    {
                        // For example, if needle 4 has source needle 2 and source row 17, and
                        // map[2] is column C, this picks the first design comment at row 17,
                        // column C.
                        var comment = designComments.FirstOrDefault(a => a.RowId == rowsIds[x]
                        && designColumnMap.ContainsKey(columnIndexes[x])
                        && a.ColumnId == designColumnMap[columnIndexes[x]]);
                        // FirstOrDefault on a tuple list yields the default tuple, whose a is
                        // null, when nothing matches.
                        if (comment.a != null)
                        {
                            var item = comment.a.PhxClone();
                            // The clone gets the id of the target column at index x and the target
                            // row's id.
                            item.ColumnId = expandedState.GetColumnByIndex(x).ColumnId;
                            item.RowId = row.RowId;
                            expandedState.AddComment(item, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same steps as the expanded overload, except that each matched design comment is taken
        /// out of the working list.
        /// </summary>
        public void CopyComments(IDesignStateData designState, ITechnicStateData technicState)
        {
            if (designState.Comments.Count == 0)
            {
                return;
            }
            technicState.Comments.ToList().ForEach(technicState.RemoveComment);
            var designComments = designState.Comments.Select(a => (a.ColumnId, a.RowId, a)).ToList();

            var designColumnMap = new Dictionary<ushort, uint>();
            for (ushort i = 0; i < designState.NrOfNeedles; i++)
            {
                designColumnMap[i] = designState.GetColumnByIndex(i).ColumnId;
            }

            foreach (var row in technicState.Rows)
            {

                if (!row.IsDefault(NeedleDataKind.SourceNeedle)
                    && !row.IsDefault(NeedleDataKind.SourceRow))
                {
                    row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).TryGetInternalBuffer(out ushort[] columnIndexes);
                    row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out uint[] rowsIds);
                    for (int x = 0; x < columnIndexes.Length; x++)
                    {
                        var comment = designComments.FirstOrDefault(a => a.RowId == rowsIds[x]
                        && designColumnMap.ContainsKey(columnIndexes[x])
                        && a.ColumnId == designColumnMap[columnIndexes[x]]);
                        if (comment.a != null)
                        {
                            var item = comment.a.PhxClone();
                            item.ColumnId = technicState.GetColumnByIndex(x).ColumnId;
                            item.RowId = row.RowId;
                            technicState.AddComment(item, false);
                            // Once removed, the design comment can't match again, so it is copied
                            // at most once. It goes to the first target needle reached in
                            // row-then-needle order that maps back to it.
                            designComments.Remove(comment);
                        }
                    }
                }
            }
        }
    }
}
