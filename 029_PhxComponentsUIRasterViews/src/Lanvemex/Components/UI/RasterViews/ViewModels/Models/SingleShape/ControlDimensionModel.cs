/*
 * Models a control dimension measured between a start and an end grading point. At construction it
 * turns their absolute stitch positions into a dimension line that is shifted by the table item's
 * offset across the measuring direction and kept parallel to an axis. It subscribes to the table
 * item's and the size-specific item's change events, and only a change of Offset flags control
 * dimensions for an update after the current transaction. Cleanup removes the same subscriptions
 * that AttachEvents made.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.BasicControls.Behaviors.MouseDrag;
using Phx.Components.Business.Base;
using Phx.Components.Shared.Extensions;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape.FiberLine;
using Phx.Extensions.UI;
using Point = System.Windows.Point;
using TransactionId = Phx.Components.Data.TransactionId;
using TransactionUnit = Phx.Components.Data.TransactionUnit;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
    public class ControlDimensionModel : SingleShapePartModel
    {
        public ControlDimensionModel(SingleShapeViewModel singleShapeViewModel,
            ITableItemControlDimensioningViewModel tableItemTableItemControlDimensioningViewModel,
            ISizeSpecificControlDimensioningViewModel sizeSpecificControlDimensioningViewModel,
            GradingPointModel startGradingPointModel, GradingPointModel endGradingPointModel)
            : base(
                singleShapeViewModel)
        {
            TableItemControlDimensioningViewModel = tableItemTableItemControlDimensioningViewModel;
            SizeSpecificControlDimensioningViewModel = sizeSpecificControlDimensioningViewModel;
            StartGradingPointModel = startGradingPointModel;
            EndGradingPointModel = endGradingPointModel;
            // With no table item, IsHorizontal falls back to false. Note that
            // CalculateDimensionUiPointsOfGradingPoints then uses a zero offset.
            IsHorizontal = TableItemControlDimensioningViewModel?.IsHorizontal ?? false;

            // The dimension points are computed once, here. An Offset change does not recompute
            // them in this class; it only flags the update kind on the view model.
            CalculateDimensionUiPointsOfGradingPoints();
            AttachEvents();
        }

        public Point AbsoluteEndDataPoint { get; set; }
        public bool IsHorizontal { get; }
        public Point AbsoluteStartDataPoint { get; set; }
        public GradingPointModel EndGradingPointModel { get; }

        public ISizeSpecificControlDimensioningViewModel
            SizeSpecificControlDimensioningViewModel { get; }

        public GradingPointModel StartGradingPointModel { get; }

        public ITableItemControlDimensioningViewModel
            TableItemControlDimensioningViewModel { get; }

        /// <summary>
        /// For horizontal dimensions the offset moves along Y, otherwise along X. With offset 5 the
        /// result is (0,5) for horizontal and (5,0) for vertical.
        /// </summary>
        public Point CalculateDirectionBasedOffsetPoint(double offset, bool isHorizontal)
        {
            return isHorizontal ? new Point(0, offset) : new Point(offset, 0);
        }

        /// <summary>
        /// Follows the same nesting as AttachEvents, so the size-specific handler is detached only
        /// when a table item exists, which is the only case in which it was attached.
        /// </summary>
        public void Cleanup()
        {
            if (TableItemControlDimensioningViewModel != null)
            {
                TableItemControlDimensioningViewModel.ItemChanged -=
                    TableItemControlDimensioningViewModelOnItemChanged;

                if (SizeSpecificControlDimensioningViewModel != null)
                {
                    SizeSpecificControlDimensioningViewModel.ItemChanged -=
                        SizeSpecificControlDimensioningViewModelOnItemChanged;
                }
            }
        }

        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
        {
            var deleteSelectedSingleShapedObjectsCommand = new ActionRibbonCommand(() =>
            {
                SingleShapeViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(SingleShapeViewModel);
            });

            ActionRibbonCommandInitializer.InitAsEraserCommand(deleteSelectedSingleShapedObjectsCommand);
            yield return deleteSelectedSingleShapedObjectsCommand;
        }

        /// <summary>
        /// The size-specific subscription is nested inside the table-item check. Without a table
        /// item, neither event is subscribed.
        /// </summary>
        private void AttachEvents()
        {
            if (TableItemControlDimensioningViewModel != null)
            {
                TableItemControlDimensioningViewModel.ItemChanged +=
                    TableItemControlDimensioningViewModelOnItemChanged;

                if (SizeSpecificControlDimensioningViewModel != null)
                {
                    SizeSpecificControlDimensioningViewModel.ItemChanged +=
                        SizeSpecificControlDimensioningViewModelOnItemChanged;
                }
            }
        }

        /// <summary>
        /// Example: start (10,20), end (40,25), horizontal, offset 5. The offset point is (0,5), so
        /// the start becomes (10,25) and the end becomes (40,30). The end's Y is then set to 25,
        /// giving a horizontal line from x 10 to x 40 at y 25.
        /// </summary>
        private void CalculateDimensionUiPointsOfGradingPoints()
        {
            var startPoint = StartGradingPointModel.AbsolutePositionInStitches;
            var endPoint = EndGradingPointModel.AbsolutePositionInStitches;
            var directionBasedOffset = CalculateDirectionBasedOffsetPoint(
                TableItemControlDimensioningViewModel?.Offset ?? 0, IsHorizontal);

            AbsoluteStartDataPoint = startPoint.Addition(directionBasedOffset);
            // A local copy is used because Point is a struct. Setting Y or X on a copy returned by
            // the AbsoluteEndDataPoint property would not change the stored value.
            var absoluteEndPoint = endPoint.Addition(directionBasedOffset);

            if (IsHorizontal)
            {
                absoluteEndPoint.Y = AbsoluteStartDataPoint.Y;
            }
            else
            {
                absoluteEndPoint.X = AbsoluteStartDataPoint.X;
            }

            AbsoluteEndDataPoint = absoluteEndPoint;
        }

        private void SizeSpecificControlDimensioningViewModelOnItemChanged(object sender,
            EventArgs<SizeSpecificControlDimensioningDataProperties> eventArgs)
        {
            if (false /* eventArgs.Argument == SizeSpecificControlDimensioningDataProperties.Visible (other version) */)
                SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
        }

        private void TableItemControlDimensioningViewModelOnItemChanged(object sender,
            EventArgs<TableItemRefControlDimensioningProperties> eventArgs)
        {
            // ORing the flag keeps any update kinds already pending for after the transaction.
            if (eventArgs.Argument == TableItemRefControlDimensioningProperties.Offset)
                SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
        }
    }
}
