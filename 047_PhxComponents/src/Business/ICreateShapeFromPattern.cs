/*
 * Creates a shape from a pattern, driven by a parameter object, and can add missing shape symbols
 * from the same parameters. It also provides helpers for border update ranges and for the geometry
 * points of a raster element. The single pattern view model is set through a property.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

    [Guid("7EEA4976-DDCE-492A-A7B5-5EE30CF08395")]
    public interface ICreateShapeFromPattern
    {
        void CreateShape(ICreateShapeFromPatternParameter createShapeFromPatternParameter);
        void AddMissingShapeSymbols(ICreateShapeFromPatternParameter createShapeFromPatternParameter);

        List<RasterElementExchangeData> GetBorderDataUpdateRanges(RasterformUpdateFilter updateFilter, RasterformUpdateParameter updateParameter);
        ISinglePatternDataViewModel SinglePatternDataViewModel { get; set; }
        List<Position<int>> GetRasterElementGeometryPointList(Data.PatternData.State.IStateDataBase stateDataBase, Position<int> rasterPatternElementPosition);
    }
}
