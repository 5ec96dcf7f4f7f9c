using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The knitting element insert data marks the needles an insertion takes: the span is cut at the
    // row's end, and the row is written back only when a needle changed. (The row is a proxy that
    // answers only its transparency data.) Every span of a source row counts when the rows with
    // inserted needles are sought (a module state of the core, two rows of four needles).
    public class KEIStructTests
    {
        [Fact]
        public void ActivePositions_ClipTheSpanAndWriteBackOnlyChanges()
        {
            INeedleDataBase current = new NeedleDataTransparency(10, NeedleTransparency.InsideForm, NeedleTransparency.InsideForm);
            var written = new List<NeedleTransparency[]>();
            var row = Fake<IRowData>(
                ("GetOrDefault", (Func<object[], object>)(a => current)),
                ("Set", (Func<object[], object>)(a => { current = (INeedleDataBase)a[1]; written.Add(((INeedleDataTransparency)a[1]).ToArray()); return null; })));

            var insert = new KEIStruct();
            insert.ActivePositions(row, 8, 5, NeedleTransparency.FullyTransparent);
            insert.ActivePositions(row, 8, 5, NeedleTransparency.FullyTransparent);

            var needles = Assert.Single(written);
            Assert.Equal(Enumerable.Repeat(NeedleTransparency.InsideForm, 8).Concat(Enumerable.Repeat(NeedleTransparency.FullyTransparent, 2)), needles);
        }

        [Fact]
        public void InsertedNaRows_EachSpanOfASourceRowCounts()
        {
            var core = typeof(IKEIStruct).Assembly;
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 4, 2 });
            state.GetRowByIndex(1).Set(NeedleDataKind.Transparency, new NeedleDataTransparency(new[] { NeedleTransparency.Transparent, NeedleTransparency.Transparent, NeedleTransparency.InsideForm, NeedleTransparency.InsideForm }, NeedleTransparency.InsideForm));
            var insert = new KEIStruct
            {
                KEStateData = state,
                KEIPosInsert = new List<IKEIPositions>
                {
                    new KEIPositions { XYFrom = new Position<int>(0, 1), XYTo = new Position<int>(0, 4), SpanLength = 2 },
                    new KEIPositions { XYFrom = new Position<int>(2, 1), XYTo = new Position<int>(2, 7), SpanLength = 2 },
                },
            };

            Assert.True(insert.GetFirstAndLastRowOfInsertedNa(out int first, out int last));
            Assert.Equal((7, 7), (first, last));
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
