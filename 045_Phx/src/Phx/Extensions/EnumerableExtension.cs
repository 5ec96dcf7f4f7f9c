using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Extensions;

/// <summary>
/// Class nongeneric diverse extension methods for <see cref="IEnumerable" />
/// </summary>
public static class EnumerableExtension
{
    /// <summary>
    /// Returns true if the source enumerable is not null and contains elements.
    /// </summary>
    /// <returns>True if the source enumerable is not null and contains elements.</returns>
    public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source)
    {
        // Enumerates at most one element of the source.
        return !IsNullOrEmpty<T>(source);
    }

    /// <summary>
    /// Returns true if the source enumerable is null or contains no elements.
    /// </summary>
    /// <returns>True if the source enumerable is empty or null, otherwise false</returns>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
    {
        // Any stops after the first element, but a lazy source is still started once, so side
        // effects may run.
        return source == null ||
               !Enumerable.Any<T>(source);
    }

    /// <summary>
    /// Filter specific type to remove
    /// </summary>
    /// <param name="source">The source.</param>
    public static IEnumerable NotOfType<TRemove>(this IEnumerable source)
    {
        // The null check is inside an iterator, so the exception is thrown on first enumeration,
        // not when NotOfType is called.
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }

        foreach (var lObject in source)
        {
            // Null elements are never of type TRemove, so they are always kept.
            if (lObject is TRemove)
            {
                continue;
            }

            yield return lObject;
        }
    }
}
