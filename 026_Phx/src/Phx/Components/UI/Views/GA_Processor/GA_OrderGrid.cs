/*
 * Keeps points in grid buckets chosen by the integer part of their position, with the lines
 * joining them and the crossings between lines, and updates those crossings when a set of points
 * moves. A caller flags points with AddMoveingPoint, gives them a NewPos and calls ExecuteMove.
 * ExecuteMove sweeps the moving lines and points from Pos to NewPos, queues the moments a point
 * becomes collinear with a line, rewrites the crossings at those moments and rebuckets the points.
 * ClearMoveingPoints empties the moving set. Static, hanging, aux and FDF line sets and a quadtree
 * serve the searches, and CalculateAndSortIntersections recomputes crossings from current
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Points is the primary store: each bucket holds a singly linked chain through
    /// GA_GridPoint.Next, and the whole-grid queries here walk every bucket and chain, so their
    /// cost grows with rows times columns plus the number of stored points. Lines and intersections
    /// are reached only through the points that list them.
    /// </summary>
    public class GA_OrderGrid
    {
        #region Members

        public LinkedList<GA_GridLine> Lines;

        /// <summary>
        /// Indexed as [row, column + MaxRacking]. The constructor widens each row by MaxRacking
        /// columns on both sides, so x values from -MaxRacking up to numCols + MaxRacking - 1 fit.
        /// A point's bucket must match its current Pos, which is why a point is removed before Pos
        /// changes and added again afterwards.
        /// </summary>
        public GA_GridPoint[,] Points;

        /// <summary>
        /// Null until BuildTagIndex runs; afterwards slot t heads a chain, through NextWithSameTag,
        /// of the points tagged t that were stored at that moment. PointsInTagRange falls back to a
        /// full grid scan while it is null.
        /// </summary>
        public GA_GridPoint[] TagIndex = null;

        public List<GA_GridPoint> PointsByIndex;

        /// <summary>
        /// RemoveStaticLine sets the slot at a line's Index to null when that index is in range, so
        /// entries can be null.
        /// </summary>
        public List<GA_GridLine> LinesByIndex;

        /// <summary>
        /// Exists only during ExecuteMove and only when more than five points move; PointsInRect
        /// queries it when present and otherwise scans moveingPoints linearly.
        /// </summary>
        public GA_RectangleQuadTree<GA_GridPoint> MoveingPointsTree;

        /// <summary>
        /// Holds the lines registered by AddStaticLine; its bounds are the array's column and row
        /// counts, fixed in the constructor.
        /// </summary>
        public GA_RectangleQuadTree<GA_GridLine> StaticLinesTree;

        /// <summary>
        /// Extra lines that ExecuteMove tests against every moving point and that LinesOfPoint
        /// yields for any point; ClearMoveingPoints empties it.
        /// </summary>
        public LinkedList<GA_GridLine> LinesToCheck;

        public List<GA_GridLine> AuxLines;

        public List<GA_GridLine> HangingLines;

        public List<GA_GridLine> FDFLines;

        /// <summary>
        /// Next point and line numbers handed out by CopyPointsAndLinesFromConverter, which
        /// restarts both at 1 so that 0 can mark a float line not yet numbered.
        /// </summary>
        public uint PointIndex;

        public uint LineIndex;

        public uint IntersectionIndex;

        /// <summary>
        /// Incremented for each intersection dropped by CalculateAndSortIntersections; ClearAllData
        /// does not reset it.
        /// </summary>
        public uint NumIntersectionsRemoved;

        /// <summary>
        /// Incremented on every CheckPointAgainstLine call, including calls that return early
        /// because the point is an endpoint of the line.
        /// </summary>
        public long NumIntersectionsChecked;

        /// <summary>
        /// Points flagged Moveing by AddMoveingPoint, newest first; numMoveingPoints tracks how
        /// many were added so ExecuteMove can decide whether to build the quadtree.
        /// </summary>
        protected GA_GridPointList moveingPoints;

        protected int numMoveingPoints;

        /// <summary>
        /// Column offset added to every x before indexing Points, so a point at x = -3 lands in
        /// column 17 and one at x = 5 in column 25.
        /// </summary>
        private const int MaxRacking = 20;

        /// <summary>
        /// Orders intersections by their parameter along one given line: U1 when that line is L1,
        /// U2 when it is L2, and 0 for an intersection touching neither. For example, on line A an
        /// intersection with A as L1 and U1 = 0.7 sorts after one with A as L2 and U2 = 0.2.
        /// </summary>
        public class IntersectionComparer : IComparer<GA_Intersection>
        {
            private GA_GridLine line;

            public IntersectionComparer(GA_GridLine line)
            {
                this.line = line;
            }

            public int Compare(GA_Intersection inter1, GA_Intersection inter2)
            {
                float u1 = 0;
                float u2 = 0;

                if (inter1.L1 == line)
                    u1 = inter1.U1;
                else if (inter1.L2 == line)
                    u1 = inter1.U2;
                if (inter2.L1 == line)
                    u2 = inter2.U1;
                else if (inter2.L2 == line)
                    u2 = inter2.U2;

                if (u1 == u2)
                    return 0;
                else if (u1 < u2)
                    return -1;
                else
                    return 1;
            }
        }

        #endregion

        #region Initialisation

        /// <summary>
        /// Rows get three extra slots and columns get 2 * MaxRacking extra, so numRows = 10 and
        /// numCols = 50 give a 13 by 90 array, and the static-line quadtree spans 0 to 90 in x and
        /// 0 to 13 in y. All counters start at zero, and no moving-point tree exists until
        /// ExecuteMove builds one.
        /// </summary>
        public GA_OrderGrid(long numRows, long numCols, long numBeds)
        {
            Lines = new LinkedList<GA_GridLine>();
            Points = new GA_GridPoint[numRows + 3, numCols + 2 * MaxRacking];
            LinesByIndex = new List<GA_GridLine>();
            PointsByIndex = new List<GA_GridPoint>();
            moveingPoints = new GA_GridPointList();
            numMoveingPoints = 0;
            MoveingPointsTree = null;
            LinesToCheck = new LinkedList<GA_GridLine>();

            StaticLinesTree = new GA_RectangleQuadTree<GA_GridLine>(
                new RectangleF(0, 0, Points.GetLength(1), Points.GetLength(0)));
            HangingLines = new List<GA_GridLine>();
            AuxLines = new List<GA_GridLine>();
            FDFLines = new List<GA_GridLine>();
            PointIndex = 0;
            LineIndex = 0;
            IntersectionIndex = 0;
            NumIntersectionsRemoved = 0;
            NumIntersectionsChecked = 0;
        }

        ~GA_OrderGrid()
        {
        }

        #endregion

        #region Interface

        /// <summary>
        /// Undoes AddMoveingPoint for the whole set. It clears each point's Moveing flag, so later
        /// queries treat the point as static again, then empties the list, the counter and
        /// LinesToCheck. Pos and NewPos are left as they are.
        /// </summary>
        public void ClearMoveingPoints()
        {
            foreach (GA_GridPoint point in moveingPoints)
            {
                point.Flags &= ~GA_GridPoint.GridPointFlags.Moveing;
            }
            moveingPoints.Clear();
            numMoveingPoints = 0;
            LinesToCheck.Clear();
        }

        /// <summary>
        /// There is no duplicate check: adding the same point twice puts it in the list twice and
        /// counts it twice, so ExecuteMove would sweep it twice.
        /// </summary>
        public void AddMoveingPoint(GA_GridPoint point)
        {
            moveingPoints.AddFirst(point);
            numMoveingPoints++;
            point.Flags |= GA_GridPoint.GridPointFlags.Moveing;
        }

        public void AddLineToCheck(GA_GridLine line)
        {
            LinesToCheck.AddFirst(line);
        }

        /// <summary>
        /// The order matters: RemovePoint finds the bucket from the old Pos, so Pos may change only
        /// between the remove and the add. Setting Pos first would leave the point in its old
        /// bucket. Example: a point going from Pos (3.2, 1.9) to NewPos (4.1, 1.9) moves from
        /// Points[1, 23] to Points[1, 24].
        /// </summary>
        public void MovePointsInDataStructure()
        {
            foreach (GA_GridPoint point in moveingPoints)
            {
                RemovePoint(point);
                point.Pos = point.NewPos;
                AddPoint(point);
            }
        }

        /// <summary>
        /// Brute force over every bucket and chain; returns the first line whose Index matches, or
        /// null. A line not listed at any stored point cannot be found.
        /// </summary>
        public GA_GridLine FindLineWithIndex(int index)
        {
            for (int y = Points.GetLowerBound(0); y <= Points.GetUpperBound(0); y++)
            {
                for (int x = Points.GetLowerBound(1); x <= Points.GetUpperBound(1); x++)
                {
                    GA_GridPoint point = Points[y, x];
                    while (point != null)
                    {
                        foreach (GA_GridLine line in point.Lines)
                        {
                            if (line.Index == index)
                            {
                                return line;
                            }
                        }
                        point = point.Next;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recomputes every recorded crossing from the current Pos values, drops those that no
        /// longer lie within both segments, and leaves each line's Intersections ordered by
        /// position along that line. HasBeenProcessed marks lines already handled in the first
        /// pass, so a line reached from both endpoints is handled once. The second pass clears the
        /// mark again, so the flag must be clear on entry. The method always returns true.
        /// </summary>
        public bool CalculateAndSortIntersections()
        {
            // Entries are collected here and removed after the loop over line.Intersections,
            // because removing entries from a list while enumerating it would break the
            // enumeration.
            LinkedList<GA_Intersection> itemsToRemove = new LinkedList<GA_Intersection>();

            // calculate the parameter of intersection for every intersection and remove those, that happen outside the segments
            // then for every line sort the intersections of this line in the order of the parameter 
            for (int y = Points.GetLowerBound(0); y <= Points.GetUpperBound(0); y++)
            {
                for (int x = Points.GetLowerBound(1); x <= Points.GetUpperBound(1); x++)
                {
                    GA_GridPoint point = Points[y, x];
                    if (point != null)
                    {
                        // loop any line in this point
                        GA_GridPoint p = point;
                        while (p != null)
                        {
                            foreach (GA_GridLine line in p.Lines)
                            {
                                if ((line.Flags & GA_GridLine.GridLineFlags.HasBeenProcessed) == 0)
                                {
                                    foreach (GA_Intersection inter in line.Intersections)
                                    {
                                        // since for every Intersection there is another GA_Intersection for the second line
                                        // we need to check this, because we do not want to change the intersection twice
                                        if (((inter.L1.Flags & GA_GridLine.GridLineFlags.HasBeenProcessed) == 0) &&
                                            ((inter.L2.Flags & GA_GridLine.GridLineFlags.HasBeenProcessed) == 0))
                                        {
                                            float parameter1;
                                            float parameter2;

                                            if (!CalculateIntersection(inter.L1, inter.L2, out parameter1, out parameter2))
                                                itemsToRemove.AddFirst(inter);
                                            else
                                            {
                                                // A parameter of float.MaxValue is
                                                // CalculateIntersection's mark for a zero-length
                                                // segment and is accepted like a value in [0, 1].
                                                // Any other value outside that range, such as u =
                                                // 1.3, means the crossing point lies beyond an end,
                                                // and the intersection is dropped.
                                                if (((parameter1 >= 0) && (parameter1 <= 1.0f)) || (parameter1 == float.MaxValue))
                                                {
                                                    if (((parameter2 >= 0) && (parameter2 <= 1.0f)) || (parameter2 == float.MaxValue))
                                                    {
                                                        inter.U1 = parameter1;
                                                        inter.U2 = parameter2;
                                                    }
                                                    else
                                                        itemsToRemove.AddFirst(inter);
                                                }
                                                else
                                                    itemsToRemove.AddFirst(inter);
                                            }
                                        }
                                    }

                                    // remove the lines from the intersections
                                    foreach (GA_Intersection inter in itemsToRemove)
                                    {
                                        // Each GA_Intersection object is shared by its two lines,
                                        // so it is removed from both lists.
                                        inter.L1.Intersections.Remove(inter);
                                        inter.L2.Intersections.Remove(inter);
                                        NumIntersectionsRemoved++;
                                    }
                                    itemsToRemove.Clear();

                                    // Sorting goes through an array, and the list is rebuilt in
                                    // sorted order. For each line the comparer reads the parameter
                                    // that belongs to that line, so one shared intersection can
                                    // sit at different positions in its two lines' lists.
                                    GA_Intersection[] interArray = line.Intersections.ToArray<GA_Intersection>();
                                    IntersectionComparer comparer = new IntersectionComparer(line);
                                    Array.Sort<GA_Intersection>(interArray, comparer);

                                    line.Intersections.Clear();
                                    foreach (GA_Intersection inter in interArray)
                                    {
                                        line.Intersections.AddLast(inter);
                                    }

                                    line.Flags |= GA_GridLine.GridLineFlags.HasBeenProcessed;
                                }
                            }
                            p = p.Next;
                        }
                    }
                }
            }

            // unmark the lines
            for (int y = Points.GetLowerBound(0); y <= Points.GetUpperBound(0); y++)
            {
                // Second pass: clears HasBeenProcessed on every line reachable from a stored
                // point, restoring the cleared state that the first pass of this method and
                // CheckConsistancy test for.
                for (int x = Points.GetLowerBound(1); x <= Points.GetUpperBound(1); x++)
                {
                    GA_GridPoint point = Points[y, x];
                    if (point != null)
                    {
                        // loop any line in this point
                        GA_GridPoint p = point;
                        while (p != null)
                        {
                            foreach (GA_GridLine line in p.Lines)
                            {
                                line.Flags &= ~GA_GridLine.GridLineFlags.HasBeenProcessed;
                            }
                            p = p.Next;
                        }
                    }
                }
            }
            return true;
        }

        // checks that points in the data structure and the intersections are consistant
        // returns true if an error was found
        public bool CheckConsistancy(bool checkLineFlags)
        {
            // Changes nothing except the HasBeenProcessed flags, which it sets while walking and
            // clears in the second pass. Two rules are tested: a line listed at a point must have
            // that point as P1 or P2, and the two lines of each recorded intersection must still
            // intersect according to LinesIntersect.
            bool ret = false;
            // loop any point and for every point in the data structure for every line
            for (int y = Points.GetLowerBound(0); y <= Points.GetUpperBound(0); y++)
            {
                for (int x = Points.GetLowerBound(1); x <= Points.GetUpperBound(1); x++)
                {
                    GA_GridPoint point = Points[y, x];
                    if (point != null)
                    {
                        // loop any line in this point
                        GA_GridPoint p = point;
                        while (p != null)
                        {
                            foreach (GA_GridLine line in p.Lines)
                            {
                                if ((line.Flags & GA_GridLine.GridLineFlags.HasBeenProcessed) == 0)
                                {
                                    // check that this point is one of the endpoints of the line
                                    if ((line.P1 != p) && (line.P2 != p))
                                        ret = true;

                                    // for any intersection of the line Check that the parameter is valid and that the other line also 
                                    // has an intersection at this point
                                    foreach (GA_Intersection inter in line.Intersections)
                                    {
                                        // since for every Intersection there is another GA_Intersection for the second line
                                        // we need to check this, because we do not want to change the intersection twice
                                        if (((inter.L1.Flags & GA_GridLine.GridLineFlags.HasBeenProcessed) == 0) &&
                                            ((inter.L2.Flags & GA_GridLine.GridLineFlags.HasBeenProcessed) == 0))
                                        {
                                            if (!LinesIntersect(inter.L1, inter.L2))
                                            {
                                                ret = true;
                                                // just to see in debugger
                                                String s = "Invalid: " + inter.ToString();
                                            }
                                        }
                                    }
                                    line.Flags |= GA_GridLine.GridLineFlags.HasBeenProcessed;
                                }
                            }
                            p = p.Next;
                        }
                    }
                }
            }
            // unmark the lines
            for (int y = Points.GetLowerBound(0); y <= Points.GetUpperBound(0); y++)
            {
                for (int x = Points.GetLowerBound(1); x <= Points.GetUpperBound(1); x++)
                {
                    GA_GridPoint point = Points[y, x];
                    if (point != null)
                    {
                        // loop any line in this point
                        GA_GridPoint p = point;
                        while (p != null)
                        {
                            foreach (GA_GridLine line in p.Lines)
                            {
                                line.Flags &= ~GA_GridLine.GridLineFlags.HasBeenProcessed;
                            }
                            p = p.Next;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// True when the lines through l1 and l2 meet at a point inside both segments, using
        /// current Pos values. A float.MaxValue parameter stands for a zero-length line and counts
        /// as inside. Parallel lines that do not overlap give false through CalculateIntersection.
        /// </summary>
        public bool LinesIntersect(GA_GridLine l1, GA_GridLine l2)
        {
            float u, v;

            if (!CalculateIntersection(l1, l2, out u, out v))
                return false;
            if (((u >= 0) && (u <= 1.0f)) || (u == float.MaxValue))
            {
                if (((v >= 0) && (v <= 1.0f)) || (v == float.MaxValue))
                {
                    return true; ;
                }
                else
                    return false;
            }
            else
                return false;
        }

        #endregion

        #region Point Access and Storage

        /// <summary>
        /// Lazy iterator over the non-moving points whose bucket falls in the rectangle. Bounds are
        /// widened to whole cells with Floor and Ceiling, so points up to one cell outside the
        /// rectangle can be returned, and callers must test exact positions themselves. Example: x
        /// from 2.3 to 4.1 scans x cells 2 to 5, which are array columns 22 to 25.
        /// </summary>
        public IEnumerable<GA_GridPoint> StaticPointsInRect(float xMin, float xMax, float yMin, float yMax)
        {
            int ixMin = (int)Math.Floor(xMin);
            int ixMax = (int)Math.Ceiling(xMax);
            int iyMin = (int)Math.Floor(yMin);
            int iyMax = (int)Math.Ceiling(yMax);

            // Clamping the low ends to 0 means the offset columns holding negative x are not
            // scanned. The high x end is capped so that ix + MaxRacking stays inside the array.
            ixMin = Math.Max(ixMin, 0);
            iyMin = Math.Max(iyMin, 0);
            ixMax = Math.Min(ixMax, Points.GetLength(1) - MaxRacking - 1);
            iyMax = Math.Min(iyMax, Points.GetLength(0) - 1);

            for (int iy = iyMin; iy <= iyMax; iy++)
            {
                for (int ix = ixMin; ix <= ixMax; ix++)
                {
                    GA_GridPoint point = Points[iy, ix + MaxRacking];

                    while (point != null)
                    {
                        if ((point.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0)
                            yield return point;
                        point = point.Next;
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same grid scan as StaticPointsInRect, then adds the moving points. Moving
        /// points are skipped in the grid and looked up separately, because their swept path rather
        /// than their bucket decides whether they touch the rectangle.
        /// </summary>
        public IEnumerable<GA_GridPoint> PointsInRect(float xMin, float xMax, float yMin, float yMax)
        {
            int ixMin = (int)Math.Floor(xMin);
            int ixMax = (int)Math.Ceiling(xMax);
            int iyMin = (int)Math.Floor(yMin);
            int iyMax = (int)Math.Ceiling(yMax);

            ixMin = Math.Max(ixMin, 0);
            iyMin = Math.Max(iyMin, 0);
            ixMax = Math.Min(ixMax, Points.GetLength(1) - MaxRacking - 1);
            iyMax = Math.Min(iyMax, Points.GetLength(0) - 1);

            // return all points in data structure
            for (int iy = iyMin; iy <= iyMax; iy++)
            {
                for (int ix = ixMin; ix <= ixMax; ix++)
                {
                    GA_GridPoint point = Points[iy, ix + MaxRacking];

                    while (point != null)
                    {
                        if ((point.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0)
                            yield return point;
                        point = point.Next;
                    }
                }
            }
            // return all Moving points that are in Rect
            if (MoveingPointsTree != null)
            {
                // create a temporary Rectangle with e.g. 1% extra space around the Rectangle 
                // to include points that only touch this Rectangle and for which it
                // would be unclear if they actually touch it
                RectangleF rect = new RectangleF(xMin - 0.01f, yMin - 0.01f, (xMax - xMin) + 0.02f, (yMax - yMin) + 0.02f);
                List<GA_GridPoint> q = MoveingPointsTree.Query(rect);
                foreach (GA_GridPoint point in q)
                {
                    yield return point;
                }
            }
            else
            {
                // Without the tree, each moving point is represented by the box between Pos and
                // NewPos and is returned when that box overlaps the rectangle, edges included.
                // Example: Pos (1, 1) and NewPos (3, 2), tested against x 2 to 5 and y 0 to 1,
                // overlap in x 2 to 3 and y 1 to 1, which is not empty, so the point is returned.
                foreach (GA_GridPoint point in moveingPoints)
                {
                    float minx = Math.Min(point.Pos.X, point.NewPos.X);
                    float maxx = Math.Max(point.Pos.X, point.NewPos.X);
                    float miny = Math.Min(point.Pos.Y, point.NewPos.Y);
                    float maxy = Math.Max(point.Pos.Y, point.NewPos.Y);

                    // calculate rectangle describing the intersection of Point and Rect
                    float x0I = Math.Max(xMin, minx);
                    float y0I = Math.Max(yMin, miny);
                    float x1I = Math.Min(xMax, maxx);
                    float y1I = Math.Min(yMax, maxy);

                    // if this rectangle is not emtpy
                    if ((x0I <= x1I) && (y0I <= y1I))
                        yield return point;
                }
            }
        }

        /// <summary>
        /// Yields the point's own lines except those ExecuteMove has flagged Moved, then every
        /// entry of LinesToCheck, whether or not it touches the point.
        /// </summary>
        public IEnumerable<GA_GridLine> LinesOfPoint(GA_GridPoint point)
        {
            foreach (GA_GridLine line in point.Lines)
            {
                if ((line.Flags & GA_GridLine.GridLineFlags.Moved) == 0)
                    yield return line;
            }
            foreach (GA_GridLine line in LinesToCheck)
                yield return line;
        }

        #endregion

        #region Intersections

        /// <summary>
        /// Finds up to two moments T at which the point, moving from Pos to NewPos, becomes
        /// collinear with the line, whose endpoints may also move. A moment is queued, with the
        /// negated T as its priority, when T is within [0, 1] and the point's place U along the
        /// line is within [-0.001, 1.001]. Returns whether anything was queued. A point that is an
        /// endpoint of the line is skipped, since it is always collinear with it.
        /// </summary>
        public bool CheckPointAgainstLine(
            PriorityQueue<LinePointPair, float> transitions,
            GA_GridLine line, GA_GridPoint intersectingPoint)
        {
            bool ret = false;
            NumIntersectionsChecked++;
            // Created empty so that Line stays null unless CalculateIntersectionTime finds a
            // usable solution; a null Line means there is no candidate.
            LinePointPair p1 = new LinePointPair();
            LinePointPair p2 = new LinePointPair();

            if (line.P1 == intersectingPoint)
                return false;
            if (line.P2 == intersectingPoint)
                return false;
            CalculateIntersectionTime(line, intersectingPoint, ref p1, ref p2);
            if (p1.Line != null)
            {
                if ((p1.T >= 0) && (p1.T <= 1.0f))
                {
                    // The two branches accept U in [0, 1] and, with a tolerance of 0.001, values
                    // just outside it such as U = -0.0005; both enqueue the same way.
                    if ((p1.U >= 0) && (p1.U <= 1.0f))
                    {
                        transitions.Enqueue(p1, -p1.T);
                        ret = true;
                    }
                    else if ((p1.U >= -0.001f) && (p1.U <= 1.001f))
                    {
                        transitions.Enqueue(p1, -p1.T);
                        ret = true;
                    }
                }
                p1.Clear();
            }
            if (p2.Line != null)
            {
                if ((p2.T >= 0) && (p2.T <= 1.0f))
                {
                    if ((p2.U >= 0) && (p2.U <= 1.0f))
                    {
                        transitions.Enqueue(p2, -p2.T);
                        ret = true;
                    }
                    else if ((p2.U >= -0.001f) && (p2.U <= 1.001f))
                    {
                        transitions.Enqueue(p2, -p2.T);
                        ret = true;
                    }
                }
                p2.Clear();
            }

            return ret;
        }

        #endregion

        #region Execute Move and teh functions used by it

        // static inlines that are close to the moving points
        // hangings lines
        // auxiliary lines (usually not modified)
        // FDF lines (usually not modified)

        public enum ExecuteMoveFlags
        {
            /// <summary>
            /// Bit flags for ExecuteMove and LinesInRect. The four Check flags pick which extra
            /// line sets are tested. TraceUpToFindPointLayer lets an unknown point layer be taken
            /// from the point's Stäbchen. ResolveUndecideableIntersections lets a layer change
            /// settle stored undecidable intersections. AllChecks combines only the four Check
            /// flags.
            /// </summary>
            None = 0,
            CheckStaticLines = (1 << 0),
            CheckHangingLines = (1 << 1),
            CheckAuxLines = (1 << 2),
            CheckFDFs = (1 << 3),
            TraceUpToFindPointLayer = (1 << 4),
            ResolveUndecideableIntersections = (1 << 5),
            AllChecks = CheckStaticLines | CheckHangingLines | CheckAuxLines | CheckFDFs
        }
        /// <summary>
        /// Works in three phases. First it queues every point-line collinearity moment that
        /// CheckPointAgainstLine finds. Then it dequeues them and rewrites the intersections
        /// between each transition's line and the point's lines. Finally it clears the Moved flags,
        /// rebuckets the moving points at NewPos and drops the quadtree. Moving points keep their
        /// Moveing flag afterwards until ClearMoveingPoints runs.
        /// </summary>
        public void ExecuteMove(ExecuteMoveFlags flags)
        {
            PriorityQueue<LinePointPair, float> transitions = new PriorityQueue<LinePointPair, float>(10000);

            // The quadtree is built only for more than five moving points; with five or fewer,
            // PointsInRect scans the moving list directly.
            if (numMoveingPoints > 5)
            {
                MoveingPointsTree = new GA_RectangleQuadTree<GA_GridPoint>(new RectangleF(0, 0, Points.GetLength(1), Points.GetLength(0)));
                foreach (GA_GridPoint point in moveingPoints)
                    MoveingPointsTree.Insert(point);
            }

            // for every point and line to check
            // check whether there are additional intersections
            foreach (GA_GridPoint point in moveingPoints)
            {
                foreach (GA_GridLine line in point.Lines)
                {
                    // Moved marks a line already swept in this call, so a line whose two endpoints
                    // both move is tested only once; the flags are cleared at the end.
                    if ((line.Flags & GA_GridLine.GridLineFlags.Moved) == 0)
                    {
                        line.Flags |= GA_GridLine.GridLineFlags.Moved;
                        // The search box covers both endpoints at both their old and new
                        // positions, so it contains the whole area the line sweeps. Example: P1
                        // moving from (0, 0) to (1, 0) and a static P2 at (0, 3) give x 0 to 1 and
                        // y 0 to 3.
                        float minx = Math.Min(Math.Min(line.P1.Pos.X, line.P1.NewPos.X), Math.Min(line.P2.Pos.X, line.P2.NewPos.X));
                        float maxx = Math.Max(Math.Max(line.P1.Pos.X, line.P1.NewPos.X), Math.Max(line.P2.Pos.X, line.P2.NewPos.X));
                        float miny = Math.Min(Math.Min(line.P1.Pos.Y, line.P1.NewPos.Y), Math.Min(line.P2.Pos.Y, line.P2.NewPos.Y));
                        float maxy = Math.Max(Math.Max(line.P1.Pos.Y, line.P1.NewPos.Y), Math.Max(line.P2.Pos.Y, line.P2.NewPos.Y));

                        // The line's own endpoints appear among these points, but
                        // CheckPointAgainstLine returns at once for them.
                        foreach (GA_GridPoint pointIter in PointsInRect(minx, maxx, miny, maxy))
                        {
                            CheckPointAgainstLine(transitions, line, pointIter);
                        }
                    }
                }

                // LinesToCheck lines are tested against the moving point without any box test.
                foreach (GA_GridLine lineIter in LinesToCheck)
                {
                    CheckPointAgainstLine(transitions, lineIter, point);
                }

                // intersect with additional lines

                RectangleF rect = point.GetSurroundingRectangle();
                if ((flags & ExecuteMoveFlags.CheckStaticLines) != 0)
                {
                    // The rectangle is widened in place, so when CheckStaticLines is set, the
                    // hanging, aux and FDF tests below also use the widened rectangle.
                    rect.X -= 0.01f;
                    rect.Y -= 0.01f;
                    rect.Width += 0.02f;
                    rect.Height += 0.02f;
                    List<GA_GridLine> lines = StaticLinesTree.Query(rect);

                    foreach (GA_GridLine line in lines)
                    {
                        // Static lines with a moving endpoint are skipped here.
                        if (((line.P1.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0) && ((line.P2.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0))
                            CheckPointAgainstLine(transitions, line, point);

                    }
                }

                if ((flags & ExecuteMoveFlags.CheckHangingLines) != 0)
                {
                    // Hanging, aux and FDF lines are scanned linearly with a box test. Lines that
                    // end at the point or at any moving point are skipped.
                    foreach (GA_GridLine line in HangingLines)
                    {
                        if ((line.P1 != point) && (line.P2 != point) &&
                        ((line.P1.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0) &&
                        ((line.P2.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0))
                        {
                            RectangleF r2 = line.GetSurroundingRectangle();
                            if (r2.IntersectsWith(rect))
                            {
                                CheckPointAgainstLine(transitions, line, point);
                            }
                        }
                    }
                }

                if ((flags & ExecuteMoveFlags.CheckAuxLines) != 0)
                {
                    foreach (GA_GridLine line in AuxLines)
                    {
                        if ((line.P1 != point) && (line.P2 != point) &&
                        ((line.P1.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0) &&
                        ((line.P2.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0))
                        {
                            RectangleF r2 = line.GetSurroundingRectangle();
                            if (r2.IntersectsWith(rect))
                            {
                                CheckPointAgainstLine(transitions, line, point);
                            }
                        }
                    }
                }
                if ((flags & ExecuteMoveFlags.CheckFDFs) != 0)
                {
                    foreach (GA_GridLine line in FDFLines)
                    {
                        if ((line.P1 != point) && (line.P2 != point) &&
                        ((line.P1.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0) &&
                        ((line.P2.Flags & GA_GridPoint.GridPointFlags.Moveing) == 0))
                        {
                            RectangleF r2 = line.GetSurroundingRectangle();
                            if (r2.IntersectsWith(rect))
                            {
                                CheckPointAgainstLine(transitions, line, point);
                            }
                        }
                    }
                }
            }

            // handle all transitions in the Queue
            while (transitions.Count > 0)
            {
                // Transitions are handled one at a time, in the queue's order on the negated T.
                PriorityQueueItem<LinePointPair, float> pairEntry = transitions.Dequeue();
                LinePointPair pair = pairEntry.Value;

                GA_GridPoint point = pair.Point;
                GA_GridLine line = pair.Line;

                bool changesLayer = true;
                bool upper = false;
                bool last_upper = false;

                LinkedList<GA_Intersection> processedIntersections = new LinkedList<GA_Intersection>();

                // also check that line is not completly_undecideable
                bool hasBeenDecidedOnce = false;
                bool undecideable = false;
                bool forceUndecidabilityForNewHangingLine = false;
                bool addIntersection = true;

                // first modify all intersections of the line that are already processed
                foreach (GA_GridLine linePoint in point.Lines)
                {
                    // list of Intersections that already have been processed
                    // we do not have to do all checks again, but simply have to
                    // swap the order

                    processedIntersections.Clear();

                    // Each intersection between the transition's line and one of the point's lines
                    // is taken out of both lists. While these are collected, last_upper records
                    // whether the decided ones put the transition's line on top: with the line as
                    // L1 that is !L2IsTop, and with it as L2 it is L2IsTop. hasBeenDecidedOnce
                    // tells whether any decided one was seen.
                    foreach (GA_Intersection inter in linePoint.Intersections)
                    {
                        if (inter.L1 == line)
                        {
                            if (hasBeenDecidedOnce)
                            {
                                undecideable = undecideable || (last_upper == (inter.L2IsTop));
                            }

                            if (!inter.Undecideable)
                            {
                                last_upper = !inter.L2IsTop;
                                hasBeenDecidedOnce = true;
                            }

                            processedIntersections.AddFirst(inter);
                            line.Intersections.Remove(inter);
                        }
                        else if (inter.L2 == line)
                        {
                            if (hasBeenDecidedOnce)
                            {
                                undecideable = undecideable || (last_upper == (!inter.L2IsTop));
                            }

                            if (!inter.Undecideable)
                            {
                                last_upper = inter.L2IsTop;
                                hasBeenDecidedOnce = true;
                            }

                            processedIntersections.AddFirst(inter);
                            line.Intersections.Remove(inter);
                        }
                    }

                    // Removal from linePoint's own list waits until its enumeration is finished;
                    // line.Intersections is a different list, so it could be changed above.
                    foreach (GA_Intersection inter in processedIntersections)
                    {
                        linePoint.Intersections.Remove(inter);
                    }
                }

                // OK, I think we have to handle layer changes explicitely
                // for intersections with lower lines, it should not matter which layer
                // the lower line is on 
                // for intersections with upper lines needs to be checked
                // see with example 2x2 minimesh

                GA_GridPoint.GridPointLayer pointLayer;
                GA_GridPoint.GridPointLayer lineLayer;

                {
                    changesLayer = false;
                    {
                        upper = false;
                        // Layers are compared only when both are known. lineLayer comes from P1,
                        // else from P2. An unknown point layer may be taken from the top of the
                        // point's Stäbchen when TraceUpToFindPointLayer is set. Different known
                        // layers set changesLayer, and upper is true when the point's layer is
                        // greater in enum order.
                        pointLayer = point.Layer;
                        {
                            if (line.P1.Layer != GA_GridPoint.GridPointLayer.Unkonwn)
                                lineLayer = line.P1.Layer;
                            else if (line.P2.Layer != GA_GridPoint.GridPointLayer.Unkonwn)
                                lineLayer = line.P2.Layer;
                            else
                                lineLayer = GA_GridPoint.GridPointLayer.Unkonwn;
                            if ((pointLayer == GA_GridPoint.GridPointLayer.Unkonwn)
                                && ((flags & ExecuteMoveFlags.TraceUpToFindPointLayer) != 0)
                                && (point.Stäbchen != null))
                                pointLayer = point.Stäbchen.GetTopLayer();

                            if ((pointLayer != GA_GridPoint.GridPointLayer.Unkonwn) && (lineLayer != GA_GridPoint.GridPointLayer.Unkonwn) && (pointLayer != lineLayer))
                            {
                                changesLayer = true; ;
                                upper = pointLayer > lineLayer;
                            }

                            // When the layers differ and no decided intersection was found, the
                            // layer comparison supplies last_upper for the new intersections.
                            if (changesLayer && hasBeenDecidedOnce)
                            {
                                // for the other intersections with this line the decision
                                // must be swapped, becaused the points layer must be changed
                                undecideable = undecideable || (upper != last_upper);
                            }
                            else if (!hasBeenDecidedOnce && changesLayer)
                            {
                                // mark the new decision
                                last_upper = upper;
                            }

                            // pointLockedParallel can be set only when there is neither a layer
                            // change nor a decided intersection and a layer is unknown. It is set
                            // when the line's moving endpoint ends where the point started, or,
                            // with no moving endpoint, when the point ends exactly where an
                            // endpoint of the line ends. In that case no intersection is added;
                            // otherwise undecidable ones are added below.
                            bool pointLockedParallel = false;
                            if (!changesLayer && !hasBeenDecidedOnce)
                            {
                                if ((pointLayer == GA_GridPoint.GridPointLayer.Unkonwn)
                                    || (lineLayer == GA_GridPoint.GridPointLayer.Unkonwn)
                                )
                                {
                                    // at least one of them is unknown, so we do not know the layer change
                                    // if one is knonwn, we should have traced up to find the other one before
                                    // so it is unknown

                                    // up to now I do not understand completely when this cases arises,
                                    // bevor parallel edges were always known
                                    GA_GridPoint movingPoint = null;
                                    if ((line.P1.Flags & GA_GridPoint.GridPointFlags.Moveing) != 0)
                                        movingPoint = line.P1;
                                    else if ((line.P2.Flags & GA_GridPoint.GridPointFlags.Moveing) != 0)
                                        movingPoint = line.P2;
                                    else if (((point.NewPos.X == line.P1.NewPos.X) && (point.NewPos.Y == line.P1.NewPos.Y))
                                        || ((point.NewPos.X == line.P2.NewPos.X) && (point.NewPos.Y == line.P2.NewPos.Y))
                                    )
                                        pointLockedParallel = true;
                                    if (movingPoint != null)
                                    {
                                        if ((movingPoint.NewPos.X == point.Pos.X) && (movingPoint.NewPos.Y == point.Pos.Y))
                                            pointLockedParallel = true;
                                    }
                                }
                            }

                            // decide whether we need to add an intersection
                            addIntersection = changesLayer || hasBeenDecidedOnce;
                            // With a layer change and ResolveUndecideableIntersections set, the
                            // undecidable intersections stored at the top Stäbchen of line.P1 and
                            // of the point are revisited. Each one whose L2.P1 has the other top
                            // Stäbchen becomes decided, with L2IsTop set to !upper on the first
                            // list and to upper on the second. Both Stäbchen must be non-null, and
                            // so must each listed L2.P1 Stäbchen.
                            if (changesLayer && ((flags & ExecuteMoveFlags.ResolveUndecideableIntersections) != 0))
                            {
                                // on the other side, the layers are also known
                                GA_Maschenstäbchen stab1 = line.P1.Stäbchen;
                                GA_Maschenstäbchen stab2 = point.Stäbchen;

                                if ((stab1 != null) && (stab2 != null))
                                {
                                    stab1 = stab1.GetTopStäbchen();
                                    stab2 = stab2.GetTopStäbchen();

                                    foreach (GA_Intersection inter in stab1.UndecidableIntersections)
                                    {
                                        if (inter.L2.P1.Stäbchen.GetTopStäbchen() == stab2)
                                        {
                                            inter.Undecideable = false;
                                            inter.L2IsTop = !upper;
                                        }
                                    }
                                    foreach (GA_Intersection inter in stab2.UndecidableIntersections)
                                    {
                                        if (inter.L2.P1.Stäbchen.GetTopStäbchen() == stab1)
                                        {
                                            inter.Undecideable = false;
                                            inter.L2IsTop = upper;
                                        }
                                    }
                                }
                            }

                            // the layers are unknown here, so the new intersections stay undecideable
                            if (!addIntersection && !pointLockedParallel)
                            {
                                // Undecidable intersections are still recorded: each is marked
                                // Undecideable and listed at lineEntry.P1.Stäbchen, which
                                // therefore must not be null.
                                forceUndecidabilityForNewHangingLine = true;
                                addIntersection = true;
                            }
                        }
                    }
                }

                // add intersections
                if (addIntersection)
                {
                    // The point's place at time T. A moving point is at Pos + T * (NewPos - Pos),
                    // so T = 0.25 from (0, 0) to (4, 0) gives (1, 0); a static point stays at Pos.
                    float pNX = point.Pos.X;
                    float pNY = point.Pos.Y;

                    if ((point.Flags & GA_GridPoint.GridPointFlags.Moveing) != 0)
                    {
                        float f = pair.T;
                        pNX = (1 - f) * pNX + f * point.NewPos.X;
                        pNY = (1 - f) * pNY + f * point.NewPos.Y;
                    }

                    // For each of the point's lines, the far endpoint p, also interpolated at T
                    // when it moves, decides whether there is a new crossing. When the vector from
                    // the point to p points along the transition normal by more than 0.001, a new
                    // shared intersection is added to both lists. Every line in point.Lines must
                    // have the point as an endpoint, or p stays null.
                    foreach (GA_GridLine lineEntry in point.Lines)
                    {
                        // calculate difference between point and line
                        GA_GridPoint p = null;
                        if (point == lineEntry.P1)
                            p = lineEntry.P2;
                        else if (point == lineEntry.P2)
                            p = lineEntry.P1;

                        float pLX = p.Pos.X;
                        float pLY = p.Pos.Y;
                        if ((p.Flags & GA_GridPoint.GridPointFlags.Moveing) != 0)
                        {
                            float f = pair.T;
                            pLX = (1 - f) * pLX + f * p.NewPos.X;
                            pLY = (1 - f) * pLY + f * p.NewPos.Y;
                        }

                        float vX, vY;
                        vX = pLX - pNX;
                        vY = pLY - pNY;

                        // Example: with the point at (1, 0) at time T, a far endpoint at (1, 3)
                        // and normal (0, 2), the product is 0 * 0 + 3 * 2 = 6 > 0.001, so an
                        // intersection is created; a far endpoint at (1, -3) gives -6, and none is
                        // created.
                        float prod = vX * pair.NX + vY * pair.NY;
                        if (prod > 0.001)
                        {
                            GA_Intersection p2 = new GA_Intersection(this, lineEntry, line, last_upper);
                            p2.Undecideable = forceUndecidabilityForNewHangingLine;
                            if (forceUndecidabilityForNewHangingLine)
                                lineEntry.P1.Stäbchen.UndecidableIntersections.AddFirst(p2);
                            lineEntry.Intersections.AddFirst(p2);
                            line.Intersections.AddFirst(p2);
                        }
                    }
                }

            }

            // unmark the processed moveing points and lines
            foreach (GA_GridPoint point in moveingPoints)
            {
                // Moved is cleared here because ExecuteMove uses it to mark lines swept in one
                // call and LinesOfPoint hides lines that carry it.
                foreach (GA_GridLine line in point.Lines)
                {
                    line.Flags &= ~GA_GridLine.GridLineFlags.Moved;
                }
            }
            // Runs only after all transitions, because the transition maths above reads the old
            // Pos values.
            MovePointsInDataStructure();
            // Dropping the tree makes PointsInRect fall back to the list scan until the next
            // ExecuteMove.
            MoveingPointsTree = null;
        }

        #endregion

        #region Data Structure Methods

        /// <summary>
        /// Pushes the point onto the front of the chain in the bucket given by its current Pos.
        /// (int) truncates toward zero, so (3.7, 2.2) goes to Points[2, 23], and x = -0.5 lands in
        /// column 20 like x = 0.3. A point already stored must be removed first, because Next is
        /// overwritten. Positions outside the padded array throw IndexOutOfRangeException.
        /// </summary>
        public void AddPoint(GA_GridPoint point)
        {
            int x = (int)point.Pos.X;
            int y = (int)point.Pos.Y;

            if (Points[y, x + MaxRacking] != null)
            {
                point.Next = Points[y, x + MaxRacking];
            }
            else
            {
                point.Next = null;
            }
            Points[y, x + MaxRacking] = point;
        }

        /// <summary>
        /// Finds the point through the bucket of its current Pos, unlinks it and clears its Next.
        /// If Pos has changed since AddPoint, or the point is not stored, nothing happens.
        /// </summary>
        public void RemovePoint(GA_GridPoint point)
        {
            int x = (int)point.Pos.X;
            int y = (int)point.Pos.Y;

            if (Points[y, x + MaxRacking] == null)
                return;
            if (Points[y, x + MaxRacking] == point)
            {
                Points[y, x + MaxRacking] = Points[y, x + MaxRacking].Next;
                point.Next = null;
                return;
            }
            GA_GridPoint p1 = Points[y, x + MaxRacking];
            while (p1.Next != null)
            {
                if (p1.Next == point)
                {
                    p1.Next = p1.Next.Next;
                    point.Next = null;
                    return;
                }
                p1 = p1.Next;
            }
        }

        /// <summary>
        /// Looks only in the bucket of the current Pos, so it returns false for a point stored
        /// under an older position.
        /// </summary>
        public bool PointIsStored(GA_GridPoint point)
        {
            int x = (int)point.Pos.X;
            int y = (int)point.Pos.Y;

            for (GA_GridPoint p1 = Points[y, x + MaxRacking]; p1 != null; p1 = p1.Next)
            {
                if (p1 == point)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// IsStatic doubles as the membership mark, so a second call for the same line does not
        /// insert it into the tree again.
        /// </summary>
        public void AddStaticLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsStatic) != 0)
                return;
            line.Flags |= GA_GridLine.GridLineFlags.IsStatic;
            StaticLinesTree.Insert(line);
        }

        /// <summary>
        /// IsHanging mirrors membership in HangingLines, so adding twice is a no-op, and
        /// RemoveHangingLine ignores lines without the flag.
        /// </summary>
        public void AddHangingLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsHanging) != 0)
                return;
            line.Flags |= GA_GridLine.GridLineFlags.IsHanging;
            HangingLines.Add(line);
        }

        public void RemoveHangingLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsHanging) == 0)
                return;
            line.Flags &= ~GA_GridLine.GridLineFlags.IsHanging;
            HangingLines.Remove(line);
        }

        /// <summary>
        /// Detaches the line from the quadtree, from both endpoints' line lists and from its
        /// LinesByIndex slot. Endpoints left with no lines are also taken out of the grid when they
        /// are stored there. A null line is ignored.
        /// </summary>
        public void RemoveStaticLine(GA_GridLine line)
        {
            if (line == null)
                return;
            StaticLinesTree.Remove(line);
            line.P1.RemoveLine(line);
            line.P2.RemoveLine(line);
            if (line.Index < LinesByIndex.Count)
                LinesByIndex[(int)line.Index] = null;
            if ((line.P1.Lines.Count == 0) && (PointIsStored(line.P1)))
                RemovePoint(line.P1);

            if ((line.P2.Lines.Count == 0) && (PointIsStored(line.P2)))
                RemovePoint(line.P2);
        }

        /// <summary>
        /// Same flag-guarded membership as the hanging lines, here with IsAuxLine and AuxLines.
        /// </summary>
        public void AddAuxLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsAuxLine) != 0)
                return;
            line.Flags |= GA_GridLine.GridLineFlags.IsAuxLine;
            AuxLines.Add(line);
        }

        public void RemoveAuxLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsAuxLine) == 0)
                return;
            line.Flags &= ~GA_GridLine.GridLineFlags.IsAuxLine;
            AuxLines.Remove(line);
        }

        /// <summary>
        /// Same flag-guarded membership, with IsFDF and FDFLines.
        /// </summary>
        public void AddFDFLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsFDF) != 0)
                return;
            line.Flags |= GA_GridLine.GridLineFlags.IsFDF;
            FDFLines.Add(line);
        }

        public void RemoveFDFLine(GA_GridLine line)
        {
            if ((line.Flags & GA_GridLine.GridLineFlags.IsFDF) == 0)
                return;
            line.Flags &= ~GA_GridLine.GridLineFlags.IsFDF;
            FDFLines.Remove(line);
        }

        #endregion

        #region Helper Methods

        // search for a Node nearest to the given position
        // returns null if there is no point
        public GA_GridPoint GetNearestPoint(float x, float y)
        {
            // Brute force over every stored point, measured from NewPos rather than Pos; the first
            // point found at the smallest distance wins ties. Example: from (0, 0), points at
            // NewPos (3, 4) and (1, 1) are at distances 5 and about 1.41, so the second is
            // returned.
            float minDistance = float.MaxValue;
            GA_GridPoint best = null;

            for (int i = Points.GetLowerBound(0); i <= Points.GetUpperBound(0); i++)
            {
                for (int j = Points.GetLowerBound(1); j <= Points.GetUpperBound(1); j++)
                {
                    GA_GridPoint p = Points[i, j];
                    while (p != null)
                    {
                        float dx = x - p.NewPos.X;
                        float dy = y - p.NewPos.Y;
                        float dist = (float)Math.Sqrt(dx * dx + dy * dy);
                        if (dist < minDistance)
                        {
                            best = p;
                            minDistance = dist;
                        }
                        p = p.Next;
                    }
                }
            }

            return best;
        }

        // search for an intersection with a given index
        public GA_Intersection GetIntersection(int index)
        {
            // typical brute force search...
            for (int i = Points.GetLowerBound(0); i <= Points.GetUpperBound(0); i++)
            {
                // Intersections are reached only through lines of stored points, and an
                // intersection shared by two lines may be seen twice; the first match is returned,
                // or null.
                for (int j = Points.GetLowerBound(1); j <= Points.GetUpperBound(1); j++)
                {
                    GA_GridPoint p = Points[i, j];
                    while (p != null)
                    {
                        foreach (GA_GridLine line in p.Lines)
                        {
                            foreach (GA_Intersection inter in line.Intersections)
                            {
                                if (inter.Index == index)
                                    return inter;
                            }
                        }
                        p = p.Next;
                    }
                }
            }
            return null;
        }

        // searches for an intersection on a given line close to a given point
        public GA_Intersection GetNearestIntersectionOnLine(GA_GridLine l, float x, float y)
        {
            // Each intersection's position is rebuilt from L1 and U1 with current Pos values,
            // which gives the same point whichever of its two lines l is. Example: L1 from (0, 0)
            // to (4, 0) with U1 = 0.25 gives (1, 0). Returns null for a line without
            // intersections.
            float minDistance = float.MaxValue;
            GA_Intersection best = null;

            foreach (GA_Intersection inter in l.Intersections)
            {
                float posX = inter.L1.P1.Pos.X * (1 - inter.U1) + inter.L1.P2.Pos.X * (inter.U1);

                float posY = inter.L1.P1.Pos.Y * (1 - inter.U1) + inter.L1.P2.Pos.Y * (inter.U1);

                float dx = x - posX;
                float dy = y - posY;
                float dist = (float)Math.Sqrt(dx * dx + dy * dy);
                if (dist < minDistance)
                {
                    best = inter;
                    minDistance = dist;
                }
            }

            return best;
        }

        /// <summary>
        /// Both paths yield the points whose TagNumber lies in [minTag, maxTag]. The indexed path
        /// clamps the range to the table, so minTag = -5 and maxTag = 100 on a table of 10 slots
        /// walk slots 0 to 9. That path reflects the points present when BuildTagIndex last ran.
        /// </summary>
        public IEnumerable<GA_GridPoint> PointsInTagRange(int minTag, int maxTag)
        {
            if (TagIndex == null)
            {
                // Bruteforce approach
                for (int i = Points.GetLowerBound(0); i <= Points.GetUpperBound(0); i++)
                {
                    for (int j = Points.GetLowerBound(1); j <= Points.GetUpperBound(1); j++)
                    {
                        GA_GridPoint p1 = Points[i, j];
                        while (p1 != null)
                        {
                            if ((p1.TagNumber >= minTag) && (p1.TagNumber <= maxTag))
                                yield return p1;
                            p1 = p1.Next;
                        }
                    }
                }
            }
            else
            {
                int minIndex = Math.Max(0, minTag);
                int maxIndex = Math.Min(TagIndex.GetLength(0) - 1, maxTag);

                for (int i = minIndex; i <= maxIndex; i++)
                {
                    GA_GridPoint p1 = TagIndex[i];
                    while (p1 != null)
                    {
                        yield return p1;
                        p1 = p1.NextWithSameTag;
                    }
                }
            }
        }

        #endregion

        #region Rendering and Helper Methods

        /// <summary>
        /// Uses the current Pos of the four endpoints; the overload below defines u and v.
        /// </summary>
        public static bool CalculateIntersection(GA_GridLine line1, GA_GridLine line2, out float u, out float v)
        {
            return CalculateIntersection(line1.P1.Pos, line1.P2.Pos, line2.P1.Pos, line2.P2.Pos, out u, out v);
        }

        /// <summary>
        /// Solves l1p1 + u * (l1p2 - l1p1) = l2p1 + v * (l2p2 - l2p1) with 2D cross products. u and
        /// v are returned without range checks, so callers test [0, 1] themselves. Example: (0,
        /// 0)-(2, 2) against (0, 2)-(2, 0) gives denom = -8 and both numerators -4, so u = v = 0.5.
        /// On false both stay float.MinValue.
        /// </summary>
        public static bool CalculateIntersection(
        FloatVector2d l1p1, FloatVector2d l1p2, FloatVector2d l2p1, FloatVector2d l2p2, out float u, out float v)
        {
            u = float.MinValue;
            v = float.MinValue;

            float l1dx = l1p2.X - l1p1.X;
            float l1dy = l1p2.Y - l1p1.Y;

            float l2dx = l2p2.X - l2p1.X;
            float l2dy = l2p2.Y - l2p1.Y;

            float denom = l1dx * l2dy - l2dx * l1dy;
            float diffPx = l1p1.X - l2p1.X;
            float diffPy = l1p1.Y - l2p1.Y;
            float v_num = l2dx * diffPy - l2dy * diffPx;
            float u_num = l1dx * diffPy - l1dy * diffPx;

            // Below 1e-5 the directions count as parallel. Only when the offset between the lines
            // is also parallel, with both numerators tiny, are the lines collinear and examined
            // further; float.MaxValue then marks a zero-length segment.
            if (Math.Abs(denom) < 1e-5)
            {
                // Lines are parallel
                // special case for lines of length zero
                if (Math.Abs(u_num) < 1e-5 && Math.Abs(v_num) < 1e-5)
                {
                    if (Math.Abs(l1dx) < 1e-5 && Math.Abs(l1dy) < 1e-5)
                        u = float.MaxValue;
                    if (Math.Abs(l2dx) < 1e-5 && Math.Abs(l2dy) < 1e-5)
                        v = float.MaxValue;
                    if ((u == float.MaxValue) && (v == float.MaxValue))
                    {
                        if (Math.Abs(diffPx) < 1e-5 && Math.Abs(diffPy) < 1e-5)
                            return true; // Identical Nodes
                        else
                            return false; // not aligned would be better
                    }
                    // One segment is a single point. The other parameter is that point's position
                    // along the other segment, divided on the larger axis to avoid a tiny divisor.
                    // Example: the point (1, 0) against (0, 0)-(4, 0) gives 0.25.
                    if (u == float.MaxValue)
                    {
                        if (Math.Abs(l2dx) > Math.Abs(l2dy))
                            v = diffPx / l2dx;
                        else
                            v = diffPy / l2dy;
                    }
                    if (v == float.MaxValue)
                    {
                        if (Math.Abs(l1dx) > Math.Abs(l1dy))
                            u = -diffPx / l1dx;
                        else
                            u = -diffPy / l1dy;
                    }
                    if ((u == float.MaxValue) || (v == float.MaxValue))
                        return true;

                    float p;
                    if (Math.Abs(l2dx) > Math.Abs(l2dy))
                        p = diffPx / l2dx;
                    else
                        p = diffPy / l2dy;
                    if ((p >= 0) && (p <= 1.0f))
                    { // Point 1 lies on Line 1
                        u = 0;
                        v = p;
                        return true;
                    }

                    float diffP2x = l1p2.X - l2p1.X;
                    float diffP2y = l1p2.Y - l2p1.Y;
                    float p2;
                    if (Math.Abs(l2dx) > Math.Abs(l2dy))
                        p2 = diffP2x / l2dx;
                    else
                        p2 = diffP2y / l2dy;
                    if ((p2 >= 0) && (p2 <= 1.0f))
                    { // Point 2 lies on Line 1
                        u = 1;
                        v = p2;
                        return true;
                    }

                    float p3;
                    if (Math.Abs(l1dx) > Math.Abs(l1dy))
                        p3 = -diffPx / l1dx;
                    else
                        p3 = -diffPy / l1dy;
                    if ((p3 >= 0) && (p3 <= 1.0f))
                    { // Point 1 of Line 2 lies on Line 1
                        u = p3;
                        v = 0;
                        return true;
                    }

                    float diffP3x = l2p2.X - l1p1.X;
                    float diffP3y = l2p2.Y - l1p1.Y;
                    float p4;
                    if (Math.Abs(l1dx) > Math.Abs(l1dy))
                        p4 = diffP3x / l1dx;
                    else
                        p4 = diffP3y / l1dy;
                    {
                        // Point 2 of Line 2 lies on Line 1
                        u = p4;
                        v = 1;
                        return true;
                    }
                }
                // Both Lines are parallel but not aligned
                return false;
            }
            // Lines are not parallel
            u = v_num / denom;
            v = u_num / denom;
            return true;
        }

        // Find Nearest Point on the Line given by p1 and p2 to q
        // return the point in the new GA_GridPoint
        public void FindNearestPointOnLine(GA_GridPoint p1, GA_GridPoint p2, GA_GridPoint q, out GA_GridPoint p)
        {
            // Projects q onto the infinite line through p1 and p2 with m = dot(p2 - p1, q - p1) /
            // |p2 - p1|^2. m is not clamped, so the result may lie beyond either end. Example: p1
            // (0, 0), p2 (4, 0) and q (1, 3) give m = 4 / 16 = 0.25 and the point (1, 0). The
            // result is always a new GA_GridPoint, placed at p1 when p1 and p2 are closer than
            // 1e-5.
            float l1dx = p2.Pos.X - p1.Pos.X;
            float l1dy = p2.Pos.Y - p1.Pos.Y;

            float diffPx = q.Pos.X - p1.Pos.X;
            float diffPy = q.Pos.Y - p1.Pos.Y;

            float prod = l1dx * diffPx + l1dy * diffPy;
            float abs = (float)Math.Sqrt(l1dx * l1dx + l1dy * l1dy);

            if (Math.Abs(abs) < 1e-5f)
            {
                p = new GA_GridPoint(this, p1.Pos.X, p1.Pos.Y, -1, -1);
                return;
            }
            float m = prod / abs / abs;
            p = new GA_GridPoint(this, p1.Pos.X + m * l1dx, p1.Pos.Y + m * l1dy, -1, -1);
        }

        #endregion

        /// <summary>
        /// Lazy iterator that concatenates the selected sets in a fixed order: hanging, aux and FDF
        /// lines by bounding-box overlap, then static lines from the quadtree. Flags other than the
        /// four Check flags are ignored.
        /// </summary>
        public IEnumerable<GA_GridLine> LinesInRect(RectangleF r, ExecuteMoveFlags flags)
        {
            if ((flags & ExecuteMoveFlags.CheckHangingLines) != 0)
            {
                foreach (GA_GridLine line in HangingLines)
                {
                    RectangleF r2 = line.GetSurroundingRectangle();
                    if (r2.IntersectsWith(r))
                    {
                        yield return line;
                    }
                }
            }

            if ((flags & ExecuteMoveFlags.CheckAuxLines) != 0)
            {
                foreach (GA_GridLine line in AuxLines)
                {
                    RectangleF r2 = line.GetSurroundingRectangle();
                    if (r2.IntersectsWith(r))
                    {
                        yield return line;
                    }
                }
            }

            if ((flags & ExecuteMoveFlags.CheckFDFs) != 0)
            {
                foreach (GA_GridLine line in FDFLines)
                {
                    if (line.GetSurroundingRectangle().IntersectsWith(r))
                    {
                        yield return line;
                    }
                }
            }

            if ((flags & ExecuteMoveFlags.CheckStaticLines) != 0)
            {
                List<GA_GridLine> lines = StaticLinesTree.Query(r);

                foreach (GA_GridLine line in lines)
                {
                    yield return line;
                }
            }
        }

        /// <summary>
        /// Registers a crossing between a newly added line and each candidate line from all four
        /// sets that it crosses within both segments, provided the other line's layer can be found.
        /// Unlike LinesIntersect, this method does not accept a float.MaxValue parameter from a
        /// zero-length line. Each new GA_Intersection is added to the front of both lines' lists,
        /// with otherline as L1.
        /// </summary>
        public void FindAllIntersectionsForNewLine(GA_GridLine line, int knitRow, GA_GridPoint.GridPointLayer lineLayer)
        {
            RectangleF r = line.GetSurroundingRectangle();
            // Inflate grows each side, so the box gains 0.04 in width and height and catches lines
            // that only touch it.
            r.Inflate(0.02f, 0.02f);

            foreach (GA_GridLine otherline in LinesInRect(r, ExecuteMoveFlags.AllChecks))
            {
                float u, v;
                if ((otherline.P1 == line.P1) || (otherline.P2 == line.P1) || (otherline.P1 == line.P2) || (otherline.P2 == line.P2))
                {
                    continue; // these cannot intersect, because they have common points
                }

                if (CalculateIntersection(line, otherline, out u, out v))
                {
                    if (u >= 0 && u <= 1)
                    {
                        if (v >= 0 && v <= 1)
                        {
                            // determine layer of other point and line
                            GA_GridPoint.GridPointLayer otherLayer = GA_GridPoint.GridPointLayer.Unkonwn;
                            // The other layer comes from P1, else from P2, else from P2's Stäbchen
                            // CurrentLayer; if all of these are unknown, no intersection is
                            // created.
                            if (otherline.P1.Layer != GA_GridPoint.GridPointLayer.Unkonwn)
                                otherLayer = otherline.P1.Layer;
                            else if (otherline.P2.Layer != GA_GridPoint.GridPointLayer.Unkonwn)
                                otherLayer = otherline.P2.Layer;
                            else if (otherline.P2.Stäbchen != null)
                                otherLayer = otherline.P2.Stäbchen.CurrentLayer;

                            bool createInt = (otherLayer != GA_GridPoint.GridPointLayer.Unkonwn);
                            bool otherIsUpper = (otherLayer > lineLayer);

                            // create Intersection 
                            if (createInt)
                            {
                                GA_Intersection newInt = new GA_Intersection(this, otherline, line, otherIsUpper);
                                line.Intersections.AddFirst(newInt);
                                otherline.Intersections.AddFirst(newInt);
                            }
                        }
                        else if (v < -0.0001f) // I think this test is not optionl, since the parameter has a certain uncertainty, so lines with intersection parameter -0.0002 are probably dirc. intersecting without layer changes
                            continue;
                    }
                    else if (u < -0.0001f) // I think this test is not optionl, since the parameter has a certain uncertainty, so lines with intersection parameter -0.0002 are probably dirc. intersecting without layer changes
                        continue;
                }
            }
        }

        #region Memory Management

        /// <summary>
        /// Empties the line sets, the index lists, the moving list and both trees. The Points grid,
        /// TagIndex, the counters and any flags on points and lines are left as they are.
        /// </summary>
        public void ClearAllData()
        {
            AuxLines.Clear();
            FDFLines.Clear();
            HangingLines.Clear();
            Lines.Clear();
            LinesByIndex.Clear();
            LinesToCheck.Clear();
            moveingPoints.Clear();
            if (MoveingPointsTree != null)
                MoveingPointsTree.Clear();
            PointsByIndex.Clear();
            StaticLinesTree.Clear();
        }

        /// <summary>
        /// Lines keep their IsStatic flag, and AddStaticLine skips flagged lines, so a line cleared
        /// from the tree here is not re-inserted by calling AddStaticLine again.
        /// </summary>
        public void ClearTrees()
        {
            if (MoveingPointsTree != null)
                MoveingPointsTree.Clear();
            StaticLinesTree.Clear();
        }

        /// <summary>
        /// Makes two passes over the grid: the first finds the largest tag, starting from 0, and
        /// the second pushes each point onto the front of its tag's chain. TagNumber is used as an
        /// array index, so every stored point needs a tag of at least 0. Example: tags 0, 2 and 2
        /// give a table of 3 slots, with slot 1 empty and slot 2 holding the two points in reverse
        /// scan order.
        /// </summary>
        public void BuildTagIndex()
        {
            // find maximal tag number
            int maxTag = 0;
            for (int i = Points.GetLowerBound(0); i <= Points.GetUpperBound(0); i++)
            {
                for (int j = Points.GetLowerBound(1); j <= Points.GetUpperBound(1); j++)
                {
                    GA_GridPoint p1 = Points[i, j];
                    while (p1 != null)
                    {
                        maxTag = Math.Max(maxTag, p1.TagNumber);
                        p1 = p1.Next;
                    }
                }
            }

            TagIndex = new GA_GridPoint[maxTag + 1];
            for (int i = 0; i <= maxTag; i++)
            {
                TagIndex[i] = null;
            }

            for (int i = Points.GetLowerBound(0); i <= Points.GetUpperBound(0); i++)
            {
                for (int j = Points.GetLowerBound(1); j <= Points.GetUpperBound(1); j++)
                {
                    GA_GridPoint p1 = Points[i, j];
                    while (p1 != null)
                    {
                        p1.NextWithSameTag = TagIndex[p1.TagNumber];
                        TagIndex[p1.TagNumber] = p1;
                        p1 = p1.Next;
                    }
                }
            }
        }

        /// <summary>
        /// Stores converter points in the grid and numbers points and lines from 1. In the first
        /// pass a knitting element's HeadPoint is stored only when it has no UpperNeighbor, every
        /// loop's BasePoint is stored, loop lines are numbered and float lines are reset to 0. The
        /// second pass numbers the float lines, so their numbers follow all loop lines: with three
        /// loops, the loop lines are 1 to 3 and the first float line gets 4.
        /// </summary>
        public void CopyPointsAndLinesFromConverter(GA_Converter conv)
        {
            PointIndex = 1;
            LineIndex = 1;
            // first round assign point indices to all points, since floats are created as arrays

            foreach (GA_KnittingElementLoopTuckFloat ke in conv.AllKEs())
            {
                if (ke.UpperNeighbor == null)
                {
                    AddPoint(ke.HeadPoint);
                    ke.HeadPoint.Index = PointIndex;
                    PointIndex++;
                }

                if (ke.LeftFloatLine != null)
                {
                    ke.LeftFloatLine.Index = 0;
                }

                if (ke.RightFloatLine != null)
                {
                    ke.RightFloatLine.Index = 0;
                }

                GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                if (loop != null)
                {
                    AddPoint(loop.BasePoint);
                    loop.BasePoint.Index = PointIndex;
                    PointIndex++;
                    loop.Line.Index = LineIndex;
                    LineIndex++;
                }
            }

            // loop is not with while since all Points are arrays and we must asign a continuos
            // index range

            foreach (GA_KnittingElementLoopTuckFloat ke in conv.AllKEs())
            {
                // Index 0 marks a float line not yet numbered; a float line reached again through
                // another element already has a number and keeps it.
                if ((ke.LeftFloatLine != null) && (ke.LeftFloatLine.Index == 0))
                {
                    ke.LeftFloatLine.Index = LineIndex;
                    LineIndex++;
                }

                if ((ke.RightFloatLine != null) && (ke.RightFloatLine.Index == 0))
                {
                    ke.RightFloatLine.Index = LineIndex;
                    LineIndex++;
                }
            }
            // The tag index is rebuilt after the points are stored.
            BuildTagIndex();
        }

        /// <summary>
        /// Every endpoint and the point move linearly, X(t) = Pos + t * (NewPos - Pos). The point
        /// lies on the line through the two endpoints when the cross product of P2(t) - P1(t) and
        /// Q(t) - P1(t) is zero. That condition is a quadratic a2 t^2 + a1 t + a0 = 0, whose real
        /// roots become inter1.T and inter2.T. For each root, U is the point's place along the
        /// segment, DX and DY are the line's velocity at U, and NX and NY form a normal turned
        /// toward the line's motion relative to the point.
        /// </summary>
        public static void CalculateIntersectionTime(GA_GridLine line, GA_GridPoint point, ref LinePointPair inter1, ref LinePointPair inter2)
        {
            // All results start at float.MinValue as a not-found marker. Line and Point are only
            // ever set, never cleared, so the caller must pass pairs whose Line is null.
            inter1.T = float.MinValue;
            inter1.U = float.MinValue;
            inter1.DX = float.MinValue;
            inter1.DY = float.MinValue;

            inter2.T = float.MinValue;
            inter2.U = float.MinValue;
            inter2.DX = float.MinValue;
            inter2.DY = float.MinValue;

            // the four points of the line and the point are p_k(t) where t is the parameter between o and 1 for old and new position 
            // inteprpolated linearly

            float l1px = line.P1.Pos.X;
            float l1py = line.P1.Pos.Y;
            float l1dx = line.P1.NewPos.X - l1px;
            float l1dy = line.P1.NewPos.Y - l1py;

            float l2px = line.P2.Pos.X;
            float l2py = line.P2.Pos.Y;
            float l2dx = line.P2.NewPos.X - l2px;
            float l2dy = line.P2.NewPos.Y - l2py;

            // pdx_p and pdy_p are the segment vector P2 - P1 at t = 0, and pdx_v and pdy_v are its
            // rate of change.
            float pdx_p = -l1px + l2px;
            float pdy_p = -l1py + l2py;

            float pdx_v = -l1dx + l2dx;
            float pdy_v = -l1dy + l2dy;

            float qx_p = point.Pos.X;
            float qy_p = point.Pos.Y;

            float qdx_v = point.NewPos.X - point.Pos.X;
            float qdy_v = point.NewPos.Y - point.Pos.Y;

            // calculate terms for quadratic equation system
            float a0 = pdy_p * (qx_p - l1px) + pdx_p * (l1py - qy_p);

            // a0, a1 and a2 are the constant, linear and quadratic coefficients of the negated
            // cross product; a0 is its value at t = 0.
            float a1 = pdy_p * (qdx_v - l1dx) + pdx_p * (l1dy - qdy_v) + pdy_v * (qx_p - l1px) + pdx_v * (l1py - qy_p);

            float a2 = pdy_v * (qdx_v - l1dx) + pdx_v * (l1dy - qdy_v);

            // The quadratic case is solved with t = -p/2 ± sqrt(p^2/4 - q), where p = a1/a2 and q
            // = a0/a2, and a negative discriminant leaves both T unset. A near-zero a2 falls back
            // to the linear root -a0 / a1, which fills only inter1; with a1 also near zero,
            // nothing is found.
            if (Math.Abs(a2) > 1e-5)
            {
                float p = a1 / a2;
                float q = a0 / a2;
                float tmp = p * p / 4 - q;
                if (tmp >= 0)
                {
                    inter1.T = -p / 2 + (float)Math.Sqrt(tmp);
                    inter2.T = -p / 2 - (float)Math.Sqrt(tmp);
                }
            }
            else
            {
                if (Math.Abs(a1) > 1e-5)
                    inter1.T = -a0 / a1;
            }

            // Example: a static line (0, 0)-(2, 0) and a point moving from (1, 1) to (1, -1) give
            // a0 = -2, a1 = 4 and a2 = 0, so T = 0.5. The point is then at (1, 0), and U = 1 / 2 =
            // 0.5, measured along x, the segment's larger component.
            if (inter1.T != float.MinValue)
            {
                float l1pnx = l1px + inter1.T * l1dx;
                float l1pny = l1py + inter1.T * l1dy;

                float l2pnx = l2px + inter1.T * l2dx;
                float l2pny = l2py + inter1.T * l2dy;

                float qnx = qx_p + inter1.T * qdx_v;
                float qny = qy_p + inter1.T * qdy_v;

                float pdx = l2pnx - l1pnx;
                float pdy = l2pny - l1pny;

                float qpx = qnx - l1pnx;
                float qpy = qny - l1pny;

                // U divides on whichever axis the segment is longer in. Below 1e-6 there is no
                // usable segment, so U stays unset and the pair keeps a null Line.
                if (Math.Abs(pdx) > Math.Abs(pdy))
                {
                    if (Math.Abs(pdx) > 1e-6)
                        inter1.U = qpx / pdx;
                }
                else
                {
                    if (Math.Abs(pdy) > 1e-6)
                        inter1.U = qpy / pdy;
                }

                if (inter1.U != float.MinValue)
                {
                    // The normal starts as (pdy, -pdx) and is flipped when it points against the
                    // line's velocity relative to the point. In the example above the relative
                    // velocity is (0, 2), and (0, -2) gives a dot product of -4, so the normal
                    // becomes (0, 2).
                    inter1.DX = l1dx + inter1.U * pdx_v;
                    inter1.DY = l1dy + inter1.U * pdy_v;

                    float pvx = inter1.DX - qdx_v;
                    float pvy = inter1.DY - qdy_v;
                    inter1.NX = pdy;
                    inter1.NY = -pdx;

                    if (inter1.NX * pvx + inter1.NY * pvy < 0)
                    {
                        inter1.NX = -inter1.NX;
                        inter1.NY = -inter1.NY;
                    }

                    inter1.Line = line;
                    inter1.Point = point;
                }
            }

            // take the second solution if it exists
            if (inter2.T != float.MinValue)
            {
                // Same computation for the second root, which exists only in the quadratic case.
                float l1pnx = l1px + inter2.T * l1dx;
                float l1pny = l1py + inter2.T * l1dy;

                float l2pnx = l2px + inter2.T * l2dx;
                float l2pny = l2py + inter2.T * l2dy;

                float qnx = qx_p + inter2.T * qdx_v;
                float qny = qy_p + inter2.T * qdy_v;

                float pdx = l2pnx - l1pnx;
                float pdy = l2pny - l1pny;

                float qpx = qnx - l1pnx;
                float qpy = qny - l1pny;

                if (Math.Abs(pdx) > Math.Abs(pdy))
                {
                    if (Math.Abs(pdx) > 1e-6)
                        inter2.U = qpx / pdx;
                }
                else
                {
                    if (Math.Abs(pdy) > 1e-6)
                        inter2.U = qpy / pdy;
                }
                if (inter2.U != float.MinValue)
                {
                    inter2.DX = l1dx + inter2.U * pdx_v;
                    inter2.DY = l1dy + inter2.U * pdy_v;

                    float pv1 = inter2.DX - qdx_v;
                    float pv2 = inter2.DY - qdy_v;
                    inter2.NX = pdy;
                    inter2.NY = -pdx;

                    if (inter2.NX * pv1 + inter2.NY * pv2 < 0)
                    {
                        inter2.NX = -inter2.NX;
                        inter2.NY = -inter2.NY;
                    }

                    inter2.Line = line;
                    inter2.Point = point;
                }
            }
        }

        #endregion
    }
}
