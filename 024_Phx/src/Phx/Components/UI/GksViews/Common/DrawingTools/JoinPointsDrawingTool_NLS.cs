/*
 * Join-points tool for the line shape view. It uses the same two-click flow and join call as the
 * GKS variant, but its target marking goes through the NLS helper methods.
 */
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Views.LineShapeView;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class JoinPointsDrawingTool_NLS : JoinPointsDrawingToolBase
{
    #region Constructors

    public JoinPointsDrawingTool_NLS(GksViewViewModelBase gksViewViewModelBase) 
        : base(gksViewViewModelBase)
    { }

    #endregion Constructors


    #region Methods

    internal override void EndAction(IGksGradingPoint clickedGradingPoint)
    {
        using (new TransactionUnit(TransactionId.GradingPointBusiness_JoinGradingPoints_RelativePosition))
        {
            // Joins the remembered start point to the clicked point in the chosen orientation.
            // base.EndAction then resets the tool for another pair or returns control to Pointer.
            GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.JoinGradingPoints(StartGradingPoint.TableItemGradingPointViewModel, clickedGradingPoint.TableItemGradingPointViewModel, IsHorizontal);
        }
        base.EndAction(clickedGradingPoint);
    }

    internal override void Reset()
    {
        base.Reset();
        // The view model is cast to LineShapeViewViewModel for the NLS step-one marking, and any
        // other view model type is passed on as null.
        DrawingTargetsHelper.IdentifyTargetsForJoinPointsStep1_NLS(GksViewViewModelBase as LineShapeViewViewModel, IsHorizontal);
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        // The base call runs first so StartGradingPoint holds the clicked point before step two
        // marks targets relative to it.
        base.StartAction(singleShapeVisualHostBase, gradingPoint);
        DrawingTargetsHelper.IdentifyTargetsForJoinPointsStep2_NLS(GksViewViewModelBase, StartGradingPoint, IsHorizontal);
    }

    #endregion
}
