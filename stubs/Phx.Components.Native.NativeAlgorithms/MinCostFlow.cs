// Stand-in for the native min cost flow solver (Phx.Components.Native.NativeAlgorithms.MinCostFlow,
// part of the program's C++/CLI native library, which is not here). Only what the yarn area
// calculation (047 KnittingResolutionGraph) calls: the edge list, the solve and the flow per edge,
// the cheapest paths from one node over the residual graph, and disabling edges. It solves the same
// problems as the C# graph beside it: flow is pushed from the start node to the end node along the
// cheapest path (Bellman-Ford on the residual graph, as the costs of knitting edges are negative)
// while that path costs less than nothing.
namespace Phx.Components.Native.NativeAlgorithms
{
    public class MinCostFlow
    {
        /// <summary>
        /// One directed edge; its index in the array given to the constructor is its index in
        /// <see cref="FlowValues"/>.
        /// </summary>
        public struct Edge
        {
            public int StartNode;
            public int EndNode;
            public int Capacity;
            public long Cost;
        }

        private readonly int numNodes;
        private readonly int startNode;
        private readonly int endNode;
        private readonly Edge[] edges;

        public MinCostFlow(int maxNumNodes, int startNodeIndex, int endNodeIndex, Edge[] edges)
        {
            this.numNodes = maxNumNodes;
            this.startNode = startNodeIndex;
            this.endNode = endNodeIndex;
            this.edges = edges;
            this.FlowValues = new int[edges.Length];
        }

        /// <summary>
        /// The flow on each edge after <see cref="SolveMinCostFlow"/>.
        /// </summary>
        public int[] FlowValues { get; }

        /// <summary>
        /// Augments along cheapest paths while they have negative cost and returns how many paths
        /// were used.
        /// </summary>
        public int SolveMinCostFlow()
        {
            int increments = 0;
            // the residual edge that reaches each node: edge index, + for forward, - (index + 1) for backward
            var via = new int[numNodes];
            while (true)
            {
                long[] dist = ResidualDistances(startNode, via);

                // no path, or one that would raise the total cost
                if (dist[endNode] == long.MaxValue || dist[endNode] >= 0)
                    break;

                int amount = int.MaxValue;
                for (int n = endNode; n != startNode;)
                {
                    int v = via[n];
                    if (v >= 0)
                    {
                        amount = System.Math.Min(amount, edges[v].Capacity - FlowValues[v]);
                        n = edges[v].StartNode;
                    }
                    else
                    {
                        amount = System.Math.Min(amount, FlowValues[-v - 1]);
                        n = edges[-v - 1].EndNode;
                    }
                }
                for (int n = endNode; n != startNode;)
                {
                    int v = via[n];
                    if (v >= 0)
                    {
                        FlowValues[v] += amount;
                        n = edges[v].StartNode;
                    }
                    else
                    {
                        FlowValues[-v - 1] -= amount;
                        n = edges[-v - 1].EndNode;
                    }
                }
                ++increments;
            }
            return increments;
        }

        /// <summary>
        /// The cost of the cheapest residual path from the node given to
        /// <see cref="FindShortestPathTree"/> to each node (long.MaxValue where none leads).
        /// </summary>
        public long[] NodeDistances { get; private set; }

        /// <summary>
        /// Removes all flow, so each edge has its whole capacity again and no reverse (residual
        /// backward) edge is left to walk.
        /// </summary>
        public void ResetEdgeCapacitiesAndDisableReverseEdges()
        {
            System.Array.Clear(FlowValues, 0, FlowValues.Length);
        }

        /// <summary>
        /// Takes the edge out of every later search, as the C# graph does: no capacity, the
        /// highest cost.
        /// </summary>
        public void DisableEdge(int edgeIndex)
        {
            edges[edgeIndex].Capacity = 0;
            edges[edgeIndex].Cost = long.MaxValue;
            FlowValues[edgeIndex] = 0;
        }

        /// <summary>
        /// Computes <see cref="NodeDistances"/> from the given node over the edges that still have
        /// residual capacity (Bellman-Ford, as costs can be negative).
        /// </summary>
        public void FindShortestPathTree(int sourceNodeIndex)
        {
            NodeDistances = ResidualDistances(sourceNodeIndex, new int[numNodes]);
        }

        /// <summary>
        /// The cost of the cheapest residual path from the source to each node (long.MaxValue where
        /// none leads), by Bellman-Ford; <paramref name="via"/> gets the residual edge that reaches
        /// each node: edge index, + for forward, - (index + 1) for backward.
        /// </summary>
        private long[] ResidualDistances(int source, int[] via)
        {
            var dist = new long[numNodes];
            for (int n = 0; n < numNodes; n++)
                dist[n] = long.MaxValue;
            dist[source] = 0;
            for (int round = 0; round < numNodes; round++)
            {
                bool changed = false;
                for (int i = 0; i < edges.Length; i++)
                {
                    Edge e = edges[i];
                    if (FlowValues[i] < e.Capacity && dist[e.StartNode] != long.MaxValue && dist[e.StartNode] + e.Cost < dist[e.EndNode])
                    {
                        dist[e.EndNode] = dist[e.StartNode] + e.Cost;
                        via[e.EndNode] = i;
                        changed = true;
                    }
                    if (FlowValues[i] > 0 && dist[e.EndNode] != long.MaxValue && dist[e.EndNode] - e.Cost < dist[e.StartNode])
                    {
                        dist[e.StartNode] = dist[e.EndNode] - e.Cost;
                        via[e.StartNode] = -(i + 1);
                        changed = true;
                    }
                }
                if (!changed)
                    break;
            }
            return dist;
        }

        /// <summary>Releases the solver's memory; the stand-in holds only managed arrays.</summary>
        public void Free()
        {
            NodeDistances = null;
        }
    }
}
