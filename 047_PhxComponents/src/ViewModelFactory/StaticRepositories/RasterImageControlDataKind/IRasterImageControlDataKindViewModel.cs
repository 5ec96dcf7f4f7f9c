/*
 * Static repository of raster image control data kind items, with a filtered list and lookup by
 * native enum value.
 */
using System.Collections.Generic;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind
{
    public interface IRasterImageControlDataKindViewModel : IStaticRepository<IRasterImageControlDataKindItemViewModel>
    {
        IList<IRasterImageControlDataKindItemViewModel> GetItemsForDesignViewConfiguration();

        /// <summary>
        /// The parameter type is fully qualified because the simple name here resolves to the
        /// enclosing namespace.
        /// </summary>
        IRasterImageControlDataKindItemViewModel GetItem(Phx.Components.Native.RasterImageControlDataKind rasterImageControlDataKind);
    }
}
