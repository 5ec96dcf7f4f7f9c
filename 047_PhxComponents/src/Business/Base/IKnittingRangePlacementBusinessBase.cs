/*
 * Declares the knitting range placement operations a shaping business object must offer: building
 * a placement view model, removing placements and applying changed properties to one placement.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using System.Collections.Generic;

namespace Phx.Components.Business.Base {
    public interface IKnittingRangePlacementBusinessBase : IShapingBusinessBase {
        /// <summary>
        /// Builds the placement from a shape line or mark position item and a knitting range, with
        /// isInside passed alongside them.
        /// </summary>
        IKnittingRangePlacementDataViewModel CreateKnittingRangePlacementPresenter(ITableItemRefPositionInfoBaseViewModel shapeLineOrMark, ITableItemKnittingRangeViewModel knittingRangeViewModel, bool isInside);

        /// <summary>
        /// Removes every placement in the given list in one call.
        /// </summary>
        void RemoveKnittingRangePlacements(IList<IKnittingRangePlacementDataViewModel> knittingRangePlacementsToRemove);
        void UpdateKnittingRangePlacement(IKnittingRangePlacementDataViewModel changedKnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties changedValue);
    }
}
