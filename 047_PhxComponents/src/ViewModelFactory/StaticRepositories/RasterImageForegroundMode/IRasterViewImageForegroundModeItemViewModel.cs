using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

/// <summary>
/// One entry of the fixed list that RasterViewImageForegroundModeViewModel holds.
/// </summary>
public interface IRasterViewImageForegroundModeItemViewModel : IStaticRepositoryItem<RasterViewImageForegroundMode>
{
}
