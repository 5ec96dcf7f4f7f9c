using Phx.Infrastructure.Datastructures;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Text;

namespace Phx.Components.Technic.YarnAreaCalculator
{
    /// <summary>
    /// Holds one color's flow network together with the solver copies built from it. An instance
    /// goes through graph building, solving, chain condensing and cost finding in sequence, since
    /// later steps rely on vertices, edge infos and span fields set by earlier ones.
    /// </summary>
    public class KnittingResolutionGraph
	{
		/// <summary>
		/// Global switch read by all four connect-up cost formulas. When it is true, the vertical
		/// part of the cost uses the difference of RowNumber; otherwise it uses the difference of
		/// RecolorRowIndex. Being static, it affects every instance at once.
		/// </summary>
		public static bool useOldVersion = false;

        /// <summary>
        /// The working network. Every vertex and edge created by CreateVertex and CreateEdge lives
        /// here, and both solver builders copy from it.
        /// </summary>
        private DirectedGraph g;

		/// <summary>
		/// Closes the generic graph over this class's vertex and edge payload types, so that the
		/// constructor can allocate it with fixed maximum sizes.
		/// </summary>
		public class DirectedGraph : GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>
		{
			public DirectedGraph(int naxNumEdges, int maxNumVertices) : base(naxNumEdges, maxNumVertices) { }
		}

        /// <summary>
        /// Flat edge array handed to the native solver. Position k here is the ForwardEdgeIndex
        /// stored in the matching EdgeInfo, and flowValuesCPP uses the same indexing.
        /// </summary>
        public Phx.Components.Native.NativeAlgorithms.MinCostFlow.Edge[] edgesCpp;

        /// <summary>
        /// Knit-in and knit-out costs are a fixed part plus a per-unit part times the distance
        /// between a span side and the row border, taken from LeftColTimes2 or RightColTimes2 and
        /// the border values passed in. Example: a span side at 40 and a left border at 0 give 2000
        /// + 2 * 40 = 2080.
        /// </summary>
        private const long CostPerStichKnitInLeft = 2;
        private const long FixedCostForKnitInLeft = 2000;

        private const long CostPerStichKnitOutLeft = 2;
        private const long FixedCostForKnitOutLeft = 2000;

        private const long CostPerStichKnitInRight = 2;
        private const long FixedCostForKnitInRight = 2000;

        private const long CostPerStichKnitOutRight = 2;
        private const long FixedCostForKnitOutRight = 2000;
        /// <summary>
        /// Added only to the knit-in edge that reaches the far side of the span: the right side for
        /// a left knit-in, the left side for a right knit-in.
        /// </summary>
        private const long ExtraCostPerStichKnitInOverOwnField = 0;
        private const long CostToConnectOverSeperationRight = 0;
        /// <summary>
        /// Penalty added to connect-up edges that touch a span flagged PreferKnittingToTheLeft, or
        /// that follow a normal link down to a lower row. The four connect-up branches below differ
        /// in which of these cases they apply.
        /// </summary>
        private const long CostToDiscurageConnecttionFromInsideToNextRegion = 1000;
        /// <summary>
        /// Connect-up cost terms are CosterPerRowConnectUp times the horizontal distance of the
        /// joined sides, CostPerUncoolnesFactorConnectUp times the square of the link's uncoolness
        /// factor, and CostPerStichConnectUp times the row distance. For a horizontal distance of
        /// 8, uncoolness 2 and a row distance of 1, that is 24 + 2000 + 3 = 2027.
        /// </summary>
        private const long CostPerStichConnectUp = 3;
        private const long CostPerUncoolnesFactorConnectUp = 500;
        private const long CosterPerRowConnectUp = 3;
        /// <summary>
        /// Extra charge on connect-up edges from a left exit to a right entry, or from a right exit
        /// to a left entry. It applies when neither span is YCA and neither span's combined
        /// carriage direction is the one excluded for that edge (toTheLeft and toTheRight
        /// respectively).
        /// </summary>
        private const long CostConnectUpSameKnittingDirection = 100;

        /// <summary>
        /// Cost of the left parking chain edges. Together with the literal zero used on the right
        /// side, moving a parked carrier to a later row or to the terminal costs nothing.
        /// </summary>
        private const long ParkingLeftConnectUpCost = 0;
        private const long ParkingRightConnectUpCost = 0;

        /// <summary>
        /// Same-row connections cost this times the distance between the joined sides. For example,
        /// sides at 10 and 30 give 2 * 20 = 40.
        /// </summary>
        private const long CostPerStichConnectInRow = 2;
        private const long FixedCostForConnectInRow = 0;

        /// <summary>
        /// Capacity given to all non-knitting edges. Knitting edges get 1 or 2 instead, so a span
        /// can be crossed only as often as its directions allow.
        /// </summary>
        private const int NormalEdgeCapacity = 1000;
        /// <summary>
        /// Cost of the edges from the source to the left and right start vertices, paid per unit of
        /// flow, so once per carrier path. Colors whose table type is MultiSystemColor pay
        /// CostPerMultisystemYarnCarrier instead.
        /// </summary>
        private const int CostPerYarnCarrier = 100000;
        private const int CostPerMultisystemYarnCarrier = 100;
        /// <summary>
        /// Cost of each knitting edge. A path that starts a carrier (100000), knits in and out
        /// (about 2000 each) and crosses a single span still totals about -9896000, so paths
        /// through knitting edges are strongly favoured over any positive cost they pick up.
        /// </summary>
        private const int CostOfKnittingEdge = -10000000;

        /// <summary>
        /// Squares its argument for the connect-up uncoolness term, so 3 gives 9 and larger factors
        /// are penalised quadratically.
        /// </summary>
        public int CostFactor(int rowDist)
        {
            return rowDist * rowDist;
        }

        /// <summary>
        /// The resolution whose rows, spans, borders and color drive every vertex and cost created
        /// here.
        /// </summary>
        KnittingResolution res;
        /// <summary>
        /// Managed solver copy built by BuidIncrementGraphCSharp. When it is non-null,
        /// CostToReachNode reads distances from it and FindCosts updates it.
        /// </summary>
        SimpleGraph incrementGraphCSharp;
        /// <summary>
        /// Native solver built by BuidIncrementGraphCPP. FreeGraphCPP releases it and sets it to
        /// null, after which FindCosts skips the native updates.
        /// </summary>
        Phx.Components.Native.NativeAlgorithms.MinCostFlow incrementGraphCPP;
        /// <summary>
        /// Flow per native edge index, copied from the native solver after solving. EdgeFlow falls
        /// back to it for edges without a managed ForwardEdge.
        /// </summary>
        int[] flowValuesCPP;

        /// <summary>
        /// Fixed end points of the network. The source feeds the left and right start vertices, and
        /// the parking chains end in the left and right target vertices, which feed the terminal.
        /// </summary>
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex sourceVertex;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex targetVertex;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex leftSourceVertex;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex rightSourceVertex;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex leftTargetVertex;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex rightTargeteVertex;

        /// <summary>
        /// Start and end edges are kept so that BuidIncrementGraphCSharp can mark the matching
        /// solver edges. The target entries stay null when that side has no parking vertex.
        /// </summary>
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge leftExitOfSource;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge rightExitOfSource;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge leftEntryOfTarget;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge rightEntryOfTarget;

        /// <summary>
        /// Parking vertices indexed by row and created lazily. Knit-out edges end in the vertex of
        /// the row where the carrier may re-enter, knit-in edges start at the vertex of the current
        /// row, and ConnectParkingVertices chains them toward higher rows and the target.
        /// </summary>
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfLeft;
        GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfRight;

        /// <summary>
        /// Per-row slots sized like the parking arrays. The knit-in builders set the entry for the
        /// span's row to zero.
        /// </summary>
        long[] costDirectLeft;
        long[] costDirectRight;

        /// <summary>
        /// Area candidates in order of first traversal. FindFlowChains rebuilds this list and
        /// BuildCondensedGraph removes entries as it merges them, so
        /// FindYarnAreasFromCondensedGraph sees one entry per area.
        /// </summary>
        System.Collections.Generic.LinkedList<KnittingEdge> condensedForwardEdges;

        /// <summary>
        /// Releases the native solver. If no managed graph was built, CostToReachNode and FindCosts
        /// then have no solver to read, so this must come after FindCosts in that case.
        /// </summary>
        public void FreeGraphCPP()
        {
            this.incrementGraphCPP.Free();
            this.incrementGraphCPP = null;
        }

        /// <summary>
        /// Vertex numbers of the source and terminal, recorded once the graph is finished.
        /// FindCosts uses targetIndex as the destination for knit-out costs.
        /// </summary>
        int sourceIndex = -1;
        int targetIndex = -1;

        /// <summary>
        /// Only stores the resolution and allocates an empty network with room for ten million
        /// vertices and ten million edges. Nothing is built until CreateGraphFromLinkedSpans runs.
        /// </summary>
        public KnittingResolutionGraph(KnittingResolution resIn)
		{
			this.res = resIn;
			// ich denke, mit den maximalen grössen müsste man auskommen.
			// wenn ein fehler auftrat mit zu wenig vertexen oder edgen, dann bekommt man schon
			// eine exception und das kann hier angepasst werden.
            g = new DirectedGraph(10000000, 10000000);
		}

        /// <summary>
        /// Builds the whole network for numRows rows of res. A first pass gives every span its
        /// knitting vertices and edges, so that the second pass can reference any span's entry and
        /// exit vertices whatever its row. The second pass walks each span's left and right links
        /// and adds connect, knit-out and knit-in edges, using knit-in from parking only where an
        /// earlier knit-out has created parking at or below the row. Parking chains and the source
        /// and target indices are completed at the end.
        /// </summary>
        public void CreateGraphFromLinkedSpans(int numRows)
		{
            int numRowsC = numRows;
            // This extra slot, plus the further +1 in the sizes below, lets the parking arrays
            // hold rows 0 through numRows + 1.
            int minSpanFieldForCalculationsC = 1;
            int maxPartNumber = res.GetMaxPartNumber();
            // With more than one part, each span takes its borders from the part arrays indexed by
            // PartNumber, so PartNumber must not exceed maxPartNumber.
            bool multipart = maxPartNumber > 1;
            int[] partRowBordersLeft = new int[maxPartNumber+1];
            int[] partRowBordersRight = new int[maxPartNumber+1];

            sourceVertex = CreateVertex(new NodeInfo("Source"));
            targetVertex = CreateVertex(new NodeInfo("Terminal"));
            parkingFdfLeft = new GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[numRowsC + minSpanFieldForCalculationsC + 1];
            parkingFdfRight = new GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[numRowsC + minSpanFieldForCalculationsC + 1];
            costDirectLeft = new long[numRowsC + minSpanFieldForCalculationsC + 1];
            costDirectRight = new long[numRowsC + minSpanFieldForCalculationsC + 1];

            leftSourceVertex = CreateVertex(new NodeInfo("Left Source"));
            rightSourceVertex = CreateVertex(new NodeInfo("Right Source"));
            // Start cost per carrier: a normal color pays 100000 per unit of flow leaving the
            // source, a MultiSystemColor only 100.
            int startColorCost = CostPerYarnCarrier;
            if (((Phx.Components.Data.Key16)res.Color).GetTableColorType() == TableColorTypes.MultiSystemColor)
            {
                startColorCost = CostPerMultisystemYarnCarrier;
            }
            // Both start edges leave the same source at equal cost, so the solver chooses a side
            // only through the knit-in costs behind them.
            leftExitOfSource = CreateEdge(sourceVertex, leftSourceVertex, new EdgeInfo(startColorCost, NormalEdgeCapacity, "Left Source", null, null, KnittingResolutionGraph.EdgeAction.StartLeft));
            rightExitOfSource = CreateEdge(sourceVertex, rightSourceVertex, new EdgeInfo(startColorCost, NormalEdgeCapacity, "Right Source", null, null, KnittingResolutionGraph.EdgeAction.StartRight));

            // create spanDescriptorNodes for knitting in middle of row and along the rows at the edges
            for (int i = 0; i < numRows; ++i)
            {
                // First pass. Knitting vertices for all spans must exist before any link edge is
                // made, because links point to spans in other rows.
                foreach (KnittingSpan span in res.GetRow(i).Spans)
                {
                    CreateNodesAndEdgesForSpan(span, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge eKnitLeft, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge eKnitRight);
                    // Stored on the per-color span data so that FindYarnAreasFromCondensedGraph
                    // and FindCosts can find a span's knitting edges from the span alone.
                    span.Span.GetDataForColor(res.Color).EdgeKnittingToTheLeft = eKnitLeft;
                    span.Span.GetDataForColor(res.Color).EdgeKnittingToTheRight = eKnitRight;
                }
            }

            // Smallest row that has received a knit-out parking vertex so far on each side;
            // int.MaxValue means none yet. Rows are processed in ascending order and a knit-out
            // always targets a later row, so a knit-in at row i is fed from parking only when this
            // value is at most i.
            int minKnitInLeft = int.MaxValue;
            int minKnitInRight = int.MaxValue;
            for (int i = 0; i < numRowsC; ++i)
            {
                // hier muss das res geholt werden, weil es im debug modus manchmal so aussieht, als ob spans vorhanden wären, wenn die
                // optimierung die row schon auf 0 reduziert hat und dann kommt folgen. call zu einem fehler
                KnittingRow row = res.GetRow(i);
                int spans = row.Spans.Count;
                int leftBorder = 0;
                int rightBorder = 0;
                // Borders are fetched per row, either as one pair for the whole row or as one pair
                // per part.
                if (multipart)
                {
                    res.GetRowbordersMultipart(i, partRowBordersLeft, partRowBordersRight);
                }
                else
                {
                    res.GetRowborders(i, out leftBorder, out rightBorder);
                }
                for (int j = 0; j < spans; ++j)
                {
                    KnittingSpan s = row.Spans[j];
                    LinkedYarnSegmentSpan span = s.Span;
                    int lB, rB;
                    if (multipart)
                    {
                        int partNumber = s.Span.PartNumber;
                        lB = partRowBordersLeft[partNumber];
                        rB = partRowBordersRight[partNumber];
                    }
                    else
                    {
                        lB = leftBorder;
                        rB = rightBorder;
                    }
                    // Validity flags are cleared here and set again by FindFlowChains for the
                    // spans the flow passes. FindYarnAreasFromCondensedGraph then checks them.
                    span.yarnAreaCalculationParameters.forwardKnittingValid = false;
                    span.yarnAreaCalculationParameters.reverseKnittingValid = false;
                    LinkedYarnSegmentSpan.PerColorData spanDataForThisColor = span.GetDataForColor(res.Color); 
                    // Links attached to the span's left side. Outgoing edges leave vLeftUp, and
                    // knit-in edges enter vLeftDown.
                    foreach (SpanLink link in spanDataForThisColor.leftLinks)
                    {

                        LinkedYarnSegmentSpan nextSpan = link.next;
                        string lName = link.typ.Name();
                        SpanLinkType type = link.typ;
                        switch (type)
                        {
                            // All four left-target link types get the same kind of edge, ending at
                            // the next span's vLeftDown. Only the cost extras below look at the
                            // concrete type.
                            case SpanLinkType.connectNextLeftNormal:
                            case SpanLinkType.connectNextLeftInsideConnectionModule:
                            case SpanLinkType.connectNextLeftEnteringConnectionModule:
                            case SpanLinkType.connectNextLeftLeavingConnectionModule:

                                // verbinde oben links mit unten links
                                KnittingSpan nSpan = nextSpan.yarnAreaCalculationParameters.s;
                                // Same-row links become ConnectToTheRight edges, costed only by
                                // horizontal distance.
                                if (nextSpan.RowNumber == span.RowNumber)
                                {
                                    // verbindung in gleicher zeile
                                    long cost = CostPerStichConnectInRow * Math.Abs(span.LeftColTimes2 - nextSpan.LeftColTimes2);
                                    // Example: this span's left side at 12 and the next span's
                                    // left side at 20 give 2 * 8 = 16.
                                    link.Edge = CreateEdge(s.vLeftUp, nSpan.vLeftDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromLeft." + s.Number.ToString() + "." + nSpan.Number.ToString(), s, nSpan, KnittingResolutionGraph.EdgeAction.ConnectToTheRight));
                                }
                                else
                                {
                                    // Connect-up cost from left side to left side. With a
                                    // horizontal distance of 6, uncoolness 1 and a row distance of
                                    // 2, it is 18 + 500 + 6 = 524 before the extras below.
                                    long cost = CosterPerRowConnectUp * Math.Abs(nextSpan.LeftColTimes2 - span.LeftColTimes2);
                                    int costFactorV0 = CostFactor(link.uncoolnessFactor);
                                    cost += CostPerUncoolnesFactorConnectUp * Math.Abs(costFactorV0);
                                    // useOldVersion chooses the row measure, and it appears the
                                    // same way in all four connect-up cases.
                                    if (useOldVersion)
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RowNumber - span.RowNumber);
                                    }
                                    else
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RecolorRowIndex - span.RecolorRowIndex);

                                    }

                                    // Going into a span flagged PreferKnittingToTheLeft, or
                                    // following a normal link down to a lower row, adds 1000. A
                                    // further 2000 is added when this span cannot connect to the
                                    // left border, so 524 becomes 1524 or 3524.
                                    if ((nextSpan.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0
                                        || (link.typ == SpanLinkType.connectNextLeftNormal && (nextSpan.RowNumber < span.RowNumber)))
                                    {
                                        cost += CostToDiscurageConnecttionFromInsideToNextRegion;
                                        if ((span.linkedSpanFlags & LinkedSpanFlags.canConnectToLeftBorder) == 0)
                                        {
                                            cost += FixedCostForKnitInLeft;
                                        }
                                    }

                                    // Edge from this span's left exit to the next span's left
                                    // entry. It is tagged with both spans so that chain walking
                                    // can see its endpoints.
                                    link.Edge = CreateEdge(s.vLeftUp, nSpan.vLeftDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromLeft." + s.Number.ToString() + "." + nSpan.Number.ToString(), s, nSpan, KnittingResolutionGraph.EdgeAction.ConnectUpLeftToLeft));
                                }
                                break;
                            // Right-target links end at the next span's vRightDown, so the next
                            // span is entered from its right side.
                            case SpanLinkType.connectNextRightNormal:

                            case SpanLinkType.connectNextRightInsideConnectionModule:
                            case SpanLinkType.connectNextRightEnteringConnectionModule:
                            case SpanLinkType.connectNextRightLeavingConnectionModule:

                                // verbinde oben links mit unten rechts

                                KnittingSpan nSpan2 = nextSpan.yarnAreaCalculationParameters.s;
                                if (nextSpan.RowNumber == span.RowNumber)
                                {
                                    // verbindung in gleicher zeile
                                    long cost = CostPerStichConnectInRow * Math.Abs(span.LeftColTimes2 - nextSpan.RightColTimes2);
                                    // Same-row example: a left side at 40 and the next span's
                                    // right side at 10 give 2 * 30 = 60.
                                    link.Edge = CreateEdge(s.vLeftUp, nSpan2.vRightDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromLeft." + s.Number.ToString() + "." + nSpan2.Number.ToString(), s, nSpan2, KnittingResolutionGraph.EdgeAction.ConnectToTheRight));
                                }
                                else
                                {
                                    // Same connect-up base cost as the left-to-left case, measured
                                    // from this span's left side to the next span's right side.
                                    long cost = CosterPerRowConnectUp * Math.Abs(nextSpan.RightColTimes2 - span.LeftColTimes2);
                                    int costFactorV0 = CostFactor(link.uncoolnessFactor);
                                    cost += CostPerUncoolnesFactorConnectUp * Math.Abs(costFactorV0);
                                    if (useOldVersion)
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RowNumber - span.RowNumber);
                                    }
                                    else
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RecolorRowIndex - span.RecolorRowIndex);
                                    }

                                   
                                    // Adds 100 when neither span is YCA and neither carriage
                                    // direction is toTheLeft.
                                    if (!span.originalSpan.IsYCA && !nextSpan.originalSpan.IsYCA && span.CombinedCarriageDirection!=CarriageDirectionForExpand.toTheLeft && nextSpan.CombinedCarriageDirection !=CarriageDirectionForExpand.toTheLeft)
                                    {
                                        // wenn beide auto spans sind, und beide func dir toLeft sind, führt das zu unnötigen langen verbindungen.
                                        cost += CostConnectUpSameKnittingDirection;
                                    }
                                       
                                   
                                    // Unlike the left-to-left case, no 1000 penalty is added here.
                                    // Only the 2000 knit-in cost applies, and only when the next
                                    // span prefers left (or a normal right link goes down a row)
                                    // and this span cannot connect to the left border.
                                    if (
                                        (
                                        (nextSpan.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0
                                        ||
                                        (link.typ == SpanLinkType.connectNextRightNormal && (nextSpan.RowNumber < span.RowNumber) )
                                        )
                                        && (span.linkedSpanFlags & LinkedSpanFlags.canConnectToLeftBorder) == 0)
                                    {
                                        cost += FixedCostForKnitInLeft;
                                    }

                                    link.Edge = CreateEdge(s.vLeftUp, nSpan2.vRightDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromLeft." + s.Number.ToString() + "." + nSpan2.Number.ToString(), s, nSpan2, KnittingResolutionGraph.EdgeAction.ConnectUpLeftToRight));
                                }
                                break;
                            // Knit-out into the left parking chain. The carrier parks at the row
                            // after this one, or after the last row of the span's connection
                            // module chain. Parking only feeds rows at or above itself, so
                            // knit-ins in earlier rows cannot pick this flow up.
                            case SpanLinkType.knitOutToTheLeft:
                                int finalRow0 = i + 1;
                                System.Collections.Generic.HashSet<ConnectionModuleInstance> connectionModuleInstancesForSpan0 = s.Span.connectionModuleParameters.conInstanceChain;

                                if (connectionModuleInstancesForSpan0 != null)
                                {
                                    // Example: in row 4, a chain whose last span is in row 7 gives
                                    // lastRow 7 and finalRow 8. If all chain spans are at row 5 or
                                    // below, lastRow stays 5 and finalRow is 6.
                                    int lastRow = finalRow0;
                                    foreach (ConnectionModuleInstance connectionModuleInstance in connectionModuleInstancesForSpan0)
                                    {
                                        lastRow = System.Math.Max(lastRow, connectionModuleInstance.LastSpan.RowNumber);
                                    }

                                    finalRow0 = lastRow + 1;
                                }

                                // verbindung ziel in mehrfarbiger section linksbündig machen
                                // wir machen ein hardcoding. weill alle zeilen jeweils einen span ab hier brauchen wird, und natürlich auch nur dann, wenn der span eine mehrfarb section starten oder ausgebildet werden soll.
                                if (s.Span.Color.IsMultiSystem)
                                {
                                    // For a multisystem span, the parking row moves further up
                                    // past each following row that has exactly one span, of the
                                    // same multisystem color but a different multisystem index.
                                    // The first row that fails any test, or the end of the
                                    // resolution, stops the search.
                                    while (finalRow0 < res.NumRows)
                                    {
                                        KnittingRow finalRowDescriptor = res.GetRow(finalRow0);
                                        if (finalRowDescriptor.Spans.Count != 1)
                                        {
                                            break;
                                        }
                                        KnittingSpan finalKnittingSpan = finalRowDescriptor.Spans[0];
                                        if (!finalKnittingSpan.Span.Color.IsMultiSystem)
                                        {
                                            break;
                                        }

                                        LinkedYarnSegmentSpan.PerColorData dataFinal = finalKnittingSpan.Span.GetDataForColor(res.Color);
                                        if (dataFinal == null || spanDataForThisColor.ExpandedColor.MultisystemColor != dataFinal.ExpandedColor.MultisystemColor || spanDataForThisColor.ExpandedColor.MultisystemIndex == dataFinal.ExpandedColor.MultisystemIndex)
                                        {
                                            break;
                                        }

                                        finalRow0++;
                                    }
                                }
                                // The parking vertex of the target row is created on first use and
                                // shared by all knit-outs that land on that row.
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfLeft0 = parkingFdfLeft;
                                if (parkingFdfLeft0[finalRow0] == null)
                                {
                                    parkingFdfLeft0[finalRow0] = CreateVertex(new NodeInfo(finalRow0.ToString() + "L"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex nL0 = parkingFdfLeft0[finalRow0];
                                // Recorded so that knit-ins in this row or later rows know that
                                // parking exists at or below their row.
                                minKnitInLeft = Math.Min(minKnitInLeft, finalRow0);
                                // The left-link loop passes true, so the knit-out leaves from the
                                // span's left exit, vLeftUp.
                                link.Edge = CreateKnitOutToTheLeft(lB, rB, s, nL0, true);
                                break;
                            // Mirror of the left knit-out, using the right parking array and the
                            // right border.
                            case SpanLinkType.knitOutToTheRight:
                                int finalRow1 = i + 1;
                                System.Collections.Generic.HashSet<ConnectionModuleInstance> connectionModuleInstancesForSpan1 = s.Span.connectionModuleParameters.conInstanceChain;

                                if (connectionModuleInstancesForSpan1 != null)
                                {
                                    int lastRow = finalRow1;
                                    foreach (ConnectionModuleInstance connectionModuleInstance in connectionModuleInstancesForSpan1)
                                    {
                                        lastRow = System.Math.Max(lastRow, connectionModuleInstance.LastSpan.RowNumber);
                                    }

                                    finalRow1 = lastRow + 1;
                                }

                                // verbindung ziel in mehrfarbiger section linksbündig machen

                                if (s.Span.Color.IsMultiSystem)
                                {
                                    while (finalRow1 < res.NumRows)
                                    {
                                        KnittingRow finalRowDescriptor = res.GetRow(finalRow1);
                                        if (finalRowDescriptor.Spans.Count != 1)
                                        {
                                            break;
                                        }
                                        KnittingSpan finalKnittingSpan = finalRowDescriptor.Spans[0];
                                        if (!finalKnittingSpan.Span.Color.IsMultiSystem)
                                        {
                                            break;
                                        }

                                        LinkedYarnSegmentSpan.PerColorData dataFinal = finalKnittingSpan.Span.GetDataForColor(res.Color);
                                        if (dataFinal == null || spanDataForThisColor.ExpandedColor.MultisystemColor != dataFinal.ExpandedColor.MultisystemColor || spanDataForThisColor.ExpandedColor.MultisystemIndex == dataFinal.ExpandedColor.MultisystemIndex)
                                        {
                                            break;
                                        }

                                        finalRow1++;
                                    }
                                }
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfRight0 = parkingFdfRight;
                                if (parkingFdfRight0[finalRow1] == null)
                                {
                                    parkingFdfRight0[finalRow1] = CreateVertex(new NodeInfo(finalRow1.ToString() + "R"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex nR0 = parkingFdfRight0[finalRow1];
                                minKnitInRight = Math.Min(minKnitInRight, finalRow1);
                                link.Edge = CreateKnitOutToTheRight(lB, rB, s, nR0, true);
                                break;
                            // Knit-in from the left. A parking vertex at row i is created only if
                            // some knit-out targets row i or below. Otherwise only the direct edge
                            // from the left start vertex is made, and pL1 may stay null, which is
                            // fine because the parking edge is then skipped.
                            case SpanLinkType.knitInFromTheLeft:
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfLeft1 = parkingFdfLeft;
                                if (parkingFdfLeft1[i] == null && minKnitInLeft <= i)
                                {
                                    parkingFdfLeft1[i] = CreateVertex(new NodeInfo(i.ToString() + "L"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex pL1 = parkingFdfLeft1[i];
                                // Both new edges are stored on the link: the parking edge in
                                // link.Edge (null when not created) and the direct edge in
                                // link.directKnitInEdge.
                                CreateKnitInFromTheLeft(lB, rB, s, pL1, true, minKnitInLeft <= i, out link.Edge, out link.directKnitInEdge);
                                break;
                            // Mirror of the left knit-in, using the right parking array and the
                            // right start vertex.
                            case SpanLinkType.knitInFromTheRight:
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfRight1 = parkingFdfRight;
                                if (parkingFdfRight1[i] == null && minKnitInRight <= i)
                                {
                                    parkingFdfRight1[i] = CreateVertex(new NodeInfo(i.ToString() + "R"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex pR1 = parkingFdfRight1[i];
                                CreateKnitInFromTheRight(lB, rB, s, pR1, true, minKnitInRight <= i, out link.Edge, out link.directKnitInEdge);
                                break;
                        }
                    }

                    // Links attached to the span's right side. Outgoing edges leave vRightUp and
                    // knit-in edges enter vRightDown; the cases otherwise mirror the left loop.
                    foreach (SpanLink link in span.GetDataForColor(res.Color).rightLinks)
                    {
                        LinkedYarnSegmentSpan nextSpan = link.next;
                        string lName = link.typ.Name();
                        SpanLinkType type = link.typ;
                        switch (type)
                        {
                            case SpanLinkType.connectNextLeftNormal:
                            case SpanLinkType.connectNextLeftInsideConnectionModule:
                            case SpanLinkType.connectNextLeftEnteringConnectionModule:
                            case SpanLinkType.connectNextLeftLeavingConnectionModule:
                                // verbinde oben rechts mit unten links

                                KnittingSpan nSpan = nextSpan.yarnAreaCalculationParameters.s;
                                if (nextSpan.RowNumber == span.RowNumber)
                                {
                                    // verbindung in gleicher zeile
                                    long cost = CostPerStichConnectInRow * Math.Abs(span.RightColTimes2 - nextSpan.LeftColTimes2);
                                    // Example: this span's right side at 50 and the next span's
                                    // left side at 56 give 2 * 6 = 12.
                                    link.Edge = CreateEdge(s.vRightUp, nSpan.vLeftDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromRight." + s.Number.ToString() + "." + nSpan.Number.ToString(), s, nSpan, KnittingResolutionGraph.EdgeAction.ConnectToTheRight));
                                }
                                else
                                {
                                    // Same connect-up base cost, measured from this span's right
                                    // side to the next span's left side.
                                    long cost = CosterPerRowConnectUp * Math.Abs(nextSpan.LeftColTimes2 - span.RightColTimes2);
                                    int costFactorV0 = CostFactor(link.uncoolnessFactor);
                                    cost += CostPerUncoolnesFactorConnectUp * Math.Abs(costFactorV0);
                                    if (useOldVersion)
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RowNumber - span.RowNumber);
                                    }
                                    else
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RecolorRowIndex - span.RecolorRowIndex);
                                    }

                                    // Adds 100 when neither span is YCA and neither carriage
                                    // direction is toTheRight.
                                    if (!span.originalSpan.IsYCA && !nextSpan.originalSpan.IsYCA && span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && nextSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight)
                                    {
                                        // wenn beide auto spans sind, und beide func dir toLeft sind, führt das zu unnötigen langen verbindungen.
                                        cost += CostConnectUpSameKnittingDirection;
                                    }

                                    // Here both ends are penalised separately: 1000 if this span
                                    // prefers left, and another 1000 if the next span prefers left
                                    // or a normal left link goes down a row. The second case adds
                                    // a further 2000 when this span cannot connect to the right
                                    // border, so both flags without right-border permission add
                                    // 4000.
                                    bool currentSpanPrefersLeft = (span.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0;
                                    bool nextSpanPrefersLeft = (nextSpan.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0 || (link.typ == SpanLinkType.connectNextLeftNormal && nextSpan.RowNumber < span.RowNumber);
                                    if (currentSpanPrefersLeft)
                                    {
                                        cost += CostToDiscurageConnecttionFromInsideToNextRegion;
                                    }

                                    if (nextSpanPrefersLeft)
                                    {
                                        cost += CostToDiscurageConnecttionFromInsideToNextRegion;
                                        if ((span.linkedSpanFlags & LinkedSpanFlags.canConnectToRightBorder) == 0)
                                        {
                                            cost += FixedCostForKnitInLeft;
                                        }
                                    }

                                    // Edge from this span's right exit to the next span's left
                                    // entry.
                                    link.Edge = CreateEdge(s.vRightUp, nSpan.vLeftDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromRight." + s.Number.ToString() + "." + nSpan.Number.ToString(), s, nSpan, KnittingResolutionGraph.EdgeAction.ConnectUpRightToLeft));
                                }
                                break;
                            case SpanLinkType.connectNextRightNormal:
                            case SpanLinkType.connectNextRightInsideConnectionModule:
                            case SpanLinkType.connectNextRightEnteringConnectionModule:
                            case SpanLinkType.connectNextRightLeavingConnectionModule:
                                // verbinde oben rechts mit unten rechts

                                KnittingSpan nSpan2 = nextSpan.yarnAreaCalculationParameters.s;
                                if (nextSpan.RowNumber == span.RowNumber)
                                {
                                    // verbindung in gleicher zeile
                                    long cost = CostPerStichConnectInRow * Math.Abs(span.RightColTimes2 - nextSpan.RightColTimes2);
                                    link.Edge = CreateEdge(s.vRightUp, nSpan2.vRightDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromRight." + s.Number.ToString() + "." + nSpan2.Number.ToString(), s, nSpan2, KnittingResolutionGraph.EdgeAction.ConnectToTheRight));
                                }
                                else
                                {
                                    // Right-to-right base cost. This case gets no same-direction
                                    // charge of 100.
                                    long cost = CosterPerRowConnectUp * Math.Abs(nextSpan.RightColTimes2 - span.RightColTimes2);
                                    int costFactorV0 = CostFactor(link.uncoolnessFactor);
                                    if (useOldVersion)
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RowNumber - span.RowNumber);
                                    }
                                    else
                                    {
                                        cost += CostPerStichConnectUp * Math.Abs(nextSpan.RecolorRowIndex - span.RecolorRowIndex);
                                    }

                                    bool currentSpanPrefersLeft = (span.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0;
                                    bool nextSpanPrefersLeft = (nextSpan.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0 || (link.typ == SpanLinkType.connectNextRightNormal && nextSpan.RowNumber < span.RowNumber);
                                    // The uncoolness term is added here, after the row term,
                                    // giving the same sum as in the other cases.
                                    cost += CostPerUncoolnesFactorConnectUp * Math.Abs(costFactorV0);
                                    // Adds 1000 if this span prefers left. The next-span condition
                                    // adds only the 2000 knit-in cost, and only when this span
                                    // cannot connect to the right border.
                                    if (currentSpanPrefersLeft)
                                    {
                                        cost += CostToDiscurageConnecttionFromInsideToNextRegion;
                                    }

                                    if (nextSpanPrefersLeft && (span.linkedSpanFlags & LinkedSpanFlags.canConnectToRightBorder) == 0)
                                    {
                                        cost += FixedCostForKnitInLeft;
                                    }

                                    link.Edge = CreateEdge(s.vRightUp, nSpan2.vRightDown, new EdgeInfo(cost, NormalEdgeCapacity, lName + ".FromRight." + s.Number.ToString() + "." + nSpan2.Number.ToString(), s, nSpan2, KnittingResolutionGraph.EdgeAction.ConnectUpRightToRight));
                                }
                                break;
                            // Same parking-row search as in the left-link loop, except that
                            // connectLeft is false, so the knit-out leaves from vRightUp.
                            case SpanLinkType.knitOutToTheLeft:
                                int finalRow0 = i + 1;
                                System.Collections.Generic.HashSet<ConnectionModuleInstance> connectionModuleInstancesForSpan0 = s.Span.connectionModuleParameters.conInstanceChain;

                                if (connectionModuleInstancesForSpan0 != null)
                                {
                                    int lastRow = finalRow0;
                                    foreach (ConnectionModuleInstance connectionModuleInstance in connectionModuleInstancesForSpan0)
                                    {
                                        lastRow = System.Math.Max(lastRow, connectionModuleInstance.LastSpan.RowNumber);
                                    }

                                    finalRow0 = lastRow + 1;
                                }

                                // verbindung ziel in mehrfarbiger section linksbündig machen
                                // wir machen ein hardcoding. weill alle zeilen jeweils einen span ab hier brauchen wird, und natürlich auch nur dann, wenn der span eine mehrfarb section starten oder ausgebildet werden soll.
                                if (s.Span.Color.IsMultiSystem)
                                {
                                    while (finalRow0 < res.NumRows)
                                    {
                                        KnittingRow finalRowDescriptor = res.GetRow(finalRow0);
                                        if (finalRowDescriptor.Spans.Count != 1)
                                        {
                                            break;
                                        }
                                        KnittingSpan finalKnittingSpan = finalRowDescriptor.Spans[0];
                                        if (!finalKnittingSpan.Span.Color.IsMultiSystem)
                                        {
                                            break;
                                        }

                                        LinkedYarnSegmentSpan.PerColorData dataFinal = finalKnittingSpan.Span.GetDataForColor(res.Color);
                                        if (dataFinal == null || spanDataForThisColor.ExpandedColor.MultisystemColor != dataFinal.ExpandedColor.MultisystemColor || spanDataForThisColor.ExpandedColor.MultisystemIndex == dataFinal.ExpandedColor.MultisystemIndex)
                                        {
                                            break;
                                        }

                                        finalRow0++;
                                    }
                                }
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfLeft0 = parkingFdfLeft;
                                if (parkingFdfLeft0[finalRow0] == null)
                                {
                                    parkingFdfLeft0[finalRow0] = CreateVertex(new NodeInfo(finalRow0.ToString() + "L"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex nL0 = parkingFdfLeft0[finalRow0];
                                minKnitInLeft = Math.Min(minKnitInLeft, finalRow0);
                                link.Edge = CreateKnitOutToTheLeft(lB, rB, s, nL0, false);
                                break;
                            // Right knit-out from the right exit, with the same parking-row
                            // search.
                            case SpanLinkType.knitOutToTheRight:
                                int finalRow1 = i + 1;
                                System.Collections.Generic.HashSet<ConnectionModuleInstance> connectionModuleInstancesForSpan1 = s.Span.connectionModuleParameters.conInstanceChain;

                                if (connectionModuleInstancesForSpan1 != null)
                                {
                                    int lastRow = finalRow1;
                                    foreach (ConnectionModuleInstance connectionModuleInstance in connectionModuleInstancesForSpan1)
                                    {
                                        lastRow = System.Math.Max(lastRow, connectionModuleInstance.LastSpan.RowNumber);
                                    }

                                    finalRow1 = lastRow + 1;
                                }

                                // verbindung ziel in mehrfarbiger section linksbündig machen

                                if (s.Span.Color.IsMultiSystem)
                                {
                                    while (finalRow1 < res.NumRows)
                                    {
                                        KnittingRow finalRowDescriptor = res.GetRow(finalRow1);
                                        if (finalRowDescriptor.Spans.Count != 1)
                                        {
                                            break;
                                        }
                                        KnittingSpan finalKnittingSpan = finalRowDescriptor.Spans[0];
                                        if (!finalKnittingSpan.Span.Color.IsMultiSystem)
                                        {
                                            break;
                                        }

                                        LinkedYarnSegmentSpan.PerColorData dataFinal = finalKnittingSpan.Span.GetDataForColor(res.Color);
                                        if (dataFinal == null || spanDataForThisColor.ExpandedColor.MultisystemColor != dataFinal.ExpandedColor.MultisystemColor || spanDataForThisColor.ExpandedColor.MultisystemIndex == dataFinal.ExpandedColor.MultisystemIndex)
                                        {
                                            break;
                                        }

                                        finalRow1++;
                                    }
                                }
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfRight0 = parkingFdfRight;
                                if (parkingFdfRight0[finalRow1] == null)
                                {
                                    parkingFdfRight0[finalRow1] = CreateVertex(new NodeInfo(finalRow1.ToString() + "R"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex nR0 = parkingFdfRight0[finalRow1];
                                minKnitInRight = Math.Min(minKnitInRight, finalRow1);
                                link.Edge = CreateKnitOutToTheRight(lB, rB, s, nR0, false);
                                break;
                            // Knit-in from the left that enters the span's right entry,
                            // vRightDown, because connectLeftSideOfSpan is false.
                            case SpanLinkType.knitInFromTheLeft:
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfLeft1 = parkingFdfLeft;
                                if (parkingFdfLeft1[i] == null && minKnitInLeft <= i)
                                {
                                    parkingFdfLeft1[i] = CreateVertex(new NodeInfo(i.ToString() + "L"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex pL1 = parkingFdfLeft1[i];
                                CreateKnitInFromTheLeft(lB, rB, s, pL1, false, minKnitInLeft <= i, out link.Edge, out link.directKnitInEdge);
                                break;
                            // Knit-in from the right that enters the span's right entry,
                            // vRightDown.
                            case SpanLinkType.knitInFromTheRight:
                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] parkingFdfRight1 = parkingFdfRight;
                                if (parkingFdfRight1[i] == null && minKnitInRight <= i)
                                {
                                    parkingFdfRight1[i] = CreateVertex(new NodeInfo(i.ToString() + "R"));
                                }

                                GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex pR1 = parkingFdfRight1[i];
                                CreateKnitInFromTheRight(lB, rB, s, pR1, false, minKnitInRight <= i, out link.Edge, out link.directKnitInEdge);
                                break;
                        }
                    }
                }
            }

            // Parking vertices are chained only after all rows are processed, because knit-outs
            // may have created vertices in rows beyond the one being processed.
            ConnectParkingVertices();
			// These are vertex numbers of the working graph. BuidIncrementGraphCPP and FindCosts
			// use the same numbers for the native solver.
			this.sourceIndex = this.sourceVertex.Number;
			this.targetIndex = this.targetVertex.Number;
		}

		/// <summary>
		/// Links the parking vertices of each side into a chain running from low rows to high rows
		/// and on to a side target and the terminal, all at zero cost. Scanning from the highest
		/// row down, the first vertex found creates the side target and its edge to the terminal,
		/// and each lower vertex points to the nearest higher one. For example, left parking at
		/// rows 3, 6 and 9 gives 3→6, 6→9, 9→Left Target and Left Target→Terminal. A side with no
		/// parking gets no target vertex.
		/// </summary>
		private void ConnectParkingVertices()
		{
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] pl = this.parkingFdfLeft;
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex[] pr = this.parkingFdfRight;
			int prevL = -1;
			int prevR = -1;

			for (int i = pl.Length - 1; i >= 0; --i)
			{
				if (pl[i] != null)
				{
					if (prevL == -1)
					{
						this.leftTargetVertex = CreateVertex(new NodeInfo("Left Target"));
						this.leftEntryOfTarget = CreateEdge(this.leftTargetVertex, this.targetVertex, new EdgeInfo(ParkingLeftConnectUpCost, NormalEdgeCapacity, "LT" + leftTargetVertex.UserData.Name + "-" + targetVertex.UserData.Name, null, null, EdgeAction.EndLeft));
						CreateEdge(pl[i], this.leftTargetVertex, new EdgeInfo(ParkingLeftConnectUpCost, NormalEdgeCapacity, "P" + pl[i].UserData.Name + "-" + leftTargetVertex.UserData.Name, null, null, EdgeAction.ParkLeft));
					}
					else
					{
						long cost = ParkingLeftConnectUpCost;
						CreateEdge(pl[i], pl[prevL], new EdgeInfo(cost, NormalEdgeCapacity, "P" + pl[i].UserData.Name + "-" + pl[prevL].UserData.Name, null, null, EdgeAction.ParkLeft));
					}
					prevL = i;
				}

				if (pr[i] != null)
				{
					if (prevR == -1)
					{
						this.rightTargeteVertex = CreateVertex(new NodeInfo("Right Target"));
						this.rightEntryOfTarget = CreateEdge(this.rightTargeteVertex, this.targetVertex, new EdgeInfo(0, NormalEdgeCapacity, "RT" + rightTargeteVertex.UserData.Name + "-" + targetVertex.UserData.Name, null, null, EdgeAction.EndRight));
						CreateEdge(pr[i], this.rightTargeteVertex, new EdgeInfo(0, NormalEdgeCapacity, "P" + pr[i].UserData.Name + "-" + rightTargeteVertex.UserData.Name, null, null, EdgeAction.ParkRight));
					}
					else
					{
						CreateEdge(pr[i], pr[prevR], new EdgeInfo(0, NormalEdgeCapacity, "P" + pr[i].UserData.Name + "-" + pr[prevR].UserData.Name, null, null, EdgeAction.ParkRight));
					}
					prevR = i;
				}
			}
		}

		/// <summary>
		/// Creates the edges through which a carrier enters a span from the left border: an
		/// optional one from the row's parking vertex and one from the left start vertex, both with
		/// the same cost. The cost is 2000, plus 2 times the distance from the left border to the
		/// entered side, plus a tenth (integer division) of the distance between the span's two
		/// sides. Example: border 0 and sides 20 and 60 give a side term of 4, a left entry of 2000
		/// + 40 + 4 = 2044 and a right entry of 2000 + 120 + 4 = 2124.
		/// </summary>
		private void CreateKnitInFromTheLeft(int leftBorder, int rightBorder,KnittingSpan span, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex parkL, bool connectLeftSideOfSpan, bool connectToParking, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge directKnitInEdge)
		{
			edge = null;
            long cost0 = FixedCostForKnitInLeft + CostPerStichKnitInLeft * Math.Abs(span.Span.LeftColTimes2 - leftBorder);
			long cost1 = FixedCostForKnitInLeft + CostPerStichKnitInLeft * Math.Abs(span.Span.RightColTimes2 - leftBorder);
            cost1 += ExtraCostPerStichKnitInOverOwnField;
            long rC = Math.Abs(span.Span.LeftColTimes2 - span.Span.RightColTimes2) / 10;
            cost0 += rC;
            cost1 += rC;
            long directCostToLeft = cost0;
			long directCostToLeftBorder = directCostToLeft + 0;
            long directCostToRight = cost1;
			long directCostToRightBorder = directCostToRight + 0;
			this.costDirectLeft[span.Span.RowNumber] = 0;
			if (connectLeftSideOfSpan)
			{
				// The parking edge is created only when the caller found parking for this row;
				// otherwise edge stays null.
				if (connectToParking)
				{
					edge = CreateEdge(parkL, span.vLeftDown, new EdgeInfo(cost0, NormalEdgeCapacity, "KnitInFromTheLeft to LeftSideOfSpan " + parkL.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromLeftToLeft));
				}

				directKnitInEdge = CreateEdge(leftSourceVertex, span.vLeftDown, new EdgeInfo(directCostToLeftBorder, NormalEdgeCapacity, "DirectKnitInFromLeftBorderToLeftSideOfSpan:" + leftSourceVertex.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromLeftToLeft));
					
			}
			else
			{
				if (connectToParking)
				{
					edge = CreateEdge(parkL, span.vRightDown, new EdgeInfo(cost1, NormalEdgeCapacity, "KnitInFromTheLeft to RightSideOfSpan " + parkL.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromLeftToRight));
				}

				directKnitInEdge = CreateEdge(leftSourceVertex, span.vRightDown, new EdgeInfo(directCostToRightBorder, NormalEdgeCapacity, "DirectKnitInFromLeftBorderToRightSideOfSpan:" + leftSourceVertex.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromLeftToRight));
					
			}
		}

		/// <summary>
		/// Right-border counterpart of the left knit-in: 2000 plus 2 times the distance from the
		/// right border to the entered side, with no side-distance term. Example: right border 100
		/// and sides 20 and 60 give a left entry of 2000 + 160 = 2160 and a right entry of 2000 +
		/// 80 = 2080. As on the left, the parking edge is optional and the direct edge from the
		/// right start vertex is always created.
		/// </summary>
		private void CreateKnitInFromTheRight(int leftBorder, int rightBorder, KnittingSpan span, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex parkR, bool connectLeftSideOfSpan, bool connectToParking, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge directKnitInEdge)
		{
			edge = null;
            long cost0 = FixedCostForKnitInRight + CostPerStichKnitInRight * Math.Abs(rightBorder - span.Span.LeftColTimes2);
            cost0 += ExtraCostPerStichKnitInOverOwnField;
            long cost1 = FixedCostForKnitInRight + CostPerStichKnitInRight * Math.Abs(rightBorder - span.Span.RightColTimes2);
            long directCostLeft = cost0;
			long directCostToLeftBorder = directCostLeft + 0;
            long directCostRight = cost1;
			long directCostToRightBorder = directCostRight + 0;
			this.costDirectRight[span.Span.RowNumber] = 0;
			if (connectLeftSideOfSpan)
			{
				if (connectToParking)
				{
					edge = CreateEdge(parkR, span.vLeftDown, new EdgeInfo(cost0, NormalEdgeCapacity, "KnitInFromTheRight to LeftSideOfSpan " + parkR.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromRightToLeft));
				}

				directKnitInEdge = CreateEdge(rightSourceVertex, span.vLeftDown, new EdgeInfo(directCostToLeftBorder, NormalEdgeCapacity, "DirectKnitInFromRightBorderToLeftSideOfSpan:" + rightSourceVertex.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromRightToLeft));
					
			}
			else
			{
				if (connectToParking)
				{
					edge = CreateEdge(parkR, span.vRightDown, new EdgeInfo(cost1, NormalEdgeCapacity, "KnitInFromTheRight to RightSideOfSpan " + parkR.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromRightToRight));
				}

				directKnitInEdge = CreateEdge(rightSourceVertex, span.vRightDown, new EdgeInfo(directCostToRightBorder, NormalEdgeCapacity, "DirectKnitInFromRightBorderToRightSideOfSpan:" + rightSourceVertex.UserData.Name + "-" + span.Number.ToString(), null, span, KnittingResolutionGraph.EdgeAction.KnitInFromRightToRight));
					
			}
		}

		/// <summary>
		/// Creates the single edge by which a carrier leaves a span toward a left parking vertex.
		/// connectLeft picks the exit vertex, vLeftUp or vRightUp, and the matching cost: 2000 plus
		/// 2 times that side's distance from the left border. Border 0 and a left side at 40 give
		/// 2080.
		/// </summary>
		private GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge CreateKnitOutToTheLeft(int leftBorder, int rightBorder, KnittingSpan span, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex vertexLP, bool connectLeft)
		{
            long cost0 = FixedCostForKnitOutLeft + CostPerStichKnitOutLeft * Math.Abs(span.Span.LeftColTimes2 - leftBorder);
            long cost1 = FixedCostForKnitOutLeft + CostPerStichKnitOutLeft * Math.Abs(span.Span.RightColTimes2 - leftBorder);
            GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge = null;
			if (connectLeft)
			{
				edge = CreateEdge(span.vLeftUp, vertexLP, new EdgeInfo(cost0, NormalEdgeCapacity, "KnitOutToTheLeft from LeftSideOfSpan" + span.Number.ToString(), span, null, KnittingResolutionGraph.EdgeAction.KnitOutFromLeftToLeft));
			}
			else
			{
				edge = CreateEdge(span.vRightUp, vertexLP, new EdgeInfo(cost1, NormalEdgeCapacity, "KnitOutToTheLeft from RightSideOfSpan" + span.Number.ToString(), span, null, KnittingResolutionGraph.EdgeAction.KnitOutFromRightToLeft));
			}
			return edge;
		}

		/// <summary>
		/// Right-border counterpart, measuring from the right border. A right border of 100 and a
		/// right side at 90 give 2000 + 20 = 2020.
		/// </summary>
		private GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge CreateKnitOutToTheRight(int leftBorder, int rightBorder, KnittingSpan span, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex vertexRP, bool connectLeft)
		{
            long cost0 = FixedCostForKnitOutRight + CostPerStichKnitOutRight * Math.Abs(rightBorder - span.Span.LeftColTimes2);
            long cost1 = FixedCostForKnitOutRight + CostPerStichKnitOutRight * Math.Abs(rightBorder - span.Span.RightColTimes2);
            GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge = null;
			if (connectLeft)
			{
				edge = CreateEdge(span.vLeftUp, vertexRP, new EdgeInfo(cost0, NormalEdgeCapacity, "KnitOutToTheRight from LeftSideOfSpan" + span.Number.ToString(), span, null, KnittingResolutionGraph.EdgeAction.KnitOutFromLeftToRight));
			}
			else
			{
				edge = CreateEdge(span.vRightUp, vertexRP, new EdgeInfo(cost1, NormalEdgeCapacity, "KnitOutToTheRight from RightSideOfSpan" + span.Number.ToString(), span, null, KnittingResolutionGraph.EdgeAction.KnitOutFromRightToRight));
			}
			return edge;
		}

		/// <summary>
		/// Creates a span's entry and exit vertices and one knitting edge per carriage direction
		/// the span allows. Entries are the Down vertices and exits the Up vertices: flow entering
		/// vLeftDown crosses the KnittingRight edge to vRightUp, and flow entering vRightDown
		/// crosses the KnittingLeft edge to vLeftUp. A direction of toTheRight suppresses the
		/// KnittingLeft pair and toTheLeft suppresses the KnittingRight pair. The direction cannot
		/// be both, so at least one edge is created, and the vertices of a missing direction stay
		/// null on the span.
		/// </summary>
		private void CreateNodesAndEdgesForSpan(KnittingSpan span, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edgeKnittingToTheLeft, out GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edgeKnittingToTheRight)
		{
			bool spanPrefersKnittingLeft = (span.Span.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0;
            bool createLeftToRightKnittingEdge = (span.Span.CombinedCarriageDirection !=  CarriageDirectionForExpand.toTheRight);
            bool createRightToLeftKnittingEdge = (span.Span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft);
            GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex lUpForLtoRKnitting = null;
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex rUpForRtoLKnitting = null;
			if (createRightToLeftKnittingEdge)
			{
                lUpForLtoRKnitting = CreateVertex(new NodeInfo(span.Number.ToString() + "ld"));
                rUpForRtoLKnitting = CreateVertex(new NodeInfo(span.Number.ToString() + "ru"));
            }

            GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex rDownForLtoRKnitting = null;
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex lDownForRtoLKnitting = null;
			if (createLeftToRightKnittingEdge)
			{
				rDownForLtoRKnitting = CreateVertex(new NodeInfo(span.Number.ToString() + "rd"));
                lDownForRtoLKnitting = CreateVertex(new NodeInfo(span.Number.ToString() + "lu"));
            }

			int capacity;
			// A span with a single allowed direction gets one knitting edge of capacity 2, so it
			// can be crossed twice in that direction. With two edges, each direction can be
			// crossed once.
			if (createLeftToRightKnittingEdge != createRightToLeftKnittingEdge)
			{
				capacity = 2;
			}
			else
			{
				capacity = 1;
			}

            // use high costs, for a better split of the knitted areas.
            int cLR = CostOfKnittingEdge;
			int cRL = CostOfKnittingEdge;

			// Halving the negative cost to -5000000 makes the KnittingRight edge of a span that
			// prefers knitting left only half as attractive to the solver.
			if (spanPrefersKnittingLeft)
			{
				cRL /= 2;
			}

			GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge eRightToLeft = null;
            GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge eLeftToRight = null;
            if (createLeftToRightKnittingEdge)
			{
				eRightToLeft = CreateEdge(rDownForLtoRKnitting, lDownForRtoLKnitting, new EdgeInfo(cLR, capacity, span.Number.ToString() + "L", span, span, EdgeAction.KnittingLeft));
					
			}

			if (createRightToLeftKnittingEdge)
			{
				eLeftToRight = CreateEdge(lUpForLtoRKnitting, rUpForRtoLKnitting, new EdgeInfo(cRL, capacity, span.Number.ToString() + "R", span, span, EdgeAction.KnittingRight));
					
			}

			// reverse edges am nächsten knoten referenzieren
			if (eLeftToRight != null && eRightToLeft != null)
			{
				// Reverse links the two directions of a span, or points to the edge itself when
				// there is only one direction. FindFlowChains uses a non-null Reverse to recognise
				// knitting edges, since no other edge built here sets it.
				eLeftToRight.UserData.Reverse = eRightToLeft;
				eRightToLeft.UserData.Reverse = eLeftToRight;
			}
			else if(eLeftToRight!=null)
			{
				eLeftToRight.UserData.Reverse = eLeftToRight;
            }
            else
			{
				// Reaching this branch means only the KnittingLeft edge exists, since at least one
				// knitting edge is always created.
				eRightToLeft.UserData.Reverse = eRightToLeft;
            }

			// referenz erhaletn. die letzten 4 brauchen wir eig eh nicht. es ist eine gewisse doppeltheit, aber wir haben genug speicher
			span.eLeftToRight = eLeftToRight;
			span.eRightToLeft = eRightToLeft;
			// The Down vertices are the sources of the knitting edges and serve as the span's
			// entries; the Up vertices are their targets and serve as its exits.
			span.vLeftDown = lUpForLtoRKnitting;
			span.vLeftUp = lDownForRtoLKnitting;
			span.vRightDown = rDownForLtoRKnitting;
			span.vRightUp = rUpForRtoLKnitting;

			// ausgang zurück geben
			edgeKnittingToTheLeft = eRightToLeft;
			edgeKnittingToTheRight = eLeftToRight;
		}

		/// <summary>
		/// Every vertex is created here, so that its NodeInfo is attached at creation. The vertex
		/// Number assigned by the graph is what the solver indices use later.
		/// </summary>
		private GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex CreateVertex(NodeInfo nInfo)
		{
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex n = this.g.AddVertex();
			n.UserData = nInfo;
			return n;
		}

		/// <summary>
		/// Conditional variant that creates the edge only when check is true and returns null
		/// otherwise.
		/// </summary>
		private GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge CreateEdge(bool check, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex from, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex to, EdgeInfo eInfo)
		{
			if (check)
			{
				GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e = this.CreateEdge(from, to, eInfo);
				return e;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Adds the edge to g and attaches its EdgeInfo, which carries cost, capacity, spans and
		/// action into both solver builders.
		/// </summary>
		private GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge CreateEdge( GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex from, GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex to, EdgeInfo eInfo)
		{
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e = this.g.AddEdge(from, to);
			e.UserData = eInfo;
			return e;
		}

		/// <summary>
		/// Builds a fixed 20-node graph with five edges, including the cycle 1→2→3→1. Each edge's
		/// fourth constructor argument, the capacity slot that BuidIncrementGraphCSharp fills, is
		/// CostPerMultisystemYarnCarrier. The arrays have room for 40 nodes and 40 edges, enough
		/// for the five edges and their reverse edges.
		/// </summary>
		private SimpleGraph CreateTestGraph()
		{
			const int maxNodes = 40;
			const int maxEdges = 40;

			SimpleGraph graph = new SimpleGraph();
			graph.Nodes = new SimpleGenericGraph<int, EdgeInfo>.Node[maxNodes];
			graph.Edges = new SimpleGenericGraph<int, EdgeInfo>.Edge[maxEdges];

			graph.NumEdges = 0;
			graph.NumNodes = 0;

			graph.leftExitOfStartNode = null;
			graph.rightExitOfStartNode = null;
			graph.leftEntryOfEndNode = null;
			graph.rightEntryOfEndNode = null;

			SimpleGenericGraph<int, EdgeInfo>.Node start = new SimpleGenericGraph<int, EdgeInfo>.Node(graph.NumNodes);
			graph.Nodes[0] = start;
			graph.StartNodeIndex = start.Number;
			++graph.NumNodes;

			for (int i = 0; i < 19; ++i)
			{
				graph.Nodes[graph.NumNodes] = new SimpleGenericGraph<int, EdgeInfo>.Node(graph.NumNodes);
				++graph.NumNodes;
			}

			graph.Edges[graph.NumEdges++] = new SimpleGenericGraph<int, EdgeInfo>.Edge(graph.Nodes[0], graph.Nodes[1], 0, CostPerMultisystemYarnCarrier, null);
			graph.Edges[graph.NumEdges++] = new SimpleGenericGraph<int, EdgeInfo>.Edge(graph.Nodes[1], graph.Nodes[2], 0, CostPerMultisystemYarnCarrier, null);
			graph.Edges[graph.NumEdges++] = new SimpleGenericGraph<int, EdgeInfo>.Edge(graph.Nodes[2], graph.Nodes[4], 0, CostPerMultisystemYarnCarrier, null);
			graph.Edges[graph.NumEdges++] = new SimpleGenericGraph<int, EdgeInfo>.Edge(graph.Nodes[2], graph.Nodes[3], 0, CostPerMultisystemYarnCarrier, null);
			graph.Edges[graph.NumEdges++] = new SimpleGenericGraph<int, EdgeInfo>.Edge(graph.Nodes[3], graph.Nodes[1], 0, CostPerMultisystemYarnCarrier, null);

			graph.CreateReverseEdgeForEveryEdge();
			graph.StoreAllEdgesAtTheirNodes();

			return graph;
			
		}

		/// <summary>
		/// Runs the managed solver on a fresh copy of g and returns the number of augmentations
		/// made. It first calls the cycle, reachability and topological-sort steps, then repeats
		/// augmentation, potential adjustment and a Dijkstra search. The loop stops when the
		/// distance found is no longer negative or Augment reports that no further iteration is
		/// needed. Flows stay on the copied edges and are read back through EdgeInfo.ForwardEdge.
		/// </summary>
		public int SolveMinCostFlowCSharp()
		{
            int incrementsC = 0;
            this.incrementGraphCSharp = this.BuidIncrementGraphCSharp();
			// suche verkürzte kreise
			this.incrementGraphCSharp.FindCirclesTarjan();

			// bestimme die nodes, an denen die verkürzten kreise hängen
			this.incrementGraphCSharp.MarkAllReachableNodes();
            long dist = this.incrementGraphCSharp.FindAugmentingPathTopologicalSort();
			this.incrementGraphCSharp.AdjustNodePotentials();
			this.incrementGraphCSharp.CheckReducedCosts();
			dist = this.incrementGraphCSharp.FindAugmentingPathDijkstra();
			int[] path = this.incrementGraphCSharp.GetShortestPath();
			while (true)
			{
				// A non-negative distance means the latest search found no path that lowers the
				// total cost, so augmentation ends.
				if (dist >= 0.0)
				{
					break;
				}
				++incrementsC;

				// augmentiere den Fluss
				bool moreIterationsNeeded = this.incrementGraphCSharp.Augment(null, null);

				// erhöhe die Knotenpotentiale
				this.incrementGraphCSharp.AdjustNodePotentials();
				this.incrementGraphCSharp.CheckReducedCosts();

				// suche breitestes der kürzesten wege
				if (!moreIterationsNeeded)
				{
					break;
				}

				dist = this.incrementGraphCSharp.FindAugmentingPathDijkstra();
			}
            return incrementsC;
		}

		/// <summary>
		/// Builds the native edge array from g, runs the native solver and keeps its per-edge flows
		/// in flowValuesCPP, indexed by ForwardEdgeIndex. Returns the solver's increment count.
		/// </summary>
		public int SolveMinCostFlowCPP()
		{
            int increments = 0;
            this.incrementGraphCPP = this.BuidIncrementGraphCPP();

			increments = incrementGraphCPP.SolveMinCostFlow();
			flowValuesCPP = incrementGraphCPP.FlowValues;
            return increments;
		}

		/// <summary>
		/// Compares the managed solver's flow with the native flow, edge by edge. Both solvers must
		/// have run, since it reads ForwardEdge and flowValuesCPP together. Edges without a
		/// ForwardEdge are skipped, and any mismatch makes the result false.
		/// </summary>
		public bool CheckFlowValues()
		{
			bool result = true;
			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge in g.Edges)
			{
				if (edge.UserData.ForwardEdge != null)
				{
					int flow = edge.UserData.ForwardEdge.Flow;
					if (flowValuesCPP[edge.UserData.ForwardEdgeIndex] != flow)
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Stores each edge's solved flow in its EdgeInfo.Flow, taking it from whichever solver
		/// EdgeFlow finds.
		/// </summary>
		public void CopyFlowValues()
		{
			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge in this.g.Edges)
			{
				edge.UserData.Flow = this.EdgeFlow(edge);
			}
		}

		/// <summary>
		/// Turns the flow chains into merged areas. After FindFlowChains creates one KnittingEdge
		/// per span, any span whose successor on its first pass is also its neighbour on its second
		/// pass absorbs that successor. Example: with a first pass A, B, C and a second pass C, B,
		/// A, A's reverse predecessor B equals its forward successor, so B merges in; C then
		/// follows, giving one area A, B, C with forward last C and reverse first C. The outer loop
		/// repeats until a sweep makes no merge.
		/// </summary>
		public void BuildCondensedGraph()
		{
			#region bestimme flusskanten für schnellere iteration später und verknüpfe zurück

			this.FindFlowChains();

			#endregion

			#region verkürze verkettete kanten

			bool done = false;

			while (!done)
			{
				done = true;
				System.Collections.Generic.LinkedListNode<KnittingEdge> edge = this.condensedForwardEdges.First;

				while (edge != null)
				{
					KnittingEdge e = edge.Value;

					// Keeps merging while the forward chain has a successor. Each merge removes
					// that successor from both chains, so Next moves on to the following span.
					while (e.Forward.Next != null)
					{
						bool merge = false; ;

						if (e.Reverse != null)
						{
							// The successor follows in the same order on the second pass, so it is
							// merged in, keeping the forward start and taking over the successor's
							// last spans.
							if (e.Reverse.Next != null && e.Forward.Next.Value == e.Reverse.Next.Value)
							{
								e.MergeSpansFromOtherEdgeForward(e.Forward.Next.Value);
								// The merged span is dropped from the area list, and its
								// KnittingEdge keeps no spans afterwards.
								this.condensedForwardEdges.Remove(e.Forward.Next.Value.ForwardListElement);
								System.Collections.Generic.LinkedList<KnittingEdge> forList = e.Forward.Next.List;
								System.Collections.Generic.LinkedList<KnittingEdge> revList = e.Reverse.Next.List;
								System.Collections.Generic.LinkedListNode<KnittingEdge> forNext = e.Forward.Next;
								System.Collections.Generic.LinkedListNode<KnittingEdge> revNext = e.Reverse.Next;
								// Removing the nodes from their chain lists lets e.Forward.Next
								// and e.Reverse.Next advance to the span after the merged one.
								forList.Remove(forNext);
								revList.Remove(revNext);
								merge = true;
							}
							else if (e.Reverse.Previous != null && e.Forward.Next.Value == e.Reverse.Previous.Value)
							{
								e.MergeSpansFromOtherEdgeReverse(e.Forward.Next.Value);
								this.condensedForwardEdges.Remove(e.Forward.Next.Value.ForwardListElement);
								System.Collections.Generic.LinkedList<KnittingEdge> revList = e.Reverse.Previous.List;
								System.Collections.Generic.LinkedList<KnittingEdge> forList = e.Forward.Next.List;
								System.Collections.Generic.LinkedListNode<KnittingEdge> revPrev = e.Reverse.Previous;
								System.Collections.Generic.LinkedListNode<KnittingEdge> forNext = e.Forward.Next;
								revList.Remove(revPrev);
								forList.Remove(forNext);
								merge = true;
							}
						}

						// No matching neighbour, so this candidate stays as it is for now and the
						// sweep moves to the next entry.
						if (!merge)
						{
							break;
						}

						// A merge happened, so another full sweep runs to catch merges that this
						// one made possible.
						done = false;
					}

					edge = edge.Next;
				}
			}

			#endregion
		}

		/// <summary>
		/// Returns each flow chain as the list of first spans of its KnittingEdges. It calls
		/// FindFlowChains again, which resets walk state and replaces condensedForwardEdges, so a
		/// later BuildCondensedGraph starts from unmerged entries.
		/// </summary>
		internal System.Collections.Generic.List<System.Collections.Generic.LinkedList<LinkedYarnSegmentSpan>> GetFlowChains()
		{
			System.Collections.Generic.List<System.Collections.Generic.LinkedList<KnittingEdge>> flowChains = this.FindFlowChains();
			System.Collections.Generic.List<System.Collections.Generic.LinkedList<LinkedYarnSegmentSpan>> result = new System.Collections.Generic.List<System.Collections.Generic.LinkedList<LinkedYarnSegmentSpan>>(flowChains.Count);

			for (int i = 0; i < flowChains.Count; i++)
			{
				result.Add(new System.Collections.Generic.LinkedList<LinkedYarnSegmentSpan>());

				foreach (KnittingEdge e in flowChains[i])
				{
					result[i].AddLast(e.Spans[0].Span);
				}
			}

			return result;
		}

		/// <summary>
		/// Decomposes the solved flow into paths from source to terminal. Each walk starts at a
		/// source edge with unprocessed flow. At each vertex it takes the out-edge that still has
		/// flow left with the highest cost, counting one unit per traversal, so an edge carrying 2
		/// is walked twice. Each knitting edge met adds its span to the current chain: the first
		/// visit creates a KnittingEdge with forward data, and a later visit records reverse data
		/// on that same KnittingEdge. Walks repeat until the source has no unprocessed flow left.
		/// </summary>
		private System.Collections.Generic.List<System.Collections.Generic.LinkedList<KnittingEdge>> FindFlowChains()
		{
			// Resets walk state from any earlier call: the processed counts on all edges, and the
			// KnittingEdge link kept in tempData of every span touched by an edge.
			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge in this.g.Edges)
			{
				edge.UserData.ProcessedFlow = 0;
				if (edge.UserData.StartSpan != null)
				{
					edge.UserData.StartSpan.tempData = null;
				}

				if (edge.UserData.EndSpan != null)
				{
					edge.UserData.EndSpan.tempData = null;
				}
			}

			System.Collections.Generic.List<System.Collections.Generic.LinkedList<KnittingEdge>> flowChains = new System.Collections.Generic.List<System.Collections.Generic.LinkedList<KnittingEdge>>();
			this.condensedForwardEdges = new System.Collections.Generic.LinkedList<KnittingEdge>();

			// suche eine kette
			// für jedes knitting edge suche fluss, verfolge ihn so lange, bis ein kreis entsteht. verkette ihn und beginne wieder von vorn bis alle knitting edges benutzt wurden
			GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e = null;
			// Sum of non-knitting edge costs along the current walk. It becomes costToReachForward
			// or costToReachReverse of each span reached, so area costs can later be taken as
			// differences.
			long currentCost = 0;
			long biggestCost = long.MinValue;

			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge in this.sourceVertex.OutEdges)
			{
				int flow1 = this.EdgeFlow(edge);
				// The strict > keeps the first edge in OutEdges order when costs are equal.
				if (edge.UserData.ProcessedFlow < flow1 && edge.UserData.Cost > biggestCost)
				{
					biggestCost = edge.UserData.Cost;
					e = edge;
				}
			}

			while (e != null)
			{
				GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge first = e;
				System.Collections.Generic.LinkedList<KnittingEdge> chain = new System.Collections.Generic.LinkedList<KnittingEdge>();

				while (true)
				{
					// Only knitting edges have Reverse set, so this branch handles spans, while
					// other edges only add to the running cost.
					if (e.UserData.Reverse != null)
					{
						// First time this span is met: it starts a new area candidate, appended to
						// this chain and to condensedForwardEdges in visiting order.
						if (e.UserData.StartSpan.tempData == null)
						{
							KnittingEdge kE = new KnittingEdge(e.UserData.StartSpan);
							kE.Forward = chain.AddLast(kE);
							LinkedYarnSegmentSpan s = e.UserData.StartSpan.Span;
							if (s != null)
							{
								s.yarnAreaCalculationParameters.costToReachForward = currentCost;
								// The forward direction is left exactly when the first pass used
								// the KnittingLeft edge.
								s.yarnAreaCalculationParameters.forwardKnittingDirectionIsLeft = (e.UserData.EdgeAction == EdgeAction.KnittingLeft);
								s.yarnAreaCalculationParameters.forwardKnittingValid = true;
							}

							e.UserData.StartSpan.tempData = kE;
							kE.ForwardListElement = this.condensedForwardEdges.AddLast(kE);
						}
						else
						{
							// Second visit: the existing KnittingEdge gets its Reverse position in
							// this chain, which BuildCondensedGraph compares with Forward
							// positions.
							KnittingEdge contraE = e.UserData.StartSpan.tempData as KnittingEdge;
							LinkedYarnSegmentSpan s = e.UserData.StartSpan.Span;
							if (s != null)
							{
								s.yarnAreaCalculationParameters.costToReachReverse = currentCost;
								if (e.UserData.EdgeAction == EdgeAction.KnittingLeft)
								{
									s.yarnAreaCalculationParameters.reverseKnittingDirectionIsLeft = true;
									s.yarnAreaCalculationParameters.reverseKnittingValid = true;
								}
								else if (e.UserData.EdgeAction == EdgeAction.KnittingRight)
								{
									s.yarnAreaCalculationParameters.reverseKnittingDirectionIsLeft = false;
									s.yarnAreaCalculationParameters.reverseKnittingValid = true;
								}
							}

							contraE.Reverse = chain.AddLast(contraE);
						}
					}
					else
					{
						// Knitting edge costs are left out, so the running cost reflects only
						// connect, knit-in, knit-out, start and parking costs.
						currentCost += e.UserData.Cost;
					}

					// One unit of this edge's flow is used up, so an edge with flow 2 stays
					// selectable once more.
					e.UserData.ProcessedFlow += 1;
					GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex target = e.Target;
					if (target == this.targetVertex)
					{
						break;
					}

					e = null;
					biggestCost = long.MinValue;
					// Picks the next edge: among out-edges with unprocessed flow, the one with the
					// highest cost.
					foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge in target.OutEdges)
					{
						int flow1 = this.EdgeFlow(edge);
						if (edge.UserData.ProcessedFlow < flow1 && edge.UserData.Cost > biggestCost)
						{
							biggestCost = edge.UserData.Cost;
							e = edge;
						}
					}
				}

				// A walk that passes no knitting edge adds nothing to the list.
				if (chain.First != null)
				{
					flowChains.Add(chain);
				}

				// suche wieder einstiegspunkt für nächste chain
				e = null;
				biggestCost = long.MinValue;
				// Restarts at the source. currentCost is reset to zero only when another start
				// edge with unprocessed flow is found.
				foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge edge in this.sourceVertex.OutEdges)
				{
					int flow1 = this.EdgeFlow(edge);
					if (edge.UserData.ProcessedFlow < flow1 && edge.UserData.Cost > biggestCost)
					{
						biggestCost = edge.UserData.Cost;
						e = edge;
						currentCost = 0;
					}
				}
			}

			return flowChains;
		}

		/// <summary>
		/// Returns an edge's solved flow. It reads the managed solver edge when
		/// BuidIncrementGraphCSharp set ForwardEdge, and otherwise reads flowValuesCPP at
		/// ForwardEdgeIndex, which requires the native solver to have run.
		/// </summary>
		private int EdgeFlow(GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e)
		{
			int flow;
			if (e.UserData.ForwardEdge != null)
			{
				flow = e.UserData.ForwardEdge.Flow;
			}
			else
			{
				flow = this.flowValuesCPP[e.UserData.ForwardEdgeIndex];
			}

			return flow;
		}

		/// <summary>
		/// An area candidate: one or more spans plus their positions in the flow chains. Forward is
		/// the chain node where its first span was first walked, Reverse is the node where it was
		/// walked again, and ForwardListElement is its entry in condensedForwardEdges. The four
		/// first and last fields give the spans where the forward and reverse passes enter and
		/// leave the group; merges update them.
		/// </summary>
		class KnittingEdge
		{
			public System.Collections.Generic.LinkedListNode<KnittingEdge> Forward;
			public System.Collections.Generic.LinkedListNode<KnittingEdge> Reverse;
			public System.Collections.Generic.LinkedListNode<KnittingEdge> ForwardListElement;
			public System.Collections.Generic.List<KnittingSpan> Spans;
			public KnittingSpan forwardFirstSpan;
			public KnittingSpan reverseFirstSpan;
			public KnittingSpan forwardLastSpan;
			public KnittingSpan reverseLastSpan;

			/// <summary>
			/// A single-span candidate, where the span is both first and last of both passes.
			/// </summary>
			public KnittingEdge(KnittingSpan span)
			{
				this.Forward = null;
				this.Reverse = null;
				this.ForwardListElement = null;
				this.Spans = new System.Collections.Generic.List<KnittingSpan>();
				this.Spans.Add(span);
				this.forwardFirstSpan = span;
				this.reverseFirstSpan = span;
				this.forwardLastSpan = span;
				this.reverseLastSpan = span;
			}

			/// <summary>
			/// Appends the other candidate's spans after this one's and takes over its last spans
			/// for both passes. other.Spans becomes null, so the other object no longer stands for
			/// an area.
			/// </summary>
			public void MergeSpansFromOtherEdgeForward(KnittingEdge other)
			{
				this.Spans.AddRange(other.Spans);
				this.forwardLastSpan = other.forwardLastSpan;
				this.reverseLastSpan = other.reverseLastSpan;
				other.Spans = null;
			}

			/// <summary>
			/// Used when the reverse pass meets the other candidate before this one. The reverse
			/// pass now starts at the other's reverse first span, and the forward pass ends at the
			/// other's forward last span.
			/// </summary>
			public void MergeSpansFromOtherEdgeReverse(KnittingEdge other)
			{
				this.Spans.AddRange(other.Spans);
				this.reverseFirstSpan = other.reverseFirstSpan;
				this.forwardLastSpan = other.forwardLastSpan;
				other.Spans = null;
			}

			/// <summary>
			/// Debug text. Up to 9 spans are listed, comma separated; longer groups show the first
			/// two, "...", and the last two, as in a, b...y, z. A merged-away candidate with null
			/// Spans gives an empty string.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sB = new StringBuilder();
				if (Spans != null)
				{
					if (Spans.Count < 10)
					{
						for (int i = 0; i < Spans.Count; ++i)
						{
							if (i > 0)
							{
								sB.Append(", ");
								sB.Append(Spans[i].ToString());
							}
							else
							{
								sB.Append(Spans[i].ToString());
							}
						}
					}
					else
					{
						sB.Append(Spans[0].ToString());
						sB.Append(", ");
						sB.Append(Spans[1].ToString());
						sB.Append("...");
						sB.Append(Spans[this.Spans.Count - 2].ToString());
						sB.Append(", ");
						sB.Append(Spans[this.Spans.Count - 1].ToString());
					}
				}

				return sB.ToString();
			}
		}

		/// <summary>
		/// Creates one YarnAreaDescriptor per remaining candidate in condensedForwardEdges, copying
		/// its spans and its first and last spans. Entry node indices are the source vertex numbers
		/// of the first span's knitting edge in the direction recorded for each pass, and exit
		/// indices are the target vertex numbers of the last span's edge. FindCosts measures paths
		/// between these indices. A span without valid pass data marks the area invalid and sets ok
		/// to false.
		/// </summary>
		internal void FindYarnAreasFromCondensedGraph(out YarnAreaDescriptor[] yarnAreas, out bool ok)
		{
			ok = true;
			int count = this.condensedForwardEdges.Count;
			yarnAreas = new YarnAreaDescriptor[count];
			System.Collections.Generic.LinkedListNode<KnittingEdge> edge = this.condensedForwardEdges.First;
			for (int i=0;i<count;i++)
			{
				KnittingEdge e = edge.Value;

				YarnAreaDescriptor y = new YarnAreaDescriptor();
				yarnAreas[i] = y;

				System.Collections.Generic.List<KnittingSpan> spans = e.Spans;
                int numSpans = spans.Count;
				y.Spans = new LinkedYarnSegmentSpan[numSpans];
				for (int spanIdx = 0; spanIdx < numSpans; spanIdx++)
				{
					y.Spans[spanIdx] = spans[spanIdx].Span;
				}


				y.ForwardFirstSpan = e.forwardFirstSpan.Span;
				y.ReverseFirstSpan = e.reverseFirstSpan.Span;
				y.ForwardLastSpan = e.forwardLastSpan.Span;
				y.ReverseLastSpan = e.reverseLastSpan.Span;

				if (!y.ForwardFirstSpan.yarnAreaCalculationParameters.forwardKnittingValid)
				{
					ok = false;
					y.YarnAreaIsValid = false;
				}
				else
				{
					// A left pass enters the span through the KnittingLeft edge, whose source is
					// vRightDown; a right pass uses KnittingRight, whose source is vLeftDown.
					if (y.ForwardFirstSpan.yarnAreaCalculationParameters.forwardKnittingDirectionIsLeft)
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge leftEdge = y.ForwardFirstSpan.GetDataForColor(res.Color).EdgeKnittingToTheLeft;
						y.ForwardEntryNodeIndex = leftEdge.Source.Number;
					}
					else
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge rightEdge = y.ForwardFirstSpan.GetDataForColor(res.Color).EdgeKnittingToTheRight;
						y.ForwardEntryNodeIndex = rightEdge.Source.Number;
					}
				}

				if (!y.ReverseFirstSpan.yarnAreaCalculationParameters.reverseKnittingValid)
				{
					ok = false;
					y.YarnAreaIsValid = false;
				}
				else
				{
                    if (y.ReverseFirstSpan.yarnAreaCalculationParameters.reverseKnittingDirectionIsLeft)
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge leftEdge = y.ReverseFirstSpan.GetDataForColor(res.Color).EdgeKnittingToTheLeft;
						y.ReverseEntryNodeIndex = leftEdge.Source.Number;
					}
					else
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge rightEdge = y.ReverseFirstSpan.GetDataForColor(res.Color).EdgeKnittingToTheRight;
						y.ReverseEntryNodeIndex = rightEdge.Source.Number;
					}
				}

				if (!y.ForwardFirstSpan.yarnAreaCalculationParameters.forwardKnittingValid)
				{
					ok = false;
					y.YarnAreaIsValid = false;
				}
				else
				{
					if (y.ForwardLastSpan.yarnAreaCalculationParameters.forwardKnittingDirectionIsLeft)
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge leftEdge = y.ForwardLastSpan.GetDataForColor(res.Color).EdgeKnittingToTheLeft;
						y.ForwardExitNodeIndex = leftEdge.Target.Number;
					}
					else
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge rightEdge = y.ForwardLastSpan.GetDataForColor(res.Color).EdgeKnittingToTheRight;
						y.ForwardExitNodeIndex = rightEdge.Target.Number;
					}
				}

				if (!y.ReverseFirstSpan.yarnAreaCalculationParameters.reverseKnittingValid)
				{
					ok = false;
					y.YarnAreaIsValid = false;
				}
				else
				{
					if (y.ReverseLastSpan.yarnAreaCalculationParameters.reverseKnittingDirectionIsLeft)
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge leftEdge = y.ReverseLastSpan.GetDataForColor(res.Color).EdgeKnittingToTheLeft;
						y.ReverseExitNodeIndex = leftEdge.Target.Number;
					}
					else
					{
						GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge rightEdge = y.ReverseLastSpan.GetDataForColor(res.Color).EdgeKnittingToTheRight;
						y.ReverseExitNodeIndex = rightEdge.Target.Number;
					}
				}

				// Color and row range come from the first and last span in Spans order, which
				// after merging is the forward visiting order.
				y.Color = y.Spans[0].GetDataForColor(res.Color).ExpandedColor.Color.ColorIndexWithoutSubcolor;
				y.YarnColor = res.Color;
				y.FirstRow = y.Spans[0].RowNumber;
				y.LastRow = y.Spans[numSpans - 1].RowNumber;

				// Pass costs are differences of the running costs recorded during FindFlowChains.
				// For example, 5200 at the last span and 1200 at the first give 4000.
				y.CostForward = y.ForwardLastSpan.yarnAreaCalculationParameters.costToReachForward - y.ForwardFirstSpan.yarnAreaCalculationParameters.costToReachForward;
				y.CostReverse = y.ReverseLastSpan.yarnAreaCalculationParameters.costToReachReverse - y.ReverseFirstSpan.yarnAreaCalculationParameters.costToReachReverse;

				// If the first span prefers knitting left and this pass runs left, the pass cost
				// is halved, so 4000 becomes 2000.
				if ((y.ForwardFirstSpan.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0 && y.ForwardFirstSpan.yarnAreaCalculationParameters.forwardKnittingDirectionIsLeft)
				{
					y.CostForward /= 2;
				}

				if ((y.ReverseFirstSpan.originalSpan.Flags & Phx.Components.Technic.YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft) != 0 && y.ReverseFirstSpan.yarnAreaCalculationParameters.reverseKnittingDirectionIsLeft)
				{
					y.CostReverse /= 2;
				}
				y.MagazinOrTechnicOrYcColorIndex = -1;

				edge = edge.Next;
			}
		}

		/// <summary>
		/// Fills in entry, exit and inter-area costs for all areas using shortest paths in
		/// whichever solver graph exists. Reverse edges and the knitting edges of every area are
		/// disabled first, so no path can pass through an area's knitting. Distances from the
		/// source then give each area's knit-in costs. For every area, one search from its forward
		/// exit and one from its reverse exit give the knit-out cost to the terminal and the costs
		/// to each other area in the same part; pairs in different parts stay long.MaxValue.
		/// </summary>
		internal void FindCosts(YarnAreaDescriptor[] yarnAreas)
		{
			int count = yarnAreas.Length;
			if (incrementGraphCSharp != null)
			{
				foreach (SimpleGenericGraph<int, EdgeInfo>.Edge edge in incrementGraphCSharp.Edges)
				{
					// Reverse edges of the managed graph get zero capacity and maximum cost, and
					// all residual capacities are reset to full capacity, undoing the solver's
					// residual state.
					if (edge.IsReverseEdge)
					{
						edge.Capacity = 0;
						edge.Cost = long.MaxValue;
					}
					edge.ResidualCapacity = edge.Capacity;
				}
			}
			if (this.incrementGraphCPP != null)
			{
				this.incrementGraphCPP.ResetEdgeCapacitiesAndDisableReverseEdges();
			}

			for (int i = 0; i < count; ++i)
			{
				// Both knitting edges of every span in every area are disabled in both solver
				// graphs. ForwardEdgeIndex is set only by the native builder, so the native solver
				// is touched only in that case.
				foreach (LinkedYarnSegmentSpan span in yarnAreas[i].Spans)
				{
					EdgeInfo eInfo;
					if (span.GetDataForColor(res.Color).EdgeKnittingToTheLeft != null)
					{
						eInfo = span.GetDataForColor(res.Color).EdgeKnittingToTheLeft.UserData;
						if (eInfo.ForwardEdge != null)
						{
							eInfo.ForwardEdge.Cost = long.MaxValue;
							eInfo.ForwardEdge.Capacity = 0;
							eInfo.ForwardEdge.ResidualCapacity = 0;
						}

						if (eInfo.ForwardEdgeIndex >= 0)
						{
							this.incrementGraphCPP.DisableEdge(eInfo.ForwardEdgeIndex);
						}
					}

					if (span.GetDataForColor(res.Color).EdgeKnittingToTheRight != null)
					{
						eInfo = span.GetDataForColor(res.Color).EdgeKnittingToTheRight.UserData;
						if (eInfo.ForwardEdge != null)
						{
							eInfo.ForwardEdge.Cost = long.MaxValue;
							eInfo.ForwardEdge.Capacity = 0;
							eInfo.ForwardEdge.ResidualCapacity = 0;
						}

						if (eInfo.ForwardEdgeIndex >= 0)
						{
							this.incrementGraphCPP.DisableEdge(eInfo.ForwardEdgeIndex);
						}
					}
				}
			}

			if (incrementGraphCSharp != null)
			{
				// berechne den kürzesten Weg vom Start zu allen knoten
				SimpleGenericGraph<int, EdgeInfo>.Node start = incrementGraphCSharp.Nodes[incrementGraphCSharp.StartNodeIndex];
				// Distances from the source to all nodes, used for the knit-in costs right after.
				incrementGraphCSharp.FindShortestPathDijkstra(start, null);

			}

			if (this.incrementGraphCPP != null)
			{
				this.incrementGraphCPP.FindShortestPathTree(sourceVertex.Number);
			}

			for (int i = 0; i < count; ++i)
			{
				YarnAreaDescriptor y = yarnAreas[i];
				y.CostToKnitInToForwardEntry = CostToReachNode(y.ForwardEntryNodeIndex);
				y.CostToKnitInToReverseEntry = CostToReachNode(y.ReverseEntryNodeIndex);
			}

			for (int i = 0; i < count; ++i)
			{
				YarnAreaDescriptor y = yarnAreas[i];
				
				{
					// Every pair starts at long.MaxValue; only areas in the same part as this one
					// get real values below.
					y.CostsToOtherAreas = new YarnAreaDescriptor.CostToOtherArea[count];

					for (int j = 0; j < count; ++j)
					{
						y.CostsToOtherAreas[j].fromForwardExitToForwardEntry = long.MaxValue;
						y.CostsToOtherAreas[j].fromReverseExitToForwardEntry = long.MaxValue;
						y.CostsToOtherAreas[j].fromForwardExitToReverseEntry = long.MaxValue;
						y.CostsToOtherAreas[j].fromReverseExitToReverseEntry = long.MaxValue;
					}
                    // der Kosten kürzester Weg zur Forward Exit Node über alle andere Farbflächen hinweg
                    // den wir jedesmal brauchen, wenn wir von der forward exit node aus einem anderen Weg genommen werden
                    if (incrementGraphCSharp != null)
					{
						SimpleGenericGraph<int, EdgeInfo>.Node nForwEx = incrementGraphCSharp.Nodes[y.ForwardExitNodeIndex];
						incrementGraphCSharp.FindShortestPathDijkstra(nForwEx, null);
					}

					if (this.incrementGraphCPP != null)
					{
						this.incrementGraphCPP.FindShortestPathTree(y.ForwardExitNodeIndex);
					}

					y.CostToKnitOutFromForwardExit = CostToReachNode(targetIndex);

					for (int j = 0; j < count; ++j)
					{
						YarnAreaDescriptor other = yarnAreas[j];
						// Comparing the PartNumber of the first spans keeps areas of different
						// parts unconnected.
						if(y.Spans[0].PartNumber== other.Spans[0].PartNumber)
                        {
							y.CostsToOtherAreas[j].fromForwardExitToForwardEntry = CostToReachNode(other.ForwardEntryNodeIndex);
							y.CostsToOtherAreas[j].fromForwardExitToReverseEntry = CostToReachNode(other.ReverseEntryNodeIndex);
						}
					}

					// der Kosten kürzester Weg zur Reverse Exit Node über alle andere Farbflächen hinweg
					// den wir jedesmal brauchen, wenn wir von der Reverse exit node aus einem anderen Weg genommen werden

					if (incrementGraphCSharp != null)
					{
						SimpleGenericGraph<int, EdgeInfo>.Node nRevEx = incrementGraphCSharp.Nodes[y.ReverseExitNodeIndex];
						incrementGraphCSharp.FindShortestPathDijkstra(nRevEx, null);
					}

					if (this.incrementGraphCPP != null)
					{
						this.incrementGraphCPP.FindShortestPathTree(y.ReverseExitNodeIndex);
					}

					y.CostToKnitOutFromReverseExit = CostToReachNode(targetIndex);

					for (int j = 0; j < count; ++j)
					{
						YarnAreaDescriptor other = yarnAreas[j];
                        if (y.Spans[0].PartNumber == other.Spans[0].PartNumber)
                        {
                            y.CostsToOtherAreas[j].fromReverseExitToForwardEntry = CostToReachNode(other.ForwardEntryNodeIndex);
							y.CostsToOtherAreas[j].fromReverseExitToReverseEntry = CostToReachNode(other.ReverseEntryNodeIndex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Distance of a node from the start of the last shortest-path search. It reads the managed
		/// graph when one exists and the native solver otherwise, so it only makes sense right
		/// after such a search.
		/// </summary>
		private long CostToReachNode(int nodeIndex)
		{
			long dist;
			if (this.incrementGraphCSharp != null)
			{
				dist = this.incrementGraphCSharp.Nodes[nodeIndex].DistFromStart;
			}
			else
			{
				dist = this.incrementGraphCPP.NodeDistances[nodeIndex];
			}

			return dist;
		}

		/// <summary>
		/// Copies g into a SimpleGraph for the managed solver: one node per vertex and one solver
		/// edge per edge, with the EdgeInfo's capacity and cost, plus room for a reverse edge for
		/// each. Links run both ways: NodeInfo.Node points to the solver node and
		/// EdgeInfo.ForwardEdge to the solver edge, which EdgeFlow and FindCosts rely on.
		/// </summary>
		private SimpleGraph BuidIncrementGraphCSharp()
		{
            int numEdges = this.g.NumEdges;
			// Clears node links left by an earlier build, so every vertex gets a fresh node below.
			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e in this.g.Edges)
			{
				SimpleGenericGraph<int, EdgeInfo>.Node nSource = e.Source.UserData.Node;
				SimpleGenericGraph<int, EdgeInfo>.Node nTarget = e.Target.UserData.Node;
				if (nSource != null)
				{
					e.Source.UserData.Node = null;
				}

				if (nTarget != null)
				{
					e.Target.UserData.Node = null;
				}
			}

			SimpleGraph graph = new SimpleGraph();
			graph.Nodes = new SimpleGenericGraph<int, EdgeInfo>.Node[this.g.NumVertices];
			// Twice the edge count leaves room for CreateReverseEdgeForEveryEdge.
			graph.Edges = new SimpleGenericGraph<int, EdgeInfo>.Edge[2 * numEdges];

			graph.NumEdges = 0;
			graph.NumNodes = 0;
			graph.leftExitOfStartNode = null;
			graph.rightExitOfStartNode = null;
			graph.leftEntryOfEndNode = null;
			graph.rightEntryOfEndNode = null;

			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Vertex v in this.g.Vertices)
			{
				SimpleGenericGraph<int, EdgeInfo>.Node n = new SimpleGenericGraph<int, EdgeInfo>.Node(graph.NumNodes);
				graph.Nodes[graph.NumNodes++] = n;
				v.UserData.Node = n;
				if (v == this.sourceVertex)
				{
					graph.StartNodeIndex = v.Number;
				}

				if (v == this.targetVertex)
				{
					graph.EndNodeIndex = v.Number;
				}
			}

			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e in this.g.Edges)
			{
				EdgeInfo eInfo = e.UserData;
				SimpleGenericGraph<int, EdgeInfo>.Node nSource = e.Source.UserData.Node;
				SimpleGenericGraph<int, EdgeInfo>.Node nTarget = e.Target.UserData.Node;
				// Fallback for an endpoint that has no node yet; it also records the start or end
				// index when that endpoint is the source or terminal.
				if (nSource == null)
				{
					nSource = new SimpleGenericGraph<int, EdgeInfo>.Node(graph.NumNodes);
					graph.Nodes[graph.NumNodes++] = nSource;
					e.Source.UserData.Node = nSource;
					if (e.Source == this.sourceVertex)
					{
						graph.StartNodeIndex = nSource.Number;
					}
				}

				if (nTarget == null)
				{
					nTarget = new SimpleGenericGraph<int, EdgeInfo>.Node(graph.NumNodes);
					graph.Nodes[graph.NumNodes++] = nTarget;
					e.Target.UserData.Node = nTarget;
					if (e.Target == this.targetVertex)
					{
						graph.EndNodeIndex = nTarget.Number;
					}
				}

				SimpleGenericGraph<int, EdgeInfo>.Edge edge = new SimpleGenericGraph<int, EdgeInfo>.Edge(nSource, nTarget, 0, eInfo.Capacity, null);
				edge.UserData = eInfo;
				edge.Cost = (int)eInfo.Cost;

				graph.Edges[graph.NumEdges] = edge;
				++graph.NumEdges;

				// The start and end edges are marked on the solver graph so that it can identify
				// them.
				if (e == this.leftExitOfSource)
				{
					graph.leftExitOfStartNode = edge;
				}

				if (e == this.rightExitOfSource)
				{
					graph.rightExitOfStartNode = edge;
				}

				if (e == this.leftEntryOfTarget)
				{
					graph.leftEntryOfEndNode = edge;
				}

				if (e == this.rightEntryOfTarget)
				{
					graph.rightEntryOfEndNode = edge;
				}

				eInfo.ForwardEdge = edge;
			}

			graph.CreateReverseEdgeForEveryEdge();
			graph.StoreAllEdgesAtTheirNodes();

			return graph;
		}

		/// <summary>
		/// Flattens g into an array of native edges (start, end, capacity, cost) in g.Edges order
		/// and records each position as ForwardEdgeIndex. The start and end node indices are the
		/// vertex numbers of the source and terminal, found from the edges touching them, and stay
		/// -1 if no edge does.
		/// </summary>
		private Phx.Components.Native.NativeAlgorithms.MinCostFlow BuidIncrementGraphCPP()
		{
			int numEdgesG = this.g.NumEdges;
			int numEdges = numEdgesG;

            this.edgesCpp = new Phx.Components.Native.NativeAlgorithms.MinCostFlow.Edge[ numEdges];

            int maxNumNodes = this.g.NumVertices;

            int startNodeIndex = -1;
			int endNodeIndex = -1;
			int numEdgesCpp = 0;
			foreach (GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge e in this.g.Edges)
			{
				EdgeInfo eInfo = e.UserData;

				if (e.Source == this.sourceVertex)
				{
					startNodeIndex = e.Source.Number;
				}

				if (e.Target == this.targetVertex)
				{
					endNodeIndex = e.Target.Number;
				}

				edgesCpp[numEdgesCpp].StartNode = e.Source.Number;
				edgesCpp[numEdgesCpp].EndNode = e.Target.Number;
				edgesCpp[numEdgesCpp].Capacity = eInfo.Capacity;
				edgesCpp[numEdgesCpp].Cost = eInfo.Cost;

				eInfo.ForwardEdgeIndex = numEdgesCpp;

				++numEdgesCpp;
			}

			return new Phx.Components.Native.NativeAlgorithms.MinCostFlow(maxNumNodes, startNodeIndex, endNodeIndex, edgesCpp);
		}

		/// <summary>
		/// Names the managed solver graph type, with int node data and EdgeInfo edge data.
		/// </summary>
		internal class SimpleGraph : SimpleGenericGraph<int, EdgeInfo>
		{

		}

		/// <summary>
		/// Per-vertex payload: a name for debugging and, during managed solving, the matching
		/// solver node.
		/// </summary>
		public class NodeInfo
		{
			// externe informationen
			public string Name;

			// interne informationen

			public SimpleGenericGraph<int, EdgeInfo>.Node Node;

			public NodeInfo(string nameV)
			{
				this.Name = nameV;
			}
		}

		/// <summary>
		/// Per-edge payload shared by g and both solver copies. It holds cost, capacity, the spans
		/// at the edge's ends and the action it stands for, plus the links and flow values filled
		/// in by the solver builders and CopyFlowValues.
		/// </summary>
		public class EdgeInfo
		{
			// externe informationen

			public long Cost;
			public int Capacity;
			public string Name;
			/// <summary>
			/// Set only on knitting edges, to the opposite direction or to the edge itself. Its
			/// presence is how FindFlowChains recognises knitting edges.
			/// </summary>
			public GenericDirectedGraph<NodeInfo, EdgeInfo>.Edge Reverse;
			/// <summary>
			/// Units of flow already walked by FindFlowChains.
			/// </summary>
			public int ProcessedFlow;

			public KnittingSpan StartSpan;	// normalerweise hat start und span die gleiche info aber im knitInFromLeft und knitInFromRight ist das nicht der fall!!
			public KnittingSpan EndSpan;
			public EdgeAction EdgeAction;
			// interne information

			public SimpleGenericGraph<int, EdgeInfo>.Edge ForwardEdge;
			/// <summary>
			/// Index in edgesCpp and flowValuesCPP. It is -1 until BuidIncrementGraphCPP runs, and
			/// FindCosts disables native edges only when it is 0 or more.
			/// </summary>
			public int ForwardEdgeIndex;
			public int Flow;

			public EdgeInfo(long cost, int capacity, string name, KnittingSpan startSpan, KnittingSpan endSpan, EdgeAction edgeAction)
			{
				this.Cost = cost;
				this.Capacity = capacity;
				this.Name = name;
				this.StartSpan = startSpan;
				this.EndSpan = endSpan;
				this.EdgeAction = edgeAction;
				this.ForwardEdgeIndex = -1;
				this.ForwardEdge = null;
				this.Flow = 0;
			}
		}

		/// <summary>
		/// Tags each edge with the move it stands for. FindFlowChains reads KnittingLeft and
		/// KnittingRight to set pass directions; the other values label the start, park, end,
		/// knit-in, knit-out and connect edges built above.
		/// </summary>
		public enum EdgeAction
		{
			Unknown,
			KnittingLeft,
			KnittingRight,
			KnitInFromLeftToLeft,
			KnitInFromLeftToRight,
			KnitInFromRightToLeft,
			KnitInFromRightToRight,
			KnitOutFromLeftToLeft,
			KnitOutFromLeftToRight,
			KnitOutFromRightToLeft,
			KnitOutFromRightToRight,
			ConnectToTheLeft,
			ConnectToTheRight,
			ConnectUpLeftToLeft,
			ConnectUpLeftToRight,
			ConnectUpRightToLeft,
			ConnectUpRightToRight,
			ConnectUpOtherLeftToLeft,
			ConnectUpOtherRightToRight,
			ConnectDownOtherLeftToLeft,
			ConnectDownOtherRightToRight,
			ParkLeft,
			ParkRight,
			StartLeft,
			StartRight,
			EndLeft,
			EndRight
		}
	}
}
