/*
 * Does per-axis arithmetic on WPF Point values and converts points to Position, Size, Thickness
 * and Vector. Point is a struct passed by value, so every method works on a copy and returns a new
 * value; the caller's point is never changed. No method keeps state, so calls can be chained in
 * any order, for example p.Subtract(origin).Rotate(90).Addition(origin) to turn p about origin.
 * The list helpers reduce each axis on its own, and they differ in how they handle null or empty
 * input.
 */
using Phx.Components.Data;

using System;
using System.Windows;

namespace Phx.Extensions.UI
{
    public static class PointExtension
    {
        //---Addition
        public static Point Addition(this Point source, double value)
        {
            var newXValue = source.X + value;
            var newYValue = source.Y + value;

            return new Point(newXValue, newYValue);
        }

        /// <summary>
        /// Takes the offset from an integer Position, so integer grid offsets can be applied
        /// without first converting them to a Point.
        /// </summary>
        public static Point Addition(this Point source, Position<int> value)
        {
            var newXValue = source.X + value.X;
            var newYValue = source.Y + value.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point Addition(this Point source, Point additionPoint)
        {
            var newXValue = source.X + additionPoint.X;
            var newYValue = source.Y + additionPoint.Y;

            return new Point(newXValue, newYValue);
        }

        /// <summary>
        /// Width goes onto X and Height onto Y. This gives the opposite corner of a box whose
        /// top-left is the source: (10,20) plus 30x40 gives (40,60).
        /// </summary>
        public static Point Addition(this Point source, Size size)
        {
            var newXValue = source.X + size.Width;
            var newYValue = source.Y + size.Height;

            return new Point(newXValue, newYValue);
        }

        public static Point Addition(this Point source, double valueX, double valueY)
        {
            var newXValue = source.X + valueX;
            var newYValue = source.Y + valueY;

            return new Point(newXValue, newYValue);
        }

        /// <summary>
        /// Only X takes part; the Y of additionPoint is ignored and the source Y is kept.
        /// </summary>
        public static Point AdditionX(this Point source, Point additionPoint)
        {
            var newXValue = source.X + additionPoint.X;
            var newYValue = source.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point AdditionX(this Point source, double value)
        {
            var newXValue = source.X + value;
            var newYValue = source.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point AdditionY(this Point source, Point additionPoint)
        {
            var newXValue = source.X;
            var newYValue = source.Y + additionPoint.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point AdditionY(this Point source, double value)
        {
            var newXValue = source.X;
            var newYValue = source.Y + value;

            return new Point(newXValue, newYValue);
        }

        //---Divide
        public static Point Divide(this Point soure, double divisor)
        {
            // A zero divisor returns the source unchanged instead of producing infinities or NaN.
            // Because the int 0 widens to double, -0.0 also matches and is treated the same way.
            if (divisor.Equals(0))
            {
                return soure;
            }

            var newXValue = soure.X / divisor;
            var newYValue = soure.Y / divisor;

            return new Point(newXValue, newYValue);
        }

        //---Invert
        public static Point Invert(this Point source)
        {
            // Mirrors the point through the origin: (3,-4) becomes (-3,4).
            var newXValue = source.X * -1;
            var newYValue = source.Y * -1;

            return new Point(newXValue, newYValue);
        }

        public static Point InvertX(this Point source)
        {
            var newXValue = source.X * -1;
            var newYValue = source.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point InvertY(this Point source)
        {
            var newXValue = source.X;
            var newYValue = source.Y * -1;

            return new Point(newXValue, newYValue);
        }

        //---Max
        public static Point Max(this System.Collections.Generic.IReadOnlyList<Point> points)
        {
            // Each axis is reduced on its own, so the result can be a corner that is not in the
            // list: (1,5) and (4,2) give (4,5). Unlike MaxXY, there is no guard here, so an empty
            // list makes Enumerable.Max throw InvalidOperationException.
            var maxX = System.Linq.Enumerable.Max(points, a => a.X);
            var maxY = System.Linq.Enumerable.Max(points, a => a.Y);

            return new Point(maxX, maxY);
        }

        /// <summary>
        /// Only X is compared; the result always keeps the source Y, whichever point has the larger
        /// X.
        /// </summary>
        public static Point MaxX(this Point source, Point target)
        {
            var maximumX = Math.Max(source.X, target.X);
            var y = source.Y;

            return new Point(maximumX, y);
        }

        public static Point MaxXY(this System.Collections.Generic.IReadOnlyList<Point> points)
        {
            // A null or empty list returns default, the point (0,0), instead of throwing. Callers
            // cannot tell this apart from a real maximum at the origin.
            if (points is null || !System.Linq.Enumerable.Any(points))
            {
                return default;
            }
            var maxX = System.Linq.Enumerable.Max(points, a => a.X);
            var maxY = System.Linq.Enumerable.Max(points, a => a.Y);

            return new Point(maxX, maxY);
        }

        public static Point MaxXY(this System.Collections.Generic.IEnumerable<Point> points)
        {
            // There is no null or empty guard in this overload. For a List or array, the
            // IReadOnlyList overload above is chosen because it is more specific. The sequence is
            // enumerated twice, once per axis, so a lazy query runs twice.
            var maxX = System.Linq.Enumerable.Max(points, a => a.X);
            var maxY = System.Linq.Enumerable.Max(points, a => a.Y);

            return new Point(maxX, maxY);
        }

        public static Point MaxY(this Point source, Point target)
        {
            var maxY = Math.Max(source.Y, target.Y);

            return new Point(source.X, maxY);
        }

        //---Min
        public static Point Min(this System.Collections.Generic.IReadOnlyList<Point> points)
        {
            // Reduces each axis separately, like Max. An empty list throws here because there is
            // no guard.
            var minX = System.Linq.Enumerable.Min(points, a => a.X);
            var minY = System.Linq.Enumerable.Min(points, a => a.Y);

            return new Point(minX, minY);
        }

        public static Point MinX(this Point source, Point target)
        {
            var minimumX = Math.Min(source.X, target.X);
            var y = source.Y;

            return new Point(minimumX, y);
        }

        public static Point MinXY(this System.Collections.Generic.IReadOnlyList<Point> points)
        {
            if (points is null || !System.Linq.Enumerable.Any(points))
            {
                return default;
            }
            var x = System.Linq.Enumerable.Min(points, item => item.X);
            var y = System.Linq.Enumerable.Min(points, item => item.Y);

            return new Point(x, y);
        }

        public static Point MinXY(this System.Collections.Generic.IEnumerable<Point> points)
        {
            // Only null is guarded. An empty sequence still reaches Enumerable.Min, which throws
            // InvalidOperationException.
            if (points is null)
            {
                return default;
            }
            var x = System.Linq.Enumerable.Min(points, item => item.X);
            var y = System.Linq.Enumerable.Min(points, item => item.Y);

            return new Point(x, y);
        }

        public static Point MinY(this Point source, Point target)
        {
            var minimumY = Math.Min(source.Y, target.Y);

            return new Point(source.X, minimumY);
        }

        //---Multiply
        public static Point Multiply(this Point source, double multiplicator)
        {
            // Scales about the origin, not about any other point: (2,3) times 2 gives (4,6).
            var newXValue = source.X * multiplicator;
            var newYValue = source.Y * multiplicator;

            return new Point(newXValue, newYValue);
        }

        public static Point Multiply(this Point source, Size multiplicator)
        {
            // Scales each axis by its own factor: (2,3) with a 10x0.5 Size gives (20,1.5).
            var newXValue = source.X * multiplicator.Width;
            var newYValue = source.Y * multiplicator.Height;

            return new Point(newXValue, newYValue);
        }

        //---Rotate
        public static Point Rotate(this Point source, int correctionAngle)
        {
            // The angle is given in whole degrees and converted to radians before the standard
            // rotation about the origin is applied. Rotating (1,0) by 90 gives about (0,1); X
            // keeps a tiny floating-point remainder instead of an exact 0. In WPF's downward Y
            // axis, a positive angle appears clockwise on screen.
            var angle = correctionAngle * Math.PI / 180;
            return new()
            {
                X = (source.X * Math.Cos(angle)) - (source.Y * Math.Sin(angle)),
                Y = (source.X * Math.Sin(angle)) + (source.Y * Math.Cos(angle))
            };
        }

        //---Subtract
        public static Point Subtract(this Point source, double value)
        {
            // The same value is taken from both axes, the inverse of Addition(double).
            var newXValue = source.X - value;
            var newYValue = source.Y - value;

            return new Point(newXValue, newYValue);
        }

        public static Point Subtract(this Point source, Point subtractPoint)
        {
            var newXValue = source.X - subtractPoint.X;
            var newYValue = source.Y - subtractPoint.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point Subtract(this Point source, double subtracX, double subtractY)
        {
            var newXValue = source.X - subtracX;
            var newYValue = source.Y - subtractY;

            return new Point(newXValue, newYValue);
        }

        /// <summary>
        /// Width comes off X and Height off Y, the reverse of Addition(Size).
        /// </summary>
        public static Point Subtract(this Point source, Size size)
        {
            var newXValue = source.X - size.Width;
            var newYValue = source.Y - size.Height;

            return new Point(newXValue, newYValue);
        }

        public static Point SubtractX(this Point source, Point subtractPoint)
        {
            var newXValue = source.X - subtractPoint.X;
            var newYValue = source.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point SubtractX(this Point source, double value)
        {
            var newXValue = source.X - value;
            var newYValue = source.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point SubtractY(this Point source, Point subtractPoint)
        {
            var newXValue = source.X;
            var newYValue = source.Y - subtractPoint.Y;

            return new Point(newXValue, newYValue);
        }

        public static Point SubtractY(this Point source, double value)
        {
            var newXValue = source.X;
            var newYValue = source.Y - value;

            return new Point(newXValue, newYValue);
        }

        //---Dynamic
        public static Point ToAbsPoint(this Point source)
        {
            // Each coordinate's sign is dropped on its own: (-3,4) becomes (3,4).
            var newX = Math.Abs(source.X);
            var newY = Math.Abs(source.Y);

            return new Point(newX, newY);
        }

        public static Position<double> ToPosition(this Point source)
        {
            var rPosition = new Position<double>(source.X, source.Y);
            return rPosition;
        }

        public static Position<int> ToPositionInt(this Point source)
        {
            // The casts truncate toward zero instead of rounding: (2.7,-2.7) becomes (2,-2).
            var intPosition = new Position<int>((int)source.X, (int)source.Y);
            return intPosition;
        }

        //---Position
        public static Position<int>[] ToPositionInts(this Point[] source)
        {
            // The output has the same length and order as the input. An empty array gives an empty
            // array, and a null array throws when Length is read.
            var returnValue = new Position<int>[source.Length];
            for (var i = 0; i < source.Length; i++)
            {
                returnValue[i] = source[i].ToPositionInt();
            }

            return returnValue;
        }

        public static Position<double>[] ToPositions(this Point[] source)
        {
            var returnValue = new Position<double>[source.Length];
            for (var i = 0; i < source.Length; i++)
            {
                returnValue[i] = source[i].ToPosition();
            }

            return returnValue;
        }

        //---PositivPointMax
        public static Point ToPositiveMaxPoint(this Point source, Point referencePoint)
        {
            // Each axis takes the smaller of the source and the reference, so the reference acts
            // as an upper bound: source (5,1) with reference (3,4) gives (3,1). There is no lower
            // bound, so negative values pass through.
            var x = source.X >= referencePoint.X ? referencePoint.X : source.X;
            var y = source.Y >= referencePoint.Y ? referencePoint.Y : source.Y;

            return new Point(x, y);
        }

        //---PositivePointMin
        public static Point ToPositiveMinPoint(this Point source, Point referencePoint)
        {
            // Each axis is decided by the reference, not by the source. If the reference
            // coordinate is zero or less, that axis becomes 0; otherwise the source value is kept
            // even if it is negative. Source (-2,7) with reference (0,5) gives (0,7).
            var x = referencePoint.X <= 0 ? 0 : source.X;
            var y = referencePoint.Y <= 0 ? 0 : source.Y;

            return new Point(x, y);
        }

        //---PositivPoint
        public static Point ToPositivePoint(this Point source)
        {
            var newXValue = source.X;
            var newYValue = source.Y;

            // Negative values and zero become 0, and positive values are kept. NaN fails the <= 0
            // test, so it passes through unchanged.
            newXValue = newXValue is <= 0 ? 0 : newXValue;
            newYValue = newYValue is <= 0 ? 0 : newYValue;

            return new Point(newXValue, newYValue);
        }

        //---ToSize
        public static Size ToSize(this Point source)
        {
            // The WPF Size constructor throws ArgumentException for a negative width or height. A
            // point with a negative coordinate needs ToPositivePoint or ToAbsPoint first.
            return new(source.X, source.Y);
        }

        public static Thickness ToThickness(this Point source)
        {
            // X becomes the left margin and Y the top margin; the right and bottom margins are
            // always 0.
            return new(source.X, source.Y, 0, 0);
        }

        public static Vector ToVector(this Point source)
        {
            return new(source.X, source.Y);
        }
    }
}
