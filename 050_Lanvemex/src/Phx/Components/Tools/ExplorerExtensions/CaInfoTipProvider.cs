/*
 * Supplies Windows Explorer tooltips for .scaf files as an in-process COM infotip handler.
 * Register and Unregister run during COM registration; they add or remove the handler's
 * association with the .scaf extension through ShellExtReg and write to the
 * "Cps.ExplorerExtension" event log. The shell first passes the file path to Load, which stores it
 * in selectedFile and hooks assembly resolution. It then calls GetInfoTip, which hands that path
 * to GetTooltip. GetTooltip opens the file as a ZIP archive, reads its metablock.xml into a
 * ColorArrangementMetaBlock and formats the fields as localized multi-line text.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.IO.Compression;
using System.Text;
using static Phx.Components.Data.PatternData.FileMetaBlock;

namespace Phx.Components.Tools.ExplorerExtensions
{
  /// <summary>
  /// The Guid is the class ID that Register receives as type.GUID. ClassInterfaceType.None makes
  /// COM see only the two implemented interfaces.
  /// </summary>
  [Guid("6EF3932C-762A-43CB-94C6-BF7C6F4A2E71")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class CaInfoTipProvider: System.Runtime.InteropServices.ComTypes.IPersistFile, IQueryInfo
  {
    /// <summary>
    /// Supplies the AssemblyResolve handler that Load attaches to the current application domain.
    /// </summary>
    private readonly Utility utility = new Utility();
    private readonly AppDomain currentDomain = AppDomain.CurrentDomain;

    #region Registry/Unregistry functions
    [ComRegisterFunction]
    public static void Register(Type type)
    {
      var logger = new EventLog("Cps.ExplorerExtension")
      {
        Source = "CaInfoTipProvider (2.10.0.1)"
      };
      logger.WriteEntry("Registering CaInfoTipProvider", EventLogEntryType.Information);

      try
      {
        ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".scaf");
      }
      catch (Exception ex)
      { 
        logger.WriteEntry("Registering CaInfoTipProvider failed - " + ex, EventLogEntryType.Error);
        // Rethrowing after logging lets the caller of the registration see the failure instead of
        // a silent success.
        throw;
      }
    }
    #endregion

    [ComUnregisterFunction]
    public static void Unregister(Type type)
    {
      try
      {
        // Removes the .scaf association. The information entry is written only after the removal
        // has returned without throwing.
        ShellExtReg.UnregisterShellExtInfotipHandler(".scaf");

        var logger = new EventLog("Cps.ExplorerExtension") {Source = $"CaInfoTipProvider (2.10.0.1) {type}"};
        logger.WriteEntry("Unregistering CaInfoTipProvider", EventLogEntryType.Information);
      }
      catch (Exception ex)
      {
        var logger = new EventLog("Cps.ExplorerExtension") {Source = "CaInfoTipProvider (2.10.0.1)"};
        logger.WriteEntry("Registering CaInfoTipProvider failed - " + ex, EventLogEntryType.Error);
        throw;
      }
    }

    #region IPersistFile Members

    public void GetClassID(out Guid pClassID)
    {
      throw new System.NotImplementedException();
    }

    public void GetCurFile(out string ppszFileName)
    {
      throw new System.NotImplementedException();
    }

    public int IsDirty()
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Set by Load and read by GetInfoTip. It stays null until Load runs, and a null path makes
    /// File.ReadAllBytes throw; GetTooltip catches that and returns an empty tooltip.
    /// </summary>
    private string selectedFile;

    /// <summary>
    /// The shell's dwMode access flags are ignored. The file is not opened here, only later in
    /// GetTooltip.
    /// </summary>
    public void Load(string pszFileName, int dwMode)
    {   //the solution for probing to our assembly folder
      currentDomain.AssemblyResolve += utility.CurrentDomain_AssemblyResolve;

      selectedFile = pszFileName;
    }

    public void Save(string pszFileName, bool fRemember)
    {
      throw new System.NotImplementedException();
    }

    public void SaveCompleted(string pszFileName)
    {
      throw new System.NotImplementedException();
    }

    #endregion

    #region IQueryInfo Members

    /// <summary>
    /// dwFlags is ignored, so every request returns the same text for the stored file.
    /// </summary>
    public String GetInfoTip(uint dwFlags)
    {
      return GetTooltip(selectedFile);
    }

    public int GetInfoFlags()
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Returns one of three things: the formatted text, the "no meta info" resource text when the
    /// file has no metadata entry or starts with 0x47 0x4B, or an empty string when the metadata
    /// fails to load or any exception occurs.
    /// </summary>
    public string GetTooltip(string file)
    {
      try
      { 
        // An empty file makes data[0] throw IndexOutOfRangeException, and the catch below turns
        // that into an empty string. A one-byte file starting with 0x47 fails the same way at
        // data[1].
        var data = File.ReadAllBytes(file);

        var colorArrangement = new ColorArrangementMetaBlock();
        var success = false;
        // Only files whose first two bytes are 0x47 and 0x4B skip the archive path. Any other
        // content is opened as a ZIP, and data that is not a ZIP throws there.
        if ((data[0] != 0x47) || (data[1] != 0x4b))
        {
          using var stream = new MemoryStream(data);
          using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
          // Entry.Name ignores the folder part, so the first metablock.xml anywhere in the archive
          // is used.
          var era = archive.Entries.FirstOrDefault(entry => entry.Name == "metablock.xml");
          if (era != null)
          {
            success = colorArrangement.Load(era.Open());
          }
          else
          {
            // A ZIP without metablock.xml gets the same "no meta info" text as the 0x47 0x4B case.
            return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
          }
        }
        else
        {
          return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
        }

        if (!success)
        {
          // Metadata that fails to load yields no tooltip rather than an error message.
          return string.Empty;
        }

        var sb = new StringBuilder();
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_ColorArrangement"));
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " +
                      colorArrangement.FileSchema);
        if (!string.IsNullOrEmpty(colorArrangement.StreamLock))
        {
          sb.AppendLine("- " + colorArrangement.StreamLock + " -");
        }

        sb.AppendLine("-----------------------------------------");
        // The first-save block (processor, timestamp, version and a closing rule) appears only
        // when FirstVersion is set, even if the processor or timestamp has a value.
        if (!string.IsNullOrEmpty(colorArrangement.FirstVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + ": " +
                        colorArrangement.FirstProcessor);
          // "g" is the general short date plus short time pattern of the UI language culture.
          sb.AppendLine(colorArrangement.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + ": " +
                        colorArrangement.FirstVersion);
          sb.AppendLine("-----------------------------------------");
        }

        sb.AppendLine();
        // Records whether the size or the description was printed. One blank separator line then
        // follows them, and none is added when both are absent.
        var addLine = false;
        // The size is shown only when both sides are nonzero; for example, width 120 and height 80
        // give "> 120, ^ 80".
        if ((colorArrangement.Width != 0) && (colorArrangement.Height != 0))
        {
          sb.AppendLine(string.Format("> {0}, ^ {1}", colorArrangement.Width, colorArrangement.Height));
          addLine = true;
        }

        if (!string.IsNullOrEmpty(colorArrangement.Description))
        {
          sb.AppendLine(colorArrangement.Description);
          addLine = true;
        }

        if (addLine)
          sb.AppendLine();

        // The last-modified block depends on LastVersion alone and prints processor, timestamp and
        // version on one comma-separated line.
        if (!string.IsNullOrEmpty(colorArrangement.LastVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
          sb.AppendLine(colorArrangement.LastProcessor + ", " +
                        colorArrangement.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " +
                        colorArrangement.LastVersion);
        }

        return sb.ToString();
      }
      catch (Exception ex)
      {
        // The error is logged and not rethrown, so the exception does not propagate to Explorer;
        // control then falls through to the empty-string return.
        var logger = new EventLog("Cps.ExplorerExtension") {Source = "CaInfoTipProvider (2.10.0.1)"};
        logger.WriteEntry("Exception thrown in CaInfoTipProvider.GetTooltip: " + ex, EventLogEntryType.Error);
      }
      return string.Empty;
    }

    #endregion
  }
}
