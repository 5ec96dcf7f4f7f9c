using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import;

/// <summary>
///   Importable versions
/// </summary>
public enum ImportableVersions
{
    Undefined = 0,
    /// <summary>
    /// The value is the file version number that can be imported, not an ordinal, so keep it equal
    /// to the format version.
    /// </summary>
    ReadableVersion = 37
}

/// <summary>
///   M1 playlist node types
/// </summary>
public enum M1States
{
    /// <summary>
    /// The values are the node type codes stored in the file, so they must not be renumbered.
    /// </summary>
    YarnField        = 108,
    DesignBasic      = 110, KwDesignBasic     = 111,
    DesignForm       = 112, KwDesignForm      = 113,
    ExpandedBasic    = 114, KwExpandedBasic   = 115,
    ExpandedForm     = 116, KwExpandedForm    = 117,
    Preview          = 118, TechnicFirst      = 119,
    TechnicSecond    = 120, TwoPartsFirst     = 121,
    TwoPartsSecond   = 122,
}

/// <summary>
///   ImportResult kinds
/// </summary>
public enum ImportResultKind
{
    Success = 0,
    InvalidFileType,
    FileNotFound,
    VersionUnsupported,
    RequiredTagMissing,
    ExceptionThrown,
    M1plusMissing,
    InvalidStateString,
    Canceled,
    UnspecifiedError,
    MachineTypeIsNotSupported,
    CryptedVersionUnsupported,
    /// <summary>
    /// These two codes are successes too, so code that treats only Success as success will
    /// misreport these imports.
    /// </summary>
    DbImportSuccess,
    KawImportSuccess
}

/// <summary>
///   Defines the interface of an importer
/// </summary>
[Guid("DD75E935-1407-412C-8D7D-BB57BFA6C2FA")]
public interface IImportSPF
{
    /// <summary>
    /// The async and sync variants return the same ImportResult kinds.
    /// </summary>
    Task<ImportResult> ImportPatternAsync(string fileName);

    void TestMethodCallFromUi(IStateDataBase state);
    
    ImportResult ImportPattern(string fileName);

    ImportResult ImportKnittingElement(string fileName);
}

/// <summary>
/// Defines the interface of an MDV importer
/// </summary>
[Guid("78A6A5EB-1912-43D8-9662-01D19FFEF88B")]
public interface IImportMDV
{
    /// <summary>
    /// Occurs when the MDV file has finished importing. 
    /// </summary>
    event EventHandler<ImportResult> Completed;

    /// <summary>
    /// Occurs, when a mdv needs some state data. Passing null cancels the playlist, passing a state creates a playlist
    /// </summary>
    event EventHandler<MdvStateRequestEvent> MdvStateRequest;

    /// <summary>
    /// Starts the import of a MDV File
    /// </summary>
    /// <param name="fileName">File name of the mdv file</param>
    void ImportMdv(string fileName);
    /// <summary>
    /// Path of the temporary file the MDV import writes; read it only after Completed has been
    /// raised.
    /// </summary>
    string TemporarySPFM1File { get; }
}
