/*
 * Small graphs are built through a nested subclass of SimpleGenericGraph that fills the node and
 * edge arrays, fixes node 0 as start and the last node as end, and then lets the base class add
 * reverse edges and attach edges to nodes. The tests call the solver's steps one by one: the
 * topological first pass, the whole Solve loop, the split of the flow into paths, and the
 * reachability marking.
 */
using System.Linq;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The flow graph the yarn area calculation solves (KnittingResolutionGraph.SolveMinCostFlowCSharp):
    // negative costs are rewards for knitting, flow is pushed along the cheapest paths as long as
    // they pay, and the paths found are numbered for the spans.
    public class MinCostFlowGraphTests
    {
        private sealed class Graph : SimpleGenericGraph<int, string>
        {
            public Graph(int nodes, params (int from, int to, long cost, int capacity)[] edges)
            {
                Nodes = new Node[nodes];
                for (int i = 0; i < nodes; i++)
                    Nodes[i] = new Node(i);
                NumNodes = nodes;
                // There is room for twice the given edges because each forward edge gets a reverse
                // edge; forward edges fill the first slots in the given order, so Edges[1] is the
                // second edge passed in.
                Edges = new Edge[2 * edges.Length];
                foreach (var (from, to, cost, capacity) in edges)
                    Edges[NumEdges++] = new Edge(this, from, to, cost, capacity);
                StartNodeIndex = 0;
                EndNodeIndex = nodes - 1;
                CreateReverseEdgeForEveryEdge();
                StoreAllEdgesAtTheirNodes();
            }

            // The solve loop of KnittingResolutionGraph.SolveMinCostFlowCSharp.
            public int Solve()
            {
                int increments = 0;
                // Dijkstra needs non-negative reduced costs, so the first path comes from a
                // topological sort that handles the negative costs, and the potentials are
                // adjusted from it before any Dijkstra run.
                FindCirclesTarjan();
                MarkAllReachableNodes();
                long dist = FindAugmentingPathTopologicalSort();
                AdjustNodePotentials();
                dist = FindAugmentingPathDijkstra();
                // A path is taken only while its cost is below zero; Augment returning false ends
                // the loop after that increment has been counted.
                while (dist < 0)
                {
                    ++increments;
                    bool more = Augment();
                    AdjustNodePotentials();
                    if (!more)
                        break;
                    dist = FindAugmentingPathDijkstra();
                }
                return increments;
            }

            /// <summary>
            /// Single throws unless exactly one forward edge joins the two nodes.
            /// </summary>
            public int FlowOf(int from, int to) => Edges.Take(NumEdges).Single(e => !e.IsReverseEdge && e.StartNode.Number == from && e.EndNode.Number == to).Flow;
        }

        [Fact]
        public void Flow_takes_every_path_that_pays_cheapest_first_and_no_path_of_zero_cost()
        {
            // 0 -> 1 -> 3 pays 5, 0 -> 2 -> 3 pays 2, the bypass 0 -> 3 pays nothing.
            var g = new Graph(4, (0, 1, -5, 1), (0, 2, -2, 1), (1, 3, 0, 1), (2, 3, 0, 1), (0, 3, 0, 2));

            Assert.Equal(-5, g.FindAugmentingPathTopologicalSort());
            Assert.Equal(new[] { 3, 1, 0 }, g.GetShortestPath());

            var solved = new Graph(4, (0, 1, -5, 1), (0, 2, -2, 1), (1, 3, 0, 1), (2, 3, 0, 1), (0, 3, 0, 2));
            // The paths worth -5 and -2 are augmented; the bypass then costs 0, which is not below
            // zero, so the count stays 2 and 0 -> 3 carries no flow.
            Assert.Equal(2, solved.Solve());
            Assert.Equal(1, solved.FlowOf(0, 1));
            Assert.Equal(1, solved.FlowOf(0, 2));
            Assert.Equal(0, solved.FlowOf(0, 3));

            // The flow is cut into numbered start-to-end paths with their costs.
            Assert.Equal(2, solved.FindAllPathWithPositiveFlowAndWritePathnumberToSpans());
            Assert.Equal(new long[] { -5, -2 }, solved.PathCost.OrderBy(c => c));
        }

        [Fact]
        public void A_cheaper_later_path_takes_back_flow_over_a_reverse_edge()
        {
            // The cheapest path 0-1-2-3 (cost -6) comes first; the best total (-7) sends 0-1-3 and
            // 0-2-3, which the second path (cost -1) reaches by sending the flow back over 2 -> 1.
            var g = new Graph(4, (0, 1, -3, 1), (0, 2, -2, 1), (1, 2, -2, 1), (1, 3, -1, 1), (2, 3, -1, 1));

            Assert.Equal(2, g.Solve());
            Assert.Equal(0, g.FlowOf(1, 2));
            Assert.Equal(1, g.FlowOf(1, 3));
            Assert.Equal(1, g.FlowOf(0, 2));
            // Only forward edges count: -3 on 0-1, -2 on 0-2 and -1 on each of 1-3 and 2-3 give
            // -7.
            long cost = g.Edges.Take(g.NumEdges).Where(e => !e.IsReverseEdge).Sum(e => e.Cost * e.Flow);
            Assert.Equal(-7, cost);
        }

        [Fact]
        public void Nodes_behind_closed_edges_are_unreachable_and_their_edges_are_closed()
        {
            // Edge 0 -> 2 has capacity 0, so node 2 cannot be reached, while node 3 still can be
            // reached through node 1.
            var g = new Graph(4, (0, 1, 1, 1), (1, 3, 1, 1), (0, 2, 1, 0), (2, 3, 1, 1));

            Assert.False(g.MarkAllReachableNodes());
            Assert.False(g.Nodes[2].IsReachable);
            Assert.True(g.Nodes[3].IsReachable);

            g.SetCapacityOfUnreachableEdgesToZero();
            var fromTwo = g.Edges.Take(g.NumEdges).Single(e => !e.IsReverseEdge && e.StartNode.Number == 2);
            // Edges leaving an unreachable node lose both capacity and residual capacity;
            // Edges[1], the edge 1 -> 3, keeps its capacity.
            Assert.Equal(0, fromTwo.Capacity);
            Assert.Equal(0, fromTwo.ResidualCapacity);
            Assert.Equal(1, g.Edges[1].Capacity);
        }
    }
}
