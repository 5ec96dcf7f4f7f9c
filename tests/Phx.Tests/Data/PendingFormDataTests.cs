using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A form of an old file has the needles that carry one of the unused symbol ids 38 and 39 set to
  /// Not on both beds; needles with other symbols keep their actions.
  /// (In the knit-in test's collection: the state's static booster is resolved through the
  /// dependency injection factory, whose binding cache is not safe for parallel tests.)
  /// </summary>
  [Collection("ProcessUnitKnitInBeforeStartTests")]
  public class PendingFormDataTests
  {
    [Fact]
    public void OnlyUnusedSymbolIds_ResetTheNeedleActions()
    {
      var state = (PatternElementStateData)RuntimeHelpers.GetUninitializedObject(typeof(PatternElementStateData));
      typeof(StateDataBase).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
      state.CreateStateData(3, 1);
      var row = state.GetRowByIndex(0);
      row.Set(NeedleDataKind.KeKey, new NeedleDataKeKey(new[] { new KeKey16 { Key = 38 }, new KeKey16 { Key = 5 }, new KeKey16 { Key = 39 } }, default));
      row.Set(NeedleDataKind.NeedleActionFront, new NeedleDataNeedleActionFront(3, NeedleActionId.Stitch, NeedleActionId.Not));

      var form = (PatternElementData)RuntimeHelpers.GetUninitializedObject(typeof(PatternElementData));
      typeof(PatternElementData).GetField("stateData", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(form, state);
      var pending = RuntimeHelpers.GetUninitializedObject(typeof(PendingFormData));
      typeof(PendingFormData).GetField("rasteredForm", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(pending, form);
      typeof(PendingFormData).GetMethod("ConvertFormForSymbolIdsAndNeedleActionCorrectness", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(pending, null);

      row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var front);
      Assert.Equal(new[] { NeedleActionId.Not, NeedleActionId.Stitch, NeedleActionId.Not }, front);
    }
  }
}
