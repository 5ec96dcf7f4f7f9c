using Phx.Infrastructure.Datastructures;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Datastrucure for a strongly directed graph with possibly elements associated to nodes (vertices) and edges
	/// </summary>
	/// <typeparam name="TS">Type of the data attached to the nodes</typeparam>
	/// <typeparam name="T">Type of the data attached to the edges</typeparam>
	public class SimpleGenericGraph<TS,T>
	{
		#region Node and Edge

		/// <summary>
		/// Heap element for the shortest-path searches; its heap index is Number, so each node's
		/// Number must be unique and below the heap size of NumNodes + 1.
		/// </summary>
		public class Node : ObjectHeap.IHeapElement
		{
			public long DistFromStart;
			public long PotentialForIncreasingFlow;
			public Edge FirstOutgoingEdge;
			public Edge FirstIncomingEdge;
			public Edge PrevEdge;
			public int Number;
			public long Label;
			public TS UserData;
			public bool IsReachable;

			public int NumberOfTimesInsertedIntoHeap;

			public bool IsOnStack;

			public Node(int number)
			{
				this.DistFromStart = long.MaxValue;
				this.PotentialForIncreasingFlow = 0;
				this.FirstOutgoingEdge = null;
				this.FirstIncomingEdge = null;
				this.PrevEdge = null;
				this.Number = number;
				this.Label = 0;
				this.IsReachable = true;
			}
			public override string ToString()
			{
				return "Number: " + Number.ToString() + (IsReachable ? " Reachable" : " Unreachable");
			}

			int ObjectHeap.IHeapElement.CompareTo(ObjectHeap.IHeapElement other)
			{
				Node nother = (Node)other;
				// A Label of long.MaxValue sorts after every finite label, so nodes not yet
				// reached by any edge come out last whatever their DistFromStart is.
				if (Label == long.MaxValue && nother.Label != long.MaxValue) return 1;
				if (Label != long.MaxValue && nother.Label == long.MaxValue) return -1;
				// With both labels finite or both infinite, DistFromStart decides; the topological
				// sort stores the count of pending incoming edges there, so nodes whose count
				// reached zero come out first.
				if (DistFromStart < nother.DistFromStart) return -1;
				if (DistFromStart > nother.DistFromStart) return 1;

				return 0;
			}
			int ObjectHeap.IHeapElement.GetIndex() { return Number;	}

			public IEnumerable<Edge> OutgoingEdges
			{
				get
				{
					Edge e = FirstOutgoingEdge;
					while (e != null)
					{
						yield return e;
						e = e.NextOutgoingEdge;
					}
				}
			}

			public IEnumerable<Edge> IncomingEdges
			{
				get
				{
					Edge e = FirstIncomingEdge;
					while (e != null)
					{
						yield return e;
						e = e.NextIncomingEdge;
					}
				}
			}

		}

		public class Edge
		{
			public Node StartNode;
			public Node EndNode;
			
			/// <summary>
			/// Capacity denotes the capacity in the original graph
			/// </summary>
			public int Capacity;
			/// <summary>
			/// ResidualCapacity denotes the Capacity available in the residual graph respecting the actual flow over this edge
			/// </summary>
			public int ResidualCapacity;
			public long Cost;

			/// <summary>
			/// Flow is (Capacity - ResidualCapacity) (original graph minus residual graph)
			/// </summary>
			public int Flow;

			public bool IsReverseEdge;

			public T UserData;

			/// <summary>
			/// Single linked list of outgoing edges from its nodes
			/// </summary>
			public Edge NextOutgoingEdge;
			/// <summary>
			/// Single linked list of incoming edges at its nodes
			/// </summary>
			public Edge NextIncomingEdge;

			public Edge ReverseEdge;

			// For minimum cost flow calculation

			/// <summary>
			///  after calling FindAllPathWithPositiveFlowAndWritePathnumberToSpans() this stroes the path number this
			///  edge is annotated to
			/// </summary>
			public int PathNumber;

			public int ProcessedFlow;

			public Edge OpositeEdge;

			public bool Processed;

			public string EdgeKind;

			public override string ToString()
			{
				return StartNode?.ToString() + "->" + EndNode?.ToString() + " (Flow: " + Flow.ToString() + " Capacity: " + Capacity.ToString() + 
					" ResCap: " + ResidualCapacity.ToString() + " Cost: " + Cost.ToString() + ") " + (Processed ? "Processed" : "Unprocessed") + 
					"Action: " + (EdgeKind != null ? EdgeKind : string.Empty);
			}

			public Edge(Node startNode, Node endNode, long cost, int capacity, string kind = null)
			{
				this.StartNode = startNode;
				this.EndNode = endNode;
				this.Capacity = capacity;
				this.ResidualCapacity = this.Capacity;
				this.Cost = cost;
				this.Flow = 0;
				this.IsReverseEdge = false;
				this.NextOutgoingEdge = null;
				this.NextIncomingEdge = null;
				this.ReverseEdge = null;
				this.EdgeKind = kind;
			}
			public Edge(SimpleGenericGraph<TS,T> g, int startNode, int endNode, long cost, int capacity, string kind = null)
			{
				this.StartNode = g.Nodes[startNode];
				this.EndNode = g.Nodes[endNode];
				this.Capacity = capacity;
				this.ResidualCapacity = this.Capacity;
				this.Cost = cost;
				this.Flow = 0;
				this.IsReverseEdge = false;
				this.NextOutgoingEdge = null;
				this.NextIncomingEdge = null;
				this.ReverseEdge = null;
				this.EdgeKind = kind;
			}
		}
		#endregion  // Node & Edge

		public int NumNodes;
		public int NumEdges;
		public Node[] Nodes;
		public Edge[] Edges;
		public int StartNodeIndex;
		public int EndNodeIndex;

		/// <summary>
		/// Creates for each edge (start -> end) a corresponding reverse edge (end -> start)
		/// The reverse edges have zero capacity and -cost of the forward edge
		/// </summary>
		public void CreateReverseEdgeForEveryEdge()
		{
			// The count is captured first because NumEdges grows inside the loop; without it the
			// new reverse edges would get reverse edges of their own.
			int numEdgesIteration = NumEdges;
			for (int i = 0; i < numEdgesIteration; i++)
			{
				Edge e = this.Edges[i];
				// The reverse edge starts with zero capacity and the negated cost, so sending flow
				// back along it refunds the forward cost: a forward cost of 7 gives a reverse cost
				// of -7.
				Edge newEdge = new Edge(e.EndNode, e.StartNode, -e.Cost, 0);
				newEdge.IsReverseEdge = true;
				newEdge.ReverseEdge = e;
				newEdge.UserData = e.UserData;
				e.ReverseEdge = newEdge;
				// Edges must have room for twice the original edge count, since every one of the
				// first NumEdges edges appends one reverse edge.
				Edges[NumEdges] = newEdge;
				NumEdges++;
			}
		}

		/// <summary>
		/// Stores all edges at their nodes being part of the single linked lists in node.FirstOutgoingEdge and node.FirstIncomingEdge
		/// </summary>
		public void StoreAllEdgesAtTheirNodes()
		{
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				Node startNode = e.StartNode;
				// Edges are pushed at the head of each list, so a node's list runs in the reverse
				// of Edges order. Calling this twice links every edge again and produces cycles in
				// the lists.
				e.NextOutgoingEdge = startNode.FirstOutgoingEdge;
				startNode.FirstOutgoingEdge = e;

				Node endNode = e.EndNode;
				e.NextIncomingEdge = endNode.FirstIncomingEdge;
				endNode.FirstIncomingEdge = e;
			}
		}

		/// <summary>
		/// Takes all positive flows with negative cost edge and adds the max negative cost to that
		/// flow makig the cost of these cycles 0 in each case
		/// </summary>
		/// <param name="costToAddToNegative">The value to add to all positive flow negative edges to eliminate negative costs</param>
		public void CorrectNegativeCostsOnPositiveFlows(long costToAddToNegative)
		{
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				// Only edges that carry flow get their cost raised; a cost of -5 with 8 added
				// becomes 3.
				if (e.Flow > 0)
				{
					if (e.Cost < 0)
						e.Cost += costToAddToNegative;
				}
			}
		}


        /// <summary>
        /// Finds all flow paths from start to end and writes the PathNumber to the edges
        /// </summary>
        /// <returns>The number of paths found</returns>
        public int FindAllPathWithPositiveFlowAndWritePathnumberToSpans()
        {
            int PathNum;
            Node Current;
            Edge nextE;
            bool found;

            PathNum = 0;

            for (int i = 0; i < NumEdges; i++)
            {
                // ProcessedFlow counts how many units of an edge's flow earlier paths have already
                // used up, so one edge with a flow of 2 can belong to two paths.
                Edges[i].ProcessedFlow = 0;
                Edges[i].PathNumber = -1;
            }

            found = true;

            while (found)
            {
                found = false;
                Current = Nodes[this.StartNodeIndex];
                while (Current != Nodes[this.EndNodeIndex])
                {
                    nextE = null;
                    // The first outgoing edge that still has unused flow is taken, so which path
                    // gets which number depends on the order of the edge lists.
                    foreach (Edge edge in Current.OutgoingEdges)
                    {
                        if (edge.Flow - edge.ProcessedFlow > 0)
                        {
                            nextE = edge;
                            break;
                        }
                    }
                    // A walk that stops before EndNode still counts as a path once it has taken an
                    // edge, and it keeps its number.
                    if (nextE == null)
                        break;
                    else
                    {
                        // An edge used by several paths keeps only the number of the last one, so
                        // PathCost counts its cost for that path alone.
                        nextE.PathNumber = PathNum;
                        nextE.ProcessedFlow++;

                        found = true;
                        Current = nextE.EndNode;
                    }
                }
                if (found)
                {
                    PathNum++;
                }

            }

            PathCost = new long[PathNum];
            for (int i = 0; i < NumEdges; i++)
            {
                Edge edge = Edges[i];
                if (edge.PathNumber >= 0)
                {
                    // PathCost sums the cost of each edge once for its final path; an edge with a
                    // cost of 4 tagged as path 2 adds 4 to PathCost[2].
                    PathCost[edge.PathNumber] += edge.Cost;
                }
            }

            return PathNum;
        }

		public long[] PathCost;

		/// <summary>
		/// Sets the flow along path 'pathNumber', i.e. the flow along all edges with PathNumber == pathNumber is set to the minimum of them
		/// </summary>
		public void SetFlowOnPathToMinimum(int pathNumber)
		{
			for (int ei = 0; ei < NumEdges; ei++)
			{
				Edge e = Edges[ei];
				if (e.PathNumber == pathNumber)
				{
					// Which of the three branches runs depends on OpositeEdge: null zeroes the
					// flow, the edge itself lowers the flow by one but not below 1, and any other
					// edge zeroes the flow only while that edge carries flow.
					if (e.OpositeEdge == null)
					{
						e.Flow = 0;
					}
					else if (e.OpositeEdge == e)
					{
						if (e.Flow > 1)
							e.Flow--;
					}
					else
					{
						if (e.OpositeEdge.Flow > 0)
							e.Flow = 0;
					}
				}
			}
		}

		/// <summary>
		/// Sets all non tree edges that are in a flow circle to Capacity 0
		/// </summary>
		public void SetCapacityOfEdgesWithZeroFlowToZero()
		{
			for (int ei = 0; ei < NumEdges; ei++)
			{
				Edge e = Edges[ei];
				// Only edges with an OpositeEdge set are closed; all edges without one keep their
				// capacity even with zero flow.
				if ((e.OpositeEdge != null) && e.Flow == 0)
				{
					e.Capacity = 0;
					e.ResidualCapacity = 0;
				}
			}
		}
        
        /// <summary>
        /// Marks all nodes that are reachable from StartNode (being reflected in node.IsReachable == true)
        /// </summary>
        /// <returns>true if all nodes are connected</returns>
        public bool MarkAllReachableNodes()
        {
            int nReachable = 0;
            Queue<Node> MarkList = new Queue<Node>();
            int MarkListCount;
            Edge e;
            Node succNode;

            for (int i = 0; i < NumNodes; i++)
            {
                Nodes[i].IsReachable = false;
            }

            MarkListCount = 1;
            MarkList.Enqueue(Nodes[this.StartNodeIndex]);
            Nodes[this.StartNodeIndex].IsReachable = true;

            nReachable++;

            while (MarkListCount > 0)
            {
                Node node = MarkList.Dequeue();
                MarkListCount--;
                for (e = node.FirstOutgoingEdge; e != null; e = e.NextOutgoingEdge)
                {
                    // The breadth-first search follows only edges with Capacity > 0, which leaves
                    // out reverse edges created with capacity 0.
                    if (e.Capacity > 0)
                    {
                        succNode = e.EndNode;

                        if (!succNode.IsReachable)
                        {
                            nReachable++;

                            succNode.IsReachable = true;

                            MarkList.Enqueue(succNode);
                            MarkListCount++;
                        }
                    }
                }
            }

            // Returns true only when every node is reachable from the start node.
            return NumNodes == nReachable;
        }

		/// <summary>
		/// Sets the Capacity of all Edges of unreachable 
		/// </summary>
		public void SetCapacityOfUnreachableEdgesToZero()
		{
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				// An edge is closed when its start node is unreachable; whether its end node can
				// be reached does not matter.
				if (!e.StartNode.IsReachable)
				{
					e.Capacity = 0;
					e.ResidualCapacity = 0;

				}
			}
		}


		/// <summary>
		/// ResiudalCapacity := Capacity; Flow := 0
		/// </summary>
		public void InitForMinCostFlow()
		{
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				e.Flow = 0;
				if (e.IsReverseEdge)
					e.Capacity = 0; // pascal: Capacity is equal to ResidualCapacity at that time
				e.ResidualCapacity = e.Capacity;
			}
		}

		/// <summary>
		/// Counts all non reverse edges that have a Capacity &lt;= 2 and still a ResidualCapacity > 0
		/// </summary>
		public int CountUnsaturatedRestrictedEdges()
		{
			int count = 0;
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				if (!e.IsReverseEdge && e.Capacity <= 2 && e.ResidualCapacity > 0)
				{
					count++;
				}
			}
			return count;
		}


		/// <summary>
		/// After a shortest path was calculated, the flows go increased along that path till the
		/// startNode is reached (if parameters are null) or the path is exhausted
		/// </summary>
		/// <param name="endNode"></param>
		/// <param name="startNode"></param>
		public bool Augment(Node endNode = null, Node startNode = null)
		{
			Node current;
			if (endNode == null)
				current = Nodes[this.EndNodeIndex];
			else
				current = endNode;
			if (startNode == null)
				startNode = Nodes[this.StartNodeIndex];
			while (current != startNode)
			{
				Node cur = current;
				// A node still at long.MaxValue was never reached, so there is no path to follow
				// back and the flow already raised on edges nearer the end stays in place.
				if (cur.DistFromStart == Int64.MaxValue)
				{
					return false;
				}
				Edge pe = cur.PrevEdge;
				// The walk stops at the first full edge, again keeping any flow already added
				// further along the path.
				if (pe.ResidualCapacity == 0)
					return false;
				if (pe.IsReverseEdge)
				{
					// Sending one unit back over a reverse edge takes one unit of flow off its
					// forward edge, and both residual capacities are set again from that edge's
					// flow.
					pe.ReverseEdge.Flow--;
					pe.ReverseEdge.ResidualCapacity = pe.ReverseEdge.Capacity - pe.ReverseEdge.Flow;
					pe.ResidualCapacity = pe.ReverseEdge.Flow;
				}
				else
				{
					pe.Flow++;
					pe.ResidualCapacity = pe.Capacity - pe.Flow;
					// Each step raises the flow by exactly one unit, so one call pushes a single
					// unit along the path.
					pe.ReverseEdge.ResidualCapacity = pe.Flow;
				}
				current = pe.StartNode;
			}
			return true;
		}


		/// <summary>
		/// Finds the shortest path from StartNode to EndNode in the residual graph, not only EndNode, but all
		/// nodes have their DistFromStart values set correctly, some entries in fact are invalid (int.MaxValue is used).
		/// All nodes must be marked as reachable, also some reverse edges may have zero residual capacity, they
		/// are regarded as non-existing.
		/// The Prev Node pointers are set correctly.
		/// </summary>
		public long FindAugmentingPathTopologicalSort()
		{
			ObjectHeap heap;

			// init DistFromStart of all nodes to zero
			// (at first we count how many none reverse edges end in a node,
			// then we set DistFromStart in each node to that value, afterwards
			// we DistFromStart things up into the heap initially,
			// after Processing each Node from the heap we decrement the DistFromStart value of
			// their successing nodes (-> as we in fact remove the node from the Heap)
			for (int i = 0; i < NumNodes; i++)
			{
				Nodes[i].DistFromStart = 0;
				Nodes[i].Label = Int64.MaxValue;
				Nodes[i].PrevEdge = null;
			}
			for (int i = 0; i < NumEdges; i++)
			{
				Edges[i].Processed = false;
			}
			// set label and distance of startnode to 0 (so it is the smallest)
			Nodes[this.StartNodeIndex].Label = 0;
			// Count ones incoming edges
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				if (e.ResidualCapacity > 0)
				{
					Node EndNode = e.EndNode;
					EndNode.DistFromStart++;
				}
			}
			// Only reachable nodes go into the heap; unreachable ones keep their count and are
			// never finished.
			heap = new ObjectHeap(NumNodes + 1, null);
			for (int i = 0; i < NumNodes; i++)
			{
				if (Nodes[i].IsReachable)
				{
					heap.AddElement(Nodes[i]);
				}
			}
			while (heap.Count > 0) // as long as not empty
			{
				Node N = (Node)heap.RemoveSmallest();

				// This check holds only if the usable edges form no cycle; a cycle leaves counts
				// above zero when the node is removed.
				Debug.Assert(N.DistFromStart == 0);

				for (Edge e = N.FirstOutgoingEdge; e != null; e = e.NextOutgoingEdge)
				{
					if (e.ResidualCapacity > 0)
					{
						e.Processed = true;
						Node EndVertex = e.EndNode;
						if (N.Label + e.Cost < EndVertex.Label)
						{
							EndVertex.Label = N.Label + e.Cost;
							EndVertex.PrevEdge = e;
						}
						EndVertex.DistFromStart--;
						heap.ReduceValue(EndVertex);
					}
				}
			}

			for (int i = 0; i < NumNodes; i++)
			{
				// Nodes whose count fell to 0 or below take their label as distance; any other
				// node keeps its leftover count.
				if (Nodes[i].DistFromStart <= 0) // < 0 undefined, == 0 number of not yet processed arcs is zero -> these are the final label values
					Nodes[i].DistFromStart = Nodes[i].Label;
			}
			return Nodes[this.EndNodeIndex].DistFromStart;
		}


		/// <summary>
		/// Finds circles in a residual graph using depth-first search.
		/// </summary>
		public bool FindCirclesTarjan()
		{

			bool cFound = false;

			for (int i = 0; i < NumNodes; i++)
			{
				Nodes[i].Label = 0;
				Nodes[i].IsOnStack = false;
			}


			// The arrays hold one current outgoing edge per level of the depth-first search; with
			// NumNodes + 1 entries the stack can grow as deep as the number of nodes.
			Edge[] iterators = new Edge[NumNodes + 1];
			int cursors = 0;
			iterators[0] = Nodes[this.StartNodeIndex].FirstOutgoingEdge;
			Nodes[this.StartNodeIndex].IsOnStack = true;

			if (iterators[0] == null)
				return false;


			while (cursors >= 0)
			{
				Node v = iterators[cursors].StartNode;
				Node w = iterators[cursors].EndNode;
				// An edge with residual capacity that points to a node still on the stack closes a
				// cycle.
				if (iterators[cursors].ResidualCapacity > 0 && w.IsOnStack)
				{
					// circle found
					int findex = -1;
					for (int i = cursors; i >= 0; i--)
					{
						if (iterators[i].StartNode == w)
							findex = i;
					}
					cFound = true;
				}
				// Label 1 marks a node as visited, so each node is entered only once in the whole
				// search.
				if (iterators[cursors].ResidualCapacity > 0 && w.Label == 0)
				{
					iterators[cursors].EndNode.IsOnStack = true;
					iterators[cursors].EndNode.Label = 1;
					Edge first = iterators[cursors].EndNode.FirstOutgoingEdge;
					iterators[cursors + 1] = first;
					cursors++;
				}
				else
				{
					iterators[cursors] = iterators[cursors].NextOutgoingEdge;
				}
				while (iterators[cursors] == null)
				{
					cursors--;
					if (cursors < 0)
						break;
					else
					{
						// pop last node from stack
						v.IsOnStack = false;
						v = iterators[cursors].StartNode;
						iterators[cursors] = iterators[cursors].NextOutgoingEdge;
					}
				}
			}
			return cFound;
		}


		public void FindCirclesTopologicalSort()
		{
			ObjectHeap heap;

			// init DistFromStart of all nodes to zero
			// (at first we count how many none reverse edges end in a node,
			// then we set DistFromStart in each node to that value, afterwards
			// we DistFromStart things up into the heap initially,
			// after Processing each Node from the heap we decrement the DistFromStart value of
			// their successing nodes (-> as we in fact remove the node from the Heap)
			for (int i = 0; i < NumNodes; i++)
			{
				Nodes[i].DistFromStart = 0;
				Nodes[i].Label = Int64.MaxValue;
				Nodes[i].PrevEdge = null;
			}
			for (int i = 0; i < NumEdges; i++)
			{
				Edges[i].Processed = false;
			}
			// set label and distance of startnode to 0 (so it is the smallest)
			Nodes[this.StartNodeIndex].Label = 0;
			// Count ones incoming edges
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				if (e.ResidualCapacity > 0)
				{
					Node EndNode = e.EndNode;
					EndNode.DistFromStart++;
				}
			}
			heap = new ObjectHeap(NumNodes + 1, null);
			for (int i = 0; i < NumNodes; i++)
			{
				if (Nodes[i].IsReachable)
				{
					heap.AddElement(Nodes[i]);
				}
			}
			while (heap.Count > 0) // as long as not empty
			{
				Node N = (Node)heap.RemoveSmallest();

				// Unlike the path variant, a node removed with pending incoming edges is skipped
				// instead of asserted, which leaves nodes on a cycle unprocessed.
				if (N.DistFromStart <= 0)
				{
					for (Edge e = N.FirstOutgoingEdge; e != null; e = e.NextOutgoingEdge)
					{
						if (e.ResidualCapacity > 0)
						{
							e.Processed = true;
							Node EndVertex = e.EndNode;
							EndVertex.DistFromStart--;
							heap.ReduceValue(EndVertex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the shortest path from StartNode to EndNode in the residual graph using Dijkstra's method.
		/// Only nodes needed for this shortest path will get their DistFromStart set, others will have value
		/// 0 or Int64.MaxValue.
		/// </summary>
		/// <returns>The distance of EndNode including its potential, Int64.MaxValue if it was not reached</returns>
		public long FindAugmentingPathDijkstra()
		{
			ObjectHeap heap;

			// init DistFromStart of all nodes to infinity
			for (int i = 0; i < NumNodes; i++)
			{
				Nodes[i].DistFromStart = Int64.MaxValue;
				Nodes[i].Label = 0;
				Nodes[i].PrevEdge = null;
			}
			// set DistFromStart of startnode to zero (so it is the smallest)
			Nodes[this.StartNodeIndex].DistFromStart = 0;
			heap = new ObjectHeap(NumNodes + 1, null);
			heap.AddElement(Nodes[this.StartNodeIndex]);
			while (heap.Count > 0) // as long as not empty
			{
				Node N = (Node)heap.RemoveSmallest();

				for (Edge e = N.FirstOutgoingEdge; e != null; e = e.NextOutgoingEdge)
				{
					if (e.ResidualCapacity > 0 && e.Cost != Int64.MaxValue)
					{
						Node EndVertex = e.EndNode;
						// The node potentials give the reduced cost, which stays non-negative once
						// AdjustNodePotentials has run after an earlier search, so Dijkstra's
						// order stays correct.
						if (N.DistFromStart + e.Cost + N.PotentialForIncreasingFlow -
							EndVertex.PotentialForIncreasingFlow < EndVertex.DistFromStart - 1e-7) // to allow rounding errors for convergence 1e-7 is used, in this implementation, all values are integers anyway, so 1e-7 is ok!
						{
							long newDistFromStartOfEndVertex = N.DistFromStart + e.Cost + N.PotentialForIncreasingFlow - EndVertex.PotentialForIncreasingFlow;
							if (heap.IsInHeap(EndVertex))
							{
								EndVertex.DistFromStart = newDistFromStartOfEndVertex;
								EndVertex.PrevEdge = e;
								heap.ReduceValue(EndVertex);
							}
							else
							{
								EndVertex.DistFromStart = newDistFromStartOfEndVertex;
								EndVertex.PrevEdge = e;
								heap.AddElement(EndVertex);
							}
						}
					}
				}
			}
			if (Nodes[this.EndNodeIndex].DistFromStart == Int64.MaxValue)
				return Int64.MaxValue;
			// Adding the end node's potential back turns the reduced distance into the true path
			// cost.
			return Nodes[this.EndNodeIndex].DistFromStart + Nodes[this.EndNodeIndex].PotentialForIncreasingFlow;
		}

		/// <summary>
		/// Returns the shortest path inside the graph, following the PrevEdge pointers back from EndNodeIndex
		/// </summary>
		/// <returns>Node number sequence of the shortest path, with EndNodeIndex at index 0
		/// and the first node of the path at [max]</returns>
		public int[] GetShortestPath()
		{
			List<int> n = new List<int>();
			n.Add(this.EndNodeIndex);
			Edge lastEdge = this.Nodes[this.EndNodeIndex].PrevEdge;
			while (lastEdge != null)
			{
				n.Add(lastEdge.StartNode.Number);
				lastEdge = lastEdge.StartNode.PrevEdge;
			}
			return n.ToArray();
		}
		
		public Edge leftExitOfStartNode;
		public Edge rightExitOfStartNode;
		public Edge leftEntryOfEndNode;
		public Edge rightEntryOfEndNode;

		public void CloseLeftSide()
		{
			// Closing a side sets the residual capacity to the current flow, so the edge can no
			// longer take more flow.
			if (leftEntryOfEndNode != null)
				leftEntryOfEndNode.ResidualCapacity = leftEntryOfEndNode.Flow;
			if (leftExitOfStartNode != null)
				leftExitOfStartNode.ResidualCapacity = leftExitOfStartNode.Flow;
		}
		public void CloseRightSide()
		{
			if (rightEntryOfEndNode != null)
				rightEntryOfEndNode.ResidualCapacity = rightEntryOfEndNode.Flow;
			if (rightExitOfStartNode != null)
				rightExitOfStartNode.ResidualCapacity = rightExitOfStartNode.Flow;
		}
		public void OpenLeftSide()
		{
			if (leftEntryOfEndNode != null)
				leftEntryOfEndNode.ResidualCapacity = leftEntryOfEndNode.Capacity - leftEntryOfEndNode.Flow;
			if (leftExitOfStartNode != null)
				leftExitOfStartNode.ResidualCapacity = leftExitOfStartNode.Capacity - leftExitOfStartNode.Flow;
		}
		public void OpenRightSide()
		{
			if (rightEntryOfEndNode != null)
				rightEntryOfEndNode.ResidualCapacity = rightEntryOfEndNode.Capacity - rightEntryOfEndNode.Flow;
			if (rightExitOfStartNode != null)
				rightExitOfStartNode.ResidualCapacity = rightExitOfStartNode.Capacity - rightExitOfStartNode.Flow;
		}


		/// <summary>
		/// Finds the shortest path from StartNode to EndNode in the residual graph using Dijkstra's method.
		/// Only nodes needed for this shortest path will get their DistFromStart set, others will have value
		/// 0 or Int64.MaxValue.
		/// </summary>
		/// <returns>The distance of EndNode including its potential, Int64.MaxValue if it was not reached</returns>
		public long FindAugmentingPathDijkstraNegative()
		{
			ObjectHeap heap;

			// init DistFromStart of all nodes to infinity
			for (int i = 0; i < NumNodes; i++)
			{
				Nodes[i].DistFromStart = Int64.MaxValue;
				Nodes[i].Label = 0;
				Nodes[i].PrevEdge = null;
				Nodes[i].NumberOfTimesInsertedIntoHeap = 0;
			}
			// set DistFromStart of startnode to zero (so it is the smallest)
			Nodes[this.StartNodeIndex].DistFromStart = 0;
			heap = new ObjectHeap(NumNodes + 1, null);
			heap.AddElement(Nodes[this.StartNodeIndex]);
			while (heap.Count > 0) // as long as not empty
			{
				Node N = (Node)heap.RemoveSmallest();

				for (Edge e = N.FirstOutgoingEdge; e != null; e = e.NextOutgoingEdge)
				{
					if (e.ResidualCapacity > 0 && e.Cost != Int64.MaxValue)
					{
						Node EndVertex = e.EndNode;

						long newPossibleDistFromStart = N.DistFromStart + e.Cost + N.PotentialForIncreasingFlow - EndVertex.PotentialForIncreasingFlow;
						if (newPossibleDistFromStart < EndVertex.DistFromStart)
						{
							if (heap.IsInHeap(EndVertex))
							{
								EndVertex.DistFromStart = newPossibleDistFromStart;
								EndVertex.PrevEdge = e;
								heap.ReduceValue(EndVertex);
							}
							else
							{
								EndVertex.DistFromStart = newPossibleDistFromStart;
								EndVertex.PrevEdge = e;
								EndVertex.NumberOfTimesInsertedIntoHeap++;
								// Negative costs can make a node improve repeatedly; after
								// NumNodes insertions it is not put back into the heap, which
								// bounds the running time.
								if (EndVertex.NumberOfTimesInsertedIntoHeap <= NumNodes) // to prevent cycles in the following shortest path
								{
									heap.AddElement(EndVertex);
								}
							}
						}
					}
				}
			}
			if (Nodes[this.EndNodeIndex].DistFromStart == Int64.MaxValue)
				return Int64.MaxValue;
			return Nodes[this.EndNodeIndex].DistFromStart + Nodes[this.EndNodeIndex].PotentialForIncreasingFlow;
		}


		/// <summary>
		/// Finds the shortest path from a source node to a destination node in the residual graph using Dijkstra's method.
		/// Only nodes needed for this shortest path will get their DistFromStart set, others will have value
		/// 0 or Int64.MaxValue.
		/// </summary>
		public long FindShortestPathDijkstra(Node sourceNode, Node destinationNode)
		{
			ObjectHeap heap;

			// init DistFromStart of all nodes to infinity
			for (int i = 0; i < NumNodes; i++)
			{
				Nodes[i].DistFromStart = Int64.MaxValue;
				Nodes[i].Label = 0;
			}
			heap = new ObjectHeap(NumNodes + 1, null);
			// set DistFromStart of startnode to zero (so it is the smallest)
			sourceNode.DistFromStart = 0;
			heap.AddElement(sourceNode);
			while (heap.Count > 0) // as long as not empty
			{
				Node N = (Node)heap.RemoveSmallest();
				// The search stops once the destination is taken from the heap, so nodes farther
				// out keep long.MaxValue.
				if (N == destinationNode)
					break;
				for (Edge e = N.FirstOutgoingEdge; e != null; e = e.NextOutgoingEdge)
				{
					if (e.ResidualCapacity > 0 && e.Cost != Int64.MaxValue)
					{
						Node EndVertex = e.EndNode;
						long d = N.DistFromStart + e.Cost;
						if (d < EndVertex.DistFromStart)
						{
							if (heap.IsInHeap(EndVertex))
							{
								EndVertex.DistFromStart = d;
								EndVertex.PrevEdge = e;
								heap.ReduceValue(EndVertex);
							}
							else
							{
								EndVertex.DistFromStart = d;
								EndVertex.PrevEdge = e;
								heap.AddElement(EndVertex);
							}
						}
					}
				}
			}
			if (destinationNode != null)
				return destinationNode.DistFromStart;
			else
				return Int64.MaxValue;
		}


		/// <summary>
		/// Adjusts all the node potentials by their latest calculated DistFromStart values
		/// </summary>
		public void AdjustNodePotentials()
		{
			for (int i = 0; i < NumNodes; i++)
			{
				// Unreached nodes have long.MaxValue, and adding it to their potential can
				// overflow.
				Nodes[i].PotentialForIncreasingFlow += Nodes[i].DistFromStart;
			}
		}


		/// <summary>
		/// Checks weather all edges with ResidualCapacity satisfy the rule:
		/// ReducedCost = Target.PotentialForIncreasedFlow - Source.PotentialForIncreasedFlow + Cost t 0
		/// </summary>
		public void CheckReducedCosts()
		{
			for (int i = 0; i < NumEdges; i++)
			{
				Edge e = Edges[i];
				if (e.ResidualCapacity > 0)
				{
					Node s = e.StartNode, t = e.EndNode;
					// The reduced cost is computed here but never compared or reported.
					double r = s.PotentialForIncreasingFlow - t.PotentialForIncreasingFlow + e.Cost;
				}
			}
		}
	}
}
