/*
 * Edits a fabric piece across all of its sizes: control dimensioning, the reference position, type
 * and properties of shape elements, division into two pieces, a filter for pieces that can be
 * combined, grading-point symmetry, rotation and mirroring. Elements in different sizes are
 * matched by their Key.Key, and a change made in one size is copied onto the matching elements of
 * every single shape of the piece. Most methods change the view models first and then call
 * UpdateSingleShapeForGrading on each single shape so that every size is graded again. Bulk edits
 * set Shaping.IgnoreUpdate to CalculationAndRasterize while they run and reset it to None before
 * that final grading loop. The selected shape size is the reference size for checking halves and
 * for picking the base single shape.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;


namespace Phx.Components.Business
{
    internal partial class FabricPieceBusinessForGrading :
        FabricPieceBusinessBase,
        IFabricPieceBusinessForGrading
    {
        /// <summary>
        /// method SetControlDimensioning
        /// </summary>
        /// <param name="targetFabricPiece">Target fabric piece view model</param>
        /// <param name="startGradingPoint">Start grading point view model</param>
        /// <param name="endGradingPoint">End grading point view model</param>
        /// <param name="isHorizontal">The control dimensioning line is horizontal</param>
        /// <param name="offset">Offset</param>
        /// <returns>New control dimensioning</returns>
        public ITableItemControlDimensioningViewModel SetControlDimensioning(
            ITableItemFabricPieceViewModel targetFabricPiece,
            ITableItemGradingPointViewModel startGradingPoint,
           ITableItemGradingPointViewModel endGradingPoint,
           bool isHorizontal,
           double offset = 0)
        {
            // Only an offset of exactly 0 counts as "not given". In that case it is replaced by
            // the view offset already used by single dimensionings in the selected size, if that
            // size has a single shape.
            if (offset.Equals(0))
            {
                // use the offset of the single dimensionings
                var selectedShapeSizeDataViewModel = targetFabricPiece.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
                // This can be null when the selected size has no single shape. The offset then
                // stays 0 and the dimensioning is still created.
                var singleShapeDataViewModel = targetFabricPiece.GetSingleShapeViewModel(selectedShapeSizeDataViewModel);
                if (singleShapeDataViewModel != null)
                {
                    offset = Shaping.SingleShapeBusinessBaseInternal.GetViewOffsetForNewDimensioning(singleShapeDataViewModel, startGradingPoint, endGradingPoint, isHorizontal, true);
                }
            }

            // The dimensioning item is created first because the calculation for all sizes works
            // on the created view model. The order of these two calls must not be swapped.
            var controlDimensioningViewModel = SetControlDimensioningInternal(targetFabricPiece, startGradingPoint, endGradingPoint, isHorizontal, offset);
            Shaping.ControlDimensioningBusinessInternal.CalculateControlDimensioningForAllSizes(controlDimensioningViewModel);
            return controlDimensioningViewModel;
        }

        /// <summary>
        /// Sets the shape element reference position in all shapes of the fabricPiece.
        /// </summary>
        /// <param name="shapeElementDataViewModel">Shape element whose reference point position is to be changed</param>
        /// <param name="startHeightSteppingCalculation">New reference point position</param>
        public void SetShapeElementReferencePosition(IShapeElementDataViewModel shapeElementDataViewModel, ShapeElementReferencePosition startHeightSteppingCalculation)
        {
            // A null element throws at once, before any size has been changed, so a failed call
            // leaves no half-applied state.
            if (shapeElementDataViewModel == null)
            {
                throw new Exception("Internal error in SetShapeElementTypeToAllSizes");
            }
            // The position is set on the given element and on the matching element of every size.
            // Every size of the piece is then re-graded.
            shapeElementDataViewModel.StartHeightSteppingCalculation = startHeightSteppingCalculation;

            // Every single shape of the piece is visited, including the one that owns the given
            // element. The key filter matches that element again, so it is simply assigned the
            // same value twice.
            foreach (var singleShapeDataViewModel in shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                foreach (var thisShapeElementDataViewModel in singleShapeDataViewModel.ShapeElementCollection.Where(se => se.Key.Key == shapeElementDataViewModel.Key.Key))
                {
                    thisShapeElementDataViewModel.StartHeightSteppingCalculation = startHeightSteppingCalculation;
                }
                // Each size is graded again right after its matching elements change, so the new
                // reference position takes effect in every size, not only the edited one.
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false);
            }
        }

        /// <summary>
        /// method DivideFabricPiece
        /// </summary>
        public IList<ITableItemFabricPieceViewModel>? DivideFabricPiece(ITableItemFabricPieceViewModel fabricPieceViewModelToDivide)
        {
            // The selected size is the reference for deciding whether the piece can be divided.
            // The result is used without a null check.
            var singleShapeViewModel = fabricPieceViewModelToDivide.GetSingleShapeViewModel(fabricPieceViewModelToDivide.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
            // Division needs at least three main lines on the left half and at least three on the
            // right half of the base element. For example, 4 left and 2 right main lines gives
            // null, and nothing is changed.
            if (singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
            .Count(sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.LeftHalf) < 3 ||
            singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
            .Count(sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.RightHalf) < 3)
            {
                // not possible
                return null;
            }

            // Calculation and rasterizing are suppressed while both new pieces are built, so no
            // size is graded while a piece is still only partly built.
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            // The list holds the result of the call with true first and the result of the call
            // with false second, and callers receive them in this order.
            var dividedFabricPieces = new List<ITableItemFabricPieceViewModel>
            {
                DivideFabricPieceForOneSide(fabricPieceViewModelToDivide, true),
                DivideFabricPieceForOneSide(fabricPieceViewModelToDivide, false)
            };

            // The flag is restored before the grading loop below, so those updates run without
            // suppression.
            Shaping.IgnoreUpdate = Ignore.None;

            // Every size of both new pieces is graded once, after both pieces exist.
            foreach (var dividedFabricPiece in dividedFabricPieces)
            {
                foreach (var singleShapeDataViewModel in dividedFabricPiece.GetSingleShapeViewModels())
                {
                    Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false);
                }
            }

            return dividedFabricPieces;
        }

        /// <summary>
        /// Results are produced lazily, one piece at a time, as the caller enumerates. A piece
        /// qualifies when its base element in the selected size has more than two main lines on the
        /// requested side, the same minimum of three that DivideFabricPiece checks. When
        /// asLeftFabricPiece is false, any main line whose location is not LeftHalf counts.
        /// </summary>
        public IEnumerable<ITableItemFabricPieceViewModel> GetPossibleFabricPiecesForCombine(ITableFabricPieceViewModel fabricPieceTable, bool asLeftFabricPiece)
        {
            foreach (var fabricPiece in fabricPieceTable.Items)
            {
                if (fabricPiece.GetSingleShapeViewModel(fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel)
                    .BaseShapeElementDataViewModel.TableItemShapeLineCollection
                    .Where(sl => sl.IsMainLine && ((sl.LineLocationForMainLine == LineLocation.LeftHalf) == asLeftFabricPiece)).Count() > 2)
                {
                    yield return fabricPiece;
                }
            }
        }

        public void ResetGradingPointsSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool forShapeMarks)
        {
            // Only points that are currently mirrored on the vertical origin axis are candidates
            // for unmirroring.
            var mirroredGradingPoints = fabricPieceViewModel.GetGradingPoints().Where(gp => gp.IsMirroredOnVerticalOriginAxis);
            foreach (var mirroredGradingPoint in mirroredGradingPoints)
            {
                // The condition amounts to IsShapeMark equal to forShapeMarks: shape-mark points
                // are unmirrored when forShapeMarks is true, and all other points when it is
                // false. The single & does not short-circuit, so IsShapeMark can be evaluated
                // twice.
                if (Shaping.GradingPointBusinessInternal.IsShapeMark(mirroredGradingPoint) & forShapeMarks || (!Shaping.GradingPointBusinessInternal.IsShapeMark(mirroredGradingPoint) && !forShapeMarks))
                {
                    Shaping.GradingPointBusiness.Unmirror(mirroredGradingPoint, false);
                }
            }
            // All sizes are graded again even when no point was unmirrored.
            foreach (var targetSingleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(targetSingleShapeViewModel, true, false, false);
            }
        }

        public void SetShapeElementTypeToAllSizes(IShapeElementDataViewModel shapeElementDataViewModel, ShapeElementType shapeElementType)
        {
            if (shapeElementDataViewModel == null)
            {
                throw new Exception("Internal error in SetShapeElementTypeToAllSizes");
            }
            var fabricPiece = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel;
            // The current z-index is kept only when the element is Base and stays Base. Any other
            // change of type gets a new front z-index for the target type, computed once for the
            // whole piece.
            int zIndex = shapeElementDataViewModel.ZIndex;
            if (!((shapeElementDataViewModel.ShapeElementType == ShapeElementType.Base ||
                false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.SeamAllowance (other version) */ ||
                false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.SideLayout (other version) */) &&
                (shapeElementType == ShapeElementType.Base ||
                false /* shapeElementType == ShapeElementType.SeamAllowance (other version) */ ||
                false /* shapeElementType == ShapeElementType.SideLayout (other version) */)))
            {
                zIndex = Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeElement(fabricPiece, shapeElementType);
            }

            // Every matching element in every size receives the same type and the same z-index, so
            // the sizes stay consistent in their stacking order.
            foreach (var singleShapeDataViewModel in fabricPiece.GetSingleShapeViewModels())
            {
                foreach (var thisShapeElementDataViewModel in singleShapeDataViewModel.ShapeElementCollection)
                {
                    if (thisShapeElementDataViewModel.Key.Key == shapeElementDataViewModel.Key.Key)
                    {
                        thisShapeElementDataViewModel.ShapeElementType = shapeElementType;
                        thisShapeElementDataViewModel.ZIndex = zIndex;
                        if (false /* shapeElementType == ShapeElementType.SideLayout (other version) */)
                        {
                            foreach (var shapeLineViewModel in thisShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine))
                            {
                                shapeLineViewModel.FadeOutViewModel.Width = 0;
                                foreach (var subShapeLine in shapeLineViewModel.SubTableItemShapeLineCollection.Where(sl => sl.FadeOutViewModel.Width.HasValue))
                                {
                                    subShapeLine.FadeOutViewModel.Width = 0;
                                }
                            }
                        }
                    }
                }
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false);
            }
        }

        /// <summary>
        /// Copies fill options, z-index, type and reference position from the source element onto
        /// the elements with the same key in the piece's single shapes. Each size is then graded
        /// again.
        /// </summary>
        public void SetShapeElementPropertiesInOtherSizes(IShapeElementDataViewModel sourceShapeElementDataViewModel)
        {
            if (sourceShapeElementDataViewModel == null)
            {
                throw new Exception("Internal error in SetShapeElementTypeToAllSizes");
            }
            foreach (var singleShapeDataViewModel in sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                foreach (var thisShapeElementDataViewModel in singleShapeDataViewModel.ShapeElementCollection)
                {
                    // Reaching the source element ends the scan of that shape's elements. The
                    // source is therefore never copied onto itself, and elements after it in its
                    // own shape are skipped, but that shape is still graded again.
                    if (thisShapeElementDataViewModel == sourceShapeElementDataViewModel)
                    {
                        break;
                    }
                    if (thisShapeElementDataViewModel.Key.Key == sourceShapeElementDataViewModel.Key.Key)
                    {
                        var shapeElementFillOptions = thisShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ShapeElementFillOptions;
                        // The target element's existing fill-options object is passed to CopyTo on
                        // the source options. The target's reference to that object is not
                        // reassigned.
                        sourceShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ShapeElementFillOptions.CopyTo(shapeElementFillOptions);
                        thisShapeElementDataViewModel.ZIndex = sourceShapeElementDataViewModel.ZIndex;
                        thisShapeElementDataViewModel.ShapeElementType = sourceShapeElementDataViewModel.ShapeElementType;
                        thisShapeElementDataViewModel.StartHeightSteppingCalculation = sourceShapeElementDataViewModel.StartHeightSteppingCalculation;
                    }
                }
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false);
            }
        }

        /// <summary>
        /// Whether a grading point lies on the given half of the shape in the given size.
        /// </summary>
        private bool IsPointInHalf(ITableItemGradingPointViewModel gradingPoint, IShapeSizeDataViewModel shapeSizeViewModel, bool onLeftHalf)
        {
            // The half is judged in the given size. When onLeftHalf is false, this selects every
            // point whose location is not the left half.
            return Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(gradingPoint, shapeSizeViewModel) == onLeftHalf;
        }

        public void SetShapePointsSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool onLeftHalf)
        {
            var shapeSizeViewModel = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
            // Updates are suppressed during the removals and mirrors. Both exits of this method
            // reset the flag to None.
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            // ToList takes a snapshot first, so removing points does not change the sequence being
            // walked.
            foreach (var point in fabricPieceViewModel.GetGradingPoints().Where(p => IsPointInHalf(p, shapeSizeViewModel, onLeftHalf)).ToList())
            {
                Shaping.GradingPointBusinessInternal.RemoveGradingPointOfShapeLine(point, false, false);
            }

            var baseSingleShape = fabricPieceViewModel.GetSingleShapeViewModels().FirstOrDefault(ssvm => ssvm.ShapeSizeDataViewModel == shapeSizeViewModel);
            // If the selected size has no single shape, the flag is restored and the method
            // returns without grading any size, even though points may already have been removed.
            if (baseSingleShape == null)
            {
                Shaping.IgnoreUpdate = Ignore.None;
                return;
            }

            // Takes the main lines of the base element that have a grading point, orders them by
            // SortIndex and keeps the points on the chosen half. These points are then mirrored
            // one by one in that order.
            foreach (var lineViewModel in baseSingleShape.BaseShapeElementDataViewModel.TableItemShapeLineCollection
            // (other version's line model: .Where(line => line.IsGrouped && ((line.LinkKey == null && line.LinePoints.Count > 1) || line.IsMainLine))
            // .OrderBy(line => line.ZIndex).Select(line => line.GradingPoint); here a line has one end point, its grading point,
            // only main lines carry one, and lines follow each other by SortIndex)
            .Where(line => line.IsMainLine && line.TableItemGradingPointViewModel != null)
            .OrderBy(line => line.SortIndex)
            .Select(line => line.TableItemGradingPointViewModel)
            .ToList()
            .Where(gp => IsPointInHalf(gp, shapeSizeViewModel, onLeftHalf)).ToList())
            {
                Shaping.GradingPointBusinessInternal.MirrorGradingPoint(false, lineViewModel);
            }

            // Suppression ends here so that the grading loop below actually runs its calculation.
            Shaping.IgnoreUpdate = Ignore.None;

            foreach (var targetSingleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(targetSingleShapeViewModel, true, false, false);
            }
        }

        /// <summary>
        /// Returns true at the first grading point that qualifies, and false for a piece with no
        /// points or no qualifying point.
        /// </summary>
        public bool CanSetGradingpointSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool onLeftHalf, bool forShapeLines)
        {
            foreach (var gradingPointViewModel in fabricPieceViewModel.GetGradingPoints())
            {
                // With forShapeLines, only points from the base shape element count. Otherwise
                // only shape-mark points that are not on the symmetry axis count.
                if (forShapeLines)
                {
                    if (!Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(gradingPointViewModel))
                    {
                        continue;
                    }
                }
                else
                {
                    if (!Shaping.GradingPointBusinessInternal.IsShapeMark(gradingPointViewModel) || gradingPointViewModel.IsOnSymmetryAxis)
                    {
                        continue;
                    }
                }

                // A point qualifies only if it is neither mirrored nor grouped and lies on the
                // requested half. Unlike IsPointInHalf, this half check is made without passing a
                // size.
                if (!gradingPointViewModel.IsMirroredOnVerticalOriginAxis && !gradingPointViewModel.IsGrouped)
                {
                    if (onLeftHalf && Shaping.GradingPointBusinessInternal.IsLocationLeftHalf(gradingPointViewModel))
                    {
                        return true;
                    }
                    if (!onLeftHalf && !Shaping.GradingPointBusinessInternal.IsLocationLeftHalf(gradingPointViewModel))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetMarkPointsSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool onLeftHalf)
        {
            var selectedSize = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
            // Every grading point on the chosen half, whether shape line or shape mark, is
            // mirrored first. Unlike SetShapePointsSymmetry, no update suppression is set here.
            foreach (var point in fabricPieceViewModel.GetGradingPoints().Where(p => IsPointInHalf(p, selectedSize, onLeftHalf)).ToList())
            {
                Shaping.GradingPointBusinessInternal.Mirror(point, false);
            }

            // Remove gradingpoints with origin not ORG all sizes
            var pointsToRemove = fabricPieceViewModel.GetGradingPoints().Where(p => IsPointInHalf(p, selectedSize, onLeftHalf)).ToList();
            var elementToDeleteKeys = new HashSet<Key16>();
            foreach (var point in pointsToRemove)
            {
                // Point information is always read from the first single shape. First throws if
                // the piece has none.
                var info = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(point, fabricPieceViewModel.GetSingleShapeViewModels().First());
                if (info != null && info.IsShapeMark)
                {
                    if (true /* ((ITableItemShapeMarkViewModel)info).OriginPointAllSizes != OriginKind.TopLeft (other version) */)
                    {
                        // Mark removal adds to elementToDeleteKeys the keys of pattern elements
                        // that must be deleted afterwards. The set is passed by ref and the keys
                        // are collected across all points.
                        Shaping.GradingPointBusinessInternal.RemoveGradingPointOfMark(point, ref elementToDeleteKeys);
                    }
                }
                else
                {
                    Shaping.GradingPointBusinessInternal.RemoveGradingPointOfShapeLine(point, false, false);
                }
            }
            // Cleanup runs only when at least one mark removal collected a key.
            if (elementToDeleteKeys.Any())
            {
                // some shape marks were deleted. These shape marks where linked with the deleted shape lines
                // in another format. We have to delete the useless points
                Shaping.ShapeSizeBusinessInternal.CheckAndDeletePatternElements(fabricPieceViewModel.ShapeCollectionViewModel, elementToDeleteKeys);
            }

            // All sizes are graded again after the mirroring and removal.
            foreach (var targetSingleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(targetSingleShapeViewModel, true, false, false);
            }
        }

        public void UpdateFabricPieceRotationAngle(ITableItemFabricPieceViewModel fabricPieceViewModel, int newRotationAngle)
        {
            // The previous angle has to be read before the assignment, because RotateShapePoints
            // receives this old value while the piece already holds the new one.
            var oldValue = fabricPieceViewModel.RotationAngle;
            fabricPieceViewModel.RotationAngle = newRotationAngle;
            foreach (var singleShapeDataViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                // Each size is rotated and then graded again, shape by shape.
                Shaping.SingleShapeBusinessBaseInternal.RotateShapePoints(singleShapeDataViewModel, oldValue);
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false);
            }
        }

        public void Mirror(ITableItemFabricPieceViewModel fabricPieceViewModel)
        {
            // A null piece is ignored silently, unlike the element methods above, which throw.
            if (fabricPieceViewModel == null)
            { return; }
            // Each single shape is mirrored, and no grading update is started here.
            foreach (var singleShapeDataViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.MirrorSingleShape(singleShapeDataViewModel);
            }
        }
    }
}
