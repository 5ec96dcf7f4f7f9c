using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.IGksViews.DrawingTools;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

/// <summary>
/// Four-click tool: the start point of the left fabric piece, the start point of the right one,
/// the end point of the left one and the end point of the right one; the fourth click combines
/// the two pieces into a new one, placed at the position of that click. Each step shows the
/// points the grading business allows next.
/// </summary>
internal class CombineFabricPiecesDrawingTool : PointsDrawingToolBase
{
    private IGksGradingPoint leftStartGradingPoint;
    private IGksGradingPoint rightStartGradingPoint;
    private IGksGradingPoint leftEndGradingPoint;

    public CombineFabricPiecesDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, Cursors.Arrow)
    { }

    internal override void Reset()
    {
        base.Reset();
        // Turns undo back on after the first click turned it off, also on a cancel halfway.
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = false;
        leftStartGradingPoint = null;
        rightStartGradingPoint = null;
        leftEndGradingPoint = null;
        DrawingTargetsHelper.IdentifyTargetsForCombineFabricPiecesStep1(GksViewViewModelBase);
    }

    /// <summary>
    /// Takes the clicked point as the next of the four points; the points lie in different fabric
    /// pieces, so the clicks need not be in one panel.
    /// </summary>
    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        if (leftStartGradingPoint == null)
        {
            IsActive = true;
            // Undo and redo stay off while points are held, as in the other tools of more steps.
            Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = true;
            CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
            leftStartGradingPoint = gradingPoint;
            DrawingTargetsHelper.IdentifyTargetsForCombineFabricPiecesStep2(GksViewViewModelBase, leftStartGradingPoint);
        }
        else if (rightStartGradingPoint == null)
        {
            rightStartGradingPoint = gradingPoint;
            DrawingTargetsHelper.IdentifyTargetsForCombineFabricPiecesStep3(GksViewViewModelBase, leftStartGradingPoint);
        }
        else if (leftEndGradingPoint == null)
        {
            leftEndGradingPoint = gradingPoint;
            DrawingTargetsHelper.IdentifyTargetsForCombineFabricPiecesStep4(GksViewViewModelBase, rightStartGradingPoint);
        }
        else
        {
            EndAction(gradingPoint);
        }
    }

    private void EndAction(IGksGradingPoint rightEndGradingPoint)
    {
        using (new TransactionUnit(TransactionId.TMG_FabricPiece_CombineFabricPieces))
        {
            (GksViewViewModelBase.ShapingBusiness as IShapingGrading)?.FabricPieceBusiness.CombineFabricPieces(leftStartGradingPoint.TableItemGradingPointViewModel,
                leftEndGradingPoint.TableItemGradingPointViewModel,
                rightStartGradingPoint.TableItemGradingPointViewModel,
                rightEndGradingPoint.TableItemGradingPointViewModel,
                GksViewViewModelBase.MouseButtonActionPositionInScaleUnit);
        }

        if (IsMultiAction)
        {
            Reset();
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }
    }
}
