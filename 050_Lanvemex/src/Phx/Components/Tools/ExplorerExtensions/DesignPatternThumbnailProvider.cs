/*
 * Produces Explorer thumbnails for .sdpf files. The ThumbnailProvider attribute ties the class to
 * that extension and turns off process isolation. ConstructBitmap reads the whole file, opens it
 * as a ZIP unless it starts with bytes 0x47 0x4B, loads metablock.xml into a PatternMetaBlock and
 * decodes its Thumbnail bytes as an image. A missing entry, a failed load, an absent thumbnail or
 * an exception all lead to a null return.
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
  /// <summary>
  /// The class that represents the Thumbnail-Handler COM-component
  /// </summary>
  [Guid("080A26EF-6A38-4CD8-B6B6-BDEA09BB225E")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Create.ExplorerExtensions")]
  [ComVisible(true)]
  [ThumbnailProvider("DesignPatternThumbnailProvider", ".sdpf", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
  public class DesignPatternThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
  {
    /// <summary>
    /// sideSize is not used; the stored image is returned at its own size.
    /// </summary>
    public Bitmap ConstructBitmap(FileInfo info, int sideSize)
    {
      try
      {
        var data = File.ReadAllBytes(info.FullName);

        var patternMetaData = new PatternMetaBlock();
        var success = false;
        // A 0x47 0x4B file or a ZIP without metablock.xml leaves success false and yields null,
        // with no exception logged.
        if ((data[0] != 0x47) || (data[1] != 0x4b))
        {
          using var stream = new MemoryStream(data);
          using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
          var patternEntry= archive.Entries.FirstOrDefault(entry => entry.Name == "metablock.xml");
          if (patternEntry != null)
          {
            success = patternMetaData.Load(patternEntry.Open());
          }
        }

        if (!success)
        {
          return null;
        }

        // With no thumbnail bytes, control falls through to the final null return.
        if (patternMetaData.Thumbnail != null)
        {
          using var ms = new MemoryStream(patternMetaData.Thumbnail);
          // The clone is what gets returned; the memory stream is disposed when the method exits.
          return (Bitmap)new Bitmap(ms).Clone();
        }
      }
      catch (Exception ex)
      {
        // Exceptions such as invalid image bytes, a non-ZIP file or an empty file are logged and
        // not rethrown.
        var logger = new EventLog("Cps.ExplorerExtension")
        {
          Source = "DesignPatternThumbnailProvider (2.10.0.1)"
        };
        logger.WriteEntry("Exception thrown in DesignPatternThumbnailProvider.ConstructBitmap: " + ex, EventLogEntryType.Error);
      }

      return null;
    }
  }
}
