namespace Phx.Components.Data.Repository
{
  /// <summary>
  /// Backed by byte so the value fits a single byte; Default = 0 is what an unset field reads as.
  /// </summary>
  public enum ActiveViewType : byte
  {
    Default = 0,
    Symbol,
    List,
    Details,
  };

  // Gets/sets KnitRepositoryData (Set only provided by GetIndex)
  // Requests the complete list of all elements in repository (non
  // recursive)
  public enum TelegramCommand
  {
    /// <summary>
    /// GetIndex is 0, so a telegram whose command was never set reads as GetIndex.
    /// </summary>
    GetIndex = 0,

    // Index management
    // Add - Only the "Dalranix" Repository can withstand this call.
    // All other are only reading repositories. This is one reason for
    // implementing each Repository type as it's own class.
    AddIndex,

    // Change and remove are do-it-yourself functions of a remote surfer.
    ChangeIndex,
    RemoveIndex,

    // Element management
    AddElement,
    /// <summary>
    /// Both Get commands return at most the first 30kB of an element, so callers needing the whole
    /// element cannot rely on a single response.
    /// </summary>
    GetElementMetaData, // Only the first 30kB of a element are fed back.
    GetElementContent,  // Only the first 30kB of a element are fed back.
    SetElementMetaData,
    SetElementContent,
    RemoveElement,

    // Status Commands
    // The status request answers with the status data of the repository.
    GetRepositoryStatus,
    GetChangeTelegram,

    // The dialog has to stay open until this telegram has been processed
    // in the responses.
    GetUpdate,

    // During waiting for any response, you can order to cancel the process.
    // The dialog opening will be closed by the cancel function, so this telegram
    // will not be followed by any response.
    Cancel,
  };

  public enum TelegramResponse
  {
    /// <summary>
    /// Ok = 0 means a response with no explicit result reads as success.
    /// </summary>
    Ok = 0,
    Error
  };

  public enum CommandParameter
  {
    ItemId = 0,
    Content,
    Authentification,
    ChangeInfo,
    ChangeNumber,
  }

  public enum ResponseParameter
  {
    ItemId = 0,
    Content,
    StatusChangeNumber,
    StatusPackageVersion,
    StatusIsReadOnly,
  }

  public enum ErrorParameter
  {
    Reason = 0,
  }

  /// <summary>
  /// ErrorReason values are positional; add new reasons at the end so older peers still decode
  /// existing numbers the same way.
  /// </summary>
  public enum ErrorReason
  {
    UnknownCommand = 0,
    NoEntriesInIndex,
    ParameterErrorNoIndexId,
    ParameterErrorIndexIdNotFound,
    ParameterErrorNoContent,
    TelegramLoadFailed,
    ParameterErrorNoChangeNumber,
    ParameterErrorChangeNumberNotFound,
    AccessDenied,
    ServerOffline,
  };


  /// <summary>
  /// Default = 0 sits apart from Off and On, so an unset value can be told apart from an explicit
  /// choice.
  /// </summary>
  public enum PreviewStateType : byte
  {
    Default = 0,
    Off,
    On,
  };

  public enum FabricThumbnailStateType : byte
  {
    Default = 0,
    Off,
    On,
  };


  public enum SortDirectionType
  {
    Default = 0,
    Ascending,
    Descending,
  };

  public enum SortPropertyType
  {
    Default = 0,
    Name,
    RepositoryType,
    LastModify,
    DateCreated,
    ModuleType,
    ModuleSubType,
    ObjectSize,
    Author,
    SortIndex,
  };

  /// <summary>
  /// Members carry no explicit values, so Dalranix is 0 and is what an unset Kind reads as.
  /// </summary>
  public enum FileRepositoryKind
  {
    Dalranix,
    Customer,
    Shadow,
    Server,
    Share,
  }
}
