/*
 * Keeps one byte per needle in NeedleDataBase. It can be filled from a count and value, wrapped
 * around an array, or decoded by Create from a compressed buffer via FromStream. IsDefault builds
 * the occurrence set on demand, IsEmptyAt compares single positions with the default, and
 * GetWriteable hands out this instance or a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataTransferBlocking : NeedleDataBase<byte>, INeedleDataTransferBlocking, INeedleDataTransferBlockingRw
{
    public NeedleDataTransferBlocking(int count, byte value, byte defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataTransferBlocking(byte[] data, byte defaultValue) : base(data, defaultValue)
    {
    }

    public static NeedleDataTransferBlocking Create(byte[] dataBuffer, CompressionKind compress, byte defaultValue)
    {
        return new NeedleDataTransferBlocking(FromStream(dataBuffer, compress), defaultValue);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.TransferBlocking;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                // The set is built lazily here, so IsDefault must not read occurrences before this
                // null check.
                UpdateOccurances();
            }

            // With default 0, data {0,0} gives true and {0,1} gives false, because the set then
            // holds two values.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(byte);

    public INeedleDataTransferBlockingRw GetWriteable()
    {
        // An undo-capable instance or a default buffer yields the PhxClone result rather than this
        // instance.
        if (IsUndoAbility)
            return (INeedleDataTransferBlockingRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataTransferBlockingRw) PhxClone()
            : this;
    }
}
