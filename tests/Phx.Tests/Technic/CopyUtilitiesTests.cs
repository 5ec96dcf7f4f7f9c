using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Technic
{
    // Copying a yarn carrier entry onto a magazine entry moves its base position from the left to
    // the right (the items are proxies that answer only what the copy reads and record the set).
    public class CopyUtilitiesTests
    {
        [Fact]
        public void CopyYCEntryNormal_ToMagazine_MovesLeftBasePositionToRight()
        {
            object stored = null;
            var technicColors = Fake<ITableRefTechnicColor>(("GetEnumerator", (Func<object[], object>)(_ => new List<ITableItemRefTechnicColor>().GetEnumerator())));
            var table = Fake<ITableRefYc>(("TableTechnicColor", technicColors));
            var source = Fake<ITableItemRefYc>(("Key", new Key16(65)), ("Table", table), ("BasePosition", BasePosition.Left));
            var target = Fake<ITableItemRefYc>(("Key", new Key16(129)), ("set_BasePosition", (Func<object[], object>)(a => stored = a[0])));
            var business = Fake<IYcViewBusiness>();

            var copy = typeof(ITableRefYc).Assembly.GetType("Phx.Components.Technic.CopyUtilities")!.GetMethod("CopyYCEntryNormal", BindingFlags.NonPublic | BindingFlags.Static)!;
            copy.Invoke(null, new object[] { source, target, business, false });

            Assert.Equal(BasePosition.Right, stored);
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
