/*
 * Maps a needle position, given as a row uid and needle index, from one state of a pattern to an
 * equivalent row and needle index in another state. Positions are translated through each row's
 * per-needle source-row and source-needle data, which tie technic, expanded and recolor rows back
 * to design row uids and design needles. The checks run in a fixed order: the same state, then an
 * expanded, technic, design or recolor target. Each branch returns on success, and a branch that
 * finds nothing lets the search continue with the later ones. The lookups into expanded states are
 * done only while a read lock is held on the pattern order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Provides methods to transform needle positions in one
    /// state to equivalent needle positions in a different state
    /// of the same pattern.
    /// </summary>
    public static class NeedlePositionStateTransformer
    {
        /// <summary>
        /// Transforms a specified position in a source needle data collection for flat needle placements (like rows and needles) belonging to
        /// a given source state to an equivalent row/needle index in a different (but compatible) target state of the same pattern.
        /// </summary>
        /// <param name="sourceState">Source state the given row and needle belong to.
        /// If null, the method returns false and both target indices are -1.</param>
        /// <param name="sourceRowId">Uid of the row in the source state.</param>
        /// <param name="sourceNeedleIndex">The needle index to transform to an equivalent needle index in the target state.
        /// If not below the number of needles of the source state, the method returns false and both target indices are -1.</param>
        /// <param name="targetState">Target state to find the equivalent position in.
        /// If null, the method returns false and both target indices are -1.</param>
        /// <param name="targetRowIndex">The row index of the equivalent position in the target state, or -1.</param>
        /// <param name="targetNeedleIndex">The needle index of the equivalent position in the target state, or -1.</param>
        /// <returns>True if an equivalent position was found, otherwise false.</returns>
        public static bool TryTransformPosition(IStateDataBase sourceState, uint sourceRowId, ushort sourceNeedleIndex,
            IStateDataBase targetState, out int targetRowIndex, out int targetNeedleIndex)
        {
            var sourceKey = sourceRowId;
            // Null states, or a needle index at or beyond the source needle count, skip every
            // lookup and reach the -1/false result at the end.
            if (sourceState != null && targetState != null && sourceState.NrOfNeedles > sourceNeedleIndex)
            {
                // In the same state the needle index is kept as it is and only the row uid is
                // resolved. If the uid is not found, the later branches still run and may
                // overwrite the needle index.
                if (sourceState == targetState)
                {
                    targetNeedleIndex = sourceNeedleIndex;
                    var directRow = targetState.GetRowByUid(sourceKey);
                    if (directRow != null)
                    {
                        targetRowIndex = directRow.RowIndex;
                        return true;
                    }
                }

                if (targetState is IExpandedStateData { SinglePattern: var targetPattern } expandedState)
                {
                    // The lock is tried with timeout 0. When that returns false, the whole
                    // expanded lookup is skipped and the search moves on to the later target
                    // kinds. The try/finally is entered only after a successful enter, so
                    // ExitReadLock always pairs with it.
                    if (targetPattern.Order.LockForExpandedStates.TryEnterReadLock(0))
                        try
                        {
                            // The rows are copied once while the read lock is held, and both
                            // searches below use this snapshot.
                            var rows = expandedState.Rows.ToArray();

                            if (targetPattern.DesignState == sourceState)
                            {
                                // For a design source, the first expanded row is taken whose
                                // source-row data contains the uid and whose source-needle data
                                // contains the needle. The target needle is where that design
                                // needle sits in the row, found with IndexOf.
                                var resultDesignRow = rows.FirstOrDefault(row =>
                                    row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(sourceKey) &&
                                    row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).Occurrences.Contains(sourceNeedleIndex));
                                if (resultDesignRow != null)
                                {
                                    targetRowIndex = resultDesignRow.RowIndex;
                                    targetNeedleIndex = resultDesignRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).IndexOf(sourceNeedleIndex);
                                    return true;
                                }
                            }

                            if (targetPattern.TechnicState == sourceState)
                            {
                                // For a technic source, the position is first mapped back to a
                                // design row uid and design needle by reading the source data at
                                // the source needle. That pair is then searched for like a design
                                // position.
                                var transitionRow = sourceState.GetRowByUid(sourceKey);
                                if (transitionRow != null)
                                {
                                    var mappedDesignRowId = transitionRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetAt(sourceNeedleIndex);
                                    var mappedDesignNeedleIndex = transitionRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetAt(sourceNeedleIndex);
                                    var resultDesignRow = rows.FirstOrDefault(row =>
                                        row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(mappedDesignRowId) &&
                                        row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).Occurrences.Contains(mappedDesignNeedleIndex));
                                    if (resultDesignRow != null)
                                    {
                                        targetRowIndex = resultDesignRow.RowIndex;
                                        targetNeedleIndex =
                                            resultDesignRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).IndexOf(mappedDesignNeedleIndex);
                                        return true;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            targetPattern.Order.LockForExpandedStates.ExitReadLock();
                        }
                }

                // This branch handles a technic target and runs only when the target has at least
                // one row.
                if (targetState is ITechnicStateData { Rows: not null } technicState && 
                    technicState.Rows.Any())
                {
                    var rows = technicState.Rows.ToArray();

                    if (technicState.SinglePattern.DesignState == sourceState)
                    {
                        // One design position can appear in several technic rows, so all of them
                        // are gathered before one is chosen.
                        var directTechnicRows = rows.Where(row =>
                                row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(sourceKey) &&
                                row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).Occurrences.Contains(sourceNeedleIndex))
                            .ToArray();

                        var sourceDirectTechnicRow = sourceState.GetRowByUid(sourceKey);
                        if (sourceDirectTechnicRow != null && directTechnicRows.Any())
                        {
                            var colorKeys = sourceDirectTechnicRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                            // If the design row's front colours do not reach the source needle,
                            // this branch chooses nothing and the later branches run.
                            if (colorKeys.Length > sourceNeedleIndex)
                            {
                                var srcColor = colorKeys[sourceNeedleIndex].Key;
                                var directTechnicRowAndColorsAndIndices = new List<(IRowData row, int targetIndex, ushort color)>();

                                foreach (var row in directTechnicRows)
                                {
                                    // targetNeedleIndex serves only as a scratch variable here.
                                    // Its final value is set after the choice below.
                                    targetNeedleIndex = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).IndexOf(sourceNeedleIndex);
                                    var trgColor = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront)[targetNeedleIndex].Key;

                                    directTechnicRowAndColorsAndIndices.Add((row, targetNeedleIndex, trgColor));
                                }

                                // Example: with source colour key 3 and candidate rows A (key 2)
                                // and B (key 3) at their mapped needles, B is chosen. If no
                                // candidate has key 3, the first candidate, A, is used. A miss
                                // gives the default tuple, whose row is null.
                                var sameColorResult = directTechnicRowAndColorsAndIndices.FirstOrDefault(a => a.color == srcColor);

                                var resultDirectTechnicRow = sameColorResult.row;
                                var resultDirectTechnicRowIndex = sameColorResult.targetIndex;

                                // directTechnicRows is non-empty at this point, so this fallback
                                // always yields a row.
                                if (resultDirectTechnicRow == null)
                                {
                                    var first = directTechnicRowAndColorsAndIndices.FirstOrDefault();
                                    resultDirectTechnicRow = first.row;
                                    resultDirectTechnicRowIndex = first.targetIndex;
                                }

                                targetRowIndex = resultDirectTechnicRow.RowIndex;
                                targetNeedleIndex = resultDirectTechnicRowIndex;
                                return true;
                            }
                        }
                    }

                    // Because of the &&, the lock is attempted only when the source really is the
                    // expanded state. The finally therefore runs only after a successful enter.
                    if (technicState.SinglePattern.ExpandedState == sourceState &&
                        technicState.SinglePattern.ExpandedState.SinglePattern.Order.LockForExpandedStates.
                            TryEnterReadLock(0))
                        try
                        {
                            // This uses the same two steps as the technic-source case. The
                            // expanded position is mapped to a design uid and needle, then the
                            // technic rows are searched for that pair.
                            var transitionRow = sourceState.GetRowByUid(sourceKey);
                            if (transitionRow != null)
                            {
                                var mappedDesignRowId = transitionRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetAt(sourceNeedleIndex);
                                var mappedDesignNeedleIndex = transitionRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetAt(sourceNeedleIndex);
                                var resultTechnicRow = rows.FirstOrDefault(row =>
                                    row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(mappedDesignRowId) &&
                                    row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).Occurrences.Contains(mappedDesignNeedleIndex));
                                if (resultTechnicRow != null)
                                {
                                    targetRowIndex = resultTechnicRow.RowIndex;
                                    targetNeedleIndex = resultTechnicRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).IndexOf(mappedDesignNeedleIndex);
                                    return true;
                                }
                            }
                        }
                        finally
                        {
                            technicState.SinglePattern.ExpandedState.SinglePattern.Order.LockForExpandedStates.ExitReadLock();
                        }
                }

                // For a design target no search is needed. The source row's per-needle data
                // already names the design row uid and design needle, so the needle comes from
                // GetAt and not from IndexOf.
                if (targetState is IDesignStateData designState)
                {
                    if (designState.SinglePattern != null)
                    {
                        if (sourceState.GetRowByUid(sourceKey) is { } sourceDesignRow)
                        {
                            var mappedDesignRowId = sourceDesignRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetAt(sourceNeedleIndex);
                            if (designState.GetRowByUid(mappedDesignRowId) is { } resultDesignRow)
                            {
                                targetRowIndex = resultDesignRow.RowIndex;
                                targetNeedleIndex = sourceDesignRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetAt(sourceNeedleIndex);
                                return true;
                            }
                        }
                    }
                }

                if (targetState is IRecolorSlimStateData { Rows: not null } recolorState && 
                    recolorState.Rows.Any())
                {
                    // The source must be a single-pattern state that contains the row uid,
                    // otherwise this branch is skipped.
                    if (sourceState is ISinglePatternStateDataBase singlePatternState && singlePatternState.GetRowByUid(sourceKey) is { } sourceSinglePatternRow)
                    {
                        var rows = recolorState.Rows.ToArray();

                        var designRowId = sourceKey;
                        var designNeedleIndex = sourceNeedleIndex;
                        if (singlePatternState.StateKind != StateKind.Design) // Note: Technic states contains only technic indices like color, needle model, ...
                        {
                            designRowId = sourceSinglePatternRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetAt(sourceNeedleIndex);
                            designNeedleIndex = sourceSinglePatternRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetAt(sourceNeedleIndex);
                        }

                        // Only the pattern key and the design position are compared here, and the
                        // first row that matches both is taken.
                        var mappedRowWithSameColor = rows.FirstOrDefault(row =>
                            singlePatternState.SinglePattern.Key.Equals(row.RegionOrSinglePatternKey) && // in case the incoming data is containing multiple regions from this source pattern
                            row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(designRowId) &&
                            row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).Occurrences.Contains(designNeedleIndex));
                        if (mappedRowWithSameColor != null)
                        {
                            targetRowIndex = mappedRowWithSameColor.RowIndex;
                            targetNeedleIndex = mappedRowWithSameColor.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).IndexOf(designNeedleIndex);
                            return true;
                        }
                    }
                }
            }

            // This is reached whenever no branch returned. It ensures both out values are assigned
            // on every path.
            targetNeedleIndex = -1;
            targetRowIndex = -1;
            return false;
        }
    }
}
