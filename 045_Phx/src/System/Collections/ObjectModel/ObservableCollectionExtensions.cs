namespace System.Collections.ObjectModel;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Orders an observable collection in place; written from its callers (the global status
/// visualizer and the tables keep their item lists ordered by a key), in the namespace of the
/// collection, where they call it.
/// </summary>
public static class ObservableCollectionExtensions
{
    /// <summary>
    /// Orders the items by the key; items with equal keys keep their order. The items are moved,
    /// not replaced, so the collection reports a move for each item that changes its place.
    /// </summary>
    public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
    {
        var sorted = collection.OrderBy(keySelector).ToList();
        for (var i = 0; i < sorted.Count; i++)
        {
            // The item is searched from i on: the places before i hold the items already sorted.
            var oldIndex = i;
            while (!EqualityComparer<T>.Default.Equals(collection[oldIndex], sorted[i]))
            {
                oldIndex++;
            }

            if (oldIndex != i)
            {
                collection.Move(oldIndex, i);
            }
        }
    }
}
