/*
 * Supplies Explorer thumbnails for .sprf files. It reads the whole file as a zip archive, loads
 * its metablock.xml entry into a PatternElementMetaBlock and decodes the thumbnail bytes stored
 * there into a Bitmap. Every failure ends in null, and sideSize is ignored.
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
	/// The ThumbnailProvider attribute binds this class to the .sprf extension, and the shell then
	/// calls ConstructBitmap through IThumbnailFromFile.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Create.ExplorerExtensions")]
	[Guid("47B3AB3B-94C3-4CFD-B9CF-C14E13A3C9D8")]
	[ThumbnailProvider("PatternElementRasterFormThumbnailProvider", ".sprf", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
	public class PatternElementRasterFormThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
	{
		/// <summary>
		/// Constructs the bitmap and returns it.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="sideSize"></param>
		/// <returns></returns>
		public Bitmap ConstructBitmap(FileInfo info, int sideSize)
		{
			try
			{
				// Get the file

				byte[] fileBytes = File.ReadAllBytes(info.FullName);

				var block = new PatternElementMetaBlock();

				bool retrieved = false;

				using ( MemoryStream stream = new MemoryStream(fileBytes) )
				{
					using ( ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read) )
					{
						// Entries are matched by name only, so a metablock.xml in any folder
						// qualifies, and the first one found wins.
						ZipArchiveEntry entry = archive.Entries.FirstOrDefault(x => x.Name == @"metablock.xml");

						if ( entry != null )
						{
							retrieved = block.Load(entry.Open());
						}

						if ( !retrieved )
						{
							return null;
						}

						if ( block.Thumbnail != null )
						{
							using ( MemoryStream imageStream = new MemoryStream(block.Thumbnail) )
							{
								// A clone is returned because imageStream is disposed as soon as
								// this block exits.
								return (Bitmap)new Bitmap(imageStream).Clone();
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// An unreadable file, non-zip data or bytes that are not an image end up here, are
				// logged, and yield null.
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementRasterFormThumbnailProvider (2.10.0.1)";
				log.WriteEntry(@"Exception thrown in PatternElementRasterFormThumbnailProvider.ConstructBitmap: " + e, EventLogEntryType.Error);
			}

			// fail

			return null;
		}
	}
}
