using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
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
    /// The stitch position the view is centred on when it opens; null leaves the view where it is.
    /// </summary>
    public Position<ushort>? Offset { get; set; }
}
