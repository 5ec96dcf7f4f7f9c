using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of a pattern element.
/// </summary>
public class OpenRasterViewPatternElementParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new IPatternElementStateData StateData
    {
        get => (IPatternElementStateData)base.StateData;
        set => base.StateData = value;
    }

    /// <summary>
    /// The pattern element whose state the view shows.
    /// </summary>
    public IPatternElementLocalViewModel PatternElementLocalViewModel { get; set; }
}
