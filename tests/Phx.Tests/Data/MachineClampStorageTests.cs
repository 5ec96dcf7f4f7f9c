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
    [Fact]
    public void WithoutAChoice_NothingIsSaved_ALoadedChoiceSavesBack()
    {
      var schema = new FixedVersionSchema();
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
      Assert.Null(clamp.Save(new FixedVersionSchema(), new YElement("Clamp")));

      // A newer version is reported but does not fail the load, and nothing is taken from it.
      Assert.True(clamp.Load(YElement.Parse("<ClampNewer v=\"9\" a0=\"4\" />")));
      Assert.Null(clamp.Save(new FixedVersionSchema(), new YElement("Clamp")));
    }
  }
}
