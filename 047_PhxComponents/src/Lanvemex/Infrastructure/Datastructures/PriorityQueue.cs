/*
 * Stores values in a list laid out as an implicit binary tree and reorders them with whole-list
 * sweeps: Push appends and sweeps from the end toward position 0, and Pop moves the last value
 * into position 0 and sweeps forward from 0. In each sweep a node is swapped with any child that
 * compares greater, using the optional Comparison when given and IComparable otherwise, so larger
 * values move toward Root.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Phx.Infrastructure.Datastructures
{
	public class PriorityQueue<T> where T : IComparable
	{
		private List<T> values;
		private Comparison<T> comparison;
		/// <summary>
		/// Returned by the position helpers in place of an index that falls outside the list.
		/// </summary>
		private const int NOTFOUND = -1;
		private const int ROOT = 0;
		private const int FORWARD = 1;
		private const int BACKWARD = -1;

		public PriorityQueue()
		{
			this.values = new List<T>();
		}

		public PriorityQueue(Comparison<T> comparison) : this ()
		{
			this.comparison = comparison;
		}

		public T this[int position]
		{
			get
			{
				return this.values[position];
			}
		}

		public int Count
		{
			get
			{
				return this.Length();
			}
		}

		public int ParentOf(int position)
		{
			int parentPosition = NOTFOUND;
			if (position > 0)
			{
				// E.g. position 5 becomes 6, halves to 3 and maps back to 2; position 0 has no
				// parent and yields NOTFOUND.
				parentPosition = (position + 1) / 2 - 1; // Xform to 1-based, divide, xform back to 0-based.
			}
			return parentPosition;
		}

		public int Left(int position)
		{
			int left = (position * 2) + 1;
			left = this.EnsureNotBeyond(left);
			return left;
		}

		public int Right(int position)
		{
			// The right child is one past the left, so a missing left child also means no right
			// child.
			int right = this.Left(position);

			if (right != NOTFOUND)
			{
				right += 1;
			}
			right = this.EnsureNotBeyond(right);

			return right;
		}

		public T Root
		{
			get
			{
				if (this.Length() == 0)
				{
					throw new InvalidOperationException("No items in heap");
				}
				return this.values[0];
			}
		}

		public T Pop()
		{
			T value = this.Root;
			// Root has already thrown on an empty queue, so the list holds at least one value
			// here.
			int lastItem = this.EnsureNotBeyond(this.Length() - 1);

			if (this.Length() > 1)
			{
				this.values[0] = this.values[lastItem];
			}

			this.values.RemoveAt(lastItem);
			this.MaintainHeapProperty(FORWARD);
			return value;
		}

		public void Push(T value)
		{
			this.values.Add(value);
			this.MaintainHeapProperty(BACKWARD);
		}

		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("[");
			foreach (T i in this.values)
			{
				s.Append(i.ToString());
			}
			s.Append("]");
			return s.ToString();
		}

		private int Length()
		{
			return this.values.Count;
		}

		private int EnsureNotBeyond(int position)
		{
			if (position >= this.Length())
			{
				position = NOTFOUND;
			}
			return position;
		}

		private void MaintainHeapProperty(int direction)
		{
			// Walk the positions in the given direction; at each position look at [node, left] and [node, right]
			// and swap the node with any child that compares greater.
			int begin = (direction == FORWARD) ? ROOT : this.Length();
			int end = (direction == FORWARD) ? this.Length() : NOTFOUND;
			// Backward sweeps start at Length and stop after position 0; the start past the last
			// index does nothing because its children come back NOTFOUND.
			for (int i = begin; i != end; i += direction)
			{
				int left = this.Left(i);
				int right = this.Right(i);
				if (left != NOTFOUND)
				{
					if (Compare(i, left) < 0)
					{
						this.Swap(i, left);
					}
				}
				if (right != NOTFOUND)
				{
					if (Compare(i, right) < 0)
					{
						this.Swap(i, right);
					}
				}
			}
		}

		private int Compare(int first, int second)
		{
			if (this.comparison == null)
			{
				return this.values[first].CompareTo(this.values[second]);
			}
			else
			{
				return this.comparison(this.values[first], this.values[second]);
			}
		}

		private void Swap(int first, int second)
		{
			T temp = this.values[first];
			this.values[first] = this.values[second];
			this.values[second] = temp;
		}
	}
}
