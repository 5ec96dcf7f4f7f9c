/*
 * Checks single table values and table refs of a pattern project, each built with a null owner. It
 * covers a yarn carrier value's name and load/save round trips in which LatestSchema supplies the
 * versions for Save. Each round trip loads a node, saves it, and loads the saved node into a new
 * instance.
 */
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// Table values and tables of a pattern project: names and loading.
  /// </summary>
  public class PatternDataTablesTests
  {
    private static StorageSchema LatestSchema()
    {
      var schema = new StorageSchema();
      Assert.True(schema.LoadLatestSchema());
      return schema;
    }

    [Fact]
    public void YarnCarrierName_IsCamAndBoardLetter()
    {
      Assert.Equal("2A", new YciYarnCarrierValue(null, 5).Name);
    }

    [Fact]
    public void TakeDownMainLoad_ReadsShowFlagsOfTheChild()
    {
      var table = new TableRefTakeDownMain(null);

      // The show flags are read from the tb child's t0 and t1 attributes, which are both false
      // here.
      Assert.True(table.Load(YElement.Parse("<t v=\"1\"><tb t0=\"false\" t1=\"false\" /></t>")));

      Assert.False(table.IsShowWMFData);
      Assert.False(table.IsShowWBFData);
    }

    [Fact]
    public void MultiStepNarrowing_KeepsZeroPleatCountAndJagValuesOverSaveAndLoad()
    {
      var narrowing = new MultiStepNarrowingRef(null);
      // The attributes are zero so the round trip shows that zero is kept and not dropped or
      // replaced on save.
      Assert.True(narrowing.Load(YElement.Parse("<m v=\"3\" t5=\"0\" t6=\"0\" u5=\"0\" />")));

      var loaded = new MultiStepNarrowingRef(null);
      // The node returned by Save goes straight to Load, without a text step in between.
      Assert.True(loaded.Load(narrowing.Save(LatestSchema(), new YElement("m"))));

      Assert.Equal(0, loaded.PleatCount);
      Assert.Equal(0, loaded.JagDistanceToCenter);
      Assert.Equal(0, loaded.JagNeedlesWithoutSlope);
    }

    [Fact]
    public void SizeSpecificLength_LoadsBackWhatWasSaved()
    {
      var entry = new SizeSpecificMeasurementOrFormulaData(null);
      Assert.True(entry.Load(YElement.Parse("<s v=\"1\" t1=\"12.5\" />")));

      var loaded = new SizeSpecificMeasurementOrFormulaData(null);
      Assert.True(loaded.Load(entry.Save(LatestSchema(), new YElement("s"))));

      // The length 12.5 read from t1 survives the save unchanged.
      Assert.Equal(12.5, loaded.LengthInCm);
    }
  }
}
