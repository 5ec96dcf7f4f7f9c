using System;
using System.Collections.Generic;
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
    /// <summary>
    /// The current versions: 3 for multi-step narrowings, else 1.
    /// </summary>
    private sealed class Schema : IStorageSchema
    {
      public string SchemaVersion => "1";
      public double SchemaVersionNumeric => 1;
      public string SchemaTitle => "test";
      public int this[Enum id] => GetVersion(id);
      public int GetVersion(Enum id) => id is StorageDataIdentifier.dataset194 ? 3 : 1;
      public bool LoadSchema(string version) => true;
      public bool LoadLatestSchema() => true;
      public string LatestSchemaVersion => "1";
      public string MinimalSupportedSoftwareVersion => "1";
      public bool IsShortName { get; set; }
      public bool IsTargetNative { get; set; }
      public int CompareToCurrent(string schemaVersion) => 0;
      public IEnumerable<IStorageSchema> GetPossibleSchemas() => new[] { this };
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

      Assert.True(table.Load(YElement.Parse("<t v=\"1\"><tb t0=\"false\" t1=\"false\" /></t>")));

      Assert.False(table.IsShowWMFData);
      Assert.False(table.IsShowWBFData);
    }

    [Fact]
    public void MultiStepNarrowing_KeepsZeroPleatCountAndJagValuesOverSaveAndLoad()
    {
      var narrowing = new MultiStepNarrowingRef(null);
      Assert.True(narrowing.Load(YElement.Parse("<m v=\"3\" t5=\"0\" t6=\"0\" u5=\"0\" />")));

      var loaded = new MultiStepNarrowingRef(null);
      Assert.True(loaded.Load(narrowing.Save(new Schema(), new YElement("m"))));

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
      Assert.True(loaded.Load(entry.Save(new Schema(), new YElement("s"))));

      Assert.Equal(12.5, loaded.LengthInCm);
    }
  }
}
