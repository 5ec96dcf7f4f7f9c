using System;
using System.IO;
using System.Xml.Linq;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// ExceptionBlob
  /// </summary>
  public sealed class ExceptionBlob {

    /// <summary>
    /// The exception this instance holds
    /// </summary>
    private Exception exception;

    /// <summary>
    /// The exception this instance holds as text
    /// </summary>
    private string exceptionAsText;

    /// <summary>
    /// Gets or sets the exception.
    /// </summary>
    /// <value>The exception.</value>
    public Exception Exception {
      get {
        return exception;
      }

      set {
        // Precondition: value must not be null, because ToString is called on it. Setting it
        // overwrites any earlier text.
        exception = value;
        exceptionAsText = value.ToString();
      }
    }

    /// <summary>
    /// Gets or sets the exception as text.
    /// </summary>
    /// <value>The exception as text.</value>
    public string ExceptionAsText {
      get {
        return exceptionAsText;
      }

      // Setting the text alone leaves Exception untouched. After Load, Exception stays null while
      // the text holds the stored dump.
      set {
        exceptionAsText = value;
      }
    }

    /// <summary>
    /// Gets or sets the user email.
    /// </summary>
    /// <value>The user email.</value>
    public string UserEmail {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the user description.
    /// </summary>
    /// <value>The user description.</value>
    public string UserDescription {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    /// <value>The version.</value>
    public string Version {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the screenshot.
    /// </summary>
    /// <value>The screenshot.</value>
    public byte[] Screenshot {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the kind of the project.
    /// </summary>
    /// <value>The kind of the project.</value>
    public string ProjectKind {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>The data.</value>
    public byte[] Data {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the user project data.
    /// </summary>
    /// <value>The user project data.</value>
    public byte[] UserProjectData {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the name of the user project.
    /// </summary>
    /// <value>The name of the user project.</value>
    public string UserProjectName {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether [project flag].
    /// </summary>
    /// <value><c>true</c> if [project flag]; otherwise, <c>false</c>.</value>
    public bool ProjectFlag {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the system info.
    /// </summary>
    /// <value>The system info.</value>
    public string SystemInfo {
      get;
      set;
    }

    /// <summary>
    /// XML-Data Xelement
    /// </summary>
    /// <value>The x data.</value>
    public XElement XData {
      get {
        // Every element is always written, with null strings as empty elements, so Load finds each
        // one. Byte arrays are Base64, e.g. bytes {1, 2, 3} become "AQID".
        var rootE = new XElement("ExceptionBlob");
        rootE.Add(new XElement("Exception", ExceptionAsText != null ? ExceptionAsText : string.Empty));
        rootE.Add(new XElement("UserEMail", UserEmail != null ? UserEmail : string.Empty));
        rootE.Add(new XElement("UserDescription", UserDescription != null ? UserDescription : string.Empty));
        rootE.Add(new XElement("ProjectKind", ProjectKind != null ? ProjectKind : string.Empty));
        rootE.Add(new XElement("Version", Version != null ? Version : string.Empty));
        rootE.Add(new XElement("Screenshot", Screenshot != null ? Convert.ToBase64String((byte[])Screenshot) : string.Empty));
        rootE.Add(new XElement("UserProjectData", UserProjectData != null ? Convert.ToBase64String((byte[])UserProjectData) : string.Empty));
        rootE.Add(new XElement("UserProjectName", UserProjectName != null ? UserProjectName : string.Empty));
        // A null SystemInfo falls back to SysInfo.SysInfoText, so the blob then describes the
        // machine that serialises it.
        rootE.Add(new XElement("SysInfo", SystemInfo != null ? SystemInfo : SysInfo.SysInfoText));
        rootE.Add(new XElement("Data", Data != null ? Convert.ToBase64String(Data) : string.Empty));
        // XElement writes the bool as "true" or "false", which bool.Parse in Load reads back.
        rootE.Add(new XElement("ProjectFlag", ProjectFlag));
        return rootE;
      }
    }

    /// <summary>
    /// loads the given blob.
    /// </summary>
    /// <param name="blob">The blob.</param>
    internal bool Load(XElement blob) {
      // Load fills only the text, not Exception, because an exception object cannot be rebuilt
      // from XML.
      ExceptionAsText = blob.Element("Exception") != null ? blob.Element("Exception").Value : string.Empty;
      UserEmail = blob.Element("UserEMail") != null ? blob.Element("UserEMail").Value : string.Empty;
      UserDescription = blob.Element("UserDescription") != null ? blob.Element("UserDescription").Value : string.Empty;
      ProjectKind = blob.Element("ProjectKind") != null ? blob.Element("ProjectKind").Value : string.Empty;
      Version = blob.Element("Version") != null ? blob.Element("Version").Value : string.Empty;
      // A missing element gives an empty string, which decodes to an empty array, not null. A null
      // array therefore comes back with zero length. Malformed Base64 throws FormatException.
      Screenshot = Convert.FromBase64String(blob.Element("Screenshot") != null ? blob.Element("Screenshot").Value : string.Empty);
      UserProjectData = Convert.FromBase64String(blob.Element("UserProjectData") != null ? blob.Element("UserProjectData").Value : string.Empty);
      UserProjectName = blob.Element("UserProjectName") != null ? blob.Element("UserProjectName").Value : string.Empty;
      Data = Convert.FromBase64String(blob.Element("Data") != null ? blob.Element("Data").Value : string.Empty);
      SystemInfo = blob.Element("SysInfo") != null ? blob.Element("SysInfo").Value : string.Empty;
      // This requires the ProjectFlag element. There is no fallback: a missing element passes null
      // to bool.Parse, which throws.
      ProjectFlag = bool.Parse(blob.Element("ProjectFlag")?.Value);
      // It always returns true, and failures surface only as exceptions.
      return true;
    }

    /// <summary>
    /// Gets the raw data.
    /// </summary>
    /// <value>The raw data.</value>
    public byte[] RawData {
      get {
        byte[] result;
        using (var ms = new MemoryStream()) {
          // XElement.Save writes UTF-8 with an XML declaration, so RawData holds a complete
          // document.
          XData.Save(ms);
          ms.Flush();
          result = ms.ToArray();
        }
        return result;
      }
    }
  }
}
