/*
 * Copies selections made elsewhere onto this shape view's own selected lists. Some selections come
 * from the global selection service, and some arrive through selection-changed events from the
 * table side. Each method maps the selected table items back to the local view models that wrap
 * the same data item or table item, and drops any item with no local match. The sync methods do
 * nothing unless IsSingleShapeForActiveSize is true. The event handlers clear the local selection
 * when the event carries no items. Every method assigns a new list to the selected property
 * instead of editing the old one.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.IfaAnzg;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.DataServices.TableForming;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.Infrastructure.Undoable;
using Phx.Components.Infrastructure.Undoable.ActionParts;
using Phx.Components.Infrastructure.Undoable.ActionParts.ShapeElementPart;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.Actions.ShapeMarkActions;
using Phx.Components.UI.GksViews.Common.Actions.ShapeMarkActions.LineDependentPart;
using Phx.Components.UI.GksViews.Common.Actions.ShapeMarkActions.OriginMarkPart;
using Phx.Components.UI.GksViews.Common.Definition.GeometryArrowHeadItems;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts.ShapeMarkCreationParts.Common;
using Phx.Components.ViewModelFactory.Base.DefaultImplementation.GeometryArrowHeads;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.KnittingRange.DefaultImplementation;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.IfaAnzg;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.ShapeLinePoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.MarkPoints;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.MarkPoints.OriginMarkPoint;
using Dalranix.Cps.System.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.ViewModelFactory;
using Phx.Components.Business.SelectionService;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape
{

	#region Gks - Single Shape View
	public partial class GksSingleShapeViewModel
		: ViewModelBase,
		  ISelectable,
		  IActionRibbonCommands
	{

		#region Actions

		#region Sync Selection States

		/// <summary>
		/// The result lists free marks before origin marks, whatever the global order. For example,
		/// a global selection of [origin A, free B] becomes [B, A]. Matching uses DataItem.Equals,
		/// so a selected mark that this shape does not hold is silently dropped.
		/// </summary>
		internal void SyncSelectionBetweenGlobalStatusAndOriginOrFreeShapeMarks()
		{
			// Only the view for the active size mirrors the global selection; every other size
			// view keeps its current selection.
			if (IsSingleShapeForActiveSize == false) return;

			// The global selection is copied once into a list because the code enumerates it
			// twice, once for free marks and once for origin marks.
			var selectedItemsInGlobalStatus = GlobalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.ToList();

			// The sequence is typed as the common base so that the origin-mark matches can be
			// concatenated onto it. Without a local match, FirstOrDefault yields null, and the
			// Where removes those entries.
			var selectedItemsConvertedToMarkVm = selectedItemsInGlobalStatus.Select(selectedVm => this.FreeShapeMarkViewModels.FirstOrDefault(vms => vms.TableItemShapeMarkViewModel.DataItem.Equals(selectedVm.DataItem)))
																			.Where(m => m != null) as IEnumerable<ShapeMarkViewModelBase>;
			selectedItemsConvertedToMarkVm = selectedItemsConvertedToMarkVm.Concat(selectedItemsInGlobalStatus.Select(selectedVm => this.OriginShapeMarkViewModels.FirstOrDefault(vms => vms.TableItemShapeMarkViewModel.DataItem.Equals(selectedVm.DataItem)))
																											  .Where(x => x != null));

			// Both queries are deferred, and they only run here, when ToList builds the list that
			// is stored.
			SelectedOriginOrFreeShapeMarkViewModels = selectedItemsConvertedToMarkVm.ToList();
		}

		internal void SyncSelectionBetweenGlobalStatusAndShapeElementAnchors()
		{
			if (IsSingleShapeForActiveSize == false) return;

			// The anchor case is not mapped here. The global anchor selection is passed straight
			// to the anchor selection handler, as if that handler had received an event, with a
			// null sender.
			this.SelectedShapeAnchorViewModelsOnSelectedItemsChanged(
				null,
				new EventArgs<IEnumerable<IGksShapeElementAnchorViewModel>>(
					GlobalStatus.SelectionService.SelectedShapeElementAnchorViewModels.SelectedItems));
		}

		internal void SyncSelectionBetweenGlobalStatusAndShapeLinePoints()
		{
			if (IsSingleShapeForActiveSize == false) return;

			var selectedItemsInGlobalState       = GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.ToList();
			// Points are searched across the main line points of all shape elements. If two local
			// points share one data item, only the first one found is selected.
			var selectedItemsConvertedToLineVm   = selectedItemsInGlobalState.Select(selectedViewModel => this.MainShapeLinePointViewModelsOfAllShapeElements.FirstOrDefault(vms => vms.TableItemShapeLineViewModel.DataItem.Equals(selectedViewModel.DataItem)))
																			 .Where(m => m != null);
			this.SelectedShapeLinePointViewModels = selectedItemsConvertedToLineVm.ToList();
		}

		internal void SyncSelectionBetweenGlobalStatusAndShapeLines()
		{
			if (IsSingleShapeForActiveSize == false) return;

			// The global selection is not copied first here, because ToList below enumerates it
			// only once.
			var selectedItemsInGlobalState     = GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems;
			var selectedItemsConvertedToLineVm =
				selectedItemsInGlobalState.Select(selectedVm => this.MainShapeLineViewModelsOfAllShapeElements.FirstOrDefault(mainShapeLineViewModel => mainShapeLineViewModel.TableItemShapeLineViewModel.DataItem.Equals(selectedVm.DataItem)))
										  .Where(m => m != null);
			this.SelectedMainLineViewModels = selectedItemsConvertedToLineVm.ToList();
		}

		internal void SyncSelectionBetweenGlobalStatusAndShapeMarkPointOfLines()
		{
			if (IsSingleShapeForActiveSize == false) return;

			var itemsInGlobalStatus =
				GlobalStatus.SelectionService.SelectedLineDependentShapeMarkViewModels.SelectedItems;
			// This method differs from the others. It matches by containment of the table item
			// view model rather than by DataItem equality, and the result keeps the order of
			// LineDependentShapeMarkViewModels, not the global order.
			var viewModels = LineDependentShapeMarkViewModels.Where(vm => itemsInGlobalStatus.Contains(vm.TableItemShapeMarkViewModel))
															 .ToList();
			this.SelectedLineDependentShapeMarkViewModels = viewModels;
		}

		#endregion

		#region Event handler

		private void SelectedGradingPointsGroupsViewModelsOnSelectedItemsChanged(object                                                                   sender,
																				 EventArgs<IEnumerable<ITableItemGradingPointGroupingViewModel>> eventArgs)
		{
			// If the argument is already an array it is reused. Otherwise it is materialised once,
			// so the Any check and the repeated Contains calls do not enumerate the source again.
			var viewModels = eventArgs.Argument as ITableItemGradingPointGroupingViewModel[] ??
							 eventArgs.Argument.ToArray();
			// An empty selection clears the local selection without scanning the group list.
			if (viewModels.Any() == false)
			{
				SelectedGradingPointsGroupsViewModels = [];
				return;
			}

			// The result keeps the order of GradingPointsGroupViewModels. Each Contains call scans
			// the selected array, so the cost grows with the local count times the selected count.
			var gradingPointsGroupViewModels =
				this.GradingPointsGroupViewModels.Where(m => viewModels.Contains(m.TableItemGradingPointGroupingViewModel))
							.ToList();

			this.SelectedGradingPointsGroupsViewModels = gradingPointsGroupViewModels;
		}

		private void SelectedItemConcreteDimensioningViewModelsOnSelectedItemsChanged(
			object                                                    sender,
			EventArgs<IEnumerable<IConcreteDimensioningViewModel>> eventArgs)
		{
			var viewModels = eventArgs.Argument as IConcreteDimensioningViewModel[] ??
							 eventArgs.Argument.ToArray();
			if (viewModels.Any() == false)
			{
				// Nothing is selected in the table, so the dimension selection is reset to a new
				// empty list.
				this.SelectedGradingDimensionViewModels = Enumerable.Empty<GradingDimensionViewModel>().ToList();
				return;
			}

			// Matching is by the wrapped ConcreteDimensioningViewModel, and dimensions that belong
			// to other shapes are ignored.
			var gradingDimensionViewModel =
				this.GradingDimensionViewModels.Where(vm => viewModels.Contains(vm.ConcreteDimensioningViewModel))
							.ToList();

			this.SelectedGradingDimensionViewModels = gradingDimensionViewModel;
		}

		private void SelectedKnittingRangeViewModelsOnSelectedItemsChanged(
			object                                                                 sender,
			EventArgs<IEnumerable<IKnittingRangePlacementDataViewModel>> eventArgs)
		{
			var viewModels = eventArgs.Argument as IKnittingRangePlacementDataViewModel[] ??
							 eventArgs.Argument.ToArray();
			if (viewModels.Any() == false)
			{
				// Deselecting every knitting range in the table clears the local knitting range
				// selection as well.
				this.SelectedKnittingRangeViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
				return;
			}

			// Placements are matched through their KnittingRangePlacementDataViewModel, and the
			// result keeps the order of the placement list.
			var knittingRangePlacementViewModels =
				this.KnittingRangePlacementViewModels.Where(vm => viewModels.Contains(vm.KnittingRangePlacementDataViewModel))
							   .ToList();

			this.SelectedKnittingRangeViewModels = knittingRangePlacementViewModels;
		}

		/// <summary>
		/// This handler does the same mapping as
		/// SyncSelectionBetweenGlobalStatusAndShapeMarkPointOfLines, but it is driven by the
		/// event's items instead of the global service, and it has no active-size check.
		/// </summary>
		private void SelectedLineDependentShapeMarkViewModelsOnSelectedItemsChanged(
			object                                                                       sender,
			EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> eventArgs)
		{
			var viewModels = eventArgs.Argument as ITableItemShapeMarkViewModel[] ??
							 eventArgs.Argument.ToArray();
			if (viewModels.Any() == false)
			{
				// An empty event clears the line-dependent mark selection.
				this.SelectedLineDependentShapeMarkViewModels = Enumerable.Empty<SingleShapePartViewModel>().ToList();
				return;
			}

			var markItems = this.LineDependentShapeMarkViewModels.Where(vm => viewModels.Contains(vm.TableItemShapeMarkViewModel))
																 .ToList();
			this.SelectedLineDependentShapeMarkViewModels = markItems;
		}

		#endregion

		#endregion

	}
	#endregion

}
