/*
 * Marks which needles of the stored pattern belong to one placed knitting-element module, found
 * from a single key cell. Identify reads the KE key and X/Y offsets at the given cell, looks up
 * the module and walks the covered rows, building one needle bitmask per row. It also records the
 * covered rectangle and whether every expected cell matched. The query methods IsAt, IsBefore and
 * IsAfter only read those bitmasks, so they answer for the most recent Identify call. They return
 * false before any call or after an Identify that found nothing.
 */
#nullable enable

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Holds the result of the last Identify call in lineCache, isComplete and moduleArea, so one
    /// instance describes one module at a time.
    /// </summary>
    internal class ModuleIdentify : IModuleIdentify
    {
        /// <summary>
        /// Must be set before Identify runs, which dereferences it with the null-forgiving operator
        /// and reads its rows, sizes and project modules from it.
        /// </summary>
        public IStateDataBase? State { get; set; }

        /// <summary>
        /// Determines whether the identified module is at the specified needle in the specified row.
        /// </summary>
        /// <param name="needle">The needle.</param>
        /// <param name="row">The row.</param>
        /// <returns>
        ///   <c>true</c> if the module is at the specified needle and row; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAt(int needle, int row)
        {
            // Rows outside the identified module have no cache entry and count as not covered.
            if (lineCache.TryGetValue(row, out var rowData) == true)
            {
                // The needle indexes a BitArray sized to State.NrOfNeedles at identify time, so it
                // must lie within that width.
                return rowData[needle] == true;
            }

            return false;

        }

        /// <summary>
        /// Determines whether the identified ke or range code is in the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns>
        ///   <c>true</c> if the specified ke is at; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAt(int row)
        {
            // True as soon as any needle bit in that row's mask is set; a cached row whose mask is
            // all clear still gives false.
            if (lineCache.TryGetValue(row, out var rowData) == true)
            {
                for (int i = 0; i < rowData.Length; i++)
                {
                    if (rowData[i] == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if a row enumerated before the first key at or above row has any set bit.
        /// The loop stops at that key, so later entries are never examined.
        /// </summary>
        public bool IsBefore(int row)
        {
            foreach (KeyValuePair<int, BitArray> kvp in lineCache)
            {
                // Identify adds keys in ascending order from toRow, so this stop is meant to mark
                // the first cached row that is not below the given row.
                if (kvp.Key >= row)
                {
                    return false;
                }

                for (int i = 0; i < kvp.Value.Length; i++)
                {
                    if (kvp.Value[i] == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike IsBefore, this scans every entry and skips those at or below row, so it does not
        /// depend on the order keys are enumerated.
        /// </summary>
        public bool IsAfter(int row)
        {
            foreach (KeyValuePair<int, BitArray> kvp in lineCache)
            {
                if (kvp.Key > row)
                {
                    for (int i = 0; i < kvp.Value.Length; i++)
                    {
                        if (kvp.Value[i] == true)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps an absolute pattern row to a bitmask of the needles that belong to the identified
        /// module in that row. It is refilled by each Identify call.
        /// </summary>
        private readonly Dictionary<int, BitArray> lineCache = new Dictionary<int, BitArray>();

        /// <summary>
        /// Identifies the ke or range code's module.
        /// </summary>
        /// <param name="needle">The needle of the KE or range code to identify.</param>
        /// <param name="row">The row.</param>
        /// <returns>
        ///   <c>true</c> if the ke or range code could be identified, otherwise <c>false</c>.
        /// </returns>
        public bool Identify(int needle, int row)
        {
            // Copies the rows into an array so they can be indexed by absolute row number, both
            // here and for each covered row below.
            var rows = State!.Rows.ToArray();
            var currentRow = rows[row];

            var keKeySeq = currentRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            var keKey = keKeySeq[needle];
            // Cleared before the key check, so a failed Identify leaves no covered rows.
            // isComplete and moduleArea keep their values from the previous call.
            lineCache.Clear();
            // A key of zero means no knitting element is placed at this needle, and the method
            // returns false.
            if (keKey.Key != 0)
            {
                var knittingElementModule = State.PatternProject.ModuleCollection.GetRegionizedModule(keKeySeq[needle]);
                if (knittingElementModule != null)
                {
                    var keKeyOffsetXSeq = currentRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                    var keKeyOffsetYSeq = currentRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);

                    // The module's own design rows give the height it spans and, by index j, the
                    // design row matching each pattern row.
                    var designRows = knittingElementModule.StateData!.DesignRows;
                    int keOffsetX = keKeyOffsetXSeq[needle];
                    int keOffsetY = keKeyOffsetYSeq[needle];
                    // The Y offset says how many rows above the clicked cell the module starts.
                    // For row 5 with offset 2, the module starts at row 3; the value is clamped to
                    // 0 at the top edge.
                    int toRow = row - keOffsetY;
                    if (toRow < 0)
                    {
                        toRow = 0;
                    }

                    // This is an exclusive end row. With toRow 3 and 4 design rows it is 7, so
                    // rows 3 to 6 are covered, and it is capped at the pattern height.
                    int maxRows = toRow + designRows.Count;
                    if (maxRows > State.NrOfRows)
                    {
                        maxRows = State.NrOfRows;
                    }

                    // Modules without connections are split again by their first design row's
                    // range marks. Modules with connections use their drawing size and connection
                    // offset instead.
                    if (knittingElementModule.MetaData!.HasConnections == false)
                    {
                        var kndRangeMarks = knittingElementModule.StateData.DesignRows[0].GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);

                        var rangeMarks = kndRangeMarks.Occurrences;

                        // allNone is true when every mark in the first design row is
                        // NeedleRangeMark.None, meaning the module has no range markers.
                        var allNone = true;
                        foreach (NeedleRangeMark rangeMark in kndRangeMarks)
                        {
                            if (rangeMark != NeedleRangeMark.None)
                            {
                                allNone = false;
                                break;
                            }
                        }

                        // The lambda yields false for every element, so the All term is true only
                        // when Occurrences is empty. The non-short-circuit | evaluates both sides.
                        if (
                             rangeMarks.All(rm => false /* rm == NeedleRangeMark.Idle: other version, no such member here */)
                             | allNone
                            )
                        {
                            // Fixed-width case: the X offset locates the module's left edge. For
                            // needle 10 with offset 3, fromNeedle is 7; with module width 6,
                            // maxNeedles is 13 (exclusive), giving area (7, 3, 6, 4).
                            int fromNeedle = needle - keOffsetX;
                            if (fromNeedle < 0)
                            {
                                fromNeedle = 0;
                            }

                            int maxNeedles = fromNeedle + knittingElementModule.StateData.NrOfNeedles;
                            if (maxNeedles > State.NrOfNeedles)
                            {
                                maxNeedles = State.NrOfNeedles;
                            }

                            // Starts out true; any cell that should hold this module but holds
                            // another key or other offsets clears it.
                            isComplete = true;
                            moduleArea = new Int32Rect(fromNeedle, toRow, maxNeedles - fromNeedle, maxRows - toRow);

                            // j is both the row index into designRows and the Y offset the pattern
                            // cell must carry. i is the X offset relative to fromNeedle.
                            for (int j = 0; j < maxRows - toRow; j++)
                            {
                                var currentRow0 = rows[toRow + j];
                                var keKeySeq0 = currentRow0.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                                var keKeyOffsetXSeq0 = currentRow0.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                                var keKeyOffsetYSeq0 = currentRow0.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);

                                var designRow = designRows[j];

                                var symbolSequence = designRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                var needleActionsSequence = designRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

                                var bits = new BitArray(State.NrOfNeedles);
                                for (int i = 0; i < maxNeedles - fromNeedle; i++)
                                {
                                    // Only cells where the design row has a symbol or a front
                                    // needle action are checked, so empty parts of the design
                                    // neither set bits nor affect completeness.
                                    if (symbolSequence[i] != 0 || needleActionsSequence[i] != NeedleActionId.Not)
                                    {
                                        // A cell counts only if it carries the same key and its
                                        // X/Y offsets equal its position in the design. A copy of
                                        // the same module placed elsewhere therefore is not
                                        // counted.
                                        if (keKeySeq0[i + fromNeedle].Key == keKey.Key)
                                        {
                                            if (keKeyOffsetYSeq0[i + fromNeedle] == j)
                                            {
                                                if (keKeyOffsetXSeq0[i + fromNeedle] == i)
                                                {
                                                    bits.Set(i + fromNeedle, true);
                                                }
                                                else
                                                {
                                                    isComplete = false;
                                                }
                                            }
                                            else
                                            {
                                                isComplete = false;
                                            }
                                        }
                                        else
                                        {
                                            isComplete = false;
                                        }
                                    }
                                }

                                // Each covered row gets a fresh mask, so rows the module spans but
                                // where nothing matched are still present with all bits clear.
                                lineCache.Add(toRow + j, bits);
                            }
                        }
                        else
                        {
                            // Range-marked case: the width is not fixed. Each row is scanned
                            // outward from the given needle while the cells carry the same key.
                            isComplete = true;
                            // fromNeedle and maxNeedles are overwritten per row, so the final area
                            // uses the left and right edges found in the last covered row.
                            int fromNeedle = 0;
                            int maxNeedles = 0;

                            for (int j = 0; j < maxRows - toRow; j++)
                            {
                                var currentRow0 = rows[toRow + j];
                                var keKeySeq0 = currentRow0.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                                var keKeyOffsetXSeq0 = currentRow0.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                                var keKeyOffsetYSeq0 = currentRow0.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);

                                var bits = new BitArray(State.NrOfNeedles);
                                // The left scan walks from the needle toward needle 0 and sets
                                // bits for cells with this key and Y offset j. start records
                                // whether a cell with X offset 0 (the left edge of a repeat) was
                                // seen.
                                int i = needle;
                                bool start = false;
                                for (; i >= 0; i--)
                                {
                                    if (keKeySeq0[i].Key == keKey.Key)
                                    {
                                        if (keKeyOffsetYSeq0[i] == j)
                                        {
                                            if (keKeyOffsetXSeq0[i] == 0)
                                            {
                                                start = true;
                                            }

                                            bits.Set(i, true);
                                        }
                                        else
                                        {
                                            isComplete = false;
                                        }
                                    }
                                    else
                                    {
                                        // The first foreign cell ends the scan, and the range
                                        // begins one needle to its right. When no X offset 0 was
                                        // met on the way, the row is incomplete. If the scan
                                        // reaches needle 0 without a foreign cell, fromNeedle and
                                        // isComplete are left unchanged here.
                                        fromNeedle = i + 1;

                                        isComplete &= start;

                                        break;
                                    }
                                }

                                // The right scan restarts at the needle and keeps start from the
                                // left scan. The module's first-row range marks, indexed by each
                                // cell's X offset, decide where the range ends.
                                i = needle;
                                for (; i < keKeySeq0.Length; i++)
                                {
                                    if (keKeySeq0[i].Key == keKey.Key)
                                    {
                                        if (keKeyOffsetYSeq0[i] == j)
                                        {
                                            ushort offsetX = keKeyOffsetXSeq0[i];
                                            // After an EndRange mark has been passed, or a left
                                            // edge was found, a following StartRange mark belongs
                                            // to the next range, so the scan stops just before it.
                                            if (kndRangeMarks[offsetX] == NeedleRangeMark.EndRange)
                                            {
                                                start = true;
                                            }

                                            if (kndRangeMarks[offsetX] == NeedleRangeMark.StartRange & start == true)
                                            {
                                                maxNeedles = i - 1;
                                                break;
                                            }

                                            // An X offset of 0 to the right means a new repeat
                                            // begins, so the range ends one needle earlier. If
                                            // that happens at the needle itself, the right scan
                                            // sets no bit.
                                            if (offsetX == 0)
                                            {
                                                maxNeedles = i - 1;
                                                break;
                                            }

                                            bits.Set(i, true);
                                        }
                                        else
                                        {
                                            isComplete = false;
                                        }
                                    }
                                    else
                                    {
                                        // maxNeedles is inclusive here, so the area width below
                                        // adds 1. For fromNeedle 4 and maxNeedles 9, the width is
                                        // 6.
                                        maxNeedles = i - 1;
                                        isComplete &= start;

                                        break;
                                    }
                                }

                                lineCache.Add(toRow + j, bits);
                            }

                            moduleArea = new Int32Rect(fromNeedle, toRow, maxNeedles - fromNeedle + 1, maxRows - toRow);
                        }
                    }
                    else
                    {
                        // Connected modules take their extent from the drawn design size, and the
                        // connection offset shifts where column 0 of the design sits relative to
                        // the key's X offset.
                        var size = knittingElementModule.GetDrawingSizeOfKnittingElementDesign(out (int columnOffset, int rowOffset) connP0Offset);
                        int columnOffset = connP0Offset.columnOffset;
                        int rowOffset = connP0Offset.rowOffset;

                        // For needle 10, keOffsetX 4 and columnOffset 2, fromNeedle is 8. With
                        // width 9 and rowOffset 1, maxNeedles is 16, exclusive and capped at the
                        // pattern width.
                        int fromNeedle = needle - keOffsetX + columnOffset;
                        if (fromNeedle < 0)
                        {
                            fromNeedle = 0;
                        }

                        int maxNeedles = fromNeedle + size.Width - rowOffset;
                        if (maxNeedles > State.NrOfNeedles)
                        {
                            maxNeedles = State.NrOfNeedles;
                        }

                        isComplete = true;
                        // Unlike the first branch, every cell in the rectangle is checked, not
                        // only design cells with content. Any cell without this key clears
                        // isComplete.
                        moduleArea = new Int32Rect(fromNeedle, toRow, maxNeedles - fromNeedle, maxRows - toRow);

                        for (int j = 0; j < maxRows - toRow; j++)
                        {
                            var currentRow0 = rows[toRow + j];
                            var keKeySeq0 = currentRow0.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                            var keKeyOffsetXSeq0 = currentRow0.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                            var keKeyOffsetYSeq0 = currentRow0.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);

                            var bits = new BitArray(State.NrOfNeedles);
                            for (int i = 0; i < maxNeedles - fromNeedle; i++)
                            {
                                if (keKeySeq0[i + fromNeedle].Key == keKey.Key)
                                {
                                    if (keKeyOffsetYSeq0[i + fromNeedle] == j)
                                    {
                                        // The expected X offset is shifted by columnOffset,
                                        // matching the shift applied to fromNeedle above.
                                        if (keKeyOffsetXSeq0[i + fromNeedle] == i + columnOffset)
                                        {
                                            bits.Set(i + fromNeedle, true);
                                        }
                                        else
                                        {
                                            isComplete = false;
                                        }
                                    }
                                    else
                                    {
                                        isComplete = false;
                                    }
                                }
                                else
                                {
                                    isComplete = false;
                                }
                            }

                            lineCache.Add(toRow + j, bits);
                        }
                    }

                    // True whenever a module was found for the key, even when isComplete ended up
                    // false.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Set by each successful Identify; it is false if any checked cell in the module's area
        /// did not carry the expected key and offsets.
        /// </summary>
        private bool isComplete;

        /// <summary>
        /// The needle/row rectangle covered by the last identified module, with X as needle and Y
        /// as row, clamped to the pattern bounds.
        /// </summary>
        private Int32Rect moduleArea;

        /// <summary>
        /// Gets a value indicating whether the ke or range code is completely in each row.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is complete; otherwise, <c>false</c>.
        /// </value>
        public bool IsComplete => isComplete;

        /// <summary>
        /// Before any successful Identify this is the default empty rectangle.
        /// </summary>
        public Int32Rect ModuleArea => moduleArea;
    }
}
