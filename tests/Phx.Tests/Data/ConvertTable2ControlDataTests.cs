using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Data
{
  // The raster views' pick turns a row's control data into the table item it refers to (PickService
  // through ConvertTable2ControlData): a setting left on auto refers to no item,
  // so the pick keeps the control data itself; a list kind on auto yields one empty reference.
  public class ConvertTable2ControlDataTests
  {
    [Fact]
    public void AutoControlData_RefersToNoTableItem()
    {
      Assert.Null(ConvertTable2ControlData.ConvertControlData2TableItemRef(ControlDataKind.TakeDownAuxiliary, new ControlDataTakeDownAuxiliary(), patternProject: null));

      Assert.Equal(new ITableItemRefBase[] { null }, ConvertTable2ControlData.ConvertControlData2TableItemRefs(ControlDataKind.Cycles, new ControlDataCycles(), null));
    }
  }
}
