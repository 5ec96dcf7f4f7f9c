/*
 * Supplies Explorer tooltips for .sdpf files as an in-process COM infotip handler. Register and
 * Unregister add or remove the association for that extension through ShellExtReg and write
 * event-log entries. The shell calls Load to store the file path and then GetInfoTip, which passes
 * that path to GetTooltip. GetTooltip opens the file as a ZIP, loads metablock.xml into a
 * PatternMetaBlock and lists the file schema, the first-save details, the single patterns grouped
 * by Order with their sizes and runtimes, the description and the last-modified details.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.IO.Compression;
using static Phx.Components.Data.PatternData.FileMetaBlock;

namespace Phx.Components.Tools.ExplorerExtensions
{
  /// <summary>
  /// The Guid is the class ID that Register receives as type.GUID. ClassInterfaceType.None makes
  /// COM see only the two implemented interfaces.
  /// </summary>
  [Guid("0162F34B-C2AA-410A-A186-A7F07BFD651E")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class DesignPatternInfoTipProvider: System.Runtime.InteropServices.ComTypes.IPersistFile, IQueryInfo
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
        Source = "DesignPatternInfoTipProvider (2.10.0.1)"
      };
      logger.WriteEntry("Registering DesignPatternInfoTipProvider", EventLogEntryType.Information);

      try
      {
        ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".sdpf");
      }
      catch (Exception ex)
      {
        logger.WriteEntry("Registering DesignPatternInfoTipProvider failed - " + ex, EventLogEntryType.Error);
        // Rethrowing after logging lets the caller of the registration see the failure.
        throw;
      }
    }
    #endregion

    [ComUnregisterFunction]
    public static void Unregister(Type type)
    {
      try
      {
        // Removes the .sdpf association. The information entry is written only after the removal
        // has returned without throwing.
        ShellExtReg.UnregisterShellExtInfotipHandler(".sdpf");

        var logger = new EventLog("Cps.ExplorerExtension") {Source = $"DesignPatternInfoTipProvider (2.10.0.1) {type}"};
        logger.WriteEntry("Unregistering DesignPatternInfoTipProvider", EventLogEntryType.Information);
      }
      catch (Exception ex)
      {
        var logger = new EventLog("Cps.ExplorerExtension") {Source = "DesignPatternInfoTipProvider (2.10.0.1)"};
        logger.WriteEntry("Registering DesignPatternInfoTipProvider failed - " + ex, EventLogEntryType.Error);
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
    /// Set by Load and read by GetInfoTip. A null path (Load not yet called) makes
    /// File.ReadAllBytes throw, which GetTooltip catches, returning an empty string.
    /// </summary>
    private string selectedFile;

    /// <summary>
    /// The dwMode access flags are ignored. The file is read only later, in GetTooltip.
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

    public string GetTooltip(string file)
    {
      try
      {
        // An empty or one-byte file makes the header check below throw IndexOutOfRangeException,
        // which ends in an empty string.
        var data = File.ReadAllBytes(file);
        
        var patternMetaData = new PatternMetaBlock();
        var success = false;
        // Files starting with 0x47 0x4B get the "no meta info" text. A ZIP without metablock.xml,
        // unlike in the .scaf handler, leaves success false and gives an empty tooltip.
        if ((data[0] != 0x47) || (data[1] != 0x4b))
        {
          // The nested using blocks dispose the archive and the stream once the metadata is
          // loaded, before any formatting starts.
          using (var stream = new MemoryStream(data))
          {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
              var patternEntry = archive.Entries.FirstOrDefault(entry => entry.Name == "metablock.xml");
              if (patternEntry != null)
              {
                success = patternMetaData.Load(patternEntry.Open());
              }
            }
          }
        }
        else
        {
          return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
        }

        // Metadata that fails to load yields no tooltip rather than an error message.
        if (!success)
        {
          return string.Empty;
        }

        var sb = new StringBuilder();
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_DesignPattern"));
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " +
                      patternMetaData.FileSchema);
        if (!string.IsNullOrEmpty(patternMetaData.StreamLock))
        {
          sb.AppendLine("- " + patternMetaData.StreamLock + " -");
        }

        sb.AppendLine("-----------------------------------------");
        // The first-save block appears only when FirstVersion is set, even if the processor or
        // timestamp has a value.
        if (!string.IsNullOrEmpty(patternMetaData.FirstVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + ": " +
                        patternMetaData.FirstProcessor);
          sb.AppendLine(patternMetaData.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + ": " +
                        patternMetaData.FirstVersion);
          sb.AppendLine("-----------------------------------------");
        }

        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_Order"));
        // GroupBy keeps groups in the order each key first appears and keeps elements in their
        // original order. A null SinglePatterns makes it throw ArgumentNullException, which the
        // catch below handles.
        var groupedPatterns = patternMetaData.SinglePatterns.GroupBy(e => e.Order).ToArray();
        foreach (var groupedPattern in groupedPatterns)
        {
          // A null or empty Order key gets the "unnamed" label; any other key is looked up through
          // GetTextbyGID.
          var groupName = string.IsNullOrEmpty(groupedPattern.Key) ? TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_OrderUnnamed") : TextResourceLoader.GetTextbyGID(groupedPattern.Key);
          sb.AppendLine("  " + groupName + ":");
          foreach (var element in groupedPattern)
          {
            var name = TextResourceLoader.GetTextbyGID(element.Name);
            var height = element.Height.ToString();
            var width = element.Width.ToString();
            // For a runtime of 1 hour 5 minutes 7 seconds, TotalMinutes 65.1 truncates to 65 and
            // Seconds is 7, giving ", <label> ~ 65:07". D2 pads 3 minutes 4 seconds to "03:04".
            // Without a runtime nothing is appended.
            var runtimes = element.Runtime.HasValue ? string.Format(", {0} ~ {1:D2}:{2:D2}",
              TextResourceLoader.GetText("ExplorerExtension_Runtime"), (int)element.Runtime.Value.TotalMinutes,
              element.Runtime.Value.Seconds) : string.Empty;
            
            // Each pattern line is indented four spaces under its two-space group heading and
            // lists width before height, for example "> 120, ^ 80".
            sb.AppendLine("    " + name + ", > " + width + ", ^ " + height + runtimes);
          }
        }
        // A blank line always follows the pattern list. The description, when present, gets its
        // own trailing blank line.
        sb.AppendLine();
        if (!string.IsNullOrEmpty(patternMetaData.Description))
        {
          sb.AppendLine(patternMetaData.Description);
          sb.AppendLine();
        }

        // The last-modified block depends on LastVersion alone and prints processor, timestamp and
        // version on one comma-separated line.
        if (!string.IsNullOrEmpty(patternMetaData.LastVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
          sb.AppendLine(patternMetaData.LastProcessor + ", " +
                        patternMetaData.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " +
                        patternMetaData.LastVersion);
        }

        return sb.ToString();
      }
      catch (Exception ex)
      {
        // The error is logged and not rethrown, so the exception does not reach Explorer; control
        // then falls through to the empty-string return.
        var logger = new EventLog("Cps.ExplorerExtension") {Source = "DesignPatternInfoTipProvider (2.10.0.1)"};
        logger.WriteEntry("Exception thrown in DesignPatternInfoTipProvider.GetTooltip: " + ex, EventLogEntryType.Error);
      }

      return string.Empty;
    }

    #endregion
  }
}
