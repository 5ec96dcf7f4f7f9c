/*
 * Maps each ControlDataKind to at most one reference of type T using two arrays instead of
 * hashing. indexBuffer is indexed by the key's numeric value and holds either InvalidByte or a
 * slot number in buffer. buffer holds the values packed in insertion order, with the first
 * numBufferElementsUsed slots in use. Setting a new key appends a slot, and Remove closes the gap
 * and renumbers the later slots. All gets and TryGetValue calls are also counted per key in a
 * static table that DumpAccessCounts prints.
 */
using Phx.Components.Data.PatternData.State;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#nullable enable

namespace Phx.Components.Data.PatternData.DataStructures;

/// <summary>
///   The <see cref="DictionaryOfControlDataKind{T}"/> class.
///   <para>Provides a fast and lightweight Dictionary class mapping <see cref="ControlDataKind"/> to a given type.</para>
/// </summary>
internal class DictionaryOfControlDataKind<T> : IDictionary<ControlDataKind, T> where T : class
{
    /// <summary>
    /// Every key is cast to int and used as an index into arrays of this size, so any key whose
    /// value falls outside 0..67 throws IndexOutOfRangeException.
    /// </summary>
    private const int ControlDataKindCount = 68;
    /// <summary>
    /// Marks an unused key. Because it is negative, it is never greater than a real slot number,
    /// and Remove's renumbering loop depends on that.
    /// </summary>
    private const sbyte InvalidByte = -128;
    private readonly sbyte[] indexBuffer = new sbyte[ControlDataKindCount];
    /// <summary>
    /// Starts with room for 5 values and grows to the full key count the first time a sixth
    /// distinct key is set, so it never needs to grow again.
    /// </summary>
    private T[] buffer = new T[5];
    private sbyte numBufferElementsUsed = 0;

    /// <summary>
    /// Static, so one table is shared by every instance that has the same T. Only the indexer
    /// getter and TryGetValue increment it.
    /// </summary>
    private static readonly long[] readAccessCount = new long[ControlDataKindCount];

    /// <summary>
    /// Writes one line per key number in the form "idx =&gt; count", covering all 68 keys,
    /// including keys that were never read.
    /// </summary>
    public static string DumpAccessCounts()
    {
        StringBuilder stringBuilder = new();
        for (int idx = 0; idx < ControlDataKindCount; idx++)
        {
            _ = stringBuilder.AppendLine(idx + " => " + readAccessCount[idx]);
        }
        return stringBuilder.ToString();
    }

    public DictionaryOfControlDataKind()
    {
        for (int idx = 0; idx < indexBuffer.Length; idx++)
        {
            indexBuffer[idx] = InvalidByte;
        }
    }

    /// <summary>
    /// Calls this() first, then overwrites every entry. The new arrays are separate copies, but the
    /// T references they hold are the same objects as in other.
    /// </summary>
    public DictionaryOfControlDataKind(DictionaryOfControlDataKind<T> other) : this()
    {
        for (int idx = 0; idx < indexBuffer.Length; idx++)
        {
            indexBuffer[idx] = other.indexBuffer[idx];
        }

        buffer = new T[other.buffer.Length];
        for (int idx = 0; idx < buffer.Length; idx++)
        {
            buffer[idx] = other.buffer[idx];
        }
        numBufferElementsUsed = other.numBufferElementsUsed;
    }

    /// <inheritdoc />
    public int Count => numBufferElementsUsed;

    /// <inheritdoc />
    public bool IsReadOnly => false;

    /// <inheritdoc />
    public T this[ControlDataKind e]
    {
        get
        {
            int idx = (int)e;
            readAccessCount[idx]++;

            // A missing key yields null instead of throwing KeyNotFoundException.
            return indexBuffer[idx] == InvalidByte
                ? default!
                : buffer[indexBuffer[idx]];
        }
        set
        {
            int idx = (int)e;
            if (indexBuffer[idx] == InvalidByte)
            {
                // Fires only when all slots are used. With 5 slots, the sixth new key copies the 5
                // values into a 68-slot array.
                if (buffer.Length == numBufferElementsUsed)
                {
                    T[] tempBuffer = new T[ControlDataKindCount];
                    for (int idx2 = 0; idx2 < buffer.Length; idx2++)
                    {
                        tempBuffer[idx2] = buffer[idx2];
                    }
                    buffer = tempBuffer;
                }

                // Post-increment: with 2 slots used, the key gets slot 2 and the count becomes 3.
                indexBuffer[idx] = numBufferElementsUsed++;
                buffer[indexBuffer[idx]] = value;
            }
            else
            {
                buffer[indexBuffer[idx]] = value;
            }
        }
    }

    /// <inheritdoc />
    public ICollection<ControlDataKind> Keys => UsedKeys.ToArray();

    /// <summary>
    /// Yields pairs in ascending key order, not insertion order. Values, by contrast, follows slot
    /// order, so the two can list entries in different orders.
    /// </summary>
    IEnumerator<KeyValuePair<ControlDataKind, T>> IEnumerable<KeyValuePair<ControlDataKind, T>>.GetEnumerator()
    {
        for (int idx = 0; idx < indexBuffer.Length; idx++)
        {
            if (indexBuffer[idx] != InvalidByte)
            {
                yield return new KeyValuePair<ControlDataKind, T>((ControlDataKind)idx, buffer[indexBuffer[idx]]);
            }
        }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        for (int idx = 0; idx < indexBuffer.Length; idx++)
        {
            if (indexBuffer[idx] != InvalidByte)
            {
                yield return new KeyValuePair<ControlDataKind, T>((ControlDataKind)idx, buffer[indexBuffer[idx]]);
            }
        }
    }

    /// <summary>
    ///   Returns the keys explicitly used/set by the user of this dictionary.
    /// </summary>
    public IEnumerable<ControlDataKind> UsedKeys
    {
        get
        {
            for (int idx = 0; idx < indexBuffer.Length; idx++)
            {
                if (indexBuffer[idx] != InvalidByte)
                {
                    yield return (ControlDataKind)idx;
                }
            }
        }
    }

    /// <inheritdoc />
    public ICollection<T> Values => buffer.Take(numBufferElementsUsed).ToArray();

    /// <inheritdoc />
    public void Add(ControlDataKind key, T value)
    {
        this[key] = value;
    }

    /// <inheritdoc />
    public void Add(KeyValuePair<ControlDataKind, T> item)
    {
        this[item.Key] = item.Value;
    }

    /// <inheritdoc />
    public void Clear()
    {
        // Only the key map and the count are reset. buffer keeps its current length, and its old
        // entries are overwritten by later sets.
        for (int idx = 0; idx < indexBuffer.Length; idx++)
        {
            indexBuffer[idx] = InvalidByte;
        }
        numBufferElementsUsed = 0;
    }

    /// <inheritdoc />
    public bool Contains(KeyValuePair<ControlDataKind, T> item)
    {
        // Compares by reference and goes through the indexer, so the check also increments the
        // read count for the key.
        return ReferenceEquals(this[item.Key], item.Value);
    }

    /// <inheritdoc />
    public bool ContainsKey(ControlDataKind e)
    {
        return indexBuffer[(int)e] != InvalidByte;
    }

    /// <inheritdoc />
    public void CopyTo(KeyValuePair<ControlDataKind, T>[] array, int arrayIndex)
    {
        int idx = arrayIndex;
        // Writes entries in key order starting at arrayIndex and relies on array indexing to throw
        // if there is not enough room.
        foreach (KeyValuePair<ControlDataKind, T> entry in this)
        {
            array[idx++] = entry;
        }
    }

    /// <inheritdoc />
    public bool Remove(ControlDataKind e)
    {
        int idx = (int)e;
        int bufferIndex = indexBuffer[idx];
        if (bufferIndex == InvalidByte)
        {
            return false;
        }

        // Shifts later slots down by one. Example: keys 3, 7 and 9 in slots 0, 1 and 2. Removing 7
        // copies slot 2 into slot 1 and leaves the count at 2.
        for (int idx2 = bufferIndex; idx2 < numBufferElementsUsed - 1; idx2++)
        {
            buffer[idx2] = buffer[idx2 + 1];
        }
        numBufferElementsUsed--;

        // Every key that pointed past the removed slot moves down by one, so in the example key 9
        // goes from 2 to 1. InvalidByte entries are never greater than a slot number, so they stay
        // untouched.
        for (int idx2 = 0; idx2 < indexBuffer.Length; idx2++)
        {
            if (indexBuffer[idx2] > bufferIndex)
            {
                indexBuffer[idx2]--;
            }
        }

        indexBuffer[idx] = InvalidByte;

        return true;
    }

    bool IDictionary<ControlDataKind, T>.Remove(ControlDataKind key) => Remove(key);

    /// <inheritdoc />
    public bool TryGetValue(ControlDataKind e, out T retValue)
    {
        int idx = (int)e;
        // Counted as a read before the lookup, so misses are recorded as well.
        readAccessCount[idx]++;

        if (indexBuffer[idx] == InvalidByte)
        {
            retValue = default!;
            return false;
        }

        retValue = buffer[indexBuffer[idx]];
        return true;
    }

    /// <inheritdoc />
    public bool Remove(KeyValuePair<ControlDataKind, T> item) => Contains(item) && Remove(item.Key);
}
