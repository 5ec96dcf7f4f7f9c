/*
 * Declares a repository item for raster image control data kinds, keyed by a nullable native kind,
 * with an icon, a selectable flag and its control data group given both as a kind and as an item
 * view model.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;
using Native = Phx.Components.Native;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;

public interface IRasterImageControlDataKindItemViewModel : IStaticRepositoryItem<Native.RasterImageControlDataKind?>, IIndicatorWithIconResourceViewModel
{
	ControlDataGroupKind ControlDataGroupKind { get; }
	bool IsSelectable { get; }
	IControlDataGroupKindItemViewModel ControlDataGroupKindItemViewModel { get; }
}
