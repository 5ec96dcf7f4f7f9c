using System.Windows.Input;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

/// <summary>
/// Base of the tools that act on a grading point clicked in a single shape host (make symmetrical,
/// mirror, join points): a left click on a grading point starts the tool's action on it; clicks on
/// anything else are ignored. Tools of two steps override the click to end their action.
/// </summary>
internal abstract class PointsDrawingToolBase : DrawingToolBase
{
    protected PointsDrawingToolBase(GksViewViewModelBase gksViewViewModelBase, Cursor cursor)
        : base(gksViewViewModelBase, cursor)
    { }

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
    {
        if (singleShapeVisualHost?.DrawingVisualUnderMouse is DrawingVisualViewModeled { SingleShapePartViewModelBase: IGksGradingPoint clickedGradingPoint })
        {
            StartAction(singleShapeVisualHost, clickedGradingPoint);
        }
    }

    internal abstract void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint);
}
