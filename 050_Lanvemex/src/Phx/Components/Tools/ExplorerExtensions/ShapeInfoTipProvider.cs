/*
 * Supplies the Explorer hover tooltip for .slsf shape files as a COM shell extension. Registration
 * binds the class GUID to the extension. When the user hovers, the shell first passes the file
 * path to Load, which stores it and installs an assembly resolver, and then calls GetInfoTip,
 * which hands that path to GetTooltip. GetTooltip reads the whole file, takes the metablock.xml
 * entry out of legacy ZIP containers, and builds localized text through TextResourceLoader. Any
 * failure inside GetTooltip is written to the event log and ends in an empty tooltip instead of an
 * exception.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Win32;
using static Phx.Components.Data.PatternData.FileMetaBlock;

namespace Phx.Components.Tools.ExplorerExtensions
{
    /// <summary>
    /// ClassInterfaceType.None exposes only the implemented interfaces to COM. The Guid is the
    /// identity that registration writes against .slsf, so changing it means registering again.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7EB4D105-DC30-4A58-B911-F4E61CBF4A6C")]
    [ComVisible(true)]
    public class ShapeInfoTipProvider : IPersistFile, IQueryInfo

    {
        #region Registration

        [ComRegisterFunction]
        public static void Register(Type type)
        {
            // The source name embeds Version.VERSION, so each entry shows which build wrote it.
            EventLog eventLog = new EventLog(Utility.LogName)
            {
                Source = $"ShapeInfoTipProvider ({Version.VERSION})",
            };
            // This is logged before the try block, so the attempt is recorded even when
            // registration fails.
            eventLog.WriteEntry("Registering ShapeInfoTipProvider", EventLogEntryType.Information);
            try
            {
                // Binds this class's GUID as the infotip handler for .slsf. The rethrow below
                // makes registration fail instead of being reported as successful.
                ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".slsf");
            }
            catch (Exception e)
            {
                eventLog.WriteEntry("Registering ShapeInfoTipProvider failed - " + e, EventLogEntryType.Error);
                throw;
            }
        }

        [ComUnregisterFunction]
        public static void Unregister(Type type)
        {
            try
            {
                // The binding is removed first, and the success entry is logged only after that
                // has worked.
                ShellExtReg.UnregisterShellExtInfotipHandler(".slsf");
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeInfoTipProvider ({Version.VERSION}) {type}";
                eventLog.WriteEntry("Unregistering ShapeInfoTipProvider", EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                // A new log object is built here because the one in the try block is out of scope;
                // the exception is rethrown after logging.
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeInfoTipProvider ({Version.VERSION})";
                eventLog.WriteEntry("Registering ShapeInfoTipProvider failed - " + e, EventLogEntryType.Error);
                throw;
            }
        }

        #endregion Registration

        #region IPersistFile

        public void GetClassID(out Guid pClassID)
        {
            throw new NotImplementedException();
        }

        public void GetCurFile(out string ppszFileName)
        {
            throw new NotImplementedException();
        }

        public int IsDirty()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The shell calls this with the hovered file's path before it asks for the tip. The
        /// resolver is attached to the process-wide AppDomain here so that assemblies the normal
        /// probing can't find are looked up under the install folder by Utility. The runtime
        /// consults it only after a normal load fails.
        /// </summary>
        public void Load(string pszFileName, int dwMode)
        {
            currentDomain.AssemblyResolve += new ResolveEventHandler(utility.CurrentDomain_AssemblyResolve);
            // Only the path is kept; the file is read later, in GetTooltip, each time a tip is
            // requested.
            selectedFile = pszFileName;
        }

        public void Save(string pszFileName, bool fRemember)
        {
            throw new NotImplementedException();
        }

        public void SaveCompleted(string pszFileName)
        {
            throw new NotImplementedException();
        }

        #endregion IPersistFile

        #region IQueryInfo

        /// <summary>
        /// If Load has not run, selectedFile is null. File.ReadAllBytes then throws inside
        /// GetTooltip's try, and the tip comes back empty.
        /// </summary>
        public string GetInfoTip(uint dwFlags)
        {
            return GetTooltip(selectedFile);
        }

        public int GetInfoFlags()
        {
            throw new NotImplementedException();
        }

        #endregion IQueryInfo

        /// <summary>
        /// The resolver instance and the AppDomain that Load wires together; selectedFile below is
        /// the state shared between Load and GetInfoTip.
        /// </summary>
        readonly Utility utility = new Utility();
        readonly AppDomain currentDomain = AppDomain.CurrentDomain;

        string selectedFile;

        /// <summary>
        /// Scans a pattern file and reads out some meta information
        /// </summary>
        /// <param name="file">A pattern file</param>
        /// <returns>Meta information about the shape used in the pattern</returns>
        public string GetTooltip(string file)
        {
            try
            {
                // The whole file is read into memory. An empty file makes bytes[0] throw
                // IndexOutOfRangeException, which the catch turns into an empty tooltip.
                byte[] bytes = File.ReadAllBytes(file);
                // With the file schema 1.2, shape files are not in a ZIP archive, but legacy files still are
                ShapeMetaBlock shapeMetaBlock = new ShapeMetaBlock();
                bool successfullyLoaded = false;
                // A file starting with the ASCII bytes 'G','K' is the non-ZIP format and gets a
                // fixed no-meta-info text. Anything else is opened as a ZIP; a file that is
                // neither makes ZipArchive throw InvalidDataException, which ends in the catch.
                if (bytes[0] != 'G' || bytes[1] != 'K')
                {
                    using (MemoryStream stream = new MemoryStream(bytes))
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
                    {
                        // Matching is on ZipArchiveEntry.Name, the file name without folders, so
                        // the first metablock.xml at any depth is used.
                        ZipArchiveEntry entries = archive.Entries.FirstOrDefault(entry => entry.Name == "metablock.xml");
                        if (entries != null)
                        {
                            successfullyLoaded = shapeMetaBlock.Load(entries.Open());
                        }
                    }
                }
                else
                {
                    return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
                }

                // This is still false when the archive has no metablock.xml or when
                // ShapeMetaBlock.Load reports failure, and the tooltip is then empty.
                if (!successfullyLoaded)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();
                // This first GetText call runs LoadLanguage, which also sets CurrentLanguage
                // before the timestamps below are formatted with it.
                sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Shape"));
                sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + shapeMetaBlock.FileSchema);

                if (!string.IsNullOrEmpty(shapeMetaBlock.StreamLock))
                {
                    sb.AppendLine("- " + shapeMetaBlock.StreamLock + " -");
                }

                sb.AppendLine("-----------------------------------------");
                // The creation block appears only when FirstVersion is set. The "g" pattern gives
                // the culture's short date plus short time.
                if (!string.IsNullOrEmpty(shapeMetaBlock.FirstVersion))
                {
                    sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + ": " + shapeMetaBlock.FirstProcessor);
                    sb.AppendLine(shapeMetaBlock.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
                    sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + ": " + shapeMetaBlock.FirstVersion);
                    sb.AppendLine("-----------------------------------------");
                }

                // Any value other than FullyFashion, including Kw, selects the Kw text.
                sb.AppendLine(shapeMetaBlock.FabricType == Components.Data.PatternData.FabricType.FullyFashion
                    ? TextResourceLoader.GetText("ExplorerExtension_FabricTypeFullyFashionProperty")
                    : TextResourceLoader.GetText("ExplorerExtension_FabricTypeKwProperty"));

                sb.AppendLine();
                if (!string.IsNullOrEmpty(shapeMetaBlock.Description))
                {
                    sb.AppendLine(shapeMetaBlock.Description);
                    sb.AppendLine();
                }

                // GroupBy keeps the groups in the order in which each ShapeSize first appears, and
                // keeps shapes in their original order inside a group. Size keys and names go
                // through GetTextbyGID, so "gid:" references become translations and plain names
                // print as they are.
                foreach (var x in shapeMetaBlock.SingleShapes.GroupBy(shape => shape.ShapeSize))
                {
                    sb.AppendLine(TextResourceLoader.GetTextbyGID(x.Key));
                    foreach (var shape in x)
                    {
                        sb.Append(TextResourceLoader.GetTextbyGID(shape.Name));
                        // Dimensions are printed only when both are non-zero; width 120 with
                        // height 0 prints just the name.
                        if (shape.Width != 0 && shape.Height != 0)
                        {
                            sb.Append($", x:{shape.Width}   y:{shape.Height}");
                        }
                        sb.AppendLine();
                    }

                    sb.AppendLine();
                }


                if (!string.IsNullOrEmpty(shapeMetaBlock.Description))
                {
                    sb.AppendLine(shapeMetaBlock.Description);
                    sb.AppendLine();
                }

                // The last-modified line joins processor, timestamp and version with commas and is
                // written only when LastVersion is set.
                if (!string.IsNullOrEmpty(shapeMetaBlock.LastVersion))
                {
                    sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
                    sb.AppendLine(shapeMetaBlock.LastProcessor + ", " + shapeMetaBlock.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + shapeMetaBlock.LastVersion);
                }

                return sb.ToString();
            }
            catch (Exception e)
            {
                // Any exception, including one from resource decoding in TextResourceLoader, is
                // logged with its full text and swallowed, so control reaches the empty return
                // below.
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeInfoTipProvider ({Version.VERSION})";
                eventLog.WriteEntry("Exception thrown in ShapeInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
            }

            return string.Empty;
        }
    }
}
