/*
 * Serves pattern data to a reader while another thread may still be filling the storage. Calls
 * that need rows or fdf data spin on the storage's highest valid row, yielding with Sleep(0),
 * until the needed part is there. A row cursor lets GetNextRow return rows in order, from the
 * start or from a chosen row. Sizes, distances, flags, row id mapping and colors pass straight
 * through from the storage.
 */
using Dalranix.Direct3D;
using Dalranix.Cps.System;
using Dalranix.TranslationMemory;
using RowInfo = Phx.Components.UI.Views.GA_Processor.GA_Types.RowInfo;
using FdfInfo = Phx.Components.UI.Views.GA_Processor.GA_Types.FdfInfo;

namespace Phx.Components.UI.Views.GA_Processor
{
    // access class for above pattern storage:
    public class GA_PatternAccessViaPatternStorage : IGA_PatternAccess
    {
        // members
        protected IGA_PatternStorage patStore;
        /// <summary>
        /// Index of the row GetNextRow returns next; RestartFromFirstRow and StartFromGivenRow set
        /// it directly.
        /// </summary>
        protected int currentRow;
        /// <summary>
        /// Row count taken once in the constructor and used as the end of the cursor.
        /// </summary>
        protected int numRows;

        // ctor
        public GA_PatternAccessViaPatternStorage(IGA_PatternStorage store)
        {
            patStore = store;
            currentRow = 0;
            // Blocks until the storage reports at least row 0 as valid, so NumRows is read only
            // after the storage holds its first row.
            while (patStore.HighestValidRow < 0)
            {
                System.Threading.Thread.Sleep(0);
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
        public bool GetDimentsions(out float needleDist, out float bedDist)
        {
            needleDist = patStore.NeedleDistance;
            bedDist = patStore.BedDistance;

            return true;
        }
        public bool GetFdfInfos(out FdfInfo[] fdfInfos)
        {
            // Waits until the highest valid row is above the row count. For example, with 100 rows
            // it returns once HighestValidRow reaches 101, and only then are the fdf infos read.
            while (patStore.NumRows >= patStore.HighestValidRow)
            {
                System.Threading.Thread.Sleep(0);
            }
            fdfInfos = patStore.FdfInfos;
            return true;
        }
        public bool GetNextRow(ref RowInfo rowInfo)
        {
            // Ends at the row count cached in the constructor; a start row set at or past it also
            // ends here.
            if (currentRow >= numRows)
                return false;

            // Waits until the storage marks the wanted row valid, e.g. row 5 is returned only once
            // HighestValidRow is at least 5.
            while (currentRow > patStore.HighestValidRow)
            {
                System.Threading.Thread.Sleep(0);
            }

            rowInfo = patStore.RowInfos(currentRow);
            currentRow++;

            return true;
        }
        public void RestartFromFirstRow()
        {
            currentRow = 0;
        }
        public void StartFromGivenRow(int row)
        {
            currentRow = row;
        }
        public int GetFdfSchine(int fdfIndex)
        {
            while (patStore.NumRows >= patStore.HighestValidRow)
            {
                System.Threading.Thread.Sleep(0);
            }
            return patStore.FdfInfos[fdfIndex].Schiene;
        }
        public bool VisualRowsPresent()
        {
            // Returns once row 3 is valid or the highest valid row passes the row count, whichever
            // comes first, so a pattern shorter than that still gets an answer.
            while (patStore.HighestValidRow < 3 && patStore.NumRows >= patStore.HighestValidRow)
            {
                System.Threading.Thread.Sleep(0);
            }
            return patStore.IsVisualRowsPresent;
        }
        public int TransformRowIdToRowNumber(uint rowId)
        {
            return patStore.TransformRowIdToRowNumber(rowId);
        }
        public bool IsTechnicPattern()
        {
            return patStore.IsTechnicPattern;
        }
        public uint GetRgbColorForColorIndex(int ColorIndex)
        {
            return patStore.GetRgbColorForColorIndex(ColorIndex);
        }
    }
}
