/*
 * Base for two-click dimension tools. A left click on a grading point starts an action on a host
 * that is not the current action's panel, and ends it otherwise. Mouse moves hit-test while
 * skipping the echo, and on the active host they move the echo's end point. The end point snaps to
 * a grading point when one is under the cursor. RefreshDimensionEcho derives the length along the
 * chosen axis and redraws the echo. EndAction forces control dimensions visible, then either
 * resets for another dimension or returns to the pointer tool.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Util.Debug;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class NewDimensionDrawingToolBase : DrawingToolBase
{
    #region constructors
    public NewDimensionDrawingToolBase(GksViewViewModelBase gksViewViewModelBase, [CanBeNull] Cursor copyDimensionCursor) : base(gksViewViewModelBase, copyDimensionCursor) { }
    #endregion constructors

    #region properties
    /// <summary>
    /// Virtual so subclasses can react to orientation changes; here it is a plain auto property.
    /// </summary>
    internal virtual bool IsHorizontal { get; set; }
    /// <summary>
    /// Echo visual shown while a dimension is being drawn; null outside an action in the
    /// control-dimension subclasses.
    /// </summary>
    internal DimensionBase DrawingVisualDimensionEcho { get; set; }
    #endregion properties

    #region internal methods

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs mouseButtonEventArgs)
    {
        // Clicks on anything other than a grading point are ignored entirely.
        if (singleShapeVisualHostBase.DrawingVisualUnderMouse is not DrawingVisualViewModeled { SingleShapePartViewModelBase: IGksGradingPoint clickedGradingPoint })
        {
            return;
        }

        // The first click on a panel starts the action; a click on the panel already in action
        // ends it.
        if (!IsCurrentActionedSingleShapePanel(singleShapeVisualHostBase))
        {
            this.StartAction(singleShapeVisualHostBase, clickedGradingPoint);
        }
        else
        {
            this.EndAction(singleShapeVisualHostBase, clickedGradingPoint);
        }
    }

    internal override void OnMouseMoveFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseEventArgs e)
    {
        Point currentMousePosition = e.GetPosition(singleShapeVisualHost);

        // The echo is skipped, so the hit test never returns the dimension being drawn.
        DrawingVisualViewModeled drawingVisualTarget = this.HitTestAndHighlightingNew(singleShapeVisualHost, currentMousePosition, this.DrawingVisualDimensionEcho);

        // Hit-testing and highlighting happen on every host, but only the active host moves the
        // end point.
        if (IsCurrentActionedSingleShapePanel(singleShapeVisualHost))
        {
            this.RefreshDimensionEndPosition(singleShapeVisualHost, currentMousePosition, drawingVisualTarget);
        }

        e.Handled = true;
    }

    /// <summary>
    /// Is launched if moving mouse over a shape when 
    /// performing operations like inputting a new dimension.
    /// </summary>
    internal virtual void RefreshDimensionEndPosition(SingleShapeVisualHostBase singleShapeVisualHostBase, Point mousePosition, DrawingVisualViewModeled drawingVisualTarget) { }

    /// <summary>
    /// Default is a no-op; subclasses build the echo here.
    /// </summary>
    internal virtual void StartAction(SingleShapeVisualHostBase singleShapeVisualHostBase, IGksGradingPoint clickedGradingPoint) { }
    #endregion internal methods

    #region protected methods
    /// <inheritdoc />
    protected virtual void EndAction([NotNull] SingleShapeVisualHostBase singleShapeVisualHostBase, [NotNull] IGksGradingPoint clickedEndPoint)
    {
        // Control dimensions are shown after every completed action.
        this.GksViewViewModelBase.IsControlDimensionVisible = true;

        // In multi-action mode the tool resets and stays ready for the next dimension; otherwise
        // the controller switches to the pointer tool.
        if (this.IsMultiAction)
        {
            this.Reset();
        }
        else
        {
            this.GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }
    }

    /// <summary>
    /// Computes the end-minus-start vector and takes the absolute value of its X or Y component
    /// according to IsHorizontal. It then rebuilds and draws the dimension.
    /// </summary>
    protected void RefreshDimensionEcho(DimensionBase dimension)
    {
        // Echoes without a DimensionViewModelBase are left unchanged.
        if (dimension.SingleShapePartViewModelBase is not DimensionViewModelBase dimensionViewModel)
        {
            return;
        }

        var startGradingPointViewModel = dimensionViewModel.StartGradingPoint;
        var delta = PointExtension.Subtract(dimensionViewModel.EndGradingPoint.AbsolutePositionInCmOrStitches, startGradingPointViewModel.AbsolutePositionInCmOrStitches);

        // For cm input shown outside stitch view, the delta is divided by 2.54, so (5.08, -2.54)
        // becomes (2, -1).
        if (dimensionViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeInputUnit == ShapeInputUnit.cm
            && !dimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
        {
            delta = PointExtension.Divide(delta, 2.54);
        }
        // Fixed offset of -5 applied on every refresh.
        dimension.OffsetToStartPoint = -5;
        dimension.DimensionLengthInCm = Math.Abs(this.IsHorizontal ? delta.X : delta.Y);
        // The cast truncates: a horizontal delta of (-7.9, 3) gives a cm length of 7.9 and a
        // stitch length of 7.
        dimension.DimensionLengthInStitches = (int)Math.Abs(this.IsHorizontal ? delta.X : delta.Y);

        // Geometry is rebuilt before drawing, so the drawing reflects the new lengths.
        dimension.CreateDimension();
        dimension.InitiateDrawing();
    }

    protected void RefreshDimensionEndPositionOfDimension(
        DimensionBase dimensionBase,
        SingleShapeVisualHostBase singleShapeVisualHost,
        Point mousePosition,
        DrawingVisualViewModeled drawingVisualTarget)
    {
        // The cast assumes the echo's part view model is a DimensionViewModelBase. The end point
        // is updated in place on that view model.
        IGksGradingPoint endGradingPoint = ((DimensionViewModelBase)dimensionBase.SingleShapePartViewModelBase).EndGradingPoint;
        // Snaps the end onto a grading point under the cursor, when there is one.
        if (drawingVisualTarget?.SingleShapePartViewModelBase is GksGradingPointViewModel gksGradingPointViewModel)
        {
            endGradingPoint.AbsolutePositionInCmOrStitches = gksGradingPointViewModel.AbsolutePositionInCmOrStitches;
        }
        else
        {
            var visualOffsetOfDrawingVisual = singleShapeVisualHost.VisualOffsetOfDrawingVisuals;
            // Converts host coordinates to absolute ones by subtracting the offset and then
            // applying InvertY. For example, mouse (110,170) minus offset (100,200) gives (10,-30)
            // before the flip.
            endGradingPoint.AbsolutePositionInCmOrStitches = PointExtension.Subtract(mousePosition, visualOffsetOfDrawingVisual).InvertY();
        }

        // Redraws with the updated end point so the length follows the cursor.
        this.RefreshDimensionEcho(dimensionBase);
    }
    #endregion protected methods
}
