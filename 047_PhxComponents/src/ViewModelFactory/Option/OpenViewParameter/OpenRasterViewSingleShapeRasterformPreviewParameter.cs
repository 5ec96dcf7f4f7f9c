using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the rasterform preview of a single shape.
/// </summary>
public class OpenRasterViewSingleShapeRasterformPreviewParameter : OpenStateDataViewParameterBase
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
    /// The single shape the rasterform is made from.
    /// </summary>
    public ISingleShapeData SourceSingleShapeData { get; set; }

    /// <summary>
    /// The pattern element holding the rasterform.
    /// </summary>
    public IPatternElementData PatternElementData { get; set; }
}
