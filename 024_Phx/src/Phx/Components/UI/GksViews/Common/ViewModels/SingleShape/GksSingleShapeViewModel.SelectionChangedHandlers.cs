/*
 * Keeps this single-shape view model's local selections in step with the selection service's
 * global selection. Each handler takes the items carried by a selection-changed event and narrows
 * one of the view model's own part collections to the entries whose backing view model is in that
 * set. For the first five handlers, an empty argument clears the matching local selection. The
 * anchor and shape element handlers also rebuild AnchorViewModels through SingleShapeHelper, so
 * anchors follow the selected additional shape elements. The two shape line handlers merge main
 * line and subline selections into one list for
 * SyncMainLinesSelectionWithMainAndSublinesOfGlobalStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.PatternProjectSvg.SingleShape;
using Phx.Components.Business.ProcessData;
using Phx.Components.Business.SelectionService;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ShapeInformationViewModel;
using Phx.Components.UI.GksViews.Common.ViewModelFactories.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.SimpleShape.DrawingTools;
using Phx.Components.UI.RelatedShapes.CreationTools;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
{
    private void SelectedShapeAnchorViewModelsOnSelectedItemsChanged(object sender, EventArgs<IEnumerable<IGksShapeElementAnchorViewModel>> eventArgs)
    {
        // Materializes the argument once, reusing it when it already is an array, so the Any check
        // and the Contains calls below work on a fixed set rather than re-enumerating a lazy
        // sequence.
        var globalStatusAnchorViewModels = eventArgs.Argument as IGksShapeElementAnchorViewModel[] ?? eventArgs.Argument.ToArray();
        if(!globalStatusAnchorViewModels.Any())
        {
            SelectedAnchorViewModels         = Enumerable.Empty<AnchorViewModelBase>().ToList();
            return;
        }

        // With no anchors built yet, they are created from the additional shape elements whose
        // anchor is selected, and all of them become selected; otherwise the existing anchors are
        // only filtered and none are rebuilt.
        if(!AnchorViewModels.Any())
        {
            // Each selected entry is reduced to its ShapeElementAnchorViewModel, which is the
            // value compared against each additional shape element's own anchor.
            var shapeElementAnchorViewModelsToSelect = globalStatusAnchorViewModels
                .Select(m => m.ShapeElementAnchorViewModel);

            var additionalShapeElementViewModelsOfSelectedAnchors = AdditionalShapeElementViewModels
                .Where(m => shapeElementAnchorViewModelsToSelect.Contains(
                    m.ShapeElementDataViewModel.ShapeElementAnchorViewModel));


            // Assigned before SelectedAnchorViewModels so that the selection refers to the same
            // freshly built list.
            AnchorViewModels = SingleShapeHelper
                .CreateAnchorViewModelsOfAdditionalShapeElements(this,
                    additionalShapeElementViewModelsOfSelectedAnchors, true)
                .ToList();

            SelectedAnchorViewModels = AnchorViewModels;
        }
        else
        {
            // Keeps the order of AnchorViewModels, not of the event: with anchors A, B, C and an
            // event carrying C and B, the selection becomes B, C.
            SelectedAnchorViewModels = AnchorViewModels
                .Where(vm => globalStatusAnchorViewModels.Contains(vm))
                .ToList();
        }
    }

    private void SelectedShapeElementViewModelsOnSelectedItemsChanged(
        object sender,
        EventArgs<IEnumerable<IShapeElementDataViewModel>> eventArgs)
    {
        var globalStatusShapeElements = eventArgs.Argument as IShapeElementDataViewModel[] ?? eventArgs.Argument.ToArray();
        if(!globalStatusShapeElements.Any())
        {
            SelectedAdditionalShapeElementViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
            return;
        }

        // During a rubber band drag, both the selection and the anchors keep their previous
        // values.
        if(this.GksViewViewModelBase.DrawingToolsController.CurrentActiveDrawingTool is PointerDrawingTool
           {
               IsRubberBandMode: true
           })
        {
            return; // don't select anything yet, this has to be done in when SelectShapeElementsDrawingToolOnRubberBandSelectionFinished is finished
        }

        // Same early exit while main shape lines are selected, leaving the previous element
        // selection and anchors in place.
        if(this.GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.Any())
        {
            // we are in shape line selection mode
            return;
        }

        // not null and not empty:
        var additionalShapeElementViewModels = AdditionalShapeElementViewModels.Where(
                additionalShapeElementViewModel => globalStatusShapeElements.Contains(
                    additionalShapeElementViewModel.ShapeElementDataViewModel)).ToList();

        // Unlike the anchor handler, which builds anchors only when none exist, this path always
        // replaces them with anchors of the newly selected elements.
        SelectedAdditionalShapeElementViewModels = additionalShapeElementViewModels;
        // The outgoing anchors get Cleanup before the list is replaced; once the reference is
        // overwritten, nothing here can reach them again.
        AnchorViewModels.ForEach(x => x.Cleanup());
        AnchorViewModels = SingleShapeHelper
            .CreateAnchorViewModelsOfAdditionalShapeElements(this, additionalShapeElementViewModels, true)
            .ToList();
    }

    private void SelectedShapeMarkViewModelsOnSelectedItemsChanged(
        object sender,
        EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> eventArgs)
    {
        var viewModels = eventArgs.Argument as ITableItemShapeMarkViewModel[] ?? eventArgs.Argument.ToArray();
        if(!viewModels.Any())
        {
            SelectedOriginOrFreeShapeMarkViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
            return;
        }

        // Free marks are listed first, followed by origin marks. Each is matched by its
        // TableItemShapeMarkViewModel, and Concat is typed to ShapeMarkViewModelBase so both kinds
        // fit in one sequence. Example: free marks F1, F2 and origin mark O1 with F2 and O1
        // selected yields F2, O1.
        var selectedShapeMarkViewModels = FreeShapeMarkViewModels.Where(vm => viewModels.Contains(vm.TableItemShapeMarkViewModel))
            .Concat<ShapeMarkViewModelBase>(OriginShapeMarkViewModels.Where(
                    vm => viewModels.Contains(vm.TableItemShapeMarkViewModel))
                .ToList());

        SelectedOriginOrFreeShapeMarkViewModels = selectedShapeMarkViewModels.ToList();
    }

    /// <summary>
    /// Granular selection of dimensioning items within current ShapeSize.
    /// Creates the table item of the control dimensioning view models collection according to <c>eventArgs.Argument</c> (the current selected table item control dimensioning view models).
    /// </summary>
    private void SelectedTableItemControlDimensionViewModelsOnSelectedItemsChanged(
        object? sender,
        EventArgs<IEnumerable<ITableItemControlDimensioningViewModel>> eventArgs)
    {
        var tableItemControlDimensioningViewModels = eventArgs.Argument as ITableItemControlDimensioningViewModel[] ?? eventArgs.Argument.ToArray();
        if(!tableItemControlDimensioningViewModels.Any())
        {
            SelectedControlDimensionViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
            return;
        }

        // A control dimension is selected when its TableItemControlDimensioningViewModel is among
        // the selected table items; entries without a match are dropped.
        var selectedControlDimensionViewModels = ControlDimensionViewModels.Where(vm
                => tableItemControlDimensioningViewModels.Contains(vm.TableItemControlDimensioningViewModel))
            .ToList();

        SelectedControlDimensionViewModels = selectedControlDimensionViewModels;
    }

    /// <summary>
    /// Granular selection of all shape line points of the ShapeSize.
    /// Creates the table item of the shape line point view models collection according to <c>eventArgs.Argument</c> (the current selected table item shape line view models).
    /// </summary>
    private void SelectedTableItemShapeLinePointViewModelsOnSelectedItemsChanged(
        object? sender,
        EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
    {
        var itemShapeLineViewModels = eventArgs.Argument as ITableItemShapeLineViewModel[] ?? eventArgs.Argument.ToArray();
        if(!itemShapeLineViewModels.Any())
        {
            SelectedShapeLinePointViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
            return;
        }

        // Only points from MainShapeLinePointViewModelsOfAllShapeElements are considered, each
        // kept when the table item line it belongs to is selected.
        var selectedMainShapeLinePointViewModels = MainShapeLinePointViewModelsOfAllShapeElements
            .Where(vm => itemShapeLineViewModels.Contains(vm.TableItemShapeLineViewModel))
            .ToList();

        SelectedShapeLinePointViewModels = selectedMainShapeLinePointViewModels;
    }

    /// <summary>
    /// Granular selection of all main shape lines (area lines).
    /// </summary>
    private void SelectedTableItemShapeLineViewModelsOnSelectedItemsChanged(
        object? sender,
        EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
    {
        // This handler has no empty-argument shortcut. The current subline selection is always
        // appended, so the sync sees main lines and sublines together. Example: deselecting every
        // main line while three sublines stay selected passes a list of three.
        var selectedTableItemShapeLines = eventArgs.Argument.ToList();
        selectedTableItemShapeLines.AddRange(
            this.GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItems.ToList());
        SyncMainLinesSelectionWithMainAndSublinesOfGlobalStatus(selectedTableItemShapeLines);
    }

    /// <summary>
    /// Granular selection of all subshape lines (sublines).
    /// </summary>
    private void SelectedTableItemShapeSubLineViewModelsOnSelectedItemsChanged(
        object? sender,
        EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
    {
        // Mirror of the main line handler: the changed subline selection is combined with the
        // currently selected main lines before the same sync runs.
        var selectedTableItemShapeLineViewModels = eventArgs.Argument.ToList();
        selectedTableItemShapeLineViewModels.AddRange(this.GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.ToList());
        SyncMainLinesSelectionWithMainAndSublinesOfGlobalStatus(selectedTableItemShapeLineViewModels);
    }
}
