/*
 * Works out which rows and needles a statistics run should examine. The constructor starts with
 * the full row range and no mask. When anything is selected, it builds a per-row BitArray mask
 * from row, needle and column selection. When onlyShape is set, it replaces that mask with an
 * inside-shape mask. Both builders narrow MinRow and MaxRow to rows with a set bit and keep the
 * earlier values when they find none, so the order of assignments in the constructor matters.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Linq;

namespace Phx.Components.Business
{
    public class StatisticsToolStatusInformation
    {
        public StatisticsToolStatusInformation(IStateDataBase stateDataBase, bool onlyShape)
        {
            StateDataBase = stateDataBase;
            IsMinOneNeedleSelected = StateDataBase.IsSelected;
            MinRow = 0;
            MaxRow = stateDataBase.NrOfRows - 1;
            if (stateDataBase.IsSelected)
            {
                SelectionInformation = GetBitArrays(StateDataBase);
            }
            else
            {
                SelectionInformation = null;
            }
            // Checked after the selection branch, so the shape mask wins over any selection. If
            // the shape covers no needle, MinRow and MaxRow keep whatever values were set before.
            if (onlyShape)
            {
                SelectionInformation = GetInsideShapeArrays(StateDataBase);
            }
        }

        public IStateDataBase StateDataBase
        {
            get; set;
        }

        public bool IsMinOneNeedleSelected
        {
            get; set;
        }

        /// <summary>
        /// Indexed as [row][needle]. Null means no needle mask, which happens when nothing is
        /// selected and onlyShape is false.
        /// </summary>
        [CanBeNull]
        public BitArray[] SelectionInformation { get; set; }

        public int MinRow { get; set; }

        public int MaxRow { get; set; }

        /// <summary>
        /// Example: a span with Start 3 and Count 4 gives end 6 and sets bits 3 to 6, while Count 0
        /// gives end 2 and sets nothing. Testing every needle index against the span ignores any
        /// part lying outside 0..NrOfNeedles-1.
        /// </summary>
        private BitArray[] GetInsideShapeArrays(IStateDataBase stateDataBase)
        {
            var selectionInformation = new BitArray[stateDataBase.NrOfRows];

            for (int row = 0; row < stateDataBase.Rows.Count; row++)
            {
                var list = stateDataBase.Rows[row].GetInsideShapeSpans();

                selectionInformation[row] = new BitArray(stateDataBase.NrOfNeedles);

                foreach (var insideShapeSpan in list)
                {
                    var end = insideShapeSpan.Start + insideShapeSpan.Count - 1;
                    for (int i = 0; i < selectionInformation[row].Count; i++)
                    {
                        if (i >= insideShapeSpan.Start && i <= end)
                        {
                            selectionInformation[row][i] = true;
                        }
                    }
                }
            }

            //Determine max and min row
            for (int row = selectionInformation.Length - 1; row >= 0; row--)
            {
                // Scanned from the last row down, so the first hit is the highest row with any bit
                // set.
                if (selectionInformation[row].Cast<bool>().Any(b => b))
                {
                    MaxRow = row;
                    break;
                }
            }
            for (int row = 0; row < selectionInformation.Length; row++)
            {
                // Scanned from the top, so the first hit is the lowest row with any bit set.
                if (selectionInformation[row].Cast<bool>().Any(b => b))
                {
                    MinRow = row;
                    break;
                }
            }

            return selectionInformation;
        }

        /// <summary>
        /// A fully selected row sets all bits. Otherwise, a row with Selection needle data sets a
        /// bit wherever the value's lowest bit is 1, so values 1 and 3 select a needle and 2 does
        /// not. Remaining rows are all false. Example: selections in rows 2 and 5 give MinRow 2 and
        /// MaxRow 5.
        /// </summary>
        private BitArray[] GetBitArrays(IStateDataBase stateData)
        {
            var selectionInformation = new BitArray[stateData.NrOfRows];
            int minRow = Int32.MaxValue;
            int maxRow = Int32.MinValue;

            for (int i = 0; i < stateData.NrOfRows; i++)
            {
                if (stateData.Rows[i].IsRowSelected)
                {
                    selectionInformation[i] = new BitArray(stateData.NrOfNeedles, true);
                    // Rows are visited in ascending order, so the last assignment leaves the
                    // highest selected row.
                    maxRow = i;
                    minRow = Math.Min(i, minRow);
                }
                else if (stateData.Rows[i].UsedNeedleData.Contains(NeedleDataKind.Selection))
                {
                    var temp = stateData.Rows[i].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                        .Select(a => (((int)a) & 0x1) != 0).ToArray();
                    selectionInformation[i] = new BitArray(temp);
                    if (temp.Contains(true))
                    {
                        maxRow = i;
                        minRow = Math.Min(i, minRow);
                    }
                }
                else
                {
                    selectionInformation[i] = new BitArray(stateData.NrOfNeedles, false);
                }
            }

            // A selected needle column sets that needle in every row and widens the range to all
            // rows, overriding the row-based bounds.
            if (stateData.IsNeedleColumnSelected)
            {
                maxRow = stateData.NrOfRows - 1;
                minRow = 0;
                for (int i = 0; i < stateData.NrOfNeedles; i++)
                {
                    if (stateData.Columns[i].IsColumnSelected)
                    {
                        for (int j = 0; j < stateData.NrOfRows; j++)
                        {
                            selectionInformation[j][i] = true;
                        }
                    }
                }
            }

            // The sentinels survive only when no row had a set bit. In that case, the full range
            // set by the constructor stays.
            if (minRow != Int32.MaxValue)
            {
                MinRow = minRow;
            }

            if (maxRow != Int32.MinValue)
            {
                MaxRow = maxRow;
            }

            return selectionInformation;
        }
    }
}
