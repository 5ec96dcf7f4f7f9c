/*
 * Builds one knitted shape from an image, given either as a file or as a bitmap with a list of
 * colours. The image's left and right outlines are turned into lists of steps. If there are too
 * many steps, the image is first reduced to two colours and the outlines are read again. A
 * separate shape collection data object is then filled with a size, a fabric piece, a grading
 * point, a shape mark and one shape line per step. The shape is localized into the target
 * collection, and its view model is returned. Both public methods run this same order of steps and
 * share only the `_shapingBusiness` helper.
 */
namespace Phx.Components.Business.Importers {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Phx.Components.Business.Base;
    using Phx.Components.Business.LineShape;
    using Phx.Components.Business.Localizing;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

    /// <summary>
    /// Both public overloads follow the same pipeline and differ only in how they obtain the
    /// bitmap; each early failure check returns null rather than throwing.
    /// </summary>
    internal class CreateSingleShapeFromImage : ICreateSingleShapeFromImage {

        /// <summary>
        /// The file is read through the target collection's image pool, not opened directly, so a
        /// failed add or a pooled image that is not a BitmapSource yields null.
        /// </summary>
        public ISingleShapeDataViewModel CreateSingleShape(string fileName, ShapeInputType shapeInputType, IShapeCollectionViewModel shapeCollection, IShapeSizeDataViewModel shapeSize) {
            if (!File.Exists(fileName)) {
                return null;
            }

            // The key returned here is the only handle used to read the image back on the next
            // step.
            if (!shapeCollection.ShapeCollection.ImagePool.AddImage(fileName, out var imageKey)) {
                return null;
            }

            if (!(shapeCollection.ShapeCollection.ImagePool.GetImage(imageKey) is BitmapSource bitmapSource)) {
                return null;
            }

            // Vector extraction runs on a Pbgra32 copy; a null conversion ends the import.
            var writeableBitmap = BitmapFactory.ConvertToPbgra32Format(bitmapSource);
            if (writeableBitmap == null) {
                return null;
            }

            // The middle vector output is discarded; only the left and right outlines become
            // steppings, and the bool passed to GetSteppings is true for the left outline and
            // false for the right.
            _shapingBusiness.FabricPieceBusiness.GetSingleStepVectorsFromBitmap(writeableBitmap, out var vectorLeft, out _, out var vectorRight);
            var leftSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorLeft, true);
            var rightSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorRight, false);

            // Sometimes one of the lines is empty - skip shape
            if (!leftSteps.Any() || !rightSteps.Any()) {
                return null;
            }

            // More than 654 steps in total (for example 400 left plus 300 right) triggers a
            // median-cut reduction to 2 colours, after which the outlines are extracted again from
            // the reduced image.
            if (leftSteps.Count + rightSteps.Count > 654) {
                var imageImport = DependencyInjectionFactory.GetInstance<IImageImport>();
                var totalColors = imageImport.GetTotalColors(writeableBitmap, null, out _);
                var colorMap = imageImport.GetReducedColorMap(2, totalColors.ToList(), ColorReductionType.MedianCutColorReducer, null);
                var reducedBitmapSource = imageImport.GetReducedBitmapSource(writeableBitmap, colorMap, null);
                // The reduced image is converted to Pbgra32 again and replaces the original bitmap
                // for the second extraction.
                writeableBitmap = BitmapFactory.ConvertToPbgra32Format(reducedBitmapSource);
                if (writeableBitmap == null) {
                    return null;
                }

                // These calls overwrite the first vectors and step lists, so everything after this
                // block uses the reduced image's outlines.
                _shapingBusiness.FabricPieceBusiness.GetSingleStepVectorsFromBitmap(writeableBitmap, out vectorLeft, out _, out vectorRight);
                leftSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorLeft, true);
                rightSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorRight, false);
            }

            // Create shape element data
            var fabricShapeCollectionData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            // Kw fabric type builds the shape data with CreateShapeKw; every other fabric type
            // uses CreateShape.
            if (shapeCollection.ShapeCollection.PatternProject.FabricType == FabricType.Kw) {
                fabricShapeCollectionData.CreateShapeKw();
            }
            else {
                fabricShapeCollectionData.CreateShape();
            }

            // Templates are loaded into the new collection data before CreateNewSingleShape fills
            // it.
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(fabricShapeCollectionData);

            // Copy default shape line values
            shapeCollection.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.CopyTo(fabricShapeCollectionData.Grading.GradingProperties.DefaultShapeLineValues);

            // Create single shape
            var singleShape = CreateNewSingleShape(fabricShapeCollectionData, Path.GetFileNameWithoutExtension(fileName), shapeInputType, shapeSize.Name);
            // This replaces the StitchDensityTo that CreateNewSingleShape took from the new data's
            // grading properties with the value from the target collection's view model.
            singleShape.StitchDensityTo = shapeCollection.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            // Only the stitch density entry keyed 1 is copied, and only when the source has one;
            // the First lookup on the target throws if the new data has no entry keyed 1.
            var stitchDensity = shapeCollection.ShapeCollection.Grading.TableStitchDensity.FirstOrDefault(sh => sh.Key.Key == 1);
            stitchDensity?.CopyTo(fabricShapeCollectionData.Grading.TableStitchDensity.First(sd => sd.Key.Key == 1), true);

            // Insert lines into shape element data
            var needsMirror = InsertLinesInShapeElement(singleShape, leftSteps, rightSteps);

            // Localize the shape
            var localizedShape = DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeShape(singleShape, shapeCollection.ShapeCollection);
            // LocalizeShape receives the shape built in the separate collection data together with
            // the target collection, and the view model is requested for its result, not for
            // singleShape.
            var shapeViewModel = shapeCollection.GetSingleShapeViewModel(localizedShape);

            // When both outlines matched step for step, only left-half lines were inserted, and
            // turning mirroring on here supplies the right half.
            if (needsMirror) {
                _shapingBusiness.ShapeLineBusiness.ToggleMirrorShapeLines(shapeViewModel.BaseShapeElementDataViewModel, true);
            }

            // Runs last, after lines and mirroring are in place on the view model.
            _shapingBusiness.SingleShapeBusiness.UpdateSingeShapeForLineShape(shapeViewModel);

            return shapeViewModel;
        }

        /// <summary>
        /// Takes an in-memory bitmap and a caller-supplied name instead of a file;
        /// outsideShapeColors is enumerated directly, so it must not be null.
        /// </summary>
        public ISingleShapeDataViewModel CreateSingleShape(WriteableBitmap bitmap, string name, ShapeInputType shapeInputType,
            IShapeCollectionViewModel shapeCollection, IShapeSizeDataViewModel shapeSize, IEnumerable<Color> outsideShapeColors) {
            if (bitmap == null) {
                return null;
            }

            // Any format other than Bgr32 is converted into a new WriteableBitmap, so the pixel
            // reads and writes below work on one known format and the caller's bitmap is not
            // repainted in that case.
            if (bitmap.Format != PixelFormats.Bgr32) {
                var converted = new FormatConvertedBitmap(bitmap, PixelFormats.Bgr32, null, 0);
                bitmap = new WriteableBitmap(converted);
            }

            // The last distinct colour becomes the inside colour. With more than one colour, every
            // pixel matching another listed colour is repainted to it; for example, [white, gray,
            // blue] makes blue the inside colour and turns white and gray pixels blue. With one
            // colour nothing is repainted, and with none the inside colour stays null.
            Color? shapeInsideColor = null;
            var outsideColors = outsideShapeColors.Distinct().ToArray();
            if (outsideColors.Any()) {
                shapeInsideColor = outsideColors.Last();
                if (outsideColors.Length > 1) {
                    // Dropping the last element removes the inside colour itself from the set of
                    // colours to replace.
                    Array.Resize(ref outsideColors, outsideColors.Length - 1);
                    // Visits every pixel and checks it against each remaining colour, so the cost
                    // grows with width times height times the colour count.
                    for (int y = 0; y < bitmap.PixelHeight; y++) {
                        for (int x = 0; x < bitmap.PixelWidth; x++) {
                            if (outsideColors.Contains(bitmap.GetPixel(x, y))) {
                                bitmap.SetPixel(x, y, shapeInsideColor.Value);
                            }
                        }
                    }
                }
            }

            // The inside colour is passed only to this first extraction; the extraction after
            // colour reduction is called without it.
            _shapingBusiness.FabricPieceBusiness.GetSingleStepVectorsFromBitmap(bitmap, out var vectorLeft, out _, out var vectorRight, shapeInsideColor);
            var leftSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorLeft, true);
            var rightSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorRight, false);

            // Sometimes one of the lines is empty - skip shape
            if (!leftSteps.Any() || !rightSteps.Any()) {
                return null;
            }

            if (leftSteps.Count + rightSteps.Count > 654) {
                var imageImport = DependencyInjectionFactory.GetInstance<IImageImport>();
                var totalColors = imageImport.GetTotalColors(bitmap, null, out _);
                var colorMap = imageImport.GetReducedColorMap(2, totalColors.ToList(), ColorReductionType.MedianCutColorReducer, null);
                var bitmapSource = imageImport.GetReducedBitmapSource(bitmap, colorMap, null);
                // The reduced Pbgra32 bitmap replaces the local bitmap for the second extraction.
                bitmap = BitmapFactory.ConvertToPbgra32Format(bitmapSource);
                if (bitmap == null) {
                    return null;
                }

                _shapingBusiness.FabricPieceBusiness.GetSingleStepVectorsFromBitmap(bitmap, out vectorLeft, out _, out vectorRight);
                leftSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorLeft, true);
                rightSteps = _shapingBusiness.FabricPieceBusiness.GetSteppings(vectorRight, false);
            }

            // Create shape element data
            var fabricShapeCollectionData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            if (shapeCollection.ShapeCollection.PatternProject.FabricType == FabricType.Kw) {
                fabricShapeCollectionData.CreateShapeKw();
            }
            else {
                fabricShapeCollectionData.CreateShape();
            }

            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(fabricShapeCollectionData);

            // Copy default shape line values
            shapeCollection.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.CopyTo(fabricShapeCollectionData.Grading.GradingProperties.DefaultShapeLineValues);

            // Create single shape
            var singleShape = CreateNewSingleShape(fabricShapeCollectionData, name, shapeInputType, shapeSize.Name);
            singleShape.StitchDensityTo = shapeCollection.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            var stitchDensity = shapeCollection.ShapeCollection.Grading.TableStitchDensity.FirstOrDefault(sd => sd.Key.Key == 1);
            stitchDensity?.CopyTo(fabricShapeCollectionData.Grading.TableStitchDensity.First(sd => sd.Key.Key == 1), true);

            // Insert lines into shape element data
            var needsMirror = InsertLinesInShapeElement(singleShape, leftSteps, rightSteps);

            // Localize the shape
            var localizedShape = DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeShape(singleShape, shapeCollection.ShapeCollection);
            var shapeViewModel = shapeCollection.GetSingleShapeViewModel(localizedShape);

            if (needsMirror) {
                _shapingBusiness.ShapeLineBusiness.ToggleMirrorShapeLines(shapeViewModel.BaseShapeElementDataViewModel, true);
            }

            _shapingBusiness.SingleShapeBusiness.UpdateSingeShapeForLineShape(shapeViewModel);

            return shapeViewModel;
        }

        /// <summary>
        /// Creates a size, a fabric piece, the single shape with its base element, a grading point
        /// and a free shape mark, all within the given collection data. fileName is used only as
        /// the fabric piece name. Returns null if the collection does not create the shape, but by
        /// then the fabric piece is already in its table.
        /// </summary>
        private ISingleShapeData CreateNewSingleShape(IShapeCollection shapeCollection, string fileName, ShapeInputType shapeInputType, string sizeName) {
            // Create shape size
            var newSize = shapeCollection.CreateShapeSize(sizeName);
            // Each new size gets a fresh Guid id.
            newSize.Id = Guid.NewGuid();

            // Create fabric piece
            var tableFabricPiece = shapeCollection.Grading.TableFabricPiece;
            var newFabricPiece = tableFabricPiece.CreateItem();
            // The fabric piece takes the next free main key of its table; the grading point key
            // below is derived from this key.
            newFabricPiece.Key = tableFabricPiece.GetNextFreeMainKey();
            newFabricPiece.Name = fileName;
            newFabricPiece.StitchDensityPatternKey = (Key16)1;
            newFabricPiece.StitchDensityStartKey = (Key16)1;
            newFabricPiece.FillKnittingElementOrNeedleAction = new UnionKeKeyOrId(ConstantId.DefaultFillKnittingElementId);
            newFabricPiece.PatternColorKey = (Key16)1;
            newFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = new UnionKeKeyOrId(ConstantId.DefaultProtectionRowsModuleWithComb);
            // The fabric piece is added before the shape exists, so the shape can refer to its
            // key.
            tableFabricPiece.Add(newFabricPiece);

            // Create single shape
            var newSingleShape = shapeCollection.CreateNewSingleShape(newSize);
            if (newSingleShape == null) {
                return null;
            }

            newSingleShape.StitchDensityTo = shapeCollection.Grading.GradingProperties.StitchDensityTo;
            // InsertMainLine later reads this FabricPieceKey to tie every line's grading point to
            // the same fabric piece.
            newSingleShape.FabricPieceKey = newFabricPiece.Key;
            // The new shape is placed at the origin of the grading view.
            newSingleShape.MetaData.GradingViewPosition = new Position<double>(0.0, 0.0);
            newSingleShape.ShapeInputType = shapeInputType;
            newSingleShape.StitchDensityTo = shapeCollection.Grading.GradingProperties.StitchDensityTo;

            // Create shape element
            newSingleShape.CreateBaseShapeElement();

            // Create grading point
            var tableGradingPoint = shapeCollection.Grading.TableGradingPoint;
            var newGradingPoint = tableGradingPoint.CreateItem();
            // Counts down from 65535 by the fabric piece key; for example, fabric piece key 3
            // gives grading point key 65532.
            newGradingPoint.Key = (Key16)(65535 - newFabricPiece.Key.Key);
            newGradingPoint.FabricPieceKey = newFabricPiece.Key;
            // newGradingPoint.OriginKind = OriginKind.AllSizes; (other version: OriginKind holds no such value)
            tableGradingPoint.Add(newGradingPoint);

            // Create shape mark
            var tableShapeMark = newSingleShape.TableShapeMark;
            var newShapeMark = tableShapeMark.CreateItem();
            // The shape mark takes the next free key in this shape's own mark table.
            newShapeMark.Key = tableShapeMark.GetNextFreeKey();
            newShapeMark.ShapeMarkKind = ShapeMarkKind.Free;
            // The free shape mark points at the grading point created just above.
            newShapeMark.GradingPointKey = newGradingPoint.Key;
            // newShapeMark.OriginPointAllSizes = OriginKind.AllSizes; (other version: OriginKind holds no such value)
            newSingleShape.TableShapeMark.Add(newShapeMark);

            // The origin grading point is set only if CreateBaseShapeElement produced a base
            // element.
            if (newSingleShape.BaseShapeElement != null) {
                newSingleShape.BaseShapeElement.OriginGradingPointKey = newGradingPoint.Key;
            }

            // The shape inherits the default fill element that was set on its fabric piece.
            newSingleShape.FillKnittingElementOrNeedleAction = newFabricPiece.FillKnittingElementOrNeedleAction;

            // The shape is added to its size only after all its parts and references are set.
            newSize.AddSingleShape(newSingleShape);

            return newSingleShape;
        }

        /// <summary>
        /// Returns true when the two step lists are identical, in which case only the left half is
        /// inserted and the caller turns on mirroring; returns false without inserting anything
        /// when there is no base element.
        /// </summary>
        private bool InsertLinesInShapeElement(ISingleShapeData singleShape, List<IFabricPieceBusinessForLineShape.SingleStep> leftSteps, List<IFabricPieceBusinessForLineShape.SingleStep> rightSteps) {
            var shapeInputType = singleShape.ShapeInputType;
            var shapeElementData = singleShape.BaseShapeElement;

            if (shapeElementData == null) {
                return false;
            }

            // Lists count as mirrored only if they have the same length and every step matches in
            // StepX, StepY and SteppingFactor. Left (1,2,3) against right (1,2,4) gives false, and
            // two empty lists give true.
            var linesAreMirrored = true;

            if (leftSteps.Count == rightSteps.Count) {
                for (var i = 0; i < leftSteps.Count; i++) {
                    if (leftSteps[i].StepX != rightSteps[i].StepX || leftSteps[i].StepY != rightSteps[i].StepY || leftSteps[i].SteppingFactor != rightSteps[i].SteppingFactor) {
                        linesAreMirrored = false;
                        break;
                    }
                }
            }
            else {
                linesAreMirrored = false;
            }

            // Ensure mirroring does not apply on the tableGradingPoint line - causes trouble
            shapeElementData.GeometryMirrorType = MirrorKind.None;

            // Each LineLocation value is visited, and any value other than LeftHalf reads
            // rightSteps.
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation))) {
                // For mirrored lists, right-half lines are left to the mirroring that the caller
                // applies.
                if (linesAreMirrored && lineLocation == LineLocation.RightHalf) {
                    continue;
                }

                // Offsets restart at zero for each line location and hold the running end position
                // of that half's lines.
                var offsetX = 0;
                var offsetY = 0;
                var steps = lineLocation == LineLocation.LeftHalf ? leftSteps : rightSteps;
                for (var stepCounter = 0; stepCounter < steps.Count; stepCounter++) {
                    // Stops once the index passes 654, so at most 655 steps per half become lines.
                    if (stepCounter > 654) {
                        break;
                    }

                    var singleStep = steps[stepCounter];
                    var isLastStep = stepCounter == steps.Count - 1;

                    // Don't add last line when the step serves only to reach "zeroline"
                    if (isLastStep && singleStep.SteppingFactor == 1 && singleStep.StepY == 0) {
                        break;
                    }

                    // Offsets add the raw StepX and StepY times the factor. For example, steps
                    // (1,2,factor 3) then (2,1,factor 1) give positions (3,6) and then (5,7),
                    // whatever the sign used for the line sizes.
                    offsetX += singleStep.StepX * singleStep.SteppingFactor;
                    offsetY += singleStep.StepY * singleStep.SteppingFactor;

                    // Line straight up is caused by scaling in vectorisation process
                    // In this case of goes over level - ignore it and break
                    var recalculateLine = isLastStep && singleStep.SteppingFactor == 1 && singleStep.StepY > 0;

                    // Add Line
                    var tableRefShapeLines = InsertMainLine(shapeElementData, lineLocation);
                    // A null means no free key was left; this ends only the current location's
                    // loop, and the next location is still tried.
                    if (tableRefShapeLines == null) {
                        break;
                    }

                    switch (shapeInputType) {
                    // Steps mode stores the per-step stepping and factor, and the sizes are the
                    // stepping times the factor. X is negated when the element is not increasing;
                    // for example, StepX 2, StepY 3 and factor 4 on a non-increasing element give
                    // stepping -2/3 and size -8/12.
                    case ShapeInputType.Steps:
                        tableRefShapeLines.LineSteppingXInStitches = recalculateLine ? 0 : (shapeElementData.IsIncreasing ? singleStep.StepX : -singleStep.StepX);
                        tableRefShapeLines.LineSteppingYInStitches = singleStep.StepY;
                        tableRefShapeLines.SteppingFactor = singleStep.SteppingFactor;
                        tableRefShapeLines.LineSizeXInStitches = tableRefShapeLines.LineSteppingXInStitches * singleStep.SteppingFactor;
                        tableRefShapeLines.LineSizeYInStitches = tableRefShapeLines.LineSteppingYInStitches * singleStep.SteppingFactor;
                        break;
                    // Stitches mode stores only total sizes. For a diagonal step that is not
                    // recalculated, the sign of the X size chooses the preset; for example, StepX
                    // 2 with factor 3 on an increasing element gives size 6 and widening 2.
                    case ShapeInputType.Stitches:
                        tableRefShapeLines.LineSizeXInStitches = recalculateLine ? 0 : (shapeElementData.IsIncreasing ? singleStep.StepX * singleStep.SteppingFactor : -singleStep.StepX * singleStep.SteppingFactor);
                        tableRefShapeLines.LineSizeYInStitches = singleStep.StepY * singleStep.SteppingFactor;
                        if ((singleStep.StepX != 0 && singleStep.StepY != 0) && !recalculateLine) {
                            if (tableRefShapeLines.LineSizeXInStitches > 0) {
                                tableRefShapeLines.SteppingPreset.StepWidthWidening = Math.Abs(singleStep.StepX);
                            }
                            else {
                                tableRefShapeLines.SteppingPreset.StepWidthNarrowing = Math.Abs(singleStep.StepX);
                            }
                        }

                        break;
                    }

                    // The line's absolute position is the accumulated end point after this step.
                    tableRefShapeLines.AbsolutePositionInStitches = new Position<int>(offsetX, offsetY);
                }
            }

            // Reset after all locations are processed, including when some insertions stopped
            // early.
            _shapingBusiness.SingleShapeBusiness.SetIgnore(false);
            return linesAreMirrored;
        }

        /// <summary>
        /// Both keys are checked before anything is created, so running out of keys returns null
        /// and leaves both tables unchanged.
        /// </summary>
        private ITableItemRefShapeLine InsertMainLine(IShapeElementData shapeElementData, LineLocation lineLocation) {
            var singleShape = shapeElementData.SingleShape;
            var tableGradingPoint = singleShape.ShapeCollection.Grading.TableGradingPoint;
            var tableRefShapeLines = singleShape.TableShapeLine;

            var nextFreeGradingPointKey = tableGradingPoint.GetNextFreeMainKey();
            // Shape line keys come from the shape's own line table, while grading point keys come
            // from the collection-wide grading table.
            var nextFreeShapeLineKey = shapeElementData.SingleShape.TableShapeLine.GetFreeMainKey();
            if (nextFreeShapeLineKey.Key == Key16.Empty.Key || nextFreeGradingPointKey.Key == Key16.Empty.Key) {
                return null;
            }

            // Create line item
            var newShapeLine = tableRefShapeLines.CreateItem();
            newShapeLine.Key = nextFreeShapeLineKey;
            // Defaults are applied first so that the dynamic flag and line location set next are
            // not overwritten.
            newShapeLine.SetDefaultValues();
            newShapeLine.IsDynamicLineFunction = true;
            newShapeLine.LineLocationForMainLine = lineLocation;

            // Create grading point
            var newGradingPoint = tableGradingPoint.CreateItem();
            newGradingPoint.Key = nextFreeGradingPointKey;
            newGradingPoint.FabricPieceKey = singleShape.FabricPieceKey;
            // The grading point is added to its table before the line that refers to it is added.
            tableGradingPoint.Add(newGradingPoint);
            newShapeLine.GradingPointKey = newGradingPoint.Key;

            // Add line item
            tableRefShapeLines.Add(newShapeLine);

            // Add shape line key to shape element
            shapeElementData.AddShapeLineKey(nextFreeShapeLineKey);

            return newShapeLine;
        }

        /// <summary>
        /// Resolved once when the instance is created and used by both overloads and the private
        /// helpers.
        /// </summary>
        private readonly IShapingLineShape _shapingBusiness = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

    }
}
