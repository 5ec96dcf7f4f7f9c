using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Business
{
    /// <summary>
    /// General formShape element infos
    /// </summary>
    internal class RasterFormShapeElementInfo
    {
        /// <summary>
        /// The first valid row index in the matrix
        /// </summary>
        internal int FirstValidRow = int.MaxValue;

        /// <summary>
        /// The first valid column index in the matrix
        /// </summary>
        internal int FirstValidColumn = int.MaxValue;

        /// <summary>
        /// The matrix
        /// </summary>
        internal LineMatrix[,] Matrix;

        /// <summary>
        /// The start X position
        /// </summary>
        internal int PositionX;

        /// <summary>
        /// The start Y position
        /// </summary>
        internal int PositionY;

        /// <summary>
        /// The border
        /// </summary>
        internal RasterBorderType Border;

        /// <summary>
        /// Direction of the most recent horizontal and vertical moves; DoRasterize reads these to
        /// decide which cell border the next segment lands on.
        /// </summary>
        internal DirectionKind LastDirectionX;
        internal DirectionKind LastDirectionY;
        /// <summary>
        /// Upper column and row bounds scanned by GetFields, GetFirstInside and GetLastInside,
        /// inclusive on both ends.
        /// </summary>
        internal int LastValidRow;
        internal int LastValidColumn;

        internal int LogicalLeft;
        internal int LogicalBottom;

        /// <summary>
        /// For a fair isle jag pattern the beginning and ending needles of the jag pattern are measured (number of needle diff) and the formula
        /// to calculate the border is applied to the jag pattern by:
        /// - StepsTotal: Total steps to move to the left or right border.
        /// - StepsCalculated: Steps already calculated.
        /// - BorderStepWidth: Length of one border step.
        /// - StartNeedleFirstStep: If the jag does not start at needle 0,
        ///      the remaining needles must be added as offset on the first border step.
        /// - border         | step width  | #steps  | total
        ///   -------------- | ----------- | ------- | -----
        ///   Jag with 4 ns  |   2         | 2       | 4
        ///   Jag with 20 ns |   10        | 2       | 20
        ///   Jag with 36 ns |   18        | 2       | 36
        ///   Jag with 111 ns |  27        | 4       | 108 && 3
        ///   Jag with 146 ns |  35        | 4       | 140 && 6
        /// - Remarks: Gray Elements are displayed in the images by "=". Border Lines including the jag end at the border "|".
        /// </summary>
        internal struct JagMainLineCalcData(bool init)
        {
          /// <summary>
          /// All counters start at zero; the bool passed to the primary constructor is not used by
          /// any field initializer.
          /// </summary>
          public ushort StepsCalculated = 0;
            public ushort StepsTotal = 0;
            public ushort BorderStepWidth = 0;
            public ushort BorderStepWidthLastStep = 0;
            public int StartNeedleFirstStep = 0;
        }

        /// <summary>
        /// For each jag line an array BorderStepWidthCalcData is appended to the dictionary.
        /// Key = MainLineKey (2-Byte Integer)
        /// </summary>
        internal class FairIsleJagCalculationData
        {
            /// <summary>
            /// One calculation entry per main line key; entries are value types, so a changed entry
            /// must be written back into the dictionary.
            /// </summary>
            public Dictionary<Key16, JagMainLineCalcData> JagMainLineData;
            public bool ErrorMessageDataIsNotMatchingIsDisplayed;

            public FairIsleJagCalculationData()
            {
                JagMainLineData = [];
                ErrorMessageDataIsNotMatchingIsDisplayed = false;
            }
        }

        /// <summary>
        /// Get all fields of a row
        /// </summary>
        /// <param name="rowIndex">Row index</param>
        /// <returns>Order matrix collection of all fields of the row</returns>
        internal (int start, int end)[] GetFields(int rowIndex)
        {
            // A column whose left and right borders are both set counts twice, so one cell can
            // open a field and close it in the same pass.
            List<(int start, int end)> result = [];
            // find the start
            int start = -1;
            // The scan resets start after adding a field, so each field pairs an opening border
            // with the next border found. For borders at columns 2, 5, 8 and 11 the result is
            // (2,5), (8,11).
            for (int j = FirstValidColumn; j <= LastValidColumn; j++)
            {
                if (Matrix[rowIndex, j].leftKey != 0)
                {
                    if (start == -1)
                    {
                        start = j;
                    }
                    else
                    {
                        // already a started field
                        result.Add((start, j));
                        start = -1;
                    }
                }
                if (Matrix[rowIndex, j].rightKey != 0)
                {
                    if (start == -1)
                    {
                        start = j;
                    }
                    else
                    {
                        // already a started field
                        result.Add((start, j));
                        start = -1;
                    }
                }
            }
            return result.ToArray();
        }

        // Get the last field in the row, where the filled field between start and stop position (working from right)
        internal int GetLastInside(int rowIndex)
        {
            // Scans right to left so the first hit is the rightmost inside cell; returns -1 when
            // the row has none or when FirstValidColumn is still int.MaxValue.
            for (int i = LastValidColumn; i >= FirstValidColumn; i--)
            {
                if (Matrix[rowIndex, i].isInside)
                {
                    return i;
                }
            }
            return -1;  // no filled field in row
        }

        // Get the first field in the row, where the filled field between start and stop position (working from left)
        internal int GetFirstInside(int rowIndex)
        {
            for (int i = FirstValidColumn; i <= LastValidColumn; i++)
            {
                if (Matrix[rowIndex, i].isInside)
                {
                    return i;
                }
            }
            return -1;   // no filled field in row
        }
    }
}
