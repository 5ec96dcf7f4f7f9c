/*
 * Declares a rasterform check and two UpdateRasterform overloads, one for a single-pattern view
 * model and one for a local pattern-element view model. All three return bool.
 */
using System.Runtime.InteropServices;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.Business
{
    [Guid("D11400F3-9A2A-4443-9595-493E89A8814B")]
    public interface IUpdateRasterformBorderData
    {
        bool CheckRasterform(ISinglePatternDataViewModel singlePatternDataViewModel);

        /// <summary>
        /// updateSuccessful is a plain input, not an out parameter, and the filter is null when
        /// omitted.
        /// </summary>
        bool UpdateRasterform(ISinglePatternDataViewModel singlePatternDataViewModel, RasterformUpdateParameter rasterformUpdateParameter, bool updateSuccessful, RasterformUpdateFilter rasterformUpdateFilter = null);

        bool UpdateRasterform(IPatternElementLocalViewModel patternElementLocalViewModel, RasterformUpdateParameter updateParameter, bool updateSuccessful, RasterformUpdateFilter filterData = null);
    }
}
