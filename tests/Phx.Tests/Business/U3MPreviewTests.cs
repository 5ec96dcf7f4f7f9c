/*
 * Saves and loads a U3M Preview per schema version. "1.1" round-trips dpi, size and path, while
 * "1.0" writes and reads nothing but still succeeds. Any other version makes Load return false.
 */
using Newtonsoft.Json.Linq;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
  public class U3MPreviewTests
  {
    [Fact]
    public void Preview_Schema11_SavesAndLoadsDpiSizeAndPath()
    {
      var preview = new Preview { Dpi = new Dpi { X = 300, Y = 150 }, Height = 12.5, Path = "preview.png", Width = 8 };

      JObject saved = preview.Save("1.1", new JObject());
      var loaded = new Preview();

      Assert.True(loaded.Load("1.1", saved));
      Assert.Equal((300, 150), (loaded.Dpi.X, loaded.Dpi.Y));
      Assert.Equal((12.5, 8.0, "preview.png"), (loaded.Height, loaded.Width, loaded.Path));
    }

    [Fact]
    public void Preview_Schema10_WritesAndReadsNothing_UnknownSchemaFails()
    {
      var preview = new Preview { Dpi = new Dpi { X = 300, Y = 150 }, Height = 12.5, Path = "preview.png", Width = 8 };

      Assert.Empty(preview.Save("1.0", new JObject()));
      var loaded = new Preview();
      // height is ignored under 1.0, so Height stays 0 although the JSON holds 3.
      Assert.True(loaded.Load("1.0", JObject.Parse(@"{""height"": 3}")));
      Assert.Equal(0, loaded.Height);
      Assert.False(loaded.Load("2.0", new JObject()));
      Assert.False(new Dpi().Load("2.0", new JObject()));
    }

    [Fact]
    public void Preview_Schema11_PathOnlyFromAString()
    {
      var loaded = new Preview();

      // path holds a number, so Path stays null while width is still read.
      Assert.True(loaded.Load("1.1", JObject.Parse(@"{""path"": 5, ""width"": 2}")));

      Assert.Null(loaded.Path);
      Assert.Equal(2, loaded.Width);
    }
  }
}
