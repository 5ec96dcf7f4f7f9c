using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A row's collection chamber monitoring instruction is saved under "c0" (data set 102) and read
  /// back by that name; the auto and transparent modes go out and come back as the base flags.
  /// </summary>
  public class ChamberMonitoringStorageTests
  {
    private sealed class Schema : IStorageSchema
    {
      public string SchemaVersion => "1";
      public double SchemaVersionNumeric => 1;
      public string SchemaTitle => "test";
      public int this[Enum id] => 1;
      public int GetVersion(Enum id) => 1;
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
    public void Instruction_SavedUnderC0_LoadsBack()
    {
      var data = new ControlDataCollectionChamberMonitoring(CollectionChamberMonitoring.BMSOn);
      YElement saved = data.Save(new Schema(), new YElement("d0"));
      Assert.Equal("BMSOn", saved.Attribute("c0").Value);

      var loaded = new ControlDataCollectionChamberMonitoring();
      Assert.True(loaded.Load(saved));
      Assert.False(loaded.IsAuto);
      Assert.Equal(CollectionChamberMonitoring.BMSOn, loaded.CollectionChamberMonitoringInstruction);

      var transparent = new ControlDataCollectionChamberMonitoring(CollectionChamberMonitoring.On) { IsTransparent = true };
      var loadedTransparent = new ControlDataCollectionChamberMonitoring();
      Assert.True(loadedTransparent.Load(transparent.Save(new Schema(), new YElement("d0"))));
      Assert.True(loadedTransparent.IsTransparent);
      Assert.Null(loadedTransparent.CollectionChamberMonitoringInstruction);
    }
  }
}
