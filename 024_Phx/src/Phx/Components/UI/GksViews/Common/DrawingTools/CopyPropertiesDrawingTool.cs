/*
 * Copies grading-point properties from one shape part to another in two left clicks. The first
 * click on a shape part stores it as the source and marks the valid targets. The second click
 * copies the source's properties onto the clicked part inside one shape-edit transaction. The
 * sourceViewModel field carries the source between the clicks and decides whether a target refresh
 * marks first-step or repeat second-step targets. With IsMultiAction the tool stays active for
 * more copies; otherwise it hands control back to the pointer tool.
 */
using Phx.Components.Business;
using Phx.Components.Business.Grading;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.LineShape;
using System.Windows.Input;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
    internal class CopyPropertiesDrawingTool : DrawingToolBase
    {
        /// <summary>
        /// Null until the first click picks a source and again after Reset; a non-null value means
        /// the tool is waiting for the target click.
        /// </summary>
        private SingleShapePartViewModel sourceViewModel;

        public CopyPropertiesDrawingTool(GksViewViewModelBase gksViewViewModelBase) : 
            base(gksViewViewModelBase, MouseCursorResource.CopyLineProperties)
        {
        }

        internal override void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, 
            MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Only a visual that carries a view model yields a part; a click on empty space or on
            // another visual returns here and leaves the tool state unchanged.
            SingleShapePartViewModel? clickedViewModel = (singleShapeVisualHost.DrawingVisualUnderMouse as DrawingVisualViewModeled)?.SingleShapePartViewModelBase;
            if (clickedViewModel == null)
                return;

            // IsActive is set by StartAction and cleared by Reset, so it tells whether this click
            // picks the source or the target.
            if (!IsActive)
                StartAction(clickedViewModel);
            else
                EndAction(clickedViewModel);
        }

        internal override void RefreshDrawingTargets()
        {
            // Without a source the first-step targets are marked; with one, the repeat second-step
            // targets for the stored source are marked instead.
            if (sourceViewModel == null)
                DrawingTargetsHelper.IdentifyTargetsForCopyPropertiesStep1(GksViewViewModelBase);
            else
                RepeatAction(sourceViewModel);
        }

        /// <summary>
        /// Only main shape lines and free shape marks get targets marked here; any other part type
        /// leaves the target marking as it was.
        /// </summary>
        internal void RepeatAction(SingleShapePartViewModel clickedViewModel)
        {
            if (clickedViewModel is MainShapeLineViewModel mainShapeLineViewModel)
                DrawingTargetsHelper.IdentifyTargetsForCopyPropertiesOfMainLinesRepeatStep2(GksViewViewModelBase, mainShapeLineViewModel);

            if (clickedViewModel is FreeShapeMarkViewModel freeShapeMarkViewModel)
                DrawingTargetsHelper.IdentifyTargetsForCopyPropertiesOfMarkPointsRepeatStep2(GksViewViewModelBase, freeShapeMarkViewModel);
        }

        internal override void Reset()
        {
            // Clearing the source together with IsActive returns the next click to source
            // selection.
            sourceViewModel = null;
            IsActive = false;
            DrawingTargetsHelper.IdentifyTargetsForCopyPropertiesStep1(GksViewViewModelBase);
            CurrentActionedSingleShapeVisualHost = null;
        }

        internal void StartAction(SingleShapePartViewModel clickedViewModel)
        {
            // Source is null (no valid target to copy)
            if (clickedViewModel == null)
            {
                return;
            }

            IsActive = true;
            // The host that received the source click is recorded so that
            // IsCurrentActionedSingleShapePanel can recognise the panel where the action began.
            CurrentActionedSingleShapeVisualHost = GksViewViewModelBase.DrawingToolsController.SingleShapeVisualHostMouseButtonActioned;

            sourceViewModel = clickedViewModel;
            IdentifyTargetsForStep2(sourceViewModel);
        }

        private void EndAction(SingleShapePartViewModel singleShapePartViewModel)
        {
            ITableItemGradingPointViewModel? sourceGradingPoint = null;
            ITableItemGradingPointViewModel? targetGradingPoint = null;

            // A main-line source pairs only with a main-line target; any other source needs both
            // parts to expose a grading point. For example, a line source with a mark target
            // leaves both points null, so nothing is copied and the tool keeps its source.
            IGksGradingPoint? sourceGradingPointAsItem = sourceViewModel as IGksGradingPoint;
            if (sourceViewModel is MainShapeLineViewModel sourceLine)
            {
                if (singleShapePartViewModel is MainShapeLineViewModel targetLine)
                {
                    sourceGradingPoint = sourceLine.TableItemGradingPointViewModel;
                    targetGradingPoint = targetLine.TableItemGradingPointViewModel;
                }
            }
            else if (sourceGradingPointAsItem != null && singleShapePartViewModel is IGksGradingPoint targetGradingPointAsItem)
            {
                sourceGradingPoint = sourceGradingPointAsItem.TableItemGradingPointViewModel;
                targetGradingPoint = targetGradingPointAsItem.TableItemGradingPointViewModel;
            }

            if (sourceGradingPoint == null || targetGradingPoint == null)
                return;

            // Both copy calls run in one transaction, so if the business implements both
            // interfaces, both copies are grouped together; the target's shape data is passed in
            // each call.
            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeEdit))
            {
                if (GksViewViewModelBase.ShapingBusiness.SingleShapeBusiness is ISingleShapeBusinessForGrading singleShapeBusinessForGrading)
                    singleShapeBusinessForGrading.CopyPointPropertiesTo(sourceGradingPoint, targetGradingPoint, singleShapePartViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel);

                if (GksViewViewModelBase.ShapingBusiness.SingleShapeBusiness is ISingleShapeBusinessForLineShape singleShapeBusinessForLineShape)
                    singleShapeBusinessForLineShape.CopyPointPropertiesTo(sourceGradingPoint, targetGradingPoint, singleShapePartViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel);
            }

            // In multi-action mode IsActive and the stored source are kept, and the targets are
            // re-marked from the part just copied to, ready for the next click.
            if (IsMultiAction)
                RepeatAction(singleShapePartViewModel);
            else
                GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }

        private void EndActionShapeMarkPoint(FreeShapeMarkViewModel clickedViewModel)
        {
            if (clickedViewModel == null)
                return;

            // Copying is limited to free shape marks on both sides and goes only through the
            // grading business.
            if (sourceViewModel is not FreeShapeMarkViewModel sourceMarkPoint)
                return;

            ITableItemGradingPointViewModel? sourcePoint = sourceMarkPoint.TableItemGradingPointViewModel;
            ITableItemGradingPointViewModel? targetPoint = clickedViewModel.TableItemGradingPointViewModel;

            if (sourcePoint == null || targetPoint == null)
                return;

            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeEdit))
            {
                if (GksViewViewModelBase.ShapingBusiness.SingleShapeBusiness is ISingleShapeBusinessForGrading singleShapeBusinessForGrading)
                    singleShapeBusinessForGrading.CopyPointPropertiesTo(sourcePoint, targetPoint, clickedViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel);
            }

            if (IsMultiAction)
                RepeatAction(clickedViewModel);
            else
                GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
        }

        /// <summary>
        /// A main-line source and a shape-mark source each get their own set of second-step
        /// targets; any other part type marks none.
        /// </summary>
        private void IdentifyTargetsForStep2(SingleShapePartViewModel singleShapePartViewModel)
        {
            if (singleShapePartViewModel is MainShapeLineViewModel mainShapeLineViewModel)
                DrawingTargetsHelper.IdentifyTargetsForCopyPropertiesOfMainLinesStep2(GksViewViewModelBase, mainShapeLineViewModel);

            if (singleShapePartViewModel is ShapeMarkViewModelBase shapeMarkViewModel)
                DrawingTargetsHelper.IdentifyTargetsForCopyPropertiesOfMarkPointsStep2(GksViewViewModelBase, shapeMarkViewModel);
        }
    }
}
