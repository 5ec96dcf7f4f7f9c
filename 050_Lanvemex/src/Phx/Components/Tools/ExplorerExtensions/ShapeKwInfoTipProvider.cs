/*
 * Gives Windows Explorer a hover tooltip for .slsfkw shape files through a COM shell extension.
 * The register function ties this class's GUID to .slsfkw in the shell's infotip registration. At
 * hover time Load receives and stores the path and attaches the assembly resolver, then GetInfoTip
 * forwards that path to GetTooltip. GetTooltip opens legacy ZIP files, loads their metablock.xml
 * into a ShapeMetaBlock, and lays the values out as localized lines. Errors raised in GetTooltip
 * are logged and turn into an empty string.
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
    /// Only the implemented interfaces are visible to COM. The Guid is what registration records
    /// for .slsfkw, so a new value requires registering again.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("732BE833-A0F6-4244-AB0E-C91431F98E16")]
    [ComVisible(true)]
    public class ShapeKwInfoTipProvider : IPersistFile, IQueryInfo
    {
        #region Registration

        [ComRegisterFunction]
        public static void Register(Type type)
        {
            // Version.VERSION in the source name identifies which build wrote each entry.
            EventLog eventLog = new EventLog(Utility.LogName)
            {
                Source = $"ShapeKwInfoTipProvider ({Version.VERSION})",
            };
            // The entry is written outside the try, so a failed registration still leaves this
            // attempt in the log.
            eventLog.WriteEntry("Registering ShapeKwInfoTipProvider", EventLogEntryType.Information);
            try
            {
                // If binding the handler throws, the error is logged and rethrown, so the
                // registration call itself fails.
                ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".slsfkw");
            }
            catch (Exception e)
            {
                eventLog.WriteEntry("Registering ShapeKwInfoTipProvider failed - " + e, EventLogEntryType.Error);
                throw;
            }
        }

        [ComUnregisterFunction]
        public static void Unregister(Type type)
        {
            try
            {
                // The extension binding goes first; the informational entry is written only when
                // that call returns.
                ShellExtReg.UnregisterShellExtInfotipHandler(".slsfkw");
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeKwInfoTipProvider ({Version.VERSION}) {type}";
                eventLog.WriteEntry("Unregistering ShapeKwInfoTipProvider", EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                // The try block's log object is out of scope here, so a new one is made; the
                // exception is rethrown afterwards.
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeKwInfoTipProvider ({Version.VERSION})";
                eventLog.WriteEntry("Registering ShapeKwInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
        /// Called by the shell with the file's path ahead of GetInfoTip. The resolver hooked onto
        /// the process-wide AppDomain lets Utility locate dependency assemblies under the install
        /// folder when ordinary probing fails.
        /// </summary>
        public void Load(string pszFileName, int dwMode)
        {
            currentDomain.AssemblyResolve += new ResolveEventHandler(utility.CurrentDomain_AssemblyResolve);
            // Nothing is read yet; GetTooltip reads the file on every tip request.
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

        public string GetInfoTip(uint dwFlags)
        {
            // A null selectedFile, meaning Load was never called, makes ReadAllBytes throw inside
            // GetTooltip's try, and the result is empty.
            return GetTooltip(selectedFile);
        }

        public int GetInfoFlags()
        {
            throw new NotImplementedException();
        }

        #endregion IQueryInfo

        /// <summary>
        /// Load connects these two fields; selectedFile is the one piece of state that passes from
        /// Load to GetInfoTip.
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
                // The file is read whole. A zero-length file fails on bytes[0] with
                // IndexOutOfRangeException, caught below, giving an empty tip.
                byte[] bytes = File.ReadAllBytes(file);
                // With the file schema 1.2, shape files are not in a ZIP archive, but legacy files still are
                ShapeMetaBlock shapeMetaBlock = new ShapeMetaBlock();
                bool successfullyLoaded = false;
                // A leading 'G','K' marks the non-ZIP format, which has no readable meta block
                // here, so a fixed localized notice is returned. Other files are opened as ZIP; if
                // they are not ZIP either, the InvalidDataException lands in the catch.
                if (bytes[0] != 'G' || bytes[1] != 'K')
                {
                    using (MemoryStream stream = new MemoryStream(bytes))
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
                    {
                        // Entry Name ignores folder paths, so the first metablock.xml anywhere in
                        // the archive wins.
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

                // This stays false when no metablock.xml exists or when ShapeMetaBlock.Load
                // returns false; either way the tip is empty.
                if (!successfullyLoaded)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();
                // GetText runs LoadLanguage here, which sets CurrentLanguage before the date
                // formatting below uses it.
                sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Shape"));
                sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + shapeMetaBlock.FileSchema);

                if (!string.IsNullOrEmpty(shapeMetaBlock.StreamLock))
                {
                    sb.AppendLine("- " + shapeMetaBlock.StreamLock + " -");
                }

                sb.AppendLine("-----------------------------------------");
                // The first-save block needs FirstVersion to be non-empty. Its timestamp uses "g",
                // which is short date and short time in the loaded culture.
                if (!string.IsNullOrEmpty(shapeMetaBlock.FirstVersion))
                {
                    sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + ": " + shapeMetaBlock.FirstProcessor);
                    sb.AppendLine(shapeMetaBlock.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
                    sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + ": " + shapeMetaBlock.FirstVersion);
                    sb.AppendLine("-----------------------------------------");
                }

                // Every FabricType except FullyFashion falls into the Kw branch.
                sb.AppendLine(shapeMetaBlock.FabricType == Components.Data.PatternData.FabricType.FullyFashion
                    ? TextResourceLoader.GetText("ExplorerExtension_FabricTypeFullyFashionProperty")
                    : TextResourceLoader.GetText("ExplorerExtension_FabricTypeKwProperty"));

                sb.AppendLine();
                if (!string.IsNullOrEmpty(shapeMetaBlock.Description))
                {
                    sb.AppendLine(shapeMetaBlock.Description);
                    sb.AppendLine();
                }

                // Groups follow the first appearance of each ShapeSize, and shapes keep their
                // input order inside each group. Both the group key and each shape name pass
                // through GetTextbyGID, which translates "gid:" references and leaves other text
                // unchanged.
                foreach (var x in shapeMetaBlock.SingleShapes.GroupBy(shape => shape.ShapeSize))
                {
                    sb.AppendLine(TextResourceLoader.GetTextbyGID(x.Key));
                    foreach (var shape in x)
                    {
                        sb.Append(TextResourceLoader.GetTextbyGID(shape.Name));
                        // Both dimensions must be non-zero: Width 80 and Height 0 gives the name
                        // alone.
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

                // The final line is written only when LastVersion is set, with processor,
                // timestamp and version separated by commas.
                if (!string.IsNullOrEmpty(shapeMetaBlock.LastVersion))
                {
                    sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
                    sb.AppendLine(shapeMetaBlock.LastProcessor + ", " + shapeMetaBlock.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + shapeMetaBlock.LastVersion);
                }

                return sb.ToString();
            }
            catch (Exception e)
            {
                // Whatever was thrown, including a FormatException from a Base64 text value, is
                // logged with its details and not rethrown, so the method returns string.Empty.
                EventLog eventLog = new EventLog(Utility.LogName);
                eventLog.Source = $"ShapeKwInfoTipProvider ({Version.VERSION})";
                eventLog.WriteEntry("Exception thrown in ShapeKwInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
            }

            return string.Empty;
        }
    }
}
