/*
 * Builds Explorer thumbnails for .spef files from the zip archive inside each file. The
 * metablock.xml entry is loaded into a PatternElementMetaBlock, and its Thumbnail bytes are
 * decoded to a Bitmap. A missing entry, a failed load, no thumbnail or any exception all give
 * null.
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
	/// The ThumbnailProvider attribute registers this class for the .spef extension.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Create.ExplorerExtensions")]
	[Guid("9E28488A-8AF1-4F6B-8A8E-57DE9DEBE389")]
	[ThumbnailProvider("PatternElementThumbnailProvider", ".spef", ThumbnailAdornment = ThumbnailAdornment.VideoSprockets, DisableProcessIsolation = true)]
	public class PatternElementThumbnailProvider : ThumbnailProvider, IThumbnailFromFile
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
						ZipArchiveEntry entry = archive.Entries.FirstOrDefault(x => x.Name == @"metablock.xml");

						if ( entry != null )
						{
							retrieved = block.Load(entry.Open());
						}

						// This covers both an archive without metablock.xml and a Load that
						// returns false.
						if ( !retrieved )
						{
							return null;
						}

						// With no stored thumbnail, control falls out of both using blocks to the
						// final return null.
						if ( block.Thumbnail != null )
						{
							using ( MemoryStream imageStream = new MemoryStream(block.Thumbnail) )
							{
								// The copy is what leaves this method, because imageStream is
								// disposed right after the return.
								return (Bitmap)new Bitmap(imageStream).Clone();
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions are logged here rather than rethrown, so the caller only ever sees
				// null on failure.
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementThumbnailProvider (2.10.0.1)";
				log.WriteEntry(@"Exception thrown in PatternElementThumbnailProvider.ConstructBitmap: " + e, EventLogEntryType.Error);
			}

			// fail

			return null;
		}
	}
}
