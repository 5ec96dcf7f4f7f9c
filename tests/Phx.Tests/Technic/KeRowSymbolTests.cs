using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Technic
{
    // The row symbol of a knitting element row says what the tiles make of the row: an execute row
    // (overwrite, insert or kept for later use, which counts as both), or a row the tile
    // computation skips (search, attribute, repeat and skip rows; a needle allocation search row
    // is not skipped).
    public class KeRowSymbolTests
    {
        [Theory]
        [InlineData(SymbolId.ExecuteRowForLaterUse, true, true, true, false)]
        [InlineData(SymbolId.ExecuteRowOverwrite, true, true, false, false)]
        [InlineData(SymbolId.ExecuteRowInsert, true, false, true, false)]
        [InlineData(SymbolId.ReducedSearchRow, false, false, false, true)]
        [InlineData(SymbolId.ReducedAttributeRow, false, false, false, true)]
        [InlineData(SymbolId.ReducedRepeatRow, false, false, false, true)]
        [InlineData(SymbolId.SymbolRowSkipData, false, false, false, true)]
        [InlineData(SymbolId.ReducedSearchRowNeedleAllocation, false, false, false, false)]
        [InlineData(null, false, false, false, false)]
        public void RowSymbol_GivesTheRowKind(SymbolId? symbol, bool execute, bool overwrite, bool insert, bool ignored)
        {
            Assert.Equal(execute, KnittingElementDataExtensions.IsExecuteRowSymbol(symbol));
            Assert.Equal(overwrite, KnittingElementDataExtensions.IsExecuteRowOverwriteOrRowOverwriteRef(symbol));
            Assert.Equal(insert, KnittingElementDataExtensions.IsExecuteRowInsertOrRowOverwriteRef(symbol));
            Assert.Equal(ignored, KnittingElementDataExtensions.IsIgnoreRow(symbol));
        }
    }
}
