/*
 * Copies one half of a fabric piece's outline, from a start grading point to an end grading point,
 * into a target piece, together with its extra shape elements. GetPointsToAdd walks the main shape
 * lines to pick the points, and AddPointsForOneSide creates a matching target point for each one.
 * It records every source-to-target pair in atlereKeys, which then drives ResetDependencies,
 * ResetDimensions, the vertical reference and ResetKnittingAreas. originPointOffsets is shared by
 * every creation and move step so that all copied geometry is shifted by the same amount for each
 * shape size.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business;

internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
{
    private void AddPointsForOneSide(ITableItemFabricPieceViewModel sourceFabricPieceViewModel, ITableItemFabricPieceViewModel targetFabricPieceViewModel, ITableItemGradingPointViewModel startPoint, ITableItemGradingPointViewModel endPoint, LineLocation location)
    {
        // LeftHalf walks the main line in the clockwise order and RightHalf in the other one; the
        // returned list includes the end point.
        var gradingPointsToAdd = GetPointsToAdd(startPoint, endPoint, location == LineLocation.LeftHalf);

        Dictionary<Guid, Point> originPointOffsets = [];
        // When the copy does not begin at the source origin, the start point becomes the new
        // origin, so every copied position has to be shifted by it.
        var isNotForMainLine = startPoint.Key.Key != sourceFabricPieceViewModel.OriginGradingPointViewModel.Key.Key;
        foreach (var singleShapeViewModel in sourceFabricPieceViewModel.GetSingleShapeViewModels())
        {
            // The offset is the negated start position for each size, e.g. a start at (3, -2) cm
            // gives (-3, 2), which moves the start onto (0, 0); when copying from the origin the
            // offset stays zero.
            var originOffsetWidth = isNotForMainLine ? startPoint.GetRefPositionInfoBaseVm(singleShapeViewModel.ShapeSizeDataViewModel).TargetPositionInCm.X * -1 : 0;
            var originOffsetHeigth = isNotForMainLine ? startPoint.GetRefPositionInfoBaseVm(singleShapeViewModel.ShapeSizeDataViewModel).TargetPositionInCm.Y * -1 : 0;

            // Keyed by shape size id, so each size gets its own offset; a repeated id would make
            // Add throw.
            originPointOffsets.Add(singleShapeViewModel.ShapeSizeDataViewModel.Id, new Point(originOffsetWidth, originOffsetHeigth));
        }

        // Holds the key of the target shape line created in the previous iteration and is passed
        // to the next creation; it starts as Key16.Empty for the first point.
        var insertedGradingPointKey = Key16.Empty;
        // The start point always maps to the target's origin, because the copy is re-rooted there.
        Dictionary<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> atlereKeys = new()
        {
            { startPoint, targetFabricPieceViewModel.OriginGradingPointViewModel }
        };

        // Both lookups use the source's selected shape size, so source and target lines are read
        // for the same size.
        var sourceSingleShapeViewModel = sourceFabricPieceViewModel.GetSingleShapeViewModel(sourceFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
        var targetSingleShapeViewModel = targetFabricPieceViewModel.GetSingleShapeViewModel(sourceFabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
        for (var index = 0; index < gradingPointsToAdd.Count; index++)
        {
            var gradingPointToAdd = gradingPointsToAdd[index];
            // First throws if a grading point to add has no shape line in the selected size.
            var usedShapeLine = sourceSingleShapeViewModel.TableShapeLineViewModel.Items.First(li => li.GradingPointKey.Key == gradingPointToAdd.Key.Key);
            // A trailing point that lies on the other half is not copied; because of this break, a
            // point on the other half handled below is never the last one, so index + 1 stays in
            // range.
            if (usedShapeLine.LineLocationForMainLine != location && gradingPointToAdd == gradingPointsToAdd.Last())
            {
                break;
            }
            var insertGradingPoint = Shaping.SingleShapeBusinessBaseInternal.
                CreateGradingPointForShapeLine(targetFabricPieceViewModel, usedShapeLine, insertedGradingPointKey, location, originPointOffsets, true);

            // A point from the other half shifts the mapping by one: its new target point stands
            // in for the following point, or for the source origin when it is the first grading
            // point.
            if (usedShapeLine.LineLocationForMainLine != location)
            {
                if (Shaping.GradingPointBusinessInternal.IsFirstGradingPoint(gradingPointToAdd))
                {
                    atlereKeys.Add(sourceFabricPieceViewModel.OriginGradingPointViewModel, insertGradingPoint);
                }
                else
                {
                    atlereKeys.Add(gradingPointsToAdd[index + 1], insertGradingPoint);
                }

            }
            else
            {
                atlereKeys.Add(gradingPointToAdd, insertGradingPoint);
            }

            // First throws unless the target table already holds a shape line for the point just
            // created.
            insertedGradingPointKey = targetSingleShapeViewModel.TableShapeLineViewModel.DataTable.First(sl => sl.GradingPointKey.Key == insertGradingPoint.Key.Key).Key;
        }

        foreach (var gpShapeMark in sourceFabricPieceViewModel.GetGradingPoints().Where(gp => Shaping.GradingPointBusinessInternal.IsShapeMark(gp) && false /* gp.OriginKind == OriginKind.Standard (other version) */).ToList())
        {
            Point startPointPosition = startPoint.GetRefPositionInfoBaseVm(sourceSingleShapeViewModel.ShapeSizeDataViewModel).TargetPositionInCm;
            Point endPointPosition = endPoint.GetRefPositionInfoBaseVm(sourceSingleShapeViewModel.ShapeSizeDataViewModel).TargetPositionInCm;
            Point currentPosition = gpShapeMark.GetRefPositionInfoBaseVm(sourceSingleShapeViewModel.ShapeSizeDataViewModel).TargetPositionInCm;

            var distance = Math.Sign((endPointPosition.X - startPointPosition.X) * (currentPosition.Y - startPointPosition.Y) - (endPointPosition.Y - startPointPosition.Y) * (currentPosition.X - startPointPosition.X));

            if (((location == LineLocation.LeftHalf && distance >= 0) || (location == LineLocation.RightHalf && distance <= 0)))
            {
                var newMark = Shaping.SingleShapeBusinessBaseInternal.CreateGradingPointForShapeMark(targetSingleShapeViewModel, gpShapeMark, originPointOffsets);
                if (newMark != null)
                {
                    atlereKeys.Add(gpShapeMark, newMark);
                    foreach (var singleShapeViewModel in sourceFabricPieceViewModel.GetSingleShapeViewModels())
                    {
                        var sourceShapeMark = singleShapeViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == gpShapeMark.Key.Key);
                        var targetShapeMark = targetFabricPieceViewModel.GetSingleShapeViewModel(singleShapeViewModel.ShapeSizeDataViewModel).TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == newMark.Key.Key);
                        if (sourceShapeMark is not null && targetShapeMark is not null)
                        {
                            sourceShapeMark.DataItem.CopyAttributesTo(targetShapeMark.DataItem);
                        }
                    }
                }
            }
        }
        // Every shape element except the Base one is duplicated at Position.Empty, and each
        // returned pair links a source grading point key to a new target key.
        foreach (var shapeElement in sourceSingleShapeViewModel.ShapeElementCollection.Where(se => se.ShapeElementType != ShapeElementType.Base))
        {
            var createdShapeElements = ((IFabricPieceBusinessForGrading)this).DuplicateShapeElement(shapeElement, Position<double>.Empty, targetFabricPieceViewModel);
            foreach (var keyPair in createdShapeElements)
            {
                var sourceGradingPoint = sourceFabricPieceViewModel.GetGradingPoints().First(gp => gp.Key.Key == keyPair.Key.Key);
                var targetGradingPoint = targetFabricPieceViewModel.GetGradingPoints().First(gp => gp.Key.Key == keyPair.Value.Key);

                // A source point that is already mapped means it was copied twice, which is
                // treated as an internal error instead of overwriting the pair.
                if (atlereKeys.ContainsKey(sourceGradingPoint)) 
                {
                    throw new Exception("Internal error in CombineBusiness");
                }

                atlereKeys.Add(sourceGradingPoint, targetGradingPoint);
                // Moves the duplicated element's points by the same per-size offsets used for the
                // outline points.
                MoveElementPoints(targetFabricPieceViewModel, targetGradingPoint, originPointOffsets);
            }
        }

        // Dependencies and dimensions are remapped only for an unrotated source piece; knitting
        // areas below are remapped either way.
        if (sourceFabricPieceViewModel.RotationAngle == 0)
        {
            ResetDependencies(atlereKeys, isNotForMainLine);
        }

        // IgnoreUpdate is Ignore.Rasterize only while dimensions are reset and is left at
        // Ignore.CalculationAndRasterize afterwards, even when the rotation check skips
        // ResetDimensions.
        Shaping.IgnoreUpdate = Ignore.Rasterize;
        if (sourceFabricPieceViewModel.RotationAngle == 0)
        {
            ResetDimensions(atlereKeys);
        }
        Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

        // The vertical reference is carried over only if the target has none yet and the source's
        // reference point was copied.
        if (targetFabricPieceViewModel.VerticalReferenceGradingPointViewModel == null && sourceFabricPieceViewModel.VerticalReferenceGradingPointViewModel != null && atlereKeys.ContainsKey(sourceFabricPieceViewModel.VerticalReferenceGradingPointViewModel))
        {
            targetFabricPieceViewModel.DataItem.VerticalReferenceGradingPointKey = atlereKeys[sourceFabricPieceViewModel.VerticalReferenceGradingPointViewModel].Key;
        }
        ResetKnittingAreas(atlereKeys);
    }

    /// <summary>
    /// Creates numberOfPoints new grading points plus one extra point, so 3 gives 4 items and 0
    /// gives only the extra one.
    /// </summary>
    private List<ITableItemRefGradingPoint> CreateGradingPointsForAdditionalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, int numberOfPoints)
    {
        List<ITableItemRefGradingPoint> gradingPoints = [];
        for (var i = 0; i < numberOfPoints; i++)
        {
            var gradingPoint = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.CreateItem();
            // Each point is added to the table right after taking its key, so the next
            // GetNextFreeMainKey call sees it.
            gradingPoint.Key = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
            gradingPoint.FabricPieceKey = fabricPieceViewModel.Key;
            fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.Add(gradingPoint);
            gradingPoints.Add(gradingPoint);
        }
        // csnterGradingPoint is created like the others but always goes last in the returned list.
        var csnterGradingPoint = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.CreateItem();
        csnterGradingPoint.Key = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
        csnterGradingPoint.FabricPieceKey = fabricPieceViewModel.Key;
        // csnterGradingPoint.OriginKind = OriginKind.Virtual; (other version: OriginKind holds no such value)
        fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.Add(csnterGradingPoint);
        gradingPoints.Add(csnterGradingPoint);
        return gradingPoints;
    }

    /// <summary>
    /// Returns the grading points met on the main lines from the start point to the end point,
    /// inclusive of the end, or an empty list if the start point is not on any main line.
    /// </summary>
    private IList<ITableItemGradingPointViewModel> GetPointsToAdd(ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint, bool clockwise)
    {
        var targetLocation = clockwise ? LineLocation.LeftHalf : LineLocation.RightHalf;
        List<ITableItemGradingPointViewModel> result = [];
        var fabricPieceViewModel = startGradingPoint.FabricPieceViewModel;
        var singleShapeViewModel = fabricPieceViewModel.GetSingleShapeViewModel(fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
        // Starting at the origin, collection begins with the first main line; otherwise the lines
        // before the start point are skipped.
        var isMainLine = startGradingPoint == fabricPieceViewModel.OriginGradingPointViewModel;
        // The order puts target-half lines first in ascending SortIndex, followed by the remaining
        // main lines in descending SortIndex.
        List<ITableItemShapeLineViewModel> middleLine = [];
        if (clockwise)
        {
            middleLine.AddRange(singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == targetLocation).OrderBy(itm => itm.SortIndex).ToList());
            middleLine.AddRange(singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine != targetLocation).OrderByDescending(itm => itm.SortIndex).ToList());
        }
        else
        {
            middleLine.AddRange(singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == targetLocation).OrderBy(itm => itm.SortIndex).ToList());
            middleLine.AddRange(singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine != targetLocation).OrderByDescending(itm => itm.SortIndex).ToList());
        }
        var endFound = false;
        // Two passes let the walk wrap from the end of the list back to its start. For example,
        // with lines A, B, C, D, a start at C and an end at A, pass one collects from C (or D)
        // onward and pass two adds A and stops.
        for (var circle = 0; circle < 2; circle++)
        {
            foreach (var item in middleLine)
            {
                if (!isMainLine)
                {
                    if (item.GradingPointKey.Key != startGradingPoint.Key.Key)
                    {
                        continue;
                    }
                    isMainLine = true;
                    // A start point on the target half is itself left out, while one on the other
                    // half is collected.
                    if (item.LineLocationForMainLine == targetLocation)
                    {
                        continue;
                    }
                }
                if (item.GradingPointKey.Key == endGradingPoint.Key.Key)
                {
                    endFound = true;
                    result.Add(item.TableItemGradingPointViewModel);
                    break;
                }
                result.Add(item.TableItemGradingPointViewModel);
            }
            // The walk stops after the first pass once the end is reached, or if the start was
            // never found, in which case the result is empty.
            if (endFound || !isMainLine)
            {
                break;
            }
        }
        return result;
    }
}
