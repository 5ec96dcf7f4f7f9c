/*
 * Supplies the Explorer info tip for .smaf knitting-arrangement files as an in-process COM object.
 * The shell calls Load with the path, which is only stored, and then GetInfoTip, which passes it
 * to GetTooltip. GetTooltip opens the file as a zip archive, loads metablock.xml into a
 * KnittingArrangementMetaBlock and builds localized lines for schema, creation, size, description
 * and last change. Errors are logged to the Cps.ExplorerExtension event log and give an empty tip.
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
  /// <summary>
  /// This GUID reaches Register as type.GUID and is the identity registered for .smaf.
  /// </summary>
  [Guid("F3AC8FBC-80A8-4917-9C0A-94281F6C3FAD")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class MaInfoTipProvider : IPersistFile, IQueryInfo
  {
    private readonly Utility utility = new Utility();
    private readonly AppDomain currentDomain = AppDomain.CurrentDomain;
    /// <summary>
    /// Set by Load and read by GetInfoTip; before Load it is null, which makes GetTooltip fail into
    /// its catch.
    /// </summary>
    private string selectedFile;

    /// <summary>
    /// Logs first, then registers the handler for .smaf, rethrowing any failure after logging it.
    /// </summary>
    [ComRegisterFunction]
    public static void Register(Type type)
    {
      EventLog logfile = new EventLog("Cps.ExplorerExtension")
      {
        Source = "MaInfoTipProvider (2.10.0.1)"
      };
      logfile.WriteEntry("Registering MaInfoTipProvider", EventLogEntryType.Information);
      try
      {
        ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".smaf");
      }
      catch (Exception e)
      {
        logfile.WriteEntry("Registering MaInfoTipProvider failed - " + e, EventLogEntryType.Error);
        throw;
      }
    }
    [ComUnregisterFunction]
    public static void Unregister(Type type)
    {
      try
      {
        // The unregistration log entry is written only after the handler has been removed.
        ShellExtReg.UnregisterShellExtInfotipHandler(".smaf");
        EventLog logfile = new EventLog("Cps.ExplorerExtension") { Source = "MaInfoTipProvider (2.10.0.1) " + type };
        logfile.WriteEntry("Unregistering MaInfoTipProvider", EventLogEntryType.Information);
      }
      catch (Exception e)
      {
        EventLog logfile = new EventLog("Cps.ExplorerExtension") { Source = "MaInfoTipProvider (2.10.0.1)" };
        logfile.WriteEntry("Registering MaInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
    /// Stores the path and hooks the assembly resolver; the file itself is read only when the tip
    /// is requested.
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
    /// Returns the formatted tip, or an empty string when the metablock cannot be found or loaded
    /// or any step throws.
    /// </summary>
    public string GetTooltip(string file)
    {
      try
      {
        var buffer = File.ReadAllBytes(file);
        var info = new KnittingArrangementMetaBlock();
        var success = false;

        // Files starting with the ASCII bytes G and K get the no-meta text without a zip read; an
        // empty file throws at this check and ends in the catch.
        if (buffer[0] == 'G' && buffer[1] == 'K')
        {
          return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
        }

        using (var ms = new MemoryStream(buffer))
        using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
        {
          // Matches by entry file name anywhere in the archive and takes the first match; with
          // none, success stays false.
          var entry = archive.Entries.FirstOrDefault(zipEntry => zipEntry.Name == "metablock.xml");
          if (entry != null) success = info.Load(entry.Open());
        }

        if (!success) return string.Empty;

        var sb = new StringBuilder();
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_KnittingArrangement"));
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + info.FileSchema);
        if (!string.IsNullOrEmpty(info.StreamLock))
        {
          sb.AppendLine("- " + info.StreamLock + " -");
        }
        sb.AppendLine("-----------------------------------------");
        // Creation details are written only when FirstVersion has text.
        if (!string.IsNullOrEmpty(info.FirstVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + ": " + info.FirstProcessor);
          sb.AppendLine(info.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + ": " + info.FirstVersion);
          sb.AppendLine("-----------------------------------------");
        }

        // Unlike the element tip, no fabric or module lines are written; a blank line follows the
        // header directly.
        sb.AppendLine();

        // Becomes true when a size or description line is written, which triggers the blank
        // separator below.
        var empty = false;
        // Both sizes must be nonzero: Width 40 and Height 25 give "> 40, ^ 25", and a zero in
        // either omits the line.
        if (info.Width != 0 && info.Height != 0)
        {
          sb.AppendLine($"> {info.Width}, ^ {info.Height}");
          empty = true;
        }
        if (!string.IsNullOrEmpty(info.Description))
        {
          sb.AppendLine(info.Description);
          empty = true;
        }
        if (empty)
        {
          sb.AppendLine();
        }
        // The last-change line is added only when LastVersion has text and is formatted with the
        // short date-time pattern of CurrentLanguage.
        if (!string.IsNullOrEmpty(info.LastVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
          sb.AppendLine(info.LastProcessor + ", " + info.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + info.LastVersion);
        }
        return sb.ToString();
      }
      catch (Exception e)
      {
        // Every exception in the method is logged here under this source before the empty result
        // is returned.
        var logfile = new EventLog("Cps.ExplorerExtension") { Source = "MaInfoTipProvider (2.10.0.1)" };
        logfile.WriteEntry("Exception thrown in MaInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
      }
      return string.Empty;
    }
  }
}
