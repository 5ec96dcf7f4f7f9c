/*
 * Creates Explorer thumbnails for .slsf shape files from the image bytes kept in the file's meta
 * block. The attribute registers the class for .slsf and requests in-process loading;
 * ConstructBitmap is the callback the base class invokes per file. Whenever no image can be
 * produced, null is returned, and thrown exceptions go to the event log first.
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
    /// This Guid identifies the class in the .slsf registration and is distinct from the .slsfkw
    /// provider's.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Create.ExplorerExtensions")]
    [Guid("95542A3E-808A-4A4C-96B4-73982AA801D0")]
    [ThumbnailProvider("ShapeThumbnailProvider", ".slsf", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
    public class ShapeThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
    {
        public Bitmap ConstructBitmap(FileInfo info, int sideSize)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(info.FullName);
                // With the file schema 1.2, shape files are not in a ZIP archive, but legacy files still are
                ShapeMetaBlock shapeMetaBlock = new ShapeMetaBlock();
                bool successfullyLoaded = false;
                // Only legacy ZIP files are opened. A 'G','K' header bypasses this, so
                // successfullyLoaded stays false and null is returned.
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
                    // A GDI+ Bitmap keeps reading from its stream, so a clone is returned before
                    // the stream is disposed at the end of the using.
                    using (MemoryStream imageStream = new MemoryStream(shapeMetaBlock.Thumbnail))
                    {
                        return (Bitmap)new Bitmap(imageStream).Clone();
                    }
                }
            }
            catch (Exception e)
            {
                // Failures such as a zero-length file or data that is neither ZIP nor 'GK' are
                // logged here. Execution then reaches the null return, as it does when Thumbnail
                // is null.
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeThumbnailProvider ({Version.VERSION})";
                eventLog.WriteEntry("Exception thrown in ShapeThumbnailProvider.ConstructBitmap: " + e, EventLogEntryType.Error);
            }

            return null;
        }
    }
}
