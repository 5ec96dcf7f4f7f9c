using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The knitting element insertion sizes an element by its tile's visual rows (KeData asks it for
    // every tile): the function rows (attribute, repeat, search) come first and count as visual
    // rows, at most three of them; the logical count leaves them out. (A tile without execute rows:
    // the states the execute row ranges are read from name WPF types, which this test host lacks.)
    public class KEInsertTests
    {
        [Fact]
        public void VisualRowCount_FunctionRowsComeFirstAtMostThree()
        {
            IKEInsert insert = new KEInsert();
            var tile = new KeTile
            {
                RowList = new List<KeTile.RowData>
                {
                    new() { RowIndex = 0, SymbolId = SymbolId.ReducedAttributeRow },
                    new() { RowIndex = 1, SymbolId = SymbolId.ReducedRepeatRow },
                    new() { RowIndex = 2, SymbolId = SymbolId.ReducedSearchRow },
                    new() { RowIndex = 3, SymbolId = SymbolId.ReducedSearchRow },
                    new() { RowIndex = 4, SymbolId = SymbolId.None },
                },
            };

            Assert.Equal(3, insert.GetVisualRowCount(tile, false));
            Assert.Equal(0, insert.GetVisualRowCount(tile, true));
        }
    }
}
