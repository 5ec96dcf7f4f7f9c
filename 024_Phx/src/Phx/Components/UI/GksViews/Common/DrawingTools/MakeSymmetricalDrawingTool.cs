/*
 * One-click tool that makes a clicked grading point symmetrical by calling Mirror on the grading
 * point business. StartAction performs the whole operation, so the tool has no second click and
 * stores no start point.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class MakeSymmetricalDrawingTool : PointsDrawingToolBase
{
    #region Constructors

    public MakeSymmetricalDrawingTool(GksViewViewModelBase gksViewViewModelBase) 
        : base(gksViewViewModelBase, MouseCursorResource.Mirroring)
    { }

    #endregion Constructors


    #region Methods

    internal void MakeSymmetricalAction(ITableItemGradingPointViewModel gradingPoint)
    {
        // If the shaping business does not implement IShapingGrading, the null-conditional call
        // does nothing, though the transaction is still opened.
        using (new TransactionUnit(TransactionId.TMG_SingleShape_MakeGradingPointSymmetrical))
        {
            (GksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.Mirror(gradingPoint);
        }
    }

    internal override void Reset()
    {
        base.Reset();
        DrawingTargetsHelper.IdentifyTargetsForMakingSymmetrical(GksViewViewModelBase);
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        MakeSymmetricalAction(gradingPoint.TableItemGradingPointViewModel);
        // In multi-action mode only the targets are marked again for the next click, with no full
        // Reset. Otherwise control returns to Pointer.
        if (IsMultiAction)
        {
            DrawingTargetsHelper.IdentifyTargetsForMakingSymmetrical(GksViewViewModelBase);
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = Phx.Components.UI.IGksViews.DrawingTools.DrawingToolKind.Pointer;
        }
    }

    #endregion
}
