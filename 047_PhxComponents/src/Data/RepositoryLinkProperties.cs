namespace Phx.Components.Data
{
  /// <summary>
  /// Link Items properties defined in RepoLinkFilePlugin.cs
  /// </summary>
  public enum RepositoryLinkProperties
  {
    /// <summary>
    /// Values follow declaration order from 0; append rather than insert.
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
    TargetId,
    /// <summary>
    /// Marks whether TargetId points to a folder rather than an item.
    /// </summary>
    IsFolderLink
  }
}
