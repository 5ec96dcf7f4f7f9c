/*
 * Follows the border of the pixels whose byte equals a target index in a row-major byte array, one
 * step per call. It tries the diagonal neighbour ahead first, then the neighbour straight ahead,
 * and otherwise turns in place. The direction is passed by ref, so repeated calls carry the
 * updated heading forward.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Phx.Components.Business.Base;
using Phx.Components.Data;

namespace Phx.Components.Business
{
    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        private static Position<int> GetNextPixelCoordinateAntiClockwise(Position<int> actPosition, ref IFabricPieceBusinessBase.Direction direction, byte[] enlargedByteArray, int width, byte targetIndex)
        {
            // Items 1 and 2 offset the diagonal neighbour tried first, Items 3 and 4 the straight
            // neighbour; for Right these give (x+1, y+1) and (x+1, y).
            var checkDictionary = new Dictionary<IFabricPieceBusinessBase.Direction, Tuple<int, int, int, int>>
            {
                { IFabricPieceBusinessBase.Direction.Right, new Tuple<int, int, int, int>(1, 1, 0, 1) },
                { IFabricPieceBusinessBase.Direction.Bottom, new Tuple<int, int, int, int>(-1, 1, -1, 0) },
                { IFabricPieceBusinessBase.Direction.Left, new Tuple<int, int, int, int>(-1, -1, 0, -1) },
                { IFabricPieceBusinessBase.Direction.Top, new Tuple<int, int, int, int>(1, -1, 1, 0) }
            };
            var checkValues = checkDictionary[direction];

            // check first point right, bottom, left or top
            var testX = actPosition.X + checkValues.Item1;
            var testY = actPosition.Y + checkValues.Item2;
            // Row-major lookup: testY * width + testX, so every tested neighbour must lie inside
            // the array.
            if (enlargedByteArray[testY * width + testX] == targetIndex)
            {
                // A diagonal step also raises the direction's value by one, wrapping modulo 4.
                direction = (IFabricPieceBusinessBase.Direction)((byte)((byte)direction + 1) % 4);
                return new Position<int>(testX, testY);
            }

            // check second point top or left, right or bottom
            testX = actPosition.X + checkValues.Item3;
            testY = actPosition.Y + checkValues.Item4;
            if (enlargedByteArray[testY * width + testX] == targetIndex)
            {
                // A straight step keeps the current direction.
                return new Position<int>(testX, testY);
            }

            // no point found: turn and stay at the current position
            direction = (IFabricPieceBusinessBase.Direction)((byte)((byte)direction - 1) % 4);
            // With no match the direction drops by one; from value 0, (byte)(0 - 1) is 255 and 255
            // % 4 is 3, so it wraps.
            return actPosition;
        }
    }
}
