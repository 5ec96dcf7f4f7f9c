namespace Phx.Components.Native;

/// <summary>
/// Zero turns symbols off and one turns them on.
/// </summary>
public enum RasterImageSymbolMode
{
   NoSymbols                                    = 0,
   Symbols                                      = 1
}
