/*
 * Fills a closed polygon by scan-line conversion. It turns the vertex list into horizontal pixel
 * runs keyed by row and records the extents of what was filled. CalculateFilledPointsWithSpans
 * sorts vertex indices by Y, then X, through PositionComparer, then walks every row from the
 * smallest to the largest Y. On each row it opens edges with InsertEdge and closes them with
 * DeleteEdge as it reaches their vertices. The active edges are sorted by X with CompareEdgesByX
 * and paired left to right into runs, and each paired edge's X is advanced by its slope for the
 * next row.
 */
using Phx.Components.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.Drawing
{
    public class PolygonHelper
    {
        /// <summary>
        /// MostBottom ends as the smallest row written and MostTop as the largest, so rows grow
        /// toward MostTop.
        /// </summary>
        public int MostBottom { get; set; }

        public int MostLeft { get; set; }

        public int MostRight { get; set; }

        public int MostTop { get; set; }

        /// <summary>
        /// The vertices are read in list order as a closed ring, with the last joined back to the
        /// first. pixels is passed by ref, so a null argument is replaced by a new dictionary that
        /// the caller gets back; rows already present are merged through SpanRenderer.InsertInSpan
        /// rather than overwritten.
        /// </summary>
        internal void CalculateFilledPointsWithSpans(List<Position<int>> curvePoints, ref Dictionary<int, List<PhxSpan<int>>> pixels)
        {     
            if (pixels == null)
            {
                pixels = new Dictionary<int, List<PhxSpan<int>>>();
            }

            // These are sentinels: if the polygon is empty or no run is written, the four bounds
            // stay at int.MaxValue and int.MinValue, with left greater than right.
            MostLeft = int.MaxValue;
            MostRight = int.MinValue;
            MostBottom = int.MaxValue;
            MostTop = int.MinValue;

            //empty polygon
            if (curvePoints.Count == 0)
            {
                return;
            }

            var minY = int.MaxValue;
            var maxY = int.MinValue;
            var minX = int.MaxValue;
            var maxX = int.MinValue;

            #region Sort polygon from top to bottom

            var numberOfCurvePoints = curvePoints.Count;
            var localCurvePoints = new Position<int>[numberOfCurvePoints];
            var indexOfLocalCurvePoints = new int[numberOfCurvePoints];

            for (var i = 0; i < curvePoints.Count; i++)
            {
                indexOfLocalCurvePoints[i] = i;

                localCurvePoints[i] = curvePoints[i];
                minY = Math.Min(minY, curvePoints[i].Y);
                maxY = Math.Max(maxY, curvePoints[i].Y);
                minX = Math.Min(minX, curvePoints[i].X);
                maxX = Math.Max(maxX, curvePoints[i].X);
            }

            var positionComparer = new PositionComparer();
            // Only the clone serves as sort keys, while indexOfLocalCurvePoints is permuted
            // alongside it. localCurvePoints keeps ring order, so neighbor lookups by index stay
            // valid, and the sorted order is read through the index array. For points
            // (3,5),(1,2),(4,2) the indices become 1,2,0.
            Array.Sort((Position<int>[])localCurvePoints.Clone(), indexOfLocalCurvePoints, positionComparer);

            #endregion

            //active edge list (aktive Kanten list)
            var activeEdges = new List<Edge>();
            // This mirrors activeEdges.Count; InsertEdge and DeleteEdge always change both
            // together.
            var activeEdgesCounter = 0;
            // It persists across rows, so each vertex is handled once, on the row equal to its Y.
            var indexOfStartingPoint = 0;

            //scan polygon from top to bottom
            for (var scanningLine = minY; scanningLine <= maxY; scanningLine++)
            {
                //search for active edges at current polygon height in list of curve points
                for (; indexOfStartingPoint < numberOfCurvePoints && localCurvePoints[indexOfLocalCurvePoints[indexOfStartingPoint]].Y <= scanningLine ; indexOfStartingPoint++)
                {
                    // An edge is named by the index of its first vertex in ring order. The edge
                    // ending at this vertex is therefore named by the previous index, and the edge
                    // leaving it by this index.
                    var curvePointIndex = indexOfLocalCurvePoints[indexOfStartingPoint];
                    //find culminated curve points and curve points running forward in mathematical positive sense
                    var indexOfCurvePointBefore =  curvePointIndex > 0 ? curvePointIndex - 1 : numberOfCurvePoints - 1;
                    // A neighbor whose Y is not below this row means the edge has ended or is
                    // horizontal. DeleteEdge ignores an index it cannot find, so a horizontal edge
                    // is simply never drawn. A neighbor further down opens the edge.
                    if (localCurvePoints[indexOfCurvePointBefore].Y <= scanningLine - 0)
                    {
                        //it is a culminated point (Kulminationspunkt), delete edge
                        DeleteEdge(indexOfCurvePointBefore, ref activeEdges, ref activeEdgesCounter);
                    }
                    else if (localCurvePoints[indexOfCurvePointBefore].Y > scanningLine + 0)
                    {
                        //add new edge
                        InsertEdge(indexOfCurvePointBefore, scanningLine, ref activeEdges, ref localCurvePoints, numberOfCurvePoints, ref activeEdgesCounter);
                    }

                    //find culminated curve points and curve points running backwards in mathematical positive sense
                    var indexOfCurvePointAfter = curvePointIndex < (numberOfCurvePoints - 1) ? curvePointIndex + 1 : 0;
                    if (localCurvePoints[indexOfCurvePointAfter].Y <= (scanningLine - 0))
                    {
                        //it is a culminated point (Kulminationspunkt), delete edge
                        DeleteEdge(curvePointIndex, ref activeEdges, ref activeEdgesCounter);
                    }
                    else if (localCurvePoints[indexOfCurvePointAfter].Y > scanningLine + 0)
                    {
                        //add new edge
                        InsertEdge(curvePointIndex, scanningLine, ref activeEdges, ref localCurvePoints, numberOfCurvePoints, ref activeEdgesCounter);
                    }
                }

                //sort all edges in list from left to right
                activeEdges.Sort(CompareEdgesByX);

                //draw spans
                for (var indexOfActiveEdges = 0; indexOfActiveEdges + 1 < activeEdges.Count; indexOfActiveEdges += 2)
                {
                    // Take the triangle (0,0),(4,0),(2,4). On row 0 its edges sit at X 0 and 4
                    // with Dx 0.5 and -0.5, giving run 0..4. On row 3 they sit at 1.5 and 2.5, and
                    // Math.Round sends halves to even, so both become 2 and the run is 2..2.
                    var startPoint = (int)Math.Round(activeEdges[indexOfActiveEdges].X);
                    // Rounded X values are kept inside the polygon's bounding box, so runs are
                    // clamped to minX..maxX.
                    if (startPoint < minX)
                    {
                        startPoint = minX;
                    }

                    var endPoint = (int)Math.Round(activeEdges[indexOfActiveEdges + 1].X);
                    if (endPoint > maxX)
                    {
                        endPoint = maxX;
                    }

                    // Pairs that cross or invert after clamping are skipped. The second PhxSpan
                    // argument is the inclusive width, so 3..7 is passed as 3 and 5.
                    if (startPoint <= endPoint)
                    {
                        if (pixels.TryGetValue(scanningLine, out var span))
                        {
                            SpanRenderer.InsertInSpan(span, new PhxSpan<int>(startPoint, endPoint - startPoint + 1));
                        }
                        else
                        {
                            pixels.Add(scanningLine, new List<PhxSpan<int>>() { new PhxSpan<int>(startPoint, endPoint - startPoint + 1) });
                        }

                        // The bounds grow only from runs actually written.
                        MostLeft = startPoint < MostLeft ? startPoint : MostLeft;
                        MostRight = endPoint > MostRight ? endPoint : MostRight;
                        MostBottom = scanningLine < MostBottom ? scanningLine : MostBottom;
                        MostTop = scanningLine > MostTop ? scanningLine : MostTop;
                    }

                    //increment by step
                    var currentEdge = activeEdges[indexOfActiveEdges];
                    // Edge is a struct, so the list indexer returns a copy; without writing it
                    // back the step would be lost.
                    currentEdge.X += currentEdge.Dx;
                    activeEdges[indexOfActiveEdges] = currentEdge;

                    var nextEdge = activeEdges[indexOfActiveEdges + 1];
                    nextEdge.X += nextEdge.Dx;
                    activeEdges[indexOfActiveEdges + 1] = nextEdge;
                }
            }
        }

        /// <summary>
        /// List.Sort is not stable, so edges with equal X may come in either order, which leaves
        /// that row's runs the same.
        /// </summary>
        private static int CompareEdgesByX(Edge e1, Edge e2)
        {
            if (e1.X < e2.X)
            {
                return -1;
            }
            else if (e1.X > e2.X)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// This is a linear search by edge name; an index that is not present returns without
        /// changing anything.
        /// </summary>
        private static void DeleteEdge(int index, ref List<Edge> activeEdges, ref int activeEdgesCounter)
        {
            //search edge in active edge list which contains given edge boundary
            var indexOfActiveEdges = 0;
            for (; indexOfActiveEdges < activeEdgesCounter; indexOfActiveEdges++)
            {
                if (activeEdges[indexOfActiveEdges].Index == index)
                {
                    break;
                }
            }

            //not delete, if index not found
            if (indexOfActiveEdges >= activeEdgesCounter)
            {
                return;
            }

            activeEdgesCounter -= 1;
            activeEdges.RemoveAt(indexOfActiveEdges);
        }

        /// <summary>
        /// Each instance is one active edge. X is its crossing on the current row, Dx the X change
        /// per row, and Index the first vertex in ring order.
        /// </summary>
        private struct Edge
        {
            public double X;
            public double Dx;
            public int Index;
        }

        /// <summary>
        /// It builds the edge from vertex index to the next vertex in ring order, oriented so that
        /// pp0 has the smaller Y. Callers insert only edges whose other end lies below the row, so
        /// the current vertex is pp0 and X starts at pp0.X.
        /// </summary>
        private static void InsertEdge(int index, int scanningLine, ref List<Edge> activeEdges, ref Position<int>[] localCurvePoints, int numberOfCurvePoints, ref int activeEdgesCounter)
        {
            var indexBehind = (index < (numberOfCurvePoints - 1)) ? index + 1 : 0;

            Position<int> pp0;
            Position<int> pp1;

            if (localCurvePoints[index].Y < localCurvePoints[indexBehind].Y)
            {
                pp0 = localCurvePoints[index];
                pp1 = localCurvePoints[indexBehind];
            }
            else
            {
                pp0 = localCurvePoints[indexBehind];
                pp1 = localCurvePoints[index];
            }

            var currentEdge = new Edge();
            // Dx keeps the fractional slope. An edge from (0,0) to (5,2) gets Dx = 2.5, and X
            // lands on 5 at the bottom.
            currentEdge.Dx = (pp1.Y - pp0.Y == 0) ? 0 : (double)(pp1.X - pp0.X) / (pp1.Y - pp0.Y);
            currentEdge.X = currentEdge.Dx * (scanningLine - pp0.Y) + pp0.X;
            currentEdge.Index = index;

            activeEdgesCounter += 1;

            activeEdges.Add(currentEdge);
        }
    }

    /// <summary>
    /// This is the non-generic comparer that the Array.Sort overload with keys, items and IComparer
    /// takes. It orders by Y, then X, so vertices sharing a row are handled left to right.
    /// </summary>
    internal class PositionComparer : IComparer
    {
        public int Compare(object o1, object o2)
        {
            var p1 = (Position<int>)o1;
            var p2 = (Position<int>)o2;

            if (p1.Y < p2.Y)
            {
                return -1;
            }
            else if (p1.Y > p2.Y)
            {
                return 1;
            }
            else
            {
                if (p1.X < p2.X)
                {
                    return -1;
                }
                else if (p1.X > p2.X)
                {
                    return 1;
                }

                return 0;
            }
        }
    }
}
