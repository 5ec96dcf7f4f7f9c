using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Filter mode to be applied to stitch area without a comment filter function (e.g. Culling, CommentOnly or Tolerance).
/// </summary>
[UsedImplicitly]
public enum FilterMode
{
    /// <summary>
    /// Stitch is to include.
    /// </summary>
    Include,

    /// <summary>
    /// Stitch is to exclude.
    /// </summary>
    Exclude
}
