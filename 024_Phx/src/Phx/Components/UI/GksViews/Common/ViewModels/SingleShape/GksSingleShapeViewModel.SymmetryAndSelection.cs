/*
 * Glue between the single-shape view and the grading business layer, the global selection service
 * and the status output. The symmetry commands cast the shared ShapingBusiness to a grading
 * interface and pass a direction flag to the fabric piece business inside a TransactionUnit. Event
 * handlers react to start data and knitting range changes. UpdateSelectedShapeLinesInfo turns the
 * selected main lines into a status string. The SyncSelectionBetweenGlobalStatusAnd… methods copy
 * the current selection from GlobalStatus.SelectionService into this view model's selection lists,
 * and RefreshSelections runs them all in sequence. Every sync does nothing unless
 * IsSingleShapeForActiveSize is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ActiproSoftware.Windows.Input;

using Phx.Components.Business;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.GradingPointOffset;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Engine.Actions;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SteppingInfos;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.ProjectHierarchy;

using ViewModelBase = Phx.Components.UI.BasicControls.BaseClasses.ViewModelBase;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape
{
    public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
    {
        #region Methods

        private void RestoreSymmetryOfAllMarkPointsFromRightToLeft_Executed()
        {
            // The transaction is opened before the business type check, so the early return still
            // leaves through the using block and disposes the unit. The boolean passed to
            // SetMarkPointsSymmetry is false here.
            using (var transactionUnit
                   = new TransactionUnit(TransactionId.ShapeLineShapeMarkPointsMirrored, true, default))
            {
                // Mark-point symmetry needs the grading-specific fabric piece business; any other
                // implementation leaves the command with no effect.
                if (GksViewViewModelBase.ShapingBusiness.FabricPieceBusiness is not IFabricPieceBusinessForGrading
                    fabricPieceBusiness)
                {
                    return;
                }

                fabricPieceBusiness.SetMarkPointsSymmetry(
                    SingleShapeDataViewModel.FabricPieceViewModel,
                    false);
            }
        }

        /// <summary>
        /// Each CanExecute passes the same direction flag as its Executed counterpart (true here),
        /// so the enabled state is checked for the exact operation the command would run.
        /// forShapeLines: true limits the check to shape line grading points.
        /// </summary>
        private bool RestoreSymmetryOfAllShapeLinePointsFromLeftToRight_CanExecute(object obj)
        {
            // Without grading support the command stays disabled.
            if (GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGradingBusiness)
            {
                return false;
            }

            return shapingGradingBusiness.FabricPieceBusiness.CanSetGradingpointSymmetry(
                SingleShapeDataViewModel.FabricPieceViewModel,
                true,
                forShapeLines: true);
        }

        /// <summary>
        /// Unlike the mark-point command, the cast happens before the transaction is created, but
        /// the null check still sits inside the using block.
        /// </summary>
        private void RestoreSymmetryOfAllShapeLinePointsFromLeftToRight_Executed()
        {
            var shapingGradingBusiness = GksViewViewModelBase.ShapingBusiness as IShapingGrading;
            using (var transactionUnit =
                   new TransactionUnit(TransactionId.GradingGeneralGradingpointsMirrored, true, default))
            {
                if (shapingGradingBusiness == null)
                {
                    return;
                }

                // The true flag matches the one checked in the corresponding CanExecute.
                shapingGradingBusiness.FabricPieceBusiness.SetShapePointsSymmetry(
                    SingleShapeDataViewModel.FabricPieceViewModel,
                    true);
            }
        }

        /// <summary>
        /// Mirror of the left-to-right check with the direction flag set to false.
        /// </summary>
        private bool RestoreSymmetryOfAllShapeLinePointsFromRightToLeft_CanExecute(object obj)
        {
            if (GksViewViewModelBase.ShapingBusiness is not IShapingGrading shapingGradingBusiness)
            {
                return false;
            }

            return shapingGradingBusiness.FabricPieceBusiness.CanSetGradingpointSymmetry(
                SingleShapeDataViewModel.FabricPieceViewModel,
                false,
                forShapeLines: true);
        }

        /// <summary>
        /// Same structure as the left-to-right command, but it passes false to
        /// SetShapePointsSymmetry.
        /// </summary>
        private void RestoreSymmetryOfAllShapeLinePointsFromRightToLeft_Executed()
        {
            var shapingGradingBusiness = GksViewViewModelBase.ShapingBusiness as IShapingGrading;
            using (var transactionUnit =
                   new TransactionUnit(TransactionId.GradingGeneralGradingpointsMirrored, true, default))
            {
                if (shapingGradingBusiness == null)
                {
                    return;
                }

                shapingGradingBusiness.FabricPieceBusiness.SetShapePointsSymmetry(
                    SingleShapeDataViewModel.FabricPieceViewModel,
                    false);
            }
        }

        private void ShowFabricPiecePropertiesDialogCommand_Executed()
        {
            // The dialog service is resolved from the dependency injection container on every
            // call, and the current fabric piece view model is passed to it.
            DependencyInjectionFactory.GetInstance<IApplicationService>()
                .DialogContainerService.FabricPiecePropertiesDialogService
                .OpenDialog(this.SingleShapeDataViewModel.FabricPieceViewModel);
        }

        //Start
        private void StartDataRefViewModelOnItemChanged(
            object? sender,
            EventArgs<Phx.Components.Data.PatternData.Start.StartDataProperties> eventArgs)
        {
            StartDataProperties startDataProperties = eventArgs.Argument;

            if (false /* other version: startDataProperties == StartDataProperties.Diameter
                || startDataProperties == StartDataProperties.InitialRow
                || startDataProperties == StartDataProperties.InitialStitch
                || startDataProperties == StartDataProperties.RoundSlitAngleDegree
                || startDataProperties == StartDataProperties.RoundSlitWidthStitches (StartDataProperties holds none of them) */)
            {
                this.CreateStartViewModel();
            }
        }

        private void TableKnittingRangeViewModelOnKnittingRangePlacementCollectionChanged(
            object? sender,
            EventArgs eventArgs)
        {
            // The compound OR adds the KnittingRangePlacement flag and keeps any other flags
            // already collected in UpdateKindAfterTransaction.
            UpdateKindAfterTransaction
                |= UpdateKindAfterTransaction.KnittingRangePlacement;
        }

        private void UpdateAllSteppingInfoViewModels()
        {
            // When the view shows stitch units, none of the stepping info view models are
            // refreshed.
            if (GksViewViewModelBase.IsViewInStitchUnit) return;

            // Each stepping info view model may not exist yet, so the null-conditional calls skip
            // missing ones. Contours use RefreshAll, while the others use Refresh.
            SteppingInfoContoursViewModel?.RefreshAll();
            SteppingInfoKnittingRangePlacementsViewModel?.Refresh();
            SteppingInfoStartViewModel?.Refresh();
            SteppingInfoSummaryViewModel?.Refresh();
        }

        private void UpdateSelectedShapeLinesInfo()
        {
            IEnumerable<MainShapeLineViewModel> mainLineViewModels = this.SelectedMainLineViewModels
                .Cast<MainShapeLineViewModel>();

            // Materialising the sequence once keeps the Any check and later queries from running
            // the Cast again.
            var mainLineViewModelsEnumerable
                = mainLineViewModels as MainShapeLineViewModel[] ?? mainLineViewModels.ToArray();

            // These defaults stay in place when nothing is selected; a zero dimension then sets
            // the output to null.
            Vector dimension = new Vector();
            Point startPoint = new();
            Point endPoint = new();

            if (mainLineViewModelsEnumerable.Any())
            {
                MainShapeLineViewModel[] mainLines = mainLineViewModels as MainShapeLineViewModel[]
                                                     ?? mainLineViewModelsEnumerable.ToArray();

                MainShapeLineViewModel? firstLine = mainLines.FirstOrDefault();
                MainShapeLineViewModel? lastLine = mainLines.LastOrDefault();

                if (firstLine == null)
                {
                    GlobalStatus.SelectedShapeLinesInfoOutput = string.Empty;

                    return;
                }

                if (lastLine == null)
                {
                    GlobalStatus.SelectedShapeLinesInfoOutput = string.Empty;

                    return;
                }

                // The start-to-end order depends on which half the first selected line lies in.
                // For a left-half line, selection order is used. Otherwise first and last are
                // swapped, so the reported start comes from the last selected line.
                if (firstLine.IsLineLocationLeftHalf)
                {
                    firstLine = mainLines.FirstOrDefault();
                    lastLine = mainLines.LastOrDefault();
                }
                else
                {
                    firstLine = mainLines.LastOrDefault();
                    lastLine = mainLines.FirstOrDefault();
                }

                if (firstLine == null)
                {
                    GlobalStatus.SelectedShapeLinesInfoOutput = string.Empty;

                    return;
                }

                if (lastLine == null)
                {
                    GlobalStatus.SelectedShapeLinesInfoOutput = string.Empty;

                    return;
                }

                // First and Last require every selected line to have at least one rasterized info;
                // an empty RasterizedInfos would throw here.
                startPoint = firstLine.RasterizedInfos.First().Position;
                endPoint = lastLine.RasterizedInfos.Last().Position;

                // When the path runs from a left-half line to a line outside the left half, the
                // end point is read from the last line's rasterized points in reversed order
                // instead.
                if (firstLine.IsLineLocationLeftHalf && !lastLine.IsLineLocationLeftHalf)
                {
                    endPoint = lastLine.RasterizedInfos.Reverse().Last().Position;
                }

                // The bounding box uses only the first and last rasterized positions of each line,
                // not the points in between. Example: first points (2,5) and (8,1), last points
                // (4,9) and (10,3). Then X runs from min(2,8,4,10)=2 to 10, and Y runs from 1 to
                // 9.
                var tempX1 = mainLines
                    .Min(m => m.RasterizedInfos.First().Position.X);

                var tempX2 = mainLines
                    .Min(m => m.RasterizedInfos.Last().Position.X);

                var maxX1 = Math.Min(tempX1, tempX2);

                var tempMin2 = mainLines
                    .Max(m => m.RasterizedInfos.First().Position.X);

                var tempMax2 = mainLines
                    .Max(m => m.RasterizedInfos.Last().Position.X);

                var maxX2 = Math.Max(tempMin2, tempMax2);

                var tempY1 = mainLines
                    .Min(m => m.RasterizedInfos.First().Position.Y);

                var tempY2 = mainLines
                    .Min(m => m.RasterizedInfos.Last().Position.Y);

                var maxY1 = Math.Min(tempY1, tempY2);

                var tempMaxY1 = mainLines
                    .Max(m => m.RasterizedInfos.First().Position.Y);

                var tempMaxY2 = mainLines
                    .Max(m => m.RasterizedInfos.Last().Position.Y);

                var maxY2 = Math.Max(tempMaxY1, tempMaxY2);

                // With the example values above, the dimension is 8 by 8.
                dimension.X = maxX2 - maxX1;
                dimension.Y = maxY2 - maxY1;
            }

            // Output format is "startX;startY -> endX;endY = width x height". A zero bounding box,
            // including the no-selection case, yields null rather than an empty string. The early
            // exits above set string.Empty instead.
            GlobalStatus.SelectedShapeLinesInfoOutput
                = dimension != default
                ? $"{startPoint.X};{startPoint.Y} -> {endPoint.X};{endPoint.Y} = {dimension.X}x{dimension.Y}"
                : null;
        }

        public void ClearSingleShapePartSelectionNotInGlobalStatus()
        {
            // Only the local stepping info selection is replaced with a new empty list; the global
            // selection service is left unchanged.
            SelectedSteppingInfoViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
        }

        internal void RefreshSelections()
        {
            // Selections are only mirrored into the single shape that belongs to the active size;
            // the individual sync methods repeat this guard so they can also be called on their
            // own.
            if (!IsSingleShapeForActiveSize)
            {
                return;
            }

            // Each call pulls one category of selection from GlobalStatus.SelectionService into
            // the matching local list.
            this.SyncSelectionBetweenGlobalStatusAndGradingDimensions();

            SyncSelectionBetweenGlobalStatusAndControlDimensions();
            SyncSelectionBetweenGlobalStatusAndShapeLines();
            SyncSelectionBetweenGlobalStatusAndShapeLinePoints();
            SyncSelectionBetweenGlobalStatusAndOriginOrFreeShapeMarks();
            SyncSelectionBetweenGlobalStatusAndShapeMarkPointOfLines();
            SyncSelectionBetweenGlobalStatusAndAdditionalShapeElements();
            SyncSelectionBetweenGlobalStatusAndShapeElementAnchors();
            SyncSelectionBetweenGlobalStatusAndKnittingRangePlacements();
            SyncSelectionBetweenGlobalStatusAndGradingPointsGroups();
        }

        internal void SyncSelectionBetweenGlobalStatusAndAdditionalShapeElements()
        {
            if (!this.IsSingleShapeForActiveSize)
            {
                return;
            }

            // This reuses the selection-changed handler, with a null sender, to push the current
            // global shape element selection through the same code path as a live change.
            SelectedShapeElementViewModelsOnSelectedItemsChanged(
                null,
                new EventArgs<IEnumerable<IShapeElementDataViewModel>>(GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems));
        }

        internal void SyncSelectionBetweenGlobalStatusAndControlDimensions()
        {
            if (!IsSingleShapeForActiveSize)
            {
                return;
            }

            var selectedControlDimensioningViewModels
                = GlobalStatus.SelectionService.SelectedControlDimensioningViewModels.SelectedItems;

            // Items are matched by table item key. A selected control dimension with no local
            // counterpart produces a null entry, because FirstOrDefault is used per selected item.
            SelectedControlDimensionViewModels
                = selectedControlDimensioningViewModels
                    .Select(selectedVm =>
                        ControlDimensionViewModels.FirstOrDefault(
                            vms =>
                                vms.TableItemControlDimensioningViewModel.Key.Equals(selectedVm.Key)))
                    .ToList();
        }

        internal void SyncSelectionBetweenGlobalStatusAndGradingDimensions()
        {
            if (!IsSingleShapeForActiveSize)
            {
                return;
            }

            var selectedDimensioningViewModels
                = GlobalStatus.SelectionService.SelectedConcreteDimensioningViewModels.SelectedItems;

            // This list is replaced by the next assignment, so the reference-based Contains match
            // does not decide the final selection.
            SelectedGradingDimensionViewModels
                = GradingDimensionViewModels.Where(vm =>
                        selectedDimensioningViewModels.Contains(vm.ConcreteDimensioningViewModel))
                    .ToList();

            // The final selection follows the order of the global selection and matches by Equals
            // on the ConcreteDimensioningData. A global item with no local view model yields a
            // null entry.
            SelectedGradingDimensionViewModels
                = selectedDimensioningViewModels.Select(selectedViewModel =>
                        GradingDimensionViewModels.FirstOrDefault(vms =>
                            vms.ConcreteDimensioningViewModel.ConcreteDimensioningData.Equals(selectedViewModel
                                .ConcreteDimensioningData)))
                    .ToList();
        }

        internal void SyncSelectionBetweenGlobalStatusAndGradingPointsGroups()
        {
            if (!IsSingleShapeForActiveSize) return;

            // As with shape elements, the existing handler is called with a null sender and the
            // current global grading point group selection.
            SelectedGradingPointsGroupsViewModelsOnSelectedItemsChanged(null,
                new EventArgs<IEnumerable<ITableItemGradingPointGroupingViewModel>>(GlobalStatus.SelectionService
                    .SelectedGradingPointsGroupsViewModels.SelectedItems));
        }

        internal void SyncSelectionBetweenGlobalStatusAndKnittingRangePlacements()
        {
            if (!IsSingleShapeForActiveSize)
            {
                return;
            }

            IEnumerable<IKnittingRangePlacementDataViewModel> selectedKnittingRangeDataViewModels
                = GlobalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItems;

            // Knitting range placements are matched by Id. The result keeps the global selection
            // order, with a null entry for any Id not found among
            // KnittingRangePlacementViewModels.
            this.SelectedKnittingRangeViewModels = selectedKnittingRangeDataViewModels
                .Select(selectedViewModel =>
                    this.KnittingRangePlacementViewModels.FirstOrDefault(
                        vms =>
                            vms.KnittingRangePlacementDataViewModel.Id.Equals(selectedViewModel.Id)))
                .ToList();
        }
        #endregion
    }
}
