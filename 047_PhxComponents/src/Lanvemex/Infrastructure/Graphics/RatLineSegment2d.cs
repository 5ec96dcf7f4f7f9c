/*
 * Segment with exact rational endpoints. Unlike IntLineSegment2d it stores no direction, so
 * Vertical compares X1 with X2 directly.
 */
using System;
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Graphics
{
   
    public class RatLineSegment2d : IComparable<RatLineSegment2d>, ILineSegment<RatVector2d>
    {

        #region IComparable<RatLineSegment2d> Members

        public int CompareTo(RatLineSegment2d other)
        {
            throw new NotImplementedException();
        }

        #endregion

        private RatVector2d startPoint;
        private RatVector2d endPoint;
        private int id;
        public int ID_Number()
        {
            return id;
        }

        public RatVector2d Start
        {
            get { return startPoint; }
        }

        public RatVector2d End
        {
            get { return endPoint; }
        }

        public Rational X1 { get { return startPoint.X; } }
        public Rational Y1 { get { return startPoint.Y; } }
        public Rational X2 { get { return endPoint.X; } }
        public Rational Y2 { get { return endPoint.Y; } }
        public bool Vertical() { return X1 == X2; }
        public RatLineSegment2d(RatVector2d p, RatVector2d q, ref int id_counter)
        {
            startPoint = p;
            endPoint = q;
            // Takes the counter's current value and advances the caller's variable.
            id = id_counter++;
        }

        /// <summary>
        /// id is not assigned here, so it keeps the int default of 0, unlike the -1 that the
        /// integer segment's counter-free constructor sets.
        /// </summary>
        public RatLineSegment2d(RatVector2d p, RatVector2d q)
        {
            startPoint = p;
            endPoint = q;
        }
        public override string ToString()
        {
            return "(" + this.Start.ToString() + "->" + this.End.ToString() + ")";
        }
    }
}
