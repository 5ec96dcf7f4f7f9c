/*
 * Wraps a knitting range placement data view model as a selectable single shape part. Its only
 * ribbon command is an eraser that deletes the currently selected parts of the single shape view
 * through the shared command helper.
 */
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape.ShapeElementSettings.Base;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
    public class KnittingRangePlacementModel : SingleShapePartModel
    {
        public KnittingRangePlacementModel(SingleShapeViewModel singleShapeViewModel,
            IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
            :
            base(singleShapeViewModel)
        {
            KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;
        }

        public IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel { get; }

        /// <summary>
        /// Left empty because this model makes no event subscriptions that would need removing.
        /// </summary>
        public void Cleanup()
        {
        }

        /// <summary>
        /// This is the same single eraser command that ControlDimensionModel offers, and it acts on
        /// the whole current selection rather than only on this placement.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
        {
            var deleteSelectedSingleShapedObjectsCommand = new ActionRibbonCommand(() =>
            {
                SingleShapeViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(SingleShapeViewModel);
            });

            ActionRibbonCommandInitializer.InitAsEraserCommand(deleteSelectedSingleShapedObjectsCommand);
            yield return deleteSelectedSingleShapedObjectsCommand;
        }
    }
}
