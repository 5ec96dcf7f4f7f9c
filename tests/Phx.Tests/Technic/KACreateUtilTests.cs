using System.Reflection;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The KA creation keeps its module arrangements in a numbered list: an arrangement stored past
    // the end pads the list with empty ones, and the first global arrangement (not a global start
    // one) is found by its number. (The arrangement data needs no state here.)
    public class KACreateUtilTests
    {
        [Fact]
        public void ArrangementList_PadsToTheNumberAndFindsTheFirstGlobal()
        {
            IKACreateUtil util = new KACreateUtil();
            var start = new KAArrangement(null, null, null) { KA = Fake(), IsGlobalKA = true, IsGlobalStartKA = true };
            var global = new KAArrangement(null, null, null) { KA = Fake(), IsGlobalKA = true };

            Assert.False(util.InsertKnittingArrToList(-1, global));
            Assert.True(util.InsertKnittingArrToList(1, start));
            Assert.True(util.InsertKnittingArrToList(3, global));

            Assert.Same(global, util.GetKnittingArrData(3));
            Assert.Same(global.KA, util.GetKnitArrOfNumber(3));
            Assert.Null(util.GetKnitArrOfNumber(2));
            Assert.Equal(3, util.GetFirstGlobalKnitArrNr());
            Assert.Equal(1, util.GetFirstGlobalStartKnitArrNr());
        }

        private static IModuleArrangementData Fake() => DispatchProxy.Create<IModuleArrangementData, NoMembers>();

        public class NoMembers : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }
    }
}
