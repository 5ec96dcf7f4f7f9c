using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Algorithms.IntLines;

using System.Collections.Generic;
using Phx.Infrastructure;

namespace Phx.Components.Infrastructure.Algorithms.IntLines
{
    /// <summary>
    /// Implementation of OrsanzDiaz algorithm. 
    /// </summary>
    public class ApproximationOfPolylineWithFixedRepeatCounts
    {
        /// <summary>
        /// Helper class that stores all heap items with the same cost. The positions are stored in
        /// simple linked list implementations of doubly linked lists.
        /// </summary>
        private class HeapElement
        {
            internal ushort row;
            internal ushort col;
            internal short lastLine;
            internal ushort lastLineCount;

            internal HeapElement next;
            internal HeapElement prev;

            /// <summary>
            /// Cost is read from the shared grid rather than stored, so changing
            /// approximationErrors for an element that is already queued changes its bucket. That
            /// is why RunInternal removes it from the heap before lowering the value and adds it
            /// back afterwards.
            /// </summary>
            internal uint Cost
            {
                get
                {
                    // short.MinValue marks the start element, which has no line yet and keeps its
                    // error in slot 0.
                    if (lastLine == short.MinValue)
                    {
                        return positions[row][col].approximationErrors[0];
                    }
                    else
                    {
                        return positions[row][col].approximationErrors[lastLine];
                    }
                }
            }

            /// <summary>
            /// The list is circular with a sentinel, so next and prev are never null while linked.
            /// This element's own links are left stale and are overwritten by the next InsertAfter.
            /// </summary>
            internal HeapElement RemoveFromList()
            {
                next.prev = prev;
                prev.next = next;

                return this;
            }

            /// <summary>
            /// Links this element between element and element.next. It must not already be in a
            /// list.
            /// </summary>
            internal void InsertAfter(HeapElement element)
            {
                prev = element;
                next = element.next;
                next.prev = this;
                prev.next = this;
            }
        }

        /// <summary>
        /// Helper class that implements the heap for storing the to-be-visted grid points for the Dijkstra like graph search.
        /// 
        /// The heap is implemented as a buffered linear list of HeapElements. The first element of the buffer corresponds to the
        /// smallest approximation error. Each linked lists contains all elements where the target grid point has the same approximation
        /// error. When all items in the linked lists have been removed, the heap moves forward in the buffer and shifts the elements
        /// back to the beginning of the buffer as required. Therefore the heap buffer is not of fixed size but rather has to grow
        /// larger from time to time to accommodate the internal items as required.
        /// </summary>
        private class Heap
        {
            /// <summary>
            /// Number of cost buckets at start. Each unit of scaled error is one bucket.
            /// </summary>
            private const int InitialHeapSize = 512;

            private HeapElement freeList;

            private HeapElement[] elements;
            private int activeElement;
            private int numElementsInHeap;
            private int baseCost;

            internal Heap()
            {
                // Sentinel of the circular list holding freed elements for reuse.
                freeList = new HeapElement();
                freeList.row = 0xffff;
                freeList.col = 0xffff;
                freeList.lastLine = short.MinValue;
                freeList.next = freeList;
                freeList.prev = freeList;

                elements = new HeapElement[InitialHeapSize];
                for (int i = 0; i < elements.Length; i++)
                {
                    elements[i] = new HeapElement();
                    elements[i].row = 0xffff;
                    elements[i].col = 0xffff;
                    elements[i].lastLine = short.MinValue;
                    elements[i].lastLineCount = 0;
                    elements[i].next = elements[i];
                    elements[i].prev = elements[i];
                }

                activeElement = 0;
                numElementsInHeap = 0;
                baseCost = 0;
            }

            internal void Add(HeapElement elem)
            {
                uint cost = elem.Cost;

                // Costs live in buckets indexed by cost - baseCost. The buffer grows only when
                // that index runs past the end, and a grown buffer also drops the already-emptied
                // buckets before activeElement.
                if (cost - baseCost > elements.Length - 1) // increase vector size
                {
                    int newSize = elements.Length;
                    // The new size must cover the bucket index after the shift by activeElement.
                    // For example, with baseCost 0, activeElement 300, length 512 and cost 900, it
                    // needs at least 601 slots, so 512 doubles to 1024.
                    while (newSize < cost - baseCost - activeElement + 1)
                    {
                        newSize *= 2;
                    }

                    var oldElements = elements;
                    elements = new HeapElement[newSize];
                    // Moves the live buckets to the front of the new buffer. In the example, old
                    // slots 300..511 become new slots 0..211.
                    for (int i = activeElement; i < oldElements.Length; i++)
                    {
                        elements[i - activeElement] = oldElements[i];
                    }
                    // Each bucket is a self-linked sentinel, so every slot past the copied range
                    // gets a fresh empty one.
                    for (int i = oldElements.Length - activeElement; i < elements.Length; i++)
                    {
                        elements[i] = new HeapElement();
                        elements[i].row = 0xffff;
                        elements[i].col = 0xffff;
                        elements[i].lastLine = short.MinValue;
                        elements[i].lastLineCount = 0;
                        elements[i].next = elements[i];
                        elements[i].prev = elements[i];
                    }
                    // Shifting by activeElement keeps cost - baseCost valid for elements already
                    // queued. In the example, baseCost becomes 300 and cost 900 lands in slot 600.
                    baseCost += activeElement; // compensate, avoid re-computation
                    activeElement = 0;
                }

                // Inserting before the sentinel appends at the tail, so elements with equal cost
                // come out first in, first out.
                elem.InsertAfter(elements[cost - baseCost].prev);
                numElementsInHeap++;
            }

            internal HeapElement RemoveSmallest()
            {
                //skip
                HeapElement next = elements[activeElement];
                // A sentinel linked to itself marks an empty bucket. activeElement only moves
                // forward, so an added cost must never be lower than the cost last removed. That
                // holds because step errors are never negative.
                while (next.next == next)
                {
                    // Returns null only after the last bucket has been reached and found empty.
                    if (activeElement == elements.Length - 1) // heap is empty
                    {
                        return null;
                    }
                    activeElement++;
                    next = elements[activeElement];
                }

                // return the element
                numElementsInHeap--;
                // Takes the oldest element of the lowest non-empty bucket.
                return next.next.RemoveFromList();
            }

            internal void Remove(HeapElement he)
            {
                he.RemoveFromList();
                numElementsInHeap--;
            }

            /// <summary>
            /// Reuses elements returned by Free before allocating new ones. This matters because
            /// every pop in RunInternal frees its element.
            /// </summary>
            internal HeapElement Reserve()
            {
                if (freeList.next != freeList)
                {
                    return freeList.next.RemoveFromList();
                }
                else
                {
                    return new HeapElement();
                }
            }

            internal void Free(HeapElement elem)
            {
                // The element stays reachable through freeList until Reserve takes it again.
                elem.RemoveFromList();
                elem.InsertAfter(freeList);
            }
        }

        /// <summary>
        /// Helper structure that stores all needed data for the to-be-visited grid points.
        /// </summary>
        private class ReachedPosition
        {
            /// <summary>
            /// One entry per line index: the best accumulated cost for reaching this cell with that
            /// line as the last move. uint.MaxValue means the cell has not been reached with that
            /// line.
            /// </summary>
            internal uint[] approximationErrors;
            /// <summary>
            /// The queued element for each line index, or null when that index is not in the heap.
            /// It lets a lower cost update the element in place instead of queuing a duplicate.
            /// </summary>
            internal HeapElement[] heapElements;
            internal ReachedPosition (int numLineSegments)
            {
                approximationErrors = new uint[numLineSegments];
                heapElements = new HeapElement[numLineSegments];

                for (int i = 0; i < approximationErrors.GetLength(0); i++)
                {
                    approximationErrors[i] = uint.MaxValue;
                }
            }
        }

        /// <summary>
        /// Indexed as [row][col], meaning [y][x]. It is static because the nested HeapElement.Cost
        /// reads it without an instance, so all instances share one grid, the most recent search's
        /// grid.
        /// </summary>
        private static ReachedPosition[][] positions;

        private long innerLoopCount;

        // in case of valid input the following will contain the result.
        private RepeatedIntVector2d[] resultRepeatVectors;
        private float resultApproximationError;
        private bool inputError;

        private Heap heap;
        private int destX;
        private int destY;
        /// <summary>
        /// Grid width and height: the destination plus half the largest step, plus a margin of 50.
        /// </summary>
        private int sx;
        private int sy;

        private FloatVector2d[] inputPoints;
        private FloatVector2d[] points;

        private RepeatedIntVector2d[] inputValidLines;
        private RepeatedIntVector2d[] validLines;

        private int numValidLines;
        /// <summary>
        /// Path x at each integer row (lineXatRow) and path y at each integer column (lineYatCol).
        /// The step error is measured against these.
        /// </summary>
        private float[] lineXatRow;
        private float[] lineYatCol;

        /// <summary>
        /// Public Constructor. The destinationPoint represents the fixed target point of the path and the validLines are
        /// the allowed pattern movements of the type (relative_x, relative_y). The approximating polyline is normed so that the
        /// start point of the polyline lies always at (0.0, 0.0). This means that the start point of the polyline still has to be added
        /// to the result gives the actual polyline. The destination point is represented by
        /// (destinationPoint.x, destinationPoint.y). The algorithm is performed during construction.
        /// </summary>
        /// <param name="destinationPoint">Actual integer coordinates of the destination point</param>
        /// <param name="relativePoints">
        /// relative_x,relative_y-values of the polyline points. This gives the relative values of the polyline that should be [0, 1].
        /// Only the inner polyline points have to be input, the start point (0.0, 0.0) is assumed to be at the polyline start and the
        /// destination point (destinationPoint.x, destinationPoint.y) to be at the polyline end.
        /// </param>
        /// <param name="validLines">Lines that are supported by the warping and may be used to approximate the polyline.</param>
        public ApproximationOfPolylineWithFixedRepeatCounts(IntVector2d destinationPoint, FloatVector2d[] relativePoints,
            RepeatedIntVector2d[] validLines)
        {
            FloatVector2d[] totalPoints;
            // Inner points are fractions of the destination, scaled per axis. For example,
            // destination (10,20) and relative point (0.5,0.25) give (5,5).
            if (relativePoints != null)
            {
                totalPoints = new FloatVector2d[relativePoints.Length + 2];
                totalPoints[0] = new FloatVector2d(0.0f, 0.0f);
                totalPoints[totalPoints.Length - 1] = new FloatVector2d(destinationPoint.X, destinationPoint.Y);
                for (int i = 0; i < relativePoints.Length; i++)
                {
                    totalPoints[i + 1] = new FloatVector2d(
                        destinationPoint.X * relativePoints[i].X,
                        destinationPoint.Y * relativePoints[i].Y);
                }
            }
            else
            {
                // With no inner points, the path is the straight segment from (0,0) to the
                // destination.
                totalPoints = new FloatVector2d[2];
                totalPoints[0] = new FloatVector2d(0.0f, 0.0f);
                totalPoints[totalPoints.Length - 1] = new FloatVector2d(destinationPoint.X, destinationPoint.Y);
            }

            var initRes = InitAndRun(totalPoints, validLines);
            inputError = !initRes;
        }

        /// <summary>
        /// Given the actual polyline in the form of points, the startpoint and endpoint positions are used to calculate x- and y-vectors
        /// as positions of the polyline points.
        /// Fills the xPositions y-Vector with x-values of the points at the respective row and the yPositions x-Vector respectively only
        /// in the range that is needed for the approximation.
        /// </summary>
        /// <param name="xPositions">y-Vector termin of x-values of the points at that row</param>
        /// <param name="yPositions">x-Vector termin of y-values of the points at that row</param>
        internal void CalculateXAndYPositions(out float[] xPositions, out float[] yPositions)
        {
            // destination point is integer by definition, just using max-function to get a total bounding box
            double xPos = 0.0;
            double yPos = 0.0;

            int maxLineX;
            int maxLineY;
            for (int i = 0; i < points.Length; i++)
            {
                // The largest coordinate over all points defines the destination cell. Points are
                // filtered to be monotone, so this is the end point, truncated to int.
                xPos = System.Math.Max(xPos, points[i].X);
                yPos = System.Math.Max(yPos, points[i].Y);
            }

            // validLines are already scaled by their repeat counts here, so the largest
            // fixed-count block decides the margin.
            FindMaxLine(out maxLineX, out maxLineY);

            destX = (int)xPos;
            destY = (int)yPos;

            // range of n-vectors to calculate: 0..sx/0..sy
            // bounding box for approximation
            sx = destX + maxLineX / 2 + 1;
            sy = destY + maxLineY / 2 + 1;
            sx += 50;
            sy += 50;

            xPositions = new float[sy];
            yPositions = new float[sx];

            // calculate xPositions y-Vector: x-values of points at the row
            for (int i = 0; i < xPositions.Length; i++)
            {
                bool found = false;
                for (int j = 0; j < points.Length - 1; j++)
                {
                    // A row that falls on the boundary between two segments matches both, and the
                    // later segment's value is the one kept.
                    if ((i >= points[j].Y) && (i <= points[j + 1].Y))
                    {
                        double dx = points[j + 1].X - points[j].X;
                        double dy = points[j + 1].Y - points[j].Y;
                        double x0 = points[j].X;
                        double y0 = points[j].Y;
                        found = true;

                        // interpolate linear
                        if (System.Math.Abs(dy) > 0.0001)
                        {
                            xPositions[i] = (float)x0 + (i - (float)y0) * (float)dx / (float)dy;
                        }
                        else
                        {
                            xPositions[i] = (float)x0;
                        }
                    }
                }
                // Rows beyond the path fall back to the destination column, so cells past the end
                // measure their error against it.
                if (!found)
                {
                    xPositions[i] = destX;
                }
            }

            // calculate yPositions x-Vector: y-values of points at the col
            for (int i = 0; i < yPositions.Length; i++)
            {
                bool found = false;
                for (int j = 0; j < points.Length - 1; j++)
                {
                    if ((i >= points[j].X) && (i <= points[j + 1].X))
                    {
                        double dx = points[j + 1].X - points[j].X;
                        double dy = points[j + 1].Y - points[j].Y;
                        double x0 = points[j].X;
                        double y0 = points[j].Y;
                        found = true;

                        // interpolate linear
                        if (System.Math.Abs(dx) > 0.0001)
                        {
                            yPositions[i] = (float)y0 + (i - (float)x0) * (float)dy / (float)dx;
                        }
                        else
                        {
                            yPositions[i] = (float)y0;
                        }
                    }
                }
                // Columns beyond the path fall back to the destination row.
                if (!found)
                {
                    yPositions[i] = destY;
                }
            }
        }

        /// <summary>
        /// helper function to find max lines in the valid lines
        /// </summary>
        /// <param name="maxX">maximum in x of the valid lines</param>
        /// <param name="maxY">maximum in y of the valid lines</param>
        private void FindMaxLine(out int maxX, out int maxY)
        {
            // If validLines were empty these would stay int.MinValue. CopyAndFlipInputData rejects
            // an empty list before this is reached.
            maxX = int.MinValue;
            maxY = int.MinValue;
            foreach (RepeatedIntVector2d vector in validLines)
            {
                RepeatedIntVector2d validLine = vector;
                
                maxX = System.Math.Max(maxX, validLine.Vector.X);
                maxY = System.Math.Max(maxY, validLine.Vector.Y);
            }
        }

        /// <summary>
        /// Helper function to copy the input data so that the algorithm works. If input is invalid, simply return false
        /// </summary>
        /// <returns>whether copying has succeeded</returns>
        private bool CopyAndFlipInputData()
        {
            // Returning false leaves the result arrays null, so GetResult reports failure.
            if (inputPoints == null || inputValidLines == null)
            {
                return false;
            }

            // repeat counts need to be normed on 1
            if (inputPoints.Length < 2 || inputValidLines.Length == 0)
            {
                return false;
            }

            numValidLines = inputValidLines.Length;
            if (numValidLines == 0)
            {
                return false;
            }

            // normalize repeat counts in repeat vector to 1
            validLines = new RepeatedIntVector2d[numValidLines];
            for (int i = 0; i < inputValidLines.Length; i++)
            {
                if (inputValidLines[i].RepeatCount > 0)
                {
                    int cnt = (inputValidLines[i].RepeatCount);
                    validLines[i] = new RepeatedIntVector2d(
                        new IntVector2d(cnt * inputValidLines[i].Vector.X, cnt * inputValidLines[i].Vector.Y), 1);
                }
                else
                {
                    validLines[i] = inputValidLines[i];
                }
            }

            var pointList = new List<FloatVector2d>();
            for (int i = 0; i < inputPoints.Length; i++)
            {
                FloatVector2d point = inputPoints[i];
                pointList.Add(point);
            }

            // check for monotony of points in the list and remove wrong points
            for (int i = 1; i < pointList.Count - 1; )
            {
                // remove points that are not in similar quadrant
                if ((pointList[i].X < pointList[i - 1].X) ||
                    (pointList[i].Y < pointList[i - 1].Y) ||
                    (pointList[i].X > pointList[i + 1].X) ||
                    (pointList[i].Y > pointList[i + 1].Y))
                {
                    pointList.RemoveAt(i);
                    continue;
                }

                // remove equal points
                if ((pointList[i].X == pointList[i - 1].X) && (pointList[i].Y == pointList[i - 1].Y))
                {
                    pointList.RemoveAt(i);
                    continue;
                }

                if ((pointList[i].X == pointList[i + 1].X) && (pointList[i].Y == pointList[i + 1].Y))
                {
                    pointList.RemoveAt(i);
                    continue;
                }

                i++;
            }

            points = pointList.ToArray();

            numValidLines = validLines.Length;

            // destination point is integer by definition, just using max function to get a total bounding box
            double xPos = 0.0;
            double yPos = 0.0;
            for (int i = 0; i < points.Length; i++)
            {
                xPos = System.Math.Max(xPos, points[i].X);
                yPos = System.Math.Max(yPos, points[i].Y);
            }
            // Truncation to int is valid because the end point is the integer destination.
            destX = (int)xPos;
            destY = (int)yPos;

            return true;
        }

        /// <summary>
        /// Sums count times vector over all lines. Lines with count 0 add nothing. For example,
        /// (2,1)x3 plus (1,0)x0 gives (6,3).
        /// </summary>
        public static IntVector2d CalculateSumOfFixedRepeatCounts(RepeatedIntVector2d[] rv)
        {
            IntVector2d res = new IntVector2d(0, 0);

            foreach (RepeatedIntVector2d rvVal in rv)
            {
                if (rvVal.RepeatCount != 0)
                {
                    res += (rvVal.RepeatCount * rvVal.Vector);
                }
            }
            return res;
        }

        private bool InitAndRun(FloatVector2d[] points, RepeatedIntVector2d[] iValidLines)
        {
            inputPoints = points;
            this.inputValidLines = iValidLines;

            // This is computed from the raw input before normalization, because normalized fixed
            // lines get count 1 and can no longer be told apart from input counts.
            var linesWithoutFixedRepeatCountOrNull = GetLinesWithoutFixedRepeatCount(this.inputValidLines);

            if (!CopyAndFlipInputData())
            {
                return false;
            }

            // validLines are normalized here, so each fixed line adds its full block once.
            IntVector2d sumOfFixedRepeatCounts = CalculateSumOfFixedRepeatCounts(validLines);
            int algorithmToUse = 0;
            // The fixed blocks alone are compared with the destination on each axis. The grid
            // search runs only when they fit inside it on both axes. Otherwise the free lines fill
            // only the remaining distance on the axis that still fits.
            if (sumOfFixedRepeatCounts.X <= destX)
            {
                if (sumOfFixedRepeatCounts.Y <= destY)
                {
                    algorithmToUse = 0; // standard algorithm
                }
                else
                {
                    if (linesWithoutFixedRepeatCountOrNull == null)
                    {
                        // No free lines exist, so the input counts are returned unchanged.
                        algorithmToUse = 2; // repeat counts already final
                    }
                    else
                    {
                        algorithmToUse = 1; // list of repeat counters
                    }
                }
            }
            else
            {
                if (sumOfFixedRepeatCounts.Y <= destY)
                {
                    if (linesWithoutFixedRepeatCountOrNull == null)
                    {
                        algorithmToUse = 2; // repeat counts already final
                    }
                    else
                    {
                        algorithmToUse = 3; // repeat counters
                    }
                }
                else
                {
                    algorithmToUse = 2; // repeat counts already final
                }
            }

            switch (algorithmToUse)
            {
                case 0:
                    InitAndRunNormal(points, iValidLines);
                    break;
                case 1:
                    // The free lines only have to cover the x distance left after the fixed
                    // blocks, along the x axis.
                    FloatVector2d[] pointsX = new FloatVector2d[] {
                        new FloatVector2d (0, 0),
                        new FloatVector2d (destX - sumOfFixedRepeatCounts.X, 0)};

                    ApproximationOfPolyline subP_X = new ApproximationOfPolyline(pointsX, linesWithoutFixedRepeatCountOrNull);
                    subP_X.Run();

                    int[] repeateCountsForSubP_X;
                    subP_X.GetRepeatCounts(out repeateCountsForSubP_X);

                    // now compose final list of repeat counts
                    resultRepeatVectors = new RepeatedIntVector2d[inputValidLines.Length];

                    int idxOfRepCnts = 0;
                    // Free-line counts from the sub-problem come back in the same order as
                    // GetLinesWithoutFixedRepeatCount listed them. They are matched by walking the
                    // zero-count lines in input order.
                    for (int i = 0; i < validLines.Length; i++)
                    {
                        resultRepeatVectors[i] = inputValidLines[i];
                        if (inputValidLines[i].RepeatCount == 0)
                        {
                            resultRepeatVectors[i].RepeatCount = repeateCountsForSubP_X[idxOfRepCnts];
                            idxOfRepCnts++;
                        }
                    }
                    break;

                case 2:
                    // simply copy them all over, else 0 end up in repeat counts
                    resultRepeatVectors = new RepeatedIntVector2d[inputValidLines.Length];
                    for (int i = 0; i < inputValidLines.Length; i++)
                    {
                        resultRepeatVectors[i] = inputValidLines[i];
                    }
                    break;
                case 3:
                    // Same as the x case, but the remaining distance is along the y axis.
                    FloatVector2d[] pointsY = new FloatVector2d[] {
                        new FloatVector2d (0, 0),
                        new FloatVector2d (0, destY - sumOfFixedRepeatCounts.Y)};

                    ApproximationOfPolyline subP_Y = new ApproximationOfPolyline(pointsY, linesWithoutFixedRepeatCountOrNull);
                    subP_Y.Run();

                    int[] repeateCountsForSubP_Y;
                    subP_Y.GetRepeatCounts(out repeateCountsForSubP_Y);

                    // now compose final list of repeat counts
                    resultRepeatVectors = new RepeatedIntVector2d[inputValidLines.Length];

                    int idxOfReptCnts = 0;
                    for (int i = 0; i < validLines.Length; i++)
                    {
                        resultRepeatVectors[i] = inputValidLines[i];
                        if (inputValidLines[i].RepeatCount == 0)
                        {
                            resultRepeatVectors[i].RepeatCount = repeateCountsForSubP_Y[idxOfReptCnts];
                            idxOfReptCnts++;
                        }
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// returns a list of Repeat Vector without fixed repeat counts
        /// </summary>
        /// <param name="vl">list of repeated vectors</param>
        /// <returns>list of repeated vectors</returns>
        private static IntVector2d[] GetLinesWithoutFixedRepeatCount(RepeatedIntVector2d[] vl)
        {
            // Keeps input order, which matches how results are mapped back in InitAndRun. Returns
            // null rather than an empty array when every line has a fixed count.
            int numValidLinesWithoutFixedRepeatCounter = 0;
            for (int i = 0; i < vl.Length; i++)
            {
                if (vl[i].RepeatCount == 0)
                    numValidLinesWithoutFixedRepeatCounter++;
            }

            if (numValidLinesWithoutFixedRepeatCounter == 0)
                return null;

            int counter = 0;
            IntVector2d[] vlWithoutFixedRepeatCounter = new IntVector2d[numValidLinesWithoutFixedRepeatCounter];
            for (int i = 0; i < vl.Length; i++)
            {
                if (vl[i].RepeatCount == 0)
                {
                    vlWithoutFixedRepeatCounter[counter] = vl[i].Vector;
                    counter++;
                }
            }

            return vlWithoutFixedRepeatCounter;
        }

        /// <summary>
        /// Initialization of the individual matrices, starting of the OrsanzDiaz algorithm.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="iValidLines"></param>
        /// <returns>whether the algorithm was started or not.</returns>
        private bool InitAndRunNormal(FloatVector2d[] points, RepeatedIntVector2d[] iValidLines)
        {
            inputPoints = points;
            this.inputValidLines = iValidLines;

            // Repeats the copy and normalization already done in InitAndRun. inputValidLines is
            // still the raw input, so the result is the same.
            if (!CopyAndFlipInputData())
            {
                return false;
            }

            // the needed entries of the matrix are calculated from the point values also
            CalculateXAndYPositions(out lineXatRow, out lineYatCol);

            // initialize the positions for intvector2d to visit, initialize the first position (0,0).
            // initialize the heap
            positions = new ReachedPosition[sy][];
            heap = new Heap();

            for (ushort i = 0; i < sy; i++)
            {
                positions[i] = new ReachedPosition[sx];
            }

            // The start cell is the only one created up front. Its cost 0 sits in slot 0 to match
            // the short.MinValue start element.
            positions[0][0] = new ReachedPosition(numValidLines);
            positions[0][0].approximationErrors[0] = 0;

            HeapElement he = new HeapElement();
            he.row = 0;
            he.col = 0;
            he.lastLine = short.MinValue;
            he.lastLineCount = 0;
            positions[0][0].heapElements[0] = he;
            heap.Add(he);

            // runs the inner loop for calculation.
            innerLoopCount = RunInternal();

            return true;
        }


        /// <summary>
        /// Returns the number of inner loops of the algorithm run during construction, result and error can be
        /// retrieved using the GetResult function.
        /// </summary>
        /// <returns>amount of inner loops used</returns>
        public long Run()
        {
            return (innerLoopCount);
        }

        /// <summary>
        /// Runs the algorithm. Implemented in a Dijkstra like style. In each iteration
        /// the heap element with the minimum error value (cost) is taken and the positions
        /// reachable through the valid move vectors (lines) are set into the heap with their
        /// accumulated error value.
        /// Furthermore it is checked, that the approximation line does not leave the bounding
        /// box of the original polyline.
        /// The inner loop gets executed until the destination position (destX or destY)
        /// has been reached.
        /// </summary>
        /// <returns>amount of inner loops used</returns>
        private long RunInternal()
        {
            if (inputError)
            {
                return 0;
            }

            long innerLoopsExecuted = 0L;

            int maxRow = positions.Length;
            int maxCol = positions[0].Length;

            HeapElement he = heap.RemoveSmallest();
            while (he != null)
            {
                ushort row = he.row;
                ushort col = he.col;
                short lastLine = he.lastLine;
                ushort lastLineCount = he.lastLineCount;
                // The element is recycled right away; its fields were copied above.
                heap.Free(he);
                he = null;

                // The first time the destination is popped, it has the lowest cost among all
                // queued entries, so the search stops.
                if (row == destY && col == destX)
                {
                    // the approximated polyline has reached the destination point position
                    break;
                }

                ReachedPosition reachedPosition = positions[row][col];
                uint approximationError;

                // Moves may only continue with the same line or a later index, so the returned
                // path uses the lines in array order.
                short startingLine = lastLine;
                if (lastLine == short.MinValue)
                {
                    // The cell is no longer queued under this line, so a later cheaper cost will
                    // reserve a new element.
                    reachedPosition.heapElements[0] = null;
                    approximationError = reachedPosition.approximationErrors[0];
                    startingLine = 0;
                }
                else
                {
                    reachedPosition.heapElements[lastLine] = null;
                    approximationError = reachedPosition.approximationErrors[lastLine];
                }

                // After normalization this is 1 for fixed lines and 0 for free ones.
                int recountRate = validLines[startingLine].RepeatCount;

                for (short nextLine = startingLine; nextLine < numValidLines; nextLine++)
                {
                    // A fixed line must be taken exactly its count times before any later line.
                    // Its block is taken once after normalization. It cannot be extended past the
                    // count, and no switch is allowed until the count is reached.
                    if (recountRate != 0)
                    {
                        if (nextLine == startingLine)
                        {
                            if (recountRate == lastLineCount)
                            {
                                continue; // fixed repeat count reached, don't extend the current line
                            }
                        }
                        else if (recountRate != lastLineCount)
                        {
                            break; // fixed repeat count of the current line not yet reached
                        }
                    }

                    // Stops once nextLine passes a fixed line that is neither the current line nor
                    // directly after it, so a fixed line cannot be skipped over.
                    if (nextLine > 0 && validLines[nextLine - 1].RepeatCount != 0 &&
                        startingLine != nextLine - 1 && startingLine != nextLine)
                    {
                        break; // marker for "end of list with fixed repeat counts"
                    }

                    // choose next direction and check if enough space is available
                    IntVector2d changeVector = validLines[nextLine].Vector;

                    // A negative step component wraps the ushort to a large value, so the bound
                    // check also rejects moves that go below 0.
                    ushort newRow = (ushort)(row + changeVector.Y);
                    if (newRow >= maxRow)
                    {
                        continue; // don't leave bounding box by top
                    }

                    ushort newCol = (ushort)(col + changeVector.X);
                    // newCol is a ushort, so it is never below 0. The upper bound check catches
                    // both overflow and wrapped negatives.
                    if ((newCol < 0) || (newCol >= maxCol))
                    {
                        continue; // don't leave bounding box by side
                    }

                    // calculate error count for deviation from actual polyline
                    float dx = lineXatRow[newRow];
                    float dy = lineYatCol[newCol];

                    // The step error is the smaller of the horizontal and vertical distances from
                    // the new cell to the path.
                    float err1 = System.Math.Abs(newCol - dx);
                    float err2 = System.Math.Abs(newRow - dy);
                    float err;
                    if (err1 < err2)
                    {
                        err = err1;
                    }
                    else
                    {
                        err = err2;
                    }

                    // scaled error, digits after the point are cut
                    uint approxErr = (uint)(err * 16);

                    // create new reached position structure if it has not yet been visited
                    ReachedPosition newPos = positions[newRow][newCol];
                    if (newPos == null)
                    {
                        newPos = positions[newRow][newCol] = new ReachedPosition(numValidLines);
                    }

                    // test for error value and re-evaluation of required
                    uint OldNewPosCost = newPos.approximationErrors[nextLine];
                    uint newCost = (uint)(approximationError + approxErr);
                    // Only a strictly lower cost updates the cell, so ties keep the first route
                    // found.
                    if (OldNewPosCost > newCost)
                    {
                        // link the new reached position into the heap structure
                        newPos.approximationErrors[nextLine] = newCost;
                        if (newPos.heapElements[nextLine] == null)
                        {
                            he = heap.Reserve();
                            newPos.heapElements[nextLine] = he;
                            he.row = newRow;
                            he.col = newCol;
                            he.lastLine = nextLine;
                            // Counts consecutive uses of the same line. A change of line restarts
                            // the count at 1.
                            if (nextLine == startingLine)
                            {
                                he.lastLineCount = (ushort)(lastLineCount + 1);
                            }
                            else
                            {
                                he.lastLineCount = 1;
                            }
                            heap.Add(he);
                        }
                        else
                        {
                            he = newPos.heapElements[nextLine];
                            // The element must leave its old bucket before being added again,
                            // because its Cost has just dropped.
                            heap.Remove(he);
                            if (nextLine == startingLine)
                            {
                                he.lastLineCount = (ushort)(lastLineCount + 1);
                            }
                            else
                            {
                                he.lastLineCount = 1;
                            }
                            heap.Add(he);
                        }
                    }
                    innerLoopsExecuted++;
                }

                he = heap.RemoveSmallest();
            }

            // The result is taken even if the heap ran empty before reaching the destination. In
            // that case it comes from the nearest reached cell.
            if (GetResultInternal(out resultRepeatVectors, out resultApproximationError))
            {
                for (int i = 0; i < resultRepeatVectors.Length; i++)
                {
                    int iIn = i;
                    // undo the normalization of the fixed repeat counts
                    if (inputValidLines[iIn].RepeatCount > 0)
                    {
                        resultRepeatVectors[i].Vector.X = resultRepeatVectors[i].Vector.X /
                            inputValidLines[iIn].RepeatCount;

                        resultRepeatVectors[i].Vector.Y = resultRepeatVectors[i].Vector.Y /
                            inputValidLines[iIn].RepeatCount;

                        resultRepeatVectors[i].RepeatCount = inputValidLines[iIn].RepeatCount;
                    }
                }
            }

            return innerLoopsExecuted;
        }

        /// <summary>
        /// Returns the resulting repeated vectors and the error between the approximated polyline and
        /// the given original polyline.
        /// </summary>
        /// <param name="approximationError">returns the calculated error</param>
        public bool GetResult(out RepeatedIntVector2d[] res, out float approximationError)
        {
            // Null means the search failed or the input was rejected.
            if (resultRepeatVectors == null)
            {
                res = null;
                approximationError = float.MaxValue;
                return false;
            }

            // Returns a copy so callers cannot change the stored result.
            res = new RepeatedIntVector2d[resultRepeatVectors.Length];
            resultRepeatVectors.CopyTo(res, 0);
            approximationError = resultApproximationError;

            return true;
        }

        /// <summary>
        /// Returns the error between the approximated polyline and the given original polyline and the polyline vectors.
        /// </summary>
        /// <param name="approximationError">returns the calculated error</param>
        public bool GetResultInternal(out RepeatedIntVector2d[] res, out float approximationError)
        {
            res = null;
            approximationError = float.MaxValue;
            if (inputError)
            {
                return false;
            }

            // find Position closest to target
            ushort row;
            ushort col;
            ushort orgLastLine;
            // Backtracking starts at the destination if it was reached, otherwise at the nearest
            // reached cell.
            if (!FindNearestReachablePosition(out col, out row, out orgLastLine))
            {
                return false;
            }

            ushort actRow = row;
            ushort actCol = col;
            ushort lastLine = orgLastLine;

            uint approximationError2 = positions[row][col].approximationErrors[orgLastLine];

            approximationError = approximationError2;

            IntVector2d changeVector = validLines[lastLine].Vector;
            int idxOflastLine = lastLine;

            RepeatedIntVector2d[] repeatedVectorsInternal = new RepeatedIntVector2d[numValidLines];

            for (int r = 0; r < repeatedVectorsInternal.Length; r++)
            {
                repeatedVectorsInternal[r] = new RepeatedIntVector2d(validLines[r].Vector, 0);
            }

            // Walks back to (0,0), counting one use of the current line per step.
            while (actRow != 0 || actCol != 0)
            {
                int origRow = actRow - changeVector.Y;
                int origCol = actCol - changeVector.X;
                repeatedVectorsInternal[idxOflastLine].RepeatCount++;

                // The start cell keeps its cost only in slot 0, so the walk stops here instead of
                // looking it up.
                if (origRow == 0 && origCol == 0)
                {
                    break;
                }

                ReachedPosition origReachedPosition = positions[origRow][origCol];

                uint orgApproxErr = origReachedPosition.approximationErrors[lastLine];
                // If the predecessor's cost on the same line is higher than the current cost, it
                // cannot have been reached that way. The walk switches to the lowest earlier line
                // whose cost does not exceed the current one. When costs are equal, the higher
                // index wins.
                if (orgApproxErr > approximationError2)
                {
                    idxOflastLine--;

                    orgApproxErr = approximationError2;
                    int worstLine = lastLine;
                    for (ushort i = 0; i < worstLine; i++)
                    {
                        if (origReachedPosition.approximationErrors[i] <= orgApproxErr)
                        {
                            orgApproxErr = origReachedPosition.approximationErrors[i];
                            lastLine = i;
                        }
                    }

                    changeVector = validLines[lastLine].Vector;
                    idxOflastLine = lastLine;
                }

                actRow = (ushort)origRow;
                actCol = (ushort)origCol;
                approximationError2 = orgApproxErr;
            }

            res = repeatedVectorsInternal;

            return true;
        }

        public bool GetRepeatCounts(out int[] repeatCounts)
        {
            // Zero-filled, so entries without a result read as 0.
            repeatCounts = new int[inputValidLines.Length];

            RepeatedIntVector2d[] rv;
            float err;
            if (!GetResult(out rv, out err))
            {
                return false;
            }

            for (int i = 0; i < repeatCounts.Length; i++)
            {
                repeatCounts[i] = 0;
            }
            for (int i = 0; i < rv.Length; i++)
            {
                repeatCounts[i] = rv[i].RepeatCount;
            }

            return true;
        }

        /// <summary>
        /// Utility function for the Heap usage. If no full path was found, find the nearest
        /// position that was reached.
        /// </summary>
        /// <param name="bestX"></param>
        /// <param name="bestY"></param>
        /// <param name="bestLineIndex"></param>
        /// <returns>whether a reachable position was found</returns>
        internal bool FindNearestReachablePosition(out ushort bestX, out ushort bestY, out ushort bestLineIndex)
        {
            // Ends as the last index with a fixed count. Only that line and later ones are
            // considered at the end cell, which keeps fixed lines from being left out.
            ushort firstLine = 0;
            for (ushort i = 0; i < validLines.Length; i++)
            {
                if (validLines[i].RepeatCount != 0)
                {
                    firstLine = i;
                }
            }

            bestX = 0xffff;
            bestY = 0xffff;
            bestLineIndex = 0xffff;

            double bestDistance = float.MaxValue;
            uint bestApproxError = uint.MaxValue;

            // Checks rings of growing square distance delta around the destination. Once delta
            // reaches the best Euclidean distance found, no farther ring can hold a closer cell,
            // so the loop stops.
            for (int delta = 0; delta <= System.Math.Max(destX, destY); delta++)
            {
                if (delta >= bestDistance)
                {
                    break;
                }

                int minX = destX - delta;
                int minY = destY - delta;
                int maxX = destX + delta;
                int maxY = destY + delta;

                // Each side scan runs from the ring edge to the grid edge, so cells outside the
                // ring are also compared by distance.
                if (minX >= 0)
                {
                    for (int y = System.Math.Max(minY, 0); y < sy; y++)
                    {
                        ReachedPosition pos = positions[y][minX];
                        if (pos == null)
                        {
                            continue;
                        }

                        double distance = System.Math.Sqrt((y - destY) * (y - destY) + (minX - destX) * (minX - destX));
                        if (distance > bestDistance)
                        {
                            continue;
                        }

                        for (ushort l = firstLine; l < numValidLines; l++)
                        {
                            // A cell replaces the best candidate if it has a lower cost at any
                            // distance, or if it is strictly closer and was actually reached.
                            if (pos.approximationErrors[l] < bestApproxError ||
                                (distance < bestDistance && pos.approximationErrors[l] != uint.MaxValue))
                            {
                                bestApproxError = pos.approximationErrors[l];
                                bestLineIndex = l;
                                bestX = (ushort)minX;
                                bestY = (ushort)y;
                                bestDistance = distance;
                            }
                        }
                    }
                }

                if (maxX < sx)
                {
                    for (int y = System.Math.Max(minY, 0); y < sy; y++)
                    {
                        ReachedPosition pos = positions[y][maxX];
                        if (pos == null)
                        {
                            continue;
                        }

                        double distance = System.Math.Sqrt((y - destY) * (y - destY) + (maxX - destX) * (maxX - destX));
                        if (distance > bestDistance)
                        {
                            continue;
                        }

                        for (ushort l = firstLine; l < numValidLines; l++)
                        {
                            if (pos.approximationErrors[l] < bestApproxError ||
                                (distance < bestDistance && pos.approximationErrors[l] != uint.MaxValue))
                            {
                                bestApproxError = pos.approximationErrors[l];
                                bestLineIndex = l;
                                bestX = (ushort)maxX;
                                bestY = (ushort)y;
                                bestDistance = distance;
                            }
                        }
                    }
                }

                if (minY >= 0)
                {
                    for (int x = System.Math.Max(minX, 0); x < sx; x++)
                    {
                        ReachedPosition pos = positions[minY][x];
                        if (pos == null)
                        {
                            continue;
                        }

                        double distance = System.Math.Sqrt((x - destX) * (x - destX) + (minY - destY) * (minY - destY));
                        if (distance > bestDistance)
                        {
                            continue;
                        }

                        for (ushort l = firstLine; l < numValidLines; l++)
                        {
                            if (pos.approximationErrors[l] < bestApproxError ||
                                (distance < bestDistance && pos.approximationErrors[l] != uint.MaxValue))
                            {
                                bestApproxError = pos.approximationErrors[l];
                                bestLineIndex = l;
                                bestX = (ushort)x;
                                bestY = (ushort)minY;
                                bestDistance = distance;
                            }
                        }
                    }
                }

                if (maxY < sy)
                {
                    for (int x = System.Math.Max(minX, 0); x < sx; x++)
                    {
                        ReachedPosition pos = positions[maxY][x];
                        if (pos == null)
                            continue;

                        double distance = System.Math.Sqrt((x - destX) * (x - destX) + (maxY - destY) * (maxY - destY));
                        if (distance > bestDistance)
                        {
                            continue;
                        }

                        for (ushort l = firstLine; l < numValidLines; l++)
                        {
                            if (pos.approximationErrors[l] < bestApproxError ||
                                (distance < bestDistance && pos.approximationErrors[l] != uint.MaxValue))
                            {
                                bestApproxError = pos.approximationErrors[l];
                                bestLineIndex = l;
                                bestX = (ushort)x;
                                bestY = (ushort)maxY;
                                bestDistance = distance;
                            }
                        }
                    }
                }
            }

            // Stays false only when no reached cell was found near the destination.
            return (bestDistance < float.MaxValue);
        }
    }
}
