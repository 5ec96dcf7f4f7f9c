using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The pattern element check's needle rule: a needle knits on both beds or on none, a knitting
    // needle has no symbol and an empty one has a symbol. (The element and its row are proxies that
    // answer only the needle data the check reads.)
    public class PECheckTests
    {
        [Theory]
        [InlineData(NeedleActionId.Stitch, NeedleActionId.Tuck, SymbolId.Undefined, true)]
        [InlineData(NeedleActionId.Undefined, NeedleActionId.Undefined, SymbolId.Jacquard, true)]
        [InlineData(NeedleActionId.Stitch, NeedleActionId.Undefined, SymbolId.Undefined, false)]
        [InlineData(NeedleActionId.Stitch, NeedleActionId.Stitch, SymbolId.Jacquard, false)]
        [InlineData(NeedleActionId.Undefined, NeedleActionId.Undefined, SymbolId.Undefined, false)]
        public void Needles_KnitOnBothBedsOrCarryASymbol(NeedleActionId front, NeedleActionId rear, SymbolId symbol, bool valid)
        {
            var data = new Dictionary<NeedleDataKind, object>
            {
                [NeedleDataKind.NeedleActionFront] = Buffer<INeedleDataNeedleActionFront>(new[] { NeedleActionId.Stitch, front }),
                [NeedleDataKind.NeedleActionRear] = Buffer<INeedleDataNeedleActionRear>(new[] { NeedleActionId.Stitch, rear }),
                [NeedleDataKind.SymbolId] = Buffer<INeedleDataSymbolId>(new[] { SymbolId.Undefined, symbol }),
            };
            var row = Fake<IRowData>(("GetOrDefault", (Func<object[], object>)(a => data[(NeedleDataKind)a[0]])));
            var state = Fake<IPatternElementStateData>(("Rows", new List<IRowData> { row }));

            var check = (PECheck)RuntimeHelpers.GetUninitializedObject(typeof(PECheck));
            check.PatternElement = Fake<IPatternElementData>(("StateData", state));
            var result = (bool)typeof(PECheck).GetMethod("CheckNeedleActionsAndSymbols", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(check, null)!;

            Assert.Equal(valid, result);
        }

        private static T Buffer<T>(Array buffer) =>
            Fake<T>(("TryGetInternalBuffer", (Func<object[], object>)(a => { a[0] = buffer; return null; })));

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
