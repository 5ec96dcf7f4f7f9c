/*
 * Keeps one byte per needle in NeedleDataBase. It can be filled from a count and value, wrapped
 * around an array, or decoded by Create from a compressed byte buffer via FromStream. IsDefault
 * builds the occurrence set on first use. GetWriteable returns this instance, or a PhxClone when
 * undo is on or the buffer is the default.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataTechnicInsertion : NeedleDataBase<byte>, INeedleDataTechnicInsertion, INeedleDataTechnicInsertionRw
{
    public NeedleDataTechnicInsertion(int count, byte value, byte defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataTechnicInsertion(byte[] data, byte defaultValue) : base(data, defaultValue)
    {
    }

    public static NeedleDataTechnicInsertion Create(byte[] dataBuffer, CompressionKind compress, byte defaultValue)
    {
        return new NeedleDataTechnicInsertion(FromStream(dataBuffer, compress), defaultValue);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.TechnicInsertion;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                // UpdateOccurances is called only when no set exists yet, so the set is not
                // rebuilt on every read.
                UpdateOccurances();
            }

            // With default 0, data {0,0,0} gives true and {0,3,0} gives false, because the second
            // case has two occurrences.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        // A position counts as empty when its byte equals the default.
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(byte);

    public INeedleDataTechnicInsertionRw GetWriteable()
    {
        if (IsUndoAbility)
            return (INeedleDataTechnicInsertionRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataTechnicInsertionRw) PhxClone()
            : this;
    }
}
