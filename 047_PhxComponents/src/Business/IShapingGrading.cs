namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Phx.Components.Business.Grading;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Start;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

    /// <summary>
    ///   Interface for grading operations on shape files.
    /// </summary>
    [Singleton]
    [Guid("E9170FC6-7B83-475A-A2DD-281F670C6D50")]
    public interface IShapingGrading : IShapingBase
    {
        /// <summary>
        ///   BusinessObject for <see cref="IControlDimensionForGradingViewModel" />
        /// </summary>
        IControlDimensionBusinessForGrading ControlDimensioningBusiness
        {
            // Hides the IShapingBase member of the same name. A caller typed as IShapingGrading
            // gets the grading type, while one typed as IShapingBase gets the base type, so the
            // two getters are reached on different paths and an implementation must supply both.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="FabricPieceBusinessForGrading"/>
        /// </summary>
        IFabricPieceBusinessForGrading FabricPieceBusiness
        {
            // Hides the base FabricPieceBusiness; a change to this type must stay compatible with
            // whatever the base getter of the implementation returns.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPointViewModel" />
        /// </summary>
        IGradingPointBusinessForGrading GradingPointBusiness
        {
            // Hides the base GradingPointBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPointGroupViewModel" />
        /// </summary>
        IGradingPointGroupingBusinessForGrading GradingPointGroupingBusiness
        {
            // Hides the base GradingPointGroupingBusiness; IShapingLineShape declares no
            // counterpart, so line-shape code only reaches the base getter.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IGradingPropertiesViewModel" />
        /// </summary>
        IGradingPropertiesBusinessForGrading GradingPropertiesBusiness
        {
            // Hides the base GradingPropertiesBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IKnittingRangeViewModel" />
        /// </summary>
        IKnittingRangeBusinessForGrading KnittingRangeBusiness
        {
            // Hides the base KnittingRangeBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IKnittingRangePlacementViewModel" />
        /// </summary>
        IKnittingRangePlacementBusinessForGrading KnittingRangePlacementBusiness
        {
            // Hides the base KnittingRangePlacementBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IMeasurementViewModel" />
        /// </summary>
        IMeasurementBusinessForGrading MeasurementBusiness
        {
            // Has no counterpart in IShapingBase, so it is only reachable through IShapingGrading.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IRearrangeForGradingViewModel" />
        /// </summary>
        IRearrangeBusinessForGrading RearrangeBusiness
        {
            // Hides the base RearrangeBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        ///   BusinessObject for <see cref="IShapeLineViewModel" />
        /// </summary>
        IShapeLineBusinessForGrading ShapeLineBusiness
        {
            // Hides the base ShapeLineBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IShapeMarkViewModel"/>
        /// </summary>
        IShapeMarkBusinessForGrading ShapeMarkBusiness
        {
            // Hides the base ShapeMarkBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IShapeSizeDataViewModel"/>
        /// </summary>
        IShapeSizeBusinessForGrading ShapeSizeBusiness
        {
            // Hides the base ShapeSizeBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="ISingleShapeViewModel"/>
        /// </summary>
        ISingleShapeBusinessForGrading SingleShapeBusiness
        {
            // Hides the base SingleShapeBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="IStitchDensityViewModel"/>
        /// </summary>
        IStitchDensityBusinessForGrading StitchDensityBusiness
        {
            // Hides the base StitchDensityBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        /// BusinessObject for <see cref="ISteppingInfoViewModel"/>
        /// </summary>
        ISteppingInfoBusinessForGrading SteppingInfoBusiness
        {
            // Hides the base SteppingInfoBusiness with the grading-specific type.
            get;
        }

        /// <summary>
        /// Convert an existing gks-shapecollection file so it can be used as a grading shape in emos.
        /// </summary>
        /// <param name="shapeCollectionViewModel">Shapedata to be converted.</param>
        void FileConversion(IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Creates a new grading shape, initializes all settings to default and adds the size $-$.
        /// </summary>
        /// <param name="shapeCollectionViewModel">ViewModel of the shapecollection.</param>
        /// <param name="fillingInformation">FillingInformation for the knitting pieces.</param>
        /// <param name="startDataBody">Start data of body.</param>
        /// <param name="startDataSleeve">Start data of sleeve.</param>
        /// <param name="startDataCollarAndBlend">Start data of collar and blend.</param>
        void InitNewGradingShape(IShapeCollectionViewModel shapeCollectionViewModel, FillingInformation fillingInformation, IStartData startDataBody, IStartData startDataSleeve, IStartData startDataCollarAndBlend);

        /// <summary>
        /// Creates a new grading shape, initializes all settings to default and adds the size $-$.
        /// </summary>
        /// <param name="shapeCollectionViewModel">ViewModel of the shapecollection.</param>
        void InitNewGradingShape(IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Update global linkages to EMOS templates: these are EMOS templates for 2D repeats of rasterform data and EMOS templates for placement.
        /// Take order from existing sorting of shapecollection.
        /// </summary>
        /// <param name="shapeCollectionViewModel">Holds pointers to the EMOS templates.</param>
        /// <param name="shapeDataChange"> ShapeCollectionviewModel with changes to be tracked.</param>
        /// <param name="changedVariations">VariationKeys that had their data changed.</param>
        /// <param name="sortOrder">List of VariationKeys, defining the new sorting.</param>
        void UpdateGksTemplates(IShapeCollectionViewModel shapeCollectionViewModel, IShapeCollectionViewModel shapeDataChange, Dictionary<Guid, Guid> changedVariations, IList<Guid> sortOrder);

        /// <summary>
        /// Update global linkages to EMOS templates: these are EMOS templates for 2D repeats of rasterform data and EMOS templates for placement.
        /// </summary>
        /// <param name="shapeCollectionViewModel">Holds pointers to the EMOS templates.</param>
        /// <param name="shapeDataChange"> ShapeCollectionviewModel with changes to be tracked.</param>
        void UpdateGksTemplates(IShapeCollectionViewModel shapeCollectionViewModel, IShapeCollectionViewModel shapeDataChange);

        /// <summary>
        /// Imports a shape from another shapefile. Destroys links to EMOS templates.
        /// </summary>
        /// <param name="singleShapesToImport">The singleShapes to import.</param>
        /// <param name="targetShapeData">The target shape data.</param>
        void ImportShape(ICollection<ISingleShapeData> singleShapesToImport, IShapeCollection targetShapeData);
    }
}
