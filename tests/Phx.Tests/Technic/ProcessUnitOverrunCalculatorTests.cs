using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The overrun calculator widens a presser foot range by its type's deltas (machine millimetres
    // in 1/32 needle units, rounded up): a deflector by its own deltas, the type with both
    // deflectors by the larger DeltaA and the smaller DeltaB of the two. The machine's presser foot
    // items are proxies answering only their deltas.
    public class ProcessUnitOverrunCalculatorTests
    {
        [Theory]
        [InlineData(PresserFootTypeKind.Type3A, 3)]
        [InlineData(PresserFootTypeKind.Type3B, 5)]
        [InlineData(PresserFootTypeKind.Type3AB, 7)]
        public void PresserFootRange_IsWidenedByTheDeltasOfItsType(PresserFootTypeKind type, int widening)
        {
            var calculator = (ProcessUnitOverrunCalculator)RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitOverrunCalculator));
            typeof(ProcessUnitOverrunCalculator).GetField("availablePresserFootTypes", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(calculator, new Dictionary<PresserFootTypeId, IMcAttribPresserFootItem>
                {
                    [PresserFootTypeId.Type_AbweiserLinks] = Fake<IMcAttribPresserFootItem>(("DeltaA", 2.54), ("DeltaB", 0.254)),
                    [PresserFootTypeId.Type_AbweiserRechts] = Fake<IMcAttribPresserFootItem>(("DeltaA", 5.08), ("DeltaB", 1.27)),
                });
            var range = new PresserFootRanges { LeftRangeBeginNic32 = 100, RightRangeEndNic32 = 200 };

            calculator.AdjustPresserFootRanges(ref range, true, type);

            Assert.Equal((100 - widening, 200 + widening), (range.LeftRangeBeginNic32, range.RightRangeEndNic32));
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
