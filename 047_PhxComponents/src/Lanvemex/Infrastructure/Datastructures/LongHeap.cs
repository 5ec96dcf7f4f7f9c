/*
 * Implements a binary min-heap over elements compared by their long Value, where each element
 * stores its own slot in HeapIndex instead of the heap keeping a side table. Adding sifts up,
 * removing the smallest moves the last element to slot 0 and sifts it down, and ReduceValue sifts
 * up after a caller lowers Value.
 */
namespace Phx.Infrastructure.Datastructures
{
	public class LongHeap<T> where T : LongHeap<T>.HeapElement
	{
		T[] heapElements;

		int numElements;

		public int Count
		{
			get
			{
				return numElements;
			}
		}

		public class HeapElement
		{
			public long Value;
			/// <summary>
			/// Holds slot+1 while the element is in the heap and -1 after removal, so IsInHeap
			/// tests for a positive value.
			/// </summary>
			public int HeapIndex = -1;
		}

		public LongHeap(int maxSize)
		{
			heapElements = new T[maxSize];
		}

		public bool IsInHeap(T element)
		{
			return element.HeapIndex > 0;
		}


		public void AddElement(T element)
		{
			if (IsInHeap(element))
			{
				return;
			}
			heapElements[numElements] = element;
			element.HeapIndex = numElements + 1;
			numElements++;
			AdjustUp(numElements - 1);
		}


		public T GetSmallest()
		{
			return heapElements[0];
		}


		public T RemoveSmallest()
		{
			T retVal = heapElements[0];
			retVal.HeapIndex = -1;
			numElements--;
			if (numElements > 0)
			{
				heapElements[0] = heapElements[numElements];
				// Clears the vacated slot so the array no longer references the moved element.
				heapElements[numElements] = null;
				heapElements[0].HeapIndex = 1;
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
			int index = element.HeapIndex - 1;
			AdjustUp(index);
		}


		private void AdjustDown(int index)
		{
			int nextIndex;
			for (; index < numElements; index = nextIndex)
			{
				nextIndex = index * 2 + 1;
				if (nextIndex >= numElements)
				{
					break;
				}
				if (nextIndex + 1 < numElements && heapElements[nextIndex + 1].Value < heapElements[nextIndex].Value)
				{
					nextIndex++;
				}
				if (heapElements[nextIndex].Value >= heapElements[index].Value)
				{
					break;
				}

				/* Swap */
				T temp = heapElements[nextIndex];
				heapElements[nextIndex] = heapElements[index];
				heapElements[index] = temp;
				heapElements[nextIndex].HeapIndex = nextIndex + 1;
				heapElements[index].HeapIndex = index + 1;
			}
		}


		private void AdjustUp(int index)
		{
			int parentIndex;
			for (; index > 0; index = parentIndex)
			{
				// The parent of slot i is (i-1)/2, e.g. slots 5 and 6 both map to 2; equal values
				// stop the climb.
				parentIndex = (index - 1) / 2;
				if (heapElements[index].Value >= heapElements[parentIndex].Value)
				{
					break;
				}

				T temp = heapElements[index];
				heapElements[index] = heapElements[parentIndex];
				heapElements[parentIndex] = temp;
				heapElements[parentIndex].HeapIndex = parentIndex + 1;
				heapElements[index].HeapIndex = index + 1;
			}
		}
	}
}
