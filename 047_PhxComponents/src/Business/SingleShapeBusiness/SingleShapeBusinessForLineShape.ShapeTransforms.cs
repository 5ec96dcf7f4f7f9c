/*
 * Implements the geometric edits for a single line shape: copying the marks that depend on a line,
 * copying point attributes between grading points, scaling the shape, and switching its input
 * type. The two copy methods share one step. After mark data is copied, each returned key is
 * looked up in a mark table, and that mark's line-dependent absolute position and knitting element
 * mirror kind are recomputed. The three ScaleSingleShape overloads share another pattern. Each
 * stores the shape in SingleShapeDataViewModel and saves Shaping.IgnoreUpdate, replacing it with
 * CalculationAndRasterize. It then builds new stitch positions per grading point of the fabric
 * piece and rescales knitting range placement offsets vertically. Finally it calls
 * ScaleTargetPositions, restores IgnoreUpdate and refreshes the shape through
 * UpdateSingeShapeForLineShape.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business.SingleShapeBusiness
{
    /// <summary>
    /// Geometrischen Anpassungen am SingleShape.
    /// </summary>
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        #region ISingleShapeBusinessForLineShape Implementation

        /// <summary>
        /// Copies dependend ShapeMarks at given ShapeLine and applies settings to cross reference.
        /// </summary>
        /// <param name="sourceShapeLine">ShapeLine ViewModel</param>
        public void CopyLineDependendShapeMarksToMirroredShapeLine(ITableItemShapeLineViewModel sourceShapeLine)
        {
            // A null mirrored partner means there is no target, so nothing is copied and no mark
            // is touched.
            if (sourceShapeLine.ShapeLineMirroredViewModel is null)
                return; //Should not happen

            // The copy returns the keys of the marks it copied, and these keys drive the updates
            // below. The copy runs before the SingleShapeDataViewModel check, so the mark data is
            // already copied even if that check then returns early.
            var copiedMarks = CopyLineDependendMarkDataToOtherShapeLine(sourceShapeLine, sourceShapeLine.ShapeLineMirroredViewModel);

            var singleShapeDataVm = sourceShapeLine.SingleShapeDataViewModel;
            if (singleShapeDataVm is null)
                return; //Should not happen

            // Each key is matched against the mark table of the source line's shape. Keys with no
            // matching mark are skipped silently.
            foreach (var copiedShapeMarkKey in copiedMarks)
            {
                // Find ShapeMark to update by Key.
                var shapeMarkVm = singleShapeDataVm.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.Key.Key == copiedShapeMarkKey.Key);
                if (shapeMarkVm is not null)
                {
                    // Both the position derived from the line and the mirror kind are recomputed
                    // for every mark that was found.
                    Shaping.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(shapeMarkVm);
                    Shaping.ShapeMarkBusinessInternal.UpdateKnittingElementMirrorKind(shapeMarkVm);
                }
            }
        }

        /// <summary>
        /// Copies all positions and values (Coordinate, Stitch density etc. - not ReferenceLine!) from/to given ShapeLine of two GradingPoints.
        /// </summary>
        /// <param name="sourcePoint"></param>
        /// <param name="targetPoint"></param>
        /// <param name="targetSingleShapeDataViewModel"></param>
        /// <exception cref="ArgumentException"></exception>
        public void CopyPointPropertiesTo(ITableItemGradingPointViewModel sourcePoint, ITableItemGradingPointViewModel targetPoint, ISingleShapeDataViewModel targetSingleShapeDataViewModel)
        {
            // The source side is resolved for the target's shape size, while the target side comes
            // from the grading line calculator info. Both expose IsShapeLine and IsShapeMark,
            // which decide the branch below.
            var referenceInfoBaseVm = sourcePoint.GetRefPositionInfoBaseVm(targetSingleShapeDataViewModel.ShapeSizeDataViewModel);
            var targetReferenceInfoBaseVm = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(targetPoint, targetSingleShapeDataViewModel);

            // Type mismatch for IsShapeLine and IsShapeMark. E.g. take from ShapeLine[1] to GradingPoint.
            if (referenceInfoBaseVm.IsShapeLine != targetReferenceInfoBaseVm.IsShapeLine)
            {
                // Thrown before anything is written, so a line/mark mismatch leaves the target
                // unchanged.
                throw new ArgumentException("Mismatch ShapeLine / ShapeMark: properties couldn't be set! Check it in UI(ViewModel)!");
            }

            // v2.10 Refactoring: the following copy assumes that both arguments are always a ShapeLine or a ShapeMark, respectively. This should be checked before using this method. Inserted a check/exception above.
            if (referenceInfoBaseVm.IsShapeMark)
            {
                // These casts rely on the check above, which ensures both sides are the same kind.
                // For marks, only the data item's attributes are copied, with no dependent-mark
                // handling.
                var sourceShapeMarkVm = (ITableItemShapeMarkViewModel)referenceInfoBaseVm;
                var targetShapeMarkVm = (ITableItemShapeMarkViewModel)targetReferenceInfoBaseVm;

                sourceShapeMarkVm.DataItem.CopyAttributesTo(targetShapeMarkVm.DataItem);
            }
            else
            {
                var sourceShapeLineVm = (ITableItemShapeLineViewModel)referenceInfoBaseVm;
                var targetShapeLineVm = (ITableItemShapeLineViewModel)targetReferenceInfoBaseVm;

                // Line attributes are copied first, then the marks that hang on that line.
                CopyShapeLineAttributesToOtherShapeLine(sourceShapeLineVm, targetShapeLineVm);

                // Update ShapeMarks.
                foreach (var copiedShapeMarkKey in CopyLineDependendMarkDataToOtherShapeLine(sourceShapeLineVm, targetShapeLineVm))
                {
                    // Find ShapeMark to update by Key.
                    var shapeMarkVm = sourceShapeLineVm.SingleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.Key.Key == copiedShapeMarkKey.Key);
                    // The lookup uses the mark table of the source line's single shape, not the
                    // target's, so keys missing there are skipped.
                    if (shapeMarkVm is not null)
                    {
                        Shaping.ShapeMarkBusiness.UpdateLineDependentAbsolutePosition(shapeMarkVm);
                        Shaping.ShapeMarkBusinessInternal.UpdateKnittingElementMirrorKind(shapeMarkVm);
                    }
                }

                // v2.10 Refactoring line dependend cross reference:
                if (targetShapeLineVm.ShapeLineMirroredViewModel != null && false /* targetShapeLineVm.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.BothSidesShapeLine (other version) */)
                {
                    CopyShapeLineAttributesToOtherShapeLine(targetShapeLineVm, targetShapeLineVm.ShapeLineMirroredViewModel);
                }
            }

            // Runs for both the mark and the line branch, refreshing the target shape once after
            // all copying.
            UpdateSingeShapeForLineShape(targetSingleShapeDataViewModel);
        }

        /// <summary>
        /// Skaliert das übergebene SingleShape gemäß der übergebenen Zielgrößen.
        /// </summary>
        public void ScaleSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemStitchDensityViewModel targetStitchDensity)
        {
            // A null shape returns before any state is set. Otherwise the shape is stored in
            // SingleShapeDataViewModel, which the rest of the method reads.
            if (singleShapeDataViewModel is null)
                return;
            SingleShapeDataViewModel = singleShapeDataViewModel;

            // Only shapes in Stitches input mode are rescaled for a new density; other input types
            // return unchanged.
            if (SingleShapeDataViewModel.ShapeInputType != Data.PatternData.Shape.ShapeInputType.Stitches)
                return;

            // A target with the same key as the current density is a no-op.
            if (targetStitchDensity.Key.Key == SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey.Key)
                return;

            // A different key with identical Rows and Needles only reassigns the key. The geometry
            // stays as it is, and the final refresh is not called.
            if (targetStitchDensity.Rows.Equals(SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows))
            {
                if (targetStitchDensity.Needles.Equals(SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles))
                {
                    SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey = targetStitchDensity.Key;
                    return;
                }
            }

            // The current IgnoreUpdate value is saved and restored only after
            // ScaleTargetPositions. If an exception occurs in between, CalculationAndRasterize
            // stays set.
            var ignore = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            // New positions are keyed by grading point key. Dictionary.Add throws if two grading
            // points share a key.
            var targetStitchesPositions = new Dictionary<UInt16, Position<Int32>>();
            // The vertical ratio of target rows to current rows is applied only to placement
            // offsets. For example, rows 8 over rows 4 gives 2, so an offset of 3 becomes 6.
            var verticalScaleFactor = targetStitchDensity.Rows / SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;
            // StitchDensityTo is the divisor for converting the centimetre positions below.
            var targetCmPerStitch = SingleShapeDataViewModel.StitchDensityTo;

            var gradingPoints = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items.Where(gp => gp.FabricPieceKey.Key == SingleShapeDataViewModel.FabricPieceKey.Key);
            foreach (var gradingPoint in gradingPoints)
            {
                // The grading point's absolute centimetre position is taken for the shape's
                // current size.
                var absolutePositionInCm = gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).AbsolutePositionInCm;

                // X is Needles * x / divisor and Y is Rows * y / divisor. For example, Needles 5,
                // x 10 and divisor 2 give 25. AwayFromZero rounds 2.5 to 3 and -2.5 to -3.
                targetStitchesPositions.Add(gradingPoint.Key.Key,
                    new Position<Int32>((Int32)Math.Round(targetStitchDensity.Needles * absolutePositionInCm.X / targetCmPerStitch, MidpointRounding.AwayFromZero),
                                    (Int32)Math.Round(targetStitchDensity.Rows * absolutePositionInCm.Y / targetCmPerStitch, MidpointRounding.AwayFromZero)));

                // Placement offsets are counted in rows, so only the vertical factor applies, and
                // each is rounded to a whole stitch.
                foreach (var placement in gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).KnittingRangePlacementCollection)
                {
                    var targetStitchPosition = (Int32)Math.Round(placement.OffsetStitchesToReferencePoint * verticalScaleFactor, MidpointRounding.AwayFromZero);
                    placement.OffsetStitchesToReferencePoint = targetStitchPosition;
                }
            }

            // All new positions are passed in one call while updates are suppressed.
            ScaleTargetPositions(targetStitchesPositions);

            Shaping.IgnoreUpdate = ignore;
            // The density key is switched after IgnoreUpdate is restored and before the refresh,
            // so the refresh sees the new density.
            SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey = targetStitchDensity.Key;
            // The refresh goes through Shaping.SingleShapeBusiness rather than this instance.
            Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
        }

        /// <summary>
        /// Skaliert das übergebene SingleShape gemäß der übergebenen Zielgrößen.
        /// </summary>
        public void ScaleSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel, double targetWidth, double targetHeight)
        {
            if (singleShapeDataViewModel is null)
                return;
            SingleShapeDataViewModel = singleShapeDataViewModel;

            // Size scaling in centimetres is also limited to Stitches input mode; other types
            // return without changes.
            if (SingleShapeDataViewModel.ShapeInputType != Data.PatternData.Shape.ShapeInputType.Stitches)
                return;

            // Maßstabsänderung erfolgt ausschließlich im Stitch-Eingabemodus.

            var minYCoordinate = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionYInCm);
            var relativeHeight = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionYInCm) - minYCoordinate;
            var minXCoordinate = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionXInCm);
            var relativeWidth = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionXInCm) - minXCoordinate;

            // Exact Double.Equals comparison: only an exact match on both axes skips the scaling.
            if (targetHeight.Equals(relativeHeight) && targetWidth.Equals(relativeWidth))
                return;

            // IgnoreUpdate is saved and suppressed here as in the density overload, and restored
            // after ScaleTargetPositions.
            var ignore = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            var targetStitchesPositions = new Dictionary<UInt16, Position<Int32>>();
            // The factors are target over current extent. For example, a height of 10 cm with a
            // target of 15 cm gives 1.5.
            var verticalScaleFactor = targetHeight / relativeHeight;
            var horizontalScaleFactor = targetWidth / relativeWidth;

            // The current density is used unchanged here, since only the size changes, not the
            // stitch density key.
            var stitchDensity = SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
            var cmPerStitch = SingleShapeDataViewModel.StitchDensityTo;

            var gradingPoints = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items.Where(gp => gp.FabricPieceKey.Key == SingleShapeDataViewModel.FabricPieceKey.Key);
            foreach (var gradingPoint in gradingPoints)
            {
                var absolutePositionInCm = gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).AbsolutePositionInCm;

                // Each axis scales the centimetre position and converts it to stitches. For
                // example, Needles 5, x 4, factor 1.5 and divisor 2 give 15.
                targetStitchesPositions.Add(gradingPoint.Key.Key,
                    new Position<Int32>((Int32)Math.Round(stitchDensity.Needles * absolutePositionInCm.X * horizontalScaleFactor / cmPerStitch, MidpointRounding.AwayFromZero),
                                    (Int32)Math.Round(stitchDensity.Rows * absolutePositionInCm.Y * verticalScaleFactor / cmPerStitch, MidpointRounding.AwayFromZero)));

                // Placement offsets use the vertical factor only. The horizontal factor never
                // affects them.
                foreach (var placement in gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).KnittingRangePlacementCollection)
                {
                    var targetStitchPosition = (Int32)Math.Round(placement.OffsetStitchesToReferencePoint * verticalScaleFactor, MidpointRounding.AwayFromZero);
                    placement.OffsetStitchesToReferencePoint = targetStitchPosition;
                }
            }

            // All new positions are applied in one call while updates are suppressed.
            ScaleTargetPositions(targetStitchesPositions);

            // IgnoreUpdate is restored before the refresh so that the refresh calculates and
            // rasterizes normally.
            Shaping.IgnoreUpdate = ignore;
            Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
        }

        /// <summary>
        /// Skaliert das übergebene SingleShape gemäß der übergebenen Zielgrößen.
        /// </summary>
        public void ScaleSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel, Int32 targetWidthInStitches, Int32 targetHeightInStitches)
        {
            if (singleShapeDataViewModel is null)
                return;
            SingleShapeDataViewModel = singleShapeDataViewModel;

            if (SingleShapeDataViewModel.ShapeInputType != Data.PatternData.Shape.ShapeInputType.Stitches)
                return;

            // The same bounding box as the centimetre overload, but taken from stitch positions,
            // so the extents are integer differences.
            var minYPosition = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionYInStitches);
            var relativeHeightInStitches = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionYInStitches) - minYPosition;
            var minXPosition = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionXInStitches);
            var relativeWidthInStitches = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionXInStitches) - minXPosition;

            // Exact integer match on both axes returns without any change.
            if (targetHeightInStitches == relativeHeightInStitches && targetWidthInStitches == relativeWidthInStitches)
                return;

            var ignore = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            var targetStitchesPositions = new Dictionary<UInt16, Position<Int32>>();
            // The cast avoids integer division. For example, a target of 30 over a current height
            // of 20 gives 1.5 instead of 1.
            var verticalScaleFactor = (Double)targetHeightInStitches / relativeHeightInStitches;
            var horizontalScaleFactor = (Double)targetWidthInStitches / relativeWidthInStitches;

            var gradingPoints = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items.Where(gp => gp.FabricPieceKey.Key == SingleShapeDataViewModel.FabricPieceKey.Key);
            foreach (var gradingPoint in gradingPoints)
            {
                // Positions are read in stitches straight from the data item, so no density
                // conversion is needed.
                var absolutePositionInStitches = gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches;

                // For example, X 20 with factor 1.5 becomes 30, and Y 7 with factor 1.5 is 10.5,
                // which rounds away from zero to 11.
                targetStitchesPositions.Add(gradingPoint.Key.Key,
                    new Position<Int32>((Int32)Math.Round(absolutePositionInStitches.X * horizontalScaleFactor, MidpointRounding.AwayFromZero),
                                    (Int32)Math.Round(absolutePositionInStitches.Y * verticalScaleFactor, MidpointRounding.AwayFromZero)));

                // Offsets are scaled by the vertical factor only, as in the other overloads.
                foreach (var placement in gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).KnittingRangePlacementCollection)
                {
                    var targetStitchPosition = (Int32)Math.Round(placement.OffsetStitchesToReferencePoint * verticalScaleFactor, MidpointRounding.AwayFromZero);
                    placement.OffsetStitchesToReferencePoint = targetStitchPosition;
                }
            }

            ScaleTargetPositions(targetStitchesPositions);

            Shaping.IgnoreUpdate = ignore;
            Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
        }

        /// <summary>
        /// Sets the input type.
        /// </summary>
        public void ChangeShapeInputType(ISingleShapeDataViewModel singleShape, ShapeInputType targetInputType)
        {
            // A null shape or an unchanged type returns without changes. The shape is stored in
            // SingleShapeDataViewModel for the parameterless converters below.
            if (singleShape is null)
                return;
            SingleShapeDataViewModel = singleShape;

            if (SingleShapeDataViewModel.ShapeInputType == targetInputType)
                return;

            // Parsed as (current is HandKnitting) != (target is HandKnitting). It is true only
            // when exactly one side is hand knitting, for example when changing from Stitches to
            // HandKnitting.
            if (SingleShapeDataViewModel.ShapeInputType == ShapeInputType.HandKnitting != (targetInputType == ShapeInputType.HandKnitting)) // Switch Hand-Knitting
            {
                // Crossing the hand-knitting boundary converts every single shape in the
                // collection, not only the given one. The grading-wide IsHandKnittingMethod flag
                // is set inside the loop, once per shape.
                foreach (var singleShapeVm in SingleShapeDataViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels())
                {
                    if (targetInputType == ShapeInputType.HandKnitting)
                    {
                        SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod = true;

                        // Each shape's own current type picks the converter. Any type other than
                        // Stitches goes through the Steps variant.
                        if (singleShapeVm.ShapeInputType == ShapeInputType.Stitches)
                            ChangeTypeStitchesToHandKnitting(singleShapeVm);
                        else
                            ChangeTypeStepsToHandKnitting(singleShapeVm);
                    }
                    else
                    {
                        SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod = false;

                        // Leaving hand knitting, the target type chooses the converter. Any target
                        // other than Stitches is handled as Steps.
                        if (targetInputType == ShapeInputType.Stitches)
                            ChangeTypeHandKnittingToStitches(singleShapeVm);
                        else
                            ChangeTypeHandKnittingToSteps(singleShapeVm);
                    }
                }
            }
            else
            {
                // Neither side is hand knitting and the types differ, so only the stored shape is
                // converted between Stitches and Steps.
                if (targetInputType == ShapeInputType.Stitches)
                {
                    ChangeTypeStepsToStitches();
                }
                else
                {
                    ChangeTypeStitchesToSteps();
                }
            }
        }

        #endregion
    }
}
