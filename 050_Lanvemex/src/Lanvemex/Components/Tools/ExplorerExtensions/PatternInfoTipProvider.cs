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
	/// Infotip handler for .spf pattern files. It uses PatternMetaBlock, which adds the machine,
	/// sub-patterns and description.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("FD1C745E-B3E0-4FD2-876F-EDC83631895E")]
	[ComVisible(true)]
	public class PatternInfoTipProvider : System.Runtime.InteropServices.ComTypes.IPersistFile, IQueryInfo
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
			var log = new EventLog("Cps.ExplorerExtension") {Source = @"PatternInfoTipProvider (2.10.0.1)"};
			log.WriteEntry("Registering PatternInfoTipProvider", EventLogEntryType.Information);

			try
			{
				// Binds this class's GUID as the infotip handler for the .spf extension.
				ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".spf");
			}
			catch (Exception e)
			{
				log.WriteEntry("Registering PatternInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
				// The registration is removed before logging, so a log failure cannot keep the
				// handler registered.
				ShellExtReg.UnregisterShellExtInfotipHandler(".spf");

				EventLog log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternInfoTipProvider (2.10.0.1) " + type;
				log.WriteEntry("Unregistering PatternInfoTipProvider", EventLogEntryType.Information);
			}
			catch (Exception e)
			{
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternInfoTipProvider (2.10.0.1)";
				log.WriteEntry("Registering PatternInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
			// This runs ahead of GetInfoTip, so the resolver is present before PatternMetaBlock is
			// used. Each call adds another subscription.
			currentDomain.AssemblyResolve += utility.CurrentDomain_AssemblyResolve;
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

				var block = new PatternMetaBlock();

				bool retrieved = false;

				// These two leading bytes mark a file without a metablock, which gets the fixed
				// text. A file shorter than two bytes throws, and the exception is logged below.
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
							// The first entry named metablock.xml in any folder is taken.
							ZipArchiveEntry entry = archive.Entries.FirstOrDefault(x => x.Name == @"metablock.xml");

							if ( entry != null )
							{
								retrieved = block.Load(entry.Open());
							}
						}
					}
				}

				// retrieval must at least succeed because otherwise the file icon would not exists:

				if ( !retrieved )
				{
					// An empty string suppresses the tooltip.
					return string.Empty;
				}

				// Text generation

				StringBuilder text = new StringBuilder();

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern"));

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + block.FileSchema);

				if ( !string.IsNullOrEmpty(block.StreamLock) )
				{
					text.AppendLine("- " + block.StreamLock + " -");
				}

				text.AppendLine(@"-----------------------------------------");

				// The creation details appear only when FirstVersion is set.
				if ( !string.IsNullOrEmpty(block.FirstVersion) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + @": " + block.FirstProcessor);
					text.AppendLine(block.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + @": " + block.FirstVersion);

					text.AppendLine(@"-----------------------------------------");
				}

				// The machine section, including its trailing blank line, is written only when
				// MachineName is non-empty.
				if ( !string.IsNullOrEmpty(block.MachineName) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_Machine"));

					text.AppendLine(block.MachineName);

					text.AppendLine();
				}

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_Order"));

				
				// GroupBy keeps groups in order of first appearance, so sub-patterns stay in their
				// stored order within each Order group.
				foreach ( IGrouping<string, PatternMetaBlock.SinglePatternMetaNode> g in block.SinglePatterns.GroupBy(e => e.Order).ToArray() )
				{
					// An empty Order key falls back to the unnamed label. Other keys are passed to
					// GetTextbyGID for the displayed name.
					string order = string.IsNullOrEmpty(g.Key) ? TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_OrderUnnamed") : TextResourceLoader.GetTextbyGID(g.Key);

					text.AppendLine(@"  " + order + @":");

					foreach ( PatternMetaBlock.SinglePatternMetaNode p in g )
					{
						string height = p.Height.ToString();
						string width  = p.Width.ToString();
						// Minutes come from TotalMinutes truncated and are not wrapped at 60. For
						// example, 1 h 15 min 5 s shows as "~ 75:05", and 45 s shows as "~ 00:45".
						// Without a runtime, the suffix is omitted.
						string time   = p.Runtime.HasValue ? $", {TextResourceLoader.GetText("ExplorerExtension_Runtime")} ~ {(int)p.Runtime.Value.TotalMinutes:D2}:{p.Runtime.Value.Seconds:D2}" : string.Empty;

						// Each sub-pattern line reads name, then width, then height. For example:
						// "    Front, > 120, ^ 80, Runtime ~ 12:30".
						text.AppendLine(@"    " + TextResourceLoader.GetTextbyGID(p.Name) + @", > " + width + @", ^ " + height + time);
					}
				}

				text.AppendLine();

				if ( !string.IsNullOrEmpty(block.Description) )
				{
					text.AppendLine(block.Description);

					text.AppendLine();
				}

				// The last-modified block is gated on LastVersion only.
				if ( !string.IsNullOrEmpty(block.LastVersion) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
					text.AppendLine(block.LastProcessor + ", " + block.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + block.LastVersion);
				}

				return text.ToString();
			}
			catch (Exception e)
			{
				// Any error, including a malformed zip, is logged and swallowed, and the method
				// returns an empty string.
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternInfoTipProvider (2.10.0.1)";
				log.WriteEntry(@"Exception thrown in PatternInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
			}

			// fail

			return string.Empty;
		}

		#endregion
	}
}
