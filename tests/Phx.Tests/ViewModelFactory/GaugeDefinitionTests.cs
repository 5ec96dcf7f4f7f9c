using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Xunit;

namespace Phx.Tests.ViewModelFactory
{
  public class GaugeDefinitionTests
  {
    /// <summary>
    /// The gauges come from the gauge table of the machine database; the stitch length view models
    /// find the gauge of each NP/mm value by its id.
    /// </summary>
    [Fact]
    public void GaugesAreLookedUpByIdInTheMachineDatabaseGaugeTable()
    {
      string folder = Path.Combine(ApplicationSettings.Directories.DatabaseDirectory, "json");
      Directory.CreateDirectory(folder);
      const string table = "{\"Version\":\"1\",\"GaugeDensity\":["
        + "{\"GaugeID\":7,\"Gauge\":\"7\",\"Density\":7.0,\"SortOrder\":2},"
        + "{\"GaugeID\":3,\"Gauge\":\"3.5\",\"Density\":3.5,\"SortOrder\":1}]}";
      new YElement("table", table).Save(Path.Combine(folder, "table_gaugedensity.mdat"), YElementSaveFormat.Standard);

      GaugeElement gauge = GaugeDefinition.Find(3);
      Assert.Equal("3.5", gauge.Gauge);
      Assert.Equal(3.5, gauge.NeedlesPerInch);
      Assert.Null(GaugeDefinition.Find(5));

      Assert.Equal(new byte[] { 3, 7 }, GaugeDefinitionForOwnModulesAndTemplates.GaugeIds.ToArray());
      Assert.Same(GaugeDefinition.Find(7), GaugeDefinitionForOwnModulesAndTemplates.FindGaugeElement(7));
    }
  }
}
