/*
 * Applies the warp needle bar option to a drawing view. When the bar is shown, the rear bar height
 * is fitted. When it is hidden, the warp rotation rear bar of any attached raster image gets zero
 * height.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    internal static class RasterViewOptionsUtils
    {
        internal static void FitRasterImageWarpNeedleBar(bool showWarpNeedleBar, DrawingViewViewModelBase drawingViewViewModelBase)
        {
            if (showWarpNeedleBar)
            {
                drawingViewViewModelBase.FitWarpRearBarHeight();
            }
            else
            {
                var rasterImage = drawingViewViewModelBase.RasterImage;
                if (rasterImage != null)
                {
                    rasterImage.RearBars.WarpRotation.Height = 0;
                }
            }
        }
    }
}
