using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Business
{
    // Folding a sleeve moves a needle block of the form data and clears the gap the block leaves,
    // to the right (left sleeve) and to the left (right sleeve).
    // (In the knit-in test's collection: the state's static booster is resolved through the
    // dependency injection factory, whose binding cache is not safe for parallel tests.)
    [Collection("ProcessUnitKnitInBeforeStartTests")]
    public class KwFoldSleeveTests
    {
        private static int[] Move(int[] data, int srcPos, int destPos, int count)
        {
            var blockCopy = typeof(IKwFoldSleeve).Assembly.GetType("Phx.Components.Business.KwFoldSleeve")!
                .GetMethod("ArrayBlockCopy", BindingFlags.NonPublic | BindingFlags.Static)!
                .MakeGenericMethod(typeof(int));
            return (int[])blockCopy.Invoke(null, new object[] { data, srcPos, destPos, count })!;
        }

        [Fact]
        public void BlockMovesAndItsGapIsCleared()
        {
            Assert.Equal(new[] { 0, 0, 0, 1, 2, 3, 4, 5 }, Move(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 3, 5));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 9, 10, 11, 12, 0, 0, 0 }, Move(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, 8, 5, 4));
        }

        [Fact]
        public void RightDockingAreaUpToTheLastNeedleIsFound_AlsoOnASecondSearch()
        {
            // One row of 6 needles whose right docking area takes needles 4 and 5, the last one.
            var core = typeof(IKwFoldSleeve).Assembly;
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 6, 1 });
            var row = state.GetRowByIndex(0);
            var flags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            flags[4] = FormFlags.BasicDockingRight;
            flags[5] = FormFlags.BasicDockingRight;
            row.Set(NeedleDataKind.FormFlags, flags);

            var sleeve = new KwFoldSleeve();
            typeof(KwFoldSleeve).GetField("targetState", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(sleeve, state);
            var find = typeof(KwFoldSleeve).GetMethod("FindDockingAreas", BindingFlags.NonPublic | BindingFlags.Instance)!;

            Assert.True((bool)find.Invoke(sleeve, null)!);
            Assert.True((bool)find.Invoke(sleeve, null)!);
            var spans = (Dictionary<IRowData, List<PhxSpan<int>>>)typeof(KwFoldSleeve).GetField("spansDockingRight", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(sleeve)!;
            Assert.Equal(new[] { new PhxSpan<int>(4, 2) }, Assert.Single(spans).Value);
        }
    }
}
