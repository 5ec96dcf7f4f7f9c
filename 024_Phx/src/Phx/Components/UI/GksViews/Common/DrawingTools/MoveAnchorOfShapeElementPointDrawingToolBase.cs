/*
 * Drags an anchor by forwarding mouse-movement deltas to a move action, then hands the release
 * point to a subclass to finish the move. Init stores the anchor and the starting mouse position
 * and activates the tool. Each mouse move hit-tests while skipping the anchor itself. If a grading
 * point is under the cursor, the position snaps onto it. The difference from the previous position
 * is then passed to MoveAction. Releasing over a grading point calls the subclass's EndAction;
 * releasing anywhere else resets the tool and switches back to the pointer tool.
 */
using JetBrains.Annotations;
using Phx.Components.UI.GksViews.Common.Actions;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Util.Debug;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.IGksViews.DrawingTools;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal abstract class MoveAnchorOfShapeElementPointDrawingToolBase : DrawingToolBase
{
    #region private fields
    /// <summary>
    /// Mouse position from the previous event, in host coordinates and after snapping. Each delta
    /// is measured from this value, so Init has to seed it with the position at drag start.
    /// </summary>
    private Point lastPosition;
    #endregion private fields

    #region protected properties
    /// <summary>
    /// The anchor being dragged. It is also passed as the visual to skip in hit testing, so the
    /// cursor never snaps onto the dragged anchor itself.
    /// </summary>
    [CanBeNull] public Anchor Anchor { get; private set; }
    /// <summary>
    /// OnMouseMoveFromHost uses this without a null check, so a subclass has to assign it before
    /// the first mouse move arrives.
    /// </summary>
    [CanBeNull] protected MoveAnchorOfShapeElementPointActionBase MoveAction { get; set; }
    #endregion protected properties

    #region protected methods

    /// <summary>
    /// Passes no cursor to the base.
    /// </summary>
    protected MoveAnchorOfShapeElementPointDrawingToolBase([NotNull] GksViewViewModelBase gksViewViewModelBase) : base(gksViewViewModelBase, null) { }
    #endregion protected methods

    #region public methods
    /// <summary>
    /// Must be called before mouse moves reach the tool, because it sets the reference position for
    /// the first delta.
    /// </summary>
    public virtual void Init(Anchor anchor, Point currentMousePosition)
    {
        this.Anchor = anchor;
        this.lastPosition = currentMousePosition;
        this.IsActive = true;
    }
    #endregion public methods

    #region internal methods

    /// <summary>
    /// Removes the skipped visual from the shared hit list and keeps only visuals marked as
    /// targets. It then prefers an Anchor, then an OriginShapeMark, then any other target, and
    /// returns null if none remain. For example, a list of [line, mark, anchor] yields the anchor.
    /// </summary>
    protected override DependencyObject GetIndividualHitTestResultObject(DrawingVisualBase skipDrawingVisualBase)
    {
        CustomHitTestResultList.Remove(skipDrawingVisualBase);

        var visibleDrawingvisuals = CustomHitTestResultList.OfType<DrawingVisualBase>().Where(d => d.DrawingVisualState.IsTarget).ToList();

        return visibleDrawingvisuals.OfType<Anchor>().FirstOrDefault() ?? visibleDrawingvisuals.OfType<OriginShapeMark>().FirstOrDefault() ??
               (DependencyObject)visibleDrawingvisuals.FirstOrDefault();
    }

    internal override void OnMouseLeftButtonUpFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonUpFromHost(singleShapeVisualHostBase, e);

        // Only a release over a visual whose part view model is a grading point completes the
        // move.
        if (singleShapeVisualHostBase.DrawingVisualUnderMouse is DrawingVisualViewModeled { SingleShapePartViewModelBase: IGksGradingPoint clickedPointViewModel })
        {
            EndAction(clickedPointViewModel);
        }
        else
        {
            Reset();
        }
    }

    internal override void OnMouseMoveFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseEventArgs e)
    {
        e.Handled = true;

        var currentMousePosition = e.GetPosition(singleShapeVisualHost);

        // The dragged anchor is excluded, so the hit test can only return other visuals.
        var drawingVisualTarget = (DrawingVisualViewModeled) this.HitTestAndHighlightingNew(singleShapeVisualHost, currentMousePosition, this.Anchor);
        if (drawingVisualTarget != null)
        {
            switch (drawingVisualTarget.SingleShapePartViewModelBase)
            {
                // Snaps to the grading point by converting its absolute position, which has Y
                // pointing up, into host coordinates. With an offset of (100,200) and a point at
                // (10,30), the result is X = 10 + 100 = 110 and Y = 200 − 30 = 170.
                case GksGradingPointViewModel gksGradingPointViewModel:
                    var absolutePositionInCmOrStitches = gksGradingPointViewModel.AbsolutePositionInCmOrStitches;
                    currentMousePosition.Y = gksGradingPointViewModel.GksSingleShapeViewModel.VisualOffsetOfDrawingVisuals.Y - absolutePositionInCmOrStitches.Y;
                    currentMousePosition.X = absolutePositionInCmOrStitches.X + gksGradingPointViewModel.GksSingleShapeViewModel.VisualOffsetOfDrawingVisuals.X;
                    break;
            }
        }

        // Incremental delta: moving from (110,170) to (115,160) yields (5,-10).
        Point delta = PointExtension.Subtract(currentMousePosition, this.lastPosition);
        // Updated before MoveDelta, so the next event measures only its own step and movements are
        // not applied twice.
        this.lastPosition = currentMousePosition;

        this.MoveAction.MoveDelta(delta);
    }

    internal override void Reset()
    {
        base.Reset();
        // After the base reset, the controller is switched back to the pointer tool.
        this.GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
    }

    #endregion internal methods

    #region private methods
    /// <summary>
    /// The subclass commits the move to the clicked grading point.
    /// </summary>
    protected abstract void EndAction(IGksGradingPoint clickedPointViewModel);
    #endregion private methods

}
