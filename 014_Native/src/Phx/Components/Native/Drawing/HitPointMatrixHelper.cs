using System;
using System.Collections;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Native.Drawing;

internal class HitPointMatrixHelper
{
    public HitPointMatrixHelper()
    {
    }

    /// <summary>
    /// True only when the signed-in account name equals "devuser" exactly; the == comparison is
    /// ordinal and case-sensitive.
    /// </summary>
    public static bool IsInvolvedUser
    {
        // Marshalled as a one-byte boolean for native callers.
        [return: MarshalAs(UnmanagedType.U1)] get
        {
            var involvedUserName = "devuser";
            var userName = Environment.UserName;
            return userName == involvedUserName;
        }
    }

    /// <summary>
    /// Counts the drawing elements placed in the matrix and the hit points they cover; both are 0
    /// for a null matrix.
    /// </summary>
    public static unsafe void GetCountOfDrawingElementsAndHitPointsInMatrix(CHitPointMatrix* hitPoints, ref int countOfDrawingElements, ref int countOfHitPoints)
    {
        int drawingElements = 0, hitPointsInMatrix = 0;
        if (hitPoints != null)
        {
            NativeModule.GetCountOfDrawingElementsAndHitPoints(hitPoints, &drawingElements, &hitPointsInMatrix);
        }
        countOfDrawingElements = drawingElements;
        countOfHitPoints = hitPointsInMatrix;
    }

    /// <summary>
    /// Places one drawing element of the given size at the position; false when nothing was placed.
    /// </summary>
    public static unsafe bool SetDrawingElementAreaInMatrix(CHitPointMatrix* hitPoints, Position<int> position, Dimension<int> sizeOfDrawingElement)
    {
        if (hitPoints == null)
        {
            return false;
        }
        return NativeModule.SetDrawingElementArea(hitPoints, position.X, position.Y, sizeOfDrawingElement.Width, sizeOfDrawingElement.Height);
    }

    /// <summary>
    /// Places drawing elements over the area of the filling mask reached from the start position.
    /// The mask holds one BitArray per row; its size gives the columns and rows read.
    /// </summary>
    public static unsafe void CalculateDrawingElementHitpointsForFillingArea(CHitPointMatrix* hitPoints, Dimension<int> sizeOfDrawingElement, int horizontalStateOffset,
        BitArray[] fillingArea, Dimension<int> sizeOfFillingArea, EdgingType edgingMode, Position<int> startPosition)
    {
        if (hitPoints == null || fillingArea == null)
        {
            return;
        }
        int width = sizeOfFillingArea.Width;
        int height = sizeOfFillingArea.Height;
        byte[] mask = new byte[width * height];
        for (int y = 0; y < height && y < fillingArea.Length; y++)
        {
            for (int x = 0; x < width && x < fillingArea[y].Length; x++)
            {
                mask[y * width + x] = fillingArea[y][x] ? (byte)1 : (byte)0;
            }
        }
        fixed (byte* pMask = mask)
        {
            NativeModule.CalculateHitPointsForFillingArea(hitPoints, sizeOfDrawingElement.Width, sizeOfDrawingElement.Height, horizontalStateOffset,
                pMask, width, height, edgingMode, startPosition.X, startPosition.Y);
        }
    }
}
