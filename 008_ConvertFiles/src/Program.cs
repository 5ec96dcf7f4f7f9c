using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ConvertFiles
{
  internal class Program
  {
    public static int Main(string[] args)
    {
      Console.WriteLine("Convert Files (C) 2024 Sample Corp");
      Console.WriteLine();

      if (args.Length > 1)
      {
        string zipPath = args[0];
        string outputFolder = args[1];

        // The reading archive is closed before the delete, because an open handle would make
        // File.Delete fail.
        using (ZipArchive zipFile = ZipFile.OpenRead(zipPath))
        {
          // outputFolder is joined by plain concatenation, so it must end with a separator.
          // Entries are written by name only, so same-named entries from different folders
          // overwrite each other.
          foreach (ZipArchiveEntry entry in zipFile.Entries)
            if (entry.Name.Length > 0)
              entry.ExtractToFile(outputFolder + entry.Name, true);
        }

        File.Delete(zipPath);

        using (ZipArchive newFile = ZipFile.Open(zipPath, ZipArchiveMode.Create))
        {
          // Only top-level files are packed. A file named lock with any extension is left out.
          string[] names = Directory.GetFiles(outputFolder)
            .Where(name => Path.GetFileNameWithoutExtension(name) != "lock")
            .ToArray();

          foreach (string name in names)
            newFile.CreateEntryFromFile(name, Path.GetFileName(name), CompressionLevel.Fastest);
        }

        return 0;
      }

      return -1;
    }
  }
}
