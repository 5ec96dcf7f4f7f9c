using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Xunit;

namespace Phx.Tests.Views
{
  // The insert rows and insert needles tools read from the selection check whether rows or
  // needles may be inserted; a selection of rows with a gap may be inserted at, but not added
  // to as one block. (In the knit-in test's collection: the states' static booster is resolved
  // through the dependency injection factory, whose binding cache is not safe for parallel tests.)
  [Collection("ProcessUnitKnitInBeforeStartTests")]
  public class DrawingToolsHelperTests
  {
    private static readonly Assembly Core = typeof(IStateDataBase).Assembly;

    [Fact]
    public void RowsWithAGapEnableInsertRowsButNotAddRow()
    {
      var state = (IStateDataBase)RuntimeHelpers.GetUninitializedObject(Core.GetType("Phx.Components.Data.PatternData.State.ModuleStateData")!);
      Core.GetType("Phx.Components.Data.PatternData.State.StateDataBase")!.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(state, null);
      state.GetType().GetMethod("CreateStateData")!.Invoke(state, new object[] { 3, 4 });
      state.GetRowByIndex(0).IsRowSelected = true;
      state.GetRowByIndex(2).IsRowSelected = true;

      var check = DrawingToolsHelper.CheckSelectionForActivateInsertRowsOrNeedles(state);

      Assert.False(check.enableAddRow);
      Assert.True(check.enableInsertRows);
    }
  }
}
