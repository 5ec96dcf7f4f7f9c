using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The row information the knitting element insertion and the row sorting compare rows by: the
    // rack differences are taken between the rear bed and the front bed and between the rear bed and
    // the additional (aux) front bed, whose racking is its own control data kind. The row is a proxy
    // answering only the racking control data.
    public class RowInfoDataTests
    {
        [Fact]
        public void RackDifferences_TakeTheAuxFrontBedFromItsOwnRacking()
        {
            var data = new Dictionary<ControlDataKind, object>
            {
                [ControlDataKind.RackingRearValue] = Fake<IControlDataRackingRearValue>(("Value", (sbyte?)3), ("Kind", ControlDataKind.RackingRearValue)),
                [ControlDataKind.RackingAdditionalFrontValue] = Fake<IControlDataRackingAdditionalFrontValue>(("Value", (sbyte?)1)),
                [ControlDataKind.RackingAdditionalRearValue] = Fake<IControlDataRackingAdditionalRearValue>(("Value", (sbyte?)0)),
                [ControlDataKind.RackingRearType] = Fake<IControlDataRackingRearType>(),
            };
            var row = Fake<IRowData>(("GetOrDefault", (Func<object[], object>)(a => data.GetValueOrDefault((ControlDataKind)a[0]))));

            var info = new RowInfoData(row, null);

            Assert.Equal(-3, info.GetShiftDiff(IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.Rear));
            Assert.Equal(-2, info.GetShiftDiff(IControlDataEnums.NeedleBed.AuxFront, IControlDataEnums.NeedleBed.Rear));
            Assert.Equal(new sbyte[] { 3, 1, 0 }, info.RackValue.Skip(2).Take(3));
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
