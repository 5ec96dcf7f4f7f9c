/*
 * Supplies the Explorer info tip for .smf knitting-element files as an in-process COM object.
 * Registration ties the class GUID to that extension. When a tip is needed, the shell first passes
 * the path through IPersistFile.Load, which only stores it, and then calls IQueryInfo.GetInfoTip,
 * which hands off to GetTooltip. GetTooltip reads the whole file, opens it as a zip archive, loads
 * the metablock.xml entry into a KnittingElementMetaBlock and formats its fields as localized
 * lines of text. Failures are written to the Cps.ExplorerExtension event log and produce an empty
 * tip.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.IO.Compression;
using static Phx.Components.Data.PatternData.FileMetaBlock;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace Phx.Components.Tools.ExplorerExtensions
{
  /// <summary>
  /// This GUID is the value Register receives as type.GUID, so it is what identifies this handler
  /// in the .smf registration.
  /// </summary>
  [Guid("F91F3142-A639-400F-8B71-0B5F735C7D80")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class KeInfoTipProvider : IPersistFile, IQueryInfo
  {
    /// <summary>
    /// Holds the resolver that Load attaches to the AppDomain's AssemblyResolve event.
    /// </summary>
    private readonly Utility utility = new Utility();
    private readonly AppDomain currentDomain = AppDomain.CurrentDomain;
    /// <summary>
    /// Path stored by Load and read by GetInfoTip; it stays null until Load has run, and a null
    /// path makes File.ReadAllBytes throw, which GetTooltip turns into an empty tip.
    /// </summary>
    private string selectedFile;

    /// <summary>
    /// Runs during COM registration of the assembly: it logs an information entry first, then
    /// registers type.GUID as the info tip handler for .smf.
    /// </summary>
    [ComRegisterFunction]
    public static void Register(Type type)
    {
      EventLog logfile = new EventLog("Cps.ExplorerExtension")
      {
        Source = "KeInfoTipProvider (2.10.0.1)"
      };
      logfile.WriteEntry("Registering KeInfoTipProvider", EventLogEntryType.Information);
      try
      {
        ShellExtReg.RegisterShellExtInfotipHandler(type.GUID, ".smf");
      }
      catch (Exception e)
      {
        logfile.WriteEntry("Registering KeInfoTipProvider failed - " + e, EventLogEntryType.Error);
        // Rethrows after logging so the registration call itself fails rather than appearing to
        // succeed.
        throw;
      }
    }
    [ComUnregisterFunction]
    public static void Unregister(Type type)
    {
      // Removes the .smf handler registration and logs only after that succeeded; this entry's
      // source has the type's name appended to the usual source text.
      try
      {
        ShellExtReg.UnregisterShellExtInfotipHandler(".smf");
        EventLog logfile = new EventLog("Cps.ExplorerExtension") { Source = "KeInfoTipProvider (2.10.0.1) " + type };
        logfile.WriteEntry("Unregistering KeInfoTipProvider", EventLogEntryType.Information);
      }
      catch (Exception e)
      {
        EventLog logfile = new EventLog("Cps.ExplorerExtension") { Source = "KeInfoTipProvider (2.10.0.1)" };
        logfile.WriteEntry("Registering KeInfoTipProvider failed - " + e, EventLogEntryType.Error);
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
    /// Only records the path and attaches the resolver; the file is not opened here, so an
    /// unreadable file shows up later inside GetTooltip.
    /// </summary>
    public void Load(string pszFileName, int dwMode)
    {
      // Subscribing here, before GetInfoTip, puts the resolver in place for any assembly the
      // runtime cannot find on its own while the tip is built.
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
    /// dwFlags is not examined; the tip always comes from the path stored by Load.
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
    /// Returns the tip text, or an empty string when metablock.xml is missing, fails to load, or
    /// any step throws.
    /// </summary>
    public string GetTooltip(string file)
    {
      try
      {
        // Reads the whole file into memory; an empty file makes the buffer[0] check below throw
        // IndexOutOfRangeException, which ends in the catch.
        var buffer = File.ReadAllBytes(file);
        var info = new KnittingElementMetaBlock();
        var success = false;

        // A file starting with the ASCII bytes G and K is treated as having no metablock: the
        // localized no-meta text is returned and no zip read is attempted.
        if (buffer[0] == 'G' && buffer[1] == 'K')
        {
          return TextResourceLoader.GetText("ExplorerExtension_NoMetaInfo");
        }
        using (var ms = new MemoryStream(buffer))
        using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
        {
          // Matches on the entry's file name, not its full path, so metablock.xml inside a folder
          // also counts; the first match wins, and with none success stays false.
          var entry = archive.Entries.FirstOrDefault(zipEntry => zipEntry.Name == "metablock.xml");
          if (entry != null) success = info.Load(entry.Open());
        }

        // A missing entry and a Load that reports failure both end here with an empty tip.
        if (!success) return string.Empty;

        var sb = new StringBuilder();
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_KnittingElement"));
        sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_FileSchema") + " " + info.FileSchema);
        // StreamLock is shown between dashes under the schema line only when it has text.
        if (!string.IsNullOrEmpty(info.StreamLock))
        {
          sb.AppendLine("- " + info.StreamLock + " -");
        }
        sb.AppendLine("-----------------------------------------");
        // The creation block of processor, timestamp and version appears only when FirstVersion is
        // set; FirstProcessor and FirstTimestamp are not checked on their own.
        if (!string.IsNullOrEmpty(info.FirstVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ProcessorProperty") + ": " + info.FirstProcessor);
          // The g format gives short date plus short time in the culture from
          // TextResourceLoader.CurrentLanguage.
          sb.AppendLine(info.FirstTimestamp.ToString("g", TextResourceLoader.CurrentLanguage));
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_VersionProperty") + ": " + info.FirstVersion);
          sb.AppendLine("-----------------------------------------");
        }
        // A FabricType of 0 selects the fully-fashion text; every other value selects the Kw text.
        sb.AppendLine(info.FabricType == 0 ? TextResourceLoader.GetText("ExplorerExtension_FabricTypeFullyFashionProperty") : TextResourceLoader.GetText("ExplorerExtension_FabricTypeKwProperty"));
        // A Type of 0 adds no module line; other values map to a localized text key.
        if (info.Type != 0)
        {
          switch (info.Type)
          {
            case ModuleTypes.DrawingModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_DrawingModuleProperty"));
              break;
            case ModuleTypes.StartElement:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_StartElementProperty"));
              break;
            case ModuleTypes.TechnicModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_TechnicModuleProperty"));
              break;
            case ModuleTypes.DesignTechnicModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_DesignTechnicModuleProperty"));
              break;
            case ModuleTypes.BindOffFormModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_BindOffFormModuleProperty"));
              break;
            case ModuleTypes.NarrowingFormModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_NarrowingFormModuleProperty"));
              break;
            case ModuleTypes.MultiNarrowingFormModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_MultiNarrowingFormModuleProperty"));
              break;
            case ModuleTypes.WideningFormModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_WideningFormModuleProperty"));
              break;
            case ModuleTypes.MultiWideningFormModule:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_MultiWideningFormModuleProperty"));
              break;
            case ModuleTypes.JacquardElement:
              sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_JacquardElementProperty"));
              break;
            case ModuleTypes.TechnicFormModule:
              sb.AppendLine(TextResourceLoader.GetText("MarkingFormModule"));
              break;
            default:
              // Values outside the listed cases are matched by enum name: ColorArrangement and
              // ModuleArrangement get localized text, and anything else is printed as its name, or
              // as its number if no member has that value.
              if (info.Type.ToString() == "ColorArrangement")
              {
                sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ColorArrangementProperty"));
              }
              else if (info.Type.ToString() == "ModuleArrangement")
              {
                sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_ModuleArrangementProperty"));
              }
              else
                sb.AppendLine(info.Type.ToString());
              break;
          }
        }
        sb.AppendLine();

        // Becomes true once a dimension or description line is written, and then a blank separator
        // line follows them.
        var empty = false;
        // Dimensions appear only when Width and Height are both nonzero; for example Width 120,
        // Height 300 and DesignRows 80 give "> 120, ^ 80/300", while DesignRows 0 gives "> 120, ^
        // 300".
        if (info.Width != 0 && info.Height != 0)
        {
          if (info.DesignRows != 0)
          {
            sb.AppendLine($"> {info.Width}, ^ {info.DesignRows}/{info.Height}");
            empty = true;
          }
          else
          {
            sb.AppendLine($"> {info.Width}, ^ {info.Height}");
            empty = true;
          }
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
        // The last-modified block needs LastVersion and puts processor, short timestamp and
        // version on one comma-separated line.
        if (!string.IsNullOrEmpty(info.LastVersion))
        {
          sb.AppendLine(TextResourceLoader.GetText("ExplorerExtension_Title_Pattern_LastModified"));
          sb.AppendLine(info.LastProcessor + ", " + info.LastTimestamp.ToString("g", TextResourceLoader.CurrentLanguage) + ", " + info.LastVersion);
        }
        return sb.ToString();
      }
      catch (Exception e)
      {
        // Exceptions from reading, unzipping, metablock loading or formatting are all logged here
        // with their full text under this source.
        var logfile = new EventLog("Cps.ExplorerExtension") { Source = "KeInfoTipProvider (2.10.0.1)" };
        logfile.WriteEntry("Exception thrown in KeInfoTipProvider.GetTooltip: " + e, EventLogEntryType.Error);
      }
      // Reached only after the catch, because the success path returns inside the try.
      return string.Empty;
    }
  }
}
