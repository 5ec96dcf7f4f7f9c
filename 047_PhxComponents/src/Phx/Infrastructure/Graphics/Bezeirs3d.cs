namespace Phx.Infrastructure.Graphics
{
    /// <summary>
    /// Cubic Bezier curve in three dimensions with the same point layout as Bezeirs2d.
    /// </summary>
    public class Bezeirs3d
    {
        public FloatVector3d[] P = null;
        float curveLength = -1;

        public Bezeirs3d()
        {
            // This constructor leaves curveLength at its initializer value of -1, so Length
            // computes on first use.
            P = new FloatVector3d[4];
        }
        /// <summary>
        /// Initializes a new instance of Bezeirs
        /// </summary>
        /// <param name="p1">Point which determines the start of the curve</param>
        /// <param name="p2">Control point which determines the behavior of the curve</param>
        /// <param name="p3">Control point which determines the behavior of the curve</param>
        /// <param name="p4">Point which determines the end of the curve</param>
        public Bezeirs3d(FloatVector3d p1, FloatVector3d p2, FloatVector3d p3, FloatVector3d p4)
        {
            P = new FloatVector3d[4];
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
        public FloatVector3d CurvePoint(float t)
        {
            // De Casteljau evaluation, the same as in the two-dimensional version.
            FloatVector3d p10 = (P[0] * (1 - t) + (P[1] * t));
            FloatVector3d p11 = (P[1] * (1 - t) + (P[2] * t));
            FloatVector3d p12 = (P[2] * (1 - t) + (P[3] * t));

            FloatVector3d p20 = p10 * (1 - t) + p11 * t;
            p11 = p11 * (1 - t) + p12 * t;

            return p20 * (1 - t) + p11 * t;
        }

        /// <summary>
        /// returns the length of curve, but not exact, since this is to slow for looping
        /// </summary>
        public float Length()
        {
            // The cache is never reset, so changing P after this call leaves a stale length.
            if (curveLength < 0)
                CalculateEstimatedCurveLength();


            return curveLength;
        }

        private void CalculateCurveLength()
        {
            float chord = (P[3] - P[0]).Length();
            float controlNet = (P[3] - P[2]).Length() + (P[2] - P[1]).Length() + (P[1] - P[0]).Length();
            curveLength = (chord + controlNet) / 2.0f;
        }

        private void CalculateEstimatedCurveLength()
        {
            // Mean of chord and control polygon lengths using the fast approximate vector length.
            float chord = (P[3] - P[0]).EstimatedLength();
            float controlNet = (P[3] - P[2]).EstimatedLength() + (P[2] - P[1]).EstimatedLength() + (P[1] - P[0]).EstimatedLength();
            curveLength = (chord + controlNet) / 2.0f;
        }
    }
}
