using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Phx.Components.Infrastructure.Algorithms.IntLines
{
    public class ApproximationOfPolylineWithRepeatedLines
    {
        /// <summary>
        /// This is static so that HeapElement.Cost can read it. As a result, all instances share
        /// one grid slot, so each instance points it at its own grid before searching or reading results.
        /// </summary>
        private static ReachedPosition[][] positions;
        /// <summary>
        /// Grid owned by this instance, indexed [row][column], with sy rows of sx cells; a cell
        /// stays null until the search first steps onto it.
        /// </summary>
        private ReachedPosition[][] instancePositions;
        /// <summary>
        /// Bucket queue of pending search states, created in Init; its Add reads an element's cost
        /// through the static grid, so that grid must point at this instance's cells whenever
        /// elements are added.
        /// </summary>
        private Heap heap;

        /// <summary>
        /// The constructor does not report whether Init accepted the input; when it is rejected,
        /// the grid and queue are never allocated.
        /// </summary>
        public ApproximationOfPolylineWithRepeatedLines(Phx.Infrastructure.Graphics.FloatVector2d[] points, Phx.Infrastructure.Graphics.IntVector2d[] validLines, int maxNumLines)
        {
            Init(points, validLines, maxNumLines);
        }

        /// <summary>
        /// Tests the sign of the 2D cross product of the direction and the vector to the point;
        /// positive means counter-clockwise of the direction in a y-up frame. Example: direction
        /// (1,0) and point (0,1) give 1*1 - 0*0 = 1, so the point is left. A point exactly on the
        /// line gives 0 and counts as neither left nor right.
        /// </summary>
        private bool PointIsLeftOfLine(Phx.Infrastructure.Graphics.FloatVector2d pointToCheck, Phx.Infrastructure.Graphics.FloatVector2d pointOnLine, Phx.Infrastructure.Graphics.FloatVector2d directionOfLine) 
        {
            Phx.Infrastructure.Graphics.FloatVector2d vecToPoint = new Phx.Infrastructure.Graphics.FloatVector2d(pointToCheck.X - pointOnLine.X, pointToCheck.Y - pointOnLine.Y);

            double crossProduct = -directionOfLine.Y * vecToPoint.X + directionOfLine.X * vecToPoint.Y;

            return (crossProduct > 0);
        }

        /// <summary>
        /// Same cross product with the sign reversed, true only for strict right-hand points.
        /// Example: direction (1,0) and point (0,-1) give 0*0 - 1*(-1) = 1.
        /// </summary>
        private bool PointIsRightOfLine(Phx.Infrastructure.Graphics.FloatVector2d pointToCheck, Phx.Infrastructure.Graphics.FloatVector2d pointOnLine, Phx.Infrastructure.Graphics.FloatVector2d directionOfLine)
        {
            Phx.Infrastructure.Graphics.FloatVector2d vecToPoint = new Phx.Infrastructure.Graphics.FloatVector2d(pointToCheck.X - pointOnLine.X, pointToCheck.Y - pointOnLine.Y);

            double crossProduct = directionOfLine.Y * vecToPoint.X - directionOfLine.X * vecToPoint.Y;

            return (crossProduct > 0);
        }

        /// <summary>
        /// Orthogonal projection: t = (d·v)/(d·d) scales the direction from pointOnLine. Example:
        /// line through (0,0) along (1,1) and point (2,0) give t = 2/2 = 1, so the projection is
        /// (1,1). The direction must be nonzero; callers pass border directions, which never are.
        /// </summary>
        private void ProjectPointToLine(Phx.Infrastructure.Graphics.FloatVector2d pointToProject, Phx.Infrastructure.Graphics.FloatVector2d pointOnLine, Phx.Infrastructure.Graphics.FloatVector2d directionOfLine, out Phx.Infrastructure.Graphics.FloatVector2d projectedPoint)
        {
            Phx.Infrastructure.Graphics.FloatVector2d vecToPoint = new Phx.Infrastructure.Graphics.FloatVector2d(pointToProject.X - pointOnLine.X, pointToProject.Y - pointOnLine.Y);

            float benumerator = directionOfLine.X * vecToPoint.X + directionOfLine.Y * vecToPoint.Y;
            float bedenominator = directionOfLine.X * directionOfLine.X + directionOfLine.Y * directionOfLine.Y;

            float projectedPointX = pointOnLine.X + benumerator / bedenominator * directionOfLine.X;
            float projectedPointY = pointOnLine.Y + benumerator / bedenominator * directionOfLine.Y;

            projectedPoint = new Phx.Infrastructure.Graphics.FloatVector2d(projectedPointX, projectedPointY);
        }

        /// <summary>
        /// Finds the two vectors that bound the cone the allowed vectors span. The right border is
        /// the vector with X &gt; 0 and the smallest Y/X, the one closest to the x axis. The left
        /// border is the vector with Y &gt; 0 and the smallest X/Y, the one closest to the y axis.
        /// The zero component in each start value marks it as unset, so the first qualifying vector
        /// always replaces it. If no vector qualifies, the start value stays. Example: (1,0),
        /// (1,1), (1,2) give right (1,0) and left (1,2).
        /// </summary>
        private void FindLeftAndRightBorders(out Phx.Infrastructure.Graphics.FloatVector2d leftBorderDirection, out Phx.Infrastructure.Graphics.FloatVector2d rightBorderDirection)
        {
            leftBorderDirection = new Phx.Infrastructure.Graphics.FloatVector2d(1, 0);
            rightBorderDirection = new Phx.Infrastructure.Graphics.FloatVector2d(0, 1);

            foreach (Phx.Infrastructure.Graphics.IntVector2d lineDirection in validLines)
            {
                if (lineDirection.X > 0)
                {
                    double m = (double)lineDirection.Y / (double)lineDirection.X;
                    if ((rightBorderDirection.X == 0) || (rightBorderDirection.Y / rightBorderDirection.X > m))
                    {
                        rightBorderDirection.X = lineDirection.X;
                        rightBorderDirection.Y = lineDirection.Y;
                    }
                }

                if (lineDirection.Y > 0)
                {
                    double m = (double)lineDirection.X / (double)lineDirection.Y;
                    if ((leftBorderDirection.Y == 0) || (leftBorderDirection.X / leftBorderDirection.Y > m))
                    {
                        leftBorderDirection.X = lineDirection.X;
                        leftBorderDirection.Y = lineDirection.Y;
                    }
                }
            }

        }

        // Points cannot be left of (0,0)-(0,1) or right of (0,0)-(1, 0) for this algorithm, so there are corrected according to lineDirections, as leftBorderDirection (1, 0) and rightBorderDirection (0, 1)
        // Points need to be sorted ascending by y coordinates
        internal void CorrectInputData(ref List<Phx.Infrastructure.Graphics.FloatVector2d> pointsToCheck)
        {
            // Here the cone's apex is the origin, where the normalised path starts.
            FindLeftAndRightBorders(out Phx.Infrastructure.Graphics.FloatVector2d leftBorderDirection, out Phx.Infrastructure.Graphics.FloatVector2d rightBorderDirection);
            
            Phx.Infrastructure.Graphics.FloatVector2d pointOnBothLines = new Phx.Infrastructure.Graphics.FloatVector2d(0, 0);

            // If the end point lies outside the cone from the origin, it is projected onto the
            // border it crosses and the allowed set shrinks to that single border vector, which
            // points straight along the line the end point now lies on. The int casts are exact
            // because a border is either a copy of an integer vector or one of the (1,0)/(0,1)
            // start values.
            Phx.Infrastructure.Graphics.FloatVector2d pointOnRightMostLine = pointsToCheck[pointsToCheck.Count - 1];
            if (PointIsLeftOfLine(pointOnRightMostLine, pointOnBothLines, leftBorderDirection))
            {
                ProjectPointToLine(pointOnRightMostLine, pointOnBothLines, leftBorderDirection, out pointOnRightMostLine);


                validLines = new Phx.Infrastructure.Graphics.IntVector2d[1];
                validLines[0] = new Phx.Infrastructure.Graphics.IntVector2d((int)leftBorderDirection.X, (int)leftBorderDirection.Y);

                numValidLines = 1;
            }
            // This test runs on the possibly already projected point, so a point corrected against
            // the left border is still checked against the right one.
            if (PointIsRightOfLine(pointOnRightMostLine, pointOnBothLines, rightBorderDirection))
            {
                ProjectPointToLine(pointOnRightMostLine, pointOnBothLines, rightBorderDirection, out pointOnRightMostLine);

                validLines = new Phx.Infrastructure.Graphics.IntVector2d[1];
                validLines[0] = new Phx.Infrastructure.Graphics.IntVector2d((int)rightBorderDirection.X, (int)rightBorderDirection.Y);

                numValidLines = 1;
            }
            pointsToCheck[pointsToCheck.Count - 1] = pointOnRightMostLine;

            // Each pass takes a point from the front as apex of a forward cone and one from the
            // back as apex of a backward cone, and clamps interior points 1..Count-2 into each;
            // the first and last points are never moved here. With two points the inner loops are
            // empty.
            for (int i = 0; i < pointsToCheck.Count / 2; i++)
            {
                // correct points, that are left and right of a line, that is drawn with the bounding-box lines

                // only need to correct points in direction from top left to right bottom (i < pointsToCheck.Count - 1 because the last point has already been corrected). 

                pointOnBothLines = pointsToCheck[i];
                for (int j = 1; j < pointsToCheck.Count - 1; j++)
                {
                    Phx.Infrastructure.Graphics.FloatVector2d pointToCheck = pointsToCheck[j];
                    if (PointIsLeftOfLine(pointToCheck, pointOnBothLines, leftBorderDirection))
                    {
                        ProjectPointToLine(pointToCheck, pointOnBothLines, leftBorderDirection, out pointToCheck);
                    }
                    if (PointIsRightOfLine(pointToCheck, pointOnBothLines, rightBorderDirection))
                    {
                        ProjectPointToLine(pointToCheck, pointOnBothLines, rightBorderDirection, out pointToCheck);
                    }
                    pointsToCheck[j] = pointToCheck;
                }

                // The backward cone is the forward cone turned half a turn about the later point,
                // which is why left and right borders swap roles in the two tests below.
                pointOnBothLines = pointsToCheck[pointsToCheck.Count - 1 - i];
                for (int j = 1; j < pointsToCheck.Count - 1; j++)
                {
                    Phx.Infrastructure.Graphics.FloatVector2d pointToCheck = pointsToCheck[j];
                    if (PointIsLeftOfLine(pointToCheck, pointOnBothLines, rightBorderDirection))
                    {
                        ProjectPointToLine(pointToCheck, pointOnBothLines, rightBorderDirection, out pointToCheck);
                    }
                    if (PointIsRightOfLine(pointToCheck, pointOnBothLines, leftBorderDirection))
                    {
                        ProjectPointToLine(pointToCheck, pointOnBothLines, leftBorderDirection, out pointToCheck);
                    }
                    pointsToCheck[j] = pointToCheck;
                }
            }
        }

        /// <summary>
        /// Needs the normalised points in order along the path. Also sets destX, destY, sx and sy,
        /// which Init uses to size the grid.
        /// </summary>
        internal void CalculateXAndYPositions(out float[] xPositions, out float[] yPositions) 
        {
            double maxX = 0;
            double maxY = 0;

            for (int i = 0; i < points.Length; i++)
            {
                maxX = Math.Max(maxX, points[i].X);
                maxY = Math.Max(maxY, points[i].Y);
            }

            int maxLineX;
            int maxLineY;
            FindMaxLine(out maxLineX, out maxLineY);

            // Truncation picks the destination cell; an end point at (10.7, 4.2) gives destination
            // (10, 4).
            this.destX = (int)maxX;
            this.destY = (int)maxY;

            // get a good estimation on the size of the array:
            // Go as far as necessary in both arrays.
            // Still reach all optimal approximation points by adding a few additional array-entries
            this.sx = destX + maxLineX / 2 + 1;
            this.sy = destY + maxLineY / 2 + 1;

            // Rows index xPositions and columns index yPositions, so their lengths are swapped.
            // Example: destX 10 and largest vector x component 3 give sx = 10 + 1 + 1 = 12.
            xPositions = new float[sy];
            yPositions = new float[sx];


            for (int y = 0; y < xPositions.Length; y++)
            {
                bool found = false;

                // Every segment whose y range contains the row is evaluated and the last match
                // wins; this decides the value where two segments share an endpoint row.
                for (int i = 0; i < points.Length - 1; i++)
                {
                    if (y >= points[i].Y && y <= points[i + 1].Y)
                    {
                        double m = points[i + 1].X - points[i].X;
                        double n = points[i + 1].Y - points[i].Y;

                        double x1 = points[i].X;
                        double y1 = points[i].Y;

                        found = true;

                        if (Math.Abs(n) > 0.0001)
                        {
                            // Linear interpolation along the segment; for segment (0,0)-(4,8) at
                            // row 2: x = 0 + 2 * 4 / 8 = 1.
                            xPositions[y] = (float)x1 + (y - (float)y1) * (float)m / (float)n;
                        }
                        else // Line is not increasing - equal values: filled point height
                        {
                            // A segment whose height is under 0.0001 has no single x for its row,
                            // so its start x is used.
                            xPositions[y] = (float)x1;
                        }
                    }
                }

                // if the starting point has a too low y-value, if must be filled with the last x-position, because there is no other x-position to that point.
                if (!found)
                {
                    // These are rows between the polyline's top and sy, which exist because sy
                    // exceeds destY.
                    xPositions[y] = destX;
                }
            }

            // Same tabulation transposed: for each integer column, the polyline's y. A segment
            // narrower than 0.0001 gives its start y, and columns past the polyline get destY.
            for (int x = 0; x < yPositions.Length; x++)
            {
                bool found = false;

                for (int i = 0; i < points.Length - 1; i++)
                {
                    if (x >= points[i].X && x <= points[i + 1].X)
                    {
                        double m = points[i + 1].X - points[i].X;
                        double n = points[i + 1].Y - points[i].Y;

                        double x1 = points[i].X;
                        double y1 = points[i].Y;

                        found = true;

                        if (Math.Abs(m) > 0.0001)
                        {
                            yPositions[x] = (float)y1 + (x - (float)x1) * (float)n / (float)m;
                        }
                        else // Line is not increasing - equal values: filled point height
                        {
                            yPositions[x] = (float)y1;
                        }
                    }
                }

                // if the starting point has a too low y-value, if must be filled with the last x-position, because there is no other x-position to that point.
                if (!found)
                {
                    yPositions[x] = destY;
                }
            }

        }

        /// <summary>
        /// Takes the largest x and the largest y component separately, so they may come from
        /// different vectors. Init only calls this once at least one vector exists.
        /// </summary>
        private void FindMaxLine(out int maxX, out int maxY)
        {
            maxX = int.MinValue;
            maxY = int.MinValue;

            foreach (Phx.Infrastructure.Graphics.IntVector2d line in validLines)
            {
                maxX = Math.Max(maxX, line.X);
                maxY = Math.Max(maxY, line.Y);
            }
        }

        /// <summary>
        /// The caller's arrays are kept as passed in and only read. points and validLines hold the
        /// normalised working copies.
        /// </summary>
        private Phx.Infrastructure.Graphics.FloatVector2d[] inputPoints;
        private Phx.Infrastructure.Graphics.FloatVector2d[] points;

        private Phx.Infrastructure.Graphics.IntVector2d[] inputValidLines;
        private Phx.Infrastructure.Graphics.IntVector2d[] validLines;
        /// <summary>
        /// Count of working vectors; it is reset to 1 when CorrectInputData narrows the set to a
        /// single border vector.
        /// </summary>
        private int numValidLines;

        /// <summary>
        /// Upper bound on runs. It sizes the first dimension of every cell's cost table, and a
        /// state is kept only when its zero-based run index is below it.
        /// </summary>
        private int maxNumLines;
        
        /// <summary>
        /// Returns false for null arrays, fewer than two points, no nonzero vector, or a first
        /// point equal to the last after reordering. On success, points and validLines are ready
        /// for CalculateXAndYPositions.
        /// </summary>
        private bool CopyAndFlipInputData()
        {
            if (inputPoints == null || inputValidLines == null)
            {
                return false;
            }

            if (inputPoints.Length < 2 || inputValidLines.Length == 0)
            {
                return false;
            }

            // Counting first lets the filtered array be sized exactly. The absolute values below
            // turn a vector and its negation into the same step.
            numValidLines = 0;
            for (int i = 0; i < inputValidLines.Length; i++)
            {
                if (inputValidLines[i].X != 0 || inputValidLines[i].Y != 0)
                {
                    numValidLines++;
                }
            }

            if (numValidLines == 0)
            {
                return false;
            }

            validLines = new Phx.Infrastructure.Graphics.IntVector2d[numValidLines];
            int l = 0;
            for (int i = 0; i < inputValidLines.Length; i++)
            {
                if (inputValidLines[i].X != 0 || inputValidLines[i].Y != 0)
                {
                    validLines[l] = new Phx.Infrastructure.Graphics.IntVector2d(Math.Abs(inputValidLines[i].X), Math.Abs(inputValidLines[i].Y));
                    l++;
                }
            }
            float x0 = inputPoints[0].X;
            float y0 = inputPoints[0].Y;
            float x1 = inputPoints[inputPoints.Length - 1].X;
            float y1 = inputPoints[inputPoints.Length - 1].Y;
            // The flags are judged on the input's original order. yFlip/yNeg are set when the
            // polyline ends below its start, and xNeg when it ends left of its start. GetResult
            // reapplies xNeg and yNeg to the result.
            if (y1 - y0 < 0)
            {
                yFlip = true;
                yNeg = true;
            }
            if (x1 - x0 < 0)
            {
                xNeg = true;
            }

            // remove all redundant points (where x and y are the same as its upper or lower neighbour points) from pointsList
            List<Phx.Infrastructure.Graphics.FloatVector2d> pointsList = new List<Phx.Infrastructure.Graphics.FloatVector2d>();
            Phx.Infrastructure.Graphics.FloatVector2d p;
            for (int i = 0; i < inputPoints.Length; i++)
            {
                p = inputPoints[i];

                // add points invertz: the later on calculated points along the line must be specified from bottom-left (0, 0) to right-bottom (destX, destY)
                if (yFlip)
                {
                    // Inserting at the front reverses the list, so it runs from the original last
                    // point and ends higher than it starts.
                    pointsList.Insert(0, p);
                }
                else
                {
                    pointsList.Add(p);
                }
            }

            // After a reversal the x direction must be judged again on the new order, so xFlip is
            // decided here, separately from xNeg. Example: (0,0)→(5,-10) reverses to start (5,-10)
            // and end (0,0); x1 - x0 = -5, so xFlip is set while xNeg stays false.
            x0 = pointsList[0].X;
            y0 = pointsList[0].Y;
            x1 = pointsList[pointsList.Count - 1].X;
            y1 = pointsList[pointsList.Count - 1].Y;
            if (x1 - x0 < 0)
            {
                xFlip = true;
            }
            if (x0 == x1 && y0 == y1)
            {
                return false;
            }

            // shift all points, so that the first point is at (0, 0) and all alongside x and y are 0 or positive
            // flip point alongside the x-axis, if the flip-bool has been set before
            for (int i = 0; i < pointsList.Count; i++)
            {
                // Continuing the example: the end (0,0) becomes (-(0-5), 0-(-10)) = (5,10), and
                // the start becomes (0,0).
                if (xFlip)
                {
                    pointsList[i] = new Phx.Infrastructure.Graphics.FloatVector2d(-(pointsList[i].X - x0), pointsList[i].Y - y0);
                }
                else
                {
                    pointsList[i] = new Phx.Infrastructure.Graphics.FloatVector2d(pointsList[i].X - x0, pointsList[i].Y - y0);
                }
            }

            // remove points, that have already been added. Else the heap sorts them wrong because cost would have increased
            for (int i = 1; i < pointsList.Count - 1; )
            {
                // A point further left or lower than its predecessor, or further right or higher
                // than its successor, is dropped, keeping both coordinates non-decreasing against
                // the neighbours. The row and column tables and the cone clamping depend on this
                // order.
                if (pointsList[i].X < pointsList[i - 1].X || pointsList[i].Y < pointsList[i - 1].Y || pointsList[i].X > pointsList[i + 1].X || pointsList[i].Y > pointsList[i + 1].Y)
                {
                    pointsList.RemoveAt(i);
                    continue;
                }

                // remove points, that are the same as the last. If the second point of a point is repeated, this can be fixed at the CalculateXAndYPositions
                if (pointsList[i].X == pointsList[i - 1].X && pointsList[i].Y == pointsList[i - 1].Y)
                {
                    pointsList.RemoveAt(i);
                    continue;
                }
                if (pointsList[i].X == pointsList[i + 1].X && pointsList[i].Y == pointsList[i + 1].Y)
                {
                    pointsList.RemoveAt(i);
                    continue;
                }
                i++;
            }


            // After points have been removed
            CorrectInputData(ref pointsList);


            points = pointsList.ToArray();

            numValidLines = validLines.Length;

            return true;
        }


        /// <summary>
        /// The order matters: normalisation must succeed first, the tables set sx and sy, and the
        /// grid is sized from those.
        /// </summary>
        private bool Init(Phx.Infrastructure.Graphics.FloatVector2d[] points, Phx.Infrastructure.Graphics.IntVector2d[] validLines, int maxNumLines)
        {
            this.inputPoints = points;
            this.inputValidLines = validLines;
            this.maxNumLines = maxNumLines;

            if (!CopyAndFlipInputData())
            {
                return false;
            }

            CalculateXAndYPositions(out this.lineXatRow, out this.lineYatCol);

            // The static slot and the instance field receive the same new grid; rows are
            // allocated, but every cell starts null.
            positions = instancePositions = new ReachedPosition[sy][];
            heap = new Heap();

            for (ushort y = 0; y < sy; y++)
            {
                positions[y] = new ReachedPosition[sx];
            }

            // Only the start cell gets a table here. Its [0,0] entry holds cost 0 for the start
            // state. No later state shares that entry, because every step has nonnegative
            // components and is nonzero, so nothing returns to (0,0).
            positions[0][0] = new ReachedPosition(this.maxNumLines, numValidLines);
            positions[0][0].approximationErrors[0, 0] = 0;

            HeapElement h = new HeapElement();
            h.row = 0;
            h.col = 0;
            // With the short.MinValue marker, Cost reads entry [0,0]. A numLines of -1 makes the
            // first step run index 0, since any real line index differs from the marker.
            h.lastLine = short.MinValue;
            h.numLines = -1;

            positions[0][0].heapElements[0, 0] = h;
            heap.Add(h);

            return true;
        }


        private int sx, sy;


        private int destX, destY;

        private float[] lineXatRow;
        private float[] lineYatCol;

        /// <summary>
        /// Pops states in order of non-decreasing cost. A step's cost is the larger of the path
        /// cost and the new cell's error, so it never falls below the popped cost, which lets the
        /// bucket queue move only forward. Stops at the first popped state on (destX, destY) or
        /// when the queue empties. Returns the number of in-bounds step candidates examined.
        /// </summary>
        public long Run()
        {
            long numOperations = 0;

            // Re-points the static slot so Cost, called inside heap.Add, reads this instance's
            // tables.
            positions = instancePositions;
            // These locals shadow the fields with the grid's actual dimensions.
            int sy = positions.Length;
            int sx = positions[0].Length;
            HeapElement h = heap.RemoveSmallest();
            while (h != null)
            {
                ushort y = h.row;
                ushort x = h.col;
                short lastLine = h.lastLine;
                short numLines = h.numLines;

                // The element is recycled at once; its fields were copied to locals above.
                heap.Free(h);
                h = null;

                if (y == destY && x == destX)
                {
                    break;
                }

                ReachedPosition actualPosition = positions[y][x];
                ushort actualCost;
                // Clearing the state's heapElements slot marks it as no longer queued, so a later
                // improvement queues a fresh element instead of re-keying a recycled one.
                if (lastLine == short.MinValue)
                {
                    actualPosition.heapElements[0, 0] = null;
                    actualCost = actualPosition.approximationErrors[0, 0];
                }
                else
                {
                    actualPosition.heapElements[numLines, lastLine] = null;
                    actualCost = actualPosition.approximationErrors[numLines, lastLine];
                }

                for (short lineIndex = 0; lineIndex < numValidLines; lineIndex++) {

                    Phx.Infrastructure.Graphics.IntVector2d lineVec = validLines[lineIndex];
                    // Vector components are nonnegative, so coordinates only grow and only the
                    // upper bounds need checking.
                    ushort newY = (ushort)(y + lineVec.Y);
                    if (newY >= sy)
                    {
                        continue;
                    }
                    ushort newX = (ushort)(x + lineVec.X);
                    if (newX < 0 || newX >= sx)
                    {
                        continue;
                    }
                    
                    // The cell's error is whichever is smaller: the horizontal distance to the
                    // polyline at its row or the vertical distance at its column. Example: cell
                    // (3,2) with lineXatRow[2] = 2.5 and lineYatCol[3] = 1.0 gives min(0.5, 1.0) =
                    // 0.5.
                    float bestX = lineXatRow[newY];
                    float bestY = lineYatCol[newX];
                    float bestErrorX = Math.Abs(newX - bestX);
                    float bestErrorY = Math.Abs(newY - bestY);
                    
                    float approximationError;
                    if (bestErrorX < bestErrorY)
                    {
                        approximationError = bestErrorX;
                    }
                    else
                    {
                        approximationError = bestErrorY;
                    }
                    if (approximationError < 0)
                    {
                        approximationError = -approximationError;
                    }
                    // Scaled by 16 and truncated to a bucket index, so 0.5 becomes 8 and 0.3
                    // becomes 4; errors below 1/16 cost 0.
                    ushort cost = (ushort)(approximationError * 16);

                    // Cells are allocated the first time a step lands on them, with every state
                    // marked unreached.
                    ReachedPosition nextPosition = positions[newY][newX];
                    if (nextPosition == null)
                    {
                        nextPosition = positions[newY][newX] = new ReachedPosition(maxNumLines, numValidLines);
                    }

                    // Repeating the last vector continues the current run; switching vectors
                    // starts a new one. newNumLines is the zero-based run index, so it must stay
                    // below maxNumLines.
                    short newNumLines = numLines;
                    if (lineIndex != lastLine)
                    {
                        newNumLines++;
                    }

                    if (newNumLines < maxNumLines)
                    {
                        ushort actualCostAtNextPos = nextPosition.approximationErrors[newNumLines, lineIndex];
                        // Minimax: a path costs the worst single-cell error on it, not a sum.
                        ushort newCost = Math.Max(actualCost, cost);

                        // Only a strictly lower cost updates a state, so equal-cost alternatives
                        // do not requeue it.
                        if (actualCostAtNextPos > newCost)
                        {
                            nextPosition.approximationErrors[newNumLines, lineIndex] = newCost;

                            if (nextPosition.heapElements[newNumLines, lineIndex] == null)
                            {
                                // The new cost was written above before Add, because Add reads the
                                // bucket from the table.
                                h = heap.Reserve();
                                nextPosition.heapElements[newNumLines, lineIndex] = h;
                                h.row = newY;
                                h.col = newX;
                                h.lastLine = lineIndex;
                                h.numLines = newNumLines;
                                heap.Add(h);
                            }
                            else
                            {
                                // The state is still queued under its old, higher bucket; removing
                                // and re-adding moves it to the bucket for the new cost.
                                h = nextPosition.heapElements[newNumLines, lineIndex];
                                heap.Remove(h);
                                heap.Add(h);
                            }
                        }
                    }

                    numOperations++;
                }

                h = heap.RemoveSmallest();
            }

            return numOperations;
        }


        /// <summary>
        /// One run of the result: line is the step vector with the input's signs restored, and
        /// repeatCount is how often it repeats. GetResult sets originalIndex to -1 only on the last
        /// run; other entries keep 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RepeatedIntVector2d
        {
            public Phx.Infrastructure.Graphics.IntVector2d line;
            public int repeatCount;
            public int originalIndex;
        }

        /// <summary>
        /// Returns false with res null and approximationError 65535 when no cell near the
        /// destination was reached. Otherwise approximationError is the chosen state's cost in
        /// Run's units, 16 per grid unit, so 8 means half a cell.
        /// </summary>
        public bool GetResult(out RepeatedIntVector2d[] res, out float approximationError)
        {
            res = null;
            approximationError = 65535;
            positions = instancePositions;

            ushort bestX;
            ushort bestY;
            ushort bestLineIndex;
            ushort bestLineCount;

            if (!FindNearestReachablePosition(out bestX, out bestY, out bestLineIndex, out bestLineCount))
            {
                return false;
            }

            // get number of line segments and prepare arrays
            // Backtrace and count number of equal lines

            ushort x = bestY;
            // From here on x holds the row and y the column, matching positions[row][col]; newY
            // and newX below follow the same swap.
            ushort y = bestX;
            ushort nextLine = bestLineIndex;
            // lineCount is the zero-based run index. res fills from the back, because the walk
            // starts at the end.
            int lineCount = bestLineCount - 1;

            ushort cost = positions[bestY][bestX].approximationErrors[bestLineCount - 1, bestLineIndex];
            approximationError = cost;



            Phx.Infrastructure.Graphics.IntVector2d vec = validLines[nextLine];

            res = new RepeatedIntVector2d[bestLineCount];

            res[lineCount].line = vec;
            res[lineCount].repeatCount = 0;
            res[lineCount].originalIndex = -1;

            // Each iteration steps back one vector and counts it in the current run. If the
            // previous cell's cost for the same run index and vector is not above the current
            // cost, the step stays in that run. Otherwise the run began at this cell, and the
            // earlier run gets the vector at index lineCount-1 with the lowest cost not above the
            // current one; ties go to the highest vector index.
            while (x != 0 || y != 0)
            {
                int newY = x - vec.Y;
                int newX = y - vec.X;
                res[lineCount].repeatCount++;

                // Reaching the origin ends the walk without looking up the start cell.
                if (newY == 0 && newX == 0) {
                    break;
                }

                // find next line

                ReachedPosition nextPosition = positions[newY][newX];
                ushort costNext = nextPosition.approximationErrors[lineCount, nextLine];
                if (costNext > cost)
                {
                    lineCount--;
                    costNext = cost;
                    for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                    {
                        if (nextPosition.approximationErrors[lineCount, lineIndex] <= costNext)
                        {
                            costNext = nextPosition.approximationErrors[lineCount, lineIndex];
                            nextLine = lineIndex;
                        }
                    }
                    vec = validLines[nextLine];
                    res[lineCount].line = vec;
                    res[lineCount].repeatCount = 0;
                }

                x = (ushort)newY;
                y = (ushort)newX;
                cost = costNext;
            }

            // Example: for input (0,0)→(5,-10), yNeg is set, so a found vector (1,2) is returned
            // as (1,-2).
            if (xNeg)
            {
                for (int i = 0; i < res.Length; i++)
                {
                    res[i].line.X = -res[i].line.X;
                }
            }

            if (yNeg)
            {
                for (int i = 0; i < res.Length; i++)
                {
                    res[i].line.Y = -res[i].line.Y;
                }
            }

            return true;

        }


        /// <summary>
        /// Searches square rings of radius i = 0, 1, 2… around (destX, destY). Each side is scanned
        /// from its low end to the grid edge, so cells beyond the ring are seen too; the distance
        /// test discards those that are farther. In a closer cell, any reached entry is taken. At
        /// equal distance, only a strictly lower cost replaces the choice. Example: a reached
        /// destination is found on ring 0 with distance 0, and the loop stops at i = 1.
        /// </summary>
        internal bool FindNearestReachablePosition(out ushort bestX, out ushort bestY, out ushort bestLineIndex, out ushort bestLineCount)
        {
            bestX = 65535;
            bestY = 65535;
            bestLineIndex = 65535;
            bestLineCount = 65535;
            double bestLineDist = (double)float.MaxValue;
            // 65535 equals the unreached marker, so the lower-cost test alone never selects an
            // unreached entry.
            ushort bestCost = 65535;

            for (int i = 0; i <= Math.Max(destX, destY); i++)
            {
                // Every cell on ring i is at least i away, so once i reaches the best distance no
                // closer cell remains.
                if (i >= bestLineDist)
                {
                    break;
                }


                int xmin = destX - i;
                int ymin = destY - i;
                int xmax = destX + i;
                int ymax = destY + i;

                if (xmin >= 0)
                {
                    for (int y = Math.Max(ymin, 0); y < sy; y++)
                    {
                        ReachedPosition position = positions[y][xmin];
                        if (position != null)
                        {
                            double dist = Math.Sqrt((y - destY) * (y - destY) + (xmin - destX) * (xmin - destX));
                            if (dist > bestLineDist)
                            {
                                continue;
                            }

                            for (int k = maxNumLines - 1; k >= 0; k--)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (position.approximationErrors[k, lineIndex] < bestCost || (dist < bestLineDist && position.approximationErrors[k, lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = position.approximationErrors[k, lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestLineCount = (ushort)k;
                                        bestX = (ushort)xmin;
                                        bestY = (ushort)y;
                                        bestLineDist = dist;
                                    }
                                }
                            }
                        }
                    }
                }

                if (xmax < sx)
                {
                    for (int y = Math.Max(ymin, 0); y < sy; y++)
                    {
                        ReachedPosition position = positions[y][xmax];
                        if (position != null)
                        {
                            double dist = Math.Sqrt((y - destY) * (y - destY) + (xmax - destX) * (xmax - destX));
                            if (dist > bestLineDist)
                            {
                                continue;
                            }

                            for (int k = maxNumLines - 1; k >= 0; k--)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (position.approximationErrors[k, lineIndex] < bestCost || (dist < bestLineDist && position.approximationErrors[k, lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = position.approximationErrors[k, lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestLineCount = (ushort)k;
                                        bestX = (ushort)xmax;
                                        bestY = (ushort)y;
                                        bestLineDist = dist;
                                    }
                                }
                            }
                        }
                    }
                }

                if (ymin >= 0)
                {
                    for (int x = Math.Max(xmin, 0); x < sx; x++)
                    {
                        ReachedPosition position = positions[ymin][x];
                        if (position != null)
                        {
                            double dist = Math.Sqrt((x - destX) * (x - destX) + (ymin - destY) * (ymin - destY));
                            if (dist > bestLineDist)
                            {
                                continue;
                            }


                            for (int k = maxNumLines - 1; k >= 0; k--)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (position.approximationErrors[k, lineIndex] < bestCost || (dist < bestLineDist && position.approximationErrors[k, lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = position.approximationErrors[k, lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestLineCount = (ushort)k;
                                        bestX = (ushort)x;
                                        bestY = (ushort)ymin;
                                        bestLineDist = dist;
                                    }
                                }
                            }
                        }
                    }
                }

                if (ymax < sy)
                {
                    for (int x = Math.Max(xmin, 0); x < sx; x++)
                    {
                        ReachedPosition position = positions[ymax][x];
                        if (position != null)
                        {
                            double dist = Math.Sqrt((x - destX) * (x - destX) + (ymax - destY) * (ymax - destY));
                            if (dist > bestLineDist)
                            {
                                continue;
                            }


                            for (int k = maxNumLines - 1; k >= 0; k--)
                            {
                                for (ushort lineIndex = 0; lineIndex < numValidLines; lineIndex++)
                                {
                                    if (position.approximationErrors[k, lineIndex] < bestCost || (dist < bestLineDist && position.approximationErrors[k, lineIndex] != ushort.MaxValue))
                                    {
                                        bestCost = position.approximationErrors[k, lineIndex];
                                        bestLineIndex = lineIndex;
                                        bestLineCount = (ushort)k;
                                        bestX = (ushort)x;
                                        bestY = (ushort)ymax;
                                        bestLineDist = dist;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Turns the zero-based run index into a run count, which GetResult uses to size res.
            bestLineCount++;

            // The distance stays at float.MaxValue only if no reached entry was found.
            return bestLineDist < (double)float.MaxValue;

        }



        /// <summary>
        /// Per-cell tables indexed [run index, last vector]. ushort.MaxValue in approximationErrors
        /// means the state is unreached, and a null in heapElements means the state is not queued.
        /// </summary>
        private class ReachedPosition
        {
            internal ReachedPosition(int maxNumLines, int numLineSegments)
            {
                this.approximationErrors = new ushort[maxNumLines, numLineSegments];
                this.heapElements = new HeapElement[maxNumLines, numLineSegments];
                for (int i = 0; i < approximationErrors.GetLength(0); i++)
                {
                    for (int j = 0; j < approximationErrors.GetLength(1); j++)
                    {
                        approximationErrors[i, j] = ushort.MaxValue;
                    }
                }
            }

            internal ushort[,] approximationErrors;
            internal HeapElement[,] heapElements;
        }

        /// <summary>
        /// One search state (row, column, last vector, run index) plus links in a circular doubly
        /// linked list. The same type also serves as the sentinel of every bucket and of the free
        /// list.
        /// </summary>
        private class HeapElement
        {
            internal ushort row;
            internal ushort col;
            internal short lastLine;
            internal short numLines;
            internal HeapElement next;
            internal HeapElement prev;

            /// <summary>
            /// Read from the static grid rather than stored, so it always reflects the current
            /// table. The queue only moves an element when Remove and Add are called after a
            /// change.
            /// </summary>
            internal ushort Cost
            {
                get
                {
                    if (lastLine == short.MinValue)
                    {
                        return positions[row][col].approximationErrors[0, 0];
                    }
                    return positions[row][col].approximationErrors[numLines, lastLine];
                }
            }



            /// <summary>
            /// Joins the neighbours to each other, but leaves this element's own links pointing at
            /// them.
            /// </summary>
            internal HeapElement RemoveFromList()
            {
                next.prev = this.prev;
                prev.next = this.next;
                return this;
            }

            /// <summary>
            /// Links this element directly after element. On a self-linked sentinel, this forms a
            /// two-element ring.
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
        /// A bucket queue: one self-linked sentinel list per possible ushort cost, 65536 in all,
        /// plus a free list of recycled elements. activeElement is the lowest bucket that may be
        /// non-empty and only moves up. This holds because Run never adds a cost below the one it
        /// last removed.
        /// </summary>
        private class Heap
        {
            private HeapElement freeList;
            private HeapElement[] elements;
            private int activeElement;

            internal Heap()
            {
                freeList = new HeapElement();
                freeList.row = ushort.MaxValue;
                freeList.col = ushort.MaxValue;
                freeList.lastLine = short.MinValue;
                freeList.numLines = short.MinValue;
                freeList.next = freeList;
                freeList.prev = freeList;
                elements = new HeapElement[ushort.MaxValue + 1];
                for (int i = 0; i < elements.Length; i++)
                {
                    elements[i] = new HeapElement();
                    elements[i].row = ushort.MaxValue;
                    elements[i].col = ushort.MaxValue;
                    elements[i].lastLine = short.MinValue;
                    elements[i].numLines = short.MinValue;
                    elements[i].next = elements[i];
                    elements[i].prev = elements[i];
                }
                activeElement = 0;
            }

            internal void Add(HeapElement elem)
            {
                // Elements go in right after the bucket's sentinel, so within one cost the newest
                // is removed first.
                ushort index = elem.Cost;
                elem.InsertAfter(elements[index]);
            }

            /// <summary>
            /// Skips empty buckets upward from activeElement. Returns null once bucket 65535 is
            /// empty too, and activeElement then stays there.
            /// </summary>
            internal HeapElement RemoveSmallest()
            {
                HeapElement result = elements[activeElement];
                while (result.next == result)
                {
                    if (activeElement == ushort.MaxValue)
                    {
                        return null;
                    }
                    activeElement++;
                    result = elements[activeElement];
                }
                return result.next.RemoveFromList();
            }

            internal void Remove(HeapElement he)
            {
                he.RemoveFromList();
            }

            /// <summary>
            /// The caller sets every field of the element it gets back.
            /// </summary>
            internal HeapElement Reserve()
            {
                if (freeList.next != freeList)
                {
                    return freeList.next.RemoveFromList();
                }
                return new HeapElement();
            }

            /// <summary>
            /// An element taken by RemoveSmallest still links to its former neighbours. Run calls
            /// Free right after the removal, so the RemoveFromList here rewrites those neighbours
            /// with the links they already hold.
            /// </summary>
            internal void Free(HeapElement elem)
            {
                elem.RemoveFromList();
                elem.InsertAfter(freeList);
            }
        }

        /// <summary>
        /// xFlip and yFlip steer normalisation in CopyAndFlipInputData; xNeg and yNeg restore the
        /// result's signs in GetResult.
        /// </summary>
        private bool xFlip = false;
        private bool yFlip = false;
        private bool xNeg = false;
        private bool yNeg = false;

    }
}
