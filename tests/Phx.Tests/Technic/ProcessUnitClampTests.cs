using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The clamp unit clamps a carrier at the end of its colour field; a carrier that the carrier
    // table excludes from clamping is sent to the sensor border position instead, and the unit
    // remembers the row for its "border position instead of clamping" notice.
    public class ProcessUnitClampTests
    {
        private static readonly Assembly Core = typeof(ProcessUnitClamp).Assembly;

        [Fact]
        public void SetClampToItem_ExcludedCarrierGoesToSensorPosition_OtherCarrierIsClamped()
        {
            var excluded = Yc(65);
            var clamped = Yc(66);
            var table = Fake<ITableRefYc>(("Item", (Func<object[], object>)(args =>
                Fake<ITableItemRefYc>(("IsExcludingYcForClamping", ((Key16)args[0]).Key == 65)))));
            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitClamp));
            var setClamp = typeof(ProcessUnitClamp).GetMethod("SetClampToItem", BindingFlags.NonPublic | BindingFlags.Instance)!;

            Assert.True((bool)setClamp.Invoke(unit, new object[] { excluded, table })!);
            Assert.Equal(IControlDataEnums.YCBorderPos.SenPos, excluded.BorderPos);
            Assert.Equal(ClampInstruction.Undefined, excluded.Clamp);

            Assert.False((bool)setClamp.Invoke(unit, new object[] { clamped, table })!);
            Assert.Equal(ClampInstruction.Clamp, clamped.Clamp);
            Assert.Equal(IControlDataEnums.YCBorderPos.Undefined, clamped.BorderPos);
        }

        private static IControlDataYcRw Yc(ushort carrierColour)
        {
            var yc = (IControlDataYcRw)Activator.CreateInstance(Core.GetType("Phx.Components.Data.PatternData.State.ControlDataYc")!)!;
            yc.YcColorKey = new Key16(carrierColour);
            return yc;
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
