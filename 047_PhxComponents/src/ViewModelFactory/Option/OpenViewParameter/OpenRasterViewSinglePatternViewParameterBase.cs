using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens a raster view over one of the states of a single pattern.
/// </summary>
public abstract class OpenRasterViewSinglePatternViewParameterBase : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new ISinglePatternStateDataBase StateData
    {
        get => (ISinglePatternStateDataBase)base.StateData;
        set => base.StateData = value;
    }

    /// <summary>
    /// The single pattern whose state the view shows.
    /// </summary>
    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; set; }
}
