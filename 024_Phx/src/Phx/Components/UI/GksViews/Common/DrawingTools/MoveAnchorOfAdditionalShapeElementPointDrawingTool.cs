/*
 * Tool that re-anchors an additional shape element by setting its additional-side anchor to a
 * clicked grading point. Init marks the candidate target points and creates a
 * MoveAnchorOfAdditionalShapeElementPointAction for the actioned host. EndAction writes the new
 * anchor through the line-shape fabric piece business and returns to Pointer. Reset moves the
 * anchor back to its stored grading point's position.
 */
using System.Windows;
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

internal class MoveAnchorOfAdditionalShapeElementPointDrawingTool : MoveAnchorOfShapeElementPointDrawingToolBase
{
    #region Constructors

    public MoveAnchorOfAdditionalShapeElementPointDrawingTool(GksViewViewModelBase gksViewViewModelBase) 
        : base(gksViewViewModelBase)
    { }

    #endregion Constructors


    #region Methods

    public override void Init(Anchor anchor, Point currentMousePosition)
    {
        base.Init(anchor, currentMousePosition);
        DrawingTargetsHelper.IdentifyTargetsForMoveShapeElementAnchorPoint(GksViewViewModelBase, anchor.AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel, anchor.AnchorViewModelBase.GradingPointAdditionalShapeElement);
        // Created after base.Init, so it receives the CurrentActionedSingleShapeVisualHost as it
        // stands once the base setup has run.
        MoveAction = new MoveAnchorOfAdditionalShapeElementPointAction(CurrentActionedSingleShapeVisualHost, anchor);
    }

    protected override void EndAction(IGksGradingPoint clickedPointViewModel)
    {
        // For any shaping business other than IShapingLineShape, the method returns without
        // changing the anchor or the active tool.
        if(!(GksViewViewModelBase.ShapingBusiness is Phx.Components.Business.IShapingLineShape shaping))
        {
            return;
        }
        using(new TransactionUnit(TransactionId.ShapeElement_ElementAnchorChanged))
        {
            // The anchor view model type selects the direction: horizontal calls with true,
            // vertical with false, and combined makes both calls in that order. Each call keeps
            // the base element's point and puts the clicked point in place of the additional
            // element's point.
            if (Anchor.AnchorViewModelBase is AnchorViewModelHorizontal || Anchor.AnchorViewModelBase is AnchorViewModelCombined)
            {
                using (new TransactionUnit(TransactionId.ShapeElement_ElementAnchorChanged))
                {
                    shaping.FabricPieceBusiness.SetAnchorPointsOfShapeElement(Anchor.AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel, Anchor.AnchorViewModelBase.GradingPointBaseShapeElement.TableItemGradingPointViewModel, clickedPointViewModel.TableItemGradingPointViewModel, true);
                }
            }
            if (Anchor.AnchorViewModelBase is AnchorViewModelVertical || Anchor.AnchorViewModelBase is AnchorViewModelCombined)
            {
                shaping.FabricPieceBusiness.SetAnchorPointsOfShapeElement(Anchor.AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel, Anchor.AnchorViewModelBase.GradingPointBaseShapeElement.TableItemGradingPointViewModel, clickedPointViewModel.TableItemGradingPointViewModel, false);
            }
        }
        GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
    }

    internal override void Reset()
    {
        // Moves the anchor back to its grading point's absolute position, with the Y component
        // negated by InvertY, before the base reset runs.
        Anchor.MoveAbsoluteTo(Anchor.AnchorViewModelBase.GradingPointAdditionalShapeElement.AbsolutePositionInCmOrStitches.InvertY());
        base.Reset();
    }

    #endregion
}
