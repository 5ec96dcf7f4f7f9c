/*
 * Counterpart of the additional-element anchor tool, this one changes the base-element side of a
 * shape element's anchor. Init marks the candidate targets and creates a
 * MoveAnchorOfBaseShapeElementPointAction. EndAction sets the clicked grading point as the new
 * base-side anchor through the line-shape fabric piece business and returns to Pointer. Reset
 * moves the base-side grading point back to its stored position.
 */
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.Actions;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingTools;

internal class MoveAnchorOfBaseShapeElementPointDrawingTool : MoveAnchorOfShapeElementPointDrawingToolBase
{
    #region Constructors

    public MoveAnchorOfBaseShapeElementPointDrawingTool(GksViewViewModelBase gksViewViewModelBase)
        : base(gksViewViewModelBase)
    { }

    #endregion Constructors


    #region Methods

    public override void Init(Anchor anchor, Point currentMousePosition)
    {
        base.Init(anchor, currentMousePosition);
        DrawingTargetsHelper.IdentifyTargetsForMoveBaseShapeElementAnchorPoint(GksViewViewModelBase, anchor.AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel, anchor.AnchorViewModelBase.GradingPointBaseShapeElement);
        // Created after base.Init, using the CurrentActionedSingleShapeVisualHost in effect once
        // the base setup has run.
        MoveAction = new MoveAnchorOfBaseShapeElementPointAction(CurrentActionedSingleShapeVisualHost, anchor);
    }

    protected override void EndAction(IGksGradingPoint clickedPointViewModel)
    {
        // Any shaping business that is not an IShapingLineShape leaves the anchor and the active
        // tool unchanged.
        if (!(GksViewViewModelBase.ShapingBusiness is Phx.Components.Business.IShapingLineShape shaping))
        {
            return;
        }
        using (new TransactionUnit(TransactionId.ShapeElement_ElementAnchorChanged))
        {
            // Horizontal anchors call with true, vertical anchors with false, and combined anchors
            // make both calls. The clicked point is passed as the base-side point, while the
            // additional element's point is kept.
            if (Anchor.AnchorViewModelBase is AnchorViewModelHorizontal || Anchor.AnchorViewModelBase is AnchorViewModelCombined)
            {
                shaping.FabricPieceBusiness.SetAnchorPointsOfShapeElement(Anchor.AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel, clickedPointViewModel.TableItemGradingPointViewModel, Anchor.AnchorViewModelBase.GradingPointAdditionalShapeElement.TableItemGradingPointViewModel, true);
            }
            if (Anchor.AnchorViewModelBase is AnchorViewModelVertical || Anchor.AnchorViewModelBase is AnchorViewModelCombined)
            {
                shaping.FabricPieceBusiness.SetAnchorPointsOfShapeElement(Anchor.AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel, clickedPointViewModel.TableItemGradingPointViewModel, Anchor.AnchorViewModelBase.GradingPointAdditionalShapeElement.TableItemGradingPointViewModel, false);
            }
        }
        GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
    }

    internal override void Reset()
    {
        // Moves the base-side grading point back to its stored absolute position, with the Y
        // component negated by InvertY, before the base reset runs.
        Anchor.MoveGradingPointBaseShapeElementAbsoluteTo(Anchor.AnchorViewModelBase.GradingPointBaseShapeElement.AbsolutePositionInCmOrStitches.InvertY());
        base.Reset();
    }

    #endregion
}
