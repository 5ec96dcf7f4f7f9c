/*
 * Represents a group of grading points on a single shape as one part of that shape. The
 * constructor subscribes to the group and to each point in its collection at that moment, then
 * computes a bounding rectangle and the group's fixed moving direction once. Any change to a
 * subscribed point ORs GradingPointsGroups into the shape's pending update kind, while changes to
 * the group itself trigger nothing here. The single ribbon command ungroups the points inside a
 * transaction, and Cleanup detaches the handlers.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.GksViews.Common.Extensions;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
	public class GradingPointsGroupViewModel : SingleShapePartViewModel
	{
		public GradingPointsGroupViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemGradingPointGroupingViewModel tableItemGradingPointGroupingViewModel) : base(gksSingleShapeViewModel)
		{
			TableItemGradingPointGroupingViewModel = tableItemGradingPointGroupingViewModel;
			TableItemGradingPointGroupingViewModel.ItemChanged += TableItemGradingPointGroupingViewModelOnItemChanged;
			foreach (var gradingPoint in TableItemGradingPointGroupingViewModel.GradingPointCollection)
				gradingPoint.ItemChanged += TableItemGradingPointViewModelOnItemChanged;
			BoundingRect = CalculateBoundingRect();
			// Computed once from the group's points; no handler in this class recomputes it.
			MovingFixedDirectionType = GradingPointHelper.GetMovingFixedDirectionTypeOfGradingPointGroup(TableItemGradingPointGroupingViewModel);
		}

		/// <summary>
		/// Assigned only in the constructor within this class; point changes do not recompute it
		/// here.
		/// </summary>
		public Rect BoundingRect { get; set; }
		public ITableItemGradingPointGroupingViewModel TableItemGradingPointGroupingViewModel { get; set; }
		internal FixedDirectionType MovingFixedDirectionType { get; set; }
		#region Overrides of NotifyDataErrorInfoVisualTypeViewModelBase

		/// <summary>
		/// Unsubscribes from the points currently in the collection, then from the group, before
		/// the base cleanup runs.
		/// </summary>
		public override void Cleanup()
		{
			foreach (var gradingPoint in TableItemGradingPointGroupingViewModel.GradingPointCollection)
				gradingPoint.ItemChanged -= TableItemGradingPointViewModelOnItemChanged;
			TableItemGradingPointGroupingViewModel.ItemChanged -= TableItemGradingPointGroupingViewModelOnItemChanged;
			base.Cleanup();
		}

		#endregion

		protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
		{
			var removeDimensionCommand = new ActionRibbonCommand(OnUngroupCommand_Executed) { LabelTranslationKey = "SingleShapeBox_Ungroup_Gradingpoints" };
			yield return removeDimensionCommand;
			// The command list ends after the ungroup command.
			yield break;
		}

		/// <summary>
		/// Takes each point's absolute position in cm for the shape's current size data. One corner
		/// comes from MinXMaxY, with Y inverted and then Subtract(1d) applied; the other comes from
		/// MaxXMinY, with Y inverted and then Addition(1d) applied. The WPF Rect(Point, Point)
		/// constructor encloses both corners whatever their order.
		/// </summary>
		private Rect CalculateBoundingRect()
		{
			var shapeSizeItemViewModel = GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel;
			var pointList = TableItemGradingPointGroupingViewModel.GradingPointCollection.Select(m => m.GetRefPositionInfoBaseVm(shapeSizeItemViewModel).AbsolutePositionInCm).ToList();
			return new Rect(pointList.MinXMaxY().InvertY().Subtract(1d), pointList.MaxXMinY().InvertY().Addition(1d));
		}

		/// <summary>
		/// The null check comes before the transaction, so no unit is opened when there is no
		/// grading business. The group is passed as a one-element array to the bulk ungroup call.
		/// </summary>
		private void OnUngroupCommand_Executed()
		{
			if (GksSingleShapeViewModel.GksViewViewModelBase.ShapingGrading == null)
				return;
			using var unit = new TransactionUnit(TransactionId.GradingPoints_UnGroup);
			GksSingleShapeViewModel.GksViewViewModelBase.ShapingGrading.GradingPointGroupingBusiness.UnGroupGradingPoints(new[] { TableItemGradingPointGroupingViewModel });
		}

		/// <summary>
		/// No group property is matched, so group changes set no update flag from this handler.
		/// </summary>
		private void TableItemGradingPointGroupingViewModelOnItemChanged(object sender, EventArgs<TableItemRefGradingPointGroupingProperties> e)
		{
			var gradingPointGroupingDataProperties = e.Argument;
			switch (gradingPointGroupingDataProperties)
			{
				// case TableItemRefGradingPointGroupingProperties.GradingPointsGroupsHasChanged: (other version: TableItemRefGradingPointGroupingProperties holds no GradingPointsGroupsHasChanged, GroupingGradingPointDocumentReferenceViewModels, Hidden)
				// case TableItemRefGradingPointGroupingProperties.GroupingGradingPointDocumentReferenceViewModels:
				// case TableItemRefGradingPointGroupingProperties.Hidden:
					// GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingPointsGroups;
					// break;
			}
		}

		/// <summary>
		/// Fires for any property of any subscribed point; the event argument is not inspected.
		/// </summary>
		private void TableItemGradingPointViewModelOnItemChanged(object sender, EventArgs<TableItemRefGradingPointProperties> e)
		{
			GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.GradingPointsGroups;
		}
	}
}
