using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Values indexed by a key and given out in the order of their keys (the atomic colours of a
    /// <see cref="ColorFactory"/>, by colour index). A key can be added only once.
    /// </summary>
    internal class SorttestSequenceIndexedList<TKey, TValue> : IEnumerable<TValue>
    {
        private readonly SortedList<TKey, TValue> items = new SortedList<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            items.Add(key, value);
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
