/*
 * Stores one Key16 per position, built either from a count and a fill value or from an array
 * decoded by FromStream. Defaultness and emptiness are judged by the Key member alone. IsDefault
 * checks the base occurrences cache and rebuilds it when it is null, while IsEmptyAt checks a
 * single position. GetWriteable hands back a clone when undo is enabled or the buffer is the
 * default one, and otherwise this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataFormMarkKey"/> implementation.</summary>
internal sealed class NeedleDataFormMarkKey : NeedleDataBase<Key16>, INeedleDataFormMarkKey, INeedleDataFormMarkKeyRw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataFormMarkKey(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue)
    {
    }

    /// <summary>
    /// newOccurances is optional and is passed to the base constructor, as null when it is omitted.
    /// </summary>
    public NeedleDataFormMarkKey(Key16[] data, Key16 defaultValue, HashSet<Key16> newOccurances = null) : base(data,
        defaultValue, newOccurances)
    {
    }

    public static new NeedleDataFormMarkKey Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
    {
        return new NeedleDataFormMarkKey(FromStream(dataBuffer, compress), defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.FormMarkKey;

    #endregion - - Kind - -

    #region - - Address - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // The lock on the data array covers only the cache read; the rebuild just above runs
            // before the lock is taken.
            lock (data)
            {
                // True only when the cache holds exactly one entry whose Key equals
                // defaultValue.Key; other members of Key16 play no part.
                return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
            }
        }
    }

    #endregion - - Address - -

    #region - - NeedleDataType - -

    public override Type NeedleDataType => typeof(Key16);

    #endregion - - NeedleDataType - -

    #endregion - - - - - - State(s) - - - - - -

    #region - - - - - - Method(s) - - - - - -

    #region - - GetWriteable - -

    /// <summary>
    /// *Thread-Safe*
    /// <para>Returns a clone of the type T if the base data is unsuitable (writeable), otherwise returns the instance of the NeedleDataBase.</para>
    /// </summary>
    /// <returns> An instance of the base NeedleDataBase that can be written to. </returns>
    public INeedleDataFormMarkKeyRw GetWriteable()
    {
        if (IsUndoAbility)
        {
            return (INeedleDataFormMarkKeyRw)PhxClone();
        }

        if (IsDefaultBuffer)
        {
            return (INeedleDataFormMarkKeyRw)PhxClone();
        }

        return this;
    }

    #endregion - - GetWriteable - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // A position is empty when its Key matches outOfRangeValue.Key or is zero. Unlike
        // IsDefault, this check does not consult defaultValue.
        return this[position].Key == outOfRangeValue.Key || this[position].Key == 0;
    }

    #endregion - - IsEmptyAt - -

    #endregion - - - - - - Method(s) - - - - - -
}
