/*
 * Stores a SystemModificationKind per needle for the front bed, with NeedleDataBase holding the
 * array and tracking occurrences. Instances come from a count and fill value, from an array, or
 * from Create, which decodes a byte buffer with FromStream under the given compression. Code that
 * means to edit goes through GetWriteable, which returns either this instance or a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataSystemModificationFront : NeedleDataBase<SystemModificationKind>,
                                                          INeedleDataSystemModificationFront, INeedleDataSystemModificationFrontRw
{
    public NeedleDataSystemModificationFront(int count, SystemModificationKind value, SystemModificationKind defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataSystemModificationFront(SystemModificationKind[] data, SystemModificationKind defaultValue) : base(data, defaultValue)
    {
    }

    public static NeedleDataSystemModificationFront Create(byte[] dataBuffer, CompressionKind compress, SystemModificationKind defaultValue)
    {
        return new NeedleDataSystemModificationFront(FromStream(dataBuffer, compress), defaultValue);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.SystemModificationFront;



    public override bool IsDefault
    {
        get
        {
            // The occurrence set is filled on demand. The first read of IsDefault runs
            // UpdateOccurances, and later reads use the set for as long as it stays non-null.
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // Needs exactly one distinct kind, equal to the default. A single needle holding
            // another kind makes this false.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(SystemModificationKind);

    public INeedleDataSystemModificationFrontRw GetWriteable()
    {
        // An undo-capable instance and a default buffer both yield the PhxClone result. Only in
        // every other case is this instance itself handed out as writable.
        if (IsUndoAbility)
            return (INeedleDataSystemModificationFrontRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataSystemModificationFrontRw) PhxClone()
            : this;
    }
}
