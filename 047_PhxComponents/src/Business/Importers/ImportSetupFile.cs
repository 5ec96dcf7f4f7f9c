/*
 * Loads a setup file into an ImportSetup2File handler and then imports selected tables from it
 * into patterns or a project. LoadFile must run first, because every call replaces the held setup
 * and the other members read from it. While no setup is loaded, most members return empty results,
 * null or false. For Setup2 the file is opened as a zip archive whose entries are handled by
 * extension; any other type reads the whole file as one stream.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business.Importers
{
	class ImportSetupFile : IImportSetupFile
	{
		private readonly IPatternCollection patternCollection;
		/// <summary>
		/// Null until the first LoadFile call and replaced on each later one, so results from a
		/// previous load are discarded.
		/// </summary>
		private ImportSetupBase? setup;

		public ImportSetupFile(IPatternCollection patternCollection)
		{
			this.patternCollection = patternCollection;
		}

		public ImportSetupResult LoadFile(string filename, SetupType setupType)
		{
			// Both setup types use the same handler; only the way the file is opened differs
			// below.
			setup = new ImportSetup2File(patternCollection);

			if (setupType == SetupType.Setup2)
			{
				using ZipArchive archive = ZipFile.OpenRead(filename);
				// Entries are handled in archive order, and the extension match ignores case. Each
				// .setx entry is loaded into the same setup, and the first failing result is
				// returned at once. Each .stx and .stxc entry is copied to a fresh temp file whose
				// path is stored on the setup, so a later entry of the same kind overwrites the
				// earlier path.
				foreach (var zipEntry in archive.Entries)
				{
					var extension = Path.GetExtension(zipEntry.Name);
					if (string.IsNullOrEmpty(extension) == false)
					{
						if (extension.ToLower() == ".setx")
						{
							Stream stream = zipEntry.Open();
							var importSetupResult = setup.Load(stream);
							if (importSetupResult != ImportSetupResult.Success)
							{
								return importSetupResult;
							}
						}

						if (extension.ToLower() == ".stx")
						{
							var tempFile = Path.GetTempFileName();
							zipEntry.ExtractToFile(tempFile, true);
							setup.AsconMasterPieceFilePath = tempFile;
						}

						if (extension.ToLower() == ".stxc")
						{
							var tempFile = Path.GetTempFileName();
							zipEntry.ExtractToFile(tempFile, true);
							setup.AsconCorrectionFilePath = tempFile;
						}
					}
				}

				// An archive with no .setx entry still reports Success.
				return ImportSetupResult.Success;
			}
			else
			{
				using Stream stream = File.OpenRead(filename);
				return setup.Load(stream);
			}
		}

		public TableKind[] ExistingTableKinds
		{
			get
			{
				return setup?.ExistingTableKinds ?? [];
			}
		}

		/// <summary>
		/// Reads setup without a null check, so LoadFile must have run first.
		/// </summary>
		public (string beforeNumberString, string afterNumberString) Gauge => setup.Gauge;
		
		public bool Import(TableKind[] tableKinds, ISinglePatternData[] singlePatterns)
		{
			// Empty selections are rejected before setup is touched, and the HashSet drops
			// duplicate table kinds.
			if (tableKinds.Length == 0 || singlePatterns.Length == 0) return false;
			var tableKindsHash = new HashSet<TableKind>(tableKinds);
			// Some selected table kinds pull in a dependent table in another version; none of these
			// kinds is a table here.
			// other version: if (tableKindsHash.Contains(TableKind.TableRefTechnicColor)) tableKindsHash.Add(TableKind.TableRefTechnicColorBlending);
			// other version: if (tableKindsHash.Contains(TableKind.TableRefPaletteValPicNr)) tableKindsHash.Add(TableKind.TableRefPalettePicNr);
			// other version: if (tableKindsHash.Contains(TableKind.TableRefPicNr)) tableKindsHash.Add(TableKind.TableRefFdrHeightSupplier);
			return setup != null && setup.Import(tableKindsHash.ToArray(), singlePatterns);
		}

		public bool ImportToProject(IPatternProjectData? patternProjectData)
		{
			return setup != null && setup.ImportToProject(patternProjectData);
		}

		public IReadOnlyList<EvidenceMessage> Errors => setup?.Errors ?? [];

		public XElement? GetSetupElement(Setup2Element setup2Element) => setup?.GetSetupElement(setup2Element);
	}
}
