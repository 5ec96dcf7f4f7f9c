using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Is published when an attribute of a single shape has been changed in the shape editor's
  /// tables and properties, so that views of that shape can redraw it.
  /// </summary>
  public sealed class ShapeEditorChangeInfoMessage : IEventAggregatorMessage {

    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeEditorChangeInfoMessage" /> class.
    /// </summary>
    /// <param name="singleShape">The changed single shape.</param>
    public ShapeEditorChangeInfoMessage(ISingleShapeData singleShape) {
      SingleShape = singleShape;
    }

    /// <summary>
    /// The changed single shape.
    /// </summary>
    public ISingleShapeData SingleShape {
      get;
    }
  }

}
