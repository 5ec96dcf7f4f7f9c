using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Xunit;

namespace Phx.Tests.Technic
{
    // The hit point apply's column cycles repair (the raster views call it after a column edit):
    // each cycle key must cover one contiguous run of columns, so a run with a gap is stretched
    // over the gap and reported. The state is a module state of the core with five columns.
    public class HitPointApplyTests
    {
        private static readonly Assembly Core = typeof(IHitPointApply).Assembly;

        [Fact]
        public void UpdateColumnCycles_FillsTheGapOfAKeyAndReportsIt()
        {
            var a = new Key16(7);
            var b = new Key16(9);
            var state = State(new[] { b }, new Key16[0], new[] { a }, new Key16[0], new[] { a });

            bool hadGap = new HitPointApply().UpdateColumnCycles(state);

            Assert.True(hadGap);
            Assert.Equal(new[] { new[] { b.Key }, new ushort[0], new[] { a.Key }, new[] { a.Key }, new[] { a.Key } },
                state.Columns.Select(c => c.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles).Keys.Select(k => k.Key).ToArray()));
        }

        // A module state with one column per entry, each column holding the entry's cycle keys.
        private static IStateDataBase State(params Key16[][] keysOfColumns)
        {
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(Core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            Core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { keysOfColumns.Length, 1 });
            for (var i = 0; i < keysOfColumns.Length; i++)
            {
                var cycles = new ControlDataColumnCycles();
                foreach (var key in keysOfColumns[i])
                {
                    cycles.Add(key);
                }
                state.Columns[i].Set(ControlDataKind.ColumnCycles, cycles);
            }
            return state;
        }
    }
}
