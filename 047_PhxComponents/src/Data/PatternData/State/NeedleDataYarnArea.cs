/*
 * Stores a uint per needle on NeedleDataBase, keeping the out-of-range value equal to the default.
 * The count constructor always ends with default uint.MaxValue, while the array constructor, which
 * Create uses after decoding a buffer through FromStream, keeps the caller's default. IsDefault
 * and IsEmptyAt compare against that stored default.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataYarnArea : NeedleDataBase<uint>, INeedleDataYarnArea, INeedleDataYarnAreaRw
{
    public NeedleDataYarnArea(int count, uint value, uint defaultValue) :
        base(count, value, defaultValue)
    {
        // The defaultValue argument reaches the base but is then replaced. For example, new
        // NeedleDataYarnArea(10, 0, 5) ends with default uint.MaxValue, so IsEmptyAt is true only
        // where a needle holds uint.MaxValue.
        this.defaultValue = uint.MaxValue;
        outOfRangeValue = this.defaultValue;
    }

    public NeedleDataYarnArea(uint[] data, uint defaultValue) : base(data, defaultValue)
    {
        // Here the caller's default is kept, and outOfRangeValue is set to match it.
        this.defaultValue = defaultValue;
        outOfRangeValue = this.defaultValue;
    }

    public static NeedleDataYarnArea Create(byte[] dataBuffer, CompressionKind compress, uint defaultValue)
    {
        return new NeedleDataYarnArea(FromStream(dataBuffer, compress), defaultValue);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.YarnArea;

    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // True only for one distinct value equal to the default; an empty set gives false.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(uint);

    public INeedleDataYarnAreaRw GetWriteable()
    {
        // Undo enabled or a default buffer returns the PhxClone result; otherwise this instance is
        // returned.
        if (IsUndoAbility)
            return (INeedleDataYarnAreaRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataYarnAreaRw) PhxClone()
            : this;
    }
}
