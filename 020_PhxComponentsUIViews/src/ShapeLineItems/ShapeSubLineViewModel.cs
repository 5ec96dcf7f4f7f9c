using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// One drawn piece of the shown shape line: the points that belong to one (main or sub) line,
/// in the line's colour.
/// </summary>
public class ShapeSubLineViewModel : ViewModelBase
{
    public ShapeSubLineViewModel(ITableItemShapeLineViewModel tableItemShapeLineViewModel, IEnumerable<Point> points, Brush brush)
    {
        TableItemShapeLineViewModel = tableItemShapeLineViewModel;
        // A copy: the caller clears and refills its list for the next piece.
        Points = new PointCollection(points);
        Brush = brush;
    }

    /// <summary>
    /// The line the points belong to; null when the rasterized key matched no line.
    /// </summary>
    public ITableItemShapeLineViewModel TableItemShapeLineViewModel { get; }

    public PointCollection Points { get; }

    public Brush Brush { get; }
}
