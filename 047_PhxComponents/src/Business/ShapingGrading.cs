using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using SpacedRaglanInjectionPattern.Components.Business.Base;
using SpacedRaglanInjectionPattern.Components.Render;

namespace Phx.Components.Business
{
    /// <summary>
    /// Grading-mode shaping: fills every business slot of the base with its grading variant and
    /// registers the change handlers that keep caches, single shapes and rasterization in step with
    /// grading edits.
    /// </summary>
    class ShapingGrading : ShapingBase
    {
        /// <summary>
        /// Each business object receives this instance, so the slots must be assigned here before
        /// any of them is used through the base getters. The factory creates it without arguments
        /// (as ShapingLineShape); the shape collection the other version's handlers took is read
        /// by nothing here.
        /// </summary>
        public ShapingGrading()
        {
            ControlDimensioningBusinessInternal = new ControlDimensionBusinessForGrading(this);
            FabricPieceBusinessBaseInternal = new FabricPieceBusinessForGrading(this);
            GradingPointBusinessInternal = new GradingPointBusinessForGrading(this);
            GradingPointGroupingBusinessInternal = new GradingPointGroupingBusinessForGrading(this);
            GradingPropertiesBusinessInternal = new GradingPropertiesBusinessForGrading(this);
            KnittingRangeBusinessInternal = new KnittingRangeBusinessForGrading(this);
            KnittingRangePlacementBusinessInternal = new KnittingRangePlacementBusinessForGrading(this);
            MeasurementBusinessInternal = new MeasurementBusinessForGrading(this);
            RearrangeBusinessInternal = new RearrangeBusinessForGrading(this);
            ShapeLineBusinessInternal = new ShapeLineBusinessForGrading(this);
            ShapeMarkBusinessInternal = new ShapeMarkBusinessForGrading(this);
            ShapeSizeBusinessInternal = new ShapeSizeBusinessForGrading(this);
            SingleShapeBusinessBaseInternal = new SingleShapeBusinessForGrading(this);
            // Stepping info has no grading variant; the shared base implementation is given this
            // grading instance.
            SteppingInfoBusinessBaseInternal = new SteppingInfoBusinessForGrading(this);
            StitchDensityBusinessInternal = new StitchDensityBusinessForGrading(this);

            // The handlers are created first and only then registered, so each is fully built
            // before it can receive a change.
            // CreateControlDimensionConstraintHandler = new CreateControlDimensionConstraintHandler(); (other version: the change handlers of the imported SpacedRaglanInjectionPattern namespaces, which this version has not; nothing else names them)
            // The pattern cache handler is the only one bound to a shape collection; a
            // ShapingGrading instance therefore serves just the collection passed in.
            // PatternCacheForGradingChangeHandler = new PatternCacheForGradingChangeHandler(shapeCollection); (other version, as above)
            // UpdateSingleShapeForGradingChangeHandler = new UpdateSingleShapeForGradingChangeHandler(); (other version, as above)
            // UpdateRasterizationChangeHandler = new UpdateRasterizationChangeHandler(); (other version, as above)

            // CreateControlDimensionConstraintHandler.RegisterHandler(); (other version, as above)
            // PatternCacheForGradingChangeHandler.RegisterHandler(); (other version, as above)
            // UpdateSingleShapeForGradingChangeHandler.RegisterHandler(); (other version, as above)
            // UpdateRasterizationChangeHandler.RegisterHandler(); (other version, as above)
        }

        // public CreateControlDimensionConstraintHandler CreateControlDimensionConstraintHandler { get; private set; } (other version, as above)

        // public PatternCacheForGradingChangeHandler PatternCacheForGradingChangeHandler { get; private set; } (other version, as above)

        // public UpdateSingleShapeForGradingChangeHandler UpdateSingleShapeForGradingChangeHandler { get; private set; } (other version, as above)

        // public UpdateRasterizationChangeHandler UpdateRasterizationChangeHandler { get; private set; } (other version, as above)

        /// <summary>
        /// Narrows the base slot to the grading variant, as ShapingLineShape does for its own, so
        /// the grading classes reach the grading single shape members through it.
        /// </summary>
        internal new SingleShapeBusinessForGrading SingleShapeBusinessBaseInternal
        {
            get => base.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
            set => base.SingleShapeBusinessBaseInternal = value;
        }

        // The grading businesses call the grading members of their sibling businesses through
        // these, as through SingleShapeBusinessBaseInternal.
        internal new ControlDimensionBusinessForGrading ControlDimensioningBusinessInternal
        {
            get => base.ControlDimensioningBusinessInternal as ControlDimensionBusinessForGrading;
            set => base.ControlDimensioningBusinessInternal = value;
        }
        internal new FabricPieceBusinessForGrading FabricPieceBusinessBaseInternal
        {
            get => base.FabricPieceBusinessBaseInternal as FabricPieceBusinessForGrading;
            set => base.FabricPieceBusinessBaseInternal = value;
        }
        internal new GradingPointBusinessForGrading GradingPointBusinessInternal
        {
            get => base.GradingPointBusinessInternal as GradingPointBusinessForGrading;
            set => base.GradingPointBusinessInternal = value;
        }
        internal new GradingPointGroupingBusinessForGrading GradingPointGroupingBusinessInternal
        {
            get => base.GradingPointGroupingBusinessInternal as GradingPointGroupingBusinessForGrading;
            set => base.GradingPointGroupingBusinessInternal = value;
        }
        internal new MeasurementBusinessForGrading MeasurementBusinessInternal
        {
            get => base.MeasurementBusinessInternal as MeasurementBusinessForGrading;
            set => base.MeasurementBusinessInternal = value;
        }
        public new IGradingPointGroupingBusinessForGrading GradingPointGroupingBusiness
        {
            get
            {
                IGradingPointGroupingBusinessForGrading result = base.GradingPointGroupingBusiness as IGradingPointGroupingBusinessForGrading;
                return result;
            }
        }
        /// <summary>
        /// Narrows the base property to the grading interface; "as" yields null if the slot ever
        /// holds an object without that interface, so callers get null rather than an exception.
        /// </summary>
        public new IControlDimensionBusinessForGrading ControlDimensioningBusiness
        {
            get
            {
                IControlDimensionBusinessForGrading result =
                    base.ControlDimensioningBusiness as IControlDimensionBusinessForGrading;
                return result;
            }
        }
        /// <summary>
        /// Same narrowing as above; the cast succeeds because the constructor stores the grading
        /// variant in this slot.
        /// </summary>
        public new IFabricPieceBusinessForGrading FabricPieceBusiness
        {
            get
            {
                IFabricPieceBusinessForGrading result = base.FabricPieceBusiness as IFabricPieceBusinessForGrading;
                return result;
            }
        }
        public new IGradingPointBusinessForGrading GradingPointBusiness
        {
            get
            {
                IGradingPointBusinessForGrading result = base.GradingPointBusiness as IGradingPointBusinessForGrading;
                return result;
            }
        }
        public new IGradingPropertiesBusinessForGrading GradingPropertiesBusiness
        {
            get
            {
                IGradingPropertiesBusinessForGrading result = base.GradingPropertiesBusiness as IGradingPropertiesBusinessForGrading;
                return result;
            }
        }
        public new IKnittingRangeBusinessForGrading KnittingRangeBusiness
        {
            get
            {
                IKnittingRangeBusinessForGrading result = base.KnittingRangeBusiness as IKnittingRangeBusinessForGrading;
                return result;
            }
        }
        public new IMeasurementBusinessForGrading MeasurementBusiness
        {
            get
            {
                IMeasurementBusinessForGrading result = base.MeasurementBusiness as IMeasurementBusinessForGrading;
                return result;
            }
        }
        /// <summary>
        /// Narrows to IShapeLineBusinessForGrading, which the constructor's
        /// ShapeLineBusinessForGrading must implement for this to be non-null.
        /// </summary>
        public new IShapeLineBusinessForGrading ShapeLineBusiness
        {
            get
            {
                IShapeLineBusinessForGrading result = base.ShapeLineBusiness as IShapeLineBusinessForGrading;
                return result;
            }
        }
        public new IShapeSizeBusinessForGrading ShapeSizeBusiness
        {
            get
            {
                IShapeSizeBusinessForGrading result = base.ShapeSizeBusiness as IShapeSizeBusinessForGrading;
                return result;
            }
        }
        public new ISingleShapeBusinessForGrading SingleShapeBusiness
        {
            get
            {
                ISingleShapeBusinessForGrading result = base.SingleShapeBusiness as ISingleShapeBusinessForGrading;
                return result;
            }
        }

        /// <summary>
        /// Same narrowing pattern; null only if the slot is later replaced by an object of another
        /// type.
        /// </summary>
        public new IKnittingRangePlacementBusinessForGrading KnittingRangePlacementBusiness => base.KnittingRangePlacementBusiness as IKnittingRangePlacementBusinessForGrading;
        public new IRearrangeBusinessForGrading RearrangeBusiness => base.RearrangeBusiness as IRearrangeBusinessForGrading;
        public new IShapeMarkBusinessForGrading ShapeMarkBusiness => base.ShapeMarkBusiness as IShapeMarkBusinessForGrading;
        public new ISteppingInfoBusinessForGrading SteppingInfoBusiness => base.SteppingInfoBusiness as ISteppingInfoBusinessForGrading;

        public new IStitchDensityBusinessForGrading StitchDensityBusiness
        {
            get
            {
                IStitchDensityBusinessForGrading result = base.StitchDensityBusiness as IStitchDensityBusinessForGrading;
                return result;
            }
        }
    }
}
