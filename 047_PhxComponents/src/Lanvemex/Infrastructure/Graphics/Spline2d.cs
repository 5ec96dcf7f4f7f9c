/*
 * Builds a smooth 2D curve through the points as a chain of cubic Bezier segments. The points are
 * copied into P. FindBeziersVectors then solves for an offset D at each point, with the end
 * tangents given, and NormalizeBeziersVectors may rescale the offsets. Segment i uses P[i] + D[i]
 * and P[i+1] - D[i+1] as its inner control points, so neighbouring segments share a tangent at
 * each point. CurvePoint maps a global parameter onto one segment.
 */
using System;
using System.Collections.Generic;

namespace Phx.Infrastructure.Graphics
{
    public class Spline2d
    {
        public FloatVector2d[] P;
        public int NumPoints;
        public Bezeirs2d[] BeziersSplines;
        public FloatVector2d StartTangent;
        public FloatVector2d EndTangent;
        public FloatVector2d[] D;

        /// <summary>
        /// Leaves P, D and BeziersSplines null, so CurvePoint fails on such an instance.
        /// </summary>
        public Spline2d()
        {
            this.P = null;
            NumPoints = 0;
        }

        public Spline2d(LinkedList<FloatVector2d[]> pointLists, FloatVector2d startTangent, FloatVector2d endTangent, float tangentLength)
        {
            NumPoints = 0;
            int index;

            foreach (FloatVector2d[] p in pointLists)
            {
                this.NumPoints += p.GetLength(0);
            }

            this.P = new FloatVector2d[NumPoints];

            index = 0;
            foreach (FloatVector2d[] p in pointLists)
            {
                p.CopyTo(P, index);
                index += p.GetLength(0);
            }
            this.StartTangent = startTangent;
            this.EndTangent = endTangent;

            this.FindBeziersVectors();

            if (tangentLength > 0)
                this.NormalizeBeziersVectors(tangentLength);

            this.BeziersSplines = new Bezeirs2d[NumPoints - 1];
            for (int i = 0; i < NumPoints - 1; i++)
            {
                BeziersSplines[i] = new Bezeirs2d(P[i], P[i] + D[i], P[i + 1] - D[i + 1], P[i + 1]);
            }
        }

        public Spline2d(FloatVector2d[] p, FloatVector2d startTangent, FloatVector2d endTangent, float tangentLength)
        {
            this.NumPoints = p.GetLength(0);
            this.P = new FloatVector2d[NumPoints];
            p.CopyTo(P, 0);
            this.StartTangent = startTangent;
            this.EndTangent = endTangent;

            this.FindBeziersVectors();

            this.BeziersSplines = new Bezeirs2d[NumPoints - 1];
            if (tangentLength > 0)
                this.NormalizeBeziersVectors(tangentLength);

            for (int i = 0; i < NumPoints - 1; i++)
            {
                BeziersSplines[i] = new Bezeirs2d(p[i], p[i] + D[i], p[i + 1] - D[i + 1], p[i + 1]);
            }
        }

        /// <summary>
        /// Thomas-algorithm solve of D[i-1] + 4*D[i] + D[i+1] = P[i+1] - P[i-1] at each interior i,
        /// with D[0] and D[NumPoints-1] fixed to the tangents. The forward pass fills s and a, and
        /// back-substitution gives D[j] = a[j] + s[j]*D[j+1]. It reads P[2], so at least three
        /// points are needed.
        /// </summary>
        public void FindBeziersVectors()
        {
            FloatVector2d[] a = new FloatVector2d[NumPoints];
            float[] s = new float[NumPoints];
            this.D = new FloatVector2d[NumPoints];
            D[0] = StartTangent;
            s[1] = -0.25f;
            a[1] = (P[2] - P[0] - D[0]) / 4.0f;
            for (int i = 2; i < NumPoints - 1; i++)
            {
                s[i] = -1.0f / (4.0f + s[i - 1]);
                a[i] = -(P[i + 1] - P[i - 1] - a[i - 1]) * s[i];
            }
            D[NumPoints - 1] = EndTangent;
            for (int j = NumPoints - 2; j > 0; j--)
            {
                D[j] = a[j] + D[j + 1] * s[j];
            }
        }

        public void NormalizeBeziersVectors(float desiredtLength)
        {
            for (int i = 0; i < NumPoints; i++)
            {
                float f = D[i].EstimatedInverseLength();

                D[i] = D[i] * desiredtLength * f;
            }

        }

        /// <summary>
        /// The integer part of t selects the segment and the fraction is the parameter within it; t
        /// must lie in [0, NumPoints - 1].
        /// </summary>
        public FloatVector2d CurvePoint(float t)
        {
            int i = (int)Math.Floor(t);

            // t = NumPoints - 1 would select a segment past the end, so it maps to the last
            // segment at fraction 1; with 4 points, t = 3 gives segment 2 at 1.0.
            if (i == NumPoints - 1)
                i--;
            return BeziersSplines[i].CurvePoint(t - i);
        }

        /// <summary>
        /// The segment index is found in double precision, and only the fraction within the segment
        /// is narrowed to float.
        /// </summary>
        public FloatVector2d CurvePoint(double t)
        {
            int i = (int)Math.Floor(t);

            if (i == NumPoints - 1)
                i--;
            return BeziersSplines[i].CurvePoint((float)(t - i));
        }
    }
}
