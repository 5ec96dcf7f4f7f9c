namespace Phx.Components.Data
{
  /// <summary>
  /// Round type
  /// </summary>
  public enum RoundingType
  {
    /// <summary>
    /// Round up
    /// </summary>
    RoundUp,

    /// <summary>
    /// Round down
    /// </summary>
    RoundDown,

    /// <summary>
    /// Round commercial
    /// </summary>
    RoundCommercial,
  }
}
