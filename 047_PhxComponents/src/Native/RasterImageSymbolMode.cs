namespace Phx.Components.Native;

/// <summary>
/// Zero turns symbols off and one turns them on.
/// </summary>
public enum RasterImageSymbolMode
{
   NoSymbols                                    = 0,
   Symbols                                      = 1,
   /// <summary>The raster views' mode (set when their raster image is set up).</summary>
   SingleShapeNeedleTip                         = 2,
   /// <summary>The full size raster view's mode (the whole state drawn as one bitmap).</summary>
   Bitmap                                       = 3,
   /// <summary>The overview's mode (set when its raster image is set up).</summary>
   Design                                       = 4
}
