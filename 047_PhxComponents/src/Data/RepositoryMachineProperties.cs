/*
 * Assigns consecutive integers from ItemId 0 to the properties of a machine repository item,
 * ending at ConfigurationTemplateKwFileName 29.
 */
namespace Phx.Components.Data
{
  /// <summary>
  /// Machine Items properties defined in RepoMachineFilePlugin.cs
  /// </summary>
  public enum RepositoryMachineProperties
  {
    ItemId = 0,
    ParentId,
    RecycleSourceId,
    RepositoryType,
    /// <summary>
    /// SortDescription directly follows RepositoryType here, so it is 4, and IsHiddenCps through
    /// IsReadOnly take 8 to 11.
    /// </summary>
    SortDescription,
    Name,
    ShareFilePath,
    FileSchema,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    IsReadOnly,
    Annotation,
    ComponentType,
    CPU,
    CPUVersion,
    DkNo,
    NBWidth,
    DalranixMachineID,
    IPAddress,
    OnlineId,
    SupportedYcTypes,
    SysCount,
    SysDistance,
    Tandem,
    YcTrackCount,
    ConfigurationTemplate,
    ConfigurationTemplateFileName,
    ConfigurationTemplateKw,
    ConfigurationTemplateKwFileName,
  }
}
