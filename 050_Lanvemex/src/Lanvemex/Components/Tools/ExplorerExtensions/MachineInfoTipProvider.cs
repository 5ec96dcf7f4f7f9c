/*
 * Supplies the Explorer info tip for .smd machine files as an in-process COM object. Load stores
 * the path and GetInfoTip passes it to GetTooltip, so the shell must call Load first. GetTooltip
 * opens the file as a zip archive, loads metablock.xml into a MachineMetaBlock and lists name,
 * clamp type, system distance, annotations and description. Errors are logged to the
 * Cps.ExplorerExtension event log and give an empty tip.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.IO.Compression;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace Phx.Components.Tools.ExplorerExtensions
{
  [Guid("3554D824-B333-42FE-9174-54FBC305C4DE")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class MachineInfoTipProvider : IPersistFile, IQueryInfo
  {
    private readonly Utility utility = new Utility();
    private readonly AppDomain currentDomain = AppDomain.CurrentDomain;
    /// <summary>
    /// Remains null until Load runs; GetTooltip then fails into its catch and returns an empty
    /// string.
    /// </summary>
    private string selectedFile;

    /// <summary>
    /// Logs, then registers type.GUID as the .smd info tip handler; a failure is logged and
    /// rethrown.
    /// </summary>
    [ComRegisterFunction]
    public static void Register(Type type)
    {
      EventLog logfile = new EventLog("Cps.ExplorerExtension")
      {
        Source = "MachineInfoTipProvider (2.10.0.1)"
      };
      logfile.WriteEntry("Registering MachineInfoTipProvider", EventLogEntryType.Information);
      try
      {
        ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".smd");
      }
      catch (Exception e)
      {
        logfile.WriteEntry("Registering MachineInfoTipProvider failed - " + e, EventLogEntryType.Error);
        throw;
      }
    }
    [ComUnregisterFunction]
    public static void Unregister(Type type)
    {
      // The log entry is written only once removal of the .smd registration succeeded.
      try
      {
        ShellExtReg.UnregisterShellExtInfotipHandler(".smd");
        EventLog logfile = new EventLog("Cps.ExplorerExtension") { Source = "MachineInfoTipProvider (2.10.0.1) " + type };
        logfile.WriteEntry("Unregistering MachineInfoTipProvider", EventLogEntryType.Information);
      }
      catch (Exception e)
      {
        EventLog logfile = new EventLog("Cps.ExplorerExtension") { Source = "MachineInfoTipProvider (2.10.0.1)" };
        logfile.WriteEntry("Registering MachineInfoTipProvider failed - " + e, EventLogEntryType.Error);
        throw;
      }
    }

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
    /// Only stores the path and hooks the assembly resolver; no file access happens here.
    /// </summary>
    public void Load(string pszFileName, int dwMode)
    {
      currentDomain.AssemblyResolve += utility.CurrentDomain_AssemblyResolve;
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
    #endregion

    #region IQueryInfo Implementation

    /// <summary>
    /// dwFlags is not examined.
    /// </summary>
    public string GetInfoTip(uint dwFlags)
    {
      return GetTooltip(selectedFile);
    }

    public int GetInfoFlags()
    {
      throw new NotImplementedException();
    }

    #endregion

    /// <summary>
    /// Returns the machine tip, or an empty string when metablock.xml is missing, fails to load, or
    /// any step throws.
    /// </summary>
    public string GetTooltip(string file)
    {
      try
      {
        // There is no G and K prefix check here: every file goes straight to the zip reader.
        var buffer = File.ReadAllBytes(file);
        var info = new MachineMetaBlock();
        var success = false;
        // A file that is not a zip archive makes the ZipArchive constructor throw
        // InvalidDataException, which the catch logs.
        using (var ms = new MemoryStream(buffer))
        using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
        {
          var entry = archive.Entries.FirstOrDefault(zipEntry => zipEntry.Name == "metablock.xml");
          if (entry != null) success = info.Load(entry.Open());
        }

        // A missing entry or a failed Load yields an empty tip.
        if (!success) return string.Empty;

        var sb = new StringBuilder();
        // header
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Machine"));
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + info.FileSchema);
        if (!string.IsNullOrEmpty(info.StreamLock))
        {
          sb.AppendLine("- " + info.StreamLock + " -");
        }
        sb.AppendLine("-----------------------------------------");
        // A null Name still produces an empty line, so the lines below keep their position.
        sb.AppendLine(info.Name ?? "");
        // Each labelled value is joined by string concatenation, so a null value leaves just the
        // label and colon.
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ClampCompOptionTitle") + ": " + info.ClampType);
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_SystemDistance") + ": " + info.SystemDistance);
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Annotations") + ": " + info.Annotations);

        // A null Description produces a trailing empty line instead of being skipped.
        sb.AppendLine(info.Description ?? "");

        return sb.ToString();
      }
      catch (Exception e)
      {
        // All exceptions are logged under this source, after which the empty result is returned.
        var logfile = new EventLog("Cps.ExplorerExtension") { Source = "MachineInfoTipProvider (2.10.0.1)" };
        logfile.WriteEntry("Exception thrown in MachineInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
      }
      return string.Empty;
    }
  }
}
