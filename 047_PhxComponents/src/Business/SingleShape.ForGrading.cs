/*
 * Mirrors one shape element of a single shape across a horizontal or vertical axis in a frame
 * turned by a rotation angle, and removes a shape line found by its grading point key.
 * MirrorShapeElement picks the axis first: either the one main line grading point or origin shape
 * mark fixed on that axis for all sizes, or else the middle of the box around the main line
 * targets. It then reflects every main line target, flips user defined curve stepping and J curve
 * types, reflects the origin shape mark of a closed shape, and negates offsets of dimensionings
 * whose two ends both lie on the element. It ends with one grading update of the single shape.
 * RemoveShapeLine deletes a line and, when asked, copies attributes onto the following line if
 * that line becomes the one mirrored over the origin shape mark.
 */
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Extensions.UI;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, Grading.ISingleShapeBusinessForGrading
    {
        #region MirrorShapeElement methods...

        /// <summary>
        /// Points are rotated by -rotationAngle into an unrotated frame, reflected there and
        /// rotated back, so the axis is always parallel to the rotated horizontal or vertical
        /// direction. The method changes the view models in place and returns without any change
        /// when more than one fixed position is found.
        /// </summary>
        internal void MirrorShapeElement(IShapeElementDataViewModel sourceShapeElementDataViewModel,
            bool onHorizontalAxis, int rotationAngle)
        {
            // Running bounds of the main line targets, measured with the angled distance helpers;
            // first marks that the next sample seeds all four values instead of widening them.
            double vertMax = 0;
            double vertMin = 0;
            double hMax = 0;
            double hMin = 0;
            bool first = true;
            // get Main Lines Target Position Or Origin ShapeMark, if fixed on axis for this or for all sizes
            // this position is the axis where to mirror
            var fixedOnAxisTargetPositions =
                (onHorizontalAxis
                    ? sourceShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl =>
                        sl.IsMainLine && sl.IsAbsolutePositionYFixedAllSizes).Select(sl => sl.TableItemGradingPointViewModel)
                    : sourceShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl =>
                        sl.IsMainLine && sl.IsAbsolutePositionXFixedAllSizes).Select(sl => sl.TableItemGradingPointViewModel)).ToList();
            // The origin shape mark counts as a fixed position only for the mirrored coordinate:
            // Y-fixed for a horizontal mirror, X-fixed for a vertical one.
            if (onHorizontalAxis)
            {
                if (sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.IsAbsolutePositionYFixedAllSizes)
                {
                    fixedOnAxisTargetPositions.Add(sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel
                                                        .TableItemGradingPointViewModel);
                }
            }
            else
            {
                if (sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.IsAbsolutePositionXFixedAllSizes)
                {
                    fixedOnAxisTargetPositions.Add(sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel
                                                        .TableItemGradingPointViewModel);
                }
            }
            // For example, a main line fixed on Y plus an origin mark fixed on Y gives a count of
            // 2, and the method leaves before touching any line, curve or dimensioning.
            if (fixedOnAxisTargetPositions.Count > 1)
            {
                // nothing to do, when two positions are fixed on the same axis
                return;
            }
            double XAxis;
            double YAxis;
            // The shape counts as closed when its main lines lie in both the left and the right
            // half; only then does the origin shape mark join the bounds and get mirrored.
            var closedShape = sourceShapeElementDataViewModel.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf)
                           && sourceShapeElementDataViewModel.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf);
            if (fixedOnAxisTargetPositions.Any()) // if there is exactly one fixed position
            {
                // mirror to the fixed point
                var mirrorAxis = fixedOnAxisTargetPositions.First().GetRefPositionInfoBaseVm(sourceShapeElementDataViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel).AbsolutePositionInCm.ToPosition();
                // The axis is taken from the fixed point's reference position for the current
                // shape size, so reflecting that point maps it onto itself and it stays in place.
                YAxis = mirrorAxis.GetAngledDistanceToHorizontalAxis(rotationAngle);
                XAxis = mirrorAxis.GetAngledDistanceToVerticalAxis(rotationAngle);
            }
            else
            {
                // Seeding the bounds from the origin mark and clearing first makes the main lines
                // only widen a box that already holds the mark.
                if (closedShape)
                {
                    // include the OriginShapeMark in the bounds
                    var osmAbsPos = sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInCm.ToPosition();
                    vertMax = osmAbsPos.GetAngledDistanceToVerticalAxis(rotationAngle);
                    vertMin = osmAbsPos.GetAngledDistanceToVerticalAxis(rotationAngle);
                    hMax = osmAbsPos.GetAngledDistanceToHorizontalAxis(rotationAngle);
                    hMin = osmAbsPos.GetAngledDistanceToHorizontalAxis(rotationAngle);
                    first = false;
                }
                // mirror to the axis parallel to the axis where we want to mirror
                // by default that means we want to mirror over the vertical axis,
                // but in different cases, there is no such axis
                foreach (var sl in
                         sourceShapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine)
                             .OrderBy(itm => itm.SortIndex))
                {
                    // Only main lines feed the bounds; sub lines are not measured.
                    var mp = new Data.Position<double>(sl.TargetPositionInCm.X, sl.TargetPositionInCm.Y);
                    if (first)
                    {
                        vertMax = mp.GetAngledDistanceToVerticalAxis(rotationAngle);
                        vertMin = mp.GetAngledDistanceToVerticalAxis(rotationAngle);
                        hMax = mp.GetAngledDistanceToHorizontalAxis(rotationAngle);
                        hMin = mp.GetAngledDistanceToHorizontalAxis(rotationAngle);
                        first = false;
                    }
                    else
                    {
                        var vertVal = mp.GetAngledDistanceToVerticalAxis(rotationAngle);
                        var hVal = mp.GetAngledDistanceToHorizontalAxis(rotationAngle);
                        if (vertVal > vertMax)
                        {
                            vertMax = vertVal;
                        }
                        if (vertVal < vertMin)
                        {
                            vertMin = vertVal;
                        }
                        if (hVal > hMax)
                        {
                            hMax = hVal;
                        }
                        if (hVal < hMin)
                        {
                            hMin = hVal;
                        }
                    }
                }
                // The axis is the middle of the bounds, e.g. hMin 2 and hMax 10 give (10 - 2) / 2
                // + 2 = 6. With no main lines and an open shape, all bounds stay 0 and the axis is
                // 0.
                YAxis = (hMax - hMin) / 2 + hMin;
                XAxis = (vertMax - vertMin) / 2 + vertMin;
            }

            // Same main line selection and order as the bounds loop; each line is reflected
            // against the axis fixed above.
            foreach (var sl in 
                     sourceShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine)
                         .OrderBy(itm => itm.SortIndex))
            {
                // A user defined curve is flipped by negating its stepping on the mirrored axis;
                // when sub lines exist, only their stepping is negated and the main line's own
                // stepping is left as it is.
                if (sl.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                {
                    if (!sl.SubTableItemShapeLineCollection.Any())
                    {
                        // invert curve into the opposite direction
                        if (onHorizontalAxis)
                        {
                            sl.LineSteppingYInStitches *= -1;
                        }
                        else
                        {
                            sl.LineSteppingXInStitches *= -1;
                        }
                    }
                    else
                    {
                        foreach (var subSl in sl.SubTableItemShapeLineCollection)
                        {
                            // invert curve into the opposite direction
                            if (onHorizontalAxis)
                            {
                                subSl.LineSteppingYInStitches *= -1;
                            }
                            else
                            {
                                subSl.LineSteppingXInStitches *= -1;
                            }
                        }                        
                    }
                }
                // mirror point
                var pointNotMirrored = ((ITableItemRefPositionInfoBase)sl.DataItem).TargetPositionInCm.RotateShapePointAroundOrigin(-rotationAngle);
                // The reflection is p' = p - 2(p - axis) = 2·axis - p; e.g. X 8 with XAxis 6 gives
                // a distance of 2 and a new X of 4.
                var distanceFromAxis = onHorizontalAxis ? pointNotMirrored.Y - YAxis : pointNotMirrored.X - XAxis;
                if (onHorizontalAxis)
                {
                    pointNotMirrored.Y = pointNotMirrored.Y + 2 * -distanceFromAxis;
                }
                else
                {
                    pointNotMirrored.X = pointNotMirrored.X + 2 * -distanceFromAxis;
                }
                var pointmirrored = pointNotMirrored.RotateShapePointAroundOrigin(rotationAngle);
                // The target is moved, and then the absolute position is set to the same mirrored
                // point, so the two values agree for the later steps.
                sl.DataItem.SetAndMoveTargetPoint(pointmirrored, false, false);
                ((ITableItemRefPositionInfoBase)sl.DataItem).AbsolutePositionInCm = pointmirrored;

                // Only a horizontal mirror swaps JCurve and JCurveMirrored; a vertical mirror
                // keeps the curve type and relies on the moved points alone.
                if (onHorizontalAxis)
                {
                    if (sl.ShapeCurveTypeForMainLine == ShapeCurveType.JCurve)
                    {
                        sl.ShapeCurveTypeForMainLine = ShapeCurveType.JCurveMirrored;
                    }
                    else if (sl.ShapeCurveTypeForMainLine == ShapeCurveType.JCurveMirrored)
                    {
                        sl.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    }
                }
            }

            // The origin mark is reflected with the same axis and the same rotate, reflect and
            // rotate back steps as the main lines.
            if (closedShape)
            {
                // also mirror OriginShapeMark
                var osmNotMirrored = ((ITableItemRefPositionInfoBase)sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.DataItem).TargetPositionInCm.RotateShapePointAroundOrigin(-rotationAngle);
                var distanceFromAxisOsm = onHorizontalAxis ? osmNotMirrored.Y - YAxis : osmNotMirrored.X - XAxis;
                if (onHorizontalAxis)
                {
                    osmNotMirrored.Y = osmNotMirrored.Y + 2 * -distanceFromAxisOsm;
                }
                else
                {
                    osmNotMirrored.X = osmNotMirrored.X + 2 * -distanceFromAxisOsm;
                }
                var osmMirrored = osmNotMirrored.RotateShapePointAroundOrigin(rotationAngle);
                sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.DataItem.SetAndMoveTargetPoint(osmMirrored, false, false);
                ((ITableItemRefPositionInfoBase)sourceShapeElementDataViewModel.OriginShapeMarkPointViewModel.DataItem).AbsolutePositionInCm = osmMirrored;
            }

            // dimensioning
            foreach (var dim in sourceShapeElementDataViewModel.SingleShapeDataViewModel
                         .ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Where(
                             dim => dim.FabricPieceViewModel.Key.Key == sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceKey.Key))
            {
                // Dimensionings are matched to this single shape by fabric piece key.
                foreach (var cdim in dim.ConcreteDimensioningCollection)
                {
                    var firstPtOfDimensioningLine = cdim.StartGradingPointViewModel;
                    var secondPtOfDimensioningLine = cdim.EndGradingPointViewModel;

                    // The list is rebuilt for each concrete dimensioning but holds the same
                    // grading points each time; lines without a grading point are left out.
                    var refPositions = sourceShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl =>
                        sl.TableItemGradingPointViewModel != null).Select(sl => sl.TableItemGradingPointViewModel).ToList();
                    if (refPositions.Contains(firstPtOfDimensioningLine) &&
                        refPositions.Contains(secondPtOfDimensioningLine))
                    {
                        // The offset is negated only when both ends lie on this element and the
                        // orientation of the dimensioning matches the mirror axis, e.g. a
                        // horizontal mirror flips horizontal dimensionings only.
                        if (onHorizontalAxis == dim.IsHorizontal)
                        {
                            cdim.Offset = cdim.Offset * -1;
                        }
                    }
                }
            }
            // control dimensioning
            foreach (var controlDimVm in sourceShapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items.Where(cd => cd.EndGradingPointViewModel.FabricPieceKey.Key == sourceShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceKey.Key))
            {
                // Control dimensionings are matched by the fabric piece key of their end point
                // only; the start point is checked against the element below.
                var firstPtOfDimensioningLine = controlDimVm.StartGradingPointViewModel;
                var secondPtOfDimensioningLine = controlDimVm.EndGradingPointViewModel;

                var refPositions = sourceShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl =>
                        sl.TableItemGradingPointViewModel != null).Select(sl => sl.TableItemGradingPointViewModel).ToList();
                if (refPositions.Contains(firstPtOfDimensioningLine) &&
                    refPositions.Contains(secondPtOfDimensioningLine))
                {
                    // Same rule as for dimensionings: both ends on the element and the orientation
                    // matches the mirror axis.
                    if (onHorizontalAxis == controlDimVm.IsHorizontal)
                    {
                        controlDimVm.Offset = controlDimVm.Offset * -1;
                    }
                }
            }
            
            // Runs once after all points, curves, origin mark and offsets have changed, so the
            // grading update sees the finished mirror.
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(sourceShapeElementDataViewModel.SingleShapeDataViewModel,
                true, false, false);
        }

        #endregion

        #region RemoveShapeLine methods...

        /// <summary>
        /// Finds the line through its grading point key; when no line has that key, nothing
        /// happens. When checkForNewMirroringAndRestoreAttribute is set, the line that follows the
        /// removed one may take over attributes.
        /// </summary>
        internal void RemoveShapeLine(ISingleShapeDataViewModel singleShapeDataViewModel, Key16 gpKey, bool checkForNewMirroringAndRestoreAttribute)
        {
            var shapeLine =
                singleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(it =>
                    it.GradingPointKey.Key == gpKey.Key);
            if (shapeLine == null)
            {
                return;
            }

            var vm = shapeLine.ShapeElementDataViewModel;
            // The next line is looked up before RemoveLineCom, while the removed line's key is
            // still in the data table for the search.
            var shapeLineNextKey = BasicShapeLineFcts.GetNextLineCom(singleShapeDataViewModel.TableShapeLineViewModel.DataTable, vm.ShapeElementData, shapeLine.Key, true);
            BasicShapeLineFcts.RemoveLineCom(singleShapeDataViewModel.SingleShape, vm.ShapeElementData,
                                             singleShapeDataViewModel.TableShapeLineViewModel.DataTable, shapeLine.Key, true);
             
            // Key16.Empty as the next key means no following line, so there is nothing to restore.
            if (checkForNewMirroringAndRestoreAttribute && shapeLineNextKey.Key != Key16.Empty.Key)
            {
                // check If removing was part of a mirroring command on grading data point
                var connectedShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.Items.First(item => item.Key.Key == shapeLineNextKey.Key);
                // First throws if the next key is missing from the view model items, so the table
                // and its items must stay in step after the removal.
                var shapeLineOverOrigin = GetMirroredOverOriginShapeLine(connectedShapeLine);
                // restore attributes for mirror shapeline, when it becomes the shapeline mirrored over origin shapemark
                if (shapeLineOverOrigin != null)
                {
                    // first copy data to new line, because LineAttributes starts always with data from start line
                    CopyShapeLineDataToOtherShapeLine(shapeLineOverOrigin, connectedShapeLine, InternalCopyKind.CopyGeometrieAndAttributes);
                    // update attributes in grading
                    if (shapeLineOverOrigin.DataItem.IsBehaviourDefined)
                    {
                        // The geometry update runs only for a line whose behaviour is defined, and
                        // it passes LineSteppingYInStitches as the property that changed.
                        UpdateShapeLineGeometryInternal(shapeLineOverOrigin, true, TableItemShapeLineViewModelProperties.LineSteppingYInStitches);
                    }
                }
            }
        }

        #endregion
    }
}
