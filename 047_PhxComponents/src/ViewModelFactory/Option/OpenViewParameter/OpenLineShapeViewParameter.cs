using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using System;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the line shape view of a single shape.
/// </summary>
public class OpenLineShapeViewParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The order the shape belongs to.
    /// </summary>
    public IOrderDataViewModel OrderDataViewModel { get; set; }

    /// <summary>
    /// The Guid of the single shape, as stored with the view options.
    /// </summary>
    public Guid SingleShapeGuid { get; set; }

    /// <summary>
    /// The single shape the view shows.
    /// </summary>
    public ISingleShapeData SingleShapeData { get; set; }
}
