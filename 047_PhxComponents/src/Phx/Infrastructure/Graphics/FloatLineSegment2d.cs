/*
 * The float counterpart of the rational line segment: it caches start, end, direction, slope and
 * y-intercept when built, and intersects the two supporting lines with the same formulas. A
 * vertical segment stores float.MaxValue for both slope and intercept. All comparisons use exact
 * float equality, so nearly equal slopes or end points count as different.
 */
using System;

namespace Phx.Infrastructure.Graphics
{
    public class FloatLineSegment2d : IComparable<FloatLineSegment2d>
    {
        private FloatVector2d startPoint;
        private FloatVector2d endPoint;
        private FloatVector2d d;
        /// <summary>
        /// dy / dx, or float.MaxValue for a vertical segment.
        /// </summary>
        private float slope;
        private float y_abs;
        private int id;

        /// <summary>
        /// Read-only; only the counter-taking constructor sets a nonzero id.
        /// </summary>
        public int ID_Number()
        {
            return id;
        }
        public FloatVector2d Start
        {
            get { return startPoint; }
        }

        public FloatVector2d End
        {
            get { return endPoint; }
        }

        public float Slope()
        {
            return slope;
        }


        #region Point Access

        public float X1
        {
            get
            {
                return startPoint.X;
            }
        }

        public float Y1
        {
            get
            {
                return startPoint.Y;
            }
        }

        public float X2
        {
            get
            {
                return endPoint.X;
            }
        }

        public float Y2
        {
            get
            {
                return endPoint.Y;
            }
        }

        public float Dx
        {
            get
            {
                return d.X;
            }
        }

        public float Dy
        {
            get
            {
                return d.Y;
            }
        }

        #endregion
        public bool Vertical()
        {
            return X1 == X2;
        }
        public float Y_abs()
        {
            return y_abs;
        }

        /// <summary>
        /// Stores the current counter value as the id, then increments the caller's variable.
        /// </summary>
        public FloatLineSegment2d(FloatVector2d p, FloatVector2d q, ref int id_counter)
        {
            startPoint = p;
            endPoint = q;

            d = endPoint - startPoint;
            if (d.X == 0)
            {
                slope = float.MaxValue;
                y_abs = float.MaxValue;
            }
            else
            {
                slope = d.Y / d.X;
                y_abs = p.Y - slope * p.X;
            }
            this.id = id_counter++;
        }

        /// <summary>
        /// Leaves id at 0.
        /// </summary>
        public FloatLineSegment2d(FloatVector2d p, FloatVector2d q)
        {
            startPoint = p;
            endPoint = q;

            d = endPoint - startPoint;
            if (d.X == 0)
            {
                slope = float.MaxValue;
                y_abs = float.MaxValue;
            }
            else
            {
                slope = d.Y / d.X;
                y_abs = p.Y - slope * p.X;
            }
        }

        /// <summary>
        /// Equal slopes return false with inter = Start; two verticals land here because both hold
        /// float.MaxValue. An exactly shared end point skips the solve. The result lies on both
        /// infinite lines and is not checked against the segment ends.
        /// </summary>
        public bool Intersection_of_lines(FloatLineSegment2d s1, out FloatVector2d inter)
        {
            if (this.Slope() == s1.Slope())
            {
                inter = Start;
                return false;
            }

            else if (Start == s1.Start || Start == s1.End)
            {
                inter = Start;
                return true;
            }
            else if (End == s1.Start || End == s1.End)
            {
                inter = End;
                return true;
            }

            float x;
            // When this segment is vertical, x is its own X1 and y comes from s1: (1,0)->(1,5)
            // with (0,0)->(2,2) gives x = 1, y = 1 * 1 + 0 = 1.
            if (this.Vertical()) x = this.X1;
            else if (s1.Vertical()) x = s1.X1;
            else x = (s1.Y_abs() - this.Y_abs()) / (this.Slope() - s1.Slope());

            float y;
            if (this.Vertical()) y = s1.Slope() * x + s1.Y_abs();
            else y = this.Slope() * x + this.Y_abs();

            inter = new FloatVector2d(x, y);

            return true;
        }

        #region Sorting

        public int CompareTo(FloatLineSegment2d other)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Conversion

        public override string ToString()
        {
            return "(" + Start.ToString() + "->" + End.ToString() + ")";
        }

        #endregion

    }
}
