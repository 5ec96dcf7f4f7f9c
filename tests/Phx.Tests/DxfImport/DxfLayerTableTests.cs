using Phx.Components.UI.VmControls.Common.DxfImport;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;
using Xunit;

namespace Phx.Tests.DxfImport
{
  public class DxfLayerTableTests
  {
    private static devDept.Eyeshot.Layer Layer(string name) => new devDept.Eyeshot.Layer(name);

    // The layer table sorts and marks the layers of a DXF file by their AAMA number: the layer
    // name is the number of the layer kind; a name that is no defined kind is another layer.
    [Theory]
    [InlineData("1", DxfAamaLayer.BoundaryLines)]
    [InlineData("16", DxfAamaLayer.OtherLayer)]
    [InlineData("Outline", DxfAamaLayer.OtherLayer)]
    public void GetAamaLayer_NamesTheLayerKindByItsNumber(string name, DxfAamaLayer expected)
    {
      Assert.Equal(expected, TableLayerViewModel.GetAamaLayer(Layer(name)));
    }

    [Fact]
    public void GetAamaLayer_WithoutLayer_IsOtherLayer()
    {
      Assert.Equal(DxfAamaLayer.OtherLayer, TableLayerViewModel.GetAamaLayer(null));
    }

    // Each AAMA layer kind is drawn in its own colour; other names are black.
    [Theory]
    [InlineData("2", 0, 0, 128)]
    [InlineData("Outline", 0, 0, 0)]
    public void GetAamaLayerColor_GivesTheColourOfTheKind(string name, int r, int g, int b)
    {
      System.Drawing.Color color = TableLayerViewModel.GetAamaLayerColor(Layer(name));

      Assert.Equal((r, g, b), (color.R, color.G, color.B));
    }
  }
}
