using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.IGksViews.DrawingTools;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

/// <summary>
/// Single-click tool: the clicked grading point loses all its position dependencies (joins) at
/// once, as the remove join command does for the selected points. The targets are the points with
/// a position dependency.
/// </summary>
internal class RemoveJoinOfPointsDrawingTool : PointsDrawingToolBase
{
    public RemoveJoinOfPointsDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, Cursors.Arrow)
    { }

    internal override void Reset()
    {
        base.Reset();
        DrawingTargetsHelper.IdentifyTargetsForRemoveJoinOfPoints(GksViewViewModelBase);
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        using (new TransactionUnit(TransactionId.RemoveJoinOfGradingPoints))
        {
            GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.RemoveAllGradingPositionDependencies(gradingPoint.TableItemGradingPointViewModel);
        }

        // In multi-action mode the targets are found again (the point is no target any more);
        // otherwise the default tool takes over.
        if (IsMultiAction)
        {
            DrawingTargetsHelper.IdentifyTargetsForRemoveJoinOfPoints(GksViewViewModelBase);
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }
    }
}
