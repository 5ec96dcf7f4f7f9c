/*
 * Lists the outcomes a repository provider call reports, numbered upward from Ok 0; the later
 * members are alias names that reuse an earlier member's value.
 */
namespace Phx.Components.Data
{
  /// <summary>
  /// Result enums of RepositoryProvider.CreateElementFromFile.
  /// </summary>
  public enum RepositoryProviderResult
  {
    Ok = 0,
    AccessDenied,
    DuplicateName,
    Error,
    FolderNotEmpty,
    GuidAlreadyExists,
    NoModule,
    NoColorArrangement,
    NoModuleArrangement,
    NoPatternElement,
    NoMachine,
    NoLineShape,
    NoGradingShape,
    NoYarnType,
    NoYarnTexture,
    NoYarnWithColor,
    Canceled,
    InvalidName,
    NotSupported,
    DirectoryNotFound,
    /// <summary>
    /// The explicit 20 equals the implicit value after DirectoryNotFound at 19, so the values have
    /// no gap.
    /// </summary>
    Offline_OutOfSync = 20,
    /// <summary>
    /// From here on no new values appear; None, OK, Success and AllOk all equal 0, and
    /// Enum.ToString on a shared value may return any of its names.
    /// </summary>
    None = Ok,
    OK = Ok,
    Success = Ok,
    AllOk = Ok,
    ErrorUndefined = Error,
    ErrorAccessDenied = AccessDenied,
    ErrorDirectoryNotFound = DirectoryNotFound,
    ErrorDuplicateName = DuplicateName,
    ErrorFolderNotEmpty = FolderNotEmpty,
    ErrorInvalidName = InvalidName,
    ErrorNoColorArrangement = NoColorArrangement,
    ErrorNoMachine = NoMachine,
    ErrorNoModuleArrangement = NoModuleArrangement,
    ErrorNoPatternElement = NoPatternElement,
    ErrorNoYarnTexture = NoYarnTexture,
    ErrorNoYarnType = NoYarnType,
    ErrorNoYarnWithColor = NoYarnWithColor,
    ErrorNotSupported = NotSupported,
    ErrorIdentifierAlreadyExists = GuidAlreadyExists,
    /// <summary>
    /// ErrorNoKnittingElement shares NoModule's value 6.
    /// </summary>
    ErrorNoKnittingElement = NoModule,
    ErrorProviderOutOfSyncWhileOffline = Offline_OutOfSync,
    /// <summary>
    /// Both out-of-sync aliases resolve to 20.
    /// </summary>
    ErrorOutOfSync = Offline_OutOfSync,
    ErrorSyncCanceled = Canceled,
  }
}
