/*
 * Round-trips U3MImage through Save and Load per schema version. 1.0 keeps a single dpi number and
 * 1.1 keeps both axes. An unknown version writes nothing and loads nothing.
 */
using Newtonsoft.Json.Linq;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
  public class U3MTextureImageTests
  {
    [Fact]
    public void Image_Schema10_WritesOneDpiNumber_AndReadsItBackOnBothAxes()
    {
      var image = new U3MImage { Repeat = new Repeat { Rotation = 90 }, Dpi = new Dpi { X = 300, Y = 150 }, Path = "t.png", Height = 4, Width = 6 };

      JObject saved = image.Save("1.0", new JObject());

      // Under 1.0, dpi is one integer, and repeat gets mode "normal" although no mode was set.
      Assert.Equal(JTokenType.Integer, saved["dpi"].Type);
      Assert.Equal("normal", (string)saved["repeat"]["mode"]);
      var loaded = new U3MImage();
      Assert.True(loaded.Load("1.0", saved));
      // The single 300 fills both axes, so Y's 150 is lost.
      Assert.Equal((300, 300), (loaded.Dpi.X, loaded.Dpi.Y));
      Assert.Equal((90d, "t.png", 4d, 6d), (loaded.Repeat.Rotation, loaded.Path, loaded.Height, loaded.Width));
    }

    [Fact]
    public void Image_Schema11_KeepsBothDpiAxes_UnknownSchemaChangesNothing()
    {
      var image = new U3MImage { Repeat = new Repeat(), Dpi = new Dpi { X = 300, Y = 150 }, Path = "t.png" };

      var loaded = new U3MImage { Path = "old.png" };
      Assert.True(loaded.Load("1.1", image.Save("1.1", new JObject())));
      Assert.Equal((300, 150), (loaded.Dpi.X, loaded.Dpi.Y));

      Assert.Empty(image.Save("2.0", new JObject()));
      var untouched = new U3MImage { Path = "old.png" };
      // Load returns false, and Path keeps its old value.
      Assert.False(untouched.Load("2.0", JObject.FromObject(new { path = "new.png" })));
      Assert.Equal("old.png", untouched.Path);
    }
  }
}
