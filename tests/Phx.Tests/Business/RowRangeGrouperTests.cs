using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Business
{
    // The row range grouper tells the row range mark pickers which marks a module's rows carry: a
    // mark is used when a row range of the module holds it, and a module without marks has no
    // entries. (In the knit-in test's collection: the states' static booster is resolved through
    // the dependency injection factory, whose binding cache is not safe for parallel tests.)
    [Collection("ProcessUnitKnitInBeforeStartTests")]
    public class RowRangeGrouperTests
    {
        private static readonly Assembly Core = typeof(RowRangeGrouper).Assembly;

        [Fact]
        public void MarksOfTheModuleRowsAreUsed_OthersNot_NoMarksNoEntries()
        {
            var grouper = new RowRangeGrouper();
            Assert.True(grouper.CreateRowRangeGroups(Module(new Key16(30101), new Key16(30101), default)));
            Assert.True(grouper.HasEntries);
            Assert.True(grouper.IsUsed(new Key16(30101)));
            Assert.False(grouper.IsUsed(new Key16(30102)));

            Assert.False(grouper.CreateRowRangeGroups(Module(default, default)));
            Assert.False(grouper.HasEntries);
            Assert.False(grouper.IsUsed(new Key16(30101)));
        }

        // A module state with one row per entry; a non-empty key marks its row.
        private static IRegionizedModuleData Module(params Key16[] marks)
        {
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(Core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            Core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 2, marks.Length });
            for (var i = 0; i < marks.Length; i++)
            {
                if (marks[i].Key != 0)
                {
                    var mark = new ControlDataRowRangeMarks();
                    mark.Add(marks[i]);
                    state.GetRowByIndex(i).Set(ControlDataKind.RowRangeMarks, mark);
                }
            }

            var module = DispatchProxy.Create<IRegionizedModuleData, FakeModule>()!;
            ((FakeModule)(object)module).StateData = (IModuleStateData)state;
            return module;
        }

        public class FakeModule : DispatchProxy
        {
            public IModuleStateData StateData = null!;

            protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
                targetMethod!.Name == "get_StateData" ? StateData : throw new NotSupportedException(targetMethod.Name);
        }
    }
}
