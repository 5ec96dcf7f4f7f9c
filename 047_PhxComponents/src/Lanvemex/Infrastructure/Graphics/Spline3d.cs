/*
 * Same Bezier-chain construction as Spline2d, for 3D points. FindBeziersVectors solves for the
 * offsets D with both end tangents fixed, and CurvePoint maps a global parameter to a segment and
 * a fraction within it. The list constructor also takes flatZ, which sets the Z of each segment's
 * control points to the segment's starting Z.
 */
using System;
using System.Collections.Generic;

namespace Phx.Infrastructure.Graphics
{
    public class Spline3d
    {
        public FloatVector3d[] P;
        public int NumPoints;
        public Bezeirs3d[] BeziersSplines;
        public FloatVector3d StartTangent;
        public FloatVector3d EndTangent;
        public FloatVector3d[] D;

        public Spline3d()
        {
            this.P = null;
            NumPoints = 0;
        }

        public Spline3d(LinkedList<FloatVector3d[]> pointLists, FloatVector3d startTangent, FloatVector3d endTangent, bool flatZ, float tangentLength)
        {
            NumPoints = 0;
            int index;

            foreach (FloatVector3d[] p in pointLists)
            {
                this.NumPoints += p.GetLength(0);
            }

            this.P = new FloatVector3d[NumPoints];

            index = 0;
            foreach (FloatVector3d[] p in pointLists)
            {
                p.CopyTo(P, index);
                index += p.GetLength(0);
            }
            this.StartTangent = startTangent;
            this.EndTangent = endTangent;

            this.FindBeziersVectors();

            if (tangentLength > 0)
                this.NormalizeBeziersVectors(tangentLength);

            this.BeziersSplines = new Bezeirs3d[NumPoints - 1];
            for (int i = 0; i < NumPoints - 1; i++)
            {
                // With flatZ, segment i takes P[i].Z for all its control points and ignores the Z
                // of P[i+1]. The next segment starts at P[i+1] with its own Z, so the curve steps
                // in Z wherever two neighbouring points differ in Z.
                if (flatZ)
                {
                    FloatVector3d p1 = P[i] + D[i];
                    p1.Z = P[i].Z;
                    FloatVector3d p2 = P[i + 1] - D[i + 1];
                    p2.Z = P[i].Z;
                    FloatVector3d p3 = P[i + 1];
                    p3.Z = P[i].Z;
                    BeziersSplines[i] = new Bezeirs3d(P[i], p1, p2, p3);
                }
                else
                    BeziersSplines[i] = new Bezeirs3d(P[i], P[i] + D[i], P[i + 1] - D[i + 1], P[i + 1]);
            }
        }

        public Spline3d(FloatVector3d[] p, FloatVector3d startTangent, FloatVector3d endTangent, float tangentLength)
        {
            this.NumPoints = p.GetLength(0);
            this.P = new FloatVector3d[NumPoints];
            p.CopyTo(P, 0);
            this.StartTangent = startTangent;
            this.EndTangent = endTangent;

            this.FindBeziersVectors();

            this.BeziersSplines = new Bezeirs3d[NumPoints - 1];
            if (tangentLength > 0)
                this.NormalizeBeziersVectors(tangentLength);

            for (int i = 0; i < NumPoints - 1; i++)
            {
                BeziersSplines[i] = new Bezeirs3d(p[i], p[i] + D[i], p[i + 1] - D[i + 1], p[i + 1]);
            }
        }

        /// <summary>
        /// Solves D[i-1] + 4*D[i] + D[i+1] = P[i+1] - P[i-1] at each interior i, with both end
        /// offsets taken from the tangents, using a forward sweep and then back-substitution. It
        /// reads P[2], so at least three points are needed.
        /// </summary>
        public void FindBeziersVectors()
        {
            FloatVector3d[] a = new FloatVector3d[NumPoints];
            float[] s = new float[NumPoints];
            this.D = new FloatVector3d[NumPoints];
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

        /// <summary>
        /// Covers every D, including the two ends, so the given tangents are rescaled too; the
        /// constructors call it only when the length is positive.
        /// </summary>
        public void NormalizeBeziersVectors(float desiredtLength)
        {
            for (int i = 0; i < NumPoints; i++)
            {
                float f = D[i].EstimatedInverseLength();

                D[i] = D[i] * desiredtLength * f;
            }

        }

        public FloatVector3d CurvePoint(float t)
        {
            int i = (int)Math.Floor(t);

            // t = NumPoints - 1 maps to the last segment at fraction 1; with 5 points, t = 4
            // evaluates segment 3 at 1.0.
            if (i == NumPoints - 1)
                i--;
            return BeziersSplines[i].CurvePoint(t - i);
        }

        public FloatVector3d CurvePoint(double t)
        {
            int i = (int)Math.Floor(t);

            if (i == NumPoints - 1)
                i--;
            return BeziersSplines[i].CurvePoint((float)(t - i));
        }
    }
}
