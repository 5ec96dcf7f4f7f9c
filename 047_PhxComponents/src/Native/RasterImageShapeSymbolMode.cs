namespace Phx.Components.Native;

/// <summary>
/// Symbol size for shapes. Zero turns the symbols off.
/// </summary>
public enum RasterImageShapeSymbolMode
{
   NoSymbols                                    = 0,
   SmallSymbols                                 = 1,
   BigSymbols                                   = 2
}
