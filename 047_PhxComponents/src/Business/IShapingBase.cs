namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;
    using Phx.Components.Business.Base;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

    /// <summary>
    ///   Interface for the base shaping.
    /// </summary>
    [Guid("1B343697-615C-4BC2-9C7F-77E81B20FBA3")]
    public interface IShapingBase
    {
        /// <summary>
        ///   BusinessObject for <see cref="IGradingPointViewModel" />
        /// </summary>
        IGradingPointBusinessBase GradingPointBusiness
        {
            // Implementations hand out the general base type here; IShapingGrading and
            // IShapingLineShape declare a same-named member with a narrower type that hides this
            // one, so a caller holding IShapingBase gets this getter, not the derived one.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPointGroupViewModel" />
        /// </summary>
        IGradingPointGroupingBusinessBase GradingPointGroupingBusiness
        {
            // Hidden in IShapingGrading by a member with the grading-specific type; code typed as
            // IShapingBase still reaches this one.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IRearrangeViewModel" />
        /// </summary>
        IRearrangeBusinessBase RearrangeBusiness
        {
            // The derived interfaces narrow this to their own rearrange type under the same name,
            // so an implementing class must serve both getters, usually through explicit
            // implementation.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPropertiesViewModel" />
        /// </summary>
        IGradingPropertiesBusinessBase GradingPropertiesBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IKnittingRangePlacementViewModel" />
        /// </summary>
        IKnittingRangePlacementBusinessBase KnittingRangePlacementBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IShapeMarkViewModel" />
        /// </summary>
        IShapeMarkBusinessBase ShapeMarkBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="ISingleShapeViewModel" />
        /// </summary>
        ISingleShapeBusinessBase SingleShapeBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="ISteppingInfoViewModel"/>
        /// </summary>
        ISteppingInfoBusinessBase SteppingInfoBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IStitchDensityViewModel"/>
        /// </summary>
        IStitchDensityBusinessBase StitchDensityBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IFabricPieceViewModel"/>
        /// </summary>
        IFabricPieceBusinessBase FabricPieceBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IShapeSizeDataViewModel" />
        /// </summary>
        IShapeSizeBusinessBase ShapeSizeBusiness
        {
            // Narrowed under the same name in both derived interfaces.
            get;
        }

        /// <summary>
        /// Also redeclared with a narrower type in both derived interfaces; which getter runs
        /// depends on the static type the caller holds.
        /// </summary>
        IControlDimensionBusinessBase ControlDimensioningBusiness { get; }

        /// <summary>
        /// Redeclared in both derived interfaces; renaming it here breaks the hiding pairs and
        /// leaves two unrelated members.
        /// </summary>
        public IKnittingRangeBusinessBase KnittingRangeBusiness { get; }

        /// <summary>
        /// Redeclared in both derived interfaces with their shape-line types.
        /// </summary>
        public IShapeLineBusinessBase ShapeLineBusiness { get; }
    }
}
