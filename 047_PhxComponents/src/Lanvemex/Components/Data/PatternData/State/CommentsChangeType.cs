namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Specifies a change type for comments.
/// </summary>
public enum CommentsChangeType
{
    /// <summary>
    /// A comment was added.
    /// </summary>
    Added,
    /// <summary>
    /// A comment was removed.
    /// </summary>
    Removed
}
