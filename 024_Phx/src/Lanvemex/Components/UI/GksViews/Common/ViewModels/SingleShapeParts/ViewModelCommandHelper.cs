/*
 * Static command handlers for a single-shape view that delete selected shape parts, start drawing
 * tools from a chosen point or part, and clear joins or symmetry of selected grading points.
 * Deletion first turns the parts into an array and takes the shaping business from the first part.
 * It then clears the view's selection, opens one transaction unit and passes the array through a
 * chain of private helpers. Each helper filters its own view-model type with OfType and forwards
 * the matching data items to the matching business service. Each tool handler asks the
 * DrawingToolsController for a tool of a given kind; only if the tool has the expected type does
 * it switch off multi-action and start the tool. The grading-point handlers collect the selected
 * shape marks and line points and clear their dependencies or mirrorings inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.PopupWindows.DimensionEditor;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.IGksViews.DrawingTools;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>
/// Holds no state; every member works only on the view models, controller and business passed in or
/// reached through them.
/// </summary>
internal static class ViewModelCommandHelper
{
    /// <summary>
    /// Deletes only parts that are both selected and visible, as returned by SingleShapeHelper.
    /// </summary>
    internal static void DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel gksSingleShapeViewModel)
    {
        DeleteSingleShapeParts(SingleShapeHelper.GetCurrentSelectedAndVisibleSingleShapePartViewModels(gksSingleShapeViewModel));
    }

    internal static void DeleteSingleShapeParts(IEnumerable<SingleShapePartViewModel> viewModelsToRemove)
    {
        // Reuses the argument when it is already an array, and otherwise materializes it once, so
        // the helpers below can enumerate it many times without re-running a lazy query.
        SingleShapePartViewModel[] toRemoveSingleShapePartsArray = viewModelsToRemove as SingleShapePartViewModel[] ??
                                                                   viewModelsToRemove.ToArray();

        // An empty selection means nothing to clear or delete, so no transaction is opened.
        if (toRemoveSingleShapePartsArray.Length == 0)
        {
            return;
        }

        // The first part's shaping business is used for the whole batch, so the parts are expected
        // to share one shape; if that business is null nothing is deleted and the selection stays
        // as it was.
        Business.IShapingBase? business = toRemoveSingleShapePartsArray.First().ShapingBase;

        if (business is null)
        {
            return;
        }

        // The selection is cleared before any removal, while the first part's view model chain is
        // still reachable.
        toRemoveSingleShapePartsArray.First().GksSingleShapeViewModel.GksViewViewModelBase.ClearSingleShapePartSelection();

        using TransactionUnit transactionUnit = new(TransactionId.DeleteSingleShapeParts);

        // The using declaration keeps the transaction unit open until the method returns, so every
        // helper call below runs inside the one DeleteSingleShapeParts transaction. Each helper
        // returns early when the array holds none of its types. For example, a batch of two free
        // shape marks and one control dimension gets past the early return only in the free-mark
        // and control-dimension helpers.
        DeleteGradingDimensionsWithBusiness(toRemoveSingleShapePartsArray, business);

        // Besides the shape lines, this step removes the grading points behind the deleted lines
        // when the shape-line business is a grading one.
        DeleteShapeLinesAndShapeLinePointsWithBusiness(toRemoveSingleShapePartsArray, business);

        DeleteGradingPointsGroupWithBusiness(toRemoveSingleShapePartsArray, business);

        DeleteFreeShapeMarksWithBusiness(toRemoveSingleShapePartsArray, business);

        DeleteControlDimensionsWithBusiness(toRemoveSingleShapePartsArray, business);

        DeleteLineDependentShapeMarksWithBusiness(toRemoveSingleShapePartsArray, business);

        DeleteAdditionalShapeElementsWithBusiness(toRemoveSingleShapePartsArray, business);

        DeleteKnittingRangePlacementsWithBusiness(toRemoveSingleShapePartsArray, business);
    }

    internal static IEnumerable<IGksGradingPoint> GetSelectedGradingPointsOfSingleShape(GksSingleShapeViewModel gksSingleShapeViewModel)
    {
        // Selected origin or free shape marks come first, then selected shape line points. The
        // result is a lazy sequence, so it reads the selection when enumerated, not when this
        // method returns. Cast throws if an element does not implement IGksGradingPoint.
        return gksSingleShapeViewModel.SelectedOriginOrFreeShapeMarkViewModels.Cast<IGksGradingPoint>()
                                      .Concat(gksSingleShapeViewModel.SelectedShapeLinePointViewModels.Cast<IGksGradingPoint>());
    }

    /// <summary>
    /// This handler calls SetDrawingTool without first setting CurrentActiveDrawingToolKind. If the
    /// returned tool is not a MakeSymmetricalDrawingTool, nothing happens.
    /// </summary>
    internal static void MakeSymmetricalCommandHandler(DrawingToolsController drawingToolsController, ITableItemGradingPointViewModel gradingPoint)
    {
        if (drawingToolsController.SetDrawingTool(DrawingToolKind.MakeSymmetrical) is MakeSymmetricalDrawingTool makeSymmetricalDrawingTool)
        {
            // Multi-action is switched off before the action runs on the given grading point.
            makeSymmetricalDrawingTool.IsMultiAction = false;
            makeSymmetricalDrawingTool.MakeSymmetricalAction(gradingPoint);
        }
    }

    internal static void MakeTwoPointSymmetricalCommandHandler(DrawingToolsController drawingToolsController, IGksGradingPoint gksGradingPoint)
    {
        // Sets the active kind first, then requests the same kind. The tool is started with the
        // controller's mouse-button handler and the given point.
        drawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.MirrorPointsVerticalOnOriginPointAxis;

        if (drawingToolsController.SetDrawingTool(DrawingToolKind.MirrorPointsVerticalOnOriginPointAxis) is MirrorPointsVerticalOnOriginAxisDrawingTool mirrorPointsVerticalOnOriginAxisDrawingTool)
        {
            mirrorPointsVerticalOnOriginAxisDrawingTool.IsMultiAction = false;
            mirrorPointsVerticalOnOriginAxisDrawingTool.StartAction(drawingToolsController.SingleShapeVisualHostMouseButtonActioned,
                                                                    gksGradingPoint);
        }
    }

    internal static void RemoveJoinOfSelectedGradingPointsInSingleShape_GKS(GksSingleShapeViewModel gksSingleShapeViewModel)
    {
        // Removes the grading position dependencies of every selected point through the view's
        // shaping business, all within one RemoveJoinOfGradingPoints transaction.
        IEnumerable<IGksGradingPoint> gradingPoints = GetSelectedGradingPointsOfSingleShape(gksSingleShapeViewModel);

        using TransactionUnit transactionUnit = new(TransactionId.RemoveJoinOfGradingPoints);

        gradingPoints.ForEach(p =>
                                  gksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.RemoveAllGradingPositionDependencies
                                      (p.TableItemGradingPointViewModel));
    }

    internal static void RemoveJoinOfSelectedGradingPointsInSingleShape_NLS(GksSingleShapeViewModel gksSingleShapeViewModel)
    {
        // Has the same effect as the _GKS variant, but reads ShapingBusiness once into a local
        // before the transaction instead of once per point.
        IEnumerable<IGksGradingPoint> gradingPoints = GetSelectedGradingPointsOfSingleShape(gksSingleShapeViewModel);

        Business.IShapingBase business = gksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness;

        using TransactionUnit transactionUnit = new(TransactionId.RemoveJoinOfGradingPoints);

        gradingPoints.ForEach(p => business.GradingPointBusiness.RemoveAllGradingPositionDependencies(p.TableItemGradingPointViewModel));
    }

    internal static void RemoveSymmetryOfSelectedGradingPointsInSingleShape(GksSingleShapeViewModel gksSingleShapeViewModel)
    {
        // Removes all mirrorings of each selected grading point inside one
        // RemoveSymmetryOfGradingPoints transaction.
        IEnumerable<IGksGradingPoint> gradingPoints = GetSelectedGradingPointsOfSingleShape(gksSingleShapeViewModel);

        using TransactionUnit transactionUnit = new(TransactionId.RemoveSymmetryOfGradingPoints);

        gradingPoints.ForEach(p => gksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.GradingPointBusiness.RemoveAllGradingPointMirrorings
                                  (p.TableItemGradingPointViewModel));
    }

    internal static void SetCopyPropertiesCommandHandler(DrawingToolsController drawingToolsController, SingleShapePartViewModel partViewModel)
    {
        drawingToolsController.CurrentActiveDrawingToolKind = DrawingToolKind.CopyProperties;

        // When the controller does not return a CopyPropertiesDrawingTool, the method returns
        // without starting anything, but CurrentActiveDrawingToolKind has already been changed by
        // then.
        if (drawingToolsController.SetDrawingTool(DrawingToolKind.CopyProperties) is not CopyPropertiesDrawingTool copyPropertiesDrawingTool)
        {
            return;
        }

        copyPropertiesDrawingTool.IsMultiAction = false;
        copyPropertiesDrawingTool.StartAction(partViewModel);
    }

    internal static void SetNewDimensionCommandHandler(DrawingToolsController drawingToolsController,
                                                       IGksGradingPoint startPointViewModel,
                                                       DrawingToolKind newDrawingToolKind)
    {
        // The caller chooses the tool kind. A kind whose tool does not derive from
        // NewDimensionDrawingToolBase only changes CurrentActiveDrawingToolKind.
        drawingToolsController.CurrentActiveDrawingToolKind = newDrawingToolKind;

        if (drawingToolsController.SetDrawingTool(newDrawingToolKind) is not NewDimensionDrawingToolBase newDimensionDrawingTool)
        {
            return;
        }

        newDimensionDrawingTool.IsMultiAction = false;

        // The dimension starts at the given point and is completed through the controller's
        // mouse-button handler.
        newDimensionDrawingTool.StartAction(drawingToolsController.SingleShapeVisualHostMouseButtonActioned, startPointViewModel);
    }

    internal static void SetNewJoinPoints_NLS(DrawingToolsController drawingToolsController,
                                              GksGradingPointViewModel mainShapeLinePointViewModel,
                                              DrawingToolKind newDrawingToolKind)
    {
        drawingToolsController.CurrentActiveDrawingToolKind = newDrawingToolKind;

        // As with the dimension tools, a kind that yields a tool of any other type leaves only the
        // active kind changed.
        if (drawingToolsController.SetDrawingTool(newDrawingToolKind) is not JoinPointsDrawingTool_NLS newJoinPointsDrawingTool)
        {
            return;
        }

        newJoinPointsDrawingTool.IsMultiAction = false;

        newJoinPointsDrawingTool.StartAction(drawingToolsController.SingleShapeVisualHostMouseButtonActioned, mainShapeLinePointViewModel);
    }

    private static void DeleteAdditionalShapeElementsWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray,
                                                                  Business.IShapingBase business)
    {
        // Additional shape elements are removed one by one through the fabric piece business, by
        // their ShapeElementDataViewModel.
        toRemoveSingleShapePartsArray.OfType<AdditionalShapeElementViewModel>()
                                     .ToList()
                                     .ForEach(item => business.FabricPieceBusiness.RemoveShapeElement(item.ShapeElementDataViewModel));
    }

    private static void DeleteControlDimensionsWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray, Business.IShapingBase business)
    {
        // Collects the table item control dimensionings of the selected control dimensions, which
        // are then removed one by one.
        List<ITableItemControlDimensioningViewModel> tableItemControlDimensioningViewModels =
        [
            .. toRemoveSingleShapePartsArray.OfType<ControlDimensionViewModel>().Select(gksVm => gksVm.TableItemControlDimensioningViewModel),
        ];

        if (!tableItemControlDimensioningViewModels.Any())
        {
            return;
        }

        tableItemControlDimensioningViewModels.ForEach(tableItemControlDimensioningViewModel =>
                                                           business.ControlDimensioningBusiness.RemoveControlDimensioning
                                                               (tableItemControlDimensioningViewModel));
    }

    private static void DeleteFreeShapeMarksWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray, Business.IShapingBase business)
    {
        // Free shape marks are removed as grading points, one call each, with false passed as the
        // second argument.
        List<ITableItemGradingPointViewModel> tableItemGradingPointViewModels =
        [
            .. toRemoveSingleShapePartsArray.OfType<FreeShapeMarkViewModel>().Select(vm => vm.TableItemGradingPointViewModel),
        ];

        if (!tableItemGradingPointViewModels.Any())
        {
            return;
        }

        foreach (ITableItemGradingPointViewModel tableItemGradingPointViewModel in tableItemGradingPointViewModels)
        {
            business.GradingPointBusiness.Remove(tableItemGradingPointViewModel, false);
        }

        // The knitting range placement and dimension editor popups are closed only when at least
        // one free shape mark was removed.
        KnittingRangePlacementEditorController.Close();
        DimensionEditorController.Close();
    }

    private static void DeleteGradingDimensionsWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray,
                                                            Business.IShapingBase business)
    {
        // Grading dimensions are removed in one call through the measurement business of the
        // business cast to IShapingGrading, passing the concrete dimensionings of the selected
        // view models; afterwards both popups are closed.
        List<GradingDimensionViewModel> gradingDimensionViewModels = toRemoveSingleShapePartsArray.OfType<GradingDimensionViewModel>().ToList();

        if (!gradingDimensionViewModels.Any())
        {
            return;
        }

        ((Business.IShapingGrading)business)?.MeasurementBusiness.RemoveConcreteDimensionings(gradingDimensionViewModels.Select(itm =>
                                                                                                                               itm
                                                                                                                                   .ConcreteDimensioningViewModel));

        KnittingRangePlacementEditorController.Close();
        DimensionEditorController.Close();
    }

    private static void DeleteGradingPointsGroupWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray, Business.IShapingBase business)
    {
        // Selected grading point groups are passed in one call to UnGroupGradingPoints with their
        // table item groupings.
        List<GradingPointsGroupViewModel> gradingPointsGroupViewModels = toRemoveSingleShapePartsArray.OfType<GradingPointsGroupViewModel>().ToList();

        if (!gradingPointsGroupViewModels.Any())
        {
            return;
        }

        List<ITableItemGradingPointGroupingViewModel> tableItemGradingPointGroupingViewModels = gradingPointsGroupViewModels
                                                                                               .Select(m => m.TableItemGradingPointGroupingViewModel)
                                                                                               .ToList();

        ((Business.IShapingGrading)business)?.GradingPointGroupingBusiness.UnGroupGradingPoints(tableItemGradingPointGroupingViewModels);
    }

    private static void DeleteKnittingRangePlacementsWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray,
                                                                  Business.IShapingBase business)
    {
        // The knitting range placement editor is closed only when the batch holds at least one
        // placement, and before the placements are removed in a single call.
        if (!toRemoveSingleShapePartsArray.OfType<KnittingRangePlacementViewModel>().ToList().Any())
        {
            return;
        }

        KnittingRangePlacementEditorController.Close();

        List<IKnittingRangePlacementDataViewModel> knittingRangePlacementDataViewModels =
        [
            .. toRemoveSingleShapePartsArray.OfType<KnittingRangePlacementViewModel>().Select(m => m.KnittingRangePlacementDataViewModel),
        ];

        business.KnittingRangePlacementBusiness.RemoveKnittingRangePlacements(knittingRangePlacementDataViewModels);
    }

    private static void DeleteLineDependentShapeMarksWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray,
                                                                  Business.IShapingBase business)
    {
        // Line-dependent shape marks are deleted in one call with their table item shape marks;
        // the projection passed in is lazy and is enumerated by the callee.
        List<LineDependentShapeMarkViewModel> lineDependentShapeMarkViewModels = toRemoveSingleShapePartsArray.OfType<LineDependentShapeMarkViewModel>()
                                                                                   .ToList();

        if (!lineDependentShapeMarkViewModels.Any())
        {
            return;
        }

        business.ShapeMarkBusiness.DeleteLineDependentShapeMarks(lineDependentShapeMarkViewModels.Select(m => m.TableItemShapeMarkViewModel));
    }

    private static void DeleteShapeLinesAndShapeLinePointsWithBusiness(SingleShapePartViewModel[] toRemoveSingleShapePartsArray,
                                                                       Business.IShapingBase business)
    {
        // Both selected main shape line points and selected main shape lines lead to whole shape
        // lines being removed. The set collapses duplicates, so a line selected together with two
        // of its points is passed once.
        List<MainShapeLinePointViewModel> mainShapeLinePointViewModels = toRemoveSingleShapePartsArray.OfType<MainShapeLinePointViewModel>().ToList();

        HashSet<ITableItemShapeLineViewModel> tableItemShapeLineViewModels
            = toRemoveSingleShapePartsArray.OfType<MainShapeLineViewModel>().Select(vm => vm.TableItemShapeLineViewModel).ToHashSet();

        if (mainShapeLinePointViewModels.Any())
        {
            if (false /* other version: mainShapeLinePointViewModels.First().TableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.LIS (ShapeInputType holds no LIS) */)
            {
                IEnumerable<MainShapeLinePointViewModel> mainShapeLinePointViewModelsToRemove =
                    mainShapeLinePointViewModels.Where(m => !tableItemShapeLineViewModels.Contains(m.TableItemShapeLineViewModel));

                if (business.SingleShapeBusiness is Business.LineShape.ISingleShapeBusinessForLineShape singleShapeBusinessForLineShape)
                {
                    singleShapeBusinessForLineShape.RemoveShapeLinesRelativeLis(mainShapeLinePointViewModelsToRemove
                                                                                .Select(m => m.TableItemShapeLineViewModel).ToList());
                }
            }
            else
            {
                // Each selected line point adds its owning shape line to the set, so that line is
                // deleted; a point whose line is already in the set adds nothing new.
                foreach (MainShapeLinePointViewModel mainShapeLinePointViewModel in mainShapeLinePointViewModels)
                {
                    tableItemShapeLineViewModels.Add(mainShapeLinePointViewModel.TableItemShapeLineViewModel);
                }
            }
        }

        // Stops here when neither lines nor line points were selected.
        if (!tableItemShapeLineViewModels.Any())
        {
            return;
        }

        // A line-shape business removes all collected lines in one call. This check and the
        // grading check below are independent, so a business implementing both interfaces goes
        // through both steps.
        if (business.ShapeLineBusiness is Business.LineShape.IShapeLineBusinessForLineShape shapeLineBusinessForLineShape)
        {
            shapeLineBusinessForLineShape.Remove(tableItemShapeLineViewModels.ToList());
        }

        // Without a grading shape-line business the method stops here, so grading points are
        // removed only in that case.
        if (business.ShapeLineBusiness is not Business.Grading.IShapeLineBusinessForGrading)
        {
            return;
        }

        // Each deleted line's TableItemGradingPointViewModel is then removed as a grading point
        // with false as the second argument, the same way as for free shape marks.
        List<ITableItemGradingPointViewModel> gradingPointViewModelToRemove =
            tableItemShapeLineViewModels.Select(m => m.TableItemGradingPointViewModel).ToList();

        if (!gradingPointViewModelToRemove.Any())
        {
            return;
        }

        foreach (ITableItemGradingPointViewModel gradingPointViewModel in gradingPointViewModelToRemove)
        {
            business.GradingPointBusiness.Remove(gradingPointViewModel, false);
        }

        // The popups are closed after the grading points are removed, as in the other grading
        // helpers.
        KnittingRangePlacementEditorController.Close();
        DimensionEditorController.Close();
    }
}
