/*
 * Each test saves DefaultNeedleData through Save with a FixedVersionSchema pinned to one version,
 * reads the attributes of the returned node into a name-to-value map, and loads the node into a
 * new object. The round trip ends by saving the loaded object again and comparing the two maps, so
 * a value that Load drops or Save writes differently shows up. The other tests hand Load written
 * nodes to check an old version and the refusal of a node without a version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A state's default needle values are saved under short attribute names, only where they differ
  /// from their defaults, and read back by the same names; the row layer goes out as a number in
  /// version 10 and by name in version 11.
  /// </summary>
  public class DefaultNeedleDataStorageTests
  {
    /// <summary>
    /// Attributes are keyed by local name only, so any namespace on an attribute is ignored.
    /// </summary>
    private static Dictionary<string, string> Attributes(YElement node)
      => node.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);

    [Theory]
    [InlineData(10, "1")]
    [InlineData(11, "L1")]
    public void SavedValues_LoadBackUnderTheSameNames(int version, string storedLayer)
    {
      // The constructor value 12 is what Save writes as n0.
      var data = new DefaultNeedleData(12);
      data.DefaultNeedleActionFrontValue = NeedleActionId.Stitch;
      data.DefaultColorIndexFrontValue = new Key16(3);
      data.DefaultColorIndexRearValue = new Key16(4);
      data.DefaultKeOffsetXValue = 7;
      data.DefaultRowLayerValue = KwLayer.L1;

      // The theory runs version 10, which stores the layer as "1", and version 11, which stores it
      // as "L1".
      YElement saved = data.Save(new FixedVersionSchema(version), new YElement("DefaultNeedleData"));
      var attributes = Attributes(saved);
      Assert.Equal("12", attributes["n0"]);
      Assert.Equal("7", attributes["n8"]);
      Assert.Equal(storedLayer, attributes["s2"]);
      Assert.False(attributes.ContainsKey("n9"));   // still its default

      // The target is built with 0, so n0 must come from the node, not from the constructor.
      var loaded = new DefaultNeedleData(0);
      Assert.True(loaded.Load(saved));
      Assert.Equal(NeedleActionId.Stitch, loaded.DefaultNeedleActionFrontValue);
      Assert.Equal((ushort)3, loaded.DefaultColorIndexFrontValue.Key);
      Assert.Equal((ushort)4, loaded.DefaultColorIndexRearValue.Key);
      Assert.Equal((ushort)7, loaded.DefaultKeOffsetXValue);
      Assert.Equal(KwLayer.L1, loaded.DefaultRowLayerValue);
      // Saving the loaded object must produce the same attribute map, including which defaults are
      // left out.
      Assert.Equal(attributes, Attributes(loaded.Save(new FixedVersionSchema(version), new YElement("DefaultNeedleData"))));
    }

    [Fact]
    public void TheColourKeysAreStoredAsAPair_OnlyWithAFrontKey()
    {
      // Only the rear key is set, and n5 and n6 are left out together.
      var data = new DefaultNeedleData(4);
      data.DefaultColorIndexRearValue = new Key16(4);
      var attributes = Attributes(data.Save(new FixedVersionSchema(11), new YElement("DefaultNeedleData")));
      Assert.False(attributes.ContainsKey("n5"));
      Assert.False(attributes.ContainsKey("n6"));
    }

    [Fact]
    public void AVersion4Node_ReadsTheNarrowingAndWarpColourKeysIntoTheirOwnValues()
    {
      var loaded = new DefaultNeedleData(0);
      // A version 4 node carries these two keys as u4 and u5.
      Assert.True(loaded.Load(YElement.Parse("<DefaultNeedleData v=\"4\" u4=\"5\" u5=\"6\" />")));
      Assert.Equal(5u, (uint)loaded.DefaultRasterFormKeyValue.Key);
      Assert.Equal(6u, (uint)loaded.DefaultWarpYcColorKeyValue.Key);
    }

    [Fact]
    public void ANodeWithoutVersion_IsRefused()
    {
      // The node has n0 but no v attribute, and Load returns false.
      Assert.False(new DefaultNeedleData(4).Load(YElement.Parse("<DefaultNeedleData n0=\"4\" />")));
    }
  }
}
