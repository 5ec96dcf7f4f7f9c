using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    internal static class HelpingMethods
    {
        /// <summary>
        /// Largest value a ushort can hold.
        /// </summary>
        internal const ushort KeyOriginShapeMark = 65535;
        /// <summary>
        /// Tolerance for comparing doubles that should be equal after arithmetic rounding.
        /// </summary>
        internal const double DoubleCalculationCorrection = 0.00000010;

        /// <summary>
        /// Add a value given in the knitting coordinate system to an absolute coordinate in the mathematical coordinate system.
        /// </summary>
        /// <param name="originCoordinateMathematicalSystemX">The origin coordinate mathematical system x.</param>
        /// <param name="offsetInKnittingCoordinateSystemX">The offset in knitting coordinate system x.</param>
        /// <param name="isShapeElementIncreasing">If true the shape element is increasing if facing downwards.</param>
        /// <param name="location">The line element location, the shape is located at.</param>
        /// <returns>The absolute coordinate in the mathematical coordinate system.</returns>
        internal static double AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(double originCoordinateMathematicalSystemX, double offsetInKnittingCoordinateSystemX, bool isShapeElementIncreasing, LineLocation location)
        {
            // Stays 0 for any location other than LeftHalf or RightHalf, so the origin is lost
            // rather than kept.
            double result = 0F;

            // On the left half, knitting X runs against mathematical X for an increasing element;
            // the right half mirrors this. Origin 10, offset 3: left increasing gives 7, right
            // increasing gives 13.
            if (location == Data.PatternData.Shape.LineLocation.LeftHalf)
            {
                if (isShapeElementIncreasing)
                {
                    result = originCoordinateMathematicalSystemX - offsetInKnittingCoordinateSystemX;
                }
                else
                {
                    result = originCoordinateMathematicalSystemX + offsetInKnittingCoordinateSystemX;
                }
            }
            else if (location == Data.PatternData.Shape.LineLocation.RightHalf)
            {
                if (isShapeElementIncreasing)
                {
                    result = originCoordinateMathematicalSystemX + offsetInKnittingCoordinateSystemX;
                }
                else
                {
                    result = originCoordinateMathematicalSystemX - offsetInKnittingCoordinateSystemX;
                }
            }

            return result;
        }

        /// <summary>
        /// Integer overload with the same sign rules, except every location other than LeftHalf is
        /// handled as the right half instead of returning 0.
        /// </summary>
        internal static int AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(int originCoordinateMathematicalSystemX, int offsetInKnittingCoordinateSystemX, bool isShapeElementIncreasing, LineLocation location)
        {
            if (location == Data.PatternData.Shape.LineLocation.LeftHalf)
            {
                if (isShapeElementIncreasing)
                {
                    return originCoordinateMathematicalSystemX - offsetInKnittingCoordinateSystemX;
                }
                else
                {
                    return originCoordinateMathematicalSystemX + offsetInKnittingCoordinateSystemX;
                }
            }
            else // right shape
            {
                if (isShapeElementIncreasing)
                {
                    return originCoordinateMathematicalSystemX + offsetInKnittingCoordinateSystemX;
                }
                else
                {
                    return originCoordinateMathematicalSystemX - offsetInKnittingCoordinateSystemX;
                }
            }
        }

        /// <summary>
        /// Add a value given in the knitting coordinate system to an absolute coordinate in the mathematical coordinate system.
        /// </summary>
        /// <param name="originCoordinateMathematicalSystemY">The origin coordinate mathematical system y.</param>
        /// <param name="offsetInKnittingCoordinateSystemY">The offset in knitting coordinate system y.</param>
        /// <returns>The absolute coordinate in the mathematical coordinate system.</returns>
        internal static double AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(double originCoordinateMathematicalSystemY, double offsetInKnittingCoordinateSystemY)
        {
            // Y has the same direction in both systems, so the offset is added unchanged.
            return originCoordinateMathematicalSystemY + offsetInKnittingCoordinateSystemY;
        }

        internal static int AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(int originCoordinateMathematicalSystemY, int offsetInKnittingCoordinateSystemY)
        {
            return originCoordinateMathematicalSystemY + offsetInKnittingCoordinateSystemY;
        }

        /// <summary>
        /// Equals the position.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second.</param>
        /// <param name="allowedDeviating">The allowed deviating.</param>
        /// <returns>True if equal.</returns>
        internal static bool EqualPosition(this double first, double second, double allowedDeviating = double.PositiveInfinity)
        {
            // Without a tolerance the values count as equal when they agree after rounding to two
            // decimals: 1.004 and 1.001 match, 1.006 and 1.004 do not.
            if (double.IsPositiveInfinity(allowedDeviating))
            {
                if (!Math.Round(first, 2).Equals(Math.Round(second, 2)))
                {
                    return false;
                }
            }
            else if (first < second)
            {
                if (first + allowedDeviating < second)
                {
                    return false;
                }
            }
            else if (second + allowedDeviating < first)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inverse of the X addition for an increasing element: left half gives start minus end,
        /// right half end minus start. Start 10, end 7 on the left gives 3; other locations give 0.
        /// </summary>
        internal static double GetOffsetInKnittingCoordinateSystemX(double startCoordinateMathematicalSystemX, double endCoordinateMathematicalSystemX, LineLocation location)
        {
            double result = 0F;

            if (location == Data.PatternData.Shape.LineLocation.LeftHalf)
            {
                result = startCoordinateMathematicalSystemX - endCoordinateMathematicalSystemX;
            }
            else if (location == Data.PatternData.Shape.LineLocation.RightHalf)
            {
                result = endCoordinateMathematicalSystemX - startCoordinateMathematicalSystemX;
            }

            return result;
        }

        /// <summary>
        /// Offset Y is plain end minus start in either half.
        /// </summary>
        internal static double GetOffsetInKnittingCoordinateSystemY(double startCoordinateMathematicalSystemY, double endCoordinateMathematicalSystemY)
        {
            return endCoordinateMathematicalSystemY - startCoordinateMathematicalSystemY;
        }

        /// <summary>
        /// Shoelace style sum over consecutive edges; a positive sum is read as clockwise. The
        /// closing edge from last to first point is added only if the list repeats the first point
        /// at the end. Fewer than two points give 0 and so false.
        /// </summary>
        internal static bool IsClockwisePolygon(List<Position<double>> polygon)
        {
            var sum = 0.0;
            var count = polygon.Count;
            for (var i = 0; i < count - 1; i++)
            {
                sum += (polygon[i + 1].X - polygon[i].X) * (polygon[i + 1].Y + polygon[i].Y);
            }

            return sum > 0;
        }
    }
}
