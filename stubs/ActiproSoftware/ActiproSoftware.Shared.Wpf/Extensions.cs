// Stand-in for ActiproSoftware.Windows.Extensions: the collection extension methods the callers use.
using System;
using System.Collections.Generic;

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
    }
}
