using System;
using System.Collections.Generic;

namespace Phx.Extensions
{
    /// <summary>
    /// Class diverse extension methods for <see cref="IEnumerable">IEnumerable&lt;T&gt;</see>
    /// </summary>
    public static class EnumerableTExtension
    {
        public static HashSet<T> ToHashSet<T, TResult>(this IEnumerable<T> source, Func<T, TResult> action)
        {
            // Keyed by the selector result, so for duplicate keys the last element wins: selecting
            // x.Id from [a(Id 1), b(Id 1)] keeps only b.
            var concurrentBag = new Dictionary<TResult, T>();
            foreach (var t in source)
            {
                // A null key from the selector throws, because Dictionary rejects null keys.
                concurrentBag[action(t)] = t;
            }

            // The set uses T's own equality, which may merge elements that had different keys.
            return new HashSet<T>(concurrentBag.Values);
        }

        /// <summary>
        /// Do something with each element of the enumerable
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="action">The action</param>
        /// <example><c>items.ForEach(x => x.Property = null);</c></example>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // A null source is a no-op instead of an exception.
            if (source == null)
            {
                return;
            }

            foreach (T element in source)
            {
                action(element);
            }
        }

        /// <summary>
        /// Concatenates the specified single element to the end of an enumerable.
        /// </summary>
        /// <typeparam name="T">The type the enumeration holds.</typeparam>
        /// <param name="items">The enumerable to append the item onto.</param>
        /// <param name="item">The item to append.</param>
        /// <returns>An enumerable of type T which includes the original enumeration plus the newly appended item.</returns>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> items, T item)
        {
            // Deferred: a null items throws only on enumeration.
            foreach (T i in items)
            {
                yield return i;
            }

            yield return item;
        }

        /// <summary>
        /// Concatenates the specified single element to the head of an enumerable.
        /// </summary>
        /// <typeparam name="T">The type the enumeration holds.</typeparam>
        /// <param name="items">The enumerable to append the item onto.</param>
        /// <param name="item">The item to append.</param>
        /// <returns>
        /// An enumerable of type T which includes the original enumeration plus the newly appended
        /// item.
        /// </returns>
        public static IEnumerable<T> AppendAhead<T>(this IEnumerable<T> items, T item)
        {
            // The item is yielded before items is touched, so a null items throws only after the
            // first element.
            yield return item;

            foreach (T i in items)
            {
                yield return i;
            }
        }
    }
}
