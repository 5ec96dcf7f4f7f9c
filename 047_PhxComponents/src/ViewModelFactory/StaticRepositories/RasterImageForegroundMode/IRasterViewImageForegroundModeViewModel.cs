using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

/// <summary>
/// Fixed list of the raster view image foreground modes.
/// </summary>
public interface IRasterViewImageForegroundModeViewModel : IStaticRepository<IRasterViewImageForegroundModeItemViewModel>
{
}
