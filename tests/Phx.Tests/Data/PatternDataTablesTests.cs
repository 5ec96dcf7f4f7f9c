using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// Table values and tables of a pattern project: names and loading.
  /// </summary>
  public class PatternDataTablesTests
  {
    [Fact]
    public void YarnCarrierName_IsCamAndBoardLetter()
    {
      Assert.Equal("2A", new YciYarnCarrierValue(null, 5).Name);
    }

    [Fact]
    public void TakeDownMainLoad_ReadsShowFlagsOfTheChild()
    {
      var table = new TableRefTakeDownMain(null);

      Assert.True(table.Load(YElement.Parse("<t v=\"1\"><tb t0=\"false\" t1=\"false\" /></t>")));

      Assert.False(table.IsShowWMFData);
      Assert.False(table.IsShowWBFData);
    }
  }
}
