using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.Algorithms;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Infrastructure.Algorithms
{
    // Splits a polygon into rectangles


    public struct Rectangle
    {
        public float xmin, xmax, ymin, ymax;

        public Rectangle(float xmin, float xmax, float ymin, float ymax)
        {
            this.xmin = xmin;
            this.xmax = xmax;
            this.ymin = ymin;
            this.ymax = ymax;
        }
        public override string ToString()
        {
            return "X: " + xmin.ToString() + ".." + xmax.ToString()
                + " Y:" + ymin.ToString() + ".." + ymax.ToString();
        }

    }

    /// <summary>
    /// Splits outlines made of axis-parallel edges into rectangles by sweeping across ascending y.
    /// </summary>
    public static class PolygonSplitter
    {
        /// <summary>
        /// This function implements a sweep line algoritm for splitting polygons into rectangles.
        /// An algorithm with a worse execution time would be to use line splitting and quadtrees.
        /// </summary>
        /// <param name="polys"></param>
        /// <returns></returns>
        public static Rectangle[] SplitPloygonsIntoRectangles(FloatVector2d[][] polys)
        {
            var linesegs = new List<LineSegment>();
            foreach (var poly in polys)
            {
                var pi = poly.Length - 1;
                for (int i = 0; i < poly.Length; i++)
                {
                    var p1 = poly[pi];
                    var p2 = poly[i];
                    // Only vertical edges are kept. The horizontal edges are implied by where the
                    // vertical ones start and end.
                    if (p1.Y != p2.Y) linesegs.Add(new LineSegment(p1, p2));
                    pi = i;
                }
            }
            // sort by ymin
            linesegs.Sort();

            List<Rectangle> results = new List<Rectangle>();
            int next = 0;
            // swipe line: data is a list of sorted X values associated to ymax  
            var comparerymin = new LineSegmentYmaxComparer();
            List<LineSegment> todolines = new List<LineSegment>();
            float oldy = float.MaxValue;
            // we need a flexible scheme for the x ranges to be removed, which eliminates
            // complete ranges even if they apear first
            //x1---x2    x3---x4        x5---------x6           x7------x8
            //  ******    *****          xxxxxxxx             xxxxxxx
            //            *****       xxxxxxxxxxxx               xxxxxxxxx
            //    ******  *****

            while (next < linesegs.Count || todolines.Count > 0)
            {
                // line which terminates earlier
                float nexty = float.MaxValue;
                float toldoy = float.MaxValue;
                if (next < linesegs.Count) nexty = linesegs[next].p1.Y;
                if (todolines.Count > 0) toldoy = todolines.Last().p2.Y; // line with smallest ymax
                // The next stop of the sweep is the nearer of the next edge start and the nearest
                // edge end.
                float y = Math.Min(toldoy, nexty);


                // Make rectangls whenever a range is complete ...
                if (todolines.Count > 0)
                {
                    // The active x values are sorted and taken in pairs. Each pair bounds one
                    // filled strip between the previous stop oldy and y.
                    var xarr = todolines.Select((l) => l.p1.X).ToArray();
                    Array.Sort(xarr);
                    for (int i = 0; i < xarr.Length; i += 2)
                        results.Add(new Rectangle(xarr[i], xarr[i + 1], oldy, y));
                }

                oldy = y;
                // remove all spans with fixed y
                for (int i = 0; i < todolines.Count; i++)
                    if (todolines[i].p2.Y == y)
                    {
                        todolines.RemoveRange(i, todolines.Count - i);
                        break;
                    }
                // insert new spans 
                while (next < linesegs.Count && linesegs[next].p1.Y <= y)
                {
                    todolines.Add(linesegs[next]);
                    next++;
                }
                // resort row data according to new ymax
                todolines.Sort(comparerymin);
            }

            return results.ToArray();
        }



        internal struct LineSegment : IComparable<PolygonSplitter.LineSegment>
        {
            public FloatVector2d p1, p2;

            public LineSegment(FloatVector2d p1, FloatVector2d p2)
            {
                // Only vertical segments with a non-zero height are accepted. p1 is always the
                // lower end.
                if (p1.X != p2.X) throw new InvalidOperationException();
                if (p1.Y < p2.Y)
                {
                    this.p1 = p1; this.p2 = p2;
                } else
                    if (p2.Y < p1.Y)
                {
                    this.p2 = p1; this.p1 = p2;
                }
                else throw new InvalidOperationException();
            }

            /// <summary>
            /// Compares only the lower y. This is the order used for sorting before the sweep.
            /// </summary>
            public int CompareTo(LineSegment other)
            {
                if (p1.Y == other.p1.Y) return 0;
                if (p1.Y < other.p1.Y) return -1;
                return 1;
            }

            public override string ToString()
            {
                return p1.X.ToString() + " : " + p1.Y.ToString() + ".." + p2.Y.ToString();
            }

        }

        internal class LineSegmentXComparer : IComparer<LineSegment>
        {
            public int Compare(LineSegment l1, LineSegment l2)
            {
                if (l1.p1.X == l2.p1.X) return 0;
                if (l1.p1.X < l2.p1.X) return -1;
                return 1;
            }
        }
        /// <summary>
        /// The order is reversed, so a larger ymax comes first.
        /// </summary>
        internal class LineSegmentYmaxComparer : IComparer<LineSegment>
        {
            public int Compare(LineSegment l1, LineSegment l2)
            {
                if (l1.p2.Y == l2.p2.Y) return 0;
                if (l1.p2.Y < l2.p2.Y) return 1;
                return -1;
            }
        }
    }
}
