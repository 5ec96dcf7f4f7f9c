namespace Phx.Components.Data
{
  /// <summary>
  /// Needle Action Items properties defined in RepoNeedleActionFilePlugin.cs
  /// </summary>
  public enum RepositoryNeedleActionProperties
  {
    /// <summary>
    /// Values count up from 0; new actions belong after RearNeedleAction.
    /// </summary>
    ItemId = 0,
    ParentId,
    RecycleSourceId,
    RepositoryType,
    IsReadOnly,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    SortDescription,
    Name,
    Thumbnail,
    /// <summary>
    /// Front and rear needle actions are stored as separate properties.
    /// </summary>
    FrontNeedleAction,
    RearNeedleAction
  }
}
