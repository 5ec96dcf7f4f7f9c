using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;

namespace Phx.Components.Data;

/// <summary>
/// Finds all grid cells that belong to the same placed knitting element as one chosen cell and
/// records their bounding rectangle.
/// </summary>
public class KEIdentifier : IKEIdentifier
{
    /// <summary>
    ///	 Gets the minimum row number of a surrounding rectangle.
    /// </summary>
    public int EncirclingRectangleFirstRow { get; private set; }
    /// <summary>
    ///	 Gets the maximum row number of a surrounding rectangle.
    /// </summary>
    public int EncirclingRectangleLastRow { get; private set; }
    /// <summary>
    ///	 Gets the minimum needle number of a surrounding rectangle.
    /// </summary>
    public int EncirclingRectangleFirstNeedle { get; private set; }
    /// <summary>
    ///	 Gets the maximum needle number of a surrounding rectangle.
    /// </summary>
    public int EncirclingRectangleLastNeedle => encirclingRectangleLastNeedle;

    private int encirclingRectangleLastNeedle;

    /// <summary>
    ///	Calculates a bit field of all pattern elements of the same kind as they are arranged
    ///	in a pattern.
    /// </summary>
    /// <param name="state">The state data of the pattern.</param>
    /// <param name="module">The module data of the module that contains the selected pattern element.</param>
    /// <param name="rowNo">The row of the pattern that contains the selected pattern elemenent.</param>
    /// <param name="needleNo">The needle of the pattern that contains the selected pattern elemenent.</param>
    /// <param name="extendToRectangle">If true the marked pattern elements are extended to form
    ///	a surrounding rectangle. </param>
    /// <returns>Returns a BitArray[][] with the size of the pattern (state.NrOfRows and
    ///	state.NrOfNeedles). For each pattern element of the same kind that is identified a bit is marked in
    ///	the bit field.
    ///	</returns>
    public BitArray[] Identify(IStateDataBase state, IRegionizedModuleData module, int rowNo, int needleNo,
              bool extendToRectangle)
    {
        // rowNo is 1-based while needleNo is 0-based; row indices below are rowNo - 1.
        if (rowNo < 1)
        {
            throw new ArgumentException("Value must be greater than 0", "rowNo");
        }

        BitArray[] returnValue = new BitArray[state.NrOfRows];
        for (int rowIndex = 0; rowIndex < state.NrOfRows; rowIndex++)
        {
            returnValue[rowIndex] = new BitArray(state.NrOfNeedles);
        }

        // The rectangle starts as the selected cell alone and grows with each matching cell.
        EncirclingRectangleFirstNeedle = encirclingRectangleLastNeedle = needleNo;
        EncirclingRectangleFirstRow = EncirclingRectangleLastRow = rowNo - 1;

        // The selected cell is always marked, even when it holds no element.
        returnValue[rowNo - 1][needleNo] = true;

        IRowData row = state.GetRowByIndex(rowNo - 1);
        KeKey16 keyInRow = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetAt(needleNo);
        // An empty or zero key means no element is here, so only the selected cell is returned and
        // the rectangle is that cell.
        if (keyInRow.Key == 0 || Key16.Empty.Key == keyInRow.Key)
        {
            return returnValue;
        }

        // The offsets give the cell's distance from the element's origin. For example rowNo 10
        // with offsetY 3 puts the origin at row index 6.
        ushort offsetX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetAt(needleNo);
        ushort offsetY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetAt(needleNo);

        // The search window starts at the origin and spans the module's design size, clipped to
        // the pattern. For example origin row 6 with 4 design rows and 8 pattern rows searches
        // indices 6 to 7.
        int minSearchedRow = Math.Max(rowNo - 1 - offsetY, 0);
        int maxSearchedRowPlus = Math.Min(rowNo - 1 - offsetY + module.StateData.NrOfDesignRows, state.NrOfRows);

        int minSearchedNeedle = Math.Max(needleNo - offsetX, 0);
        int maxSearchedNeedlePlus = Math.Min(needleNo - offsetX + module.StateData.NrOfNeedles, state.NrOfNeedles);

        bool isOutsideRectangle = false;
        for (int rowIndex = minSearchedRow; rowIndex < maxSearchedRowPlus; rowIndex++)
        {
            IRowData searchedRow = state.GetRowByIndex(rowIndex);
            INeedleDataKeKey keys = searchedRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            INeedleDataKeOffsetX offsetsX = searchedRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
            INeedleDataKeOffsetY offsetsY = searchedRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
            for (int needleIndex = minSearchedNeedle; needleIndex < maxSearchedNeedlePlus; needleIndex++)
            {
                // A cell belongs to the element only if it has the same key and its own offsets
                // point back to the same origin, so adjacent placements of the same element stay
                // apart.
                if (keys[needleIndex].Key == keyInRow.Key && (needleNo - offsetX == needleIndex - offsetsX[needleIndex])
                    && (rowNo - 1 - offsetY == rowIndex - offsetsY[needleIndex]))
                {
                    returnValue[rowIndex][needleIndex] = true;
                    if (needleIndex < EncirclingRectangleFirstNeedle)
                    {
                        EncirclingRectangleFirstNeedle = needleIndex;
                    }

                    if (needleIndex > encirclingRectangleLastNeedle)
                    {
                        encirclingRectangleLastNeedle = needleIndex;
                    }

                    if (rowIndex < EncirclingRectangleFirstRow)
                    {
                        EncirclingRectangleFirstRow = rowIndex;
                    }

                    if (rowIndex > EncirclingRectangleLastRow)
                    {
                        EncirclingRectangleLastRow = rowIndex;
                    }
                }
                else
                {
                    // Set whenever any cell in the searched window does not match, meaning the
                    // element does not fill its window.
                    isOutsideRectangle = true;
                }
            }
        }

        // The non-short-circuit & evaluates both sides; both bools are already computed, so the
        // result equals &&.
        if (extendToRectangle & isOutsideRectangle)
        {
            for (int needleIndex = EncirclingRectangleFirstNeedle; needleIndex <= encirclingRectangleLastNeedle; needleIndex++)
            {
                returnValue[EncirclingRectangleFirstRow][needleIndex] = true;
            }

            for (int rowIndex = EncirclingRectangleFirstRow + 1; rowIndex <= EncirclingRectangleLastRow; rowIndex++)
            {
                // Every row in the rectangle is assigned the same BitArray object as the first
                // row, so a later change to one of these rows shows in all of them.
                returnValue[rowIndex] = returnValue[EncirclingRectangleFirstRow];
            }
        }

        return returnValue;
    }
}
