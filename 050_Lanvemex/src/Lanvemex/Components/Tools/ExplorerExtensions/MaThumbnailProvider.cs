/*
 * Produces the Explorer thumbnail for .smaf files through the Windows API Code Pack's
 * ThumbnailProvider base, registered by its attribute with a sprocket adornment and without
 * process isolation. ConstructBitmap reads the file, loads metablock.xml from the zip into a
 * KnittingArrangementMetaBlock, and turns the stored thumbnail bytes into a bitmap.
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
  [Guid("0FF60378-25A3-43D1-8FF2-35A1E8EFD2E1")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Create.ExplorerExtensions")]
  [ThumbnailProvider("MaThumbnailProvider", ".smaf", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
  public class MaThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
  {
    public Bitmap ConstructBitmap(FileInfo info, int sideSize)
    {
      try
      {
        var buffer = File.ReadAllBytes(info.FullName);
        var meta = new KnittingArrangementMetaBlock();
        var success = false;

        // Files starting with G and K are not opened as zip, so success stays false and null is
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

        // A loaded metablock without thumbnail bytes falls through to the final null.
        if (meta.Thumbnail != null)
        {
          using (var ms = new MemoryStream(meta.Thumbnail))
          {
            // Returns a clone of the bitmap decoded from the stored bytes; the stream is disposed
            // as the using block exits.
            return (Bitmap)(new Bitmap(ms)).Clone();
          }
        }
      }
      catch (Exception e)
      {
        // Exceptions are logged under this source, and the method then returns null.
        var logfile = new EventLog("Cps.ExplorerExtension") { Source = "MaThumbnailProvider (2.10.0.1)" };
        logfile.WriteEntry("Exception thrown in MaThumbnailProvider.ConstructBitmap: " + e, EventLogEntryType.Error);
      }
      return null;
    }
  }
}
