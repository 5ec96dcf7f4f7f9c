using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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

        [Fact]
        public void ClearContent_PastTheRowEnd_ClearsUpToTheLastNeedle()
        {
            var core = typeof(IKEInsert).Assembly;
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 10, 1 });
            var row = state.GetRowByIndex(0);
            var valid = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
            valid.Fill(0, 10, StitchLengthSecondKind.Valid);
            row.Set(NeedleDataKind.StitchLengthSecondFront, valid);

            new KEInsert().ClearContent(row, 8, 5, NeedleDataKind.StitchLengthSecondFront, state.DefaultNeedleData, true);

            var empty = (StitchLengthSecondKind)state.DefaultNeedleData.GetEmptyValue(NeedleDataKind.StitchLengthSecondFront);
            var cleared = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront);
            Assert.Equal(Enumerable.Repeat(StitchLengthSecondKind.Valid, 8).Concat(new[] { empty, empty }), Enumerable.Range(0, 10).Select(i => cleared[i]));
        }
    }
}
