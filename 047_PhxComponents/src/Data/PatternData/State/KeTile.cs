/*
 * Describes one tile of a pattern: a list of rows that point into StateData, a needle range from
 * FromNeedle to ToNeedle, repeat and search ranges, and attribute values. The query methods look
 * up each RowData.RowIndex through StateData.GetRowByIndex and read only rows marked as knit rows.
 * GetColors and GetCountKnittingRowsInsameDir compute their result on the first call and cache it
 * in private fields. GetAllKnittingColors builds on GetColors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.State
{
    public class KeTile
    {
        /// <summary>
        /// One row of the tile; RowIndex is the key passed to StateData.GetRowByIndex and the value
        /// that GetColors matches against.
        /// </summary>
        public class RowData
        {
            public int RowIndex;
            public SymbolId SymbolId;
            public IList<NeedleRangeMarkItem> RangeMarkRanges;
            public bool IsKnittingInRow;
            public bool IsCastOffLoopSinkingInRow;
            public bool IsTransferInRow;
        }

        public class NeedleRangeMarkItem
        {
            public int FromNeedle;
            public int ToNeedle;
            public NeedleRangeMark RangeMark;
        }

        public class AttributeValues
        {
            public IList<int> GaugeIdList;

            public IList<CarriageDirection> Directions;
            public AttribSide? Side;
            public KwLayer? KwLayer;
            public AttribGroup? Group;
            public int? ProcessingOrder;
            public int? ProcessingWidth;
            public int ColorCount;
            public JacquardPictureSide? JacquardPictureSide;
            public CompareAttribut? Comparison;
            public ushort CompareAttributValue;
            public PictureSide? FrontsPictureSide;
            public bool IsExtraRow;
            public ushort? RepetitionWidth;
            public AttribMultiGauge? MultigaugeProperty;
            public MultiGaugeNeedleBedSide? MultiGaugeNeedleBedSide;
            public bool IsSupportWeftInlayRow;
            public FdfAttribute? FdfAttrib;
            public bool IsForKnitInOutRows;
            public KwMasterAndDocking? KwMasterAndDocking;
        }

        /// <summary>
        /// Per-row color sets cached by GetColors, indexed in step with RowList; entries for rows
        /// that are missing or are not knit rows stay null.
        /// </summary>
        private Key16[][] RowColors;
        public List<RowData> RowList;
        public bool IsFunctionColumnAvailable;
        public int FunctionColumnIndex;
        public int RepeatColumnIndex;
        public int FromNeedle;
        public int ToNeedle;
        public IList<RepeatRowRange> RepeatRowRanges;
        public IList<SearchRowRange> SearchRowRanges;
        public AttributeValues AttribValues;
        public int? VisualRowCount;
        public int? LogicalVisualRowCount;
        public int TileNumber;
        public IStateDataBase StateData;
        public ModuleTypes ModuleType;
        public bool? HasAnyRepColorEdge;

        public int ExcessWidth;        // contains the number of excess needles used, positive or negative
        public int ShapeExcessWidth;   // contains the number of excess needles used for shaping operations, positive or negative

        /// <summary>
        /// Returns the distinct knitting colors of the row whose RowIndex matches, within the
        /// tile's needle range. Returns null when the tile has no rows or state data, when the row
        /// is not in RowList, or when it is not a knit row.
        /// </summary>
        public Key16[] GetColors(int rowIndex)
        {
            if (RowList == null || StateData == null)
            {
                return null;
            }
            int index;
            // The first call fills the cache for every row at once, using RowList, FromNeedle and
            // ToNeedle as they are at that moment; later calls only look up.
            if (null == RowColors)
            {
                RowColors = new Key16[RowList.Count][];
                index = 0;
                foreach (RowData rowData in RowList)
                {
                    IRowData row = StateData.GetRowByIndex(rowData.RowIndex);
                    if (row != null && row.IsKnitRow)
                    {
                        // FromNeedle counts from 1: with FromNeedle 3 and ToNeedle 5 the query
                        // skips two entries and takes three, zero-based positions 2 to 4. Empty
                        // keys and colors that are not knitting colors are left out, and the hash
                        // set removes repeats.
                        var hashSet =
                            row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                .Skip(FromNeedle - 1)
                                .Take(ToNeedle - FromNeedle + 1)
                                .Where(i => i.Key != Key16.Empty.Key && i.IsKnittingColor())
                                .ToHashSet();
                        RowColors[index] = hashSet.ToArray();
                    }
                    // The index also advances for skipped rows, so RowColors stays aligned with
                    // RowList.
                    index++;
                }
            }
            // The first RowList entry with the matching RowIndex decides which cached set is
            // returned.
            index = Array.FindIndex(RowList.ToArray(), i => i.RowIndex == rowIndex);
            if (-1 == index)
            {
                return null;
            }
            return RowColors[index];
        }

        /// <summary>
        /// Joins the colors of all rows that have an execute-row symbol and are knit rows. Returns
        /// an empty array when no row qualifies and null when there are no rows or no state data.
        /// </summary>
        public Key16[] GetAllKnittingColors()
        {
            if (RowList == null || StateData == null)
            {
                return null;
            }

            HashSet<Key16> colors = new HashSet<Key16>();
            foreach (var rowData in RowList.ToArray())
            {
                if (KnittingElementDataExtensions.IsExecuteRowSymbol(rowData.SymbolId))
                {
                    IRowData row = StateData.GetRowByIndex(rowData.RowIndex);
                    if (row != null && row.IsKnitRow)
                    {
                        Key16[] columns = GetColors(rowData.RowIndex);
                        if (columns != null)
                        {
                            foreach (var c in columns)
                            {
                                colors.Add(c);
                            }
                        }
                    }
                }
            }
            return colors.ToArray();
        }

        /// <summary>
        /// -1 means not yet computed; once a value is set, every later call reuses it.
        /// </summary>
        private int CountKnittingRowsInsameDir = -1;
        /// <summary>
        /// Counts how many leading knitting rows in RowList share the carriage direction of the
        /// first such row; returns -1 when there are no rows or no state data.
        /// </summary>
        public int GetCountKnittingRowsInsameDir()
        {
            if (RowList == null || StateData == null)
            {
                return -1;
            }
            if (-1 < CountKnittingRowsInsameDir)
            {
                return CountKnittingRowsInsameDir;
            }
            // Rows that are left out map to null and are filtered afterwards, which leaves
            // anonymous direction holders in RowList order.
            var directions = RowList.Select(s =>
            {
                IRowData row = StateData.GetRowByIndex(s.RowIndex);
                if (row != null && row.IsKnitRow)
                {
                    IControlDataCarriageDirection ctrRow = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    // Only LeftToRight and RightToLeft rows take part; knit rows with any other
                    // direction and non-knit rows are dropped before counting, not treated as a
                    // break in the run.
                    if (ctrRow.CarriageDirectionInstruction == CarriageDirection.LeftToRight || ctrRow.CarriageDirectionInstruction == CarriageDirection.RightToLeft)
                    {
                        return new { dir = ctrRow.CarriageDirectionInstruction };
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }).Where(i => i != null).ToList();
            if (!directions.Any())
            {
                // When no row qualifies the result is 0, and it is cached like any other result.
                CountKnittingRowsInsameDir = 0;
                return CountKnittingRowsInsameDir;
            }
            var dir = directions[0];
            // For LeftToRight, LeftToRight, RightToLeft, LeftToRight the result is 2.
            CountKnittingRowsInsameDir = directions.TakeWhile(i => dir.dir == i.dir).Count();
            return CountKnittingRowsInsameDir;
        }
    }
}
