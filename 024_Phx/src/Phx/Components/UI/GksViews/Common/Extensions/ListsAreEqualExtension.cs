/*
 * Compares two sequences regardless of order by sorting both. Duplicates count, so {1, 1, 2} and
 * {1, 2, 2} are not equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.Extensions
{
    public static class ListsAreEqualExtension
    {
        public static bool IEnumerableEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return list1.OrderBy(t => t).SequenceEqual(list2.OrderBy(t => t));
        }
    }
}
