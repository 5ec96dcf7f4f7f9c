/*
 * Produces Explorer thumbnails for .slsfkw shape files by returning the picture stored in the
 * file's meta block. The ThumbnailProvider attribute ties the class to the extension and, through
 * DisableProcessIsolation, asks for in-process loading. The base class calls ConstructBitmap for
 * each file. Every failure path returns null, and exceptions are logged to the event log.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.ShellExtensions;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using ThumbnailAdornment=Microsoft.WindowsAPICodePack.ShellExtensions.ThumbnailAdornment;

namespace Phx.Components.Tools.ExplorerExtensions
{
    /// <summary>
    /// The Guid is the class identity registered for .slsfkw and differs from the .slsf provider's.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Create.ExplorerExtensions")]
    [Guid("A1BAD85C-7EFD-43A6-A3BB-4580EBF9757E")]
    [ThumbnailProvider("ShapeKwThumbnailProvider", ".slsfkw", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
    public class ShapeKwThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
    {
        public Bitmap ConstructBitmap(FileInfo info, int sideSize)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(info.FullName);
                // With the file schema 1.2, shape files are not in a ZIP archive, but legacy files still are
                ShapeMetaBlock shapeMetaBlock = new ShapeMetaBlock();
                bool successfullyLoaded = false;
                // Only ZIP containers are searched. A file starting with 'G','K' skips this block,
                // leaves successfullyLoaded false and gets no thumbnail.
                if (bytes[0] != 'G' || bytes[1] != 'K')
                {
                    using (MemoryStream stream = new MemoryStream(bytes))
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
                    {
                        ZipArchiveEntry entries = archive.Entries.FirstOrDefault(entry => entry.Name == "metablock.xml");
                        if (entries != null)
                        {
                            successfullyLoaded = shapeMetaBlock.Load(entries.Open());
                        }
                    }
                }

                if (!successfullyLoaded)
                {
                    return null;
                }

                if (shapeMetaBlock.Thumbnail != null)
                {
                    // GDI+ needs a Bitmap's source stream alive for the Bitmap's lifetime, so the
                    // image is cloned before the using block disposes the stream.
                    using (MemoryStream imageStream = new MemoryStream(shapeMetaBlock.Thumbnail))
                    {
                        return (Bitmap) new Bitmap(imageStream).Clone();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as those from an empty file or a file that is neither ZIP nor
                // 'GK', are logged. Control then falls through to the null return, as it also does
                // when the meta block holds no thumbnail.
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeKwThumbnailProvider ({Version.VERSION})";
                eventLog.WriteEntry("Exception thrown in ShapeKwThumbnailProvider.ConstructBitmap: " + e, EventLogEntryType.Error);
            }

            return null;
        }
    }
}
