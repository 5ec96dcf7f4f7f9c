/*
 * Stores a SymbolId per needle, padded with 40 entries before and after the needle range, with a
 * default fixed at (SymbolId)1336 that callers cannot choose. The indexer shifts positions by 40,
 * returns the default for keys outside the buffer and drops writes there. GetWithoutOffset strips
 * both pads. GetWriteable gives no writable view and returns null.
 */
namespace Phx.Components.Data.PatternData.State;

using State;

using System;

using System.Diagnostics;

using System.Linq;

internal sealed class NeedleDataVisualSymbol :
    NeedleDataBase<SymbolId>, INeedleDataVisualSymbol, INeedleDataVisualSymbolRw
{
    /// <summary>
    /// Filled by the static constructor with 40 entries, each holding the same value as the
    /// default.
    /// </summary>
    private static readonly SymbolId[] outerRange;

    static NeedleDataVisualSymbol()
    {
        outerRange = new SymbolId[40];
        for (int i = 0; i < 40; i++)
        {
            outerRange[i] = (SymbolId) 1336;
        }
    }

    public NeedleDataVisualSymbol(int count, SymbolId value) : base(count, value, (SymbolId) (ushort) 1336)
    {
        defaultValue = (SymbolId) 1336;
    }

    /// <summary>
    /// Clears occurrences after the base constructor has run, so no occurrence set from
    /// construction is kept.
    /// </summary>
    public NeedleDataVisualSymbol(SymbolId[] data) : base(data, (SymbolId) (ushort) 1336)
    {
        defaultValue = (SymbolId) 1336;
        occurrences = null;
    }

    public static NeedleDataVisualSymbol Create(byte[] dataBuffer, CompressionKind compress)
    {
        return new NeedleDataVisualSymbol(FromStream(dataBuffer, compress));
    }

    public override Type NeedleDataType => typeof(SymbolId);

    internal override NeedleDataKind Kind => NeedleDataKind.VisualSymbol;

    public override SymbolId this[int index]
    {
        get
        {
            // Index -40 maps to data[0] and index 0 to data[40]. A key below 0 or at dataLength or
            // beyond returns the default.
            int key = 40 + index;
            if ((key < 0) || (key >= dataLength))
            {
                return defaultValue;
            }

            return data[key];
        }
        set
        {
            int key = 40 + index;
            // Writes that fall outside the buffer are dropped without notice.
            if ((key >= 0) && (key < dataLength))
            {
                data[key] = value;
            }
        }
    }

    public override bool IsEmptyAt(int position)
    {
        return this[position] == defaultValue;
    }

    public override bool IsDefault
    {
        get
        {
            // Every occurrence is tested with All, so an empty occurrence set also counts as
            // default.
            return Occurrences.All(value => value == defaultValue);
        }
    }

    public SymbolId[] GetWithoutOffset()
    {
        // Needs dataLength of at least 80. With 120, the result holds 40 symbols copied from
        // data[40] through data[79].
        var withoutOutOfRange = new SymbolId[dataLength - 80];
        Array.Copy(data, 40, withoutOutOfRange, 0, withoutOutOfRange.Length);
        return withoutOutOfRange;
    }

    public new INeedleDataVisualSymbolRw GetWriteable()
    {
        // Declared new, so it hides any inherited GetWriteable. It logs an error through Trace and
        // returns null.
        Trace.TraceError("This method should not be called because VisualSymnbols cannot be set from outside");
        return null;
    }
}
