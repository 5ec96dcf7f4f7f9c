using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of the partly expanded state of a single pattern.
/// </summary>
public class OpenRasterViewSinglePatternPartlyExpandedViewParameter : OpenRasterViewSinglePatternViewParameterBase
{
    /// <summary>
    /// The partly expanded state the view shows.
    /// </summary>
    public new IExpandedStateData StateData
    {
        get => (IExpandedStateData)base.StateData;
        set => base.StateData = value;
    }

    /// <summary>
    /// The service that expands the part of the pattern the view shows.
    /// </summary>
    public IPartialExpanderService PartialExpanderService { get; set; }
}
