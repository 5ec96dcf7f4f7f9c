/*
 * Calls the private static GetWidhtOfNeedleCastOut of PatternDataAnalysis on the single row of a
 * module state built by reflection. Front needles 3 and 4 are set to CastOff, and the rear racking
 * value is set to 2. A 256-entry lookup, indexed by needle action id, marks only CastOff as cast
 * out. The expected width is 2, the two front needles; the racking adds nothing because no rear
 * needle is cast out.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Xunit;

namespace Phx.Tests.Technic
{
    // The stroke preprocessing asks for the width of a row's cast-out needles, both beds measured in
    // front needle positions (a module state of the core, one row of ten needles).
    public class PatternDataAnalysisTests
    {
        [Fact]
        public void CastOutWidth_FrontOnlyWithRacking_IsTheFrontWidth()
        {
            var core = typeof(IKEInsert).Assembly;
            var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
            // The base constructor is run on the uninitialized object before CreateStateData, as
            // in the other state tests.
            core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
            state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 10, 1 });
            var row = state.GetRowByIndex(0);
            var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            front[3] = front[4] = NeedleActionId.CastOff;
            row.Set(NeedleDataKind.NeedleActionFront, front);
            // The writable racking data is cast to its Rw interface to set the value, then written
            // back to the row with Set.
            var racking = (IControlDataRackingRearValueRw)row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
            racking.SetValue(2);
            row.Set(ControlDataKind.RackingRearValue, racking);
            // The table has one entry per possible byte value, so any NeedleActionId cast to byte
            // is a valid index.
            var castOut = new bool[256];
            castOut[(byte)NeedleActionId.CastOff] = true;

            var width = core.GetType("Phx.Components.Technic.PatternDataAnalysis")!.GetMethod("GetWidhtOfNeedleCastOut", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { row, castOut });

            Assert.Equal(2, width);
        }
    }
}
