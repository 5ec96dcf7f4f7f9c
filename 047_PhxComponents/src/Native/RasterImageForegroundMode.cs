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
   KnittingElementColors                        = 4,
   /// <summary>
   /// Every cell's foreground in white: the overview window's raster, which shows only the layout
   /// of the pattern under its view frame.
   /// </summary>
   White                                        = 5
}
