/*
 * Tests the customer print layout in three ways: loading a layout file through a temporary file,
 * adding and removing table columns and rows around a save, and a save followed by a load. Every
 * layout comes from the dependency injection factory and is created on a paper before it loads, so
 * a successful load shows up as the paper changing away from that first one.
 */
using System.IO;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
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
    /// <summary>
    /// Writes the XML to a random temporary file and loads it into a fresh layout created on A3.
    /// The finally block deletes the file even if loading throws, and the out flag reports whether
    /// LoadFile accepted the file.
    /// </summary>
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
      // As the asserts read them, a0 is the paper, a1 and a2 are the header and footer heights,
      // and a3 is the customized flag.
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
    public void TableColumnAndRow_AreRemovedAtTheEnd_AndEmptyCellsSave()
    {
      var layout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
      layout.Create("A4");
      IPrintItemTableRw table = new PrintItems(layout).CreateNewTable();
      table.AddColumn();
      table.AddColumn();
      table.AddRow();
      table.ColumnWidthPositions[0] = 40.0;
      table.RowHeightPositions[0] = 20.0;
      byte[] firstCell = { 1 };
      table.SetContent(0, 0, firstCell);

      var schema = new StorageSchema();
      schema.LoadLatestSchema();
      // The table is saved against the latest schema and must return a node, even though only the
      // first cell has content.
      Assert.NotNull(table.Save(schema, new YElement("Table")));

      // Removal takes the last column and the last row, so the first width of 40, the first height
      // of 20 and the same first-cell array are left untouched.
      table.RemoveColumn();
      table.RemoveRow();
      Assert.Equal(new[] { 40.0 }, table.ColumnWidthPositions);
      Assert.Equal(new[] { 20.0 }, table.RowHeightPositions);
      Assert.Same(firstCell, table.GetContent(0, 0));
    }

    [Fact]
    public void SavedLayout_LoadsBack()
    {
      string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      try
      {
        var layout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
        layout.Create("A4");
        // The saved file is loaded into a layout created on A3. It must bring back A4 and mark the
        // layout as customized.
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
