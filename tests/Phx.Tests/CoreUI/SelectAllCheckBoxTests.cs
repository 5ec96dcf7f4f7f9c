using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.Dialogs.Shape.ImportShape;
using Xunit;

namespace Phx.Tests.CoreUI
{
  /// <summary>
  /// The "select all" boxes of the shape import and single pattern selection dialogs: the tri-state
  /// read over their rows and the set that pushes a value down (null toggles).
  /// </summary>
  public class SelectAllCheckBoxTests
  {
    private sealed class Row : ICheckable
    {
      public bool? IsChecked { get; set; }
    }

    private static List<ICheckable> Rows(params bool?[] states) =>
      states.Select(state => (ICheckable)new Row { IsChecked = state }).ToList();

    [Fact]
    public void CheckIfAllAreSelected_MixedIsNull_OnlyFalseIsFalse_EmptyIsTrue()
    {
      Assert.Null(ImportShapeDialogHelper.CheckIfAllAreSelected(Rows(true, false)));
      Assert.False(ImportShapeDialogHelper.CheckIfAllAreSelected(Rows(false, null)));
      Assert.True(ImportShapeDialogHelper.CheckIfAllAreSelected(Rows(true, true)));
      Assert.True(ImportShapeDialogHelper.CheckIfAllAreSelected(Rows()));
      Assert.False(ImportShapeDialogHelper.CheckIfAllAreSelected(null));
    }

    [Fact]
    public void CheckAllItems_ValueSetsEveryRow_NullTogglesAndKeepsIndeterminateRows()
    {
      var rows = Rows(true, false, null);

      ImportShapeDialogHelper.CheckAllItems(rows, null);
      Assert.Equal(new bool?[] { false, true, null }, rows.Select(row => row.IsChecked));

      ImportShapeDialogHelper.CheckAllItems(rows, true);
      Assert.All(rows, row => Assert.True(row.IsChecked));
    }
  }
}
