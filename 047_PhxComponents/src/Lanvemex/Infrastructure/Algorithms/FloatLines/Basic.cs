/*
 * Projects a point onto the infinite line through two points, and uses that projection to search a
 * polyline for a nearby point. The polyline search first halves chords between vertex indices,
 * then steps one segment at a time backward or forward. It reports the position as a fractional
 * vertex index.
 */
using Phx.Infrastructure.Graphics;

namespace Phx.Infrastructure.Algorithms.FloatLines;

public static class Basic
{
    #region ..Functions

    public static void FindNearestPointOnLine(FloatVector2d p1, FloatVector2d p2, FloatVector2d q, out FloatVector2d p, out float t)
    {
        // A and B are the direction p2 - p1; C and D are the offset q - p1.
        var A = p2.X - p1.X;
        var B = p2.Y - p1.Y;
        var C = q.X - p1.X;
        var D = q.Y - p1.Y;

        var dot = A*C + B*D;
        // This holds the length of p2 - p1, not its square; t below divides by it twice to get dot
        // over the squared length.
        var len_sq = (float) Math.Sqrt(A*A + B*B);

        if (Math.Abs(len_sq) < 0.00001f) //assume p1 and p2 are equal, return p1 and 0
        {
            p = new FloatVector2d(p1.X, p1.Y);
            t = 0;
            return;
        }

        // Example: p1 = (0,0), p2 = (2,0) and q = (1,1) give dot = 2, length 2, t = 0.5 and p =
        // (1,0). t is not clamped, so it falls outside 0..1 when q projects beyond an end.
        t = dot / len_sq / len_sq; //t is the parameter of the point on the line closest to q

        p = new FloatVector2d(p1.X + t*A, p1.Y + t*B); //closest point is p1+t A/B.
    }

    public static void FindNearestPointOnLine(FloatLineSegment2d s, FloatVector2d q, out FloatVector2d p, out float t)
    {
        FindNearestPointOnLine(s.Start, s.End, q, out p, out t);
    }


    /// <summary>
    /// Returns false only for an empty list. The out t is the index of a start vertex plus the
    /// parameter along the chord or segment that begins there.
    /// </summary>
    public static bool FindNearestPointOnPolyline(IList<FloatVector2d> polyline, FloatVector2d q, out FloatVector2d p, out float t)
    {
        if (polyline.Count == 0)
        {
            p = new FloatVector2d(0.0f, 0.0f);
            t = 0.0f;
            return false;
        }

        if (polyline.Count == 1)
        {
            p = polyline[0];
            t = 0.0f;
            return true;
        }

        var l = 0;
        var r = polyline.Count - 1;
        var L = polyline[l];
        var R = polyline[r];
        FindNearestPointOnLine(L, R, q, out p, out t);

        // Halves the index range while q projects strictly inside the current chord, keeping the
        // half its t points to; only chords on this path are examined.
        while (l + 1 < r && t > 0.0f && t < 1.0f)
        {
            var m = (l + r)/2;
            if (t < 0.5f)
                r = m;
            else
                l = m;

            L = polyline[l];
            R = polyline[r];

            FindNearestPointOnLine(L, R, q, out p, out t);
        }

        if (t >= 0.0f && t <= 1.0f)
        {
            t = t + l;
            return true;
        }

        // q lies before the chord's start, so walk back one segment at a time until its projection
        // is no longer before a segment start.
        while (l > 0 && t < 0.0f) //extend backwards
        {
            --l;
            r = l + 1;

            L = polyline[l];
            R = polyline[r];

            FindNearestPointOnLine(L, R, q, out p, out t);
            if (t > 1.0f) //corner vertex between this segment and the next is the nearest
            {
                p = R;
                t = 1.0f;
            }
        }

        if (t < 0.0f) //first point is the nearest
        {
            p = polyline[0];
            t = 0.0f;
        }

        while (r < (polyline.Count - 1) && t > 1.0f)
        {
            ++r;
            l = r - 1;
            L = polyline[l];
            R = polyline[r];
            FindNearestPointOnLine(L, R, q, out p, out t);
            if (t < 0.0f) //corner vertex between this segment and the previous is the nearest
            {
                p = L;
                t = 0.0f;
            }
        }

        if (t > 1.0f)
        {
            p = polyline[polyline.Count - 1];
            t = 1.0f;
            // This makes the returned t + l equal polyline.Count - 1, the last vertex index.
            l = polyline.Count - 2;
        }
        t = t + l;
        return true;
    }

    #endregion
}
