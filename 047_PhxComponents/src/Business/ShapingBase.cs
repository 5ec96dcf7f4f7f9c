/*
 * Shared base for the grading and line shape shaping objects. It holds one slot per business
 * object, which a derived constructor fills; each slot is exposed inside the assembly by its
 * concrete base type and publicly by its interface. It also carries the IgnoreUpdate flag that
 * businesses set to suppress recalculation. FileConversionInternal upgrades a loaded shape
 * collection by running each version step whose target is newer than the schema version the
 * collection was loaded with.
 */
using System.Globalization;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds the business objects and update flag shared by all businesses of one shape; the
    /// derived class must assign every slot before any public getter is used.
    /// </summary>
    abstract class ShapingBase : IShapingBase
    {
        protected ShapingBase()
        {
            // The checker comes from the dependency injection factory once, at construction.
            UsedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();
        }

        public IUsedFlagChecker UsedFlagChecker { get; }

        /// <summary>
        /// Internal slots typed with the concrete base classes; the public getters below return the
        /// same objects as interfaces.
        /// </summary>
        internal ControlDimensionBusinessBase ControlDimensioningBusinessInternal { get; set; }
        internal FabricPieceBusinessBase FabricPieceBusinessBaseInternal { get; set; }
        internal GradingPointBusinessBase GradingPointBusinessInternal { get; set; }
        internal GradingPointGroupingBusinessBase GradingPointGroupingBusinessInternal { get; set; }
        internal GradingPropertiesBusinessBase GradingPropertiesBusinessInternal { get; set; }

        /// <summary>
        /// Shared by every business of this instance; setting it to CalculationAndRasterize
        /// suppresses recalculation and rasterizing until it is reset.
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
        /// Each getter returns its slot unchanged, so it is null until the derived constructor has
        /// assigned that slot.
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

        /// <summary>
        /// The version steps of a shape file, shared by the line shape and the grading conversion.
        /// </summary>
        protected bool FileConversionInternal(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            // The version is parsed with the invariant culture and only a sign and decimal point
            // allowed, so "3.2" parses while a null or "3,2" throws.
            double shapeVersion = double.Parse(
                    shapeCollectionViewModel.MetaDataViewModel.LoadedSchemaVersion,
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                            NumberFormatInfo.InvariantInfo);
            bool isRasterzationRunning = false;
            // Steps run oldest first: "3.2" runs both the 3.5 and 10.0 steps in that order, "5.0"
            // runs only the 10.0 step, and "10.0" runs none.
            if (shapeVersion < 3.5)
            {
                FileConversion("3.5", shapeCollectionViewModel);
            }

            if (shapeVersion < 10.0)
            {
                FileConversion("10.0", shapeCollectionViewModel);
            }

            return isRasterzationRunning;
        }

        private void ConversionTo3Point5(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            SingleShapeBusinessBaseInternal.CreateShapeElementOriginForAllExistingElements(shapeCollectionViewModel);
        }

        private void ConversionTo10Point0(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            // Only single shapes entered in stitches are changed; each of their main lines stops
            // fixing the absolute X and Y position across all sizes.
            foreach (var singleShape in shapeCollectionViewModel.GetAllSingleShapeViewModels().Where(a => a.ShapeInputType == ShapeInputType.Stitches))
            {
                foreach (var shapeElement in singleShape.ShapeElementCollection)
                {
                    foreach (var mainLine in shapeElement.TableItemShapeLineCollection.Where(a => a.IsMainLine))
                    {
                        mainLine.IsAbsolutePositionXFixedAllSizes = false;
                        mainLine.IsAbsolutePositionYFixedAllSizes = false;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the target version string; any string other than "3.5" or "10.0" does
        /// nothing.
        /// </summary>
        private void FileConversion(string convertionTo, IShapeCollectionViewModel shapeCollectionViewModel)
        {
            switch (convertionTo)
            {
                case "3.5":
                    ConversionTo3Point5(shapeCollectionViewModel);
                    break;

                case "10.0":
                    ConversionTo10Point0(shapeCollectionViewModel);
                    break;
            }
        }
    }
}
