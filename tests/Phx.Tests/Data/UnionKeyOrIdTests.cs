using System;
using Newtonsoft.Json;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// Elements are referred to by a 16 bit key or by a Guid (UnionKeyOrId); the reference is kept
  /// as text, in JSON as {"value": text}.
  /// </summary>
  public class UnionKeyOrIdTests
  {
    private class Holder
    {
      public UnionKeyOrId Ref { get; set; }
    }

    [Fact]
    public void Text_TakesDigitsAsKey_OtherwiseAGuid_AndEmptyFormsAsEmpty()
    {
      var id = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");

      Assert.True(UnionKeyOrId.TryParse("42", out UnionKeyOrId key));
      Assert.True(key.IsKey);
      Assert.False(key.IsId);
      Assert.Equal("42", key.ToString());
      // Trailing parts after ';' (as older JSON wrote them) are ignored.
      Assert.True(UnionKeyOrId.TryParse(id + ";0", out UnionKeyOrId byId));
      Assert.True(byId.IsId);
      Assert.Equal(id, byId.Id);
      Assert.Equal(id.ToString(), byId.ToString());
      foreach (string empty in new[] { "", null, ";;" })
      {
        Assert.True(UnionKeyOrId.TryParse(empty, out UnionKeyOrId none));
        Assert.True(none.IsEmpty);
        Assert.Equal(string.Empty, none.ToString());
      }
      // A zero key and Guid.Empty are empty too.
      Assert.True(new UnionKeyOrId(Guid.Empty).IsEmpty);
      Assert.False(UnionKeyOrId.TryParse("not a reference", out _));
      Assert.True(UnionKeyOrId.Parse("not a reference").IsEmpty);
    }

    [Fact]
    public void Json_WritesTheTextAsValue_ReadsItBack_AndReportsOtherShapes()
    {
      var id = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
      string json = JsonConvert.SerializeObject(new Holder { Ref = new UnionKeyOrId(id) });

      Assert.Equal("{\"Ref\":{\"value\":\"" + id + "\"}}", json);
      Assert.Equal(id, JsonConvert.DeserializeObject<Holder>(json).Ref.Id);
      Assert.Equal("7", JsonConvert.DeserializeObject<Holder>("{\"Ref\":{\"value\":\"7\"}}").Ref.ToString());
      Assert.True(JsonConvert.DeserializeObject<Holder>("{\"Ref\":{\"value\":\"\"}}").Ref.IsEmpty);
      Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<Holder>("{\"Ref\":\"7\"}"));
    }
  }
}
