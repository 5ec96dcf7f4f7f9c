/*
 * A line segment with exact rational coordinates that caches its direction, slope and y-intercept
 * at construction, so intersection needs only arithmetic on those values. Vertical segments get
 * infinite sentinel values in place of a slope and intercept. Intersection_of_lines treats both
 * segments as infinite lines and solves for their crossing.
 */
using System;
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
    public class BigRatLineSegment2d : IComparable<BigRatLineSegment2d>, ILineSegment<BigRatVector2d>
    {
        /// <summary>
        /// End minus start.
        /// </summary>
        protected BigRatVector2d d;
        private BigRatVector2d startPoint;
        private BigRatVector2d endPoint;
        private BigRational slope;
        /// <summary>
        /// Y-intercept of the supporting line, so y = slope * x + y_abs.
        /// </summary>
        private BigRational y_abs;
        private int id;

        public int ID_Number
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public BigRatVector2d Start
        {
            get { return startPoint; }
        }

        public BigRatVector2d End
        {
            get { return endPoint; }
        }

        public BigRational Slope()
        {
            return slope;
        }


        #region Point Access
        
        public BigRational X1
        {
            get
            {
                return startPoint.X;
            }
        }

        public BigRational Y1
        {
            get
            {
                return startPoint.Y;
            }
        }

        public BigRational X2
        {
            get
            {
                return endPoint.X;
            }
        }

        public BigRational Y2
        {
            get
            {
                return endPoint.Y;
            }
        }

        public BigRational Dx
        {
            get
            {
                return d.X;
            }
        }

        public BigRational Dy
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
        public  BigRational Y_abs()
        {
            return y_abs;
        }

        /// <summary>
        /// Takes the caller's counter value as the id, then increments it, so segments built from
        /// one shared counter get consecutive ids.
        /// </summary>
        public BigRatLineSegment2d(BigRatVector2d p, BigRatVector2d q, ref int id_counter)
        {
            startPoint = p;
            endPoint = q;

            d = endPoint - startPoint;
            // A zero x difference marks a vertical segment, matching Vertical().
            if (d.X == 0)
            {
                slope = BigRational.PositiveInfinity();
                y_abs = BigRational.NegativeInfinity();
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
        public BigRatLineSegment2d(BigRatVector2d p, BigRatVector2d q)
        {
            startPoint = p;
            endPoint = q;

            d = endPoint - startPoint;
            if (d.X == 0)
            {
                slope = BigRational.PositiveInfinity();
                y_abs = BigRational.NegativeInfinity();
            }
            else
            {
                slope = d.Y / d.X;
                y_abs = p.Y - slope * p.X;
            }
        }

        /// <summary>
        /// Parallel lines return false with inter set to Start; this includes any two vertical
        /// ones, which carry the same sentinel slope. A shared end point is returned without
        /// solving. The result lies on both lines but is not tested against the segments' extents.
        /// </summary>
        public bool Intersection_of_lines(BigRatLineSegment2d s1, out BigRatVector2d inter)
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

            BigRational x;
            // A vertical line fixes x at its own X1; only one can be vertical here because equal
            // slopes already returned. Otherwise y = m1 x + b1 = m2 x + b2 gives x = (b2 - b1) /
            // (m1 - m2). For example, (0,0)->(2,2) and (0,2)->(2,0) give x = (2 - 0) / (1 - (-1))
            // = 1.
            if (this.Vertical()) x = this.X1;
            else if (s1.Vertical()) x = s1.X1;
            else x = (s1.Y_abs() - this.Y_abs()) / (this.Slope() - s1.Slope());

            BigRational y;
            // y comes from whichever line is not vertical; in the example y = 1 * 1 + 0 = 1.
            if (this.Vertical()) y = s1.Slope() * x + s1.Y_abs();
            else y = this.Slope() * x + this.Y_abs();

            inter = new BigRatVector2d(x, y);

            return true;
        }

        #region Sorting

        public int CompareTo(BigRatLineSegment2d other)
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
