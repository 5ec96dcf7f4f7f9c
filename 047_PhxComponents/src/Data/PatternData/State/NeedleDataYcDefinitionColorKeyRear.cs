/*
 * Stores a Key16 per needle for the rear bed, and both constructors set IsNeedleBedRear after the
 * base has taken the data. Create decodes a compressed byte buffer through FromStream and goes
 * through the array constructor. One Create overload also sets RackingValue. Default and empty
 * checks compare only Key, the default check runs under a lock on the data array, and GetWriteable
 * returns this instance or a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataYcDefinitionColorKeyRear : NeedleDataBase<Key16>, INeedleDataYcDefinitionColorKeyRear, INeedleDataYcDefinitionColorKeyRearRw
{
    public NeedleDataYcDefinitionColorKeyRear(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue)
    {
        // Set once the base constructor has finished, so every instance built here carries the
        // rear flag.
        IsNeedleBedRear = true;
    }

    /// <summary>
    /// The optional occurrence set is passed to the base unchanged; both Create overloads pass
    /// null.
    /// </summary>
    public NeedleDataYcDefinitionColorKeyRear(Key16[] data, Key16 defaultValue, System.Collections.Generic.HashSet<Key16> newOccurances = null) : base(data, defaultValue, newOccurances)
    {
        IsNeedleBedRear = true;
    }

    public static NeedleDataYcDefinitionColorKeyRear Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
    {
        return new NeedleDataYcDefinitionColorKeyRear(FromStream(dataBuffer, compress), defaultValue, null);
    }

    public static NeedleDataYcDefinitionColorKeyRear Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue, sbyte racking)
    {
        // Builds the instance exactly as the three-argument overload does. The object initializer
        // then assigns RackingValue after the constructor has set IsNeedleBedRear.
        return new NeedleDataYcDefinitionColorKeyRear(FromStream(dataBuffer, compress), defaultValue, null)
        {
            RackingValue = racking
        };
    }

    internal override NeedleDataKind Kind => NeedleDataKind.YcDefinitionColorKeyRear;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            lock (data)
            {
                // A single occurrence whose Key equals the default's Key makes this true. An empty
                // set or a second Key makes it false.
                return (occurrences.Count == 1) && (occurrences.First().Key == defaultValue.Key);
            }
        }
    }

    public override bool IsEmptyAt(int position)
    {
        // The needle at this position is empty when its Key matches the default's Key.
        return this[position].Key == defaultValue.Key;
    }

    public override Type NeedleDataType => typeof(Key16);

    public INeedleDataYcDefinitionColorKeyRearRw GetWriteable()
    {
        // Undo enabled or a default buffer returns the PhxClone result instead of this instance.
        if (IsUndoAbility)
            return (INeedleDataYcDefinitionColorKeyRearRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataYcDefinitionColorKeyRearRw) PhxClone()
            : this;
    }
}
