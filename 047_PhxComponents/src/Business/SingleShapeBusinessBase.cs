using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Translation;

namespace Phx.Components.Business
{
    /// <summary>
    /// Common base of the single shape business of both editing modes
    /// (<see cref="SingleShapeBusinessForGrading"/>, SingleShapeBusinessForLineShape): keeps the
    /// shaping it belongs to and the single shape that the current operation works on.
    /// </summary>
    internal abstract class SingleShapeBusinessBase : ISingleShapeBusinessBase
    {
        /// <summary>
        /// What CopyShapeLineDataToOtherShapeLine copies from one shape line to another.
        /// </summary>
        internal enum InternalCopyKind
        {
            All,
            CopyGeometrie,
            CopyAttributes,
            CopyGeometrieAndAttributes
        }

        protected SingleShapeBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        public ShapingBase Shaping { get; }

        /// <summary>
        /// The single shape the running operation works on; each operation sets it first.
        /// </summary>
        internal ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

        /// <summary>
        /// Works out the raster information (stitch raster) of the current single shape, after its
        /// shape lines were calculated.
        /// </summary>
        internal void CalculateRasterInformation()
        {
            DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateRasterizeInformation(SingleShapeDataViewModel.SingleShape);
        }

        /// <summary>
        /// Works out the raster information of the given single shape (the editing-mode
        /// interfaces' CalculateRasterInformation): it becomes the current single shape first.
        /// </summary>
        public void CalculateRasterInformation(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            SingleShapeDataViewModel = singleShapeDataViewModel;
            CalculateRasterInformation();
        }

        /// <summary>
        /// The start modules of a V neck (even and uneven numbered width, knitting wear or not)
        /// that FabricPieceBusinessBase.GetVStartModule places at the origin mark of a flare.
        /// </summary>
        private static readonly Guid[] VStartModuleIds =
        {
            ConstantId.StartVNeckEvenNumbered,
            ConstantId.StartVNeckUnevenNumbered,
            ConstantId.StartVNeckEvenNumberedKw,
            ConstantId.StartVNeckUnevenNumberedKw
        };

        /// <summary>
        /// Whether a mark's knitting element is one of the V neck start modules: given by its id,
        /// or by the key of a module of the pattern project.
        /// </summary>
        internal bool IsDalranix_V_StartModule(UnionKeKeyOrId knittingElement, IShapeCollectionViewModel shapeCollectionViewModel)
        {
            if (knittingElement.IsId)
            {
                return VStartModuleIds.Contains(knittingElement.Id);
            }

            if (!knittingElement.IsKey)
            {
                return false;
            }

            var moduleCollection = shapeCollectionViewModel?.PatternProjectDataViewModel?.ModuleCollectionViewModel?.ModuleCollection;
            var moduleRegionHost = moduleCollection?.ModuleRegionHosts
                .FirstOrDefault(host => host.Module.Key.UnFlaggedKey.Key == knittingElement.Key.Key);
            return moduleRegionHost != null && VStartModuleIds.Contains(moduleRegionHost.Module.Id);
        }

        /// <summary>
        /// Adds a grading point of the fabric piece to the grading point table, under the given key or,
        /// when none is given, the next free main key, with the shape type control id; returns its
        /// view model.
        /// </summary>
        internal ITableItemGradingPointViewModel CreateGpInTable(ITableItemFabricPieceViewModel fabricPieceViewModel, Key16 gradingPointKey = default, Guid shapeTypeControlId = default)
        {
            var gradingPointTable = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            var gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.Key = gradingPointKey.Key == Key16.Empty.Key ? gradingPointTable.DataTable.GetNextFreeMainKey() : gradingPointKey;
            gradingPoint.FabricPieceKey = fabricPieceViewModel.Key;
            gradingPoint.ShapeTypeControlId = shapeTypeControlId;
            return gradingPointTable.AddItem(gradingPoint);
        }

        /// <summary>
        /// The name of a new shape element: the display text of its type (the type list's
        /// "ShapeElementType_" key), for additional elements followed by their running number among
        /// the shape's elements of that type (the new element already counts).
        /// </summary>
        public string GetShapeElementName(ISingleShapeData singleShape, ShapeElementType shapeElementType)
        {
            var typeName = TranslationManager.Translation["ShapeElementType_" + shapeElementType].ToString();
            if (shapeElementType == ShapeElementType.Base)
            {
                return typeName;
            }

            var number = singleShape.AdditionalShapeElements.Count(element => element.ShapeElementType == shapeElementType);
            return $"{typeName} {Math.Max(number, 1)}";
        }

        /// <summary>
        /// The conversion of files older than 3.5 (line shape and grading shape files): every shape
        /// element without an origin mark gets its origin (its origin grading point, the fabric
        /// piece's origin for a base element, or a new grading point shared by the element in all
        /// sizes).
        /// </summary>
        internal void CreateShapeElementOriginForAllExistingElements(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            var createdOrigins = new Dictionary<(ushort FabricPiece, ushort ShapeElement), Key16>();
            foreach (var singleShapeDataViewModel in shapeCollectionViewModel.GetAllSingleShapeViewModels())
            {
                foreach (var shapeElementDataViewModel in singleShapeDataViewModel.ShapeElementCollection.Where(element => element.OriginShapeMarkPointViewModel == null).ToList())
                {
                    var originKey = shapeElementDataViewModel.ShapeElementData.OriginGradingPointKey;
                    var id = (singleShapeDataViewModel.FabricPieceViewModel.Key.Key, shapeElementDataViewModel.Key.Key);
                    if (originKey.Key == Key16.Empty.Key)
                    {
                        originKey = shapeElementDataViewModel.ShapeElementType == ShapeElementType.Base
                            ? singleShapeDataViewModel.FabricPieceViewModel.OriginGradingPointViewModel.Key
                            : createdOrigins.GetValueOrDefault(id, Key16.Empty);
                    }

                    CreateOriginForAdditionalShapeElement(shapeElementDataViewModel, ref originKey);
                    createdOrigins[id] = originKey;
                }
            }
        }

        /// <summary>
        /// Gives an additional shape element its origin: the grading point of the given key, or a
        /// new grading point of the fabric piece (its key is handed back) when none is given, linked
        /// to the element and marked by a free shape mark of the single shape (as the base element's
        /// origin is made when a single shape is created).
        /// </summary>
        internal void CreateOriginForAdditionalShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, ref Key16 originGradingPointKey)
        {
            var singleShapeDataViewModel = shapeElementDataViewModel.SingleShapeDataViewModel;
            if (originGradingPointKey.Key == Key16.Empty.Key)
            {
                originGradingPointKey = CreateGpInTable(singleShapeDataViewModel.FabricPieceViewModel).Key;
            }

            shapeElementDataViewModel.ShapeElementData.OriginGradingPointKey = originGradingPointKey;
            AddOriginShapeMark(singleShapeDataViewModel.SingleShape, originGradingPointKey);
        }

        /// <summary>
        /// Creates the base shape element of a single shape without lines, its origin being the
        /// given grading point (the fabric piece's origin), marked by a free shape mark.
        /// </summary>
        internal void CreateEmptyShapeBaseElement(ISingleShapeDataViewModel singleShapeDataViewModel, Key16 originGradingPointKey)
        {
            var singleShape = singleShapeDataViewModel.SingleShape;
            singleShape.CreateBaseShapeElement();
            AddOriginShapeMark(singleShape, originGradingPointKey);
            if (singleShape.BaseShapeElement != null)
            {
                singleShape.BaseShapeElement.Name = GetShapeElementName(singleShape, ShapeElementType.Base);
                singleShape.BaseShapeElement.OriginGradingPointKey = originGradingPointKey;
            }
        }

        /// <summary>
        /// Adds the free shape mark of an origin grading point to the single shape, unless the shape
        /// already marks that point.
        /// </summary>
        private static void AddOriginShapeMark(ISingleShapeData singleShape, Key16 originGradingPointKey)
        {
            ITableRefShapeMark tableShapeMark = singleShape.TableShapeMark;
            if (tableShapeMark.Any(mark => mark.GradingPointKey.Key == originGradingPointKey.Key))
            {
                return;
            }

            ITableItemRefShapeMark originShapeMark = tableShapeMark.CreateItem();
            originShapeMark.Key = tableShapeMark.GetNextFreeKey();
            originShapeMark.ShapeMarkKind = ShapeMarkKind.Free;
            originShapeMark.GradingPointKey = originGradingPointKey;
            tableShapeMark.Add(originShapeMark);
        }

        /// <summary>
        /// The distance of 4 between stacked dimension lines, the spacing the shape templates give
        /// their dimensionings.
        /// </summary>
        private const double DimensioningViewOffsetStep = 4d;

        /// <summary>
        /// The view offset of a new (control) dimensioning between two grading points: its line is
        /// moved off the start point (in Y for a horizontal, in X for a vertical one) to the outside
        /// of the single shape on the start point's side, one step beyond the shape and one more
        /// step for each dimensioning of the same direction the fabric piece already has.
        /// </summary>
        internal double GetViewOffsetForNewDimensioning(ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint, bool isHorizontal, bool isControlDimensioning)
        {
            var startPosition = startGradingPoint.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel)?.AbsolutePositionInCm;
            var shapePositions = singleShapeDataViewModel.TableShapeLineViewModel.Items.Where(line => line.IsMainLine)
                .Select(line => isHorizontal ? line.AbsolutePositionInCm.Y : line.AbsolutePositionInCm.X).ToList();
            if (startPosition == null || shapePositions.Count == 0)
            {
                return DimensioningViewOffsetStep;
            }

            var gradingData = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel;
            var fabricPieceKey = singleShapeDataViewModel.FabricPieceViewModel.Key.Key;
            int existing = isControlDimensioning
                ? gradingData.TableControlDimensioningViewModel.Items.Count(item => item.IsHorizontal == isHorizontal && item.StartGradingPointViewModel?.FabricPieceKey.Key == fabricPieceKey)
                : gradingData.TableDimensioningViewModel.Items.Where(item => item.IsHorizontal == isHorizontal)
                    .SelectMany(item => item.ConcreteDimensioningCollection)
                    .Count(concrete => endGradingPoint.TableGradingPointViewModel.Items.Any(gp => gp.Key.Equals(concrete.StartGradingPointKey) && gp.FabricPieceKey.Key == fabricPieceKey));
            double distance = DimensioningViewOffsetStep * (existing + 1);

            double start = isHorizontal ? startPosition.Value.Y : startPosition.Value.X;
            double min = shapePositions.Min();
            double max = shapePositions.Max();
            return start >= (min + max) / 2 ? max - start + distance : min - start - distance;
        }

        /// <summary>
        /// Switches a single shape to or from the hand knitting method: hand knitting starts its
        /// first widening horizontally (as the shape import sets it for hand knitting), the machine
        /// methods vertically (as a new grading shape starts).
        /// </summary>
        internal void ConvertSingleShapeFromAndToHandKnitting(ISingleShapeDataViewModel singleShapeDataViewModel, bool toHandKnitting)
        {
            singleShapeDataViewModel.SingleShape.FirstWideningAfterStartSteppingLogic = toHandKnitting
                ? FirstWideningAfterStartSteppingLogic.Horizontal
                : FirstWideningAfterStartSteppingLogic.Vertical;
        }

        /// <summary>
        /// Rebuilds the current single shape's range attributes from its calculated knitting ranges:
        /// one item per range of a knitting range type, over the rows the range covers (counted from
        /// the first row of the shape, the ranges following each other), with the type's yarn colour
        /// and filling and the range's z index.
        /// </summary>
        internal void CreateRangeAttributes(IList<GradingCalculationKnittingRanges> knittingRanges)
        {
            var singleShape = SingleShapeDataViewModel.SingleShape;
            singleShape.RemoveAllRangeAttributes();
            int firstRow = 1;
            foreach (var knittingRange in knittingRanges)
            {
                int rows = knittingRange.LastSpecificRow > 0 ? knittingRange.LastSpecificRow - knittingRange.FirstSpecificRow + 1 : knittingRange.HeightInStitches;
                int from = knittingRange.FirstSpecificRow > 0 ? knittingRange.FirstSpecificRow : firstRow;
                firstRow = from + Math.Max(rows, 0);
                var knittingRangeType = knittingRange.KnittingRangeType;
                if (knittingRangeType == null || rows <= 0)
                {
                    continue;
                }

                var item = singleShape.CreateRangeAttributeItem();
                item.KnittingRangeTypeKey = knittingRangeType.Key;
                item.RowRanges = new[] { new Range<ushort>((ushort)from, (ushort)(from + rows - 1)) };
                item.ColorKey = knittingRangeType.YarnColorKey;
                item.FillElement = knittingRangeType.FillId;
                item.FillPatternElement = knittingRangeType.FillPatternElementKeyOrId;
                item.ZIndex = knittingRange.ZIndex;
                singleShape.AddRangeAttributeItem(item);
            }
        }

        /// <summary>
        /// Copies the line-dependent shape marks of one shape line to another (its mirrored line, or
        /// the same line in another size), replacing the target's marks; on the mirrored line the
        /// offsets and sides are mirrored. Returns the keys of the target's marks.
        /// </summary>
        internal IEnumerable<Key16> CopyLineDependendMarkDataToOtherShapeLine(ITableItemShapeLineViewModel sourceShapeLine, ITableItemShapeLineViewModel targetShapeLine)
        {
            var source = sourceShapeLine.DataItem;
            var target = targetShapeLine.DataItem;
            var sourceSingleShape = sourceShapeLine.SingleShapeDataViewModel.SingleShape;
            if (ReferenceEquals(sourceSingleShape, targetShapeLine.SingleShapeDataViewModel.SingleShape) && source.ShapeLineMirroredKey.Key == target.Key.Key)
            {
                BasicShapeLineFcts.CopyMarksToMirroredShapeLineLiS(sourceShapeLine.ShapeElementDataViewModel.ShapeElementData, sourceSingleShape.TableShapeLine, source.Key, target.Key);
                return target.ShapeMarkKeys.ToList();
            }

            foreach (var shapeMarkKey in target.ShapeMarkKeys.ToList())
            {
                _ = target.RemoveShapeMark(shapeMarkKey);
            }

            var sourceShapeMarks = sourceSingleShape.TableShapeMark;
            foreach (var shapeMarkKey in source.ShapeMarkKeys)
            {
                if (sourceShapeMarks.TryGetValue(shapeMarkKey, out var sourceShapeMark))
                {
                    sourceShapeMark.CopyTo(target.CreateShapeMark(), false);
                }
            }

            return target.ShapeMarkKeys.ToList();
        }

        /// <summary>
        /// After the fabric piece's base stitch density changed, the knitting range placements of a
        /// single shape keep their entered offset (in cm for grading shapes, in stitches for the
        /// others) and get the other one from the new density (rows per stitch density unit).
        /// </summary>
        internal void UpdateKnittingRangesForBaseStitchDensityChange(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            var stitchDensityTo = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            var rows = singleShapeDataViewModel.SingleShape.StitchDensityY;
            if (rows <= 0 || stitchDensityTo <= 0)
            {
                return;
            }

            bool isCmInput = singleShapeDataViewModel.ShapeInputType == ShapeInputType.Grading;
            var positions = singleShapeDataViewModel.TableShapeLineViewModel.Items.Cast<ITableItemRefPositionInfoBaseViewModel>()
                .Concat(singleShapeDataViewModel.TableShapeMarkViewModel.Items);
            foreach (var placement in positions.SelectMany(position => position.KnittingRangePlacementCollection).ToList())
            {
                if (isCmInput)
                {
                    placement.OffsetStitchesToReferencePoint = (int)Math.Round(placement.OffsetToReferencePoint * rows / stitchDensityTo);
                }
                else
                {
                    placement.OffsetToReferencePoint = placement.OffsetStitchesToReferencePoint * stitchDensityTo / rows;
                }
            }
        }

        /// <summary>
        /// Makes the given single shape the one the following update works on; the grading business
        /// also resets its line positions (the line shape business calculates them from its lines in
        /// each update).
        /// </summary>
        internal virtual void PrepareShapeLinesForUpdateForSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel, bool setInitialPositionFromShapeLine)
        {
            SingleShapeDataViewModel = singleShapeDataViewModel;
        }

        /// <summary>
        /// Creates the single shape of a new (duplicated) fabric piece from a source single shape in
        /// the target size (the source's size when none is given): a copy of the source shape linked
        /// to the new piece, whose grading points are copies of the source's under new keys (the
        /// old-new pairs are added to <paramref name="oldNewKeyPairs"/>).
        /// </summary>
        internal ISingleShapeDataViewModel CreateSingleShape(ITableItemRefFabricPiece tableItemFabricPiece, ISingleShapeDataViewModel sourceSingleShapeDataViewModel, Dictionary<Key16, Key16> oldNewKeyPairs, IShapeSizeDataViewModel targetShapeSize = null)
        {
            targetShapeSize ??= sourceSingleShapeDataViewModel.ShapeSizeDataViewModel;
            var shapeCollectionViewModel = sourceSingleShapeDataViewModel.ShapeCollectionViewModel;
            var fabricPieceViewModel = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(item => item.Key.Key == tableItemFabricPiece.Key.Key);
            if (fabricPieceViewModel == null)
            {
                return null;
            }

            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            var singleShapeData = sourceSingleShapeDataViewModel.SingleShape.Save(storageSchema, new YElement("SingleShape"));
            var newSingleShape = shapeCollectionViewModel.ShapeCollection.CreateNewSingleShape();
            newSingleShape.Load(singleShapeData);
            newSingleShape.Key = shapeCollectionViewModel.ShapeCollection.GetUniqueSingleShapeKey();
            newSingleShape.ChangeIdentity(Guid.NewGuid());
            newSingleShape.FabricPieceKey = tableItemFabricPiece.Key;

            var gradingPointTable = shapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            foreach (var sourceGradingPoint in sourceSingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints().Where(gp => !oldNewKeyPairs.ContainsKey(gp.Key)).ToList())
            {
                var newGradingPoint = gradingPointTable.CreateItem();
                sourceGradingPoint.DataItem.CopyTo(newGradingPoint, false);
                newGradingPoint.Key = gradingPointTable.DataTable.GetNextFreeMainKey();
                newGradingPoint.FabricPieceKey = tableItemFabricPiece.Key;
                oldNewKeyPairs[sourceGradingPoint.Key] = gradingPointTable.AddItem(newGradingPoint).Key;
            }

            foreach (ITableItemRefShapeLine shapeLine in newSingleShape.TableShapeLine)
            {
                if (oldNewKeyPairs.TryGetValue(shapeLine.GradingPointKey, out var newKey))
                {
                    shapeLine.GradingPointKey = newKey;
                }
            }

            foreach (ITableItemRefShapeMark shapeMark in newSingleShape.TableShapeMark)
            {
                if (oldNewKeyPairs.TryGetValue(shapeMark.GradingPointKey, out var newKey))
                {
                    shapeMark.GradingPointKey = newKey;
                }
            }

            foreach (var shapeElement in newSingleShape.AllShapeElements)
            {
                if (oldNewKeyPairs.TryGetValue(shapeElement.OriginGradingPointKey, out var newKey))
                {
                    shapeElement.OriginGradingPointKey = newKey;
                }
            }

            targetShapeSize.ShapeSize.AddSingleShape(newSingleShape);
            return fabricPieceViewModel.GetSingleShapeViewModel(targetShapeSize);
        }

        /// <summary>
        /// Copies a shape element (with its lines and line marks) into the target single shape, in
        /// front at the given z index, at the given position (the source's when empty), its grading
        /// points and origin being the new points of <paramref name="existingNewGradingPointPairs"/>.
        /// </summary>
        internal void DuplicateShapeElement(IShapeElementDataViewModel sourceShapeElementDataViewModel, ISingleShapeDataViewModel targetSingleShapeDataViewModel, int sortIndex, Dictionary<Key16, Key16> existingNewGradingPointPairs, Position<double> elementPosition)
        {
            var targetSingleShape = targetSingleShapeDataViewModel.SingleShape;
            var existingElements = targetSingleShape.AdditionalShapeElements.ToList();
            targetSingleShape.PasteForDuplicate(sourceShapeElementDataViewModel.ShapeElementData.CopyForDuplicate());
            var newShapeElement = targetSingleShape.AdditionalShapeElements.FirstOrDefault(element => !existingElements.Contains(element));
            if (newShapeElement == null)
            {
                return;
            }

            newShapeElement.Name = GetShapeElementName(targetSingleShape, newShapeElement.ShapeElementType);
            newShapeElement.ZIndex = sortIndex;
            newShapeElement.ZIndexFadeOut = Shaping.RearrangeBusinessInternal.GetZIndexForShapeElementFadeOut(newShapeElement);
            if (!elementPosition.Equals(Position<double>.Empty))
            {
                newShapeElement.ElementAnchorRef.PositionElement = elementPosition;
            }

            foreach (var shapeLine in newShapeElement.ShapeLinesRef)
            {
                if (existingNewGradingPointPairs.TryGetValue(shapeLine.GradingPointKey, out var newKey))
                {
                    shapeLine.GradingPointKey = newKey;
                }
            }

            var originKey = existingNewGradingPointPairs.TryGetValue(newShapeElement.OriginGradingPointKey, out var newOriginKey) ? newOriginKey : Key16.Empty;
            var newShapeElementDataViewModel = targetSingleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(element => ReferenceEquals(element.ShapeElementData, newShapeElement));
            if (newShapeElementDataViewModel != null)
            {
                CreateOriginForAdditionalShapeElement(newShapeElementDataViewModel, ref originKey);
                if (originKey.Key != Key16.Empty.Key)
                {
                    existingNewGradingPointPairs[sourceShapeElementDataViewModel.ShapeElementData.OriginGradingPointKey] = originKey;
                }
            }
        }

        /// <summary>
        /// Removes the shape element at the given position of a single shape's elements (the same
        /// position in every size): its lines with their marks and grading points, and its origin
        /// mark; the pattern elements its marks used are collected for the deletion check.
        /// </summary>
        internal void RemoveShapeElement(ISingleShapeDataViewModel singleShapeDataViewModel, int shapeElementIndex, ref HashSet<Key16> patternElementKeysToDelete)
        {
            var shapeElement = singleShapeDataViewModel.SingleShape.AllShapeElements.ElementAtOrDefault(shapeElementIndex);
            if (shapeElement == null || shapeElement.ShapeElementType == ShapeElementType.Base)
            {
                return;
            }

            var shapeElementDataViewModel = singleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(element => ReferenceEquals(element.ShapeElementData, shapeElement));
            var gradingPointTable = singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            var gradingPointKeys = new HashSet<ushort>(shapeElement.ShapeLinesRef.Select(line => line.GradingPointKey.Key)) { shapeElement.OriginGradingPointKey.Key };
            var shapeMarks = singleShapeDataViewModel.TableShapeMarkViewModel.Items
                .Where(mark => gradingPointKeys.Contains(mark.GradingPointKey.Key)
                               || (mark.ShapeMarkKind == ShapeMarkKind.LineDependend && ReferenceEquals(mark.TableItemShapeLineViewModel?.ShapeElementDataViewModel, shapeElementDataViewModel)))
                .ToList();
            foreach (var shapeMark in shapeMarks)
            {
                if (shapeMark.DataItem.PatternElement.IsKey)
                {
                    patternElementKeysToDelete.Add(shapeMark.DataItem.PatternElement.Key);
                }

                singleShapeDataViewModel.RemoveTableItemShapeMark(shapeMark);
            }

            foreach (var shapeLine in singleShapeDataViewModel.TableShapeLineViewModel.Items.Where(line => shapeElement.ShapeLineKeys.Any(key => key.Key == line.Key.Key)).ToList())
            {
                singleShapeDataViewModel.TableShapeLineViewModel.RemoveItem(shapeLine);
            }

            singleShapeDataViewModel.RemoveAdditionalShapeElement(shapeElement);
            foreach (var gradingPoint in gradingPointTable.Items.Where(gp => gp.FabricPieceKey.Key == singleShapeDataViewModel.FabricPieceViewModel.Key.Key && gradingPointKeys.Contains(gp.Key.Key)).ToList())
            {
                gradingPointTable.RemoveItem(gradingPoint);
            }
        }

        /// <summary>
        /// The bind-off width of a main line as a percentage of the line's width in stitches (as the
        /// line calculation reads it back: stitches = width * percentage / 100); 0 for a line
        /// without width.
        /// </summary>
        public double CalcPercentualBindOffWidth(ITableItemShapeLineViewModel shapeLine)
        {
            var width = Math.Abs(shapeLine.LineSizeXInStitches);
            return width == 0 ? 0d : 100d * shapeLine.CurveParameterForMainLineViewModel.BindOffWidthInStitches / width;
        }
    }
}
