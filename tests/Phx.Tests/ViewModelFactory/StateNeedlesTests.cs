using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base.State;
using Xunit;

namespace Phx.Tests.ViewModelFactory
{
  // The state's needle width spans the used front needles of all its rows; a row with no used
  // needle adds nothing, and a state with none is zero needles wide (a module state of the core).
  // (In the knit-in test's collection: the states' static booster is resolved through the
  // dependency injection factory, whose binding cache is not safe for parallel tests.)
  [Collection("ProcessUnitKnitInBeforeStartTests")]
  public class StateNeedlesTests
  {
    [Fact]
    public void Needles_SpanTheUsedFrontNeedles_EmptyRowsAddNothing()
    {
      Assert.Equal(4, new StateViewModel(State((1, 3), null, (2, 4))).Needles);
      Assert.Equal(0, new StateViewModel(State(null, null)).Needles);
    }

    // Six needles, one row per entry; a row stitches from the entry's first to its last needle.
    private static IStateDataBase State(params (int First, int Last)?[] rows)
    {
      var core = typeof(IStateDataBase).Assembly;
      var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
      core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
      state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 6, rows.Length });
      for (var i = 0; i < rows.Length; i++)
      {
        var row = state.GetRowByIndex(i);
        var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
        for (var needle = rows[i]?.First ?? 0; needle <= (rows[i]?.Last ?? -1); needle++)
        {
          front[needle] = NeedleActionId.Stitch;
        }

        row.Set(NeedleDataKind.NeedleActionFront, front);
      }

      return state;
    }

    private class StateViewModel : StateBaseViewModel
    {
      public StateViewModel(IStateDataBase state) : base(state)
      {
      }
    }
  }
}
