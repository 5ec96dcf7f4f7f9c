using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The stroke value equalization gives the empty strokes (rows knitting with system S0) their
    // W0 take-down; a row knitting with a real system is no empty stroke. The row is a proxy that
    // answers only its knitting system.
    public class ProcessUnitEqualizeStrokeValuesTests
    {
        [Theory]
        [InlineData(IControlDataEnums.KnittingSystem.S0, true)]
        [InlineData(IControlDataEnums.KnittingSystem.S1, false)]
        public void IsS0Row_IsTheRowKnittingWithSystemS0(IControlDataEnums.KnittingSystem system, bool expected)
        {
            var knittingSystem = Fake<IControlDataKnittingSystem>(("KnittingSystemInstruction", (IControlDataEnums.KnittingSystem?)system));
            var row = Fake<IRowData>(("GetOrDefault", (Func<object[], object>)(_ => knittingSystem)));

            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitEqualizeStrokeValues));
            var isS0Row = typeof(ProcessUnitEqualizeStrokeValues).GetMethod("IsS0Row", BindingFlags.NonPublic | BindingFlags.Instance)!;

            Assert.Equal(expected, (bool)isS0Row.Invoke(unit, new object[] { row })!);
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
