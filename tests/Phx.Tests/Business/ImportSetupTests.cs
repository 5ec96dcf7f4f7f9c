using System;
using System.IO;
using Phx.Components.Business.Importers;
using Xunit;

namespace Phx.Tests.Business
{
  // The setup import (the pattern's "import setup" command asks DI for IImportSetup) reads only
  // .setx and .zip files; anything else, or a file that is not there, is refused as InvalidFormat
  // before any file is read.
  public class ImportSetupTests
  {
    [Fact]
    public void LoadSetup_RefusesOtherExtensionsAndMissingFiles()
    {
      var importSetup = DependencyInjectionFactory.GetInstance<IImportSetup>();
      string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
      File.WriteAllText(text, "<Setup />");
      try
      {
        Assert.Null(importSetup.LoadSetup(text, null!, out var result));
        Assert.Equal(ImportSetupResult.InvalidFormat, result);

        Assert.Null(importSetup.LoadSetup(Path.ChangeExtension(text, ".setx"), null!, out result));
        Assert.Equal(ImportSetupResult.InvalidFormat, result);
      }
      finally
      {
        File.Delete(text);
      }
    }
  }
}
