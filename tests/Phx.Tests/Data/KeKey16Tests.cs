/*
 * Tests how a KeKey16 is built from a key value plus either a technology or a knitting layer,
 * together with mirroring. Each test reads the region back into those parts, and the key is
 * round-tripped through text and ordered by CompareTo.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A knitting element key (KeKey16) packs the key into bits 0..12 and the module region into
  /// bits 13..15; technology, knitting layer and mirroring are read back from the region.
  /// </summary>
  public class KeKey16Tests
  {
    [Theory]
    [InlineData(KnittingTechnology.AllNeedles, MirrorKind.NotMirrored, ModuleRegionKind.RegionStandardLeft)]
    [InlineData(KnittingTechnology.AllNeedles, MirrorKind.Mirrored, ModuleRegionKind.RegionStandardRight)]
    [InlineData(KnittingTechnology.OneXOne, MirrorKind.NotMirrored, ModuleRegionKind.Region1x1L1Left)]
    [InlineData(KnittingTechnology.OneXOne, MirrorKind.Mirrored, ModuleRegionKind.Region1x1L1Right)]
    public void TechnologyKey_KeepsTechnologyAndMirroring(KnittingTechnology technology, MirrorKind mirror, ModuleRegionKind region)
    {
      // 0x2005 is 0x2000 + 5. The 0x2000 bit lies above the 13-bit key field, so the field keeps
      // 5, and Key is 5 ORed with the region bits.
      var key = new KeKey16(0x2005, technology, mirror);

      // Value bits above bit 12 are dropped; the region takes their place.
      Assert.Equal(5, key.UnFlaggedKey.Key);
      Assert.Equal(region, key.ModuleRegionKind);
      Assert.Equal((ushort)(5 | (int)region), key.Key);
      Assert.Equal(technology, key.KnittingTechnology);
      Assert.Equal(mirror, key.MirrorKind);
      // These technology keys always read knitting layer L0.
      Assert.Equal(KwLayer.L0, key.KnittingLayer);
    }

    [Theory]
    [InlineData(KwLayer.L0, MirrorKind.NotMirrored, ModuleRegionKind.RegionKwL0Left)]
    [InlineData(KwLayer.L0, MirrorKind.Mirrored, ModuleRegionKind.RegionKwL0Right)]
    [InlineData(KwLayer.L1, MirrorKind.NotMirrored, ModuleRegionKind.RegionKwL1Left)]
    [InlineData(KwLayer.L1, MirrorKind.Mirrored, ModuleRegionKind.RegionKwL1Right)]
    public void LayerKey_KeepsLayerAndMirroring(KwLayer layer, MirrorKind mirror, ModuleRegionKind region)
    {
      // 8191 is 0x1FFF, the largest value that fits in bits 0..12, so it comes back unchanged.
      var key = new KeKey16(8191, layer, mirror);

      Assert.Equal(8191, key.UnFlaggedKey.Key);
      Assert.Equal(region, key.ModuleRegionKind);
      Assert.Equal(layer, key.KnittingLayer);
      Assert.Equal(mirror, key.MirrorKind);
      // A layer key reads back AllNeedles as its technology.
      Assert.Equal(KnittingTechnology.AllNeedles, key.KnittingTechnology);
    }

    [Fact]
    public void Text_IsThePackedNumber_AndBadTextGivesTheEmptyKey()
    {
      var key = new KeKey16(new Key16(12), ModuleRegionKind.RegionKwL0Right);

      // ToString writes the packed number, region bits included, so Parse restores both the key
      // and the region.
      Assert.Equal(key.Key, KeKey16.Parse(key.ToString()).Key);
      Assert.Equal(ModuleRegionKind.RegionKwL0Right, KeKey16.Parse(key.ToString()).ModuleRegionKind);
      // 70000 is above 65535, the largest ushort, so TryParse fails and leaves a key of 0.
      Assert.False(KeKey16.TryParse("70000", out KeKey16 bad));
      Assert.Equal(0, bad.Key);
      // Ordering follows the packed value, so the region bits come first.
      Assert.True(new KeKey16(new Key16(1), ModuleRegionKind.RegionStandardRight).CompareTo(new KeKey16(new Key16(8000), ModuleRegionKind.RegionStandardLeft)) > 0);
    }
  }
}
