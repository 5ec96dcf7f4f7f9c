/*
 * Stores a NeedleTransparency per needle on NeedleDataBase. Instances are made from a count and
 * value, from an array with an optional precomputed occurrence set, or by Create, which decodes a
 * compressed buffer through FromStream and passes no set. IsDefault relies on that occurrence set,
 * computing it when absent. GetWriteable picks between this instance and a PhxClone.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataTransparency : NeedleDataBase<NeedleTransparency>, INeedleDataTransparency, INeedleDataTransparencyRw
{
    public NeedleDataTransparency(int count, NeedleTransparency value, NeedleTransparency defaultValue) : base(count, value, defaultValue)
    {
    }

    /// <summary>
    /// The optional set goes straight to the base. Create passes null, leaving occurrences to be
    /// computed later.
    /// </summary>
    public NeedleDataTransparency(NeedleTransparency[] data, NeedleTransparency defaultValue, System.Collections.Generic.HashSet<NeedleTransparency> newOccurances = null) : base(data, defaultValue,
     newOccurances)
    {
    }

    public static NeedleDataTransparency Create(byte[] dataBuffer, CompressionKind compress, NeedleTransparency defaultValue)
    {
        return new NeedleDataTransparency(FromStream(dataBuffer, compress), defaultValue, null);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.Transparency;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // True only for a single distinct value equal to the default. An empty set or any
            // second value makes it false.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(NeedleTransparency);

    public INeedleDataTransparencyRw GetWriteable()
    {
        // When undo is enabled or the buffer is the default, the PhxClone result is returned;
        // otherwise this instance is returned.
        if (IsUndoAbility)
            return (INeedleDataTransparencyRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataTransparencyRw) PhxClone()
            : this;
    }
}
