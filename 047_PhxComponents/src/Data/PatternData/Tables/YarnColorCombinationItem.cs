namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Struct for storing information for adding a row to item color combination collection
  /// </summary>
  public struct YarnColorCombinationItem
  {
    /// <summary>
    /// Yarn color need
    /// </summary>
    public Key16 YarnColorKey;

    /// <summary>
    /// Is main color
    /// </summary>
    public bool IsMainColor;

    /// <summary>
    /// Color Schema need
    /// </summary>
    public Key16 ColorSchemaKey;
  }
}
