/*
 * Foreground modes for a raster image view, with Standard first and therefore zero.
 */
namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode
{
    public enum RasterViewImageForegroundMode
    {
        Standard,
        YarnColor,
        YarnColorMain,
        YarnCarrierColor,
        KnittingElementColors,
        Disabled,
    }
}
