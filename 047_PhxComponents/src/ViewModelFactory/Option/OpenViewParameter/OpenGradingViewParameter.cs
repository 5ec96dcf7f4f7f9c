using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the grading view of a shape collection.
/// </summary>
public class OpenGradingViewParameter : OpenViewParameterBase
{
    /// <summary>
    /// The shape collection the view grades.
    /// </summary>
    public IShapeCollection ShapeCollection { get; set; }
}
