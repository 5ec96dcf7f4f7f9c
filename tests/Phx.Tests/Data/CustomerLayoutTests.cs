using System.IO;
using Phx.Components.Data.PatternData.PrintData;
using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// A customer print layout file (format 2) gives the paper and the header and footer heights;
  /// a layout of a schema below 6.5 is refused; a saved layout loads back.
  /// </summary>
  public class CustomerLayoutTests
  {
    private static ICustomerLayout LoadLayout(string xml, out bool loaded)
    {
      string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      try
      {
        File.WriteAllText(file, xml);
        var layout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
        layout.Create("A3");
        loaded = layout.LoadFile(file);
        return layout;
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void LayoutFile_GivesPaperAndHeights_AnOldSchemaIsRefused()
    {
      ICustomerLayout layout = LoadLayout("<Layout v=\"2\" schema=\"19.3\" a0=\"A4\" a1=\"2.5\" a2=\"1.25\" a3=\"true\" />", out bool loaded);
      Assert.True(loaded);
      Assert.Equal("A4", layout.PaperId);
      Assert.Equal(2.5, layout.HeaderHeight);
      Assert.Equal(1.25, layout.FooterHeight);
      Assert.True(layout.IsCustomized);

      LoadLayout("<Layout v=\"2\" schema=\"6.4\" a0=\"A4\" />", out loaded);
      Assert.False(loaded);
    }

    [Fact]
    public void SavedLayout_LoadsBack()
    {
      string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      try
      {
        var layout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
        layout.Create("A4");
        Assert.True(layout.SaveFile(file));

        var loaded = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
        loaded.Create("A3");
        Assert.True(loaded.LoadFile(file));
        Assert.Equal("A4", loaded.PaperId);
        Assert.True(loaded.IsCustomized);
      }
      finally
      {
        File.Delete(file);
      }
    }
  }
}
