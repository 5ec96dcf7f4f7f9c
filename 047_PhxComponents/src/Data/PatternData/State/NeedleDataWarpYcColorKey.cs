/*
 * Stores a Key16 per needle on NeedleDataBase. It can be built from a count and value, from an
 * array with an optional occurrence set, or by Create, which decodes a compressed buffer through
 * FromStream. Default and empty checks compare only the Key member of Key16 values. GetWriteable
 * returns this instance or a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataWarpYcColorKey : NeedleDataBase<Key16>, INeedleDataWarpYcColorKey, INeedleDataWarpYcColorKeyRw
{
    public NeedleDataWarpYcColorKey(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue)
    {
    }

    /// <summary>
    /// The optional set is handed to the base unchanged; Create passes null.
    /// </summary>
    public NeedleDataWarpYcColorKey(Key16[] data, Key16 defaultValue, System.Collections.Generic.HashSet<Key16> newOccurances = null) : base(data, defaultValue, newOccurances)
    {
    }

    public static NeedleDataWarpYcColorKey Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
    {
        return new NeedleDataWarpYcColorKey(FromStream(dataBuffer, compress), defaultValue, null);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.WarpYcColorKey;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // The check runs under a lock on the data array, after the occurrence set has been
            // made non-null.
            lock (data)
            {
                // Only Key is compared, so a single occurrence whose Key matches the default's
                // counts as default whatever else the two values hold.
                return (occurrences.Count == 1) && (occurrences.First().Key == defaultValue.Key);
            }
        }
    }

    public override bool IsEmptyAt(int position)
    {
        // Same Key-only rule per position: the needle is empty when its Key equals the default's
        // Key.
        return this[position].Key == defaultValue.Key;
    }

    public override Type NeedleDataType => typeof(Key16);

    public INeedleDataWarpYcColorKeyRw GetWriteable()
    {
        // Undo enabled or a default buffer means the PhxClone result is returned instead of this
        // instance.
        if (IsUndoAbility)
            return (INeedleDataWarpYcColorKeyRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataWarpYcColorKeyRw) PhxClone()
            : this;
    }
}
