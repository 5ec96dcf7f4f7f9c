/*
 * Stores a Key16 per needle for the front bed on NeedleDataBase. Instances are built from a count
 * and value, from an array with an optional occurrence set, or by Create, which decodes a
 * compressed byte buffer through FromStream and passes no set. IsDefault computes occurrences when
 * missing, then compares Keys under a lock on the data array. GetWriteable returns this instance
 * or a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataYcDefinitionColorKeyFront : NeedleDataBase<Key16>, INeedleDataYcDefinitionColorKeyFront, INeedleDataYcDefinitionColorKeyFrontRw
{
    public NeedleDataYcDefinitionColorKeyFront(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue)
    {
    }

    /// <summary>
    /// The optional set is given to the base as it is; Create leaves it null.
    /// </summary>
    public NeedleDataYcDefinitionColorKeyFront(Key16[] data, Key16 defaultValue, System.Collections.Generic.HashSet<Key16> newOccurances = null) : base(data, defaultValue, newOccurances)
    {
    }

    public static NeedleDataYcDefinitionColorKeyFront Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
    {
        return new NeedleDataYcDefinitionColorKeyFront(FromStream(dataBuffer, compress), defaultValue, null);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.YcDefinitionColorKeyFront;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // Locking the data array keeps the read from interleaving with other code that locks
            // the same array.
            lock (data)
            {
                // With a default Key of 0, all needles at Key 0 give true, and one needle at
                // another Key gives false.
                return (occurrences.Count == 1) && (occurrences.First().Key == defaultValue.Key);
            }
        }
    }

    public override bool IsEmptyAt(int position)
    {
        // A needle is empty when its Key equals the default's Key; nothing else in the two values
        // is compared.
        return this[position].Key == defaultValue.Key;
    }

    public override Type NeedleDataType => typeof(Key16);

    public INeedleDataYcDefinitionColorKeyFrontRw GetWriteable()
    {
        // A PhxClone is returned when undo is enabled or the buffer is the default one.
        if (IsUndoAbility)
            return (INeedleDataYcDefinitionColorKeyFrontRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataYcDefinitionColorKeyFrontRw) PhxClone()
            : this;
    }
}
