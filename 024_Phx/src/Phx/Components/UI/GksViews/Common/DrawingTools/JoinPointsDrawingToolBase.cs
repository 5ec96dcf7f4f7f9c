/*
 * Base for two-click tools that join one grading point to another within one shape host. The first
 * click on a grading point calls StartAction, which marks the tool active, disables undo/redo, and
 * remembers the host and the start point. A later click on a point in that same host calls
 * EndAction, which derived tools override to perform the join before calling back here. Reset
 * re-enables undo/redo and clears the start point, so undo/redo stays off from the first click
 * until Reset runs.
 */
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class JoinPointsDrawingToolBase : PointsDrawingToolBase
{
    #region Field Declarations

    /// <summary>
    /// Backing field that is only changed through IsHorizontal, so the cursor stays in step with
    /// it.
    /// </summary>
    private bool isHorizontal;

    #endregion


    #region Constructors

    public JoinPointsDrawingToolBase(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, MouseCursorResource.ArrangePointsVertical)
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
            if (isHorizontal == value)
            {
                return;
            }
            isHorizontal = value;
            // Horizontal mode shows the horizontal arrange cursor and vertical mode shows the
            // vertical one, which is also the constructor's default.
            Cursor = (isHorizontal) ? MouseCursorResource.ArrangePointsHorizontal : MouseCursorResource.ArrangePointsVertical;
        }
    }

    internal IGksGradingPoint StartGradingPoint { get; set; }

    #endregion Properties


    #region Methods

    /// <summary>
    /// The clicked point is not used here; overrides use it. Multi-action mode resets the tool for
    /// another pair of clicks, and otherwise control returns to the Pointer tool.
    /// </summary>
    internal virtual void EndAction(IGksGradingPoint clickedGradingPoint)
    {
        if (IsMultiAction)
        {
            Reset();
        }
        else
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = Phx.Components.UI.IGksViews.DrawingTools.DrawingToolKind.Pointer;
        }
    }

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs mouseButtonEventArgs)
    {
        if (singleShapeVisualHostBase == null)
        {
            return;
        }
        DrawingVisualViewModeled clickedDrawingVisualViewModeled = singleShapeVisualHostBase.DrawingVisualUnderMouse as DrawingVisualViewModeled;
        IGksGradingPoint clickedGradingPoint = clickedDrawingVisualViewModeled?.SingleShapePartViewModelBase as IGksGradingPoint;
        if (clickedGradingPoint == null)
        {
            return;
        }
        // A click on a host other than the one already being actioned starts a new join from that
        // point, and a click within that host completes the join.
        if (!IsCurrentActionedSingleShapePanel(singleShapeVisualHostBase))
        {
            StartAction(singleShapeVisualHostBase, clickedGradingPoint);
        }
        else
        {
            EndAction(clickedGradingPoint);
        }
    }

    internal override void Reset()
    {
        base.Reset();
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = false;
        StartGradingPoint = null;
    }

    internal override void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint gradingPoint)
    {
        IsActive = true;
        Phx.DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoDisabled = true;
        CurrentActionedSingleShapeVisualHost = singleShapeVisualHostBase;
        StartGradingPoint = gradingPoint;
    }

    #endregion
}
