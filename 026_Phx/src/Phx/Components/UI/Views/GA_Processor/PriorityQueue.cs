using System;
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor {
   /// <summary>
   /// Queue of values by priority, the highest priority first (the order grid enqueues its
   /// transitions with the negated time, so the earliest comes first). Its entries are
   /// <see cref="PriorityQueueItem{TValue, TPriority}"/>; a binary heap.
   /// </summary>
   public class PriorityQueue<TValue, TPriority> {
      private readonly List<PriorityQueueItem<TValue, TPriority>> items;
      private readonly Comparer<TPriority> comparer = Comparer<TPriority>.Default;

      public PriorityQueue(int initialCapacity) {
         items = new List<PriorityQueueItem<TValue, TPriority>>(initialCapacity);
      }

      public int Count {
         get {
            return items.Count;
         }
      }

      public void Enqueue(TValue value, TPriority priority) {
         items.Add(new PriorityQueueItem<TValue, TPriority>(value, priority));
         var i = items.Count - 1;
         while (i > 0) {
            var parent = (i - 1) / 2;
            if (comparer.Compare(items[i].Priority, items[parent].Priority) <= 0) {
               break;
            }
            Swap(i, parent);
            i = parent;
         }
      }

      /// <summary>
      /// Removes and returns the entry of the highest priority.
      /// </summary>
      public PriorityQueueItem<TValue, TPriority> Dequeue() {
         if (items.Count == 0) {
            throw new InvalidOperationException("The queue is empty.");
         }
         var top = items[0];
         var last = items.Count - 1;
         items[0] = items[last];
         items.RemoveAt(last);
         var i = 0;
         while (true) {
            var largest = i;
            var left = 2 * i + 1;
            var right = left + 1;
            if (left < items.Count && comparer.Compare(items[left].Priority, items[largest].Priority) > 0) {
               largest = left;
            }
            if (right < items.Count && comparer.Compare(items[right].Priority, items[largest].Priority) > 0) {
               largest = right;
            }
            if (largest == i) {
               break;
            }
            Swap(i, largest);
            i = largest;
         }
         return top;
      }

      private void Swap(int a, int b) {
         var t = items[a];
         items[a] = items[b];
         items[b] = t;
      }
   }
}
