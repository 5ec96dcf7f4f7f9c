using System.Collections.Generic;
using System.Linq;

using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

namespace Phx.Components.Business
{
    /// <summary>
    /// The stretch of a single shape that one knitting range placement covers, as the ranges it is
    /// made of (one per knitting range type, or one per sub range), bottom first. Where placements
    /// overlap, the one with the higher z-index is knitted.
    /// </summary>
    internal class KnittingRangeArea
    {
        internal KnittingRangeArea(ITableItemKnittingRangeViewModel knittingRangeType, IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
        {
            KnittingRangeType = knittingRangeType;
            KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;
        }

        internal ITableItemKnittingRangeViewModel KnittingRangeType { get; }

        internal IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel { get; }

        /// <summary>
        /// The ranges of the area with the knitting range type each is knitted with.
        /// </summary>
        internal List<KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges>> Areas { get; } =
            new List<KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges>>();

        internal int ZIndex => KnittingRangePlacementDataViewModel.ZIndex;

        /// <summary>
        /// Lower edge of the area in cm.
        /// </summary>
        internal double Start => Areas.Min(area => area.Value.StartYInCm);

        /// <summary>
        /// Upper edge of the area in cm.
        /// </summary>
        internal double End => Areas.Max(area => area.Value.EndYInCm);

        /// <summary>
        /// An area without ranges covers nothing.
        /// </summary>
        internal bool IsValid => Areas.Any();
    }
}
