/*
 * Integer 2D geometry. IntLineSegment2d fixes its endpoints and their difference d at
 * construction. It can also take an id from a counter that the caller owns. Intersection_of_lines
 * finds where the infinite lines through two segments cross, using checked 64-bit arithmetic, and
 * returns the point as exact rationals. IntVector2d is the mutable value type behind the points:
 * it supplies component-wise arithmetic, a left normal and an ordering by X and then Y.
 */
using System;
using System.Drawing;
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
    public class IntLineSegment2d : IComparable<IntLineSegment2d>
    {
        private IntVector2d startPoint;
        private IntVector2d endPoint;
        /// <summary>
        /// End minus start, computed once in each constructor; Dx, Dy and Vertical read it, and the
        /// endpoints are never reassigned afterwards.
        /// </summary>
        private IntVector2d d;
        private int id;
        public int ID_Number()
        {
            return id;
        }

        public IntVector2d Start()
        {
            return startPoint;
        }

        public IntVector2d End()
        {
            return endPoint;
        }

        public int X1 { get { return startPoint.X; } }
        public int Y1 { get { return startPoint.Y; } }
        public int X2 { get { return endPoint.X; } }
        public int Y2 { get { return endPoint.Y; } }

        public int Dx { get { return d.X; } }
        public int Dy { get { return d.Y; } }

        public bool Vertical()
        {
            return Dx == 0;
        }
        public IntLineSegment2d(IntVector2d p, IntVector2d q, ref int id_counter)
        {
            startPoint = p;
            endPoint = q;
            d = endPoint - startPoint;
            // Post-increment: this segment takes the counter's current value and the caller's
            // variable moves on, so segments built from one counter starting at 0 are numbered 0,
            // 1, 2 and so on.
            id = id_counter++;
        }

        public IntLineSegment2d(IntVector2d p, IntVector2d q)
        {
            startPoint = p;
            endPoint = q;
            d =  endPoint  -  startPoint;
            id = -1;
        }

        /// <summary>
        /// Crosses the infinite lines, with no check that the point lies inside either segment.
        /// Returns false for parallel or collinear lines, with inter set to Start. Example:
        /// (0,0)-&gt;(2,2) with (0,2)-&gt;(2,0) gives n = 2*(-2) - 2*2 = -8, a = 0 and s = 4, so x
        /// = (0*2 - 4*2)/-8 = 1 and y = (0*(-2) - 4*2)/-8 = 1.
        /// </summary>
        public bool  Intersection_of_lines(IntLineSegment2d s1, out RatVector2d inter)
        {
            // l and m are the two halves of the directions' cross product; equal halves mean the
            // lines are parallel, and the test also keeps n nonzero for the divisions below.
            long l = checked((long)d.X * (long)s1.d.Y);
            Rational x, y;

            long m = checked((long)d.Y * (long)s1.d.X);
            if (l == m)
            {
                inter = (RatVector2d)Start();
                return false;
            }
            // Shared endpoints are returned exactly, with no division; because the parallel test
            // runs first, collinear segments that touch at an end still return false.
            if (Start() == s1.Start() || Start() == s1.End())
            {
                inter = (RatVector2d)Start();
                return true;
            }
            if (End() == s1.Start() || End() == s1.End())
            {
                inter = (RatVector2d)End();
                return true;
            }
            long n = checked((long)d.X * (long)s1.d.Y - (long)d.Y * (long)s1.d.X);
            // a and s are each segment's endpoint cross product with the sign flipped; checked
            // makes an overflow throw OverflowException instead of wrapping.
            long a = checked(-(long)X1 * (long)Y2 + (long)X2 * (long)Y1);
            long s = checked(-(long)s1.X1 * (long)s1.Y2 + (long)s1.X2 * (long)s1.Y1);
            long q;
            long t;
            // On a vertical line every x equals X1, so x is taken exactly; both lines cannot be
            // vertical here, because that case was caught as parallel.
            if (Vertical())
            {
                x = (Rational)X1;
            }
            else if (s1.Vertical())
            {
                x = (Rational)s1.X1;
            }
            else
            {
                long r = checked(a * s1.d.X);
                long f = checked(s * d.X);
                x = new Rational(r - f, n);
            }

            q = checked(a * s1.d.Y);
            t = checked(s * d.Y);
            y  = new Rational(q - t, n);

            inter = new RatVector2d(x, y);
            return true;
        }


        #region IComparable<IntLineSegment2d> Members

        public int CompareTo(IntLineSegment2d other)
        {
            throw new NotImplementedException();
        }

        #endregion

        public override string ToString()
        {
            return "(" + Start().ToString() + "->" + End().ToString() + ")";
        }
        
    }





    public struct IntVector2d : IComparable<IntVector2d>
    {
        public int X;
        public int Y;
        public static IntVector2d operator -(IntVector2d v)
        {
            IntVector2d r;
            r.X = -v.X;
            r.Y = -v.Y;
            return r;
        }
        public static IntVector2d operator -(IntVector2d v1, IntVector2d v2)
        {
            IntVector2d r;
            r.X = v1.X - v2.X;
            r.Y = v1.Y - v2.Y;
            return r;
        }
        public static IntVector2d operator +(IntVector2d v1, IntVector2d v2)
        {
            IntVector2d r;
            r.X = v1.X + v2.X;

            r.Y = v1.Y + v2.Y;
            return r;
        }
        public static IntVector2d operator *(int f, IntVector2d v)
        {
            checked
            {

                IntVector2d r;
                r.X = f * v.X;
                r.Y = f * v.Y;
                return r;
            }
        }
        public static IntVector2d operator *(IntVector2d v, int f)
        {
            checked
            {

                IntVector2d r;
                r.X = f * v.X;
                r.Y = f * v.Y;
                return r;
            }
        }
        /// <summary>
        /// Integer division truncates toward zero in each component, so (7, -7) / 2 gives (3, -3);
        /// an f of 0 throws DivideByZeroException.
        /// </summary>
        public static IntVector2d operator /(IntVector2d v, int f)
        {
            IntVector2d r;
            r.X = v.X / f;
            r.Y = v.Y / f;
            return r;
        }
        public static bool operator ==(IntVector2d v1, IntVector2d v2)
        {
            return v1.X == v2.X && v1.Y == v2.Y;
        }
        public static bool operator !=(IntVector2d v1, IntVector2d v2)
        {
            return v1.X != v2.X || v1.Y != v2.Y;
        }


        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {

            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + X.ToString() + ", " + Y.ToString() + ")";
        }

        public void Zero()
        {
            X = 0;
            Y = X;
        }

        public IntVector2d(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Quarter turn counterclockwise in a y-up frame: (1, 0) becomes (0, 1).
        /// </summary>
        public IntVector2d LeftNormal()
        {
            IntVector2d r;
            r.X = -Y;
            r.Y = X;
            return r;
        }

        /// <summary>
        /// X decides the order and Y only breaks ties, so (1, 5) sorts before (2, 0).
        /// </summary>
        public int CompareTo(IntVector2d other)
        {
            if (this.X < other.X)
            {
                return -1;
            }
            if (this.X > other.X)
            {
                return 1;
            }
            if (this.Y < other.Y)
            {
                return -1;
            }
            if (this.Y > other.Y)
            {
                return 1;
            }
            return 0;
        }
    }

}
