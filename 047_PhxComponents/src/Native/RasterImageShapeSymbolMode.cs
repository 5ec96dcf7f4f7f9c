namespace Phx.Components.Native;

/// <summary>
/// Symbol size for shapes. Zero turns the symbols off.
/// </summary>
public enum RasterImageShapeSymbolMode
{
   NoSymbols                                    = 0,
   SmallSymbols                                 = 1,
   BigSymbols                                   = 2,
   /// <summary>The raster views' shape symbols (set when their raster image is set up).</summary>
   SingleShapeHighLevel                         = 3,
   /// <summary>The full size raster view's shape symbols.</summary>
   RepeatedDraw                                 = 4
}
