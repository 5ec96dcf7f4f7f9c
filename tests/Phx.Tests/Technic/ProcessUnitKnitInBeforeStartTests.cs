using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // Alone: the states' static booster is resolved through the dependency injection factory,
    // whose binding cache is not safe for tests running at the same time.
    [CollectionDefinition(nameof(ProcessUnitKnitInBeforeStartTests), DisableParallelization = true)]
    public class ProcessUnitKnitInBeforeStartCollection
    {
    }

    // The knit-in before start paints the knit-in element's colour into a pattern row; in a float
    // transition the painted needles float on both beds. Needles outside the form and needles not
    // set keep their action and colour.
    [Collection(nameof(ProcessUnitKnitInBeforeStartTests))]
    public class ProcessUnitKnitInBeforeStartTests
    {
        private static readonly Assembly Core = typeof(ProcessUnitKnitInBeforeStart).Assembly;

        [Fact]
        public void FloatTransition_PaintsAndFloatsKnittingNeedles_LeavesOutsideFormAndUnset()
        {
            // A technic state of one row and three needles: tuck, outside the form, not set.
            var singlePattern = RuntimeHelpers.GetUninitializedObject(Core.GetType("Phx.Components.Data.PatternData.Pattern.SinglePatternData")!);
            var state = (IStateDataBase)Activator.CreateInstance(Core.GetType("Phx.Components.Data.PatternData.State.TechnicStateData")!, singlePattern)!;
            var row = Row(state, NeedleActionId.Tuck, NeedleActionId.OutsideForm, NeedleActionId.Undefined);
            // The element's row: one tucking needle, repeated over the three.
            // (its own constructor sets up the raster view settings, which need the application's
            // resources; the state's base constructor is enough here)
            var keState = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(Core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            Core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(keState, null);
            Row(keState, NeedleActionId.Tuck);

            var unit = RuntimeHelpers.GetUninitializedObject(typeof(ProcessUnitKnitInBeforeStart));
            typeof(ProcessUnitKnitInBeforeStart).BaseType!.BaseType!.GetField("singlePatternState", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(unit, state);
            typeof(ProcessUnitKnitInBeforeStart).GetField("ke", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(unit, Fake<IRegionizedModuleData>(("StateData", keState)));

            var colour = new Key16(5);
            typeof(ProcessUnitKnitInBeforeStart).GetMethod("SetColorAndFloatToRowRange", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(unit, new object[] { new Position<int>(0, 0), new Position<int>(0, 0), 1, 3, colour, new Key16(9), false, true });

            Assert.Equal(new[] { NeedleActionId.Float, NeedleActionId.OutsideForm, NeedleActionId.Undefined },
                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).ToArray());
            Assert.Equal(NeedleActionId.Float, row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)[0]);
            Assert.Equal(new[] { colour, default, default }, row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToArray());
        }

        [Fact]
        public void EndInsert_RangeBeginningBeforeTheShape_EndsWhereTheRangeEnds()
        {
            // The range 5..14 is clamped to the shape 10..29 as 10..14; a flush-right end insert of
            // 4 needles then starts at 11.
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            var type = typeof(ProcessUnitKnitInBeforeStart);
            var unit = RuntimeHelpers.GetUninitializedObject(type);
            var inserts = (System.Collections.IList)Activator.CreateInstance(type.GetField("insertRangeList", Private)!.FieldType)!;
            type.GetField("insertRangeList", Private)!.SetValue(unit, inserts);
            var srInfo = Activator.CreateInstance(type.GetNestedType("SearchAndRepeatRowInfo", BindingFlags.NonPublic)!)!;
            srInfo.GetType().GetField("length")!.SetValue(srInfo, 4);
            srInfo.GetType().GetField("symbol")!.SetValue(srInfo, SymbolId.End);
            var insertKind = Enum.ToObject(type.GetNestedType("InsertKind", BindingFlags.NonPublic)!, 1);

            type.GetMethod("ComputeInsertInfoForRange", Private)!.Invoke(unit, new[]
            {
                srInfo, new PhxSpan<int>(5, 10), new PhxSpan<int>(10, 20), (byte)0, false, insertKind, false,
            });

            Assert.Equal(11, inserts[0]!.GetType().GetField("toPosState")!.GetValue(inserts[0]));
        }

        private static IRowData Row(IStateDataBase state, params NeedleActionId[] front)
        {
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { front.Length, 1 });
            var row = state.GetRowByIndex(0);
            var actions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            for (var i = 0; i < front.Length; i++)
            {
                actions[i] = front[i];
            }

            row.Set(NeedleDataKind.NeedleActionFront, actions);
            return row;
        }

        private static T Fake<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, CreateSetup2Tests.FakeProxy>()!;
            ((CreateSetup2Tests.FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
            return (T)proxy;
        }
    }
}
