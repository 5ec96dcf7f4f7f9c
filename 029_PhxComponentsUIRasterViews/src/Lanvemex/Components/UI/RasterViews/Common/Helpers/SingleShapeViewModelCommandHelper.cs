/*
 * Deletes selected single-shape parts through the business objects of the shape's
 * IShapingLineShape. DeleteSingleShapeParts is the entry point: it stops on empty input or a
 * non-line shaping base, clears the selection, opens a transaction unit, and passes the same array
 * to each type-specific delete helper. Each helper filters the array with OfType and ignores the
 * other part types. Several helpers then close the knitting range placement editor. The selection
 * can be read from the view model or from the visual host, and the host variant can also map
 * selected models back to their drawing visuals.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.RasterViews.Common.Helpers;

internal static class SingleShapeViewModelCommandHelper
{
    public static void DeleteFreeShapeMarksWithBusiness(SingleShapePartModel[] toRemoveSingleShapePartsArray, IShapingLineShape shapingLineShape)
    {
        // Each selected shape mark contributes the grading point view model of its table item, and
        // that grading point is what gets removed.
        var tableItemShapeMarkViewModels = toRemoveSingleShapePartsArray.OfType<ShapeMarkModelBase>().Select(vm => vm.TableItemShapeMarkViewModel.TableItemGradingPointViewModel).ToList();

        // Returning here skips the editor Close below, so an unrelated delete leaves the placement
        // editor open.
        if (tableItemShapeMarkViewModels.Any() == false)
        {
            return;
        }

        foreach (var tableItemGradingPointViewModel in tableItemShapeMarkViewModels)
        {
            shapingLineShape.GradingPointBusiness.Remove(tableItemGradingPointViewModel, false);
        }

        KnittingRangePlacementEditorController.Close();
    }

    public static void DeleteKnittingRangePlacementsWithBusiness(SingleShapePartModel[] toRemoveSingleShapePartsArray, IShapingLineShape shapingLineShape)
    {
        // The list is built up front, so an empty result returns before the business call and the
        // editor stays open.
        var knittingRangePlacementModels = toRemoveSingleShapePartsArray.OfType<KnittingRangePlacementModel>().ToList();

        if (knittingRangePlacementModels.Count == 0)
        {
            return;
        }

        shapingLineShape
            .KnittingRangePlacementBusiness
            .RemoveKnittingRangePlacements(knittingRangePlacementModels.OfType<KnittingRangePlacementModel>().Select(d => d.KnittingRangePlacementDataViewModel).ToList());

        KnittingRangePlacementEditorController.Close();
    }

    public static void DeleteShapeLinesAndShapeLinePointsWithBusiness(SingleShapePartModel[] toRemoveSingleShapePartsArray, IShapingLineShape shapingLineShape)
    {
        var mainShapeLinePointModels = toRemoveSingleShapePartsArray.OfType<MainShapeLinePointModel>().ToList();
        // A set is used because a line can be chosen directly and also through its points. For
        // example, line A plus two points on A still gives one entry, so A is removed once.
        var toRemoveTableItemShapeLineViewModels = toRemoveSingleShapePartsArray.OfType<MainShapeLineModel>().Select(vm => vm.TableItemShapeLineViewModel).ToHashSet();

        if (mainShapeLinePointModels.Count > 0)
        {
            var singleShapeViewModel = mainShapeLinePointModels.First().SingleShapeViewModel;

            if (false /* singleShapeViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.ShapeTemplate (other version) */)
            {
                var removeShapeLinesViewModels = mainShapeLinePointModels
                    .Where(d => toRemoveTableItemShapeLineViewModels.Contains(d.MainShapeLineModel.TableItemShapeLineViewModel) == false)
                    .ToList();

                shapingLineShape
                    .SingleShapeBusiness
                    .RemoveShapeLinesRelativeLis(
                        removeShapeLinesViewModels
                            .Select(d => d.MainShapeLineModel.TableItemShapeLineViewModel)
                            .ToList());
            }
            else
            {
                // Deleting a point removes its whole owning shape line, because the point's line
                // is added to the removal set.
                foreach (var mainShapeLinePointModel in mainShapeLinePointModels)
                {
                    toRemoveTableItemShapeLineViewModels.Add(mainShapeLinePointModel.MainShapeLineModel.TableItemShapeLineViewModel);
                }
            }
        }

        // Reached empty only when the input holds neither main lines nor line points, and then
        // nothing is removed or closed.
        if (toRemoveTableItemShapeLineViewModels.Any() == false)
        {
            return;
        }

        shapingLineShape.ShapeLineBusiness.Remove(
            toRemoveTableItemShapeLineViewModels.ToList());

        // Each removed line contributes its own grading point, which is removed after the lines
        // themselves.
        var tableItemGradingPointViewModels = toRemoveTableItemShapeLineViewModels.Select(d => d.TableItemGradingPointViewModel).ToList();
        if (tableItemGradingPointViewModels.Any())
        {
            foreach (var tableItemGradingPointViewModel in tableItemGradingPointViewModels)
            {
                shapingLineShape.GradingPointBusiness.Remove(tableItemGradingPointViewModel, false);
            }

            KnittingRangePlacementEditorController.Close();
        }
    }

    internal static void DeleteSelectedSingleShapePartsCommandHandler(SingleShapeViewModel singleShapeViewModel)
    {
        var toRemoveSingleShapeParts = GetCurrentSelectedSingleShapePartModels(singleShapeViewModel);

        DeleteSingleShapeParts(singleShapeViewModel, toRemoveSingleShapeParts);
    }

    internal static void DeleteSingleShapeParts(SingleShapeViewModel singleShapeViewModel, IEnumerable<SingleShapePartModel> viewModelsToRemove)
    {
        // The sequence is materialized before the selection is cleared below. The usual caller
        // passes a lazy concatenation of the selection collections, and reading it later could see
        // the cleared state.
        var toRemoveSingleShapePartsArray = viewModelsToRemove as SingleShapePartModel[] ?? viewModelsToRemove.ToArray();

        if (toRemoveSingleShapePartsArray.Length == 0)
        {
            return;
        }

        if (singleShapeViewModel.ShapingBase is not IShapingLineShape shapingLineShape)
        {
            return;
        }

        singleShapeViewModel.ClearSingleShapePartSelection();

        // The using declaration keeps the transaction open until the method returns, so all five
        // helper removals run inside it in the order written: lines first, then marks, placements,
        // elements and control dimensions.
        using var transactionUnit = new TransactionUnit(TransactionId.DeleteSingleShapePartsCommand);

        DeleteShapeLinesAndShapeLinePointsWithBusiness(toRemoveSingleShapePartsArray, shapingLineShape);
        DeleteFreeShapeMarksWithBusiness(toRemoveSingleShapePartsArray, shapingLineShape);
        DeleteKnittingRangePlacementsWithBusiness(toRemoveSingleShapePartsArray, shapingLineShape);
        DeleteAdditionalShapeElementsWithBusiness(toRemoveSingleShapePartsArray, shapingLineShape);
        DeleteControlDimensionsWithBusiness(toRemoveSingleShapePartsArray, shapingLineShape);
    }

    [NotNull]
    internal static IEnumerable<SingleShapePartVisualBase> GetCurrentSelectedSingleShapePartDrawingVisuals(SingleShapeVisualHost singleShapeVisualHost)
    {
        // The list is materialized once so the Contains check per visual does not re-run the
        // concatenation.
        var currentSelectedSingleShapePartModels = GetCurrentSelectedSingleShapePartModels(singleShapeVisualHost).ToList();

        // Visuals come back in VisualCollection order, not selection order, and only those whose
        // model is currently selected are kept.
        return singleShapeVisualHost.VisualCollection
            .OfType<SingleShapePartVisualBase>()
            .Where(item => currentSelectedSingleShapePartModels.Contains(item.SingleShapePartModel))
            .ToList();
    }

    [NotNull]
    internal static IEnumerable<SingleShapePartModel> GetCurrentSelectedSingleShapePartModels(SingleShapeViewModel singleShapeViewModel)
    {
        // The result is lazy, so it reflects the view model's collections at enumeration time.
        // None of these collections is checked for null here.
        return Enumerable.Empty<SingleShapePartModel>()
            .Concat(singleShapeViewModel.SelectedOriginOrFreeShapeMarkModels)
            .Concat(singleShapeViewModel.SelectedShapeLinePointModels)
            .Concat(singleShapeViewModel.SelectedMainLineModels)
            .Concat(singleShapeViewModel.SelectedKnittingRangeModels)
            .Concat(singleShapeViewModel.SelectedControlDimensionModels)
            .Concat(singleShapeViewModel.SelectedAdditionalShapeElementModels);
    }

    [NotNull]
    internal static IEnumerable<SingleShapePartModel> GetCurrentSelectedSingleShapePartModels(SingleShapeVisualHost singleShapeVisualHost)
    {
        // Only the point, knitting range and additional element collections are guarded against
        // null. The other three are concatenated as they are.
        var selectedSingleShapeParts = Enumerable.Empty<SingleShapePartModel>();

        selectedSingleShapeParts = selectedSingleShapeParts.Concat(singleShapeVisualHost.SelectedOriginOrFreeShapeMarkModels);
        selectedSingleShapeParts = selectedSingleShapeParts.Concat(singleShapeVisualHost.SelectedControlDimensionModels);

        if (singleShapeVisualHost.SelectedShapeLinePointModels != null)
        {
            selectedSingleShapeParts = selectedSingleShapeParts.Concat(singleShapeVisualHost.SelectedShapeLinePointModels);
        }

        selectedSingleShapeParts = selectedSingleShapeParts.Concat(singleShapeVisualHost.SelectedMainLineModels);

        if (singleShapeVisualHost.SelectedKnittingRangeModels != null)
        {
            selectedSingleShapeParts = selectedSingleShapeParts.Concat(singleShapeVisualHost.SelectedKnittingRangeModels);
        }

        if (singleShapeVisualHost.SelectedAdditionalShapeElementModels != null)
        {
            selectedSingleShapeParts = selectedSingleShapeParts.Concat(singleShapeVisualHost.SelectedAdditionalShapeElementModels);
        }

        return selectedSingleShapeParts;
    }

    private static void DeleteAdditionalShapeElementsWithBusiness(SingleShapePartModel[] toRemoveSingleShapePartsArray, IShapingLineShape shapingLineShape)
    {
        // Elements are removed one at a time through FabricPieceBusiness. Unlike the mark and
        // placement helpers, this one does not close the placement editor.
        toRemoveSingleShapePartsArray.OfType<AdditionalShapeElementModel>().ToList().ForEach(item =>
        {
            shapingLineShape.FabricPieceBusiness.RemoveShapeElement(item.ShapeElementDataViewModel);
        });
    }

    private static void DeleteControlDimensionsWithBusiness(SingleShapePartModel[] toRemoveSingleShapePartsArray, IShapingLineShape shapingLineShape)
    {
        // Each selected control dimension contributes its table item view model, and these are
        // removed one by one below. An empty list makes no calls.
        var tableItemControlDimensioningViewModels = toRemoveSingleShapePartsArray.OfType<ControlDimensionModel>().Select(controlDimensionModel => controlDimensionModel.TableItemControlDimensioningViewModel).ToList();

        if (tableItemControlDimensioningViewModels.Any())
        {
            tableItemControlDimensioningViewModels.ForEach(tableItemControlDimensioningViewModel =>
            {
                shapingLineShape.ControlDimensioningBusiness.RemoveControlDimensioning(tableItemControlDimensioningViewModel);
            });
        }
    }
}
