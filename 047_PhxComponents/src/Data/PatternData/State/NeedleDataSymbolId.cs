/*
 * Keeps one SymbolId per needle on top of NeedleDataBase. An instance is built by filling a count
 * with one value, from an array, or by Create, which decodes a byte buffer through FromStream
 * under the given compression. IsDefault fills the occurrence set on demand, and GetWriteable
 * decides whether callers edit this instance or a PhxClone of it.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Linq;

internal sealed class NeedleDataSymbolId : NeedleDataBase<SymbolId>, INeedleDataSymbolId, INeedleDataSymbolIdRw
{
    public NeedleDataSymbolId(int count, SymbolId value, SymbolId defaultValue) : base(count, value, defaultValue) { }

    /// <summary>
    /// The optional occurrence set is passed to the base as it is, and Create always passes null.
    /// </summary>
    public NeedleDataSymbolId(SymbolId[] data, SymbolId defaultValue, System.Collections.Generic.HashSet<SymbolId> newOccurances = null) : base(data, defaultValue, newOccurances)
    {
    }

    public static NeedleDataSymbolId Create(byte[] dataBuffer, CompressionKind compress, SymbolId defaultValue)
    {
        return new NeedleDataSymbolId(FromStream(dataBuffer, compress), defaultValue, null);
    }

    internal override NeedleDataKind Kind => NeedleDataKind.SymbolId;



    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // True only when exactly one distinct value occurs and that value is the default.
            // {default} gives true, while {default, other} or an empty set gives false.
            return (occurrences.Count == 1) && (occurrences.First().Equals(defaultValue));
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override Type NeedleDataType => typeof(SymbolId);

    public INeedleDataSymbolIdRw GetWriteable()
    {
        // When undo is enabled or the buffer is the default one, the PhxClone result is returned
        // instead of this instance.
        if (IsUndoAbility)
            return (INeedleDataSymbolIdRw) PhxClone();
        return IsDefaultBuffer
            ? (INeedleDataSymbolIdRw) PhxClone()
            : this;
    }
}
