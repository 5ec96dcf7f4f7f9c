/*
 * Tests the extension methods that map ControlDataKind to TableKind and back, and the mapping of
 * RasterImageControlDataKind to ControlDataKind. It also tests ControlDataKindHelper's group
 * lookup and its selectable check. Each mapping in the theory is checked in both directions. Kinds
 * without a counterpart, and a null raster kind, map to the zero value of the enum.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base;
using Xunit;

namespace Phx.Tests.ViewModelFactory
{
  public class ControlDataKindHelperTests
  {
    /// <summary>
    /// The control data repositories find the table behind a control data kind and back; the
    /// yarn carrier kinds, the row sintral functions and the presser foot correction keep their
    /// table, kinds without a table give 0.
    /// </summary>
    [Theory]
    [InlineData(ControlDataKind.Cycles, TableKind.Cycle)]
    [InlineData(ControlDataKind.Yci, TableKind.Yci)]
    [InlineData(ControlDataKind.Ypi, TableKind.Ypi)]
    [InlineData(ControlDataKind.SintralFunction, TableKind.RowSintralFunctionCall)]
    [InlineData(ControlDataKind.RowRangeMarks, TableKind.RowRangeMark)]
    [InlineData(ControlDataKind.PresserFootCorrection, TableKind.PresserFootCorrection)]
    public void TableKindsRoundTrip(ControlDataKind kind, TableKind table)
    {
      Assert.Equal(table, kind.ToTableKind());
      Assert.Equal(kind, table.ToControlDataKind());
    }

    [Fact]
    public void KindsWithoutTableMapToZero()
    {
      // Stroke has no table, and the Color table has no control data kind, so both give zero.
      Assert.Equal((TableKind)0, ControlDataKind.Stroke.ToTableKind());
      Assert.Equal((ControlDataKind)0, TableKind.Color.ToControlDataKind());
    }

    [Fact]
    public void RasterKindsMapByValueAndGroup()
    {
      Assert.Equal(ControlDataKind.Ycli, RasterImageControlDataKind.Ycli.ToControlDataKind());
      // The mapping is an extension on the nullable type, so a null receiver gives 0 instead of
      // throwing.
      Assert.Equal((ControlDataKind)0, ((RasterImageControlDataKind?)null).ToControlDataKind());
      // Raster kinds fall into groups: Ypi into YarnCarrier and RowId into NumericRow.
      Assert.Equal(ControlDataGroupKind.YarnCarrier, ControlDataKindHelper.GetControlDataGroupKindOfControlDataKind(RasterImageControlDataKind.Ypi));
      Assert.Equal(ControlDataGroupKind.NumericRow, ControlDataKindHelper.GetControlDataGroupKindOfControlDataKind(RasterImageControlDataKind.RowId));
      // StrokeNumber cannot be selected, while null is reported as selectable.
      Assert.False(ControlDataKindHelper.IsControlDataTypeSelectable(RasterImageControlDataKind.StrokeNumber));
      Assert.True(ControlDataKindHelper.IsControlDataTypeSelectable(null));
    }
  }
}
