namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of the technic state of a single pattern.
/// </summary>
public class OpenRasterViewSinglePatternTechnicViewParameter : OpenRasterViewSinglePatternViewParameterBase
{
}
