namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Lists properties within <see cref="ITableItemRefNodeYpi"/>
  /// </summary>
  public enum TableItemRefNodeYpiProperties
  {
    /// <summary>
    /// Contains the key of the corresponding single pattern.
    /// </summary>
    SinglePatternKey,

    /// <summary>
    /// Members from here on have no doc comments. Their implicit values keep counting from
    /// SinglePatternKey at 0.
    /// </summary>
    Description,

    /// <summary>
    /// Left and right members are kept as separate pairs, so each side can be edited and reported
    /// on its own.
    /// </summary>
    EngagingWidthLeft,

    EngagingWidthRight,

    HeightOffsetToLeft,

    HeightOffsetToRight
  }
}
