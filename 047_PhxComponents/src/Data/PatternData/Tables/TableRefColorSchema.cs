/*
 * Keeps the color-schema table of a pattern project, keeps yarn usage in step as items come and
 * go, and moves the table in and out of zip archives. Add and Remove report each item's yarn
 * reference through UpdateYarnElementUsed before handing off to the base table. Export writes the
 * table as tables.xml, together with the project's local yarn database, into one archive. Import
 * extracts the archive into the working directory and then loads tables.xml from there.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableRefColorSchema : TableRefBase<ITableItemRefColorSchema>, ITableRefColorSchema
	{
		public TableRefColorSchema([NotNull] PatternProjectData patternProject) : base(patternProject)
		{
		}

		IPatternProjectData ITableRefColorSchema.PatternProject => (IPatternProjectData)Presenter;

		[NotNull]
		internal PatternProjectData PatternProject => (PatternProjectData)Presenter;

		public override ITableItemRefColorSchema CreateItem()
		{
			return new TableItemRefColorSchema(null);
		}

		public override TableKind Kind => TableKind.ColorSchema;

		/// <summary>
		/// Returns the lowest unused key from 1 to 65534, so key 0 and 65535 are never handed out,
		/// and throws NotFiniteNumberException when all are taken. The lock covers a single probe
		/// only, so the returned key is not reserved for the caller.
		/// </summary>
		public Key16 GetNextFreeKey()
		{
			for (ushort key = 1; key < ushort.MaxValue; key++)
			{
				lock (items)
				{
					if (!items.ContainsKey((Key16)key))
					{
						return new Key16(key);
					}
				}
			}
			throw new NotFiniteNumberException("no more free keys available");
		}

		public override bool Add(ITableItemRefColorSchema item)
		{
			// Items with a zero yarn key are added without touching yarn usage.
			if (item.YarnKey.Key.Key != 0)
			{
				UpdateYarnElementUsed(YarnKey.Empty, item.YarnKey, item);
			}
			return base.Add(item);
		}

		public override bool Remove(Key16 key, bool setModified)
		{
			// Yarn usage is released only for an item that is stored; base.Remove is called either
			// way and decides the result.
			if (ContainsKey(key))
			{
				ITableItemRefColorSchema tableItemRefColorSchema = this[key];
				if (tableItemRefColorSchema.YarnKey.Key.Key != 0)
				{
					UpdateYarnElementUsed(tableItemRefColorSchema.YarnKey, YarnKey.Empty, tableItemRefColorSchema);
				}
			}
			return base.Remove(key, setModified);
		}

		public bool ExportColorSchema(string filename, IStorageSchema schema)
		{
			YDocument yDocument = new YDocument();
			yDocument.WriteHeader();
			YElement yElement = new YElement("TableColorSchema");
			// A null result from Save ends the export before any file is written.
			if (Save(schema, yElement) == null)
			{
				return false;
			}
			yDocument.Root = yElement;
			string text = Path.GetTempPath() + "tables.xml";
			yDocument.Save(text);
			// ZipFile.Open in Create mode refuses an existing file, so an old archive at the
			// target path is deleted first.
			if (File.Exists(filename))
			{
				File.Delete(filename);
			}
			using (ZipArchive archive = ZipFile.Open(filename, ZipArchiveMode.Create))
			{
				archive.CreateEntryFromFile(text, Path.GetFileName(text), CompressionLevel.Fastest).LastWriteTime = DateTime.Now;
				archive.CreateEntryFromFile(PatternProject.WorkingDirectory + ApplicationSettings.Directories.LocalYarnDatabaseFilename, ApplicationSettings.Directories.LocalYarnDatabaseFilename, CompressionLevel.Fastest).LastWriteTime = DateTime.Now;
				return true;
			}
		}

		public bool ImportColorSchema(string filename)
		{
			if (!File.Exists(filename))
			{
				return false;
			}
			string workingDirectory = PatternProject.WorkingDirectory;
			// The base is the full working directory with one trailing separator, and an empty
			// working directory means the current directory. Example: working directory C:\proj\
			// gives the base C:\proj\, and an entry named tables.xml resolves to
			// C:\proj\tables.xml, which passes the check.
			string baseDirectory = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(workingDirectory) ? "." : workingDirectory)) + Path.DirectorySeparatorChar;
			using (ZipArchive zipArchive = ZipFile.OpenRead(filename))
			{
				foreach (ZipArchiveEntry entry in zipArchive.Entries)
				{
					string destination = Path.GetFullPath(workingDirectory + entry.Name);
					// Entries whose target is not strictly below the base are skipped. A directory
					// entry has an empty Name, so its target equals the base itself and fails the
					// length test.
					if (!IsInsideDirectory(destination, baseDirectory))
					{
						continue;
					}
					entry.ExtractToFile(destination, true);
				}
			}
			// Loading relies on the archive having put tables.xml into the working directory; that
			// file is deleted after Load, while the extracted yarn database stays.
			string text = PatternProject.WorkingDirectory + "tables.xml";
			YDocument document = YDocument.Load(text);
			Load(document.Root);
			File.Delete(text);
			return true;
		}

		private static bool IsInsideDirectory(string path, string baseDirectory)
		{
			return path.Length > baseDirectory.Length && path.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
		}
	}
}
