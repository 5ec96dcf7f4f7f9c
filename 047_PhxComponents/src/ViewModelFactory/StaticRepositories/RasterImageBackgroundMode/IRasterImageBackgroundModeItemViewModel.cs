using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;

/// <summary>
/// One entry of the fixed list that RasterImageBackgroundModeViewModel holds.
/// </summary>
public interface IRasterImageBackgroundModeItemViewModel : IStaticRepositoryItem<Native.RasterImageBackgroundMode>
{
    bool IsAllowedForViewConfiguration { get; set; }
}
