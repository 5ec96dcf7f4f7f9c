#nullable enable
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Row symbols of a knit-in element that the knit-in before start reads from the element's
    /// symbol column (the row's own symbol and the sub-symbol in its last column): the thread loss
    /// row that is laid on the pattern's base row, the comb thread rows that are inserted, the comb
    /// thread cast-off row that overwrites a pattern row, and the sub-symbol that marks where the
    /// comb threads are processed (insert points of the colour rows).
    /// </summary>
    public static class KEManagement
    {
        public const SymbolId SymbolThreadLossInsertedRow = SymbolId.ThreadLossInsertedRow;
        public const SymbolId SymbolCombThreadLossInsertedRow = SymbolId.CombThreadLossInsertedRow;
        public const SymbolId SymbolCombThreadCastOffOverwrite = SymbolId.CombThreadCastOffOverwrite;
        public const SymbolId SymbolProcessCombThreads = SymbolId.ProcessCombThreads;
    }

    /// <summary>
    /// Symbols of the search and repeat ranges of a knit-in element row: an end (one insert at the
    /// reported place) and the repeats laid from the pattern start or back from the pattern end.
    /// </summary>
    public static class CombSymbol
    {
        public const SymbolId End = SymbolId.End;
        public const SymbolId RepeatOnPatternStart = SymbolId.RepeatOnPatternStart;
        public const SymbolId RepeatOnPatternEnd = SymbolId.RepeatOnPatternEnd;
        public const SymbolId RepeatSpecialTrapezoid = SymbolId.RepeatSpecialTrapezoid;
        public const SymbolId RepeatSpecialTrapezoidEnd = SymbolId.RepeatSpecialTrapezoidEnd;
    }

    /// <summary>Row symbol of a knit-in element's float transition row (a carrier row is inserted there).</summary>
    public enum Symbols : ushort
    {
        KeHebUebergangFF = (ushort)SymbolId.KeHebUebergangFF,
    }

    /// <summary>Sub-symbol (last column) of a knit-in element's float transition row.</summary>
    public enum SubSymbols : ushort
    {
        KeHebUebergangFF = (ushort)SymbolId.KeHebUebergangFF,
    }
}
