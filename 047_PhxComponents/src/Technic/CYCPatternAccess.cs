/*
 * Streams a pattern store's rows in order while the store may still be filling. It spin-waits with
 * Thread.Sleep(0) until the store reports the needed row as valid. The constructor blocks until at
 * least one row is valid and captures the row count at that point. GetNextRow advances a cursor,
 * and RestartFromFirstRow resets it. The fdf accessors wait until HighestValidRow exceeds NumRows
 * before reading FdfInfos.
 */
using System.Threading;
using Phx.Components.Data.PatternData.Config;

namespace Phx.Components.Technic
{
    /// A layer on top of CYCPatternStorage offering additional flow control to implement a streaming access to the pattern during simulation.
    public class CYCPatternAccess
    {
        protected CYCPatternStorage patStore;
        protected int currentRow;
        protected int numRows;

        public CYCPatternAccess(CYCPatternStorage store)
        {
            patStore = store;
            currentRow = 0;
            // Waits until row 0 or later is valid, so numRows is read only after the store has
            // begun reporting rows.
            while (patStore.HighestValidRow < 0)
            {
                Thread.Sleep(0);
            }
            numRows = patStore.NumRows;
        }
        public bool GetSizes(out int numRows, out int numCols, out int numBeds, out int numFdfs)
        {
            numRows = patStore.NumRows;
            numCols = patStore.NumCols;
            numBeds = patStore.NumBeds;
            numFdfs = patStore.NumFdfs;
            return true;
        }
        public int NumRows()
        {
            return numRows;
        }
        internal bool GetFdfInfos(out CYCFdfInfo[] fdfInfos)
        {
            // The fdf data is read only once HighestValidRow has moved past NumRows.
            while (patStore.NumRows >= patStore.HighestValidRow)
            {
                Thread.Sleep(0);
            }
            fdfInfos = patStore.FdfInfos;
            return true;
        }
        // returns false, when no more rows are available
        internal bool GetNextRow(ref CYCRowInfo rowInfo)
        {
            // The row count captured at construction limits the cursor, even if the store's
            // NumRows changes later.
            if (currentRow >= numRows)
            {
                return false;
            }
            // For example, with currentRow 5 and HighestValidRow 4, this waits until row 5 becomes
            // valid.
            while (currentRow > patStore.HighestValidRow)
            {
                Thread.Sleep(0);
            }
            rowInfo = patStore.RowInfos[currentRow];
            currentRow++;
            return true;
        }

        public void RestartFromFirstRow()
        {
            currentRow = 0;
        }
        public int GetFdfSchine(int fdfIndex)
        {
            while (patStore.NumRows >= patStore.HighestValidRow)
            {
                Thread.Sleep(0);
            }
            return patStore.FdfInfos[fdfIndex].Schiene;
        }
        public YcCombineKind GetYcCombineRule()
        {
            return patStore.YcCombineRule;
        }

        public int TransformRowIdToRowNumber(uint rowId)
        {
            return patStore.TransformRowIdToRowNumber(rowId);
        }
    }
}
