using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the raster view of a colour arrangement.
/// </summary>
public class OpenRasterViewCaParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The state the view shows.
    /// </summary>
    public new IColorArrangementStateData StateData
    {
        get => (IColorArrangementStateData)base.StateData;
        set => base.StateData = value;
    }

    /// <summary>
    /// The colour arrangement the view shows.
    /// </summary>
    public IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; set; }

    /// <summary>
    /// The colour whose segment is selected when the view opens; null selects none.
    /// </summary>
    public Key16? ColorKey { get; set; }

    /// <summary>
    /// The span of the colour segment inside the shape that is selected with ColorKey.
    /// </summary>
    public int InsideShapeSpanIndex { get; set; }
}
