using System;
using Xunit;

namespace Phx.Tests.VmControls
{
  // The names of the machine files (Sintral programs, the pattern zips of the single pattern
  // selection, the syntax editor's file name) are made machine compatible by one rule of the core.
  public class MachineCompatibleFilenameTests
  {
    [Fact]
    public void MakeMachineCompatibleFilename_DropsFileSystemCharactersAndSpellsOutUmlauts()
    {
      Assert.Equal("MusterAess1", "Muster Ä/ß:1".MakeMachineCompatibleFilename());
    }

    [Theory]
    [InlineData("Façade-1.sin", false, "Faade-1.sin")]
    [InlineData("Façade-1.sin", true, "Fa1ade-1.sin")]
    [InlineData("#1!", false, "1")]
    [InlineData("#1!", true, "111")]
    [InlineData("a+b=c_d", false, "a+bc_d")]
    public void MakeMachineCompatibleFilename_RemovesOrFillsOtherCharacters(string name, bool fill, string expected)
    {
      Assert.Equal(expected, name.MakeMachineCompatibleFilename(fill));
    }
  }
}
