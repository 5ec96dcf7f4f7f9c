using System.Reflection;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Xunit;

namespace Phx.Tests.Views
{
  // The raster views' insert needles tool fills the new needles either with the drawing
  // attributes of the global status or with copies of the neighbouring needles (by the copy
  // mode); the state helper reads which from the insert parameter.
  public class InsertNeedleParameterTests
  {
    // Stands for the drawing attributes of the global status; the parameter only tests it for null.
    public class Attributes : DispatchProxy
    {
      protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
    }

    private static InsertNeedleParameter Insert(InsertModeKind mode, bool withAttributes) => new InsertNeedleParameter
    {
      InsertMode = mode,
      CopyMode = CopyModeKind.NeedleData | CopyModeKind.ControlData,
      DrawingAttributes = withAttributes ? DispatchProxy.Create<IDictionaryDrawingAttributes, Attributes>() : null,
    };

    [Fact]
    public void InsertingDrawingAttributesCopiesNoNeedleData()
    {
      var insert = Insert(InsertModeKind.InsertDrawingAttributes, withAttributes: true);

      Assert.True(insert.IsInsertModeDrawingAttributes);
      Assert.False(insert.DoCopyNeedleData);
    }

    [Fact]
    public void WithoutDrawingAttributesTheCopyModeDecides()
    {
      var insert = Insert(InsertModeKind.InsertDrawingAttributes, withAttributes: false);

      Assert.False(insert.IsInsertModeDrawingAttributes);
      Assert.True(insert.DoCopyNeedleData);

      insert.CopyMode = CopyModeKind.ControlData;
      Assert.False(insert.DoCopyNeedleData);
    }
  }
}
