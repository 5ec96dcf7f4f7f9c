/*
 * Declares the raster image background mode repository, which also returns separate item lists for
 * the design view and the technic view configurations.
 */
using System.Collections.Generic;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;

public interface IRasterImageBackgroundModeViewModel : IStaticRepository<IRasterImageBackgroundModeItemViewModel>
{
	IList<IRasterImageBackgroundModeItemViewModel> GetItemsForDesignViewConfiguration();
	IList<IRasterImageBackgroundModeItemViewModel> GetItemsForTechnicViewConfiguration();
}
