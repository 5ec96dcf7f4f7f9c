/*
 * Two-click tool that mirrors the grading point clicked first onto the one clicked second, through
 * GradingPointBusiness.MirrorTo. The first click in a GKS host stores the start point, marks the
 * tool active and marks the step-two targets. A further click in the same host performs the mirror
 * inside a transaction. Reset clears the start point, the active flag and the actioned host
 * itself, then marks the step-one targets; this tool leaves the undo/redo flag untouched.
 */
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.Data;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class MirrorPointsVerticalOnOriginAxisDrawingTool : PointsDrawingToolBase
{
    #region Field Declarations

    /// <summary>
    /// The point from the first click; it is null while the tool waits for that click.
    /// </summary>
    private IGksGradingPoint startGradingPoint;
    #endregion


    #region Constructors

    public MirrorPointsVerticalOnOriginAxisDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, MouseCursorResource.MirroringCustom)
    { }

    #endregion Constructors


    #region Methods

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
    {
        GksSingleShapeVisualHost singleShapeVisualHostGks = singleShapeVisualHost as GksSingleShapeVisualHost;
        if (singleShapeVisualHostGks == null)
        {
            return;
        }
        DrawingVisualViewModeled clickedDrawingVisualViewModeled = singleShapeVisualHostGks.DrawingVisualUnderMouse as DrawingVisualViewModeled;
        IGksGradingPoint gradingPoint = clickedDrawingVisualViewModeled?.SingleShapePartViewModelBase as IGksGradingPoint;
        if (gradingPoint == null)
        {
            return;
        }
        // A click outside the actioned host starts a new mirror from that point, and a click
        // inside it completes the current mirror.
        if (!IsCurrentActionedSingleShapePanel(singleShapeVisualHostGks))
        {
            StartAction(singleShapeVisualHostGks, gradingPoint);
        }
        else
        {
            EndAction(gradingPoint);
        }
    }

    internal override void Reset()
    {
        startGradingPoint = null;
        IsActive = false;
        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsVerticalOnOriginAxisStep1(GksViewViewModelBase);
        CurrentActionedSingleShapeVisualHost = null;
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint clickedGradingPoint)
    {
        IsActive = true;
        CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
        startGradingPoint = clickedGradingPoint;
        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsVerticalOnOriginAxisStep2(GksViewViewModelBase, startGradingPoint);
    }

    private void EndAction(IGksGradingPoint gradingPoint)
    {
        using (new TransactionUnit(TransactionId.GradingPointBusiness_MirrorTo))
        {
            (GksViewViewModelBase.ShapingBusiness as IShapingGrading)?.GradingPointBusiness.MirrorTo(startGradingPoint.TableItemGradingPointViewModel, gradingPoint.TableItemGradingPointViewModel);
        }

        // Multi-action mode resets the tool for another pair of clicks; otherwise control returns
        // to Pointer.
        if (IsMultiAction)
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
