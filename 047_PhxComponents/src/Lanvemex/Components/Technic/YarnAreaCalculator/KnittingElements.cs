/*
 * Groups spans into rows: a KnittingRow is a list of KnittingSpan objects, and each span pairs a
 * numbered LinkedYarnSegmentSpan with four vertices and two edges of a GenericDirectedGraph, plus
 * an untyped slot for extra data.
 */
using Phx.Infrastructure.Datastructures;
using System;
using System.Collections.Generic;
using Phx.Infrastructure;

namespace Phx.Components.Technic.YarnAreaCalculator
{
    public class KnittingRow
    {
        public IList<KnittingSpan> Spans;
        public KnittingRow()
        {
            // Spans starts as an empty list, so callers can add spans without a null check.
            Spans = new List<KnittingSpan>();
        }
    }

    public class KnittingSpan
    {
        internal LinkedYarnSegmentSpan Span;
        internal int Number;

        /// <summary>
        /// The constructor sets none of these four vertices or two edges, so they stay null until
        /// code outside this class assigns them.
        /// </summary>
        internal GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Vertex vLeftDown;
        internal GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Vertex vLeftUp;
        internal GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Vertex vRightDown;
        internal GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Vertex vRightUp;
        internal GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Edge eLeftToRight;
        internal GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Edge eRightToLeft;

        // temporary storage slot for application-specific data (like areas or visualization stuff)
        internal Object tempData;


        internal KnittingSpan(int spanNumber, LinkedYarnSegmentSpan span)
        {
            Number = spanNumber;
            Span = span;
        }

        public override string ToString()
        {
            // For example, row 3 with LeftColTimes2 4 and RightColTimes2 10 gives "3:4-10".
            return Span.RowNumber.ToString() + ":" + Span.LeftColTimes2.ToString() + "-" + Span.RightColTimes2.ToString();
        }
    }




}
