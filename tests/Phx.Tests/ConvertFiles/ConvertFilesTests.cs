/*
 * Runs ConvertFiles.Program.Main on a zip made in a temp folder, with an output folder whose path
 * ends in a separator, then reopens the zip to check its entries. Entries come back flattened to
 * their file names. The lock file and folder entries are dropped. Fewer than two arguments give
 * exit code -1.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Phx.Tests.ConvertFiles
{
  public class ConvertFilesTests
  {
    [Fact]
    public void Main_RepacksTheZipsFilesWithoutTheLockFile()
    {
      string dir = Directory.CreateTempSubdirectory("convert").FullName;
      string zip = Path.Combine(dir, "pattern.zip");
      // The trailing separator marks the second argument as a folder path.
      string folder = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
      Directory.CreateDirectory(folder);
      using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
      {
        foreach (string name in new[] { "pattern.xml", "sub/data.bin", "lock.txt" })
        {
          using StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open());
          writer.Write(name);
        }
      }

      int code = global::ConvertFiles.Program.Main(new[] { zip, folder });

      Assert.Equal(0, code);
      using ZipArchive result = ZipFile.OpenRead(zip);
      // sub/data.bin is stored as data.bin, and lock.txt is gone.
      Assert.Equal(new[] { "data.bin", "pattern.xml" }, result.Entries.Select(e => e.FullName).OrderBy(n => n));
      using StreamReader reader = new StreamReader(result.GetEntry("data.bin").Open());
      Assert.Equal("sub/data.bin", reader.ReadToEnd());
    }

    [Fact]
    public void Main_WithAFolderEntry_RepacksTheFolderFiles()
    {
      string dir = Directory.CreateTempSubdirectory("convert").FullName;
      string zip = Path.Combine(dir, "pattern.zip");
      string folder = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
      Directory.CreateDirectory(folder);
      using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
      {
        // A bare folder entry with no file content.
        archive.CreateEntry("sub/");
        using StreamWriter writer = new StreamWriter(archive.CreateEntry("sub/data.bin").Open());
        writer.Write("data");
      }

      Assert.Equal(0, global::ConvertFiles.Program.Main(new[] { zip, folder }));
      using ZipArchive result = ZipFile.OpenRead(zip);
      // Only the file remains; the folder entry is not repacked.
      Assert.Equal(new[] { "data.bin" }, result.Entries.Select(e => e.FullName));
    }

    [Fact]
    public void Main_WithFewerThanTwoArguments_ReturnsMinusOne()
    {
      Assert.Equal(-1, global::ConvertFiles.Program.Main(new[] { "only.zip" }));
    }
  }
}
