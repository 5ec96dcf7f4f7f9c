/*
 * Deletes the single shape part the user clicks in a shape view. A left click on a GKS host
 * resolves the visual under the mouse to its part view model and passes it to DoAction. DoAction
 * deletes the part and, unless multi-action mode is on, switches the controller back to the
 * Pointer tool. Reset marks the parts the eraser may target.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class EraserDrawingTool : DrawingToolBase
{
    #region Constructors

    public EraserDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase, MouseCursorResource.Eraser)
    { }

    #endregion Constructors


    #region Methods

    /// <summary>
    /// Wraps the part in a one-element list because the helper takes a collection of parts to
    /// delete.
    /// </summary>
    internal void DeleteAction(SingleShapePartViewModel targetViewModel)
    {
        ViewModelCommandHelper.DeleteSingleShapeParts(new List<SingleShapePartViewModel>{ targetViewModel });
    }

    internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs mouseButtonEventArgs)
    {
        // A host that is not a GksSingleShapeVisualHost, or a click on a visual without a view
        // model, yields null here and the click is ignored.
        DrawingVisualViewModeled clickedDrawingVisualViewModeled = (singleShapeVisualHost as GksSingleShapeVisualHost)?.DrawingVisualUnderMouse as DrawingVisualViewModeled;
        if (clickedDrawingVisualViewModeled == null)
        {
            return;
        }
        DoAction(clickedDrawingVisualViewModeled.SingleShapePartViewModelBase);
    }

    internal override void Reset()
    {
        base.Reset();
        DrawingTargetsHelper.IdentifyTargetsForEraser(GksViewViewModelBase);
    }

    private void DoAction(SingleShapePartViewModel targetViewModel)
    {
        DeleteAction(targetViewModel);
        // In multi-action mode the eraser stays active for the next click.
        if (!IsMultiAction)
        {
            GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = Phx.Components.UI.IGksViews.DrawingTools.DrawingToolKind.Pointer;
        }
    }

    #endregion
}
