/*
 * Assigns yarn areas to yarn carrier areas and carriage directions. It builds a min-cost flow
 * graph from each area's knitting, knit-in, knit-out and area-to-area costs, solves it twice, and
 * reads the path numbers back into the descriptors, the YarnArea entries and their spans.
 * WriteBackYarnCarrierAreas then takes descriptors that carry YcAreaIndex values and merges the
 * areas sharing an index. It reserves magazin colors from 129..168, fills the YcArea list, writes
 * color and yarn area keys into the recolor rows, and sets used flags in the recolor tables. In
 * that write-back, flat descriptor index k and YarnAreas[k] are treated as the same yarn area, and
 * ycKey must be set before the span analysis that reads it.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Technic.YarnAreaCalculator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Drawing;
using System.Numerics;
using System.Reactive.Linq;
using System.Windows;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Holds only static steps; the merge list, flow graph, score and span types below are nested
    /// helpers used by those steps.
    /// </summary>
    public static class YarnCarrierAreaCalculation
    {
        /// <summary>
        /// Solves the flow twice. The first pass finds a min-cost routing; its paths are then
        /// pushed to their cheaper flow and edges without flow or out of reach are closed; the
        /// second pass solves on that reduced graph. Zero or fewer augmenting paths, including the
        /// -1 for a detected cycle, end the method before any YcAreaIndex or carriage direction is
        /// written. The SpanLinks added to spans while building the graph stay in place either way.
        /// </summary>
        internal static void CalculateYarnCarrierAreas(SpansOfOrder spansOfOrder, List<YarnAreaDescriptor[]> yarnAreasOfAllColors)
        {
            FlowGraph flowGraph = CreateYarnAreaFlowGraph(yarnAreasOfAllColors);
            int numPathsWithPositiveFlow = CalculateMinCostYarnAreaFlow(flowGraph);
            if(numPathsWithPositiveFlow <= 0)
            {
                return; // could not find any solution
            }
            // Numbers the paths of the first solution and changes the flow on each, so it has to
            // run before the capacity cuts below, which read those flows.
            FindOptimalCarriageDirection(flowGraph);
            // These three calls shrink the graph to what the first solution kept, so the second
            // solve can only choose among edges that carried flow and can still be reached.
            flowGraph.SetCapacityOfEdgesWithZeroFlowToZero();
            flowGraph.MarkAllReachableNodes();
            flowGraph.SetCapacityOfUnreachableEdgesToZero();
            // find solution with optimal carriage direction
            numPathsWithPositiveFlow = CalculateMinCostYarnAreaFlow(flowGraph);
            if (numPathsWithPositiveFlow <= 0)
            {
                return; // could not find any solution
            }
            // Path numbers stored on the edges here become the YcAreaIndex values, so this has to
            // come before the descriptor pass.
            flowGraph.FindAllPathWithPositiveFlowAndWritePathnumberToSpans();
            // Only connect edges carry a SpanLink, so this stores the chosen area-to-area
            // transitions on the spans they were attached to while the graph was built.
            CopyFlowValuesToLinks(flowGraph);
            SetCarriageDirectionAndYarnCarrierAreaNumberForAllYarnAreas(spansOfOrder, yarnAreasOfAllColors, flowGraph);
        }

        /// <summary>
        /// Works in three passes over all colors. The first reads flow and path number per
        /// descriptor. The second gives flowless areas fresh numbers above every path number. The
        /// third copies number, spans and carriage direction to the YarnArea entries and their
        /// spans. The second pass needs the maximum found by the first, so the passes cannot be
        /// merged.
        /// </summary>
        private static void SetCarriageDirectionAndYarnCarrierAreaNumberForAllYarnAreas(SpansOfOrder spansOfOrder, List<YarnAreaDescriptor[]> yarnAreasOfAllColors, FlowGraph flowGraph)
        {
            // Starts at 0, not -1, so when no area carries flow the first extra index handed out
            // below is 1.
            int lastAreaIndex = 0;
            foreach (YarnAreaDescriptor[] YarnAreasOfSingleColor in yarnAreasOfAllColors)
            {
                // read flows and path numbers
                foreach (YarnAreaDescriptor yarnArea in YarnAreasOfSingleColor)
                {
                    // A negative edge index means no knitting edge was created for that direction,
                    // because its costs were long.MaxValue; such a direction counts as flow 0.
                    if(yarnArea.edgeIndexForward >= 0)
                    {
                        yarnArea.flowForward = flowGraph.Edges[yarnArea.edgeIndexForward].Flow;
                    }
                    else
                    {
                        yarnArea.flowForward = 0;
                    }
                    if (yarnArea.edgeIndexReverse >= 0)
                    {
                        yarnArea.flowReverse = flowGraph.Edges[yarnArea.edgeIndexReverse].Flow;
                    }
                    else
                    {
                        yarnArea.flowReverse = 0;
                    }
                    int yarnCarrierAreaNumberFromFlow = -1;
                    // Forward flow wins when both directions carry flow, so the area takes the
                    // forward edge's path number. Example: forward flow 0 and reverse flow 1 on
                    // path 3 give YcAreaIndex 3.
                    if(yarnArea.flowForward != 0)
                    {
                        yarnCarrierAreaNumberFromFlow = flowGraph.Edges[yarnArea.edgeIndexForward].PathNumber;
                    }
                    else if(yarnArea.flowReverse != 0)
                    {
                        yarnCarrierAreaNumberFromFlow = flowGraph.Edges[yarnArea.edgeIndexReverse].PathNumber;
                    }
                    else
                    {
                        yarnCarrierAreaNumberFromFlow = -1; // area is for backcasting only
                    }
                    yarnArea.YcAreaIndex = yarnCarrierAreaNumberFromFlow;
                    // track maximum area index over all colors
                    lastAreaIndex = Math.Max(yarnArea.YcAreaIndex, lastAreaIndex);
                }
            }

            // assign area numbers to yarn areas without flow
            foreach (YarnAreaDescriptor[] Area in yarnAreasOfAllColors)
            {
                // Each color gets at most one new index, shared by all of its flowless areas.
                // Example: the largest path number is 3, color A has two flowless areas and color
                // B has one; both of A's get 4 and B's gets 5.
                bool didAssignToAreaWithoutSpans = false;
                foreach (YarnAreaDescriptor yarnArea in Area)
                {
                    if (yarnArea.YcAreaIndex == -1)
                    {
                        yarnArea.YcAreaIndex = lastAreaIndex + 1;
                        didAssignToAreaWithoutSpans = true;
                    }
                }
                if(didAssignToAreaWithoutSpans)
                {
                    lastAreaIndex += 1;
                }
            }

            foreach (YarnAreaDescriptor[] Area in yarnAreasOfAllColors)
            {
                foreach (YarnAreaDescriptor yarnArea in Area)
                {
                    // Any forward flow counts as knitting the first row left to right; this flag
                    // only decides spans that allow both directions.
                    bool isKnitInFirstRowLeftToRight = yarnArea.flowForward != 0;
                    // YarnAreaIndex of the descriptor selects the target YarnArea. Its first-row
                    // direction is reset to Undefined and set again only if the area has a first
                    // span.
                    YarnArea destinationYarnArea = spansOfOrder.YarnAreas[yarnArea.YarnAreaIndex];
                    destinationYarnArea.YcAreaIndex = yarnArea.YcAreaIndex;
                    destinationYarnArea.knittingDirectionInFirstRow = KnittingDirection.Undefined;

                    destinationYarnArea.Spans = yarnArea.Spans;
                    foreach (LinkedYarnSegmentSpan span in yarnArea.Spans)
                    {
                        LinkedYarnSegmentSpan.PerColorData colorData = span.GetDataForColor(yarnArea.YarnColor);

                        // A span may lack one of its two per-color knitting edges; the missing
                        // side fixes the direction before any edge actions or flows are compared.
                        if (colorData.EdgeKnittingToTheRight == null)
                        {
                            // first column, must knit to the left because the graph does not contain an edge to the right
                            span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.toTheLeft;
                        }
                        else if (colorData.EdgeKnittingToTheLeft == null)
                        {
                            // last column
                            span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.toTheRight;
                        }
                        else if (colorData.EdgeKnittingToTheLeft.UserData.EdgeAction == colorData.EdgeKnittingToTheRight.UserData.EdgeAction)
                        {
                            // spans with pre-clears can know one direction is impossible
                            if (colorData.EdgeKnittingToTheLeft.UserData.EdgeAction == YarnAreaCalculator.KnittingResolutionGraph.EdgeAction.KnittingLeft)
                            {
                                // Both edges carry the same action, so the flow result is not
                                // consulted and the span follows that action.
                                span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.toTheLeft;
                            }
                            else
                            {
                                span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.toTheRight;
                            }
                        }
                        else if (span.yarnAreaCalculationParameters.forwardKnittingDirectionIsLeft == isKnitInFirstRowLeftToRight)
                        {
                            // Both directions possible: the span goes left when its forward
                            // direction flag equals isKnitInFirstRowLeftToRight. Example: forward
                            // flow present (true) and forwardKnittingDirectionIsLeft true give
                            // toTheLeft; if exactly one of them is false, the span goes
                            // toTheRight.
                            span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.toTheLeft;
                        }
                        else
                        {
                            span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.toTheRight;
                        }
                    }

                    // determine knitting direction in first row of yarn area
                    if(yarnArea.Spans.Length > 0)
                    {
                        // Only the first span sets the first row and its direction; an area
                        // without spans keeps Undefined and whatever first row it already had.
                        LinkedYarnSegmentSpan firstSpan = yarnArea.Spans[0];
                        destinationYarnArea.firstRowOfYarnAreaInRecolorSlimState = firstSpan.RecolorRowIndex;
                        if (firstSpan.displayParameters.carriageDirectionFromYarnCarrierAreas == CarriageDirectionForExpand.toTheLeft)
                        {
                            destinationYarnArea.knittingDirectionInFirstRow = KnittingDirection.ToLeft;
                        }
                        else if (firstSpan.displayParameters.carriageDirectionFromYarnCarrierAreas == CarriageDirectionForExpand.toTheRight)
                        {
                            destinationYarnArea.knittingDirectionInFirstRow = KnittingDirection.ToRight;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies solved flow onto the SpanLink of every forward edge that has one, so span code
        /// can read which area-to-area transitions were chosen without the graph.
        /// </summary>
        private static void CopyFlowValuesToLinks(FlowGraph flowGraph)
        {
            for (int edgeIndex = 0; edgeIndex < flowGraph.NumEdges; edgeIndex++)
            {
                FlowGraph.Edge edge = flowGraph.Edges[edgeIndex];
                // Edges without UserData (knitting, knit-in and knit-out edges) and the artificial
                // reverse edges are skipped, so each link receives only the flow of its own
                // connect edge.
                if(edge.UserData != null && (!edge.IsReverseEdge))
                {
                    edge.UserData.Flow = edge.Flow;
                }
            }
        }

        /// <summary>
        /// Creates a flow graph where the edges represent knitting a yarn area in forward or reverse direction,
        /// knitting in from the source, knitting out to the sink and changing between yarn areas of the same color.
        /// </summary>
        /// <param name="yarnAreasOfAllColors"></param>
        private static FlowGraph CreateYarnAreaFlowGraph(List<YarnAreaDescriptor[]> yarnAreasOfAllColors)
        {
            // Node and edge arrays are sized from an upper bound first, then filled while NumNodes
            // and NumEdges count what is actually created; only slots below those counts hold
            // entries.
            FlowGraph flowGraph = new FlowGraph();
            int numNodesStartEnd = 2; // source, sink
            int numNodesYarnAreas = 0; 
            int numEdgesYarnAreas = 0;

            // step 1, calculate number of nodes and edges
            {
                // for every YA we create up to four nodes, entry and exit for forward and for reverse knitting
                // the nodes may not exist, if the YA is only knit in opposite direction
                foreach (YarnAreaDescriptor[] YarnAreasOfSingleColor in yarnAreasOfAllColors)
                {
                    int NumYa = YarnAreasOfSingleColor.Length;
                    // Worked count for one color with 3 yarn areas: 12 nodes, and edges 12 + 6 +
                    // 4*3*2 = 42, doubled to 84 below; the source and sink add 2 nodes on top.
                    numNodesYarnAreas += 4 * NumYa; // 2*2 (2 for forward entry-exit, 2 for reverse entry-exit)
                    numEdgesYarnAreas += 4 * NumYa; // knitting and knit-in edges for forward and reverse
                    numEdgesYarnAreas += 2 * NumYa; // edges to sink node for every YA
                    numEdgesYarnAreas += 4 * NumYa * (NumYa - 1); // YA->YA (2 for entry-exit instead of exit-entry, 2 for forward/reverse)
                }
                // The doubling leaves room for the reverse edges created at the end of this
                // method.
                numEdgesYarnAreas *= 2; // every edge gets a reverse edge
            }

            // allocate
            flowGraph.Nodes = new FlowGraph.Node[numNodesStartEnd + numNodesYarnAreas];
            flowGraph.Edges = new FlowGraph.Edge[numEdgesYarnAreas];

            // create source and sink nodes
            flowGraph.Nodes[0] = new FlowGraph.Node(0);
            // Node 0 is the source and node 1 the sink; yarn area nodes are numbered from 2 in the
            // order they are created.
            flowGraph.Nodes[1] = new FlowGraph.Node(1);
            flowGraph.StartNodeIndex = 0;
            flowGraph.EndNodeIndex = 1;
            flowGraph.NumNodes = 2;
            flowGraph.NumEdges = 0;

            // step 2, create all nodes and edges connecting the nodes
            foreach (YarnAreaDescriptor[] YarnAreasOfSingleColor in yarnAreasOfAllColors)
            {
                for (int yarnAreaIndex = 0; yarnAreaIndex < YarnAreasOfSingleColor.Length; yarnAreaIndex++)
                {
                    YarnAreaDescriptor yarnArea = YarnAreasOfSingleColor[yarnAreaIndex];

                    // add entry and exit nodes for forward knitting, if these costs are known
                    if (yarnArea.CostForward != long.MaxValue && yarnArea.CostToKnitInToForwardEntry != long.MaxValue)
                    {
                        // long.MaxValue marks a direction that cannot be knit, so entry and exit
                        // nodes exist only when both the knitting and the knit-in cost are finite.
                        // The node indices are kept on the descriptor for the edge steps below,
                        // which test them for being 0 or more.
                        flowGraph.Nodes[flowGraph.NumNodes] = new FlowGraph.Node(flowGraph.NumNodes);
                        yarnArea.nodeIndexForwardEntry = flowGraph.NumNodes;
                        flowGraph.NumNodes += 1;

                        flowGraph.Nodes[flowGraph.NumNodes] = new FlowGraph.Node(flowGraph.NumNodes);
                        yarnArea.nodeIndexForwardExit = flowGraph.NumNodes;
                        flowGraph.NumNodes += 1;
                    }

                    // add entry and exit nodes for reverse knitting, if these costs are known
                    if (yarnArea.CostReverse != long.MaxValue && yarnArea.CostToKnitInToReverseEntry != long.MaxValue)
                    {
                        flowGraph.Nodes[flowGraph.NumNodes] = new FlowGraph.Node(flowGraph.NumNodes);
                        yarnArea.nodeIndexReverseEntry = flowGraph.NumNodes;
                        flowGraph.NumNodes += 1;

                        flowGraph.Nodes[flowGraph.NumNodes] = new FlowGraph.Node(flowGraph.NumNodes);
                        yarnArea.nodeIndexReverseExit = flowGraph.NumNodes;
                        flowGraph.NumNodes += 1;
                    }

                    int capacity;
                    // With both directions available, each knitting edge takes at most 1 unit, so
                    // two units through the area must split into forward and reverse. With a
                    // single direction, its edge can carry both units.
                    if (yarnArea.nodeIndexForwardEntry >= 0 && yarnArea.nodeIndexReverseEntry >= 0)
                    {
                        // clears are possible
                        capacity = 1;
                    }
                    else
                    {
                        capacity = 2;
                    }

                    FlowGraph.Edge forwardEdgeFromYarnArea = null;
                    if (yarnArea.nodeIndexForwardEntry >= 0)
                    {
                        // Lowers each knitting edge by 1000000, so a path through an area normally
                        // sums to a negative cost, which keeps the augmenting loop in
                        // CalculateMinCostYarnAreaFlow going. Example: CostForward 500 gives an
                        // edge cost of -999500.
                        long costs = -1000000 + yarnArea.CostForward;
                        forwardEdgeFromYarnArea = new FlowGraph.Edge(flowGraph, yarnArea.nodeIndexForwardEntry, yarnArea.nodeIndexForwardExit, costs, capacity, "KnitForward " + yarnArea.YarnAreaIndex.ToString());
                        flowGraph.Edges[flowGraph.NumEdges] = forwardEdgeFromYarnArea;
                        yarnArea.edgeIndexForward = flowGraph.NumEdges;
                        flowGraph.NumEdges += 1;

                        // The knit-in edge from the source has capacity 2. Only the knitting
                        // edge's index is stored on the descriptor, since its flow is what gets
                        // read back.
                        FlowGraph.Edge knitInForward = new FlowGraph.Edge(flowGraph, flowGraph.StartNodeIndex, yarnArea.nodeIndexForwardEntry, yarnArea.CostToKnitInToForwardEntry, 2, "KnitInForward " + yarnArea.YarnAreaIndex.ToString());
                        flowGraph.Edges[flowGraph.NumEdges] = knitInForward;
                        flowGraph.NumEdges += 1;
                    }

                    FlowGraph.Edge reverseEdgeToYarnArea = null;
                    if (yarnArea.nodeIndexReverseEntry >= 0)
                    {
                        long costs = -1000000 + yarnArea.CostReverse;
                        reverseEdgeToYarnArea = new FlowGraph.Edge(flowGraph, yarnArea.nodeIndexReverseEntry, yarnArea.nodeIndexReverseExit, costs, capacity, "KnitReverse " + yarnArea.YarnAreaIndex.ToString());
                        flowGraph.Edges[flowGraph.NumEdges] = reverseEdgeToYarnArea;
                        yarnArea.edgeIndexReverse = flowGraph.NumEdges;
                        flowGraph.NumEdges += 1;

                        FlowGraph.Edge knitInReverse = new FlowGraph.Edge(flowGraph, flowGraph.StartNodeIndex, yarnArea.nodeIndexReverseEntry, yarnArea.CostToKnitInToReverseEntry, 2, "KnitInReverse " + yarnArea.YarnAreaIndex.ToString());
                        flowGraph.Edges[flowGraph.NumEdges] = knitInReverse;
                        flowGraph.NumEdges += 1;
                    }
                    
                    // opposite edge for YA knit only one direction
                    if(forwardEdgeFromYarnArea != null || reverseEdgeToYarnArea != null)
                    {
                        // OpositeEdge pairs the two knitting edges of one area, and a
                        // one-direction area points at itself, so a created knitting edge never
                        // leaves this block with the field unset.
                        if(forwardEdgeFromYarnArea == null)
                        {
                            reverseEdgeToYarnArea.OpositeEdge = reverseEdgeToYarnArea; // knit in one direction only, edge is its own opposite
                        }
                        else if(reverseEdgeToYarnArea == null)
                        {
                            forwardEdgeFromYarnArea.OpositeEdge = forwardEdgeFromYarnArea; // knit in one direction only, edge is its own opposite
                        }
                        else
                        {
                            forwardEdgeFromYarnArea.OpositeEdge = reverseEdgeToYarnArea;
                            reverseEdgeToYarnArea.OpositeEdge = forwardEdgeFromYarnArea;
                        }

                        // add edges from the exit nodes to the sink
                        if (yarnArea.nodeIndexForwardExit >= 0)
                        {
                            // Knit-out edges to the sink exist only for exit nodes that were
                            // created, each with capacity 2.
                            FlowGraph.Edge edgeFromForwardExitToSink = new FlowGraph.Edge(flowGraph, yarnArea.nodeIndexForwardExit, flowGraph.EndNodeIndex, yarnArea.CostToKnitOutFromForwardExit, 2, "KnitOutForward " + yarnArea.YarnAreaIndex.ToString());
                            flowGraph.Edges[flowGraph.NumEdges] = edgeFromForwardExitToSink;
                            flowGraph.NumEdges += 1;
                        }
                        if (yarnArea.nodeIndexReverseExit >= 0)
                        {
                            FlowGraph.Edge edgeFromForwardExitToSink = new FlowGraph.Edge(flowGraph, yarnArea.nodeIndexReverseExit, flowGraph.EndNodeIndex, yarnArea.CostToKnitOutFromReverseExit, 2, "KnitOutReverse " + yarnArea.YarnAreaIndex.ToString());
                            flowGraph.Edges[flowGraph.NumEdges] = edgeFromForwardExitToSink;
                            flowGraph.NumEdges += 1;
                        }                        
                    }
                }

                // step 3, add edge from YA to YA, i.e. changing between forward and reverse knitting
                for (int yarnAreaIndex = 0; yarnAreaIndex < YarnAreasOfSingleColor.Length; yarnAreaIndex++)
                {
                    // Every ordered pair of areas of the same color is tried, including an area
                    // paired with itself, in four exit-to-entry combinations. An edge is added
                    // only when both nodes exist and CostsToOtherAreas gives a finite cost for
                    // that combination.
                    YarnAreaDescriptor yarnArea0 = YarnAreasOfSingleColor[yarnAreaIndex];
                    // connect to other nodes
                    for (int nextYarnAreaIndex = 0; nextYarnAreaIndex < YarnAreasOfSingleColor.Length; nextYarnAreaIndex++)
                    {
                        YarnAreaDescriptor yarnArea1 = YarnAreasOfSingleColor[nextYarnAreaIndex];
                        int exit0 = yarnArea0.nodeIndexForwardExit;
                        int entry1 = yarnArea1.nodeIndexForwardEntry;
                        long cost = yarnArea0.CostsToOtherAreas[nextYarnAreaIndex].fromForwardExitToForwardEntry;
                        if (exit0 >= 0 && entry1 >= 0 && cost != long.MaxValue)
                        {
                            FlowGraph.Edge edge = new FlowGraph.Edge(flowGraph, exit0, entry1, cost, 2, "Connect " + yarnArea0.YarnAreaIndex.ToString() + "F->" + yarnArea1.YarnAreaIndex.ToString() + "F");
                            flowGraph.Edges[flowGraph.NumEdges] = edge;
                            flowGraph.NumEdges += 1;

                            // add link to destination span
                            SpanLink leftLink = new SpanLink(yarnArea1.ForwardFirstSpan, SpanLinkType.connectNextYarnAreaLeft, 1); // always 1, to pay the costs of changing from F->F gesture only once
                            // The link sits on the last span of the source direction and points at
                            // the first span of the target direction. edge.UserData keeps it so
                            // CopyFlowValuesToLinks can later store the solved flow on it.
                            yarnArea0.ForwardLastSpan.GetDataForColor(yarnArea0.YarnColor).leftLinks.Add(leftLink);
                            edge.UserData = leftLink;
                        }

                        exit0 = yarnArea0.nodeIndexForwardExit;
                        entry1 = yarnArea1.nodeIndexReverseEntry;
                        cost = yarnArea0.CostsToOtherAreas[nextYarnAreaIndex].fromForwardExitToReverseEntry;
                        if (exit0 >= 0 && entry1 >= 0 && cost != long.MaxValue)
                        {
                            FlowGraph.Edge edge = new FlowGraph.Edge(flowGraph, exit0, entry1, cost, 2, "Connect " + yarnArea0.YarnAreaIndex.ToString() + "F->" + yarnArea1.YarnAreaIndex.ToString() + "R");
                            flowGraph.Edges[flowGraph.NumEdges] = edge;
                            flowGraph.NumEdges += 1;

                            // add link to destination span
                            SpanLink link = new SpanLink(yarnArea1.ReverseFirstSpan, SpanLinkType.connectNextYarnAreaRight, 1); // always 1, to pay the costs of changing from F->R gesture only once
                            // A forward exit always records in leftLinks, whatever the target
                            // direction; the link type follows the target, here
                            // connectNextYarnAreaRight for a reverse entry.
                            yarnArea0.ForwardLastSpan.GetDataForColor(yarnArea0.YarnColor).leftLinks.Add(link);
                            edge.UserData = link;
                        }

                        exit0 = yarnArea0.nodeIndexReverseExit;
                        entry1 = yarnArea1.nodeIndexForwardEntry;
                        cost = yarnArea0.CostsToOtherAreas[nextYarnAreaIndex].fromReverseExitToForwardEntry;
                        if (exit0 >= 0 && entry1 >= 0 && cost != long.MaxValue)
                        {
                            FlowGraph.Edge edge = new FlowGraph.Edge(flowGraph, exit0, entry1, cost, 2, "Connect " + yarnArea0.YarnAreaIndex.ToString() + "R->" + yarnArea1.YarnAreaIndex.ToString() + "F");
                            flowGraph.Edges[flowGraph.NumEdges] = edge;
                            flowGraph.NumEdges += 1;

                            // add link to destination span
                            SpanLink link = new SpanLink(yarnArea1.ForwardFirstSpan, SpanLinkType.connectNextYarnAreaLeft, 1); // always 1, to pay the costs of changing from R->F gesture only once
                            // Reverse exits record in rightLinks; the target is a forward entry,
                            // so the link type is connectNextYarnAreaLeft.
                            yarnArea0.ReverseLastSpan.GetDataForColor(yarnArea0.YarnColor).rightLinks.Add(link);
                            edge.UserData = link;
                        }

                        exit0 = yarnArea0.nodeIndexReverseExit;
                        entry1 = yarnArea1.nodeIndexReverseEntry;
                        cost = yarnArea0.CostsToOtherAreas[nextYarnAreaIndex].fromReverseExitToReverseEntry;
                        if (exit0 >= 0 && entry1 >= 0 && cost != long.MaxValue)
                        {
                            FlowGraph.Edge edge = new FlowGraph.Edge(flowGraph, exit0, entry1, cost, 2, "Connect " + yarnArea0.YarnAreaIndex.ToString() + "R->" + yarnArea1.YarnAreaIndex.ToString() + "R");
                            flowGraph.Edges[flowGraph.NumEdges] = edge;
                            flowGraph.NumEdges += 1;
                            
                            // add link to destination span
                            SpanLink link = new SpanLink(yarnArea1.ReverseFirstSpan, SpanLinkType.connectNextYarnAreaRight, 1); // always 1, to pay the costs of changing from R->R gesture only once
                            yarnArea0.ReverseLastSpan.GetDataForColor(yarnArea0.YarnColor).rightLinks.Add(link);
                            edge.UserData = link;
                        }
                    }                 

                }
            }
            // create artificial reverse edges
            flowGraph.CreateReverseEdgeForEveryEdge();
            // Reverse edges are created first so that StoreAllEdgesAtTheirNodes also handles them.
            flowGraph.StoreAllEdgesAtTheirNodes();

            return flowGraph;
        }

        /// <summary>
        /// Numbers the paths of the current flow, orders every index of PathCost from highest to
        /// lowest cost, and calls SetFlowOnPathToMinimum for the first numPaths indices of that
        /// order, so the most expensive paths are handled first.
        /// </summary>
        private static void FindOptimalCarriageDirection(FlowGraph flowGraph)
        {
            var numPaths = flowGraph.FindAllPathWithPositiveFlowAndWritePathnumberToSpans();
            long[] pathCosts = flowGraph.PathCost;
            int[] pathIndexsSortedByCostsHighToLow = new int[pathCosts.Length];
            for (int k = 0; k < pathIndexsSortedByCostsHighToLow.Length; k++)
            {
                pathIndexsSortedByCostsHighToLow[k] = k;
            }
            // Comparing b minus a sorts in descending order. Example: costs {5, -2, 9} give the
            // order 2, 0, 1.
            Array.Sort(pathIndexsSortedByCostsHighToLow, (int a, int b) => (int)(pathCosts[b] - pathCosts[a]));
            for (int k = 0; k < numPaths; k++)
            {
                flowGraph.SetFlowOnPathToMinimum(pathIndexsSortedByCostsHighToLow[k]);               
            }
        }

        /// <summary>
        /// Successive shortest paths with node potentials. Returns -1 when FindCirclesTarjan
        /// reports a cycle, otherwise the number of augmentations made while the shortest path
        /// still had negative cost. Each call starts with InitForMinCostFlow, which is why
        /// CalculateYarnCarrierAreas can call it a second time on the pruned graph.
        /// </summary>
        private static int CalculateMinCostYarnAreaFlow(FlowGraph flowGraph)
        {
            int numPathsWithPositiveFlow = 0;
            flowGraph.InitForMinCostFlow();
            if(flowGraph.FindCirclesTarjan())
            {
                return -1;
            }
            // after first topological search we know all nodes
            long pathCost = flowGraph.FindAugmentingPathTopologicalSort();
            flowGraph.AdjustNodePotentials();
            flowGraph.CheckReducedCosts();
            pathCost = flowGraph.FindAugmentingPathDijkstra();
            // A path cost of zero or more ends the loop, as one more path would not lower the
            // total cost.
            while (pathCost < 0)
            {
                numPathsWithPositiveFlow++;
                bool edgesAdded = flowGraph.Augment(null, null);
                flowGraph.AdjustNodePotentials();
                flowGraph.CheckReducedCosts();
                // If Augment reports no added edges, the loop also ends, after the potentials have
                // been adjusted for this last augmentation.
                if(!edgesAdded)
                {
                    break;
                }
                pathCost = flowGraph.FindAugmentingPathDijkstra();
            }
            return numPathsWithPositiveFlow;
        }

        /// <summary>
        /// Turns the solved yarn areas into carrier colors and YcArea entries in a fixed order:
        /// forced colors, magazin assignment, span colors, table flag reset, row write-back,
        /// technic colors, YcArea list, warp carriers, used flags. The returned list holds at most
        /// one message, for more than 40 colors used. The out array holds forced colors per YC
        /// area, or null when there are none.
        /// </summary>
        internal static List<EvidenceMessage> WriteBackYarnCarrierAreas(SpansOfOrder spansOfOrder, YarnAreaDescriptor[] flatYarnAreasOfAllColors, out int[] YcColorPerYcArea)
        {
            List<EvidenceMessage> returnMessagesList = new List<EvidenceMessage>();
            /* analyze areas flat list */
            YcColorPerYcArea = CalculateYcColorPerYcArea(flatYarnAreasOfAllColors);
            AssignMagazinColorsToYarnAreasAndTechnicColors(flatYarnAreasOfAllColors, spansOfOrder, YcColorPerYcArea, out YarnCarrierAreaColorUtils magazinColorReservator);

            // Index k of the flat descriptor array addresses YarnAreas[k] directly. ycKey has to
            // be set here because AnalyzePlatingColors, the row write-back and the YcArea pass all
            // read it.
            for (int k = 0; k < flatYarnAreasOfAllColors.Length; k++)
            {
                spansOfOrder.YarnAreas[k].ycKey = (Key16)flatYarnAreasOfAllColors[k].MagazinOrTechnicOrYcColorIndex;
            }

            // All three steps set YcaColorIndexToWrite on spans. Plating and multisystem spans get
            // a variant index that replaces the value written first, so the order matters.
            AssignMagazinColorsToSpans(spansOfOrder, flatYarnAreasOfAllColors);
            AnalyzePlatingColors(spansOfOrder);
            AnalyzeMultisystemColors(spansOfOrder);

            // Used flags are cleared here and set again by
            // SetUsedFlagsAndYarnColorsAtMagazinColors near the end, so table entries that no YC
            // area uses any more stay cleared.
            ClearAllUsedFlags(spansOfOrder.ColorFactory.ycTable, spansOfOrder.ColorFactory.tcTable);
            // Rows are written here, so they see ycKey as set from the descriptors above, before
            // the technic mapping below replaces ycKey on technic-colored areas.
            WriteBackColorsFromLinkedSpans(spansOfOrder, spansOfOrder.ColorFactory.order);
            spansOfOrder.ColorFactory.ClearUnusedMultisystemYCColors();
            spansOfOrder.ColorFactory.ClearAllPlatingYcColors();
            spansOfOrder.ColorFactory.ClearAllPlatingYcColors();
            spansOfOrder.ColorFactory.WriteBackPlatingAndMultisystemVariants();

            /* colors for technic colors */
            Dictionary<Key16, Key16> techColor2color = new Dictionary<Key16, Key16>();
            // Each technic design color maps once to a carrier: its assigned key if that is a yarn
            // carrier color, otherwise a freshly reserved magazin color. The dictionary makes
            // every area of that technic color share the result, and it is reused for the YcArea
            // pass further down.
            foreach (YarnArea yarnArea in spansOfOrder.YarnAreas)
            {
                if (yarnArea.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    if (!techColor2color.ContainsKey(yarnArea.DesignColorKey))
                    {
                        ITableItemRefTechnicColor tech = spansOfOrder.ColorFactory.tcTable[yarnArea.DesignColorKey];
                        if (tech.AssignedYarnCarrierKey.Key != Key16.Empty.Key && tech.AssignedYarnCarrierKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                        {
                            techColor2color.Add(yarnArea.DesignColorKey, tech.AssignedYarnCarrierKey);
                        }
                        else
                        {
                            techColor2color.Add(yarnArea.DesignColorKey, (Key16)magazinColorReservator.ReserveColor());
                        }
                    }
                    yarnArea.ycKey = techColor2color[yarnArea.DesignColorKey];
                }
            }

            /* transform flat list an areas per color into a list of areas per pattern */
            int NumYcAreas = -1;
            // NumYcAreas is the highest YcAreaIndex; with an empty yarn area array it stays -1 and
            // the arrays below get length 0. Example: indices 0, 2 and 2 give 3 YcArea entries,
            // and entry 1 keeps a default design key because no yarn area uses it.
            if(spansOfOrder.YarnAreas != null && spansOfOrder.YarnAreas.Length > 0)
            {
                NumYcAreas = spansOfOrder.YarnAreas.Max(a => a.YcAreaIndex);
            }
            Key16[] DesignColorIndexOfYcArea = new Key16[NumYcAreas + 1];
            foreach (YarnArea yarnArea in spansOfOrder.YarnAreas)
            {
                // When several yarn areas share an index, the design color of the last one wins.
                DesignColorIndexOfYcArea[yarnArea.YcAreaIndex] = yarnArea.DesignColorKey;
            }

            spansOfOrder.YcAreas = new List<YcArea>(NumYcAreas + 1);
            for (int k = 0; k < NumYcAreas + 1; k++)
            {
                var ycArea = new YcArea(k, DesignColorIndexOfYcArea[k]);
                ycArea.Usage = YcAreaUsage.InPattern;
                spansOfOrder.YcAreas.Add(ycArea);
            }

            // For each YC area, the first-row direction comes from its non-technic yarn area with
            // the smallest first row. int.MaxValue marks no candidate yet, and on equal rows the
            // earlier area is kept.
            int[] firstRowPerYcArea = new int[NumYcAreas + 1];
            for (int k = 0; k < firstRowPerYcArea.Length; k++)
            {
                firstRowPerYcArea[k] = int.MaxValue;
            }

            foreach (YarnArea yarnArea in spansOfOrder.YarnAreas)
            {
                YcArea ycArea = spansOfOrder.YcAreas[yarnArea.YcAreaIndex];
                if (yarnArea.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    // Technic areas store the carrier key as a number in AssignedYarnCarrierIndex,
                    // while other areas keep the key itself in ycOrMagazinKey.
                    ycArea.AssignedYarnCarrierIndex = yarnArea.ycKey.Key;
                }
                else
                {
                    ycArea.ycOrMagazinKey = yarnArea.ycKey; // for CAM
                    if (yarnArea.firstRowOfYarnAreaInRecolorSlimState < firstRowPerYcArea[yarnArea.YcAreaIndex])
                    {
                        firstRowPerYcArea[yarnArea.YcAreaIndex] = yarnArea.firstRowOfYarnAreaInRecolorSlimState;
                        ycArea.knittingDirectionInFirstRow = yarnArea.knittingDirectionInFirstRow;
                    }
                }
            }

            // reload carriers
            spansOfOrder.LoadAll_IsForceUseForMachine_AndAll_IsFromSintralFunction_YarnCarriers(spansOfOrder.ColorFactory.order.PatternProject);

            // Forced colors are widened with -1 so that later lookups by YcAreaIndex stay inside
            // the array; a null array stays null.
            if (YcColorPerYcArea != null && (spansOfOrder.YcAreas.Count > YcColorPerYcArea.Length))
            {
                // extend the forced colors to the number of yc areas
                var COpy = YcColorPerYcArea;
                YcColorPerYcArea = new int[spansOfOrder.YcAreas.Count];
                COpy.CopyTo(YcColorPerYcArea, 0);

                for (int k = COpy.Length; k < YcColorPerYcArea.Length; k++)
                {
                    YcColorPerYcArea[k] = -1;
                }
            }

            // Second technic pass over the YcArea entries: it fills a missing carrier index (0)
            // and replaces a ycOrMagazinKey that still has technic type, reusing the mapping from
            // the yarn area pass. Unlike that pass, an assigned key is taken here whenever it is
            // not empty, whatever its type.
            for (int i = 0; i < spansOfOrder.YcAreas.Count; i++)
            {
                YcArea ycArea = spansOfOrder.YcAreas[i];
                if (ycArea.DesignColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    if (ycArea.AssignedYarnCarrierIndex == 0 || ycArea.ycOrMagazinKey.GetTableColorType() == TableColorTypes.TechnicColor) // the second check is for an extreme edge case due a bug we had with multisystem colors with one submember only
                    {
                        if (!techColor2color.ContainsKey(ycArea.DesignColorKey))
                        {
                            Key16 ycColor = spansOfOrder.ColorFactory.tcTable[ycArea.DesignColorKey].AssignedYarnCarrierKey;
                            if (ycColor.Key != Key16.Empty.Key)
                            {
                                techColor2color.Add(ycArea.DesignColorKey, ycColor);
                            }
                            else
                            {
                                techColor2color.Add(ycArea.DesignColorKey, (Key16)magazinColorReservator.ReserveColor());
                            }
                        }
                        if(ycArea.ycOrMagazinKey.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            // extreme edge case, the second check is for an edge case due a bug we had with multisystem colors with one submember only
                            ycArea.ycOrMagazinKey = techColor2color[ycArea.DesignColorKey];
                        }
                        if(ycArea.AssignedYarnCarrierIndex == 0)
                        {
                            ycArea.AssignedYarnCarrierIndex = techColor2color[ycArea.DesignColorKey].Key;
                        }
                    }

                }
            }

            if (spansOfOrder.WarpYcColors != null)
            {
                // Each warp carrier with no YcArea of the same design key gets one appended,
                // numbered by the current count, so YcArea indices stay equal to list positions.
                foreach (Key16 wyc in spansOfOrder.WarpYcColors)
                {
                    if (!spansOfOrder.YcAreas.Any(a => a.DesignColorKey.Key == wyc.Key))
                    {
                        YcArea ycArea = new YcArea(spansOfOrder.YcAreas.Count, wyc);
                        ycArea.ycOrMagazinKey = wyc;
                        ycArea.isWarpYc = true;
                        ycArea.Usage |= YcAreaUsage.FromWarpYc;

                        spansOfOrder.YcAreas.Add(ycArea);
                    }
                }
            }

            // Runs after the warp entries are appended, so their carriers get flags too; the
            // forced colors are still complete at this point and are trimmed only afterwards.
            SetUsedFlagsAndYarnColorsAtMagazinColors(spansOfOrder.YcAreas, spansOfOrder.ColorFactory.order, YcColorPerYcArea);

            // check fixed magazin colors
            if (YcColorPerYcArea != null)
            {
                // After use, forced entries in 129..168 are reset to -1 in the out array, so the
                // caller sees only forced colors outside that range.
                for (int k = 0; k < YcColorPerYcArea.Length; k++)
                {
                    if (YcColorPerYcArea[k] >= 129 && YcColorPerYcArea[k] <= 168)
                    {
                        YcColorPerYcArea[k] = -1; // do not flag magazin colors as given from the recolor dialog
                    }
                }
            }

            // 40 is the size of the range 129..168 handed to the reservator. Going over it adds a
            // message, but the method still returns normally with all assignments made.
            int MaxNumColors = 40;
            int NumColorsUsed = magazinColorReservator.NumColorsUsed;
            if (NumColorsUsed > MaxNumColors)
            {
                YCA_CalculationFailedToManyAreasTotalMessage yca_CalculationFailedToManyAreasMessage = new YCA_CalculationFailedToManyAreasTotalMessage(NumColorsUsed, null);
                returnMessagesList.Add(yca_CalculationFailedToManyAreasMessage);
            }
            return returnMessagesList;
        }

        /// <summary>
        /// For every Area returns -1 when no color is forced, else returns the color index o the color that is forced.
        /// </summary>
        /// <param name="flatYarnAreasOfAllColors"></param>
        /// <returns></returns>
        internal static int[] CalculateYcColorPerYcArea(YarnAreaDescriptor[] flatYarnAreasOfAllColors)
        {
            // Maps each YC area number to its single forced color, or to -1 once two different
            // colors are seen for that area. Only yarn areas with exactly one UiYarnArea
            // contribute a color.
            Dictionary<int, int> ycColorOfYcArea = new Dictionary<int, int>();

            foreach (YarnAreaDescriptor yarnArea in flatYarnAreasOfAllColors)
            {
                int yarnCarrierAreaNumber = yarnArea.YcAreaIndex;
                int ycColorCausingArea = -1;
                if (yarnArea.UiYarnAreas != null && yarnArea.UiYarnAreas.Count > 0 && yarnArea.UiYarnAreas.Count == 1)
                {
                    ycColorCausingArea = yarnArea.UiYarnAreas[0].ycIndex;
                }

                // Areas without a number (-1) are ignored, and only colors in 0x41..0x80 or
                // 0x81..0xa8 count; 0x81..0xa8 equals 129..168, the magazin range used elsewhere
                // in this class.
                if (yarnCarrierAreaNumber >= 0)
                {
                    if ((ycColorCausingArea >= 0x41 && ycColorCausingArea <= 0x80)
                        || (ycColorCausingArea >= 0x81 && ycColorCausingArea <= 0xa8)
                        )
                    {
                        if (ycColorOfYcArea.ContainsKey(yarnCarrierAreaNumber))
                        {
                            // A conflict is permanent, because -1 differs from every accepted
                            // color. Example: colors 0x90, 0x90 and 0x50 in area 0 leave -1.
                            if (ycColorOfYcArea[yarnCarrierAreaNumber] != ycColorCausingArea)
                            {
                                ycColorOfYcArea[yarnCarrierAreaNumber] = -1;
                            }
                        }
                        else
                        {
                            ycColorOfYcArea.Add(yarnCarrierAreaNumber, ycColorCausingArea);
                        }
                    }
                }
            }
            if (ycColorOfYcArea.Count == 0)
            {
                return null;
            }
            int MaxYcAreaCausinfYcColor = ycColorOfYcArea.Keys.Max();
            int MaxAreaIndex = flatYarnAreasOfAllColors.Max(a => a.YcAreaIndex);
            // The array covers every area number, not only those with a color. Example: entries
            // {0: 0x90, 2: 0x50} with largest YcAreaIndex 3 give [0x90, -1, 0x50, -1].
            int[] YcColorPerYcArea = new int[Math.Max(MaxYcAreaCausinfYcColor, MaxAreaIndex)+1];
            for (int k = 0; k < YcColorPerYcArea.Length; k++)
            {
                YcColorPerYcArea[k] = -1;
            }
            foreach (var pair in ycColorOfYcArea)
            {
                YcColorPerYcArea[pair.Key] = pair.Value;
            }
            bool IsAnyColorForced = false;
            for (int k = 0; k < YcColorPerYcArea.Length; k++)
            {
                if (YcColorPerYcArea[k] != -1)
                {
                    IsAnyColorForced = true;
                    break;
                }
            }
            // Null is returned when every entry is -1, so callers test for null instead of
            // scanning the array.
            if (IsAnyColorForced)
            {
                return YcColorPerYcArea;
            }
            return null;
        }

        /// <summary>
        /// For every span color whose YAIndex points into the flat descriptor array, takes that
        /// descriptor's chosen color. Atomic spans get it as YcaColorIndexToWrite and others get
        /// -1; with several per-color entries the last one decides.
        /// </summary>
        internal static void AssignMagazinColorsToSpans(SpansOfOrder spansOfOrder, YarnAreaDescriptor[] yarnAreas)
        {
            for (int patternIndex = 0; patternIndex < spansOfOrder.SpansOfSinglePattern.Length; patternIndex++)
            {
                foreach (var linkedYarnSegmentSpanRow in spansOfOrder.SpansOfSinglePattern[patternIndex].LinkedColorRows)
                {
                    foreach (LinkedYarnSegmentSpan span in linkedYarnSegmentSpanRow)
                    {
                        foreach (LinkedYarnSegmentSpan.PerColorData colorData in span.dataPerColor)
                        {
                            if (colorData.YAIndex >= 0)
                            {
                                YarnAreaDescriptor yarnArea = yarnAreas[colorData.YAIndex];
                                int magazinOrTechnicColor = yarnArea.MagazinOrTechnicOrYcColorIndex;

                                span.originalSpan.GetDataForColor(colorData.ExpandedColor.Color.ColorIndexWithoutSubcolor);
                            
                                if (span.Color.IsAtomic)
                                {
                                    span.YcaColorIndexToWrite = magazinOrTechnicColor;
                                }
                                else
                                {
                                    span.YcaColorIndexToWrite = -1; // this span is multi-system, multi-system colors do not have a yca color, the color is taken from one of the submembers
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Handles each group of connected spans through its first span. Its original color and
        /// SecondMSVariant flag pick the variant whose members carry assigned magazin colors. That
        /// variant is renamed with its 1-based position in Variants, and every span of the group
        /// writes the variant's index.
        /// </summary>
        internal static void AnalyzeMultisystemColors(SpansOfOrder spansOfOrder)
        {
            for (int attribute_map_index = 0; attribute_map_index < spansOfOrder.SpansOfSinglePattern.Length; attribute_map_index++)
            {
                foreach (List<LinkedYarnSegmentSpan> list in    spansOfOrder.SpansOfSinglePattern[attribute_map_index].ConnectedLinkedSpanRows)
                {
                    LinkedYarnSegmentSpan first_span_of_connected_spans = list[0];
                    ColorEntry uiColor0 = first_span_of_connected_spans.originalSpan.Color;

                    int first_or_second_variant_index = 0;
                    if ((first_span_of_connected_spans.linkedSpanFlags & LinkedSpanFlags.SecondMSVariant) != 0)
                    {
                        first_or_second_variant_index = 1;
                    }

                    if (uiColor0.IsMultiSystem)
                    {
                        // rename color, due to naming conventions within yarn areas
                        var colorsUsed = uiColor0.MemberColorsWithAssignedMagzinColor(first_or_second_variant_index).ToArray();
                        ColorEntry uiColor = uiColor0.FindColor(colorsUsed);

                        // IndexOf returns -1 for a color not in Variants, which shows up as number
                        // 0 in the name.
                        int number = uiColor0.Variants.ToList().IndexOf(uiColor) + 1;

                        uiColor.Name = uiColor0.Name + " - YC " + number.ToString();

                        foreach(var span in list)
                        {
                            span.YcaColorIndexToWrite = uiColor.ColorIndex;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Needs ycKey on YarnAreas, since each span's per-color data is paired with its yarn
        /// area's carrier key to pick a variant. Plating spans get a renamed variant index to
        /// write. Multisystem spans instead store a magazin color on their member color: by plating
        /// variant for the plating kinds, or straight from the first yarn area's ycKey for the
        /// magazin and yarn kinds.
        /// </summary>
        internal static void AnalyzePlatingColors(SpansOfOrder spansOfOrder)
        {
            for (int patternIndex = 0; patternIndex < spansOfOrder.SpansOfSinglePattern.Length; patternIndex++)
            {
                foreach (LinkedYarnSegmentSpanRow LinkedYarnSegmentSpanRow in spansOfOrder.SpansOfSinglePattern[patternIndex].LinkedColorRows)
                {
                    foreach (LinkedYarnSegmentSpan span in LinkedYarnSegmentSpanRow)
                    {
                        var uiColor0 = span.originalSpan.Color;
                        if (uiColor0.IsPlating)
                        {
                            var selectedMainColors = span.dataPerColor.Select(s => new ColorEntry.ActiveColorInfo(s.ExpandedColor.Color, spansOfOrder.YarnAreas[s.YAIndex].ycKey.Key)).ToArray();

                            // rename colors with yarn areas
                            ColorEntry  plating = uiColor0.FindColor(selectedMainColors);
                            int number = uiColor0.Variants.ToList().IndexOf(plating) + 1;

                            plating.Name = uiColor0.Name + " - YC " + number.ToString();
                            span.YcaColorIndexToWrite = plating.ColorIndex;
                        }
                        else if (uiColor0.IsMultiSystem)
                        {
                            // save mapping of magazin colors to multisystem colors color to modified color entry
                            if(uiColor0.ColorKind == ColorChecker.ColorKind.MsOkPlatingYarnColors || uiColor0.ColorKind == ColorChecker.ColorKind.MsOkPlatingYcColors)
                            {
                                var selectedMainColors = span.dataPerColor.Select(s => new ColorEntry.ActiveColorInfo(s.ExpandedColor.Color, spansOfOrder.YarnAreas[s.YAIndex].ycKey.Key)).ToArray();
                                ColorEntry.ExpandedColor pea = span.dataPerColor[0].ExpandedColor;
                                var plating = pea.PlatingColor.FindColor(selectedMainColors);
                                pea.MultisystemColor.SetMagazinColorForMemberColor(pea.MultisystemIndex, plating.ColorIndexWithoutSubcolor, 0);
                            }
                            else if(uiColor0.ColorKind == ColorChecker.ColorKind.MsOkMagazinOrYC || uiColor0.ColorKind == ColorChecker.ColorKind.MsOkYarnColor)
                            {
                                LinkedYarnSegmentSpan.PerColorData[] colorDatas = span.dataPerColor.ToArray();

                                var pea = span.dataPerColor[0].ExpandedColor;
                                int YcIndex = 0;
                                // The second multisystem variant writes slot 1 and the first
                                // writes slot 0; the plating branch above always writes slot 0.
                                if ((span.linkedSpanFlags & LinkedSpanFlags.SecondMSVariant) != 0)
                                {
                                    YcIndex = 1;
                                }
                                pea.MultisystemColor.SetMagazinColorForMemberColor(pea.MultisystemIndex, (spansOfOrder.YarnAreas[colorDatas[0].YAIndex].ycKey.Key), YcIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function combines yarn areas from different colors. This is required when areas spans multiple colors.
        /// This function sets the field MagazinOrTechnicOrYcColorIndex of every yarn area.
        /// </summary>
        /// <param name="yarnAreas"></param>
        /// <param name="spansOfOrder"></param>
        internal static void AssignMagazinColorsToYarnAreasAndTechnicColors(YarnAreaDescriptor[] yarnAreas, SpansOfOrder spansOfOrder, int[] YcColorPerYcArea, out YarnCarrierAreaColorUtils magazinColorReservator)
        {
            // magazin colors 129-168
            int FirstYCColor = 129;
            // 0xA8 is 168, so the candidate list holds the 40 values 129..168 in ascending order.
            int LastYCColor = 0xA8;

            // One flag per low byte of a color. It is set for every yarn area's color, every
            // magazin color already held by a technic color and every forced magazin color, and it
            // is passed with the candidates to the reservator.
            bool[] DesignColorIsUsedMask = new bool[0x100];

            int[] magazinColors = new int[LastYCColor - FirstYCColor + 1];
            for (int k = 0; k < magazinColors.Length; k++)
            {
                int number = FirstYCColor + k;
                magazinColors[k] = number;
            }

            int largestAreaIndex = 0;

            foreach (YarnAreaDescriptor yarnArea in yarnAreas)
            {
                int numeric = yarnArea.Color & 0xff;
                DesignColorIsUsedMask[numeric] = true;
                // Ends one above the highest YcAreaIndex, which is the number of merge lists to
                // create.
                largestAreaIndex = Math.Max(largestAreaIndex, yarnArea.YcAreaIndex + 1);
            }
            foreach (ITableItemRefTechnicColor technicColor in spansOfOrder.ColorFactory.tcTable)
            {
                if (technicColor.AssignedYarnCarrierKey.GetTableColorType() == TableColorTypes.MagazinColor)
                {
                    DesignColorIsUsedMask[technicColor.AssignedYarnCarrierKey.Key] = true;
                }
            }
            if (YcColorPerYcArea != null)
            {
                // mark yc areas as used, so they will not be given to unassigned yarn areas
                foreach (int color in YcColorPerYcArea)
                {
                    Key16 ycColor = (Key16)color;
                    if (ycColor.GetTableColorType() == TableColorTypes.MagazinColor)
                    {
                        DesignColorIsUsedMask[ycColor.Key]= true;
                    }
                }
            }

            magazinColorReservator = new YarnCarrierAreaColorUtils(magazinColors, DesignColorIsUsedMask, null);

            // analyze areas, which wants to merge and assign magazin colors
            List<MergeList> areasOfOneColors = new List<MergeList>(largestAreaIndex);
            for (int k = 0; k < largestAreaIndex; k++)
            {
                areasOfOneColors.Add(new MergeList());
            }

            // sort diversly colored yarn areas into lists of the yarn areas they represent
            for (int k = 0; k < yarnAreas.Length; k++)
            {
                YarnAreaDescriptor yarnArea = yarnAreas[k];
                // Each descriptor needs a YcAreaIndex of 0 or more here, as it indexes the list
                // directly.
                areasOfOneColors[yarnArea.YcAreaIndex].yarnAreasToMerge.Add(k);
            }
            // Lists for numbers that no descriptor uses are dropped, so a list's position no
            // longer equals its area number; the code below goes back through the descriptors
            // whenever it needs that number.
            for (int k = areasOfOneColors.Count - 1; k >= 0; k--)
            {
                if (areasOfOneColors[k].yarnAreasToMerge.Count == 0)
                {
                    areasOfOneColors.RemoveAt(k);
                }
            }
            largestAreaIndex = areasOfOneColors.Count;
            // Sorting by the left column of the first span of each list's first descriptor makes
            // the loops below, and so the color reservations, run from the leftmost area to the
            // right. Each list's first descriptor must have at least one span.
            areasOfOneColors.Sort((MergeList a, MergeList b) => yarnAreas[a.yarnAreasToMerge[0]].Spans[0].LeftColTimes2 - yarnAreas[b.yarnAreasToMerge[0]].Spans[0].LeftColTimes2 );

            // merge colors
            int[] colorCounts = new int[256];
            for (int area = 0; area < largestAreaIndex; area++)
            {
                for (int yarnArea = 0; yarnArea < areasOfOneColors[area].yarnAreasToMerge.Count; yarnArea++)
                {
                    int numeric = yarnAreas[areasOfOneColors[area].yarnAreasToMerge[yarnArea]].Color;
                    bool isMoveable = false;
                    // Colors 65..128 may replace an entry already in the merge list, while other
                    // colors are placed only into a free slot (see MergeList.AddColor).
                    if(numeric >= 65 && numeric <= 128)
                    {
                        isMoveable = true;
                    }
                    areasOfOneColors[area].AddColor(numeric, isMoveable);
                }
                foreach(var colorNumberPair in areasOfOneColors[area].Colors)
                {
                    int test = colorNumberPair.Item1&0xff;
                    colorCounts[test] = colorCounts[test] + 1;
                }
            }

            for (int k = 0; k < largestAreaIndex; k++)
            {
                foreach (var colorNumberPair in areasOfOneColors[k].Colors)
                {
                    // The switch looks only at the low byte, while SetMagazinColor matches the
                    // full stored value.
                    switch (((Key16)(colorNumberPair.Item1 & 0xff)).GetTableColorType())
                    {
                        case TableColorTypes.YarnColor:
                            {
                                int YCColorGivenOutside = -1;
                                // The forced color is taken from the area of the list's first
                                // descriptor, with bounds checks because the forced array may be
                                // shorter than the area numbers.
                                if(YcColorPerYcArea != null && areasOfOneColors[k].yarnAreasToMerge.Count > 0)
                                {
                                    var ycindex = areasOfOneColors[k].yarnAreasToMerge[0];
                                    if(ycindex >= 0 && ycindex < yarnAreas.Length)
                                    {
                                        var ycAreasIndex = yarnAreas[ycindex].YcAreaIndex;
                                        if(ycAreasIndex >= 0 && ycAreasIndex < YcColorPerYcArea.Length)
                                        {
                                            YCColorGivenOutside = YcColorPerYcArea[ycAreasIndex];
                                        }
                                    }
                                }
                                // check whether to use a color given by the recolor dialog
                                if (YCColorGivenOutside >= 129 && YCColorGivenOutside <= 168)
                                {
                                    // A forced color in 129..168 is used as it is; any other yarn
                                    // color reserves a new magazin color.
                                    areasOfOneColors[k].SetMagazinColor(colorNumberPair.Item1, YCColorGivenOutside);
                                }
                                else
                                {
                                    areasOfOneColors[k].SetMagazinColor(colorNumberPair.Item1, magazinColorReservator.ReserveColor());
                                }
                            }
                            break;
                        case TableColorTypes.MagazinColor:
                            // Magazin and carrier colors are their own magazin color; the
                            // remaining types get none and keep -1.
                            areasOfOneColors[k].SetMagazinColor(colorNumberPair.Item1, colorNumberPair.Item1);
                            break;
                        case TableColorTypes.YarnCarrierColor:
                            areasOfOneColors[k].SetMagazinColor(colorNumberPair.Item1, colorNumberPair.Item1);
                            break;

                        case TableColorTypes.None:
                        case TableColorTypes.PlatingYcColor:
                        case TableColorTypes.TechnicColor:
                        case TableColorTypes.PlatingColor:
                        case TableColorTypes.MultiSystemColor:
                        case TableColorTypes.MultiSystemYcColor:
                        case TableColorTypes.SpecialColor:
                            break;
                    }
                }

                // determine magazin/Ya color to use by priority
                // use the last assigned magazin color, else the last original color
                int YarnColorUIIndex = -1; // get YarnColor or YC color from any yarn area, should be the same
                int YarnColorUIIndexAlt = -1; // any assigned magazin color
                // Colors yields at most two pairs, slot 0 first, so the later slot wins both
                // choices. Example: pairs (201, -1) and (70, 140) give 140, and pairs (201, -1)
                // and (50, -1) give 50.
                foreach (var colorIndexPair in areasOfOneColors[k].Colors)
                {
                    YarnColorUIIndex = colorIndexPair.Item1;
                    if (colorIndexPair.Item2 != -1)
                    {
                        YarnColorUIIndexAlt = colorIndexPair.Item2;
                    }
                }
                if(YarnColorUIIndexAlt == -1)
                {
                    YarnColorUIIndexAlt = YarnColorUIIndex;
                }

                if (YarnColorUIIndexAlt != -1)
                {
                    // Every descriptor in the list gets the same value, whatever its own design
                    // color, which is how one YC area ends up with a single color.
                    foreach(int listIndex in areasOfOneColors[k].yarnAreasToMerge)
                    {
                        yarnAreas[listIndex].MagazinOrTechnicOrYcColorIndex = YarnColorUIIndexAlt;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps up to two candidate colors for one YC area, each slot with its own magazin color;
        /// -1 marks an empty slot in both arrays.
        /// </summary>
        class MergeList
        {
            internal List<int> yarnAreasToMerge = new List<int>();
            private int[] mergeListColors = new int[2];
            private int[] magazinColors   = new int[2];

            internal MergeList()
            {
                yarnAreasToMerge = new List<int>();

                mergeListColors = new int[2];
                for (int k = 0; k < mergeListColors.Length; k++)
                {
                    mergeListColors[k] = -1;
                    magazinColors[k] = -1;
                }
            }

            /// <summary>
            /// The first color fills slot 0. When slot 0 holds 201 and the new color does not, slot
            /// 1 takes it if free, or when doWritealways is set. Otherwise a doWritealways color
            /// replaces slot 0, or fills slot 1 when slot 0 is 201, and any other color is dropped.
            /// Example: 201, 70 (movable), 80 (movable) leave 201 and 80; 50 then 70 (movable)
            /// leaves 70; 50 then 55 (not movable) leaves 50.
            /// </summary>
            internal void AddColor(int color, bool doWritealways)
            {
                if (mergeListColors[0] == -1)
                {
                    mergeListColors[0] = color;
                    return;
                }
                else if (mergeListColors[0] == 201 && color != 201)
                {
                    // write only if color is still free
                    if (mergeListColors[1] == -1)
                    {
                        mergeListColors[1] = color;
                        return;
                    }
                    if (doWritealways)
                    {
                        mergeListColors[1] = color; // those are primary colors with highest priority with respect to magazin color auto assignment 
                        return;
                    }
                }
                else if (doWritealways)
                {
                    if (mergeListColors[0] == 201)
                    {
                        mergeListColors[1] = color;
                        return;
                    }
                    else
                    {
                        mergeListColors[0] = color;
                    }
                }

            }

            /// <summary>
            /// Every slot holding originalColor gets the magazin color, both slots if both match;
            /// with no match nothing changes.
            /// </summary>
            internal void SetMagazinColor(int originalColor, int magazinColor)
            {
                for (int k = 0; k < mergeListColors.Length; k++)
                {
                    if (mergeListColors[k] == originalColor)
                    {
                        magazinColors[k] = magazinColor;
                    }
                }
            }

            /// <summary>
            /// Yields only filled slots, slot 0 before slot 1, each paired with its magazin color
            /// or -1.
            /// </summary>
            internal System.Collections.Generic.IEnumerable<(int, int)> Colors
            {
                get
                {
                    for (int k = 0; k < mergeListColors.Length; k++)
                    {
                        if (mergeListColors[k] != -1)
                        {
                            yield return (mergeListColors[k], magazinColors[k]);
                        }
                    }
                }
            }
        }
            
        /// <summary>
        /// Graph with edge data of type SpanLink, which is what UserData holds on connect edges and
        /// what CopyFlowValuesToLinks writes flow into.
        /// </summary>
        class FlowGraph : SimpleGenericGraph<int, SpanLink> 
        {
            public FlowGraph()
            {

            }
        }

        /// <summary>
        /// Sums scores for each active color instance; BestScore returns the largest sum, or 0 when
        /// there are no entries or every sum is 0 or less.
        /// </summary>
        class MultisystemColorInstanceScore
        {
            internal Dictionary<ColorEntry.ActiveColorInfo, long> Scores;

            internal MultisystemColorInstanceScore() { Scores = new Dictionary<ColorEntry.ActiveColorInfo, long>(); }
            internal void AddScore(ColorEntry.ActiveColorInfo other, int scoreToAdd)
            {
                if (!Scores.ContainsKey(other))
                {
                    Scores.Add(other, (long)0);
                }
                Scores[other] += scoreToAdd;
            }

            internal long BestScore()
            {
                long num = (long)0;
                foreach (KeyValuePair<ColorEntry.ActiveColorInfo, long> pair in this.Scores)
                {
                    if (pair.Value > num)
                    {
                        num = pair.Value;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// Column span with inclusive ends, paired with a multisystem color and one of its
        /// instances.
        /// </summary>
        struct SimpleSpan
        {
            internal int Left;
            internal int Right;
            internal ColorEntry MultisystemColor;
            internal ColorEntry.ActiveColorInfo MultisystemInstance;

            internal SimpleSpan(int left, int right, ColorEntry multisystemColor, ColorEntry.ActiveColorInfo multisystemInstance)
            {
                Left = left;
                Right = right;
                MultisystemColor = multisystemColor;
                MultisystemInstance = multisystemInstance;
            }

            /// <summary>
            /// Both ends are inclusive. Example: [2,5] and [4,9] overlap on 4..5, giving 2, while
            /// [2,3] and [5,6] give 0; Width of [2,5] is 4.
            /// </summary>
            internal int OverlappWidth(SimpleSpan other)
            {
                int overlappLeft = Math.Max(this.Left, other.Left);
                int overlappRight = Math.Min(this.Right, other.Right);
                if(overlappRight >= overlappLeft)
                {
                    return overlappRight - overlappLeft + 1;
                }
                else
                {
                    return 0;
                }
            }

            internal int Width
            {
                get
                {
                    return (this.Right - this.Left + 1);
                }
            }
        }

        /// <summary>
        /// Resets the used flag and assigned yarn color of every carrier table item and the used
        /// flag of every technic color, so SetUsedFlagsAndYarnColorsAtMagazinColors can later mark
        /// only what the current YC areas use.
        /// </summary>
        internal static void ClearAllUsedFlags(ITableRefYc ycTable, ITableRefTechnicColor tcTable)
        {
            foreach (ITableItemRefYc YCItem in ycTable)
            {
                YCItem.YcData.IsUsedByDesignColor = false;
                YCItem.AssignedYarnColor = Key16.Empty;
            }
            foreach (ITableItemRefTechnicColor TCItem in tcTable)
            {
                TCItem.IsUsedByTechnicalColor = false;
            }
        }

        /// <summary>
        /// For each YC area, updates the recolor tables according to the type of its
        /// ycOrMagazinKey. Magazin items get a used flag and a yarn color, or mark a technic color;
        /// carrier items are handled by the area's usage flags. A forced carrier color can first
        /// move a magazin item onto that carrier through IYcViewBusiness.
        /// </summary>
        internal static void SetUsedFlagsAndYarnColorsAtMagazinColors(List<YcArea> ycAreas, IOrderData order, int[] YcColorPerYcArea)
        {
            var ycViewBiz = DependencyInjectionFactory.GetInstance<IYcViewBusiness>();
            var AreasVar = order.RecolorSlimState;
            ITableRefYc YCTable = AreasVar.TableYcRecolor;
            ITableRefTechnicColor TCTable = AreasVar.TableTechnicColorRecolor;

            foreach (YcArea area in ycAreas)
            {
                Key16 ycColor = area.DesignColorKey;
                Key16 ycOrMagazinColor = area.ycOrMagazinKey;

                // SM21WriteFiles writes AssignedYarnCarrier to file if the color decomposition algorithm fails
                if (ycOrMagazinColor.Key == 0)
                {
                    // With no key recorded, the numeric AssignedYarnCarrierIndex of technic areas
                    // stands in as the key.
                    ycOrMagazinColor.Key = (ushort)area.AssignedYarnCarrierIndex;
                }

                Key16 colorFromRip = Key16.Empty;  // fixed carrier color given by the recolor dialog
                Key16 specialColorFromRip = Key16.Empty; // fixed magazin color given by the recolor dialog

                // special colors given by the recolor dialog
                if(area.YcAreaIndex < (YcColorPerYcArea != null ? YcColorPerYcArea.Length : -1))
                {
                    if(YcColorPerYcArea[area.YcAreaIndex] > 0)
                    {
                        colorFromRip = (Key16)YcColorPerYcArea[area.YcAreaIndex];
                    }
                    // A forced magazin color is kept apart as specialColorFromRip, so colorFromRip
                    // holds only forced carrier colors from here on.
                    if(colorFromRip.GetTableColorType() == TableColorTypes.MagazinColor)
                    {
                        specialColorFromRip = colorFromRip;
                        colorFromRip = Key16.Empty;
                    }
                }

                if(ycOrMagazinColor.GetTableColorType() == TableColorTypes.MagazinColor)
                {
                    ITableItemRefYc MagazinTableItem = YCTable[ycOrMagazinColor];
                    ITableItemRefYc CarrierTableItemOfFixedCarrierCamColorFromRip = null;
                    if(colorFromRip.Key != Key16.Empty.Key && colorFromRip.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                    {
                        CarrierTableItemOfFixedCarrierCamColorFromRip = YCTable[colorFromRip];
                    }

                    if (ycColor.GetTableColorType() == TableColorTypes.YarnColor || ycColor.GetTableColorType() == TableColorTypes.MagazinColor)
                    {
                        // move the magazin color to the carrier fixed by the recolor dialog
                        if(CarrierTableItemOfFixedCarrierCamColorFromRip != null)
                        {
                            // The move is done before the magazin item's flags are set below.
                            ycViewBiz.RailControlSetYarnCarrier(CarrierTableItemOfFixedCarrierCamColorFromRip, MagazinTableItem, order, SlotEditType.Move);
                        }
                        MagazinTableItem.YcData.IsUsedByDesignColor = true;
                        MagazinTableItem.AssignedYarnColor = ycColor;
                    }
                    else if (ycColor.GetTableColorType() == TableColorTypes.TechnicColor)
                    {
                        TCTable[ycColor].IsUsedByTechnicalColor = true;
                        TCTable[ycColor].AssignedYarnCarrierKey = ((ITableItemRefBase)MagazinTableItem).Key;
                    }

                    // correct knitIn for special colors with forced carriers
                    if (ycColor.GetTableColorType() == TableColorTypes.YarnColor && specialColorFromRip.Key != ((ITableItemRefBase)MagazinTableItem).Key.Key)
                    {
                        // correct placement position on swivel machines, if yc is only used by special colors
                        MagazinTableItem.BasePosition = BasePosition.Undefined;

                        // correct placement side on swivel machines, if yc is only used by special colors
                        MagazinTableItem.IsKnitInOppositeSide = false;
                    }
                }
                else if(ycOrMagazinColor.GetTableColorType() == TableColorTypes.TechnicColor)
                {

                }
                else if(ycOrMagazinColor.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                {
                    // The key already names a carrier, so its table item is updated directly,
                    // without any move.
                    ITableItemRefYc SourceTableItem = YCTable[ycOrMagazinColor];

                    if (ycColor.GetTableColorType() == TableColorTypes.TechnicColor)
                    {
                        TCTable[ycColor].IsUsedByTechnicalColor = true;
                        TCTable[ycColor].AssignedYarnCarrierKey = ((ITableItemRefBase)SourceTableItem).Key;
                    }
                    else
                    {
                        // InPattern marks the carrier as used, and FromUsedFlagChecker does too;
                        // FromYcTableIsFromSintralFunction on its own leaves the flag unchanged.
                        if ((area.Usage & YcAreaUsage.InPattern) != 0)
                        {
                            SourceTableItem.YcData.IsUsedByDesignColor = true;
                        }
                        else if ((area.Usage & YcAreaUsage.FromYcTableIsFromSintralFunction) != 0 || (area.Usage & YcAreaUsage.FromUsedFlagChecker) != 0)
                        {
                            if ((area.Usage & YcAreaUsage.FromUsedFlagChecker) != 0) SourceTableItem.YcData.IsUsedByDesignColor = true;
                            // this does not always mean that the yarn carrier is used in the pattern, but just in SINTRAL function
                            
                        }
                    }

                    // correct knitIn for special colors with forced carriers
                    if (ycColor.GetTableColorType() == TableColorTypes.YarnColor)
                    {
                        // Only yarn-colored areas write a yarn color onto the carrier and reset
                        // its knit-in side.
                        SourceTableItem.AssignedYarnColor = ycColor;
                        SourceTableItem.IsKnitInOppositeSide = false;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the order in a WriteBackSpansInfo, whose row counter starts at -1, and runs the
        /// row loop once on the calling thread.
        /// </summary>
        internal static void WriteBackColorsFromLinkedSpans(SpansOfOrder spansOfOrder, IOrderData order)
        {
            WriteBackMagazinColorsFromLinkedSpansParallel(new WriteBackSpansInfo(spansOfOrder, order));
        }

        /// <summary>
        /// Rows of all single patterns form one sequence, handed out by Interlocked.Increment on
        /// the shared counter, so no two workers sharing one WriteBackSpansInfo take the same row.
        /// Each worker's pattern cursor only moves forward, which holds because the counter only
        /// grows.
        /// </summary>
        private static void WriteBackMagazinColorsFromLinkedSpansParallel(WriteBackSpansInfo sci)
        {
            int currentPatternIndex = 0;
            int firstRowInPattern = 0;
            while (true)
            {
                int nextRowIndex = Interlocked.Increment(ref sci.rowIndex);
                if (nextRowIndex >= sci.numRows)
                {
                    break;
                }

                // find the pattern containing the next row
                while(nextRowIndex >= firstRowInPattern + sci.spansOfOrder.SpansOfSinglePattern[currentPatternIndex].Length)
                {
                    // Example: with pattern lengths 3 and 5, row 4 is at least 0 + 3, so the
                    // cursor moves to pattern 1 with first row 3 and rowInPattern becomes 1.
                    firstRowInPattern += sci.spansOfOrder.SpansOfSinglePattern[currentPatternIndex].Length;
                    currentPatternIndex += 1;
                }

                int rowInPattern = nextRowIndex - firstRowInPattern;
                WriteRowFromLinkedSpans(sci, currentPatternIndex, rowInPattern);
            }
        }

        /// <summary>
        /// Writes one row of one single pattern into the recolor rows. For every colored span it
        /// picks the color index, then writes the carrier key per column on front and rear, and the
        /// yarn area on front only. For technic colors it also patches the color index itself.
        /// </summary>
        private static void WriteRowFromLinkedSpans(WriteBackSpansInfo sci, int regionIndex, int r)
        {
            IRowData rowData = sci.order.RecolorSlimState.GetRowByIndex(r);

            // When a row map exists it replaces the row read above; a negative entry means the row
            // has no counterpart, and nothing is written.
            if(sci.rowIndexsInRecolorSlimState != null)
            {
                // the rows of the single patterns are mapped to the rows of the recolor slim state
                int indexInRecolor = sci.rowIndexsInRecolorSlimState[regionIndex][r];
                if (indexInRecolor >= 0)
                {
                    rowData = sci.order.RecolorSlimState.GetRowByIndex(indexInRecolor);
                }
                else
                {
                    return;
                }
            }

            var LinkedYarnSegmentSpans = sci.spansOfOrder.SpansOfSinglePattern[regionIndex].LinkedColorRow(r);
            // These writeable arrays reach the row only through the Set calls after the span loop,
            // so those calls must stay at the end.
            INeedleDataColorIndexRw cif = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable(); // gets color index front array of magazin colors
            INeedleDataColorIndexRw cir = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable(); // gets color index rear array of magazin colors
            INeedleDataYcDefinitionColorKeyFrontRw cyf = rowData.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            INeedleDataYcDefinitionColorKeyRearRw cyr = rowData.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
            INeedleDataYarnAreaRw ya = rowData.GetOrDefault<INeedleDataYarnArea>(NeedleDataKind.YarnArea).GetWriteable(); // gets yarn area id writeable
            INeedleDataNeedleAction na = rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront); // front-needle-action, gets action as saved in the pattern 
            INeedleDataNeedleAction na2 = rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear); // rear-needle-action, gets action as saved in the pattern 

            foreach (LinkedYarnSegmentSpan linkedSpan in LinkedYarnSegmentSpans)
            {
                if (linkedSpan.Color != null)
                {
                    ushort _colorIndex;
                    // A span with YcaColorIndexToWrite set uses it, except that atomic spans take
                    // their first yarn area's ycKey instead. A span without it falls back to its
                    // own color index.
                    if (linkedSpan.YcaColorIndexToWrite >= 0)
                    {
                        _colorIndex = (ushort)linkedSpan.YcaColorIndexToWrite;
                        if (linkedSpan.Color.IsAtomic)
                        {
                            _colorIndex = sci.spansOfOrder.YarnAreas[linkedSpan.dataPerColor[0].YAIndex].ycKey.Key;
                        }
                    }
                    else
                    {
                        _colorIndex = (ushort)linkedSpan.Color.ColorIndex;
                    }
                    linkedSpan.ColorIndexToWrite = _colorIndex;

                    uint _yarnAreaIndex = (uint)linkedSpan.YaIndexForUI;
                           
                    TableColorTypes tableColorType = ((Key16)_colorIndex).GetTableColorType();
                    Key16 key16 = Key16.Empty;
                    int leftColumn, rightColumn, leftOppositeColumn, rightOppositeColumn;
                    // Yields inclusive column ranges for the front and rear arrays from their
                    // lengths.
                    linkedSpan.CalculateRanges(cyf.Length, cyr.Length, out leftColumn, out rightColumn, out leftOppositeColumn, out rightOppositeColumn);
                    for (int c = leftColumn; c <= rightColumn; c++)
                    {
                        // key16 is reset for every column because the technic branch below ORs a
                        // high byte into it.
                        key16.Key = _colorIndex;
                        // Floats and columns whose color index is 0 keep their existing values.
                        if (na[c] != NeedleActionId.Float && cif[c].Key != 0)
                        {
                            cyf[c] = key16;
                            ya[c] = _yarnAreaIndex;
                            if (tableColorType == TableColorTypes.TechnicColor && cif[c].Key != key16.Key)
                            {
                                // The existing high byte is kept in the patched color index.
                                // Example: _colorIndex 0x00C5 and cif 0x0312 give 0x03C5.
                                key16.Key |= (ushort)(cif[c].Key & 0xff00);
                                cif[c] = key16;
                            }
                        }
                    }
                    // The rear side is written the same way but leaves the yarn area array
                    // untouched.
                    for (int c = leftOppositeColumn; c <= rightOppositeColumn; c++)
                    {
                        key16.Key = _colorIndex;
                        if (na2[c] != NeedleActionId.Float && cir[c].Key != 0)
                        {
                            cyr[c] = key16;
                            if (tableColorType == TableColorTypes.TechnicColor && cir[c].Key != key16.Key)
                            {
                                key16.Key |= (ushort)(cir[c].Key & 0xff00);
                                cir[c] = key16;
                            }
                        }
                    }

                }
            }
            rowData.Set(NeedleDataKind.ColorIndexFront, cif);
            rowData.Set(NeedleDataKind.ColorIndexRear, cir);
            rowData.Set(NeedleDataKind.YcDefinitionColorKeyFront, cyf);
            rowData.Set(NeedleDataKind.YcDefinitionColorKeyRear, cyr);
            rowData.Set(NeedleDataKind.YarnArea, ya);
        }



        /// <summary>
        /// Shared state for the row write-back: the row maps, the shared counter, the total row
        /// count and the data both sides read.
        /// </summary>
        internal class WriteBackSpansInfo
        {
            internal int[][] rowIndexsInRecolorSlimState;
            /// <summary>
            /// Starts at -1 so that the first Interlocked.Increment hands out row 0.
            /// </summary>
            internal int rowIndex;
            internal int numRows;
            internal SpansOfOrder spansOfOrder;
            internal IOrderData order;

            internal WriteBackSpansInfo(SpansOfOrder spansOfOrder, IOrderData order)
            {
                rowIndex = -1;
                numRows = spansOfOrder.SpansOfSinglePattern.Sum(s => s.Length); // number of rows of all single patterns
                this.spansOfOrder = spansOfOrder;
                this.order = order;
                // One row map per ordered single pattern, indexed first by pattern and then by
                // row.
                rowIndexsInRecolorSlimState = order.OrderedSinglePatterns.Select(s => s.RowIndexsInRecolorSlimState).ToArray();
            }
        }
    }
}
