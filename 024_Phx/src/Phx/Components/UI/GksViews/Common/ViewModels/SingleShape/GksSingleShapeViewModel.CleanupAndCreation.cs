/*
 * Tears down and rebuilds the child view models that make up one shape view. Cleanup detaches
 * events, sets transaction-driven updates to Ignore and closes the anchor offset editor. It then
 * cleans up the child view models, nulls most of their references and resets every selection list
 * to an empty array. Each Create method cleans up the current children of one kind, then replaces
 * them with a new set, mostly built by SingleShapeHelper. Several of them yield no children unless
 * IsSingleShapeForActiveSize is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape
{
    public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
    {
        public override void Cleanup()
        {
            base.Cleanup();
            // Events are detached and UpdateKindAfterTransaction is set to Ignore before any child
            // is cleaned up, so the teardown of children starts only after this view model has
            // stopped reacting to them.
            DetachEvents();
            UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;

            ShapeElementAnchorOffsetEditorController.Close();

            // Each collection is cleaned and then nulled; the null-conditional call lets a
            // collection that was never created, or is already nulled, be skipped.
            mainShapeLineViewModelsOfAllShapeElements?.ForEach(m => m.Cleanup());
            mainShapeLineViewModelsOfAllShapeElements = null;

            mainShapeLinePointViewModelsOfAllShapeElements?.ForEach(m => m.Cleanup());
            mainShapeLinePointViewModelsOfAllShapeElements = null;

            controlDimensionViewModels?.ForEach(m => m.Cleanup());
            controlDimensionViewModels = null;

            gradingDimensionViewModels?.ForEach(m => m.Cleanup());
            gradingDimensionViewModels = null;

            knittingRangePlacementViewModels?.ForEach(m => m.Cleanup());
            knittingRangePlacementViewModels = null;

            originShapeMarkViewModels?.ForEach(x => x.Cleanup());
            originShapeMarkViewModels = null;

            freeShapeMarkViewModels?.ForEach(m => m.Cleanup());
            freeShapeMarkViewModels = null;
            lineDependentShapeMarkViewModels?.ForEach(m => m.Cleanup());
            lineDependentShapeMarkViewModels = null;

            mainShapeLineViewModelsOfStartup?.ForEach(m => m.Cleanup());
            mainShapeLineViewModelsOfStartup = null;

            anchorViewModels?.ForEach(x => x.Cleanup());
            anchorViewModels = null;

            mainShapeLineViewModelsOfBody?.ForEach(m => m.Cleanup());
            mainShapeLineViewModelsOfBody = null;

            additionalShapeElementViewModels?.ForEach(m => m.Cleanup());
            additionalShapeElementViewModels = null;

            startModuleViewModel?.Cleanup();

            gradingPointsGroupViewModels.ForEach(m => m.Cleanup());
            gradingPointsGroupViewModels = null;

            SteppingInfoContoursViewModel?.Cleanup();
            SteppingInfoStartViewModel?.Cleanup();
            SteppingInfoSummaryViewModel?.Cleanup();
            SteppingInfoShapeMarksViewModel?.Cleanup();
            VerticalReferencePointViewModel?.Cleanup();
            steppingInfoKnittingRangePlacementsViewModel?.Cleanup();
            steppingInfoKnittingRangePlacementsViewModel = null;

            backgroundImageViewModel?.Cleanup();
            backgroundImageViewModel = null;

            // The selections are reset through the properties and then through their backing
            // fields, so each one ends as an empty array rather than null, and enumerating it
            // after cleanup yields nothing.
            SelectedOriginOrFreeShapeMarkViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedLineDependentShapeMarkViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedMainLineViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedShapeLinePointViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedGradingDimensionViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedControlDimensionViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedSteppingInfoViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedGradingPointsGroupsViewModels = Array.Empty<SingleShapePartViewModel>();
            SelectedKnittingRangeViewModels = Array.Empty<SingleShapePartViewModel>();

            selectedAdditionalShapeElementViewModels = Array.Empty<SingleShapePartViewModel>();

            selectedAnchorViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedControlDimensionViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedGradingDimensionViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedKnittingRangeViewModels = Array.Empty<SingleShapePartViewModel>();

            selectedLineDependentShapeMarkViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedMainLineViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedOriginOrFreeShapeMarkViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedShapeLinePointViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedGradingPointsGroupsViewModels = Array.Empty<SingleShapePartViewModel>();
            selectedSteppingInfoViewModels = Array.Empty<SingleShapePartViewModel>();

            actionRibbonCommands = null;

            stitchRasterContours = null;
        }

        /// <summary>
        /// Creates new additional shape element viewmodels.
        /// </summary>
        public void CreateAdditionalShapeElementViewModels()
        {
            // The old elements are cleaned up before being replaced; ToList runs the helper's
            // sequence once, so each new element is created a single time and later reads of the
            // property do not build it again.
            AdditionalShapeElementViewModels?.ForEach(item => item.Cleanup());
            AdditionalShapeElementViewModels = Helpers.SingleShapeHelper.CreateAdditionalShapeElementViewModels(this).ToList();
        }

        /// <summary>
        /// Creates new BackgroundImageViewModel.
        /// </summary>
        public void CreateBackgroundImageViewModel()
        {
            var data = SingleShape;
            // Without shape data the method returns early and leaves the current
            // BackgroundImageViewModel unchanged instead of clearing it.
            if (data == null)
            {
                return;
            }

            // Only the background image of the active shapesize is relevant
            if (IsSingleShapeForActiveSize)
            {
                // Only the first table item that passes both checks is used: its image must exist
                // in the image pool and its SingleShapeKey must equal this shape's key. For items
                // A (image missing) and B (image present, key matches), B is chosen. If the size
                // is not active, the items are null or no item matches, control falls through and
                // the property is set to null.
                var imagePool = data.ShapeCollection.ImagePool;
                var tableBackgroundImageItems = GksViewViewModelBase.CurrentSelectedShapeSizeDataViewModel?.TableBackgroundImageViewModel?.Items;
                if (tableBackgroundImageItems != null)
                {
                    foreach (var tableItemBackgroundImage in tableBackgroundImageItems)
                    {
                        if (imagePool.GetImage(tableItemBackgroundImage.ImageKey) != null && tableItemBackgroundImage.SingleShapeKey.Equals(SingleShapeDataViewModel.Key))
                        {
                            BackgroundImageViewModel = new BackgroundImageViewModel(this, tableItemBackgroundImage);
                            return;
                        }
                    }
                }
            }

            BackgroundImageViewModel = null;
        }

        /// <summary>
        /// Creates new ControlDimensionViewModels.
        /// </summary>
        public void CreateControlDimensionViewModels()
        {
            // The existing view models are cleaned up first, so nothing created earlier is still
            // active when the list is replaced or emptied.
            ControlDimensionViewModels.ForEach(m => m.Cleanup());

            // A shape for a size that is not active gets an empty array, not null, so later
            // ForEach calls on the property still work.
            if (!IsSingleShapeForActiveSize)
            {
                ControlDimensionViewModels = Array.Empty<ControlDimensionViewModel>();
                return;
            }
            ControlDimensionViewModels = Helpers.SingleShapeHelper.CreateControlDimensionViewModels(this).ToList();
        }

        /// <summary>
        /// Creates new GradingDimensionViewModels.
        /// </summary>
        public void CreateGradingDimensionViewModels()
        {
            GradingDimensionViewModels?.ForEach(item => item.Cleanup());

            if (!IsSingleShapeForActiveSize)
            {
                GradingDimensionViewModels = Array.Empty<GradingDimensionViewModel>();
                return;
            }

            // These dimensioning items supply the concrete dimensions whose collections are
            // watched for changes.
            var dimensioningViewModels = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items;

            // After creating a new grading dimension there is not ITableItemDimensioningViewModel (only DataOptions). Otherwise it's too much work to create/delete the table item (see GradingDimensionCreator.Create).
            // Detach CollectionChanged, add items and attach CollectionChanged new
            dimensioningViewModels.SelectMany(dimensioningViewModel => dimensioningViewModel.ConcreteDimensioningCollection).ForEach(concreteDimension => concreteDimension.TableItemDimensioningViewModel.ConcreteDimensioningCollection.RemoveCollectionChanged(new NotifyCollectionChangedEventHandler(ConcreteDimensionItemCollectionChanged)));

            // Creation runs while the handler is detached, so collection changes made during
            // creation do not trigger ConcreteDimensionItemCollectionChanged.
            GradingDimensionViewModels = Helpers.SingleShapeHelper.CreateGradingDimensionViewModels(this).ToList();

            // The SelectMany query is lazy and runs again here, so concrete dimensions added
            // during creation also get the handler.
            dimensioningViewModels.SelectMany(dimensioningViewModel => dimensioningViewModel.ConcreteDimensioningCollection).ForEach(concreteDimension => concreteDimension.TableItemDimensioningViewModel.ConcreteDimensioningCollection.AddCollectionChanged(new NotifyCollectionChangedEventHandler(ConcreteDimensionItemCollectionChanged)));
        }

        /// <summary>
        /// Creates new GradingPointGroupViewModels.
        /// </summary>
        public void CreateGradingPointGroupViewModels()
        {
            // The previous group view models are cleaned up before the list is rebuilt from the
            // grouping table.
            GradingPointsGroupViewModels.ForEach(m => m.Cleanup());

            var gradingPointsGroupViewModels = new List<GradingPointsGroupViewModel>();
            // A grouping gets a view model only if one of its grading points belongs to this
            // fabric piece and is grouped. The break adds at most one per grouping. For example, a
            // grouping with three matching points, two of them grouped, yields one view model. A
            // grouping whose points all belong to other fabric pieces yields none.
            foreach (var tableItemGradingPointGrouping in SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointGroupingViewModel.Items)
            {
                foreach (var gradingPoint in tableItemGradingPointGrouping.GradingPointCollection.Where(m => m.FabricPieceViewModel == GksFabricPieceViewModel.TableItemFabricPieceViewModel))
                {
                    if (gradingPoint.IsGrouped)
                    {
                        gradingPointsGroupViewModels.Add(new GradingPointsGroupViewModel(this, tableItemGradingPointGrouping));
                        break;
                    }
                }
            }

            // The list is assigned only after it is complete, so the property never holds a partly
            // filled list.
            GradingPointsGroupViewModels = gradingPointsGroupViewModels;
        }
    }
}
