namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of the design state of a single pattern.
/// </summary>
public class OpenRasterViewSinglePatternDesignViewParameter : OpenRasterViewSinglePatternViewParameterBase
{
}
