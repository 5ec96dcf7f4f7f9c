/*
 * Three-click tool that mirrors grading points across an axis through a chosen point, all within
 * one shape host. The first click (StartAction) stores the start point, disables undo/redo and
 * marks the step-two targets. The second click (MiddleAction) stores the axis point and marks the
 * step-three targets. The third click (EndAction) calls the mirror operation in a transaction,
 * then resets the tool or returns to Pointer. After each handled click the clicked part is removed
 * from the current drawing targets, and Reset clears both stored points, re-enables undo/redo and
 * marks the step-one targets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class MirrorPointsOnAnyPointAxisDrawingTool : PointsDrawingToolBase
{
    #region Field Declarations

    private bool isHorizontal;

    #endregion


    #region Constructors

    public MirrorPointsOnAnyPointAxisDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, MouseCursorResource.MirrorPointsHorizontalOnOtherPoint)
    { }

    #endregion Constructors


    #region Properties

    internal bool IsHorizontal
    {
        get
        {
            return isHorizontal;
        }
        set
        {
            if(isHorizontal == value)
            {
                return;
            }
            isHorizontal = value;
            // Switching the mode also swaps between the two mirror-on-other-point cursors.
            Cursor = (isHorizontal) ? MouseCursorResource.MirrorPointsVerticalOnOtherPoint : MouseCursorResource.MirrorPointsHorizontalOnOtherPoint;
        }
    }

    /// <summary>
    /// The point chosen by the first click; it is null before StartAction and after Reset.
    /// </summary>
    private IGksGradingPoint StartGradingPoint { get; set; }

    /// <summary>
    /// The axis point from the second click. Whether it is null decides if the next click in the
    /// same host is treated as the second click or the third.
    /// </summary>
    private IGksGradingPoint MirrorAxisGradingPoint { get; set; }

    #endregion Properties


    #region Methods

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
    {
        GksSingleShapeVisualHost singleShapeVisualHostGks = singleShapeVisualHost as GksSingleShapeVisualHost;
        if (singleShapeVisualHostGks == null)
        {
            return;
        }
        DrawingVisualViewModeled clickedDrawingVisualViewModeled = singleShapeVisualHostGks.DrawingVisualUnderMouse as DrawingVisualViewModeled;
        IGksGradingPoint clickedGradingPoint = clickedDrawingVisualViewModeled?.SingleShapePartViewModelBase as IGksGradingPoint;

        if (clickedGradingPoint == null)
        {
            return;
        }
        // The click is routed as follows: a click on a new host starts the sequence, and in the
        // actioned host a missing axis point means the middle step, otherwise the final step. For
        // example, clicks on A, B and C in one host pass A, C and B, in that order, to
        // MirrorGradingPointOnGradingPointAxis.
        if (!IsCurrentActionedSingleShapePanel(singleShapeVisualHostGks))
        {
            StartAction(singleShapeVisualHostGks, clickedGradingPoint);
        }
        else if (MirrorAxisGradingPoint == null)
        {
            MiddleAction(clickedGradingPoint);
        }
        else
        {
            EndAction(clickedGradingPoint);
        }

        //deactivate drawing target that shows the actioned target
        List<SingleShapePartViewModel> targets = GksViewViewModelBase.SingleShapePartDrawingTargets.ToList();
        targets.Remove(clickedDrawingVisualViewModeled.SingleShapePartViewModelBase);
        GksViewViewModelBase.SingleShapePartDrawingTargets = targets;
    }

    internal override void Reset()
    {
        base.Reset();
        StartGradingPoint = null;
        MirrorAxisGradingPoint = null;
        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsOnAnyAxisStep1(GksViewViewModelBase, IsHorizontal);
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = false;
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        IsActive = true;

        //Prevent transactions of the underlying operations
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = true;
        CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
        StartGradingPoint = gradingPoint;
        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsOnAnyAxisStep2(GksViewViewModelBase, StartGradingPoint, IsHorizontal);
    }

    private void MiddleAction(IGksGradingPoint gradingPoint)
    {
        MirrorAxisGradingPoint = gradingPoint;
        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsOnAnyAxisStep3(GksViewViewModelBase, StartGradingPoint, MirrorAxisGradingPoint, IsHorizontal);
    }

    private void EndAction(IGksGradingPoint clickedGradingPoint)
    {
        using(new TransactionUnit(TransactionId.GradingPointBusiness_JoinGradingPoints_RelativePosition))
        {
            (GksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.MirrorGradingPointOnGradingPointAxis(StartGradingPoint.TableItemGradingPointViewModel, clickedGradingPoint.TableItemGradingPointViewModel, MirrorAxisGradingPoint.TableItemGradingPointViewModel, !IsHorizontal);
        }
        // Multi-action mode resets the tool for a new three-click sequence; otherwise control
        // returns to Pointer.
        if(IsMultiAction)
        {
            Reset();
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = Phx.Components.UI.IGksViews.DrawingTools.DrawingToolKind.Pointer;
        }
    }

    #endregion
}
