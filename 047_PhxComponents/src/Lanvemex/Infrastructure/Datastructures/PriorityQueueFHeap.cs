using System;

namespace Phx.Infrastructure.Datastructures
{
	/// <summary>
	/// A priority queue based on a Fibonacci heap, using .Net Generics
	/// TPrio: The type of the Priority - must implement IComparable
	/// TValue: The type of the data you are storing in the priority queue
	/// </summary>
	public class PriorityQueueFHeap<TPrio, TValue> where TPrio : IComparable<TPrio>
	{
		/// <summary>
		/// Represents an element in the priority queue
		/// </summary>
		public class ElementID
		{
			/// <summary>
			/// Next and Pred link every element in insertion order for FirstItem/NextItem; Left and
			/// Right form the circular sibling ring.
			/// </summary>
			protected internal ElementID Next;
			protected internal ElementID Pred;
			protected internal ElementID Left;
			protected internal ElementID Right;
			protected internal ElementID Parent;
			protected internal ElementID Children;
			protected internal int Rank;
			protected internal bool Mark;

			protected internal TPrio Key;
			protected internal TValue Value;

			protected internal ElementID(TPrio k, TValue i, ElementID n)
			{
				Key = k;
				Value = i;

				Next = n;
				Pred = null;
				Rank = 0;
				Mark = false;
				Parent = null;
				Children = null;

				if (n != null) n.Pred = this;
			}

			/// <summary>
			/// Makes child, a root, a child of this node: it is unlinked from the root ring,
			/// spliced into the child ring, and Rank grows by one.
			/// </summary>
			protected internal void Link(ElementID child)
			{
				//remove child from root list
				child.Left.Right = child.Right;
				child.Right.Left = child.Left;

				if (Children == null)
				{
					Children = child;
					child.Left = child;
					child.Right = child;
				}
				else
				{
					child.Left = Children;
					child.Right = Children.Right;
					Children.Right.Left = child;
					Children.Right = child;
				}
				child.Parent = this;
				Rank++;
				child.Mark = false;
			}

			protected internal void Cut(ElementID m_ptr)
			{
				// Rank is the number of children, so a rank of 1 means this node is the only child
				// and the parent's child ring becomes empty.
				if (Parent.Rank == 1)   /* case: only one child    */
				{
					Parent.Children = null;
				}
				else
				{ 	/* case: at least two children */
					// Move the parent's child pointer off this node before unlinking it, so the
					// pointer does not refer to a detached node.
					if (Parent.Children == this)
					{
						Parent.Children = this.Right;
					}
					Left.Right = Right;
					Right.Left = Left;
				}
				Parent.Rank--;

				/* insert this into root list */
				Parent = null;
				// m_ptr is the current minimum; the cut node is spliced into the root ring
				// immediately to its right.
				Left = m_ptr;
				Right = m_ptr.Right;
				m_ptr.Right.Left = this;
				m_ptr.Right = this;
			}
		}


		/// <summary>
		/// Ranks are bounded well below 64, since MaxRank gives about 1.5 * log2(n).
		/// </summary>
		private ElementID[] rank_array = new ElementID[64];
		private int nodeCount;
		private ElementID minPtr;
		private ElementID nodeList;

		/// <summary>
		/// routine returns the priority of an element.
		/// </summary>
		/// <param name="it">an element.</param>	
		/// <returns>the priority of e.</returns>
		public TPrio Priority(ElementID it)
		{
			return it.Key;
		}


		/// <summary>
		/// routine returns the value of an element.
		/// </summary>
		/// <param name="it">an element.</param>	
		/// <returns>the information/value of e.</returns>
		public TValue Value(ElementID it)
		{
			return it.Value;
		}


		/// <summary>
		/// Insert(p,i) inserts a new element with priority p and associated
		/// information i into P and returns its handle.
		/// </summary>
		/// <param name="k"></param>
		/// <param name="info"></param>
		/// <returns></returns>
		public ElementID Insert(TPrio k, TValue info)
		{
			// The new element is pushed onto the front of the insertion list, so FirstItem returns
			// the element inserted last.
			ElementID x = new ElementID(k, info, this.nodeList);
			this.nodeList = x;

			if (minPtr == null)
			{
				minPtr = x;
				x.Right = x;
				x.Left = x;
			}
			else
			{
				x.Left = minPtr;
				x.Right = minPtr.Right;
				minPtr.Right.Left = x;
				minPtr.Right = x;
				if (k.CompareTo(minPtr.Key) < 0)
				{
					minPtr = x;
				}
			}

			nodeCount = nodeCount + 1;
			return x;
		}

		public PriorityQueueFHeap()
		{
		}


		/// <summary>
		/// FindMin() returns the element with minimal priority in P.
		/// </summary>
		/// <returns>an element in P with th minal priority</returns>
		public ElementID FindMin()
		{
			return minPtr;
		}


		/// <summary>
		/// DelMin() removes the element with minimal priority from P.
		/// </summary>
		public void DelMin()
		{
			
			ElementID x, y, z, xx, tmp2, l;
			int r, rmax, i;

			ElementID minptr = this.minPtr;
			if (this.minPtr == null) return;

			nodeCount--;

			if (nodeCount == 0)
			{		/* min_ptr was the only item */
				this.minPtr = null;
				nodeList = null;
				return;
			}

			x = minPtr.Right;
			// Clear the parent of each child, then splice the whole child ring into the root ring
			// next to x.
			z = minPtr.Children;
			if (z != null)
			{
				// The loop ends at the first node whose parent is already null, which is the first
				// child again once the whole ring is cleared.
				while (z.Parent != null)
				{
					z.Parent = null;
					z = z.Right;
				}
				z.Left.Right = x;
				x.Left.Right = z;
				tmp2 = x.Left;
				x.Left = z.Left;
				z.Left = tmp2;
			}
			// Clear only the slots that the consolidation can reach for the current count.
			rmax = MaxRank();
			for (i = 0; i <= rmax; i++)
			{
				this.rank_array[i] = null;
			}
			z = minPtr.Right;
			tmp2 = z;
			// Consolidate: roots of equal rank are linked, smaller key on top, until every rank is
			// held by at most one root.
			while (z != minPtr)
			{
				xx = z;
				r = xx.Rank;
				z = z.Right;
				y = this.rank_array[r];
				while (y != null)
				{
					this.rank_array[r] = null;
					// On equal keys xx stays the root, so ties keep the node that is being
					// carried.
					if (xx.Key.CompareTo(y.Key) <= 0)
					{
						xx.Link(y);
					}
					else
					{
						y.Link(xx);
						xx = y;
					}
					r = r + 1;
					y = this.rank_array[r];
				}
				this.rank_array[r] = xx;
				// tmp2 tracks the smallest root seen so far and becomes the new minimum.
				if (xx.Key.CompareTo(tmp2.Key) <= 0)
				{
					tmp2 = xx;
				}
			}

			// The old minimum is unlinked from the root ring only after consolidation, which used
			// it as the stop marker of the walk.
			minPtr.Left.Right = minPtr.Right;
			minPtr.Right.Left = minPtr.Left;
			this.minPtr = tmp2;

			// Also remove the old minimum from the insertion list, updating nodeList when it was
			// the head.
			l = minptr.Pred; y = minptr.Next;
			if (y != null) y.Pred = l;
			if (l != null) l.Next = y; else nodeList = y;

		}  // del_min()


		/// <summary>
		/// "One of the main advantages of Fibonacci heaps is that it is 
		/// possible to implement operations insert and decrease_priority in time O(1).
		/// Deleting an item and deleting the minimum have an amortized cost of O(log (n))."
		/// DelItem (Item it) deletes the element with handle it from P.
		/// </summary>
		/// <param name="it"></param>
		public void DelItem(ElementID it)
		{
			// Setting the key equal to the minimum key makes DecreasePriority move this element
			// into the minimum slot, so DelMin removes this element.
			DecreasePriority(it, minPtr.Key);
			DelMin();
		}


		/// <summary>
		/// routine change the info/Value of an element e in P to i.
		/// </summary>
		/// <param name="it">an element</param>	
		/// <param name="i">the new info of e.</param>
		public void Change_Value(ElementID it, TValue i)
		{
			it.Value = i;
		}


		/// <summary>
		/// "One of the main advantages of Fibonacci heaps is that it is 
		/// possible to implement operations insert and decrease_priority in time O(1).
		/// Deleting an item and deleting the minimum have an amortized cost of O(log(n))."
		/// DecreasePriority (Item it, TPrio newkey) decreases the priority of the
		/// element with handle it to newkey. newkey must not be greater than
		/// the key of the handled element. 
		/// </summary>
		/// <param name="it">an element</param>
		/// <param name="newkey">the new (smaller/higher) priority of it</param>
		public void DecreasePriority(ElementID it, TPrio newkey)
		{
			ElementID it1 = it;
			ElementID parPtr = it1.Parent;
			int newK_old = newkey.CompareTo(it1.Key);
			int newK_min = newkey.CompareTo(this.minPtr.Key);

			// exit if the key is unchanged and the new key differs from the minimum key
			if (newK_old == 0 && newK_min != 0)
			{
				return;
			}

			// Exit if 
			//   -- new priority is greater then actual priority
			if (newK_old > 0)
			{
				return;
			}

			it1.Key = newkey;

			// The cut is made on equality as well, so an element whose key equals its parent's can
			// become a root and so the minimum.
			if (parPtr != null && newkey.CompareTo(parPtr.Key) <= 0)
			{
				it1.Cut(this.minPtr);
				it1 = parPtr;
				// Cascading cut: marked ancestors that have already lost a child are moved to the
				// root list as well.
				while (it1.Mark && it1.Parent != null)
				{
					parPtr = it1.Parent;
					it1.Cut(this.minPtr);
					it1 = parPtr;
				}
				it1.Mark = true;
			}

			// On a tie with the minimum the handle replaces minPtr, which is what DelItem relies
			// on.
			if (newK_min <= 0)
				this.minPtr = it;
		}


		/// <summary>
		/// routine returns the number of elements in the heap.
		/// </summary>		
		public int Size()
		{
			return nodeCount;
		}


		public bool Empty()
		{
			if (FindMin() == null)
				return true;
			return false;
		}


		/// <summary>
		/// Only the handles are dropped; elements still held elsewhere keep their links.
		/// </summary>
		public void Clear()
		{
			nodeCount = 0;
			minPtr = null;
			nodeList = null;
		}


		/// <summary>
		/// routine return the first element in the heap, in implementation dependent
		/// order, or null if the queue has no first element (is empty).
		/// </summary>
		/// <returns></returns>
		public ElementID FirstItem()
		{
			return nodeList;
		}


		/// <summary>
		/// routine return the successor  of an element in P or nil if that element is
		/// the last element.
		/// </summary>
		/// <param name="it"></param>
		/// <returns></returns>
		public ElementID NextItem(ElementID it)
		{
			return it.Next;
		}


		public int MaxRank()
		{
			int n = 0;
			// n is the bit length of nodeCount, e.g. 10 nodes give n = 4 and a result of 6.
			for (int nodes = nodeCount; nodes != 0; nodes >>= 1) n++;
			return (int)(1.5 * (double)n);
		}


	} //	End of Class

}
