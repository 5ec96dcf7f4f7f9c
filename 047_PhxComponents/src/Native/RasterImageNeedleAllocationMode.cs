/*
 * Explicit values 0 to 2. NoSymbols (0) is also the enum's default value.
 */
namespace Phx.Components.Native;

public enum RasterImageNeedleAllocationMode
{
   NoSymbols                                    = 0,
   SymbolsLikePhx                               = 1,
   SymbolsLikeM1                                = 2
}
