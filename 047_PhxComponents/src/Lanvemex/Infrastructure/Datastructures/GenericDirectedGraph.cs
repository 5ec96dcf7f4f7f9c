using System;
using System.Collections.Generic;

namespace Phx.Infrastructure.Datastructures
{
	//Directed graph
	public class GenericDirectedGraph<T1, T2> where T1 : class
													  where T2 : class
	{
		readonly Vertex[] vertices;
		readonly Edge[] edges;
		public int NumEdges;
		public int NumVertices;

		/// <summary>
		/// construct an array of vertices and an array of edges
		/// </summary>
		public GenericDirectedGraph(int naxNumEdges, int maxNumVertices)
		{
			this.vertices = new Vertex[maxNumVertices];
			this.edges = new Edge[naxNumEdges];
			NumEdges = 0;
			NumVertices = 0;
		}


		/// <summary>
		/// Add a Vertex to the array of vertices
		/// </summary>
		/// <returns></returns>
		public Vertex AddVertex()
		{
			// Throws IndexOutOfRangeException once maxNumVertices vertices have been added; the
			// vertex Number equals its array slot.
			this.vertices[NumVertices] = new Vertex(NumVertices);
			NumVertices++;
			return this.vertices[NumVertices - 1]; //return the newly added vertex
		}


		/// <summary>
		/// Add an edge to the array of edges
		/// </summary>
		public Edge AddEdge(Vertex source, Vertex target)
		{
			// The edge is placed in the edge array and in both endpoint lists, so degrees and
			// traversal stay consistent with the array.
			this.edges[NumEdges] = new Edge(source, target, NumEdges);
			source.OutEdges.Add(edges[NumEdges]);
			target.InEdges.Add(edges[NumEdges]);
			NumEdges++;
			return this.edges[NumEdges - 1]; //return the newly added edge
		}


		/// <summary>
		/// return value on the array of edges
		/// </summary>
		public IEnumerable<Edge> Edges
		{
			get
			{
				for (int i = 0; i < NumEdges; i++)
				{
					yield return this.edges[i];
				}
			}
		}

		public Edge GetEdge(int index)
		{
			// Only the upper bound is checked here; a negative index fails on the array access
			// instead.
			if (index >= NumEdges)
			{
				throw new IndexOutOfRangeException();
			}

			return edges[index];
		}


		/// <summary>
		/// returns one vertices from the list of vertices
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Vertex GetVertex(int index)
		{
			if (index >= NumVertices)
			{
				throw new IndexOutOfRangeException();
			}
			return vertices[index];
		}

		/// <summary>
		/// returns an enumerable of vertices
		/// </summary>
		public IEnumerable<Vertex> Vertices
		{
			get
			{
				for (int i = 0; i < NumVertices; i++)
				{
					yield return vertices[i];
				}
			}
		}


		// A vertex with its incoming and outgoing edges
		public class Vertex
		{
			public int Number;
			public T1 UserData;
			public List<Edge> InEdges;
			public List<Edge> OutEdges;

			public Vertex(int number)
			{
				InEdges = new List<Edge>();
				OutEdges = new List<Edge>();
				Number = number;
			}

			public int InDegree
			{
				get { return InEdges.Count; }
			}

			public int OutDegree
			{
				get { return OutEdges.Count; }
			}


			public override string ToString()
			{
				return "Number: " +Number.ToString()+" Indegree: "+InDegree.ToString()+" Outdegree: "+OutDegree.ToString();
			}
		}


		public class Edge
		{
			public T2 UserData;
			public int Cost;
			public int Capacity;

			public readonly int Number;
			public readonly Vertex Source;
			public readonly Vertex Target;

			public Edge(Vertex source, Vertex target, int number)
			{
				Source = source;
				Target = target;
				Number = number;
			}

			public override string ToString()
			{
				return "Number: " + Number.ToString() + "(" + Source.Number.ToString() + "->" + Target.Number.ToString() + ")";
			}
		}
	}
}
