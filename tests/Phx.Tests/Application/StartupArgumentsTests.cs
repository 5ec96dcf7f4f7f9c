using Phx.Components.UI;
using Xunit;

namespace Phx.Tests.Application
{
  /// <summary>
  /// The programs start each other with "-" + StartOptions name (":" + value) and files beside;
  /// the started program reads them back through StartupArguments under its own names.
  /// </summary>
  public class StartupArgumentsTests
  {
    [Fact]
    public void OptionWithValue_WrittenByKnitExplorer_ReadBackByPhxStart()
    {
      // KnitExplorerCommands writes "-KnittingElementEdit:<id>", App reads OpenKnittingElement.
      string id = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";
      StartupArguments.Read(new[] { $"-{StartOptions.KnittingElementEdit}:{id}" });

      Assert.True(StartupArguments.IsOption(StartOptions.OpenKnittingElement));
      Assert.Equal(id, StartupArguments.GetOptionValue(StartOptions.OpenKnittingElement));
      Assert.Empty(StartupArguments.Files);
      Assert.False(StartupArguments.IsOption(StartOptions.OpenPatternElement));
      Assert.Null(StartupArguments.GetOptionValue(StartOptions.OpenPatternElement));
    }

    [Fact]
    public void FilesBesideOptions_AreFilesInTheirOrder()
    {
      // ImportDxf starts "<file> -ImportDxf", App opens Files.First() for OpenUsingDxfImport;
      // JacquardViewViewModel starts "-MCJAC <file>" as two arguments.
      StartupArguments.Read(new[] { @"C:\temp\import.pat", $"-{StartOptions.ImportDxf}", @"C:\temp\second.pat" });

      Assert.True(StartupArguments.IsOption(StartOptions.OpenUsingDxfImport));
      Assert.Equal(string.Empty, StartupArguments.GetOptionValue(StartOptions.OpenUsingDxfImport));
      Assert.Equal(new[] { @"C:\temp\import.pat", @"C:\temp\second.pat" }, StartupArguments.Files);
    }

    [Fact]
    public void OptionName_IsReadWithoutCaseAndUnknownOptionsAreNoFiles()
    {
      // The enum documents the lower-case syntax ("newpattern"), RecentFileService writes
      // "-NewPattern"; an option no member names is neither an option nor a file.
      StartupArguments.Read(new[] { "-NEWPATTERN", "-noSuchOption:1" });

      Assert.True(StartupArguments.IsOption(StartOptions.newpattern));
      Assert.Empty(StartupArguments.Files);
    }
  }
}
