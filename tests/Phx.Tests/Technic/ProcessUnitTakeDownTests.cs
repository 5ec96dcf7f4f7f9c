using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The take-down of a KW project measures each knit row from its leftmost to its rightmost
    // shape needle; a row without inside-shape spans counts 0 needles, so it is left out of the
    // smallest and largest needle counts.
    public class ProcessUnitTakeDownTests
    {
        [Fact]
        public void KwKnitRowWithoutInsideShapeSpans_CountsNoNeedles()
        {
            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitTakeDown));
            var count = typeof(ProcessUnitTakeDown).GetMethod("GetCountOfKnittingNeedlesKw", BindingFlags.NonPublic | BindingFlags.Instance)!;
            object proxy = DispatchProxy.Create<IRowData, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = new[] { ("IsKnitRow", (object)true), ("GetInsideShapeSpans", Array.Empty<PhxSpan<int>>()) }
                .ToDictionary(m => m.Item1, m => m.Item2);

            Assert.Equal((ushort)0, (ushort)count.Invoke(unit, [proxy])!);
        }
    }
}
