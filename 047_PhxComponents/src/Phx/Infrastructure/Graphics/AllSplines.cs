/*
 * Builds per-segment weights for several spline kinds and samples curves from them. GetBasisMatrix
 * returns four weight vectors. Applied to a window of four consecutive control points, they give
 * the cubic, quadratic, linear and constant coefficients of one segment. It also returns how many
 * points to advance per segment. CalculateSpline pads the input by repeating its end points,
 * slides that window along, and evaluates each segment at 101 evenly spaced parameter values.
 */
using System;
using System.Numerics;
using Matrix = System.Numerics.Matrix4x4;
using Phx.Components.Infrastructure.XNAMath;

namespace Phx.Infrastructure.Graphics
{
    public static class AllSplines
    {
        /// <summary>
        /// Ft, Fu, Fv and Fw weight the four window points for the t cubed, t squared, t and
        /// constant terms respectively.
        /// </summary>
        public struct SplineBasisMatrix
        {
            public Vector4 Ft, Fu, Fv, Fw;
            /// <summary>
            /// CalculateSpline advances this many padded points between segments; Bezier and
            /// Hermite use 3 and QuadraticBezier 2, so consecutive segments share an end point.
            /// </summary>
            public int NStep; //Step over
        }

        public enum SplineType
        {
            Linear,
            CatMul,
            BSpline,
            Parabolic,
            Bezier,
            Hermite,
            BetaTensionBias,
            KochanekBartels,
            QuadraticBezier
        }

        /// <summary>
        /// Only the KochanekBartels branch reads tension. Summing the four vectors gives each
        /// window point's weight at t = 1, e.g. (0,0,2,0)/2 for CatMul, so that segment ends on its
        /// third window point.
        /// </summary>
        public static SplineBasisMatrix GetBasisMatrix(SplineType splineType, float tension)
        {
            SplineBasisMatrix basisMatrix;
            basisMatrix = new SplineBasisMatrix();

            if (splineType == SplineType.Linear)
            {
                // With Fv (0,-1,1,0) and Fw (0,1,0,0) a segment is p1 + t(p2 - p1), a straight
                // line from the second to the third window point.
                basisMatrix.Ft = new Vector4(0, 0, 0, 0);
                basisMatrix.Fu = new Vector4(0, 0, 0, 0);
                basisMatrix.Fv = new Vector4(0, -1, 1, 0);
                basisMatrix.Fw = new Vector4(0, +1, 0, 0);
                basisMatrix.NStep = 1;
            }
            else if (splineType == SplineType.CatMul)
            {
                var divisor = 2f;
                basisMatrix.Ft = new Vector4(-1, 3, -3, 1) / divisor;
                basisMatrix.Fu = new Vector4(2, -5, 4, -1) / divisor;
                basisMatrix.Fv = new Vector4(-1, 0, 1, 0) / divisor;
                basisMatrix.Fw = new Vector4(0, 2, 0, 0) / divisor;
                basisMatrix.NStep = 1;
            }
            else if (splineType == SplineType.BSpline)
            {
                const float divisor = 6.0f;
                basisMatrix.Ft = new Vector4(-1, 3, -3, 1) / divisor;
                basisMatrix.Fu = new Vector4(3, -6, 3, 0) / divisor;
                basisMatrix.Fv = new Vector4(-3, 0, 3, 0) / divisor;
                // Fw (1,4,1,0)/6 starts a segment at a weighted mix of three points, so the curve
                // generally passes near, not through, the control points.
                basisMatrix.Fw = new Vector4(1, 4, 1, 0) / divisor;
                basisMatrix.NStep = 1;
            }
            else if (splineType == SplineType.Parabolic)
            {
                const float divisor = 2.0f;
                // Ft is zero, so each piece is a parabola. It starts at the midpoint of the first
                // two window points and ends at the midpoint of the second and third, since the
                // summed weights are (0,1,1,0)/2.
                basisMatrix.Ft = new Vector4(0, 0, 0, 0) / divisor;
                basisMatrix.Fu = new Vector4(1, -2, 1, 0) / divisor;
                basisMatrix.Fv = new Vector4(-2, 2, 0, 0) / divisor;
                basisMatrix.Fw = new Vector4(1, 1, 0, 0) / divisor;
                basisMatrix.NStep = 1;
            }
            else if (splineType == SplineType.Bezier)
            {
                basisMatrix.Ft = new Vector4(-1, 3, -3, 1);
                basisMatrix.Fu = new Vector4(3, -6, 3, 0);
                basisMatrix.Fv = new Vector4(-3, 3, 0, 0);
                // Fw (1,0,0,0) and summed weights (0,0,0,1) make a segment run from the first
                // window point to the fourth, with the middle two as control points.
                basisMatrix.Fw = new Vector4(1, 0, 0, 0);
                basisMatrix.NStep = 3;
            }
            else if (splineType == SplineType.Hermite)
            {
                // The first and fourth window points are the segment ends; the middle two act as
                // tangents in these cubic Hermite weights.
                basisMatrix.Ft = new Vector4(2, 1, 1, -2);
                basisMatrix.Fu = new Vector4(-3, -2, -1, 3);
                basisMatrix.Fv = new Vector4(0, 1, 0, 0);
                basisMatrix.Fw = new Vector4(1, 0, 0, 0);
                basisMatrix.NStep = 3;
            }
            else if (splineType == SplineType.BetaTensionBias)
            {
                var beta = 1f;
                var bias = 0f;
                // With beta fixed at 1 and bias at 0 the divisor is 2 + 4 + 4 + 2 = 12.
                var divisor = bias + 2 * beta * beta * beta + 4 * beta * beta + 4 * beta + 2;
                basisMatrix.Ft = new Vector4(-2 * beta * beta * beta,
                    2 * (bias + beta * beta * beta + beta * beta + beta),
                    basisMatrix.Ft.Z = -2 * (bias + beta * beta + beta + 1), 2) / divisor;
                basisMatrix.Fu = new Vector4(6 * beta * beta * beta,
                    -3 * (bias + 2 * beta * beta * beta + 2 * beta * beta),
                    3 * (bias + 2 * beta * beta),
                    0) / divisor;
                basisMatrix.Fv = new Vector4(-6 * beta * beta * beta,
                    6 * (beta * beta * beta - beta),
                    6 * beta,
                    0) / divisor;
                basisMatrix.Fw = new Vector4(2 * beta * beta * beta,
                    bias + 4 * (beta * beta + beta),
                    2,
                    0) / divisor;
                basisMatrix.NStep = 1;
            }
            else if (splineType == SplineType.KochanekBartels)
            {
                var tension1 = tension;
                var bias = 0f;
                var continuity = 0f;
                // With continuity and bias at 0, t1 to t4 all equal 1 - tension. At tension 0 they
                // are 1 and the rows reduce to (-1,3,-3,1)/2, (2,-5,4,-1)/2 and (-1,0,1,0)/2, the
                // CatMul weights.
                var t1 = (1 - tension1) * (1 + continuity) * (1 + bias);
                var t2 = (1 - tension1) * (1 - continuity) * (1 - bias);
                var t3 = (1 - tension1) * (1 - continuity) * (1 + bias);
                var t4 = (1 - tension1) * (1 + continuity) * (1 - bias);
                var div = 2f;
                basisMatrix.Ft = new Vector4(-t1, 4 + t1 - t2 - t3, -4 + t2 + t3 - t4, t4) / div;
                basisMatrix.Fu = new Vector4(2 * t1, -6 - 2 * t1 + 2 * t2 + t3, 6 - 2 * t2 - t3 + t4, -t4) / div;
                basisMatrix.Fv = new Vector4(-t1, t1 - t2, t2, 0) / div;
                basisMatrix.Fw = new Vector4(0, 2, 0, 0) / div;
                basisMatrix.NStep = 1;
            }
            else if (splineType == SplineType.QuadraticBezier)
            {
                basisMatrix.Ft = new Vector4(0, 0, 0, 0);
                // The weights skip the first window point and give (1-t)² p1 + 2t(1-t) p2 + t² p3.
                basisMatrix.Fu = new Vector4(0, 1, -2, 1);
                basisMatrix.Fv = new Vector4(0, -2, 2, 0);
                basisMatrix.Fw = new Vector4(0, 1, 0, 0);
                basisMatrix.NStep = 2;
            }

            return basisMatrix;
        }


        /// <summary>
        /// A null array throws NullReferenceException at inputPoints.Length. An empty array returns
        /// an empty result because the loop never runs.
        /// </summary>
        public static FloatVector2d[] CalculateSpline(SplineType type, FloatVector2d[] inputPoints, float tension)
        {
            // The first point is copied in front and the last point twice at the end, so the
            // window points[i - 1] to points[i + 2] stays in range for every i up to count. For
            // inputs A, B, C the padded array is A, A, B, C, C, C.
            FloatVector2d[] points = new FloatVector2d[inputPoints.Length + 3];
            inputPoints.CopyTo(points, 1);
            int count = inputPoints.Length;
            SplineBasisMatrix basisMatrix = GetBasisMatrix(type, tension);
            points[0] = points[1];
            points[count + 1] = points[count];
            points[count + 2] = points[count];
            FloatVector2d cubic;
            cubic = new FloatVector2d();
            FloatVector2d quadratic;
            quadratic = new FloatVector2d();
            FloatVector2d linear;
            linear = new FloatVector2d();
            FloatVector2d constant;
            constant = new FloatVector2d();
            // Holds 101 samples per segment for NStep 1; with a larger NStep fewer segments run
            // and the trailing entries keep their default value.
            FloatVector2d[] result = new FloatVector2d[count * 101];
            int index = 0;
            for (int i = 1; i <= count; i += basisMatrix.NStep)
            {
                Matrix matrix = new Matrix(points[i - 1].X, points[i - 1].Y, 0f, 0f,
                    points[i].X, points[i].Y, 0f, 0f,
                    points[i + 1].X, points[i + 1].Y, 0f, 0f,
                    points[i + 2].X, points[i + 2].Y, 0f, 0f);
                Vector4 transformedT = Vector4.Transform(basisMatrix.Ft, matrix);
                Vector4 transformedU = Vector4.Transform(basisMatrix.Fu, matrix);
                Vector4 transformedV = Vector4.Transform(basisMatrix.Fv, matrix);
                Vector4 transformedW = Vector4.Transform(basisMatrix.Fw, matrix);
                // Each coefficient is the weighted sum of the window's four points with one weight
                // vector.
                cubic = basisMatrix.Ft.X * points[i - 1] + basisMatrix.Ft.Y * points[i] + basisMatrix.Ft.Z * points[i + 1] + basisMatrix.Ft.W * points[i + 2];
                quadratic = basisMatrix.Fu.X * points[i - 1] + basisMatrix.Fu.Y * points[i] + basisMatrix.Fu.Z * points[i + 1] + basisMatrix.Fu.W * points[i + 2];
                linear = basisMatrix.Fv.X * points[i - 1] + basisMatrix.Fv.Y * points[i] + basisMatrix.Fv.Z * points[i + 1] + basisMatrix.Fv.W * points[i + 2];
                constant = basisMatrix.Fw.X * points[i - 1] + basisMatrix.Fw.Y * points[i] + basisMatrix.Fw.Z * points[i + 1] + basisMatrix.Fw.W * points[i + 2];
                for (int j = 0; j <= 100; j++)
                {
                    float t = (float)j / 100f;
                    // Horner form of cubic·t³ + quadratic·t² + linear·t + constant. Since j runs 0
                    // to 100 inclusive, both t = 0 and t = 1 are emitted, so an interpolating
                    // segment's last sample repeats as the next segment's first.
                    FloatVector2d point = ((cubic * t + quadratic) * t + linear) * t + constant;
                    _ = ((transformedT * t + transformedU) * t + transformedV) * t + transformedW;
                    result[index++] = point;
                }
            }
            return result;
        }
    }
}
