using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Phx.Components.Data.PatternData
{
  /// <summary>
  /// Methods for reporting the status of methods.
  /// </summary>
  public static class FileReport
  {
    #region Methods

    /// <summary>
    /// Error types detected by methods.
    /// </summary>
    public enum ErrorType
    {
      /// <summary>
      /// A required attribute value is missing.
      /// </summary>
      ValueMissing,
      /// <summary>
      /// An attribute value is invalid.
      /// </summary>
      InvalidValue,
      /// <summary>
      /// A functionality is not implemented.
      /// </summary>
      NotImplemented,
      /// <summary>
      /// An unknown node was detected.
      /// </summary>
      WrongNode,
      /// <summary>
      /// A requested attribute is missing in the XML-Node.
      /// </summary>
      AttributeMissing,
      /// <summary>
      /// Create on a table failed.
      /// </summary>
      CreateTableFailed,
      /// <summary>
      /// A table was created from non vailid columns.
      /// </summary>
      InvalidTable,
      /// <summary>
      /// A element version is not supported by Import.
      /// </summary>
      VersionUnsupported,
      /// <summary>
      /// The contents does not fit to the containers data format.
      /// </summary>
      ContainerFormat,
      /// <summary>
      /// The import files format is incompatible to the importers version. Update the data with newer KniConfigure.
      /// </summary>
      IncomatibleFileFormat,
      /// <summary>
      /// The imported elemet is not valid in older version.
      /// </summary>
      OnlyForNewerRelease,
      /// <summary>
      /// It is required to convert the file with a newer KniConfigure before import.
      /// </summary>
      ConvertWithNewGKSRequired,
      /// <summary>
      /// Unexpected runtime problem. Please inform support.
      /// </summary>
      InternalError,
      /// <summary>
      /// The requested machine kind is unsupported by this version.
      /// </summary>
      UnsupportedMachine,
      /// <summary>
      /// The file stream is locked; cannot access network file
      /// </summary>
      StreamLock
    }
    /// <summary>
    /// Informations reported by methods.
    /// </summary>
    public enum InformationType
    {
      /// <summary>
      /// none.
      /// </summary>
      None,
      /// <summary>
      /// Report informations.
      /// </summary>
      ImportInfo,
      /// <summary>
      /// Report element dimensions.
      /// </summary>
      ElementDimension,
      /// <summary>
      /// Report status/type.
      /// </summary>
      TypeInfo
    }
    /// <summary>
    /// Warnings reported by methods.
    /// </summary>
    public enum WarningType
    {
      /// <summary>
      /// A value is invalid and will be ignored.
      /// </summary>
      ValueIgnored,
      /// <summary>
      /// The attribute/value was marked Obsolete.
      /// </summary>
      Obsolete,
      /// <summary>
      /// The detected upper knitting cam check has failed.
      /// </summary>
      KECheckFailed,
      /// <summary>
      /// The detected lower knitting cam check has failed.
      /// </summary>
      CACheckFailed,
      /// <summary>
      /// The detect lower / upper knitting cam check has failed.
      /// </summary>
      MACheckFailed,
      /// <summary>
      /// Machine gauge was changed during a wedge conflict
      /// </summary>
      MachineGaugeChanged
    }

    /// <summary>
    /// Initializes a new reporting cycle.
    /// </summary>
    public static void Init ()
    {
      // Clears every collected item, errors and warnings alike, so a new load starts with an empty
      // report. Nothing is removed between calls, so leaving this out lets earlier loads show in
      // the next report.
      logging.Clear ();
    }
    #endregion

    #region Attributes

    /// <summary>
    /// The collection of logginged messages.
    /// </summary>
    internal static readonly List<ItemBase> logging = new List<ItemBase> ();

    /// <summary>
    /// The collection of logginged messages.
    /// </summary>
    public static IEnumerable<ErrorItem> Errors
    {
      get
      {
        lock (logging)
        {
          // The lock covers only building the query. OfType is deferred, so the list is actually
          // enumerated later by the caller, outside the lock.
          return logging.OfType<ErrorItem> ().Select (entry => entry);
        }
      }
    }
    /// <summary>
    /// The collection of logginged messages.
    /// </summary>
    public static IEnumerable<WarningItem> Warnings
    {
      get
      {
        lock (logging)
        {
          // As with Errors, the query is deferred. Callers that enumerate it again see items added
          // since they got it.
          return logging.OfType<WarningItem> ().Select (entry => entry);
        }
      }
    }

    #endregion

    #region Report CLass

    /// <summary>
    /// Message logging.
    /// </summary>
    public class ItemBase
    {
    }

    /// <summary>
    /// Message logging - Error.
    /// </summary>
    public class ErrorItem : ItemBase
    {
      /// <summary>
      /// Error.
      /// </summary>
      public ErrorType TypeOfError { get; set; }

      /// <summary>
      /// Fatal error.
      /// </summary>
      public bool IsFatal { get; set; }

      /// <summary>
      /// Issue dataset.
      /// </summary>
      public string Item { get; set; }

      /// <summary>
      /// Issue tag.
      /// </summary>
      public string Tag
      {
        get;
        set;
      }

      /// <summary>
      /// Text describing the error.
      /// </summary>
      public string Text
      {
        get;
        set;
      }

      /// <summary>
      /// to string.
      /// </summary>
      /// <returns>A string that represents the current object.</returns>
      public override string ToString ()
      {
        // Null Item or Tag values concatenate as empty text. Text is appended in parentheses only
        // when it is non-empty.
        string s = "Item: " + Item + ", Tag: " + Tag + ", Type: " + TypeOfError.ToString ();
        if (string.IsNullOrEmpty (Text)==false)
        {
          s = s + " (" + Text + ")";
        }
        return s;
      }
    }
    /// <summary>
    /// Message logging - Warning.
    /// </summary>
    public class WarningItem : ItemBase
    {
      /// <summary>
      /// Warning.
      /// </summary>
      public WarningType TypeOfWarning { get; set; }

      /// <summary>
      /// Issue dataset.
      /// </summary>
      public string Item { get; set; } = string.Empty;

      /// <summary>
      /// Issue tag.
      /// </summary>
      public string Tag { get; set; } = string.Empty;

    }
    /// <summary>
    /// Message logging - Information.
    /// </summary>
    public class InformationItem : ItemBase
    {
      /// <summary>
      /// Warning.
      /// </summary>
      public InformationType TypeOfInformation { get; set; }

      /// <summary>
      /// Issue dataset.
      /// </summary>
      public string Item { get; set; } = string.Empty;

    }

    #endregion Report CLass

    #region Creates ErrorReport
    /// <summary>
    /// Creates a FlowDocument report.
    /// </summary>
    /// <param name="report">created report string</param>
    /// <returns>break import process</returns>
    public static bool CreateErrorReport(out string report)
    {
      var sb = new StringBuilder ();
      // Set only while an error or warning paragraph is written. InformationItem entries never set
      // it, so a log holding only information returns false.
      bool fReport = false;

      // The output is XAML markup for a FlowDocument, meant to be parsed by the caller. Item and
      // Tag are escaped before insertion, so a value containing '<' or '&' stays plain text.
      sb.AppendLine ("  <FlowDocument x:Key=\"Sample\" FontFamily=\"Calibri\" FontSize=\"14\" TextAlignment=\"Left\"");
      sb.AppendLine ("    xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
      sb.AppendLine ("    xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">");

      // Add ErrorList Reports:
      if (Errors.Any())
      {
        sb.AppendLine ("  <Paragraph FontSize=\"24\">");
        sb.AppendLine ("    "+ "<Bold>" + "Error:" + "</Bold>");
        sb.AppendLine ("  </Paragraph>");
        foreach(var item in Errors)
        {
          sb.AppendLine ("  <Paragraph FontSize=\"13\">");
          // Each entry becomes one paragraph of the form "*   Item   Tag   Type". Text is not
          // included here, unlike in ErrorItem.ToString.
          sb.AppendLine ($"{"* "}   {System.Security.SecurityElement.Escape (item.Item)}   {System.Security.SecurityElement.Escape (item.Tag)}   {item.TypeOfError}   ");
          sb.AppendLine ("  </Paragraph>");
          fReport = true;
        }
      }
      // Add WarningList Reports:
      if (Warnings.Any ())
      {
        sb.AppendLine ("  <Paragraph FontSize=\"24\">");
        sb.AppendLine ("    " + "<Bold>" + "Warning:" + "</Bold>");
        sb.AppendLine ("  </Paragraph>");
        foreach (var item in Warnings)
        {
          sb.AppendLine ("  <Paragraph FontSize=\"13\">");
          sb.AppendLine ($"{"* "}   {System.Security.SecurityElement.Escape (item.Item)}   {System.Security.SecurityElement.Escape (item.Tag)}   {item.TypeOfWarning}   ");
          sb.AppendLine ("  </Paragraph>");
          fReport = true;
        }
      }
      // The closing tag is always written, so with no items the result is a valid, empty document
      // and the return value is false.
      sb.AppendLine ("  </FlowDocument>");
      report = sb.ToString ();
      return fReport;
    }
    #endregion Creates ErrorReport
  }
}
