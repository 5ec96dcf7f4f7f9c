/*
 * Holds the start and end points of one axis line of a single shape, in centimetres by their
 * names, and passes the owning single-shape view model on to the base part class.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.SingleShapeEntities;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

public class OriginPointSymmetryAxisViewModel : SingleShapePartViewModel
{
    public OriginPointSymmetryAxisViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, Point startDataPointInCm, Point endDataPointInCm) : base(gksSingleShapeViewModel)
    {
        this.StartDataPointInCm = startDataPointInCm;
        this.EndDataPointInCm = endDataPointInCm;
    }
    /// <summary>
    /// Both points stay settable, so they can be reassigned after construction.
    /// </summary>
    public Point StartDataPointInCm { get; set; }
    public Point EndDataPointInCm { get; set; }
}
