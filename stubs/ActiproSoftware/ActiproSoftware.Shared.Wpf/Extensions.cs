// Stand-in for ActiproSoftware.Windows.Extensions: the collection and element extension methods the callers use.
using System;
using System.Collections.Generic;
using System.Windows;

namespace ActiproSoftware.Windows.Extensions
{
    public static class IListExtensions
    {
        /// <summary>Removes every item that matches; returns how many were removed.</summary>
        public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
        {
            var removed = 0;
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (!match(list[i])) continue;
                list.RemoveAt(i);
                removed++;
            }
            return removed;
        }

        /// <summary>Adds the items at the end, in their order (an observable list reports each one).</summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }

    public static class UIElementExtensions
    {
        /// <summary>
        /// The element's size as of its last layout pass: the size it asked for in its last
        /// measure while that measure is valid (a panel reads it between measuring and arranging),
        /// else the size it was rendered at.
        /// </summary>
        public static Size GetCurrentSize(this UIElement element)
        {
            return element.IsMeasureValid ? element.DesiredSize : element.RenderSize;
        }
    }
}
