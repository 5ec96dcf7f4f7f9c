using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Infrastructure.Algorithms
{
    /// <summary>
    /// Builds outline polygons from rows of pixel spans by working on a doubled grid, so pixel
    /// centres sit on even coordinates and pixel borders on odd ones.
    /// </summary>
    public static class PolygonBuilder
    {
        /// <summary>
        /// This function converts polygons given by a collection of spans to their external representation by lines
        /// </summary>
        /// <param name="spanRows"></param>
        /// <returns></returns>
        public static FloatVector2d[][] BuildPolygons(SpanSet[] spanRows)
        {
            var ps = new PointStorage();
            var lstg = new LineStorage();
            // double's x and y positions for overlap checking.
            // 
            //  ooo   oo
            //  ooo  ooo
            // ooooo ooo 
            //  ooo  ooo
            //  ooo  oo
            //
            // Horizontal:
            // look at current SpanSet: actual seg is odd, even or empty
            // if odd: current seq is odd and new - add both lines
            // if odd and short appears: 3 of 5 cases, add one line per odd seq 
            // if even:
            // if short appears:  4 of 5 cases : add one line
            // if long appears:   3 of 4 cases : add one line
            // if empty next SpanSet is odd: add both lines
            //
            // ====================
            // Vertikal: 
            // xor of last and current SpanSet is odd: add all resulting lines
            //
            for (int i = 0; i < spanRows.Length; i++)
            {
                // Row i covers the doubled y range 2i-1..2i+1. For example, row 3 runs from y 5 to
                // y 7, which is 2.5 to 3.5 after the final halving.
                SpanSet lastseq = null, curr = null;
                if (i > 0) lastseq = spanRows[i - 1];
                curr = spanRows[i];
                // horiz lines
                if (curr != null)
                {
                    int nspans = curr.spans.Count;
                    for (int j = 0; j < nspans; j++)
                    {
                        var span = curr.spans[j];
                        // This check relies on the spans being in ascending order, because it only
                        // compares each span with its list neighbours.
                        if (j == 0 || curr.spans[j - 1].Right != span.Left - 1)
                        {
                            Point one = ps.GetPoint(2 * span.Left - 1, 2 * i - 1);
                            Point two = ps.GetPoint(2 * span.Left - 1, 2 * i + 1);
                            lstg.Add(new Line(one, two));
                        }
                        if (j == nspans - 1 || curr.spans[j + 1].Left != span.Right + 1)
                        {
                            Point one = ps.GetPoint(2 * span.Right + 1, 2 * i - 1);
                            Point two = ps.GetPoint(2 * span.Right + 1, 2 * i + 1);
                            lstg.Add(new Line(one, two));
                        }
                    }
                }
                // Horizontal borders on the top edge of row i are exactly the pixels filled in one
                // of the rows i-1 and i but not in both. With no row above, the whole current row
                // forms the border.
                SpanSet xorseq = null;
                if (lastseq == null) xorseq = curr;
                else
                    if (curr == null) xorseq = lastseq;
                    else
                        xorseq = lastseq ^ curr;
                if (xorseq != null)
                    foreach (var span in xorseq.spans)
                    {
                        Point one = ps.GetPoint(2 * span.Left - 1, 2 * i - 1);
                        Point two = ps.GetPoint(2 * span.Right + 1, 2 * i - 1);
                        lstg.Add(new Line(one, two));

                    }
                // The last row has no row below it, so its bottom edge is always a border.
                if (i == spanRows.Length - 1 && curr != null)
                    foreach (var span in curr.spans)
                    {
                        Point one = ps.GetPoint(2 * span.Left - 1, 2 * i + 1);
                        Point two = ps.GetPoint(2 * span.Right + 1, 2 * i + 1);
                        lstg.Add(new Line(one, two));
                    }
            }
            // Every corner of a closed pixel outline touches an even number of border segments. An
            // odd count means the segments cannot be joined into rings, so the method stops here.
            foreach (var p in ps.points.Keys)
            {
                // The lines at each point are sorted by angle once here, because NextLine depends
                // on that order during the walk.
                p.SortLines();
                if ((p.Lines.Count & 1) != 0) throw new InvalidProgramException("Kramer ist zuständig");

            }
            var res = new List<FloatVector2d[]>();
            // Each pass walks one closed ring and removes its segments from the storage, so the
            // loop ends once every segment has been used.
            while (lstg.lines.FirstOrDefault() != null)
            {
                var line = lstg.lines.First();
                List<Point> poly = new List<Point>();
                var endp = line.P1;
                // -1000 matches no real angle, so the first point is never merged with a previous
                // one.
                var lastangle = -1000.0;
                poly.Add(endp);
                while (line != null)
                {
                    // delete first line from list
                    lstg.lines.Remove(line.listNode);
                    line.listNode = null;
                    double angle;
                    // The walk may cross a segment in either direction. The angle is flipped to
                    // match the direction of travel, so collinear steps can be spotted.
                    if (endp == line.P1)
                    {
                        endp = line.P2;
                        angle = line.angle;
                    }
                    else
                    {
                        endp = line.P1;
                        angle = Math.PI - line.angle;
                    }
                    // get next line in clockwise order
                    line = endp.NextLine(line);
                    // patch to same poing 2 part polygons
                    if (line.listNode == null)
                    {
                        line = null;
                        break;
                    }
                    // A step in the same direction as the previous one only extends that edge, so
                    // the last corner is moved instead of a new one being added.
                    if (lastangle == angle)
                        poly[poly.Count - 1] = endp;
                    else poly.Add(endp);
                    lastangle = angle;

                }
                if (poly.Count > 2)
                {
                    // delete collinear points at last
                    var v1 = poly[0] - poly[poly.Count - 2];
                    var v2 = poly[poly.Count - 1] - poly[poly.Count - 2];
                    if (PolygonBuilder.Point.IsParallel(v1, v2) && PolygonBuilder.Point.Dot(v1, v2) > 0 && v1.Len2() >= v2.Len2())
                        poly.RemoveAt(poly.Count - 1);
                }
                // Halving turns the doubled grid back into pixel units, so borders land on
                // half-pixel positions. For example, x 9 becomes 4.5.
                FloatVector2d[] pp = poly.Select((pt) => new FloatVector2d(pt.X / 2.0f, pt.Y / 2.0f)).ToArray();
                res.Add(pp);
            }
            return res.ToArray();
        }



        /// <summary>
        /// Spans are inclusive
        /// </summary>
        public struct Span : IComparable<Span>
        {
            public int Left;
            public int Right;

            public Span(int left, int right)
            {
                this.Left = left;
                this.Right = right;
            }

            /// <summary>
            /// Orders by Left first and then by Right. SetImutable relies on this order for its
            /// sort.
            /// </summary>
            public int CompareTo(Span other)
            {
                if (this.Left < other.Left) return -1;
                if (this.Left > other.Left) return 1;
                if (this.Right < other.Right) return -1;
                if (this.Right > other.Right) return 1;
                return 0;
            }
            public override string ToString()
            {
                return "(" + Left.ToString() + ".." + Right.ToString() + ")";
            }

        }
        /// <summary>
        /// a span set is a list of spans, normlaly an image raw or column but potentially also a matrix disorted shape,
        /// overlapping spans are merged
        /// </summary>
        public class SpanSet
        {
            internal List<Span> spans;
            internal bool imutable;

            public SpanSet()
            {
                spans = new List<Span>();
                imutable = false;
            }
            /// <summary>
            /// Adds a span to the spanset (only allowed for mutable sets)
            /// </summary>
            /// <param name="span"></param>
            public void Add(Span span)
            {
                if (imutable) throw new ArgumentException("Parameters must not be imutable");
                spans.Add(span);
            }
            /// <summary>
            /// THis method is used internaly only and should be private
            /// </summary>
            /// <returns></returns>
            public int UselessMethodToGetMinPosInSpansSinceIAmNotAllowedToMakeSpansPublic()
            {
                return spans.Select((s) => s.Left).Min();
            }
            /// <summary>
            /// declares a spanset as imutable, so that it is slightly faster for Xor operations
            /// </summary>
            public void SetImutable()
            {
                imutable = true;
                spans.Sort();

            }
            /// <summary>
            /// Xor operation for spansets, not very efficient.
            /// </summary>
            /// <param name="s1"></param>
            /// <param name="s2"></param>
            /// <returns></returns>        
            public static SpanSet operator ^(SpanSet s1, SpanSet s2)
            {
                if (s1 == null) return s2;
                if (s2 == null) return s1;
                if (!s1.imutable || !s2.imutable) throw new ArgumentException("Parameters must be imutable");
                var ss = new SpanSet();

                // Each span becomes a start event at 2*Left and an end event at 2*Right+1, so an
                // end always sorts just after its own last pixel. After sorting, consecutive pairs
                // bound regions covered by exactly one operand. Example: (1..3) ^ (2..5) gives
                // events 2,4,7,11, which turn into the spans (1..1) and (4..5).
                int evensize = 2 * (s1.spans.Count + s2.spans.Count);
                List<int> events = new List<int>(evensize);
                foreach (var s in s1.spans)
                {
                    // left part of point 
                    events.Add(2 * s.Left);
                    events.Add(2 * s.Right + 1);
                }
                foreach (var s in s2.spans)
                {
                    events.Add(2 * s.Left);
                    events.Add(2 * s.Right + 1);
                }
                events.Sort();
                for (int i = 0; i < events.Count/2; i++)
                {
                    int ip = 2 * i;
                    int ipp = ip + 1;
                    int sleft = events[ip];
                    // Converts an event back to a pixel. An even value is a start, so the region
                    // starts there. An odd value is an end, so the region starts at the next
                    // pixel.
                    if ((sleft & 1) == 0)
                        sleft = sleft / 2;
                    else sleft = sleft / 2 + 1;
                    int sright = events[ipp];
                    // An even value here is a start that was paired as the right end, so the
                    // region stops one pixel before it.
                    if ((sright & 1) == 0)
                        sright = sright / 2 - 1;
                    else sright = sright / 2;
                    // If a start and an end fall on the same place, the pair is empty and is
                    // skipped.
                    if (sleft <= sright)
                        ss.Add(new Span(sleft, sright));
                }
                return ss;
            }

            public override string ToString()
            {
                StringBuilder s = new StringBuilder();
                s.Append("(");
                foreach (var line in spans)
                {
                    s.Append(line.ToString());
                    s.Append("\n");
                }
                s.Append(")");
                return s.ToString();
            }
        }

        /// <summary>
        /// Point is a point in the grid, a point is the intersection of the vertical line wird right property
        /// and the horizontal line with bottom property
        /// </summary>
        internal class Point : IEquatable<Point>
        {
            /// <summary>
            /// These coordinates are on the doubled grid, where odd values lie on pixel borders.
            /// </summary>
            internal int X, Y; // these are pixel intersections
            internal List<Line> Lines;

            public Point(int x, int y)
            {
                this.X = x;
                this.Y = y;
                this.Lines = new List<Line>();
            }

            public bool Equals(Point other)
            {
                return ((X == other.X) && (Y == other.Y));
            }

            /// <summary>
            /// The product is computed in long so that large Y values do not overflow int.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)((X + 104729L * Y) % (int.MaxValue));
            }
            public override bool Equals(object obj)
            {
                var p2 = obj as Point;
                return ((X == p2.X) && (Y == p2.Y));
            }
            /// <summary>
            /// add an adjacent line to current point, used by line constructor
            /// </summary>
            /// <param name="l"></param>
            internal void AddLine(Line l)
            {
                Lines.Add(l);
            }
            /// <summary>
            /// Compare method for lines adjacent to a point
            /// </summary>
            /// <param name="l1"></param>
            /// <param name="l2"></param>
            /// <returns></returns>
            int compareLines(Line l1, Line l2)
            {
                // The angle is measured as seen from this point. A line stored in the other
                // direction is turned by π, and the result is moved into 0..2π.
                double angle1 = (l1.P1 == this) ? l1.angle : l1.angle-Math.PI;
                double angle2 = (l2.P1 == this) ? l2.angle : l2.angle-Math.PI; 
                if (angle1 < 0) angle1 += 2 * Math.PI;
                if (angle2 < 0) angle2 += 2 * Math.PI;
                if (angle1 < angle2) return -1;
                if (angle1 > angle2) return 1;
                return 0;
            }
            /// <summary>
            /// sort lines adjacent to a point
            /// </summary>
            public void SortLines()
            {
                Lines.Sort(compareLines);
            }
            /// <summary>
            /// finds the next line in clockwise order
            /// </summary>
            /// <param name="l"></param>
            /// <returns></returns>
            public Line NextLine(Line l)
            {

                // Returns the line after l in the sorted order, and wraps to the first line when l
                // is last or not present.
                for (int i = 0; i < Lines.Count - 1; i++)
                    if (Lines[i] == l)
                        return Lines[i + 1];
                return Lines[0];
            }

            public static Point operator -(Point p1, Point p2)
            {
                return new Point(p1.X - p2.X, p1.Y - p2.Y);
            }
            public int Len2()
            {
                return X * X + Y * Y;
            }
            public static bool IsParallel(Point p1, Point p2)
            {
                // for integers !!!
                return p1.X * p2.Y == p1.Y * p2.X;
            }
            public static int Dot(Point p1, Point p2)
            {
                return p1.X * p2.X + p1.Y * p2.Y;
            }
            public override string ToString()
            {
                return "(" + X.ToString() + "," + Y.ToString() + ")";
            }


        }

        /// <summary>
        /// Because each spanset has the complete line of points above of it,
        /// points are shared between spansets
        /// </summary>
        internal class PointStorage
        {
            internal Dictionary<Point, Point> points;

            public PointStorage()
            {
                points = new Dictionary<Point, Point>();

            }
            /// <summary>
            /// Gets an allready existing or new point of the grid, it represents the intersectoion of 
            /// a vertical line at the right edge and a horizonatl line at the bottom edge 
            /// (or the first X smallest points in the grid contain one of those)
            ///  
            /// ooo    
            /// ooo  
            /// ooooo 
            ///     X
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns></returns>
            public Point GetPoint(int x, int y)
            {
                Point p = new Point(x, y);
                if (points.ContainsKey(p)) return points[p];
                points.Add(p, p);
                return p;
            }
        }
        /// <summary>
        /// The line polygon edge
        /// </summary>
        internal class Line
        {
            internal PolygonBuilder.Point P1, P2;
            internal LinkedListNode<Line> listNode;
            internal double angle;

            public Line(PolygonBuilder.Point p1, PolygonBuilder.Point p2)
            {
                P1 = p1;
                P2 = p2;
                P1.AddLine(this);
                P2.AddLine(this);
                int dx = p2.X - p1.X;
                int dy = p2.Y - p1.Y;
                this.angle = Math.Atan2(dy, dx);
            }

            public override string ToString()
            {
                return P1.ToString() + " => " + P2.ToString() + "(" + angle.ToString() + ")";
            }
        }
        /// <summary>
        /// The linelist has to be handled like a generaetd grap. All read out lines are deleted from
        /// linelist to improve efficiency
        /// </summary>
        internal class LineStorage
        {
            internal LinkedList<Line> lines;

            public LineStorage()
            {
                this.lines = new LinkedList<Line>();
            }
            internal void Add(Line l)
            {
                // New lines are added at the front. The node is kept so the line can be removed in
                // constant time while the rings are walked.
                l.listNode = lines.AddFirst(l);
            }
        }
    }

}
