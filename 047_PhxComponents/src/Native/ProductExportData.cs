namespace Phx.Components.Native
{
  /// <summary>
  /// Standard = 0 is the value a field holds when no behavior is set.
  /// </summary>
  public enum ControlDataVisualWidthBehaviorKind
  {
    Standard = 0,
    OptimizedForPreview
  }
  public enum ControlDataVisualFixedWidthKind
  {
    /// <summary>
    /// CDZ0 to CDZ4 map to 0 through 4 in declaration order.
    /// </summary>
    CDZ0 = 0,
    CDZ1,
    CDZ2,
    CDZ3,
    CDZ4
  }
}
