using Phx.Components.Data.PatternData.State;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the fabric view of a state of a single pattern.
/// </summary>
public abstract class OpenFabricViewParameterBase : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new ISinglePatternStateDataBase StateData
    {
        get => (ISinglePatternStateDataBase)base.StateData;
        set => base.StateData = value;
    }
}
