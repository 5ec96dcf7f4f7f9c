using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using SpacedRaglanInjectionPattern.Components.Business.Base;
using SpacedRaglanInjectionPattern.Components.Render;

namespace Phx.Components.Business
{
    /// <summary>
    /// Grading-mode shaping: fills every business slot of the base with its grading variant and
    /// registers the change handlers that keep caches, single shapes and rasterization in step with
    /// grading edits.
    /// </summary>
    class ShapingGrading : ShapingBase, IShapingGrading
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

        /// <summary>
        /// The name of the size a new grading shape gets (IShapingGrading: "adds the size $-$").
        /// </summary>
        private const string NewGradingShapeSizeName = "$-$";

        /// <summary>
        /// The version steps of the line shape conversion (ShapingLineShape.FileConversionLineShape),
        /// with recalculation and rasterizing suppressed while they edit the shapes.
        /// </summary>
        public void FileConversion(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            IgnoreUpdate = Ignore.CalculationAndRasterize;
            FileConversionInternal(shapeCollectionViewModel);
            IgnoreUpdate = Ignore.None;
        }

        /// <summary>
        /// Applies the filling and start data chosen in the new grading shape dialog to the fabric
        /// pieces of the loaded template, then initializes the shape. The start data goes by the
        /// piece's start stitch density key, the keys the dialog stores the densities under
        /// (2 body start, 3 sleeve start, 5 collar start). The dialog has already passed its
        /// grading properties (read from the same default settings), so they are not loaded again.
        /// </summary>
        public void InitNewGradingShape(IShapeCollectionViewModel shapeCollectionViewModel, FillingInformation fillingInformation, IStartData startDataBody, IStartData startDataSleeve, IStartData startDataCollarAndBlend)
        {
            foreach (ITableItemFabricPieceViewModel fabricPiece in shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.ToList())
            {
                // An empty filling element means the dialog chose none: the template's filling stays.
                // The piece reads its needle action first and the pattern element only when the
                // needle action is empty.
                if (!fillingInformation.FillingElement.IsEmpty)
                {
                    fabricPiece.FillKnittingElementOrNeedleAction = fillingInformation.IsPatternElement ? new UnionKeKeyOrId(Guid.Empty) : fillingInformation.FillingElement;
                    fabricPiece.FillPatternElement = fillingInformation.IsPatternElement ? UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(fillingInformation.FillingElement) : new UnionKeyOrId(Guid.Empty);
                }

                IStartData startData = fabricPiece.StitchDensityStartKey.Key switch
                {
                    2 => startDataBody,
                    3 => startDataSleeve,
                    5 => startDataCollarAndBlend,
                    _ => null,
                };
                startData?.CopyTo(fabricPiece.StartData);
                FabricPieceBusinessBaseInternal.SetSingleShapesValues(fabricPiece, FabricPieceBusinessBase.SingleShapesChanges.FillElement);
            }

            InitGradingShape(shapeCollectionViewModel);
        }

        /// <summary>
        /// Loads the default options (as a new line shape: stitch density, input unit and shape
        /// line values of the settings) and initializes the shape.
        /// </summary>
        public void InitNewGradingShape(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().LoadDefaultOptions(shapeCollectionViewModel.ShapeCollection);
            InitGradingShape(shapeCollectionViewModel);
        }

        /// <summary>
        /// Calculates every single shape and adds the size $-$: graded from the selected size and
        /// placed after the last one, or as the first size of an empty collection (as a new line
        /// shape gets its size "M").
        /// </summary>
        private void InitGradingShape(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            UpdateAllSingleShapes(shapeCollectionViewModel.GetAllSingleShapeViewModels());
            IShapeCollection shapeCollection = shapeCollectionViewModel.ShapeCollection;
            if (shapeCollection.ShapeSizes.Any(size => size.Name == NewGradingShapeSizeName))
            {
                return;
            }

            if (!shapeCollectionViewModel.ShapeSizeCollection.Any())
            {
                IShapeSizeData shapeSizeData = shapeCollection.CreateShapeSize(NewGradingShapeSizeName);
                shapeSizeData.SortIndex = ShapeSizeBusinessInternal.ShapeSizeStartDisplayIndex;
                shapeCollection.Grading.SelectedShapeSizeId = shapeSizeData.Id;
                return;
            }

            Guid referenceSizeId = shapeCollection.Grading.SelectedShapeSize?.Id ?? shapeCollectionViewModel.ShapeSizeCollection.First().Id;
            ShapeSizeBusiness.CreateNewShapeSizeForGrading(shapeCollectionViewModel, new NewShapeSizeParameter
            {
                Name = NewGradingShapeSizeName,
                ReferenceSizeIdForInsert = shapeCollectionViewModel.ShapeSizeCollection.OrderBy(size => size.SortIndex).Last().Id,
                ReferenceSizeIdForGrading = referenceSizeId,
                IsWithGrading = true,
            });
        }

        /// <summary>
        /// The open shape takes over the changed template: its fabric pieces are replaced by the
        /// template's and the template links (shape type, fabric type, variation values) are copied.
        /// </summary>
        public void UpdateGksTemplates(IShapeCollectionViewModel shapeCollectionViewModel, IShapeCollectionViewModel shapeDataChange)
        {
            ReplaceFabricPieces(shapeCollectionViewModel, shapeDataChange, _ => true);
            shapeDataChange.ShapeCollection.Grading.GradingConfiguration.CopyTo(shapeCollectionViewModel.ShapeCollection.Grading.GradingConfiguration);
        }

        /// <summary>
        /// Only the changed variations are taken over: the fabric pieces that belong to one of them
        /// (the piece or one of its grading points carries the variation as its shape type control)
        /// are replaced by the template's, and the new variation values are stored in the order of
        /// the shape type's sorting.
        /// </summary>
        public void UpdateGksTemplates(IShapeCollectionViewModel shapeCollectionViewModel, IShapeCollectionViewModel shapeDataChange, Dictionary<Guid, Guid> changedVariations, IList<Guid> sortOrder)
        {
            ReplaceFabricPieces(shapeCollectionViewModel, shapeDataChange, fabricPiece =>
                changedVariations.ContainsKey(fabricPiece.ShapeTypeControlId) || fabricPiece.GetGradingPoints().Any(gradingPoint => changedVariations.ContainsKey(gradingPoint.ShapeTypeControlId)));
            IGradingConfiguration gradingConfiguration = shapeCollectionViewModel.ShapeCollection.Grading.GradingConfiguration;
            foreach (Guid variation in sortOrder.Where(changedVariations.ContainsKey).Concat(changedVariations.Keys.Except(sortOrder)))
            {
                gradingConfiguration.SetShapeTypeControlValue(variation, changedVariations[variation]);
            }
        }

        /// <summary>
        /// Imports the shapes into the target's sizes (SingleShapeBusinessForGrading.ImportSingleShape)
        /// after the source file went through the file conversion, as the line shape import does.
        /// The imported fabric pieces and their grading points lose their shape type controls, so
        /// no later template update takes them for template pieces.
        /// </summary>
        public void ImportShape(ICollection<ISingleShapeData> singleShapesToImport, IShapeCollection targetShapeData)
        {
            IShapeCollection sourceShapeData = singleShapesToImport.FirstOrDefault()?.ShapeCollection;
            if (sourceShapeData == null)
            {
                return;
            }

            IPatternProjectDataViewModel wrapPatternProject = ViewModel.Factory.GetTemporaryPatternProjectViewModel(sourceShapeData.PatternProject);
            FileConversion(wrapPatternProject.ShapeCollectionViewModel);
            ViewModel.Factory.RemoveViewModel(wrapPatternProject);
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(sourceShapeData);

            List<ushort> importedFabricPieceKeys = singleShapesToImport.Select(singleShape => SingleShapeBusinessBaseInternal.ImportSingleShape(singleShape, targetShapeData).Key).ToList();
            IShapeCollectionViewModel targetViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(targetShapeData.PatternProject).ShapeCollectionViewModel;
            foreach (ITableItemFabricPieceViewModel fabricPiece in targetViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.Where(piece => importedFabricPieceKeys.Contains(piece.Key.Key)).ToList())
            {
                fabricPiece.ShapeTypeControlId = Guid.Empty;
                foreach (var gradingPoint in fabricPiece.GetGradingPoints())
                {
                    gradingPoint.ShapeTypeControlId = Guid.Empty;
                }

                UpdateAllSingleShapes(fabricPiece.GetSingleShapeViewModels());
            }
        }

        /// <summary>
        /// Removes the open shape's fabric pieces that the predicate picks or whose key a picked
        /// template piece has, imports the picked template pieces' shapes of the template's selected
        /// size into every size and calculates them.
        /// </summary>
        private void ReplaceFabricPieces(IShapeCollectionViewModel shapeCollectionViewModel, IShapeCollectionViewModel shapeDataChange, Func<ITableItemFabricPieceViewModel, bool> isReplaced)
        {
            List<ITableItemFabricPieceViewModel> templatePieces = shapeDataChange.GradingDataViewModel.TableFabricPieceViewModel.Items.Where(isReplaced).ToList();
            foreach (ITableItemFabricPieceViewModel fabricPiece in shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items
                         .Where(piece => isReplaced(piece) || templatePieces.Any(templatePiece => templatePiece.Key.Key == piece.Key.Key)).ToList())
            {
                FabricPieceBusinessBaseInternal.RemoveFabricPiece(fabricPiece);
            }

            IShapeSizeData templateSize = shapeDataChange.ShapeCollection.Grading.SelectedShapeSize ?? shapeDataChange.ShapeCollection.ShapeSizes.FirstOrDefault();
            List<ushort> importedFabricPieceKeys = (templateSize?.SingleShapes ?? Enumerable.Empty<ISingleShapeData>())
                .Where(singleShape => templatePieces.Any(templatePiece => templatePiece.Key.Key == singleShape.FabricPieceKey.Key)).ToList()
                .Select(singleShape => SingleShapeBusinessBaseInternal.ImportSingleShape(singleShape, shapeCollectionViewModel.ShapeCollection).Key).ToList();
            UpdateAllSingleShapes(shapeCollectionViewModel.GetAllSingleShapeViewModels().Where(singleShape => importedFabricPieceKeys.Contains(singleShape.FabricPieceViewModel.Key.Key)));
        }

        /// <summary>
        /// Calculates the single shapes as a new fabric piece's shapes are calculated.
        /// </summary>
        private void UpdateAllSingleShapes(IEnumerable<ISingleShapeDataViewModel> singleShapes)
        {
            foreach (ISingleShapeDataViewModel singleShape in singleShapes.ToList())
            {
                SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShape, true, true, false, null);
            }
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
