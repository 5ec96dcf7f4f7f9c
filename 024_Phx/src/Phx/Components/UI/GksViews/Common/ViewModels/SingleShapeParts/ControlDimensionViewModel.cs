/*
 * Models a control dimension between two grading points of a shape. The constructor copies the
 * lengths in stitches and centimetres from the size-specific data, and the orientation from the
 * table item. It then subscribes to both items and lays out the dimension line through the base
 * class. Orientation and lengths are fixed at construction, so a relevant change (IsHorizontal or
 * LengthInCm) only flags control dimensions for update after the transaction. Setting the offset
 * writes through to the table item inside a transaction. In both GKS and NLS modes, the only
 * command offered is an eraser that deletes through the shared helper.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Stitches;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class ControlDimensionViewModel : DimensionViewModelBase
    {
        /// <summary>
        /// A null size-specific view model gives lengths of 0. A null table item gives offset 0 and
        /// vertical orientation.
        /// </summary>
        public ControlDimensionViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, ITableItemControlDimensioningViewModel tableItemTableItemControlDimensioningViewModel,
            ISizeSpecificControlDimensioningViewModel sizeSpecificControlDimensioningViewModel, IGksGradingPoint startGradingPoint, IGksGradingPoint endGradingPoint, int stitchDensityTransitionValue)
            : base(gksSingleShapeViewModel, startGradingPoint, endGradingPoint)
        {
            TableItemControlDimensioningViewModel = tableItemTableItemControlDimensioningViewModel;
            SizeSpecificControlDimensioningViewModel = sizeSpecificControlDimensioningViewModel;
            StitchDensityTransitionValue = stitchDensityTransitionValue;
            DimensionLengthInStitches = SizeSpecificControlDimensioningViewModel?.LengthInStitches ?? 0;
            DimensionLengthInCm = SizeSpecificControlDimensioningViewModel?.LengthInCm ?? 0;
            // IsHorizontal must be assigned before the layout call, because
            // CalculateDimensionUiPointsOfGradingPoints reads it along with OffsetToStartPoint.
            AttachEvents();
            IsHorizontal = TableItemControlDimensioningViewModel?.IsHorizontal ?? false;
            CalculateDimensionUiPointsOfGradingPoints();
        }

        internal override bool IsHorizontal { get; }
        /// <summary>
        /// Reading returns 0 without a table item. Writing opens a ShapeControlDimension
        /// transaction that covers the assignment to the table item.
        /// </summary>
        internal override double OffsetToStartPoint
        {
            get
            {
                return TableItemControlDimensioningViewModel?.Offset ?? 0;
            }
            set
            {
                using TransactionUnit transaction = new TransactionUnit(TransactionId.ShapeControlDimension, true);
                TableItemControlDimensioningViewModel.Offset = value;
            }
        }

        public ISizeSpecificControlDimensioningViewModel SizeSpecificControlDimensioningViewModel { get; }

        public int StitchDensityTransitionValue { get; }

        public ITableItemControlDimensioningViewModel TableItemControlDimensioningViewModel { get; }

        /// <summary>
        /// Uses the same null check as AttachEvents, so handlers are removed only when they were
        /// added, before base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            if (TableItemControlDimensioningViewModel != null)
            {
                TableItemControlDimensioningViewModel.ItemChanged -= TableItemControlDimensioningViewModelOnItemChanged;
                SizeSpecificControlDimensioningViewModel.ItemChanged -= SizeSpecificControlDimensioningViewModelOnItemChanged;
            }
            base.Cleanup();
        }

        /// <summary>
        /// GKS and NLS modes offer the same single eraser command, wired to DeleteCommand_Executed.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
        {
            ActionRibbonCommand deleteCommand = new ActionRibbonCommand(DeleteCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);
            yield return deleteCommand;
        }

        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
        {
            ActionRibbonCommand deleteCommand = new ActionRibbonCommand(DeleteCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);
            yield return deleteCommand;
        }

        private void AttachEvents()
        {
            if (TableItemControlDimensioningViewModel != null)
            {
                TableItemControlDimensioningViewModel.ItemChanged += TableItemControlDimensioningViewModelOnItemChanged;
                SizeSpecificControlDimensioningViewModel.ItemChanged += SizeSpecificControlDimensioningViewModelOnItemChanged;
            }
        }

        /// <summary>
        /// Deletion is handed to ViewModelCommandHelper with the owning shape view model, not with
        /// this dimension.
        /// </summary>
        private void DeleteCommand_Executed()
        {
            ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel);
        }

        /// <summary>
        /// Only LengthInCm triggers a refresh; a LengthInStitches change alone does not.
        /// </summary>
        private void SizeSpecificControlDimensioningViewModelOnItemChanged(object sender, EventArgs<SizeSpecificControlDimensioningDataProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case SizeSpecificControlDimensioningDataProperties.LengthInCm:
                    GksSingleShapeViewModel.UpdateKindAfterTransaction |=
                        UpdateKindAfterTransaction.ControlDimensions;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only an orientation change triggers a refresh; an Offset change raised here is ignored
        /// by this handler.
        /// </summary>
        private void TableItemControlDimensioningViewModelOnItemChanged(object sender, EventArgs<TableItemRefControlDimensioningProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefControlDimensioningProperties.IsHorizontal:
                    GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ControlDimensions;
                    break;
                default:
                    break;
            }
        }
    }
}
