/*
 * Stores a SystemModificationKind per needle for the rear bed. Both constructors let the base take
 * the data and default, then set IsNeedleBedRear. Create decodes a byte buffer through FromStream
 * and goes through the array constructor, so instances it returns carry the rear flag too.
 * IsDefault, IsEmptyAt and GetWriteable follow the same rules as the front-bed type.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataSystemModificationRear : NeedleDataBase<SystemModificationKind>,
                                                         INeedleDataSystemModificationRear, INeedleDataSystemModificationRearRw
{
    public NeedleDataSystemModificationRear(int count, SystemModificationKind value, SystemModificationKind defaultValue) : base(count, value, defaultValue)
    {
        // The base constructor has already run when this line executes, so the flag is set only
        // after the base has finished.
        IsNeedleBedRear = true;
    }

    public NeedleDataSystemModificationRear(SystemModificationKind[] data, SystemModificationKind defaultValue) : base(data, defaultValue)
    {
        IsNeedleBedRear = true;
    }

    public static NeedleDataSystemModificationRear Create(byte[] dataBuffer, CompressionKind compress, SystemModificationKind defaultValue)
    {
        return new NeedleDataSystemModificationRear(FromStream(dataBuffer, compress), defaultValue);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.SystemModificationRear;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // If every needle holds the default, there is one occurrence equal to it, so the
            // result is true. One needle with another kind adds a second occurrence and gives
            // false.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(SystemModificationKind);

    public INeedleDataSystemModificationRearRw GetWriteable()
    {
        // A clone is returned when undo is enabled or the buffer is the default one; otherwise
        // this instance is returned.
        if (IsUndoAbility)
            return (INeedleDataSystemModificationRearRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataSystemModificationRearRw) PhxClone()
            : this;
    }
}
