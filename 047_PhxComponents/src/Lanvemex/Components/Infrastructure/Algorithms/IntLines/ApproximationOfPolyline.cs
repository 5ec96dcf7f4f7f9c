/*
 * Finds a path of integer steps from the origin that stays as close as possible to a given
 * polyline. Each step is one of a set of allowed integer vectors, and each vector is used in one
 * contiguous run, in the order the nonzero vectors are listed. The input is normalised first:
 * endpoints are swapped or mirrored so the path runs toward non-negative X and Y, zero vectors are
 * dropped and the rest are taken in absolute value. Init builds a grid of reached cells and
 * per-row and per-column lookups of the polyline, then seeds a bucket queue at the origin. Run
 * performs a Dijkstra-style search where a path's cost is its largest deviation at any step, and
 * GetResult or GetRepeatCounts, called afterwards, walk back from the reached cell closest to the
 * destination to report each vector with its repeat count.
 */
using System;
using System.Runtime.CompilerServices;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Infrastructure.Algorithms.IntLines
{
    public class ApproximationOfPolyline
    {
        /// <summary>
        /// One search state: a grid cell plus the index of the vector used to reach it, with
        /// short.MinValue marking the start state. It lives in a circular doubly linked list,
        /// either a heap bucket or the free list, and positions is the shared grid its cost is read
        /// from.
        /// </summary>
        private class HeapElement
        {
            internal ushort row;
            internal ushort col;
            internal short lastLine;
            internal HeapElement next;
            internal HeapElement prev;
            internal ReachedPosition[][] positions;

            /// <summary>
            /// Cost is read live from the grid rather than stored. A caller must write the new
            /// error into approximationErrors before Add, otherwise the element lands in the bucket
            /// of its old cost. The start state reads slot 0.
            /// </summary>
            internal ushort Cost
            {
                get
                {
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
            /// Unlinks by joining the two neighbours to each other; this element's own next and
            /// prev are left pointing at them.
            /// </summary>
            internal HeapElement RemoveFromList()
            {
                next.prev = prev;
                prev.next = next;
                return this;
            }

            /// <summary>
            /// Splices this element between element and element.next. When element is an empty
            /// bucket head that points to itself, the result is a two-node ring.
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
        /// Bucket priority queue keyed by the 16-bit cost: one sentinel list head per possible
        /// ushort value, 65536 in all, plus a free list of spent elements for reuse.
        /// </summary>
        private class Heap
        {
            private HeapElement freeList;
            private HeapElement[] elements;
            /// <summary>
            /// Lowest bucket that may still hold elements. It only moves upward, which works
            /// because Run never adds a cost below the one just removed: new costs are the max of
            /// the current cost and a step error.
            /// </summary>
            private int activeElement;

            internal Heap() {
                freeList = new HeapElement();
                freeList.row = ushort.MaxValue;
                freeList.col = ushort.MaxValue;
                freeList.lastLine = short.MinValue;
                freeList.next = freeList;
                freeList.prev = freeList;

                // Each head starts as a one-node ring, which is how an empty bucket is recognised.
                elements = new HeapElement[ushort.MaxValue + 1];
                for (int i = 0; i < elements.Length; i++) {
                    elements[i] = new HeapElement();
                    elements[i].row = ushort.MaxValue;
                    elements[i].col = ushort.MaxValue;
                    elements[i].lastLine = short.MinValue;
                    elements[i].next = elements[i];
                    elements[i].prev = elements[i];
                }
                activeElement = 0;
            }

            /// <summary>
            /// The bucket index is the element's current Cost, so a state with error 37 joins the
            /// list at elements[37], right after the head.
            /// </summary>
            internal void Add(HeapElement elem) {
                ushort cost = elem.Cost;
                elem.InsertAfter(elements[cost]);
            }

            /// <summary>
            /// Scans upward from activeElement to the first non-empty bucket and unlinks its first
            /// element. It returns null once bucket 65535 is also empty, which ends Run.
            /// </summary>
            internal HeapElement RemoveSmallest() {
                HeapElement head = elements[activeElement];
                while (head.next == head) {
                    if (activeElement == ushort.MaxValue)
                        return null;
                    activeElement++;
                    head = elements[activeElement];
                }
                return head.next.RemoveFromList();
            }

            internal void Remove(HeapElement he) {
                he.RemoveFromList();
            }

            /// <summary>
            /// Reuses a freed element if one exists, otherwise allocates a new one; callers then
            /// set row, col, lastLine and positions.
            /// </summary>
            internal HeapElement Reserve() {
                if (freeList.next != freeList)
                    return freeList.next.RemoveFromList();
                return new HeapElement();
            }

            /// <summary>
            /// Moves the element onto the free list so that Reserve can hand it out again.
            /// </summary>
            internal void Free(HeapElement elem) {
                elem.RemoveFromList();
                elem.InsertAfter(freeList);
            }
        }

        /// <summary>
        /// Per-cell record, allocated only when the search first reaches the cell. For each vector
        /// index it holds the smallest worst-case error with which the cell has been reached with
        /// that vector as the last step, where ushort.MaxValue means not reached, and the queued
        /// element for that state or null.
        /// </summary>
        private class ReachedPosition {
            internal ushort[] approximationErrors;
            internal HeapElement[] heapElements;

            internal ReachedPosition(int numLineSegments) {
                approximationErrors = new ushort[numLineSegments];
                heapElements = new HeapElement[numLineSegments];
                for (int i = 0; i < approximationErrors.GetLength(0); i++) {
                    approximationErrors[i] = ushort.MaxValue;
                }
            }
        }
        /// <summary>
        /// One run of the result: a step vector, how many times it repeats, and its index in the
        /// caller's validLines array.
        /// </summary>
        public struct RepeatedIntVector
        {
            public IntVector2d line;
            public int repeatCount;
            public int originalIndex;
        }

        /// <summary>
        /// Each instance owns its grid, which Init builds.
        /// </summary>
        private ReachedPosition[][] positions;
        /// <summary>
        /// Set when Init rejects the input; Run then returns 0 and GetResult returns false.
        /// </summary>
        private bool inputError = false;
        private Heap heap;
        /// <summary>
        /// Truncated largest X and Y of the normalised points, used as the target cell. sx and sy
        /// are the grid's column and row counts.
        /// </summary>
        private int destX, destY;
        private int sx, sy;
        FloatVector2d[] inputPoints;
        private FloatVector2d[] points;
        IntVector2d[] inputValidLines;
        IntVector2d[] validLines;
        int[] indexOfInputValidLine;
        int numValidLines;
        /// <summary>
        /// xFlip and yFlip describe transforms applied to the points; xNeg and yNeg record which
        /// result components GetResult negates.
        /// </summary>
        bool xFlip = false;
        bool yFlip = false;
        bool xNeg = false;
        bool yNeg = false;
        /// <summary>
        /// lineXatRow[y] is the polyline's X at integer row y, and lineYatCol[x] is its Y at
        /// integer column x. Both are filled by CalculateXAndYPositions and read on every step in
        /// Run.
        /// </summary>
        float[] lineXatRow;
        float[] lineYatCol;

        /// <summary>
        /// Runs Init at once; failure is not thrown but recorded in inputError.
        /// </summary>
        public ApproximationOfPolyline(FloatVector2d[] points, IntVector2d[] validLines)
        {
            bool res = this.Init(points, validLines);
            inputError = !res;
        }

        /// <summary>
        /// Builds an absolute polyline from (0,0) to destinationPoint, with intermediate points
        /// scaled per axis by the destination. For example, destination (10, 8) and relative point
        /// (0.5, 0.25) give (5, 2); null relativePoints gives a single straight segment.
        /// </summary>
        public ApproximationOfPolyline(IntVector2d destinationPoint, FloatVector2d[] relativePoints, IntVector2d[] validLines)
        {
            FloatVector2d[] points;
            if (relativePoints != null) {
                points = new FloatVector2d[relativePoints.Length + 2];
                points[0] = new FloatVector2d(0, 0);
                points[points.Length - 1] = new FloatVector2d(destinationPoint.X, destinationPoint.Y);
                for (int i = 0; i < relativePoints.Length; i++) {
                    points[i + 1] = new FloatVector2d(destinationPoint.X * relativePoints[i].X, destinationPoint.Y * relativePoints[i].Y);
                }
            }
            else {
                points = new FloatVector2d[2];
                points[0] = new FloatVector2d(0, 0);
                points[1] = new FloatVector2d(destinationPoint.X, destinationPoint.Y);
            }
            bool res = this.Init(points, validLines);
            inputError = !res;
        }

        /// <summary>
        /// Uses the sign of the 2D cross product of the line direction with the vector to the
        /// point. A positive value means the point lies counterclockwise of the direction; a point
        /// on the line gives zero and counts as neither left nor right.
        /// </summary>
        private bool PointIsLeftOfLine(FloatVector2d pointToCheck, FloatVector2d pointOnLine, FloatVector2d directionOfLine)
        {
            var dirVec = new FloatVector2d(pointToCheck.X - pointOnLine.X, pointToCheck.Y - pointOnLine.Y);
            var res = -directionOfLine.Y * dirVec.X + directionOfLine.X * dirVec.Y;
            return res > 0;
        }
        /// <summary>
        /// Mirror of PointIsLeftOfLine: true when the cross product is negative, meaning the point
        /// is clockwise of the direction.
        /// </summary>
        private bool PointIsRightOfLine(FloatVector2d pointToCheck, FloatVector2d pointOnLine, FloatVector2d directionOfLine)
        {
            var dirVec = new FloatVector2d(pointToCheck.X - pointOnLine.X, pointToCheck.Y - pointOnLine.Y);
            var res = directionOfLine.Y * dirVec.X - directionOfLine.X * dirVec.Y;
            return res > 0;
        }

        /// <summary>
        /// Orthogonal projection that moves from pointOnLine along the direction by (v·d)/|d|².
        /// Example: point (3,1) and a line through (0,0) with direction (1,1) give dot 4, squared
        /// length 2, and result (2,2). The direction must be nonzero.
        /// </summary>
        private void ProjectPointToLine(FloatVector2d pointToProject, FloatVector2d pointOnLine, FloatVector2d directionOfLine, out FloatVector2d projectedPoint)
        {
            var dirVec = new FloatVector2d(pointToProject.X - pointOnLine.X, pointToProject.Y - pointOnLine.Y);
            var res = directionOfLine.X * dirVec.X + directionOfLine.Y * dirVec.Y;
            float l2 = directionOfLine.X * directionOfLine.X + directionOfLine.Y * directionOfLine.Y;
            float x = pointOnLine.X + (res / l2) * directionOfLine.X;
            float y = pointOnLine.Y + (res / l2) * directionOfLine.Y;
            projectedPoint = new FloatVector2d(x, y);
        }

        /// <summary>
        /// Finds the two extreme step vectors. The right border has X &gt; 0 and the smallest Y/X,
        /// closest to the X axis; the left border has Y &gt; 0 and the smallest X/Y, closest to the
        /// Y axis. Since all vectors are non-negative, every combination of steps points between
        /// them. Example: vectors (1,0), (1,1) and (0,1) give right (1,0) and left (0,1).
        /// </summary>
        private void FindLeftAndRightBorders(out FloatVector2d leftBorderDirection, out FloatVector2d rightBorderDirection, out int indexOfLeftBorder, out int indexOfRightBorder)
        {
            // These start values only make the first test pass: their zero component means the
            // first vector with X > 0, or with Y > 0, is always taken.
            leftBorderDirection = new FloatVector2d(1, 0);
            rightBorderDirection = new FloatVector2d(0, 1);
            indexOfLeftBorder = -1;
            indexOfRightBorder = -1;
            if (this.validLines.Length == 1)
            {
                var line = this.validLines[0];
                leftBorderDirection.X = line.X;
                leftBorderDirection.Y = line.Y;
                indexOfLeftBorder = indexOfInputValidLine[0];
                rightBorderDirection.X = line.X;
                rightBorderDirection.Y = line.Y;
                indexOfRightBorder = indexOfInputValidLine[0];
            }
            else
            {
                for (int i = 0; i < this.validLines.Length; i++)
                {
                    var line = this.validLines[i];
                    if (line.X > 0)
                    {
                        double angle = (double)line.Y / (double)line.X;
                        if (rightBorderDirection.X == 0 || rightBorderDirection.Y / rightBorderDirection.X > angle)
                        {
                            rightBorderDirection.X = line.X;
                            rightBorderDirection.Y = line.Y;
                            indexOfRightBorder = indexOfInputValidLine[i];
                        }
                    }
                    if (line.Y > 0)
                    {
                        double angle = (double)line.X / (double)line.Y;
                        if (leftBorderDirection.Y == 0 || leftBorderDirection.X / leftBorderDirection.Y > angle)
                        {
                            leftBorderDirection.X = line.X;
                            leftBorderDirection.Y = line.Y;
                            indexOfLeftBorder = indexOfInputValidLine[i];
                        }
                    }
                }
            }
            // When only one side was found, for example when every vector has Y = 0 and there is
            // no left border, that side reuses the other border.
            if (indexOfLeftBorder == -1 && indexOfRightBorder != -1)
            {
                leftBorderDirection = rightBorderDirection;
                indexOfLeftBorder = indexOfRightBorder;
            }
            if (indexOfRightBorder == -1 && indexOfLeftBorder != -1)
            {
                rightBorderDirection = leftBorderDirection;
                indexOfRightBorder = indexOfLeftBorder;
            }
        }

        /// <summary>
        /// Clamps a polyline into the region the step vectors can reach. The last point is first
        /// forced into the cone from the origin; if it lay outside, it is projected onto the border
        /// it crossed, and validLines and numValidLines are narrowed to that single vector.
        /// Interior points are then clamped to the cone from the first point, and afterwards to the
        /// reversed cone from the last point.
        /// </summary>
        internal void CorrectInputData(ref System.Collections.Generic.List<FloatVector2d> pointsToCheck)
        {
            FindLeftAndRightBorders(out FloatVector2d leftBorderDirection, out FloatVector2d rightBorderDirection, out int indexOfLeftBorder, out int indexOfRightBorder);

            FloatVector2d pointOnLines = new FloatVector2d(0, 0);
            FloatVector2d pointToCheck = pointsToCheck[pointsToCheck.Count - 1];
            if (PointIsLeftOfLine(pointToCheck, pointOnLines, leftBorderDirection))
            {
                ProjectPointToLine(pointToCheck, pointOnLines, leftBorderDirection, out pointToCheck);
                this.validLines = new IntVector2d[1];
                this.validLines[0] = new IntVector2d((int)leftBorderDirection.X, (int)leftBorderDirection.Y);
                this.numValidLines = 1;
                this.indexOfInputValidLine = new int[] { indexOfLeftBorder };
            }
            // Tested on the possibly already projected point, so a point just moved onto the left
            // border is checked again against the right one.
            if (PointIsRightOfLine(pointToCheck, pointOnLines, rightBorderDirection))
            {
                ProjectPointToLine(pointToCheck, pointOnLines, rightBorderDirection, out pointToCheck);
                this.validLines = new IntVector2d[1];
                this.validLines[0] = new IntVector2d((int)rightBorderDirection.X, (int)rightBorderDirection.Y);
                this.numValidLines = 1;
                this.indexOfInputValidLine = new int[] { indexOfRightBorder };
            }
            pointsToCheck[pointsToCheck.Count - 1] = pointToCheck;

            pointOnLines = pointsToCheck[0];
            for (int i = 1; i < pointsToCheck.Count - 1; i++)
            {
                pointToCheck = pointsToCheck[i];
                if (PointIsLeftOfLine(pointToCheck, pointOnLines, leftBorderDirection))
                {
                    ProjectPointToLine(pointToCheck, pointOnLines, leftBorderDirection, out pointToCheck);
                }
                if (PointIsRightOfLine(pointToCheck, pointOnLines, rightBorderDirection))
                {
                    ProjectPointToLine(pointToCheck, pointOnLines, rightBorderDirection, out pointToCheck);
                }
                pointsToCheck[i] = pointToCheck;
            }

            // Seen backward from the last point, the cone is reversed, so being left of the right
            // border, or right of the left border, means the point is outside it.
            pointOnLines = pointsToCheck[pointsToCheck.Count - 1];
            for (int i = 1; i < pointsToCheck.Count - 1; i++)
            {
                pointToCheck = pointsToCheck[i];
                if (PointIsLeftOfLine(pointToCheck, pointOnLines, rightBorderDirection))
                {
                    ProjectPointToLine(pointToCheck, pointOnLines, rightBorderDirection, out pointToCheck);
                }
                if (PointIsRightOfLine(pointToCheck, pointOnLines, leftBorderDirection))
                {
                    ProjectPointToLine(pointToCheck, pointOnLines, leftBorderDirection, out pointToCheck);
                }
                pointsToCheck[i] = pointToCheck;
            }
        }

        /// <summary>
        /// Sizes the grid and fills both lookups. Columns: sx = destX + half the largest vector X +
        /// 1 + 100, so destX 40 with largest X 3 gives 40 + 1 + 1 + 100 = 142; sy is derived
        /// likewise from Y. xPositions has one entry per row and yPositions one per column.
        /// </summary>
        internal void CalculateXAndYPositions(out float[] xPositions, out float[] yPositions)
        {
            double xMax = 0, yMax = 0;
            for (int i = 0; i < this.points.Length; i++)
            {
                xMax = Math.Max(xMax, this.points[i].X);
                yMax = Math.Max(yMax, this.points[i].Y);
            }
            this.FindMaxLine(out int maxX, out int maxY);

            destX = (int)xMax;
            destY = (int)yMax;
            sx = destX + maxX / 2 + 1;
            sy = destY + maxY / 2 + 1;
            sx += 100;
            sy += 100;

            xPositions = new float[sy];
            yPositions = new float[sx];
            // For each integer row, interpolates X on a segment whose Y range contains the row.
            // When several segments match, the last one wins, and a near-horizontal segment gives
            // its start X. Example: segment (0,0)-(4,8) at row 2 gives X 1. Rows past the polyline
            // fall back to destX.
            for (int yPos = 0; yPos < xPositions.Length; yPos++)
            {
                bool found = false;
                for (int pos = 0; pos < this.points.Length - 1; pos++)
                {
                    if (yPos >= points[pos].Y && yPos <= points[pos + 1].Y)
                    {
                        double xChange = points[pos + 1].X - points[pos].X;
                        double yChange = points[pos + 1].Y - points[pos].Y;
                        double xStart = points[pos].X;
                        double yStart = points[pos].Y;
                        found = true;
                        if (Math.Abs(yChange) > 0.0001)
                            xPositions[yPos] = (float)xStart + (yPos - (float)yStart) * (float)xChange / (float)yChange;
                        else
                            xPositions[yPos] = (float)xStart;
                    }
                }
                if (!found)
                    xPositions[yPos] = destX;
            }

            // Same per integer column, giving Y; columns past the polyline get destY.
            for (int xPos = 0; xPos < yPositions.Length; xPos++)
            {
                bool found = false;
                for (int pos = 0; pos < this.points.Length - 1; pos++)
                {
                    if (xPos >= points[pos].X && xPos <= points[pos + 1].X)
                    {
                        double xChange = points[pos + 1].X - points[pos].X;
                        double yChange = points[pos + 1].Y - points[pos].Y;
                        double xStart = points[pos].X;
                        double yStart = points[pos].Y;
                        found = true;
                        if (Math.Abs(xChange) > 0.0001)
                            yPositions[xPos] = (float)yStart + (xPos - (float)xStart) * (float)yChange / (float)xChange;
                        else
                            yPositions[xPos] = (float)yStart;
                    }
                }
                if (!found)
                    yPositions[xPos] = destY;
            }
        }

        /// <summary>
        /// Takes the largest X and the largest Y over the vectors separately, so (3,1) and (1,5)
        /// give (3,5). It starts from int.MinValue and relies on validLines being non-empty.
        /// </summary>
        private void FindMaxLine(out int maxX, out int maxY)
        {
            maxX = int.MinValue;
            maxY = int.MinValue;
            foreach (var line in this.validLines)
            {
                maxX = Math.Max(maxX, line.X);
                maxY = Math.Max(maxY, line.Y);
            }
        }

        /// <summary>
        /// Normalises the input and returns false for unusable data: null arrays, fewer than two
        /// points, only zero vectors, or identical endpoints. Afterwards the points start at (0,0)
        /// and end at non-negative X and Y. validLines holds the absolute values of the nonzero
        /// vectors, and indexOfInputValidLine maps each one back to its input position.
        /// </summary>
        private bool CopyAndFlipInputData()
        {
            if (inputPoints == null || inputValidLines == null)
                return false;
            if (inputPoints.Length < 2 || inputValidLines.Length == 0)
                return false;

            numValidLines = 0;
            for (int i = 0; i < inputValidLines.Length; i++)
            {
                if (inputValidLines[i].X != 0 || inputValidLines[i].Y != 0)
                    numValidLines++;
            }
            if (numValidLines == 0)
                return false;

            // Applies the same filter as the count above, so j ends equal to numValidLines.
            this.validLines = new IntVector2d[numValidLines];
            this.indexOfInputValidLine = new int[numValidLines];
            int j = 0;
            for(int i = 0; i < inputValidLines.Length; i++)
            {
                if (inputValidLines[i].X != 0 || inputValidLines[i].Y != 0)
                {
                    // Signs are dropped here; GetResult negates result components afterwards
                    // according to xNeg and yNeg.
                    this.validLines[j] = new IntVector2d(Math.Abs(inputValidLines[i].X), Math.Abs(inputValidLines[i].Y));
                    this.indexOfInputValidLine[j] = i;
                    j++;
                }
            }

            float x0 = inputPoints[0].X;
            float y0 = inputPoints[0].Y;

            float xLast = inputPoints[inputPoints.Length - 1].X;
            float yLast = inputPoints[inputPoints.Length - 1].Y;

            // A polyline ending below its start is reversed so it runs upward in Y, and yNeg marks
            // the result's Y components for negation. Example: (5,5) to (2,1) becomes (2,1) to
            // (5,5).
            if (yLast - y0 < 0)
            {
                yFlip = true;
                yNeg = true;
            }

            // xNeg is judged on the original order, so in that example it is set even though the
            // reversed polyline runs rightward.
            if (xLast - x0 < 0)
            {
                xNeg = true;
            }

            var inputPointList = new System.Collections.Generic.List<FloatVector2d>();
            for (int i = 0; i < inputPoints.Length; i++)
            {
                var vec = inputPoints[i];
                if (yFlip)
                {
                    inputPointList.Insert(0, vec);
                }
                else
                {
                    inputPointList.Add(vec);
                }
            }

            x0 = inputPointList[0].X;
            y0 = inputPointList[0].Y;

            xLast = inputPointList[inputPointList.Count - 1].X;
            yLast = inputPointList[inputPointList.Count - 1].Y;

            // Identical endpoints after reversal give no direction and are rejected.
            if (x0 == xLast && y0 == yLast)
                return false;

            // xFlip is judged after the reversal; mirroring X around the first point then makes
            // the end X non-negative.
            if (xLast - x0 < 0)
            {
                xFlip = true;
            }

            // Shifts every point so the first lies at (0,0), mirroring X when xFlip is set.
            // Example: (2,1),(5,5) become (0,0),(3,4).
            for (int i = 0; i < inputPointList.Count; i++)
            {
                if (xFlip)
                {
                    inputPointList[i] = new FloatVector2d(-(inputPointList[i].X - x0), (inputPointList[i].Y - y0));
                }
                else
                {
                    inputPointList[i] = new FloatVector2d((inputPointList[i].X - x0), (inputPointList[i].Y - y0));
                }
            }

            //remove points that lie outside the rectangle of their neighbours
            //or repeat one of them
            int pointIndex = 1;
            // An interior point stays only if it lies within the box spanned by its current
            // neighbours and differs from both. A removed point's index is tested again against
            // its new neighbour. Example: (0,0),(5,1),(3,4) loses (5,1) because 5 > 3. The
            // endpoints are never removed.
            while (pointIndex < inputPointList.Count - 1)
            {
                var actualPoint = inputPointList[pointIndex];
                var prePoint = inputPointList[pointIndex - 1];
                var postPoint = inputPointList[pointIndex + 1];

                if (actualPoint.X < prePoint.X || actualPoint.Y < prePoint.Y || actualPoint.X > postPoint.X || actualPoint.Y > postPoint.Y)
                    inputPointList.RemoveAt(pointIndex);
                else if (actualPoint.X == prePoint.X && actualPoint.Y == prePoint.Y)
                    inputPointList.RemoveAt(pointIndex);
                else if (actualPoint.X == postPoint.X && actualPoint.Y == postPoint.Y)
                    inputPointList.RemoveAt(pointIndex);
                else pointIndex++;
            }

            this.points = inputPointList.ToArray();
            this.numValidLines = this.validLines.Length;
            
            return true;
        }

        /// <summary>
        /// Must succeed before Run. It stores the raw input, normalises it, fills the lookups,
        /// allocates sy rows of sx null cells, and queues the start state at (0,0) with error 0 in
        /// slot 0.
        /// </summary>
        private bool Init(FloatVector2d[] points, IntVector2d[] validLines) {

            this.inputPoints = points;
            this.inputValidLines = validLines;

            if (!this.CopyAndFlipInputData())
                return false;
            
            this.CalculateXAndYPositions(out lineXatRow, out lineYatCol);
            this.positions = new ReachedPosition[sy][];
            heap = new Heap();

            // Rows are allocated here, but their cells stay null until the search reaches them.
            for (ushort i = 0; i < sy; i++) {
                positions[i] = new ReachedPosition[sx];
            }

            positions[0][0] = new ReachedPosition(numValidLines);
            positions[0][0].approximationErrors[0] = 0;

            // lastLine short.MinValue lets Run start the first step from vector index 0, so any
            // vector may come first.
            HeapElement startElement = new HeapElement();
            startElement.row = 0;
            startElement.col = 0;
            startElement.lastLine = short.MinValue;
            startElement.positions = positions;

            positions[0][0].heapElements[0] = startElement;
            heap.Add(startElement);

            return true;
        }

        /// <summary>
        /// Pops the cheapest state, stopping at the destination cell or when the queue is empty.
        /// From a state reached with vector k, it tries only vectors k and above, so each vector
        /// forms one run in index order. Each reached cell is scored by its distance to the
        /// polyline, and a path's cost is its worst score. The method returns the number of
        /// in-bounds step attempts, or 0 when Init failed.
        /// </summary>
        public long Run()
        {
            if (inputError)
                return 0;

            long countLoops = 0;
            int rows = positions.Length;
            int cols = positions[0].Length;
            HeapElement start = heap.RemoveSmallest();
            while (start != null)
            {
                // The fields are copied before Free because Reserve can hand the same element out
                // again within this iteration.
                ushort row = start.row;
                ushort col = start.col;
                short lastLine = start.lastLine;
                heap.Free(start);
                start = null;
                // Costs never decrease along a path and states leave the queue in cost order, so
                // the first time the destination is popped its cost is minimal and the search can
                // stop.
                if (row == destY && col == destX)
                {
                    break;
                }
                ReachedPosition pos = positions[row][col];
                ushort cost;
                short firstLine = lastLine;
                // Clearing the handle means a later improvement to this state queues a fresh
                // element instead of touching the freed one.
                if (lastLine == short.MinValue)
                {
                    pos.heapElements[0] = null;
                    cost = pos.approximationErrors[0];
                    firstLine = 0;
                }
                else
                {
                    pos.heapElements[lastLine] = null;
                    cost = pos.approximationErrors[lastLine];
                }
                // Starting at lastLine rather than 0 is what forbids returning to an earlier
                // vector.
                for (short line = firstLine; line < numValidLines; line++)
                {
                    var stepSize = validLines[line];
                    ushort newRow = (ushort)(row + stepSize.Y);
                    if (newRow >= rows)
                        continue;
                    ushort newCol = (ushort)(col + stepSize.X);
                    if (newCol < 0 || newCol >= cols)
                        continue;
                    // The new cell's error is its horizontal offset from the polyline in that row
                    // or its vertical offset in that column, whichever is smaller.
                    float xPos = lineXatRow[newRow];
                    float yPos = lineYatCol[newCol];
                    float dx = Math.Abs(newCol - xPos);
                    float dy = Math.Abs(newRow - yPos);
                    float diff;
                    if (dx < dy)
                        diff = dx;
                    else
                        diff = dy;
                    // Stored in sixteenths of a unit and truncated, so a deviation of 0.3 costs 4
                    // (4.8 truncated).
                    ushort addToCost = (ushort)(diff * 16);
                    ReachedPosition newPos = positions[newRow][newCol];
                    if (newPos == null)
                    {
                        newPos = positions[newRow][newCol]
                            = new ReachedPosition(numValidLines);
                    }
                    ushort newCost = newPos.approximationErrors[line];
                    // A path costs its worst step so far: from cost 5, a step error of 3 keeps 5,
                    // while a step error of 9 gives 9.
                    ushort diffCost = Math.Max(cost, addToCost);
                    // Only a strict improvement updates the state. The error is written before Add
                    // because the bucket is taken from Cost.
                    if (newCost > diffCost)
                    {
                        newPos.approximationErrors[line] = diffCost;

                        if (newPos.heapElements[line] == null)
                        {
                            start = heap.Reserve();
                            newPos.heapElements[line] = start;
                            start.row = newRow;
                            start.col = newCol;
                            start.lastLine = line;
                            start.positions = positions;

                            heap.Add(start);
                        }
                        else
                        {
                            // The state is already queued, so it moves to the bucket for its lower
                            // cost.
                            start = newPos.heapElements[line];
                                heap.Remove(start);
                            heap.Add(start);
                        }
                    }
                    // Counts step attempts that passed the bounds checks.
                    countLoops++;
                }
                start = heap.RemoveSmallest();
            }
            return countLoops;
        }

        /// <summary>
        /// Must run after Run. It picks the reached state nearest the destination and walks back to
        /// the origin, filling counts from the last slot downward; each step back adds one repeat
        /// to the current run. approximationError is the raw cost in sixteenths. The returned runs
        /// are ordered from the origin outward.
        /// </summary>
        public bool GetResult(out RepeatedIntVector[] res, out float approximationError)
        {
            res = null;
            approximationError = ushort.MaxValue;
            if (inputError)
                return false;

            if (!this.FindNearestReachablePosition(out ushort x, out ushort y, out ushort lineIndex))
                return false;

            ushort row = y, col = x;
            ushort lastLine = lineIndex;
            int countLines = numValidLines - 1;
            ushort cost = positions[y][x].approximationErrors[lineIndex];
            approximationError = cost;
            var line = validLines[lastLine];
            var counts = new RepeatedIntVector[numValidLines];
            counts[countLines].line.X = line.X;
            counts[countLines].line.Y = line.Y;
            counts[countLines].repeatCount = 0;
            counts[countLines].originalIndex = this.indexOfInputValidLine[lineIndex];
            while (!(row == 0 && col == 0))
            {
                int newRow = row - line.Y;
                int newCol = col - line.X;
                counts[countLines].repeatCount++;
                if (newRow == 0 && newCol == 0)
                    break;
                ReachedPosition rPos = positions[newRow][newCol];
                ushort newCost = rPos.approximationErrors[lastLine];
                // The predecessor was not reached with this vector at no more than the traced
                // cost, so the path switched vectors here. Among lower indices, the one with the
                // lowest error is taken, with the highest index winning ties.
                if (newCost > cost)
                {
                    countLines--;
                    newCost = cost;
                    int min = lastLine;
                    for (ushort i = 0; i < min; i++)
                    {
                        if (rPos.approximationErrors[i] <= newCost)
                        {
                            newCost = rPos.approximationErrors[i];
                            lastLine = i;
                        }
                    }

                    line = validLines[lastLine];
                    counts[countLines].line.X = line.X;
                    counts[countLines].line.Y = line.Y;
                    counts[countLines].repeatCount = 0;
                    counts[countLines].originalIndex = this.indexOfInputValidLine[lastLine];
                }
                row = (ushort)newRow;
                col = (ushort)newCol;
                cost = newCost;
            }
            // countLines now indexes the first run, so res copies the filled tail. Example: with 4
            // vectors and one switch, countLines is 2 and res has 2 entries.
            res = new RepeatedIntVector[numValidLines - countLines];
            for (int i = 0; i < res.Length; i++)
                res[i] = counts[i + countLines];
            // Negates every X component when the original polyline ended left of its start, and
            // every Y component when it ended below.
            if (this.xNeg)
            {
                for (int i = 0; i < res.Length; i++)
                    res[i].line.X = -res[i].line.X;
            }
            if (this.yNeg)
            {
                for (int i = 0; i < res.Length; i++)
                    res[i].line.Y = -res[i].line.Y;
            }
            return true;
        }

        /// <summary>
        /// Gives the same result indexed by position in the caller's validLines array; vectors
        /// absent from the path, including zero vectors, report 0.
        /// </summary>
        public bool GetRepeatCounts(out int[] repeatCounts)
        {
            repeatCounts = new int[this.inputValidLines.Length];
            if (!this.GetResult(out RepeatedIntVector[] res, out var error))
                return false;
            for (int i = 0; i < repeatCounts.Length; i++)
                repeatCounts[i] = 0;
            foreach (var res2 in res)
            {
                repeatCounts[res2.originalIndex] = res2.repeatCount;
            }
            return true;
        }

        /// <summary>
        /// Searches square rings of growing size around the destination for reached cells and keeps
        /// the best state found. The scan stops once the ring index reaches the best Euclidean
        /// distance so far, because no cell on ring step lies closer than step.
        /// </summary>
        internal bool FindNearestReachablePosition(out ushort bestX, out ushort bestY, out ushort bestLineIndex)
        {
            bestX = ushort.MaxValue;
            bestY = ushort.MaxValue;
            bestLineIndex = ushort.MaxValue;
            double bestDist = float.MaxValue;
            ushort bestCost = ushort.MaxValue;

            int maxStep = Math.Max(destX, destY);
            for (int step = 0; step <= maxStep; step++)
            {
                // Example: a hit at distance 2.2 ends the scan when step becomes 3.
                if (step >= bestDist)
                    break;
                int left = destX - step;
                int top = destY - step;
                int right = destX + step;
                int bottom = destY + step;
                if (left >= 0)
                {
                    // Column scans run from the ring's top row to the last grid row, not just to
                    // the ring's bottom, so cells outside the ring are also inspected.
                    for (int y = Math.Max(top, 0); y < sy; y++)
                    {
                        var actualPos = positions[y][left];
                        if (actualPos != null)
                        {
                            double distance = Math.Sqrt((y - destY) * (y - destY) + (left - destX) * (left - destX));
                            if (distance <= bestDist)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    // A state becomes the best if its error is lower at no greater
                                    // distance, or if it is strictly closer and reached at all;
                                    // ushort.MaxValue marks an unreached vector.
                                    if (actualPos.approximationErrors[lineIndex] < bestCost || (distance < bestDist && actualPos.approximationErrors[lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = actualPos.approximationErrors[lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestX = (ushort)left;
                                        bestY = (ushort)y;
                                        bestDist = distance;
                                    }
                                }
                            }
                        }
                    }
                }
                if (right < sx)
                {
                    for (int y = Math.Max(top, 0); y < sy; y++)
                    {
                        var actualPos = positions[y][right];
                        if (actualPos != null)
                        {
                            double distance = Math.Sqrt((y - destY) * (y - destY) + (right - destX) * (right - destX));
                            if (distance <= bestDist)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (actualPos.approximationErrors[lineIndex] < bestCost || (distance < bestDist && actualPos.approximationErrors[lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = actualPos.approximationErrors[lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestX = (ushort)right;
                                        bestY = (ushort)y;
                                        bestDist = distance;
                                    }
                                }
                            }
                        }
                    }
                }
                if (top >= 0)
                {
                    // Row scans likewise run from the ring's left column to the last grid column.
                    for (int x = Math.Max(left, 0); x < sx; x++)
                    {
                        var actualPos = positions[top][x];
                        if (actualPos != null)
                        {
                            double distance = Math.Sqrt((x - destX) * (x - destX) + (top - destY) * (top - destY));
                            if (distance <= bestDist)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (actualPos.approximationErrors[lineIndex] < bestCost || (distance < bestDist && actualPos.approximationErrors[lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = actualPos.approximationErrors[lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestX = (ushort)x;
                                        bestY = (ushort)top;
                                        bestDist = distance;
                                    }
                                }
                            }
                        }
                    }
                }
                if (bottom < sy)
                {
                    for (int x = Math.Max(left, 0); x < sx; x++)
                    {
                        var actualPos = positions[bottom][x];
                        if (actualPos != null)
                        {

                            double distance = Math.Sqrt((x - destX) * (x - destX) + (bottom - destY) * (bottom - destY));
                            if (distance <= bestDist)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (actualPos.approximationErrors[lineIndex] < bestCost || (distance < bestDist && actualPos.approximationErrors[lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = actualPos.approximationErrors[lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestX = (ushort)x;
                                        bestY = (ushort)bottom;
                                        bestDist = distance;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // True once any reached state was found; bestX, bestY and bestLineIndex then identify
            // it.
            return bestDist < float.MaxValue;
        }
    }
}
