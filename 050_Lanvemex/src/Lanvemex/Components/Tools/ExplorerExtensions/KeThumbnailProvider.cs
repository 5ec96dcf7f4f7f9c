/*
 * Produces the Explorer thumbnail for .smf files through the Windows API Code Pack's
 * ThumbnailProvider base, whose attribute registers it for that extension with a sprocket
 * adornment and without process isolation. ConstructBitmap reads the file, loads metablock.xml
 * from it as a zip archive into a KnittingElementMetaBlock, and decodes the stored thumbnail bytes
 * into a bitmap.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.ShellExtensions;
using static Phx.Components.Data.PatternData.FileMetaBlock;

namespace Phx.Components.Tools.ExplorerExtensions
{
  [ComVisible(true)]
  [Guid("BA788C17-63FC-431C-A2F1-4DC98880E3AA")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Create.ExplorerExtensions")]
  [ThumbnailProvider("KeThumbnailProvider", ".smf", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
  public class KeThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
  {
    public Bitmap ConstructBitmap(FileInfo info, int sideSize)
    {
      try
      {
        var buffer = File.ReadAllBytes(info.FullName);
        var meta = new KnittingElementMetaBlock();
        var success = false;

        // Files starting with G and K skip the zip step, so success stays false and null is
        // returned.
        if (buffer[0] != 'G' || buffer[1] != 'K')
        {
          using (var ms = new MemoryStream(buffer))
          using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
          {
            var entry = archive.Entries.FirstOrDefault(zipEntry => zipEntry.Name == "metablock.xml");
            if (entry != null) success = meta.Load(entry.Open());
          }
        }

        if (!success)  return null;

        // If the metablock loaded but holds no thumbnail bytes, control falls through to the final
        // null.
        if (meta.Thumbnail != null)
        {
          using (var ms = new MemoryStream(meta.Thumbnail))
          {
            // Returns a clone of the decoded image; the memory stream is disposed as this using
            // block exits.
            return (Bitmap)(new Bitmap(ms)).Clone();
          }
        }
      }
      catch (Exception e)
      {
        // Failures are logged under this source and then give null.
        var logfile = new EventLog("Cps.ExplorerExtension") { Source = "PatternThumbnailProvider (2.10.0.1)" };
        logfile.WriteEntry("Exception thrown in KeThumbnailProvider.ConstructBitmap: " + e, EventLogEntryType.Error);
      }
      return null;
    }
  }
}
