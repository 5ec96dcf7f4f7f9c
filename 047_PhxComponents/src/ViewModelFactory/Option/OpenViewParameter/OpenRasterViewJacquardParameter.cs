using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of a jacquard pattern element.
/// </summary>
public class OpenRasterViewJacquardParameter : OpenStateDataViewParameterBase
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
    /// The jacquard pattern element the view shows.
    /// </summary>
    public IMcJacquardPatternElementData McJacquardPatternElement { get; set; }

    /// <summary>
    /// The single pattern whose knit program uses the jacquard file the view edits: saving the file
    /// marks that knit program as modified. Null when the file is opened on its own (as the main
    /// window of a jacquard file opens it).
    /// </summary>
    public ISinglePatternData? SourceSinglePatternData { get; set; }
}
