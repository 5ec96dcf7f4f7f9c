using Phx.Components.Data.PatternData.State;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of a pattern element for search and replace.
/// </summary>
public class OpenSearchAndReplaceRasterViewPatternElementParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new IPatternElementStateData StateData
    {
        get => (IPatternElementStateData)base.StateData;
        set => base.StateData = value;
    }
}
