using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using static Phx.Components.Data.PatternData.FileMetaBlock;

namespace Phx.Components.Tools.ExplorerExtensions
{
	/// <summary>
	/// Infotip handler for .spef files. Explorer hands it the file path through IPersistFile.Load
	/// and then asks for the text through IQueryInfo.GetInfoTip.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("24C6FFF9-771A-47B3-BF80-6B85A1A494AF")]
	[ComVisible(true)]
	public class PatternElementInfoTipProvider : System.Runtime.InteropServices.ComTypes.IPersistFile, IQueryInfo
	{
		#region Properties

		private readonly Utility utility = new Utility();

		private readonly AppDomain currentDomain = AppDomain.CurrentDomain;

		private string selectedFile;

		#endregion

		#region Methods

		/// <summary>
		/// Called when registering the assembly
		/// </summary>
		[ComRegisterFunction]
		public static void Register(Type type)
		{
			// The log and its source are set up before the try block, so the catch can write to
			// the same log before rethrowing.
			var log = new EventLog("Cps.ExplorerExtension") {Source = @"PatternElementInfoTipProvider (2.10.0.1)"};
			log.WriteEntry("Registering PatternElementInfoTipProvider", EventLogEntryType.Information);

			try
			{
				// Binds this class's GUID as the infotip handler for the .spef extension.
				ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".spef");
			}
			catch (Exception e)
			{
				log.WriteEntry("Registering PatternElementInfoTipProvider failed - " + e, EventLogEntryType.Error);
				// Rethrown so that registration reports the failure instead of leaving the handler
				// half registered.
				throw;
			}
		}

		/// <summary>
		/// Called when unregistering the assembly
		/// </summary>
		[ComUnregisterFunction]
		public static void Unregister(Type type)
		{
			try
			{
				// The registration is removed before any logging, so a failure to write the log
				// cannot leave the handler registered.
				ShellExtReg.UnregisterShellExtInfotipHandler(".spef");

				EventLog log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementInfoTipProvider (2.10.0.1) " + type;
				log.WriteEntry("Unregistering PatternElementInfoTipProvider", EventLogEntryType.Information);
			}
			catch (Exception e)
			{
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementInfoTipProvider (2.10.0.1)";
				log.WriteEntry("Registering PatternElementInfoTipProvider failed - " + e, EventLogEntryType.Error);
				throw;
			}
		}

		/// <summary>
		/// Retrieves the CLSID of this class.
		/// </summary>
		/// <param name="pClassID">On return, contains the CLSID.</param>
		public void GetClassID(out Guid pClassID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Retrieves the current file name.
		/// </summary>
		/// <param name="ppszFileName">On return, contains the a pointer to an LPOLESTR value.</param>
		public void GetCurFile(out string ppszFileName)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Checks an object for changes since it was last saved to its current file.
		/// </summary>
		/// <returns>Returns S_OK if the file has changed since it was last saved, or S_FALSE if it has not.</returns>
		public int IsDirty()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Opens the specified file and initializes an object from the file contents
		/// </summary>
		/// <param name="pszFileName">The name of the file to open. If null, open the most recent file.</param>
		/// <param name="dwMode">A combination of flags from the STGM enumeration.</param>
		public void Load(string pszFileName, int dwMode)
		{
			// Explorer calls Load with the path before GetInfoTip. Attaching the resolver here
			// ensures it is in place before GetTooltip touches the meta block types. Each call to
			// Load adds the handler once more.
			currentDomain.AssemblyResolve += utility.CurrentDomain_AssemblyResolve;
			// Only the path is kept. The file is read later, inside GetTooltip.
			selectedFile = pszFileName;
		}

		/// <summary>
		/// Saves a copy of the object into the specified file
		/// </summary>
		/// <param name="pszFileName">A pointer to an LPOLESTR value containing the absolute path of the file.</param>
		/// <param name="fRemember">Specifies whether to use pszFileName to save the current file.</param>
		public void Save(string pszFileName, bool fRemember)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Notifies the object that it can revert to its previous working file.
		/// </summary>
		/// <param name="pszFileName">An absolute path to the object's working file.</param>
		public void SaveCompleted(string pszFileName)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Retrieves the info tip text from an item at a specified location in the data source.
		/// </summary>
		/// <param name="dwFlags">A set of flags that determines the
		/// type of infotip to return (IQIF_CACHED).</param>
		/// <returns>returns constructed info tip text</returns>
		public string GetInfoTip(uint dwFlags)
		{
			// Uses the path stored by Load. The dwFlags value is not consulted.
			return GetTooltip(selectedFile);
		}

		/// <summary>
		/// Retrieves information flags for the item at a specified location in the data source
		/// </summary>
		/// <returns>Flags that describe the infotip to be retrieved (from IQIF_HANDLERCREATEDTYPE to IQIF_PROGRESSIVE_SCAN)</returns>
		public int GetInfoFlags()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Gets the tooltip string for the specified file
		/// </summary>
		/// <returns>Tooltip string or empty string</returns>
		public string GetTooltip(string file)
		{
			try
			{
				// retrieve data from the file

				byte[] fileBytes = File.ReadAllBytes(file);

				var block = new PatternElementMetaBlock();

				bool retrieved = false;

				// Files that start with these two bytes are treated as having no metablock, so
				// they get a fixed text instead of being opened as a zip. A file shorter than two
				// bytes throws here; the catch below logs it and returns an empty string.
				if ( fileBytes[0] == 0x47 && fileBytes[1] == 0x4b ) // there is no metablock to show
				{
					return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
				}
				else // retrieve metablock data
				{
					using ( MemoryStream stream = new MemoryStream(fileBytes) )
					{
						using ( ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read) )
						{
							// The match is on the entry name only, so a metablock.xml in any
							// folder of the archive counts. If several exist, the first one listed
							// is used.
							ZipArchiveEntry entry = archive.Entries.FirstOrDefault(x => x.Name == @"metablock.xml");

							if ( entry != null )
							{
								// A false result and a missing entry both leave retrieved as
								// false, which leads to an empty tooltip.
								retrieved = block.Load(entry.Open());
							}
						}
					}
				}

				// retrieval must at least succeed because otherwise the file icon would not exists:

				if ( !retrieved )
				{
					// An empty string makes Explorer show no tooltip for the file.
					return string.Empty;
				}

				// Text generation

				StringBuilder text = new StringBuilder();

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_PatternElement"));

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + block.FileSchema);

				// The lock line appears only when StreamLock is non-empty.
				if ( !string.IsNullOrEmpty(block.StreamLock) )
				{
					text.AppendLine("- " + block.StreamLock + " -");
				}

				text.AppendLine(@"-----------------------------------------");

				// The creation block is printed only when FirstVersion is set. The processor and
				// timestamp lines are skipped with it, even if those values are present.
				if ( !string.IsNullOrEmpty(block.FirstVersion) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + @": " + block.FirstProcessor);
					// "g" gives the short date and time in the resource language. For example, 3
					// May 2021 14:05 in en-US becomes "5/3/2021 2:05 PM".
					text.AppendLine(block.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + @": " + block.FirstVersion);

					text.AppendLine(@"-----------------------------------------");
				}

				bool anyContent = false;

				// The size is shown only when both sides are non-zero. For example, Width 120 and
				// Height 80 give "> 120, ^ 80".
				if ( block.Width != 0 && block.Height != 0 )
				{
					text.AppendLine($@"> {block.Width}, ^ {block.Height}");

					anyContent = true;
				}

				// The blank line follows the size only when the size line was written.
				if ( anyContent )
				{
					text.AppendLine();
				}
				
				// The last-modified block depends only on LastVersion, not on LastProcessor.
				if ( !string.IsNullOrEmpty(block.LastVersion) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
					text.AppendLine(block.LastProcessor + ", " + block.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + block.LastVersion);
				}

				return text.ToString();
			}
			catch (Exception e)
			{
				// The exception is logged and swallowed, so Explorer never sees a failure; the
				// method falls through to the empty result.
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementInfoTipProvider (2.10.0.1)";
				log.WriteEntry(@"Exception thrown in PatternElementInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
			}

			// fail

			return string.Empty;
		}

		#endregion
	}
}
