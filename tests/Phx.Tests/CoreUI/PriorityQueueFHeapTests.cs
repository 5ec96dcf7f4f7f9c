/*
 * Fills PriorityQueueFHeap<int, string> with priorities and values. Drain then reads the minimum's
 * value and deletes it until the queue is empty, recording the order in which values leave. Insert
 * returns an ElementID handle, which DecreasePriority, Priority and DelItem take to reach one
 * element later.
 */
using System.Collections.Generic;
using Phx.Infrastructure.Datastructures;
using Xunit;

namespace Phx.Tests.CoreUI
{
  // The event queue of the sweep-line intersection algorithms.
  public class PriorityQueueFHeapTests
  {
    private static List<string> Drain(PriorityQueueFHeap<int, string> queue)
    {
      var order = new List<string>();
      // FindMin gives the ElementID of the minimum, and Value reads its payload.
      while (!queue.Empty())
      {
        order.Add(queue.Value(queue.FindMin()));
        queue.DelMin();
      }
      return order;
    }

    [Fact]
    public void DelMin_TakesTheElementsInPriorityOrder()
    {
      var queue = new PriorityQueueFHeap<int, string>();
      foreach (int p in new[] { 5, 3, 9, 1, 7, 2, 8, 6, 4 })
      {
        queue.Insert(p, "v" + p);
      }

      Assert.Equal(9, queue.Size());
      Assert.Equal(new[] { "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8", "v9" }, Drain(queue));
      Assert.Equal(0, queue.Size());
      // On an empty queue, FindMin returns null.
      Assert.Null(queue.FindMin());
    }

    [Fact]
    public void DecreasePriority_MovesAnElementForward_ButNeverBack()
    {
      var queue = new PriorityQueueFHeap<int, string>();
      var items = new Dictionary<int, PriorityQueueFHeap<int, string>.ElementID>();
      for (int p = 1; p <= 8; p++)
      {
        items[p] = queue.Insert(p * 10, "v" + p);
      }
      queue.DelMin();  // consolidates the roots into trees, so the next cut has a parent

      // v7 drops from 70 to 15.
      queue.DecreasePriority(items[7], 15);
      queue.DecreasePriority(items[3], 99);  // a greater priority is ignored

      Assert.Equal(15, queue.Priority(items[7]));
      Assert.Equal(30, queue.Priority(items[3]));
      // DelMin already removed v1. v7 at 15 now comes before v2 at 20, and v3 keeps 30.
      Assert.Equal(new[] { "v7", "v2", "v3", "v4", "v5", "v6", "v8" }, Drain(queue));
    }

    [Fact]
    public void DelItem_RemovesThatElementOnly()
    {
      var queue = new PriorityQueueFHeap<int, string>();
      var items = new List<PriorityQueueFHeap<int, string>.ElementID>();
      foreach (int p in new[] { 4, 2, 6, 1, 5, 3 })
      {
        items.Add(queue.Insert(p, "v" + p));
      }
      queue.DelMin();

      queue.DelItem(items[4]);  // priority 5
      queue.DelItem(items[1]);  // priority 2, the current minimum

      // DelMin took 1 and the two deletes took 5 and 2, so only 3, 4 and 6 remain.
      Assert.Equal(new[] { "v3", "v4", "v6" }, Drain(queue));
    }
  }
}
