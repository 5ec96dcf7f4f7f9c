using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.IGksViews.DrawingTools;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

/// <summary>
/// Single-click tool: the clicked grading point loses all its mirrorings at once, as the remove
/// symmetry command does for the selected points. The targets are the points with a mirroring or
/// axis dependency.
/// </summary>
internal class RemoveSymmetryDrawingTool : PointsDrawingToolBase
{
    public RemoveSymmetryDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, Cursors.Arrow)
    { }

    internal override void Reset()
    {
        base.Reset();
        DrawingTargetsHelper.IdentifyTargetsForRemoveSymmetry(GksViewViewModelBase);
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        using (new TransactionUnit(TransactionId.RemoveSymmetryOfGradingPoints))
        {
            GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.RemoveAllGradingPointMirrorings(gradingPoint.TableItemGradingPointViewModel);
        }

        // In multi-action mode the targets are found again (the point is no target any more);
        // otherwise the default tool takes over.
        if (IsMultiAction)
        {
            DrawingTargetsHelper.IdentifyTargetsForRemoveSymmetry(GksViewViewModelBase);
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }
    }
}
