namespace Phx.Components.Native
{
  /// <summary>
  /// Standard = 0 is the value a field holds when no behavior is set.
  /// </summary>
  public enum ControlDataVisualWidthBehaviorKind
  {
    Standard = 0,
    OptimizedForPreview,
    /// <summary>
    /// The full size raster view's behaviour (its raster image sizes itself to the state).
    /// </summary>
    UsedDataOnly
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
    CDZ4,
    /// <summary>
    /// The widths the raster views' hot keys step the control data columns through, widest first:
    /// Large, Small, Tiny, Micro, then Disabled (the columns hidden).
    /// </summary>
    Large,
    /// <summary>See <see cref="Large"/>.</summary>
    Small,
    /// <summary>See <see cref="Large"/>.</summary>
    Tiny,
    /// <summary>See <see cref="Large"/>.</summary>
    Micro,
    /// <summary>See <see cref="Large"/>.</summary>
    Disabled
  }
}
