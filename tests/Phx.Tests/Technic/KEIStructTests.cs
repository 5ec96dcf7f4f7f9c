using System;
using System.Linq;
using System.Reflection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The knitting element insert data resolves its target row: a row of the destination state gives
    // that row's id, a row above the pattern keeps the negative index in the id (cast), and an index
    // past the last row gives 0. (The destination state and its row are proxies.)
    public class KEIStructTests
    {
        [Theory]
        [InlineData(1, 77u)]
        [InlineData(-1, uint.MaxValue)]
        [InlineData(2, 0u)]
        public void XYTo_ResolvesTheTargetRowId(int y, uint rowId)
        {
            var row = Fake<IRowData>(("RowId", 77u));
            var dest = Fake<IStateDataBase>(("NrOfRows", 2), ("GetRowByIndex", (Func<object[], object>)(a => (int)a[0] == 1 ? row : null)));

            var insert = new KEIStruct { DestStateData = dest, XYTo = new Position<int>(3, y) };

            Assert.Equal(rowId, insert.RowUidTo);
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
