/*
 * Provides a binary min-heap of IHeapElement objects whose order comes from an optional Comparer
 * delegate or, when none is given, from each element's CompareTo. Positions are tracked in a side
 * array indexed by GetIndex that holds slot+1, with 0 for absent, which lets IsInHeap and
 * ReduceValue locate an element directly. AddElement and ReduceValue sift up; RemoveSmallest
 * replaces the root with the last element and sifts it down.
 */
using System;
using System.Collections.Generic;

namespace Phx.Infrastructure.Datastructures
{
	public class ObjectHeap
	{
		private ObjectHeap.IHeapElement[] heapElements;
		private int[] heapIndex;

		private int numElements;

		public delegate int Comparer(IHeapElement he1, IHeapElement he2);

		/// <summary>
		/// When set, this delegate decides every comparison in both sift directions; a negative
		/// result places its first argument closer to the root.
		/// </summary>
		private Comparer comp;

		public int Count
		{
			get
			{
				return numElements;
			}
		}

		public interface IHeapElement
		{
			int GetIndex();
			int CompareTo(IHeapElement element);
		}

		public ObjectHeap(int maxSize, Comparer comp = null)
		{
			heapElements = new ObjectHeap.IHeapElement[maxSize];
			// Sized like the element array, so every GetIndex result must be below maxSize.
			heapIndex = new Int32[maxSize];
			heapIndex.Initialize();
			this.comp = comp;
		}


		public bool IsInHeap(IHeapElement element)
		{
			int i = element.GetIndex();
			return heapIndex[i] > 0;
		}


		public void AddElement(IHeapElement element)
		{
			if (IsInHeap(element))
			{
				return;
			}
			heapElements[numElements] = element;
			heapIndex[element.GetIndex()] = numElements + 1;
			numElements++;
			AdjustUp(numElements - 1);
		}


		public IHeapElement GetSmallest()
		{
			return heapElements[0];
		}


		public IHeapElement RemoveSmallest()
		{
			IHeapElement retVal = heapElements[0];
			heapIndex[retVal.GetIndex()] = 0;
			numElements--;
			if (numElements > 0)
			{
				heapElements[0] = heapElements[numElements];
				// Clearing the old last slot drops the stale reference once that element has moved
				// to the root.
				heapElements[numElements] = null;
				heapIndex[heapElements[0].GetIndex()] = 1;
				AdjustDown(0);
			}

			return retVal;
		}


		public void ReduceValue(IHeapElement element)
		{
			if (!IsInHeap(element))
			{
				return;
			}
			int index = heapIndex[element.GetIndex()] - 1;
			AdjustUp(index);
		}


		private void AdjustDown(Int32 index)
		{
			int cmp;
			Int32 nextIndex;
			for (; index < numElements; index = nextIndex)
			{
				nextIndex = index * 2 + 1;
				if (nextIndex >= numElements)
				{
					break;
				}
				if (nextIndex + 1 < numElements)
				{
					if (comp != null)
					{
						// Picks the smaller of the two children; e.g. for index 0 these are slots
						// 1 and 2.
						cmp = comp(heapElements[nextIndex + 1], heapElements[nextIndex]);
					}
					else
					{
						cmp = heapElements[nextIndex + 1].CompareTo(heapElements[nextIndex]);
					}
					if (cmp < 0)
					{
						nextIndex++;
					}
				}
				if (comp != null)
				{
					cmp = comp(heapElements[nextIndex], heapElements[index]);
				}
				else
				{
					cmp = heapElements[nextIndex].CompareTo(heapElements[index]);
				}
				// A child equal to its parent counts as ordered, so equal elements are not
				// swapped.
				if (cmp >= 0)
				{
					break;
				}

				/* Swap */
				IHeapElement temp = heapElements[nextIndex];
				heapElements[nextIndex] = heapElements[index];
				heapElements[index] = temp;
				heapIndex[heapElements[nextIndex].GetIndex()] = nextIndex + 1;
				heapIndex[heapElements[index].GetIndex()] = index + 1;
			}
		}


		private void AdjustUp(Int32 index)
		{
			int parentIndex, cmp;

			for (; index > 0; index = parentIndex)
			{
				parentIndex = (index - 1) / 2;

				if (comp != null)
				{
					cmp = comp(heapElements[index], heapElements[parentIndex]);
				}
				else
				{
					cmp = heapElements[index].CompareTo(heapElements[parentIndex]);
				}
				if (cmp >= 0)
				{
					break;
				}

				IHeapElement temp = heapElements[index];
				heapElements[index] = heapElements[parentIndex];
				heapElements[parentIndex] = temp;
				heapIndex[heapElements[parentIndex].GetIndex()] = parentIndex + 1;
				heapIndex[heapElements[index].GetIndex()] = index + 1;
			}
		}
	}
}
