using Phx.Components.Business;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of the partly expanded state of a single pattern.
/// </summary>
public class OpenRasterViewSinglePatternPartlyExpandedViewParameter : OpenRasterViewSinglePatternViewParameterBase
{
    /// <summary>
    /// The service that expands the part of the pattern the view shows.
    /// </summary>
    public IPartialExpanderService PartialExpanderService { get; set; }
}
