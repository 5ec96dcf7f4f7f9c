namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Lists properties within <see cref="ITableItemRefNodeYcli"/>
  /// </summary>
  public enum TableItemRefNodeYcliProperties
  {
    /// <summary>
    /// Contains the key of the corresponding single pattern.
    /// </summary>
    SinglePatternKey,

    /// <summary>
    /// Contains the description of the corresponding single pattern.
    /// </summary>
    Description
  }
}
