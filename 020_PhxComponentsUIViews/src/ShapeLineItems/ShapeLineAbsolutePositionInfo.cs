using System.Windows;

using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// A rasterized point of the shown shape line before it is moved into the panel, with the line
/// that owns it.
/// </summary>
public class ShapeLineAbsolutePositionInfo
{
    public Point AbsPosition { get; set; }

    public ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; set; }
}
