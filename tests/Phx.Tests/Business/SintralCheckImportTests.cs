using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Phx.Components.Business.Importers;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using ApplicationSettings = Phx.Components.Infrastructure.ApplicationSettings;
using Xunit;

namespace Phx.Tests.Business
{
  // Opening a Sintral check file (.simx) first reads its size through the bound importer: the row
  // count and the working area "first-last" (inclusive) up to the first stroke; a file whose root
  // is no simulation is no check file.
  public class SintralCheckImportTests
  {
    [Fact]
    public void GetSimXMetaData_ReadsRowsAndNeedlesUpToTheFirstStroke()
    {
      var importer = DependencyInjectionFactory.GetInstance<ISintralCheckImport>();
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".simx");
      try
      {
        File.WriteAllText(file, "<simulation><head><simRows>12</simRows><workingArea>5-104</workingArea><simStroke /><simRows>99</simRows></head></simulation>");
        int rows = 0, needles = 0;
        Assert.True(importer.GetSimXMetaData(file, ref rows, ref needles));
        Assert.Equal((12, 100), (rows, needles));

        File.WriteAllText(file, "<pattern><head><simRows>12</simRows></head></pattern>");
        Assert.False(importer.GetSimXMetaData(file, ref rows, ref needles));
        Assert.Equal((0, 0), (rows, needles));
        Assert.Null(importer.ImportSimX(file, new List<ImportOptionEnum>(), null!));
      }
      finally
      {
        File.Delete(file);
      }
    }

    // A pattern to import into whose project answers nothing: the import takes only its collection.
    public class NoAnswers : DispatchProxy
    {
      protected override object Invoke(MethodInfo targetMethod, object[] args) =>
        targetMethod.Name == "get_PatternProject" ? Create<IPatternProjectData, NoAnswers>() : null;
    }

    // An import that stops on a malformed number leaves the application's change events as they
    // were before it.
    [Fact]
    public void ImportSimX_MalformedNumber_RestoresTheChangeEvents()
    {
      var importer = DependencyInjectionFactory.GetInstance<ISintralCheckImport>();
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".simx");
      bool enabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
      try
      {
        File.WriteAllText(file, "<simulation><head><simRows>twelve</simRows></head></simulation>");
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = true;
        var pattern = DispatchProxy.Create<ISinglePatternData, NoAnswers>();
        Assert.Throws<FormatException>(() => importer.ImportSimX(file, new List<ImportOptionEnum>(), pattern));
        Assert.True(ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled);
      }
      finally
      {
        ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = enabled;
        File.Delete(file);
      }
    }
  }
}
