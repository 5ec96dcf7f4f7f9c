/*
 * Keeps elements in a binary min-heap array ordered by their own CompareTo, and records each
 * element's array slot in a side table keyed by GetIndex, so membership tests and ReduceValue find
 * an element without searching. AddElement and ReduceValue sift toward the root with AdjustUp,
 * while RemoveSmallest moves the last element to the root and sifts it down with AdjustDown. Each
 * swap rewrites both affected entries of the side table.
 */
using System;

namespace Phx.Infrastructure.Datastructures
{
	public class GenericHeap<T> where T : GenericHeap<T>.IHeapElement
	{
		T[] heapElements;
		/// <summary>
		/// Holds slot+1 for each GetIndex value, with 0 meaning absent; e.g. an element at slot 4
		/// stores 5, so every GetIndex result must lie below maxSize.
		/// </summary>
		UInt32[] heapIndex;

		UInt32 numElements;
		UInt32 maxNumElements;

		public UInt32 Count
		{
			get
			{
				return numElements;
			}
		}


		public interface IHeapElement
		{
			int GetIndex();
			int CompareTo(T element);
		}


		public GenericHeap(int maxSize)
		{
			numElements = 0;
			heapElements = new T[maxSize];
			heapIndex = new UInt32[maxSize];
			heapIndex.Initialize();
		}


		public bool IsInHeap(T element)
		{
			return heapIndex[element.GetIndex()] != 0;
		}


		public void AddElement(T element)
		{
			if (IsInHeap(element))
			{
				return;
			}
			heapElements[numElements] = element;
			heapIndex[element.GetIndex()] = numElements + 1;
			numElements++;
			AdjustUp(numElements - 1);
			maxNumElements = Math.Max(maxNumElements, numElements);
		}


		public T GetSmallest()
		{
			return heapElements[0];
		}


		public T RemoveSmallest()
		{
			if (numElements == 0)
			{
				return default(T);
			}

			T retVal = heapElements[0];
			heapIndex[retVal.GetIndex()] = 0;
			numElements--;
			if (numElements > 0)
			{
				heapElements[0] = heapElements[numElements];
				heapIndex[heapElements[0].GetIndex()] = 1;
				AdjustDown(0);
			}

			return retVal;
		}


		public void ReduceValue(T element)
		{
			if (!IsInHeap(element))
			{
				return;
			}
			// Only sifts upward, so it suits an element whose key was lowered after it was added.
			UInt32 index = heapIndex[element.GetIndex()] - 1;
			AdjustUp(index);
		}


		private void AdjustDown(UInt32 index)
		{
			UInt32 nextIndex;
			for (; index < numElements; index = nextIndex)
			{
				// Children of slot i sit at 2i+1 and 2i+2; the smaller one is chosen, and a child
				// equal to its parent stops the walk.
				nextIndex = index * 2 + 1;
				if (nextIndex >= numElements)
				{
					break;
				}
				if (nextIndex + 1 < numElements)
				{
					if (heapElements[nextIndex + 1].CompareTo(heapElements[nextIndex]) < 0)
					{
						nextIndex++;
					}
				}
				if (heapElements[nextIndex].CompareTo(heapElements[index]) >= 0)
				{
					break;
				}

				/* Swap */
				T temp = heapElements[nextIndex];
				heapElements[nextIndex] = heapElements[index];
				heapElements[index] = temp;
				heapIndex[heapElements[nextIndex].GetIndex()] = nextIndex + 1;
				heapIndex[heapElements[index].GetIndex()] = index + 1;
			}
		}


		private void AdjustUp(UInt32 index)
		{
			UInt32 parentIndex;
			for (; index > 0; index = parentIndex)
			{
				parentIndex = (index - 1) / 2;
				if (heapElements[index].CompareTo(heapElements[parentIndex]) >= 0)
				{
					break;
				}

				T temp = heapElements[index];
				heapElements[index] = heapElements[parentIndex];
				heapElements[parentIndex] = temp;
				heapIndex[heapElements[parentIndex].GetIndex()] = parentIndex + 1;
				heapIndex[heapElements[index].GetIndex()] = index + 1;
			}
		}
	}
}
