using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the ShapeMark table.
/// </summary>
public interface ITableRefShapeMark :
    ITableRefBase<ITableItemRefShapeMark>
{
    /// <summary>
    /// Gets access to the shape.
    /// </summary>
    [NotNull]
    ISingleShapeData SingleShape { get; }
}
