using Phx.Components.Business.Base;

namespace Phx.Components.Business
{
    /// <summary>
    /// Common holder for the business objects of one editing mode; derived classes fill the
    /// internal slots in their constructors.
    /// </summary>
    abstract class ShapingBase : IShapingBase
    {
        protected ShapingBase()
        {
            // Resolved once per instance from the dependency injection factory.
            UsedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();
        }

        public IUsedFlagChecker UsedFlagChecker { get; }

        internal ControlDimensionBusinessBase ControlDimensioningBusinessInternal { get; set; }
        internal FabricPieceBusinessBase FabricPieceBusinessBaseInternal { get; set; }
        internal GradingPointBusinessBase GradingPointBusinessInternal { get; set; }
        internal GradingPointGroupingBusinessBase GradingPointGroupingBusinessInternal { get; set; }
        internal GradingPropertiesBusinessBase GradingPropertiesBusinessInternal { get; set; }

        /// <summary>
        /// Controls which automatic recalculations are skipped while batch operations change data.
        /// </summary>
        internal Ignore IgnoreUpdate { get; set; }

        internal KnittingRangeBusinessBase KnittingRangeBusinessInternal { get; set; }
        internal KnittingRangePlacementBusinessBase KnittingRangePlacementBusinessInternal { get; set; }
        internal MeasurementBusinessBase MeasurementBusinessInternal { get; set; }
        internal RearrangeBusinessBase RearrangeBusinessInternal { get; set; }
        internal ShapeLineBusinessBase ShapeLineBusinessInternal { get; set; }
        internal ShapeMarkBusinessBase ShapeMarkBusinessInternal { get; set; }
        internal ShapeSizeBusinessBase ShapeSizeBusinessInternal { get; set; }
        internal SingleShapeBusinessBase SingleShapeBusinessBaseInternal { get; set; }
        internal SteppingInfoBusinessBase SteppingInfoBusinessBaseInternal { get; set; }
        internal StitchDensityBusinessBase StitchDensityBusinessInternal { get; set; }

        /// <summary>
        /// Public getters expose the slots only through their base interfaces; they return null
        /// until a derived constructor assigns the slot.
        /// </summary>
        public IControlDimensionBusinessBase ControlDimensioningBusiness { get { return ControlDimensioningBusinessInternal; } }
        public IFabricPieceBusinessBase FabricPieceBusiness { get { return FabricPieceBusinessBaseInternal; } }
        public IGradingPointBusinessBase GradingPointBusiness { get { return GradingPointBusinessInternal; } }
        public IGradingPointGroupingBusinessBase GradingPointGroupingBusiness { get { return GradingPointGroupingBusinessInternal; } }
        public IShapeLineBusinessBase ShapeLineBusiness { get { return ShapeLineBusinessInternal; } }
        public IKnittingRangePlacementBusinessBase KnittingRangePlacementBusiness { get { return KnittingRangePlacementBusinessInternal; } }
        public IRearrangeBusinessBase RearrangeBusiness { get { return RearrangeBusinessInternal; } }
        public IGradingPropertiesBusinessBase GradingPropertiesBusiness { get { return GradingPropertiesBusinessInternal; } }
        public IKnittingRangeBusinessBase KnittingRangeBusiness { get { return KnittingRangeBusinessInternal; } }
        public IMeasurementBusinessBase MeasurementBusiness { get { return MeasurementBusinessInternal; } }
        public IShapeMarkBusinessBase ShapeMarkBusiness { get { return ShapeMarkBusinessInternal; } }
        public IShapeSizeBusinessBase ShapeSizeBusiness { get { return ShapeSizeBusinessInternal; } }
        public ISingleShapeBusinessBase SingleShapeBusiness { get { return SingleShapeBusinessBaseInternal; } }
        public ISteppingInfoBusinessBase SteppingInfoBusiness { get { return SteppingInfoBusinessBaseInternal; } }
        public IStitchDensityBusinessBase StitchDensityBusiness { get { return StitchDensityBusinessInternal; } }
    }
}
