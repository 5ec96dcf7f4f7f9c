using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    internal partial class PatternElementTransformation
    {
        /// <summary>
        /// The "no layer" value of a row without a Kw layer setting (read as no match of L0/L1).
        /// </summary>
        private const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// Removes the suspend rows marked with the up arrow (SuspendRowsInsert's rows below the
        /// selection) inside the rectangle.
        /// </summary>
        private static void SuspendRowsDeleteWithUpArrow(IStateDataBase state, SuspendRect rect)
        {
            RemoveSuspendRows(state, rect, FormFlags.BasicSuspendUp);
        }

        /// <summary>
        /// Removes the suspend rows marked with the down arrow (SuspendRowsInsert's rows above the
        /// selection) inside the rectangle.
        /// </summary>
        private static void SuspendRowsDeleteWithDownArrow(IStateDataBase state, SuspendRect rect)
        {
            RemoveSuspendRows(state, rect, FormFlags.BasicSuspendDown);
        }

        /// <summary>
        /// Suspend rows are inserted as whole rows, each needle carrying the arrow flag, so a row of
        /// the rectangle whose every column carries the flag is removed as a whole.
        /// </summary>
        private static void RemoveSuspendRows(IStateDataBase state, SuspendRect rect, FormFlags flag)
        {
            List<int> rowsToRemove = new();
            for (int row = rect.firstRow; row <= rect.lastRow; row++)
            {
                FormFlags[] formFlags = state.GetRowByIndex(row).GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).ToArray();
                if (Enumerable.Range(rect.firstCol, rect.lastCol - rect.firstCol + 1).All(col => (formFlags[col] & flag) == flag))
                {
                    rowsToRemove.Add(row);
                }
            }
            if (rowsToRemove.Any())
            {
                state.RemoveRows(rowsToRemove);
            }
        }

        /// <summary>
        /// One row of a suspend row search: the column span of the suspend flags found in it and
        /// which directions were seen. The columns stay -1 while no flag is found.
        /// </summary>
        private struct SuspendRow
        {
            public int row;
            public int firstCol;
            public int lastCol;
            public bool isSuspendUp;
            public bool isSuspendDown;

            public SuspendRow(int row, int firstCol, int lastCol, bool isSuspendUp, bool isSuspendDown)
            {
                this.row = row;
                this.firstCol = firstCol;
                this.lastCol = lastCol;
                this.isSuspendUp = isSuspendUp;
                this.isSuspendDown = isSuspendDown;
            }

            public bool Defined => firstCol >= 0;
        }

        /// <summary>
        /// The outermost needles of a row that carry a form border colour, and their colours.
        /// </summary>
        private struct BorderColor
        {
            public int firstPos;
            public Key16 firstColor;
            public int lastPos;
            public Key16 lastColor;

            public void Init()
            {
                firstPos = -1;
                firstColor = Key16.Empty;
                lastPos = -1;
                lastColor = Key16.Empty;
            }

            public bool IsValid => firstPos >= 0 && lastPos >= 0;
        }

        /// <summary>
        /// A block of rows and needle columns. A class, because the arrow search widens the
        /// rectangles it keeps in its list through Merge.
        /// </summary>
        private class SuspendRect
        {
            public int firstRow;
            public int lastRow;
            public int firstCol;
            public int lastCol;

            public SuspendRect(int firstRow, int lastRow, int firstCol, int lastCol)
            {
                this.firstRow = firstRow;
                this.lastRow = lastRow;
                this.firstCol = firstCol;
                this.lastCol = lastCol;
            }

            /// <summary>
            /// Takes the column run firstCol..lastCol of the given row into this rectangle when it
            /// touches or overlaps its columns (the rectangle already spans every selected row).
            /// </summary>
            public bool Merge(int row, int runFirstCol, int runLastCol)
            {
                if (row < firstRow || row > lastRow || runLastCol < firstCol - 1 || runFirstCol > lastCol + 1)
                {
                    return false;
                }
                if (runFirstCol < firstCol)
                {
                    firstCol = runFirstCol;
                }
                if (runLastCol > lastCol)
                {
                    lastCol = runLastCol;
                }
                return true;
            }
        }
    }
}
