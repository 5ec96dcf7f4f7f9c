/*
 * Checks that a dotted property path with an index reads through an array element, and that when
 * the array is null both the read and the write stop without creating anything.
 */
using Phx.Components.UI.BasicControls.Helpers;
using Xunit;

namespace Phx.Tests.CoreUI
{
  /// <summary>
  /// The property paths through which the tables read and paste cell values.
  /// </summary>
  public class ReflectionHelperTests
  {
    private sealed class Row
    {
      public Row[] Children { get; set; }
      public string Name { get; set; }
    }

    [Fact]
    public void IndexedPath_StepsIntoTheCollection_AndAnEmptyCollectionGivesNull()
    {
      var row = new Row { Children = new[] { new Row { Name = "Rib" } } };
      Assert.Equal("Rib", ReflectionHelper.GetProperty(row, "Children[0].Name"));

      // With Children null the path cannot step into an element, so the read yields null and the
      // write leaves Children null.
      row.Children = null;
      Assert.Null(ReflectionHelper.GetProperty(row, "Children[0].Name"));
      ReflectionHelper.SetValueOnProperty(row, "Children[0].Name", "Rib");
      Assert.Null(row.Children);
    }
  }
}
