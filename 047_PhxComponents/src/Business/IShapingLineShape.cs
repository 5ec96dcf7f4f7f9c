namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Phx.Components.Business.LineShape;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

    /// <summary>
    ///   Interface for single pendingforms
    /// </summary>
    [Singleton]
    [Guid("CDE60209-470D-4F7B-82EB-D1944E54F7EB")]
    public interface IShapingLineShape : IShapingBase
    {
        /// <summary>
        ///   BusinessObject for <see cref="IControlDimensionViewModel" />
        /// </summary>
        IControlDimensionBusinessForLineShape ControlDimensioningBusiness
        {
            // Hides the IShapingBase member of the same name. The static type of the reference
            // decides whether the line-shape or the base business object is returned, so an
            // implementation must supply both getters.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="FabricPieceBusinessForLineShape"/>
        /// </summary>
        IFabricPieceBusinessForLineShape FabricPieceBusiness
        {
            // Hides the base FabricPieceBusiness with the line-shape type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPointViewModel" />
        /// </summary>
        IGradingPointBusinessForLineShape GradingPointBusiness
        {
            // Hides the base GradingPointBusiness with the line-shape type; grouping has no
            // line-shape variant and stays reachable only through the base member.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPropertiesViewModel" />
        /// </summary>
        IGradingPropertiesBusinessForLineShape GradingPropertiesBusiness
        {
            // Hides the base GradingPropertiesBusiness with the line-shape type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IKnittingRangeViewModel" />
        /// </summary>
        IKnittingRangeBusinessForLineShape KnittingRangeBusiness
        {
            // Hides the base KnittingRangeBusiness with the line-shape type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IKnittingRangePlacementViewModel" />
        /// </summary>
        IKnittingRangePlacementBusinessForLineShape KnittingRangePlacementBusiness
        {
            // Hides the base KnittingRangePlacementBusiness with the line-shape type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IRearrangeForGradingViewModel" />
        /// </summary>
        IRearrangeBusinessForLineShape RearrangeBusiness
        {
            // Hides the base RearrangeBusiness with the line-shape type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IShapeLineViewModel" />
        /// </summary>
        IShapeLineBusinessForLineShape ShapeLineBusiness
        {
            // Hides the base ShapeLineBusiness with the line-shape type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IShapeMarkViewModel"/>
        /// </summary>
        IShapeMarkBusinessForLineShape ShapeMarkBusiness
        {
            // Hides the base ShapeMarkBusiness with the line-shape type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IShapeSizeDataViewModel"/>
        /// </summary>
        IShapeSizeBusinessForLineShape ShapeSizeBusiness
        {
            // Hides the base ShapeSizeBusiness with the line-shape type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="ISingleShapeViewModel"/>
        /// </summary>
        ISingleShapeBusinessForLineShape SingleShapeBusiness
        {
            // Hides the base SingleShapeBusiness with the line-shape type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="ISteppingInfoViewModel"/>
        /// </summary>
        ISteppingInfoBusinessForLineShape SteppingInfoBusiness
        {
            // Hides the base SteppingInfoBusiness with the line-shape type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IStitchDensityViewModel"/>
        /// </summary>
        IStitchDensityBusinessForLineShape StitchDensityBusiness
        {
            // Hides the base StitchDensityBusiness with the line-shape type; unlike
            // IShapingGrading, no measurement business is exposed here.
            get;
        }

        /// <summary>
        /// Create an empty artikel of the chosen input type.
        /// </summary>
        /// <param name="shapeInputType">Input type of the shape.</param>
        /// <param name="shapeInputUnit">Default input unit of the shape.</param>
        /// <param name="firstWideningAfterStartSteppingLogic">Which settings are applied to the first widening after a startstepping when the shapeCollection is created.</param>
        /// <param name="createLines">If true, generate lines after newly added shape.</param>
        /// <returns>Viewmodel of the newly created artikel.</returns>
        IShapeCollectionViewModel CreateNewLineShape(ShapeInputType shapeInputType, ShapeInputUnit shapeInputUnit, FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic = FirstWideningAfterStartSteppingLogic.Horizontal, bool createLines = false);

        /// <summary>
        /// Create an empty artikel of the chosen input type.
        /// </summary>
        /// <param name="shapeInputType">Input type of the shape.</param>
        /// <param name="shapeInputUnit">Default input unit of the shape.</param>
        /// <param name="firstWideningAfterStartSteppingLogic">Which settings are applied to the first widening after a startstepping when the shapeCollection is created.</param>
        /// <param name="createLines">If true, generate lines after newly added shape.</param>
        /// <returns>Viewmodel of the newly created artikel.</returns>
        IShapeCollectionViewModel CreateNewLineShapeKw(ShapeInputType shapeInputType, ShapeInputUnit shapeInputUnit, FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic = FirstWideningAfterStartSteppingLogic.Horizontal, bool createLines = false);

        /// <summary>
        /// Convert an existing gks-shapefile (filetype .gs) to the new filetype (.gxx).
        /// </summary>
        /// <param name="shapeCollectionViewModel">Shapedata to be converted.</param>
        void FileConversionLineShape(IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Loads the default options for the LineShape.
        /// </summary>
        /// <param name="shapeData">ShapeData of the new created shape.</param>
        void LoadDefaultOptions(IShapeCollection shapeData);

        /// <summary>
        /// Loads the default options for the LineShape KW.
        /// </summary>
        /// <param name="shapeData">ShapeData of the new created shape.</param>
        void LoadDefaultOptionsKw(IShapeCollection shapeData);

        /// <summary>
        /// Check if size is in range of target size, than move this size to the target size.
        /// </summary>
        /// <param name="sourceShapeSize">Source shape size.</param>
        /// <param name="targetShapeSize">Target shape size.</param>
        /// <param name="singleShapeDataViewModel">Single shape data.</param>
        void MoveSingleShape(IShapeSizeDataViewModel sourceShapeSize, IShapeSizeDataViewModel targetShapeSize, ISingleShapeDataViewModel singleShapeDataViewModel);

        /// <summary>
        /// Imports a shape from another shapefile.
        /// </summary>
        /// <param name="singleShapesToImport">The singleShapes to import.</param>
        /// <param name="targetShapeData">The target shape data.</param>
        void ImportShape(ICollection<ISingleShapeData> singleShapesToImport, IShapeCollection targetShapeData);
    }
}
