using System.IO;
using System.Runtime.CompilerServices;
using Phx.Components.Business.Importers;
using Xunit;

namespace Phx.Tests.Business
{
  public class McJacImportExportTests
  {
    [Theory]
    [InlineData("1 $ABC\n")]              // a continuation line with no split row before it
    [InlineData("1 ABC$\n2 DEF\n")]        // a split row not continued by a '$' line
    [InlineData("x ABC\n")]                // no row number
    public void ReadJacquardToState_RejectsAMalformedFile_BeforeCreatingTheState(string text)
    {
      var file = Path.GetTempFileName();
      File.WriteAllText(file, text);
      var created = false;

      // Not constructed: its constructor asks DI for the shared methods, whose repository provider
      // reads the Windows registry; the reader uses none of its fields.
      var state = ((McJacImportExport)RuntimeHelpers.GetUninitializedObject(typeof(McJacImportExport))).ReadJacquardToState(file, (width, height) => { created = true; return null; });

      File.Delete(file);
      Assert.Null(state);
      Assert.False(created);
    }
  }
}
