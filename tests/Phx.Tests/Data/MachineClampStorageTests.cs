using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;

using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// The pattern file keeps of the machine's clamps only the configuration the user chose; the
  /// machine's own list comes from the machine database.
  /// </summary>
  public class MachineClampStorageTests
  {
    private sealed class FirstVersionSchema : IStorageSchema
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
    public void WithoutAChoice_NothingIsSaved_ALoadedChoiceSavesBack()
    {
      var schema = new FirstVersionSchema();
      var clamp = new McAttribClamp();

      Assert.Null(clamp.Save(schema, new YElement("Clamp")));

      Assert.True(clamp.Load(YElement.Parse("<Clamp v=\"1\" a0=\"3\" />")));
      Assert.Equal(3, clamp.UsedConfigId);
      YElement saved = clamp.Save(schema, new YElement("Clamp"));
      Assert.NotNull(saved);
      Assert.Equal("3", saved.Attribute("a0").Value);
      Assert.Equal("1", saved.Attribute("v").Value);
    }

    [Fact]
    public void ANodeWithoutVersionOrWithABrokenChoice_IsRefused_AnUnknownVersionLeavesTheChoice()
    {
      var clamp = new McAttribClamp();

      Assert.False(clamp.Load(YElement.Parse("<ClampNoVersion a0=\"3\" />")));
      Assert.False(clamp.Load(YElement.Parse("<ClampBroken v=\"1\" a0=\"x\" />")));
      Assert.Null(clamp.Save(new FirstVersionSchema(), new YElement("Clamp")));

      // A newer version is reported but does not fail the load, and nothing is taken from it.
      Assert.True(clamp.Load(YElement.Parse("<ClampNewer v=\"9\" a0=\"4\" />")));
      Assert.Null(clamp.Save(new FirstVersionSchema(), new YElement("Clamp")));
    }
  }
}
