using System.Collections.Generic;
using System.IO;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
  // The template editor opens a configuration template by reading its machine from the file's root
  // (UserTemplates): the Kw flag and machine id, and the optional needle hook, gauge and type name.
  public class UserTemplatesTests
  {
    [Fact]
    public void ConfigurationTemplate_MachineReadFromRoot_OptionalValuesStayEmpty()
    {
      var file = Path.GetTempFileName();
      try
      {
        File.WriteAllText(file, "<ConfigurationTemplate IsKw=\"true\" Machine=\"364\" NeedleGauge=\"12\" />");

        var infos = new UserTemplates().GetInfosFromConfigurationTemplate(file, out var needleHook, out var gauge, out var typeName);

        Assert.Equal(new Dictionary<bool, int> { { true, 364 } }, infos);
        Assert.Equal((0, (byte)12, string.Empty), (needleHook, gauge, typeName));
      }
      finally
      {
        File.Delete(file);
      }
    }
  }
}
