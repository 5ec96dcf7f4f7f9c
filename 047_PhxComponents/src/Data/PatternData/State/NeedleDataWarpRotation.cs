/*
 * Stores a WarpRotationKind per needle on NeedleDataBase. Instances are created from a count and
 * value, from an array, or by Create, which decodes a compressed byte buffer through FromStream.
 * IsDefault fills the occurrence set when missing and then checks it while holding a lock on the
 * data array. GetWriteable returns this instance or a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataWarpRotation : NeedleDataBase<WarpRotationKind>, INeedleDataWarpRotation, INeedleDataWarpRotationRw
{
    public NeedleDataWarpRotation(int count, WarpRotationKind value, WarpRotationKind defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataWarpRotation(WarpRotationKind[] data, WarpRotationKind defaultValue) : base(data, defaultValue)
    {
    }

    public static NeedleDataWarpRotation Create(byte[] dataBuffer, CompressionKind compress, WarpRotationKind defaultValue)
    {
        return new NeedleDataWarpRotation(FromStream(dataBuffer, compress), defaultValue);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.WarpRotation;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                // Runs only while the set is null, before the lock is taken.
                UpdateOccurances();
            }

            // The lock is on the data array itself, so this check cannot interleave with other
            // code that locks the same array.
            lock (data)
            {
                // True for exactly one distinct kind equal to the default. Two kinds, or none at
                // all, give false.
                return (occurrences.Count == 1) && (occurrences.First() == defaultValue);
            }
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(WarpRotationKind);

    public INeedleDataWarpRotationRw GetWriteable()
    {
        // An undo-capable instance or a default buffer makes this return the PhxClone result.
        if (IsUndoAbility)
            return (INeedleDataWarpRotationRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataWarpRotationRw) PhxClone()
            : this;
    }
}
