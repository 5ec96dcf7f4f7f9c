/*
 * Join-points tool for the GKS view. It adds target marking for each step, and the actual join, to
 * the base two-click flow.
 */
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class JoinPointsDrawingTool_GKS : JoinPointsDrawingToolBase
{
    #region Constructors

    public JoinPointsDrawingTool_GKS(GksViewViewModelBase gksViewViewModelBase) 
        : base(gksViewViewModelBase)
    { }

    #endregion Constructors


    #region Methods

    internal override void EndAction(IGksGradingPoint clickedGradingPoint)
    {
        // The join runs in its own transaction while undo/redo is still disabled from StartAction.
        // base.EndAction then either resets the tool or returns control to Pointer.
        using (new TransactionUnit(TransactionId.GradingPointBusiness_JoinGradingPoints_RelativePosition))
        {
            GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.JoinGradingPoints(StartGradingPoint.TableItemGradingPointViewModel, clickedGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
        }
        base.EndAction(clickedGradingPoint);
    }

    internal override void Reset()
    {
        base.Reset();
        // Marks the first-click candidates after base.Reset has cleared the start point.
        DrawingTargetsHelper.IdentifyTargetsForJoinPointsStep1(GksViewViewModelBase, IsHorizontal);
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        // The base call comes first so that StartGradingPoint is set before the step-two targets
        // are computed from it.
        base.StartAction(singleShapeVisualHostBase, gradingPoint);
        DrawingTargetsHelper.IdentifyTargetsForJoinPointsStep2(GksViewViewModelBase, StartGradingPoint, IsHorizontal);
    }

    #endregion
}
