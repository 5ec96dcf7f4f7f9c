namespace Phx.Infrastructure.Graphics
{
    /// <summary>
    /// Cubic Bezier curve with the two end points and two control points kept in P[0..3].
    /// </summary>
    public class Bezeirs2d
    {
        public FloatVector2d[] P = null;
        /// <summary>
        /// A negative value signals that the length is not yet cached; Length fills it on first
        /// use.
        /// </summary>
        float curveLength = -1;

        public Bezeirs2d()
        {
            P = new FloatVector2d[4];
            curveLength = -1;
        }

        /// <summary>
        /// Copies the four points into a new array so the copy and the source never share storage.
        /// </summary>
        public Bezeirs2d(Bezeirs2d other)
        {
            P = new FloatVector2d[4];
            P[0] = other.P[0];
            P[1] = other.P[1];
            P[2] = other.P[2];
            P[3] = other.P[3];
            curveLength = -1;
        }

        /// <summary>
        /// Initializes a new instance of Bezeirs
        /// </summary>
        /// <param name="p1">Point which determines the start of the curve</param>
        /// <param name="p2">Control point which determines the behavior of the curve</param>
        /// <param name="p3">Control point which determines the behavior of the curve</param>
        /// <param name="p4">Point which determines the end of the curve</param>
        public Bezeirs2d(FloatVector2d p1, FloatVector2d p2, FloatVector2d p3, FloatVector2d p4)
        {
            P = new FloatVector2d[4];
            P[0] = p1;
            P[1] = p2;
            P[2] = p3;
            P[3] = p4;
            curveLength = -1;
        }

        /// <summary>
        /// Calculate the exact point on the curve for a point t
        /// </summary>
        /// <param name="t">between 0.0f and 1.0f. This parameter is NOT the distance to the start of the curve! For the distance function look at the Length method</param>
        /// <returns>Point which is exactly on the curve for the given parameter t</returns>
        public FloatVector2d CurvePoint(float t)
        {
            // De Casteljau evaluation: three rounds of linear interpolation between neighbouring
            // points.
            FloatVector2d p10 = (P[0] * (1 - t) + (P[1] * t));
            FloatVector2d p11 = (P[1] * (1 - t) + (P[2] * t));
            FloatVector2d p12 = (P[2] * (1 - t) + (P[3] * t));

            FloatVector2d p20 = p10 * (1 - t) + p11 * t;
            // Reuses p11 to hold the second point of the second round.
            p11 = p11 * (1 - t) + p12 * t;

            return p20 * (1 - t) + p11 * t;
        }


        /// <summary>
        /// Splitting the curve in two new curves in a given point
        /// </summary>
        /// <param name="t">between 0.0f and 1.0f, otherwise this function returns a copy of the original curve and NULL!. This parameter is NOT the distance to the start of the curve! For the distance function look at the Length method</param>
        /// <param name="curve1">The first part of the new curve</param>
        /// <param name="curve2">The second part of the new curve</param>
        public void SplitCurve(float t, out Bezeirs2d curve1, out Bezeirs2d curve2)
        {
            // The bounds are excluded because a split at 0 or 1 would give a curve collapsed to a
            // single point.
            if (t <= 0 || t >= 1)
            {
                curve1 = new Bezeirs2d(this);
                curve2 = null;
                return;
            }

            FloatVector2d p10 = P[0] * (1 - t) + (P[1] * t);
            FloatVector2d p11 = P[1] * (1 - t) + (P[2] * t);
            FloatVector2d p12 = P[2] * (1 - t) + (P[3] * t);

            FloatVector2d p20 = (p10 * (1 - t) + (p11 * t));
            FloatVector2d p21 = (p11 * (1 - t) + (p12 * t));

            FloatVector2d p30 = p20 * (1 - t) + p21 * t;

            // The intermediate points from de Casteljau are exactly the control points of the two
            // halves, sharing p30 as the joint.
            curve1 = new Bezeirs2d(P[0], p10, p20, p30);
            curve2 = new Bezeirs2d(p30, p21, p12, P[3]);
        }


        /// <summary>
        /// returns the length of curve, but not exact, since this is to slow for looping
        /// </summary>
        public float Length()
        {
            if (curveLength < 0)
                CalculateEstimatedCurveLength();


            return curveLength;
        }

        private void CalculateCurveLength()
        {
            // Averages the chord with the control polygon length; the true arc length lies between
            // the two. A unit square polygon (0,0),(0,1),(1,1),(1,0) gives chord 1, net 3,
            // estimate 2.
            float chord = (P[3] - P[0]).Length();
            float controlNet = (P[3] - P[2]).Length() + (P[2] - P[1]).Length() + (P[1] - P[0]).Length();
            curveLength = (chord + controlNet) / 2.0f;
        }

        private void CalculateEstimatedCurveLength()
        {
            float chord = (P[3] - P[0]).EstimatedLength();
            float controlNet = (P[3] - P[2]).EstimatedLength() + (P[2] - P[1]).EstimatedLength() + (P[1] - P[0]).EstimatedLength();
            curveLength = (chord + controlNet) / 2.0f;
        }
    }
}
