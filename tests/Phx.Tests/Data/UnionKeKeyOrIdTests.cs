using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A knitting element is referred to by its key or its Guid (UnionKeKeyOrId); keys compare on
  /// bits 0..12, without the region bits 13..15 of a knitting element key.
  /// </summary>
  public class UnionKeKeyOrIdTests
  {
    [Fact]
    public void KeyWithRegionBits_IsFoundInASetOfTheBareKey()
    {
      // 8197 is key 5 with region bit 13 set.
      Assert.True(UnionKeKeyOrId.TryParse("8197", out var packed));
      var bare = new UnionKeKeyOrId(new Key16(5));

      Assert.Equal(bare, packed);
      Assert.True(new HashSet<UnionKeKeyOrId> { bare }.Contains(packed));
    }
  }
}
