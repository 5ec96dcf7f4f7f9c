namespace Phx.Components.Native;

/// <summary>
/// Selects how the foreground of each raster cell is coloured. The explicit values keep each mode's
/// number stable.
/// </summary>
public enum RasterImageForegroundMode
{
   Standard                                     = 0,
   YarnColor                                    = 1,
   YarnColorMain                                = 2,
   YarnCarrierColor                             = 3,
   KnittingElementColors                        = 4
}
