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
	/// Infotip handler for .sprf files. It follows the same flow as the .spef handler and uses the
	/// same meta block type, so both file kinds share the metablock layout.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("EC4C200F-973F-4A5E-B62D-3D5C451B1C39")]
	[ComVisible(true)]
	public class PatternElementRasterFormInfoTipProvider : System.Runtime.InteropServices.ComTypes.IPersistFile, IQueryInfo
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
			var log = new EventLog("Cps.ExplorerExtension") {Source = @"PatternElementRasterFormInfoTipProvider (2.10.0.1)"};
			log.WriteEntry("Registering PatternElementRasterFormInfoTipProvider", EventLogEntryType.Information);

			try
			{
				// Binds this class's GUID as the infotip handler for the .sprf extension.
				ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".sprf");
			}
			catch (Exception e)
			{
				log.WriteEntry("Registering PatternElementRasterFormInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
				// The registration is removed first, so a logging failure cannot leave the handler
				// registered.
				ShellExtReg.UnregisterShellExtInfotipHandler(".sprf");

				EventLog log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementRasterFormInfoTipProvider (2.10.0.1) " + type;
				log.WriteEntry("Unregistering PatternElementRasterFormInfoTipProvider", EventLogEntryType.Information);
			}
			catch (Exception e)
			{
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementRasterFormInfoTipProvider (2.10.0.1)";
				log.WriteEntry("Registering PatternElementRasterFormInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
			// Load runs before GetInfoTip, so the resolver is attached before the meta block types
			// are used. Every call to Load adds the handler again.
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
		/// Returns the tooltip text, the fixed no-metablock text, or an empty string when reading
		/// fails.
		/// </summary>
		public string GetTooltip(string file)
		{
			try
			{
				// retrieve data from the file

				byte[] fileBytes = File.ReadAllBytes(file);

				var block = new PatternElementMetaBlock();

				bool retrieved = false;

				// Files with these two leading bytes get a fixed text and are not opened as a zip.
				// A file shorter than two bytes throws here, and the exception is logged below.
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
							// The first entry named metablock.xml wins, whatever folder it sits
							// in.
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
					// No tooltip is shown when the metablock is missing or fails to load.
					return string.Empty;
				}

				// Text generation

				StringBuilder text = new StringBuilder();

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_PatternElementRasterForm"));

				text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + block.FileSchema);

				if ( !string.IsNullOrEmpty(block.StreamLock) )
				{
					text.AppendLine("- " + block.StreamLock + " -");
				}

				text.AppendLine(@"-----------------------------------------");

				// The creation block is gated on FirstVersion alone.
				if ( !string.IsNullOrEmpty(block.FirstVersion) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + @": " + block.FirstProcessor);
					text.AppendLine(block.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + @": " + block.FirstVersion);

					text.AppendLine(@"-----------------------------------------");
				}

				bool anyContent = false;

				// Both sides must be non-zero. For example, Width 64 and Height 32 give "> 64, ^
				// 32".
				if ( block.Width != 0 && block.Height != 0 )
				{
					text.AppendLine($@"> {block.Width}, ^ {block.Height}");

					anyContent = true;
				}

				if ( anyContent )
				{
					text.AppendLine();
				}
				
				if ( !string.IsNullOrEmpty(block.LastVersion) )
				{
					text.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
					text.AppendLine(block.LastProcessor + ", " + block.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + block.LastVersion);
				}

				return text.ToString();
			}
			catch (Exception e)
			{
				// Any error is logged and swallowed, and an empty string is returned.
				var log = new EventLog("Cps.ExplorerExtension");

				log.Source = @"PatternElementRasterFormInfoTipProvider (2.10.0.1)";
				log.WriteEntry(@"Exception thrown in PatternElementRasterFormInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
			}

			// fail

			return string.Empty;
		}

		#endregion
	}
}
