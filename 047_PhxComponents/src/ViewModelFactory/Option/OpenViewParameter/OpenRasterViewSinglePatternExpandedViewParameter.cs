using Phx.Components.Business;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of the expanded state of a single pattern.
/// </summary>
public class OpenRasterViewSinglePatternExpandedViewParameter : OpenRasterViewSinglePatternViewParameterBase
{
    /// <summary>
    /// The registration that keeps the expanded state up to date while the view is open.
    /// </summary>
    public IUpdateExpandedStateRegisterToken UpdateExpandedStateRegisterToken { get; set; }
}
