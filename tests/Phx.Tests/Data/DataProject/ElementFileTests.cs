/*
 * Tests three file paths: a knitting element meta block saved to a stream and loaded back, a yarn
 * carrier file that is not well-formed XML, and the SafeIO file helper. The helper must read a
 * file that another writer still holds open, and deleting a file that is already gone must not be
 * an error.
 */
using System;
using System.IO;
using System.Text;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Xunit;

namespace Phx.Tests.Data.DataProject
{
  /// <summary>
  /// Element files as other program instances see them: the meta block the Explorer info tips
  /// read, and the repository files that another instance may hold open while they are read.
  /// </summary>
  // Alone: the loading flag is one for the whole process.
  [Collection(nameof(Technic.PaletteMapperTests))]
  public class ElementFileTests
  {
    [Fact]
    public void KnittingElementMetaBlock_KeepsItsValuesThroughAFile_AndAMissingTypeReadsAsDrawingModule()
    {
      var written = new FileMetaBlock.KnittingElementMetaBlock
      {
        Type = ModuleTypes.StartElement,
        Width = 120,
        Description = "rib start",
      };
      using var stream = new MemoryStream();
      written.Save(stream);
      // The stream is rewound so that Load reads from the start of what Save wrote.
      stream.Position = 0;

      var read = new FileMetaBlock.KnittingElementMetaBlock();
      Assert.True(read.Load(stream));
      Assert.Equal(ModuleTypes.StartElement, read.Type);
      Assert.Equal(120, read.Width);
      Assert.Equal("rib start", read.Description);

      // A new block with no type loaded reports DrawingModule.
      Assert.Equal(ModuleTypes.DrawingModule, new FileMetaBlock.KnittingElementMetaBlock().Type);
    }

    [Fact]
    public void YarnCarrierFileThatIsNoXml_FailsToLoad_AndLeavesTheProgramOutOfTheLoadingState()
    {
      using var stream = new MemoryStream(Encoding.UTF8.GetBytes("<YarnCarrier"));

      Assert.ThrowsAny<Exception>(() => new YarnCarrierData().LoadFromFileStream(stream));
      // The flag is checked after the load has thrown, so the load must clear it on its failure
      // path too.
      Assert.False(IoStatus.IsLoadingOrCloningActive);
    }

    [Fact]
    public void SafeIO_ReadsAFileAnotherWriterHoldsOpen_AndDeletingAMissingFileIsNoError()
    {
      var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      try
      {
        // The writer shares read, write and delete access, so the read below and the later delete
        // can go ahead while it is open. The flush puts the three bytes into the file before they
        // are read.
        using (var writer = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
        {
          writer.Write(new byte[] { 1, 2, 3 });
          writer.Flush();

          using var content = SafeIO.File.ReadFile(path);
          var buffer = new MemoryStream();
          content.CopyTo(buffer);
          Assert.Equal(new byte[] { 1, 2, 3 }, buffer.ToArray());
        }

        SafeIO.File.Delete(path);
        Assert.False(File.Exists(path));
        // This second delete finds no file and must not throw.
        SafeIO.File.Delete(path);
      }
      finally
      {
        // Cleans up if an assertion failed; File.Delete does nothing when the file is already
        // gone.
        File.Delete(path);
      }
    }
  }
}
