/*
 * Indexes objects by their one-dimensional interval in a binary tree over 0..maxValue, kept in a
 * flat array where node i has children 2i+1 and 2i+2. Store and Delete both descend from the root
 * to the deepest node whose half-range wholly contains the interval, so an object must report the
 * same interval to Delete as it did to Store. ObjectsInRange walks the nodes whose ranges overlap
 * a query and yields candidates lazily.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_BinarySpacePartition1d<T> where T : IGA_SurroundingIntervalAccessor
    {
        protected LinkedList<T>[] treeNodes;
        protected int maxValue;

        /// <summary>
        /// Rounds the slot count up to a power of two; maxValue 100 gives size 128 and 256 slots.
        /// </summary>
        public GA_BinarySpacePartition1d(int maxValue)
        {
            int size = 1;
            while (size < maxValue)
                size *= 2;
            treeNodes = new LinkedList<T>[2 * size];
            this.maxValue = maxValue;
        }

        public void Store(T t)
        {
            t.GetInterval(out float vMin, out float vMax);
            Store(t, vMin, vMax, 0, 0, maxValue);
        }

        public void Delete(T t)
        {
            t.GetInterval(out float vMin, out float vMax);
            Delete(t, vMin, vMax, 0, 0, maxValue);
        }

        public IEnumerable<T> ObjectsInRange(float vMin, float vMax)
        {
            return ObjectsInRange(vMin, vMax, 0, 0, maxValue);
        }

        /// <summary>
        /// Example over 0..100: [10,20] goes left to 0..50, left again to 0..25, then straddles the
        /// middle 12 and is kept at index 3. An interval crossing a middle, or reaching a one-wide
        /// range, stops at the current node.
        /// </summary>
        private void Store(T t, float vMin, float vMax, int index, int minRange, int maxRange)
        {
            int middle = (maxRange + minRange) / 2;
            if ((middle > minRange) && (vMax <= middle))
            { this.Store(t, vMin, vMax, 2 * index + 1, minRange, middle); }
            else if ((middle > minRange) && (vMin > middle))
            { this.Store(t, vMin, vMax, 2 * index + 2, middle, maxRange); }
            else
            {
                if (treeNodes[index] == null)
                    treeNodes[index] = new LinkedList<T>();
                treeNodes[index].AddFirst(t);
            }
        }

        /// <summary>
        /// If the node reached was never filled, its list is null and Remove throws.
        /// </summary>
        private void Delete(T t, float vMin, float vMax, int index, int minRange, int maxRange)
        {
            int middle = (maxRange + minRange) / 2;
            if ((middle > minRange) && (vMax <= middle))
            { Delete(t, vMin, vMax, 2 * index + 1, minRange, middle); }
            else if ((middle > minRange) && (vMin > middle))
            { Delete(t, vMin, vMax, 2 * index + 2, middle, maxRange); }
            else
            { treeNodes[index].Remove(t); }
        }

        private IEnumerable<T> ObjectsInRange(float vMin, float vMax, int index,
            int minRange, int maxRange)
        {
            if (vMax >= minRange && vMin <= maxRange)
            {
                if (treeNodes[index] != null)
                {
                    // Yields every object kept at an overlapping node without testing its own
                    // interval, so callers get candidates that may lie outside the query.
                    foreach (T t in treeNodes[index])
                    { yield return t; }
                }
                int middle = (maxRange + minRange) / 2;
                if (middle > minRange && vMin <= middle)
                {
                    foreach (T t in ObjectsInRange(vMin, vMax, 2 * index + 1, minRange, middle))
                    { yield return t; }
                }
                if (middle > minRange && vMax >= middle)
                {
                    foreach (T t in ObjectsInRange(vMin, vMax, 2 * index + 2, middle, maxRange))
                    { yield return t; }
                }
            }
        }
    }
}
