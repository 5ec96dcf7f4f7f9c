using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The knitting element insert data marks the needles an insertion takes: the span is cut at the
    // row's end, and the row is written back only when a needle changed. (The row is a proxy that
    // answers only its transparency data.)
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

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
