/*
 * Recomputes a line shape after grading points move, and splits knitting-range placements into row
 * areas for grading. MoveLineEndPoints first reduces the moved points to one per vertical-axis
 * mirror pair. For each shape element it then sets target end positions for the main lines and
 * walks each line location as a chain from the element origin, resizing lines so that unmoved
 * points keep their old place. Line resizing goes through MoveShapeLinePoint, which updates the
 * line's size or stepping and then its geometry. The knitting-range methods read the shared
 * SingleShapeDataViewModel, which the public entry point assigns before delegating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.SingleShapeBusiness
{
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        /// <summary>
        /// Move grading points and shape-line points if their other points haven't moved.
        /// </summary>
        /// <param name="gradingPoints">Moved grading points which need to recalculate their edges. (Normally have different coordinate with before)</param>
        /// <param name="deltaInStitchesX">the length of the move on the X-axis </param>
        /// <param name="deltaInStitchesY">the length of the move on the Y-axis</param>
        private void MoveLineEndPoints(List<ITableItemGradingPointViewModel> gradingPoints, int deltaInStitchesX, int deltaInStitchesY)
        {
            // Holds the moved points that are kept, at most one of each vertical-axis mirror pair;
            // it is compared by reference against each line's grading point below.
            List<ITableItemGradingPointViewModel> movedGpsOnAxis = [];
            foreach (var gradingPoint in gradingPoints)
            {
                if (gradingPoint == null)
                {
                    continue;
                }

                // Only points whose reference position is a shape line matter here; other kinds
                // are left out of the line recalculation.
                if (!gradingPoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsShapeLine)
                {
                    continue;
                }
                // First throws when a point is flagged as mirrored on the vertical origin axis but
                // none of its dependencies carries that flag.
                var mirroredGpOnKnittivAxis = gradingPoint.IsMirroredOnVerticalOriginAxis ? gradingPoint.GradingPointDependenciesCollection.First(dep => dep.IsMirroredOnVerticalOriginAxis).KindMirrorGradingPointMirroredViewModel : null;
                // If the mirror partner was already kept, this point is skipped. The partner's
                // lines move through the mirrored branch below with X negated, so adding both
                // would move lines twice. Example: pair A/B both moved; A is kept, and B is
                // dropped because its mirror A is already in the list.
                if (mirroredGpOnKnittivAxis != null && movedGpsOnAxis.Contains(mirroredGpOnKnittivAxis))
                {
                    continue;
                }

                movedGpsOnAxis.Add(gradingPoint);
            }

            // Each shape element is handled on its own; the target positions below are rebuilt for
            // every element.
            foreach (var shapeElement in SingleShapeDataViewModel.ShapeElementCollection)
            {
                // Target absolute end position for each main line, keyed by the line's Key.
                // Dictionary.Add throws if two main lines of one element share a key.
                Dictionary<Key16, Position<int>> newpositions = [];

                // Pass one runs over main lines in SortIndex order and records where each line's
                // end point should end up.
                foreach (var shapeLine in shapeElement.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex))
                {
                    if (false /* shapeElement.GeometryMirrorType == MirrorKind.OnYAxisOnShapeElement (other version) */ && shapeLine.LineLocationForMainLine == LineLocation.RightHalf)
                    {
                        break;
                    }
                    if (shapeLine.IsCompletionLine)
                    {
                        continue;
                    }

                    // The line's own grading point moved, so its end takes the full delta.
                    if (movedGpsOnAxis.Contains(shapeLine.TableItemGradingPointViewModel))
                    {
                        newpositions.Add(shapeLine.Key, new Position<int>(shapeLine.AbsolutePositionXInStitches + deltaInStitchesX, shapeLine.AbsolutePositionYInStitches + deltaInStitchesY));
                    }
                    else if (shapeLine.ShapeLineMirroredViewModel != null && movedGpsOnAxis.Contains(shapeLine.ShapeLineMirroredViewModel.TableItemGradingPointViewModel))
                    {
                        // Only the mirrored partner's point moved, so X goes the opposite way,
                        // mirrored across the vertical axis, while Y follows the delta unchanged.
                        // Example: delta (+2, +1) on the partner puts this end at (x-2, y+1).
                        newpositions.Add(shapeLine.Key, new Position<int>(shapeLine.AbsolutePositionXInStitches - deltaInStitchesX, shapeLine.AbsolutePositionYInStitches + deltaInStitchesY));
                    }
                    else
                    {
                        // Unmoved ends keep their current position as the target. This lets later
                        // lines in the chain absorb a neighbour's move and leave their own end
                        // point where it was.
                        newpositions.Add(shapeLine.Key, shapeLine.AbsolutePositionInStitches);
                    }
                }

                // Pass two treats each line location as its own chain of main lines, each starting
                // again from the element origin.
                foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
                {
                    // The chain starts at the origin mark point, shifted by the full delta when
                    // its grading point is in the original list, not the filtered one, and at its
                    // current position otherwise.
                    Position<int> anchorPoint = gradingPoints.Contains(shapeElement.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel) ?
                        new Position<int>(shapeElement.OriginShapeMarkPointViewModel.AbsolutePositionXInStitches + deltaInStitchesX, shapeElement.OriginShapeMarkPointViewModel.AbsolutePositionYInStitches + deltaInStitchesY)
                        : shapeElement.OriginShapeMarkPointViewModel.AbsolutePositionInStitches;
                    // Lines are chained in SortIndex order, so each line's end becomes the next
                    // line's start.
                    foreach (var shapeLine in shapeElement.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation).OrderBy(sl => sl.SortIndex))
                    {
                        if (false /* shapeElement.GeometryMirrorType == MirrorKind.OnYAxisOnShapeElement (other version) */ && lineLocation == LineLocation.RightHalf)
                        {
                            break;
                        }

                        if (shapeLine.IsCompletionLine)
                        {
                            continue;
                        }

                        // Lines without a target, such as completion lines skipped in pass one,
                        // are left out and do not advance the anchor.
                        if (!newpositions.ContainsKey(shapeLine.Key))
                        {
                            continue;
                        }

                        var oldAbsolutePosition = newpositions[shapeLine.Key];

                        // Computes where this line's end falls now, from the chain anchor plus the
                        // line's size. The helper turns the knit-relative X size into an absolute
                        // X based on IsIncreasing and the line location; Y is a plain sum.
                        int x = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(anchorPoint.X, shapeLine.LineSizeXInStitches,
                            shapeElement.IsIncreasing, lineLocation);
                        int y = anchorPoint.Y + shapeLine.LineSizeYInStitches;

                        // User-defined curves are never resized here; the chain just continues
                        // from their computed end.
                        if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                        {
                            anchorPoint = new Position<int>(x, y);
                            continue;
                        }

                        // The gap between target and computed end is how much the line must grow
                        // or shrink. Example: anchor Y 0, size Y 5, target Y 8 gives deltaY 3; a
                        // following unmoved line then comes out 3 too high and gets -3.
                        int deltaX = oldAbsolutePosition.X - x;
                        int deltaY = oldAbsolutePosition.Y - y;
                        if (deltaX != 0 || deltaY != 0)
                        {
                            // The position before resizing is kept so the actual move can be
                            // measured after the geometry update.
                            var oldPosition = shapeLine.AbsolutePositionInStitches;
                            // This changes the line's size or stepping, and its geometry is
                            // updated through the shape-line business.
                            MoveShapeLinePoint(shapeLine, deltaX, deltaY);
                            var endPointOfLatestMainLine = new Position<int>(HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(anchorPoint.X, shapeLine.LineSizeXInStitches,
                                shapeElement.IsIncreasing, lineLocation), anchorPoint.Y + shapeLine.LineSizeYInStitches);
                            // After the update the end is recomputed from the new size. The deltas
                            // now hold how far the point really moved, which can differ from the
                            // request when stepping lines recompute their sizes.
                            deltaX = endPointOfLatestMainLine.X - oldPosition.X;
                            deltaY = endPointOfLatestMainLine.Y - oldPosition.Y;
                            anchorPoint = endPointOfLatestMainLine;

                            // The element anchor stores offsets tied to specific grading points.
                            // When this line's point, or its mirror partner, is that anchor point,
                            // the offset follows the real move so the element stays attached.
                            if (deltaX != 0)
                            {
                                if (shapeElement.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key == shapeLine.GradingPointKey.Key)
                                {
                                    shapeElement.ShapeElementAnchorViewModel.HorizontalOffsetInStitches += deltaX;
                                }

                                // For the mirrored partner the horizontal offset moves the
                                // opposite way, matching the X negation used for mirrored targets.
                                if (shapeLine.ShapeLineMirroredViewModel != null && shapeElement.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key == shapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                                {
                                    shapeElement.ShapeElementAnchorViewModel.HorizontalOffsetInStitches -= deltaX;
                                }
                            }

                            // The vertical axis is not mirrored, so the offset follows deltaY for
                            // both the line's own point and its mirror partner.
                            if (deltaY != 0)
                            {
                                if (shapeElement.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key == shapeLine.GradingPointKey.Key)
                                {
                                    shapeElement.ShapeElementAnchorViewModel.VerticalOffsetInStitches += deltaY;
                                }

                                if (shapeLine.ShapeLineMirroredViewModel != null && shapeElement.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key == shapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                                {
                                    shapeElement.ShapeElementAnchorViewModel.VerticalOffsetInStitches += deltaY;
                                }
                            }
                        }
                        else
                        {
                            // No change is needed: the computed end already equals the target, so
                            // the chain continues from it.
                            anchorPoint = oldAbsolutePosition;
                        }
                    }
                }
            }
        }

        private void MoveShapeElementAnchor(IEnumerable<ITableItemGradingPointViewModel> gradingPoints, int deltaInStitchesX, int deltaInStitchesY)
        {
            var gpsOnAxises = gradingPoints.Where(gp => false /* gp.OriginKind == OriginKind.CenterOriginGradingPoint (other version) */).ToList();
            if (!gpsOnAxises.Any())
            {
                return;
            }

            foreach (var gradingPoint in gpsOnAxises)
            {
                var shapeElement = SingleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(se => se.OriginShapeMarkPointViewModel.GradingPointKey.Key == gradingPoint.Key.Key && true /* se.ShapeElementType != ShapeElementType.ShapeMarkPoint (other version) */);
                if (shapeElement == null)
                {
                    continue;
                }

                // Horizontal and vertical offsets are adjusted independently: each moves only when
                // its axis of the anchor is tied to this grading point and the delta on that axis
                // is non-zero.
                if (deltaInStitchesX != 0 && shapeElement.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key == gradingPoint.Key.Key)
                {
                    shapeElement.ShapeElementAnchorViewModel.HorizontalOffsetInStitches += deltaInStitchesX;
                }
                if (deltaInStitchesY != 0 && shapeElement.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key == gradingPoint.Key.Key)
                {
                    shapeElement.ShapeElementAnchorViewModel.VerticalOffsetInStitches += deltaInStitchesY;
                }
            }
        }

        private void MoveShapeLinePoint(ITableItemShapeLineViewModel modifiedShapeLine, int deltaInStitchesX, int deltaInStitchesY)
        {
            if (modifiedShapeLine == null)
            {
                return;
            }

            // X runs in knit direction, so it is flipped for decreasing elements. Example: deltaX
            // 2 on a decreasing element gives t = -2.
            int t = deltaInStitchesX;
            if (!modifiedShapeLine.ShapeElementDataViewModel.IsIncreasing)
            {
                t *= -1;
            }

            // On the left half a positive X move shortens the line's X extent, so t is subtracted;
            // on every other location it is added. Example: increasing element, left half, deltaX
            // 2 gives size X minus 2.
            if (modifiedShapeLine.LineLocationForMainLine.Equals(LineLocation.LeftHalf))
            {
                if (modifiedShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                {
                    modifiedShapeLine.LineSteppingXInStitches -= t;
                }
                else
                {
                    modifiedShapeLine.LineSizeXInStitches -= t;
                }
            }
            else
            {
                if (modifiedShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                {
                    modifiedShapeLine.LineSteppingXInStitches += t;
                }
                else
                {
                    modifiedShapeLine.LineSizeXInStitches += t;
                }
            }

            // Preset-stepping lines are edited through their stepping values; all other curve
            // types change their size directly.
            if (modifiedShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
            {
                modifiedShapeLine.LineSteppingYInStitches += deltaInStitchesY;
            }
            else
            {
                modifiedShapeLine.LineSizeYInStitches += deltaInStitchesY;
            }

            // The geometry is rebuilt from whichever values were edited, step values for preset
            // stepping and stitch values otherwise.
            if (modifiedShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
            {
                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(modifiedShapeLine, CoordinateType.Step);
            }
            else
            {
                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(modifiedShapeLine, CoordinateType.Stitch);
            }
        }

        /// <summary>
        /// Builds the row areas covered by one knitting-range placement. It returns null when the
        /// placement has no range key, or when it has no sub ranges and a height of zero or less.
        /// </summary>
        private KnittingRangeArea GetKnittingRangeAreaForPlacementDataForLineShape(IKnittingRangePlacementDataViewModel knittingRangePlacementData)
        {
            var tableitemPositionInfo = knittingRangePlacementData.TableItemPositionInfoBaseViewModel;
            var knittingRangeTypeTableitem = knittingRangePlacementData.KnittingRangeViewModel;
            var knittingRangeArea = new KnittingRangeArea(knittingRangeTypeTableitem, knittingRangePlacementData);

            var gradingCalculationKnittingRangesList = new List<GradingCalculationKnittingRanges>();

            // A placement whose range key equals Key16.Empty has no range, so no area is produced
            // even though the area object was already built.
            if (knittingRangePlacementData.KnittingRangeTableItemKey.Key == Key16.Empty.Key)
            {
                return null;
            }
            int firstKnittingRow;
            int lastKnittingRow;

            // Outside placements start one row above the reference point plus offset and grow
            // upward. Example: reference Y 100, offset 4, height 10 gives rows 105 to 114.
            if (!knittingRangePlacementData.IsInside)
            {
                firstKnittingRow = tableitemPositionInfo.DataItem.AbsolutePositionInStitches.Y + knittingRangePlacementData.OffsetStitchesToReferencePoint + 1;
                lastKnittingRow = firstKnittingRow + knittingRangePlacementData.KnittingHeight.HeightInStitches - 1;
            }
            else
            {
                // Inside placements end at reference plus offset and grow downward. Example:
                // reference Y 100, offset 4, height 10 gives rows 95 to 104.
                lastKnittingRow = tableitemPositionInfo.DataItem.AbsolutePositionInStitches.Y + knittingRangePlacementData.OffsetStitchesToReferencePoint;
                firstKnittingRow = lastKnittingRow - knittingRangePlacementData.KnittingHeight.HeightInStitches + 1;
            }

            // Without sub ranges, the whole height becomes a single area.
            if (!knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Any())
            {
                // The range's own stitch density is used when set; otherwise the fabric piece's
                // pattern density applies.
                var stitchDensityViewModel = knittingRangePlacementData.KnittingRangeViewModel.StitchDensityViewModel ?? tableitemPositionInfo.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;

                if (knittingRangePlacementData.KnittingHeight.HeightInStitches <= 0)
                {
                    return null;
                }

                var wholeArea = new GradingCalculationKnittingRanges(firstKnittingRow, lastKnittingRow, stitchDensityViewModel, knittingRangePlacementData.ZIndex, knittingRangePlacementData)
                {
                    HeightInStitches = knittingRangePlacementData.KnittingHeight.HeightInStitches,
                    IsRoundedOnTours = knittingRangeTypeTableitem.IsRoundedOnTours,
                    GroupGuid = knittingRangePlacementData.Id,
                    KnittingRangeType = knittingRangePlacementData.KnittingRangeViewModel

                };
                gradingCalculationKnittingRangesList.Add(wholeArea);
                // Each area is paired with the knitting range type it belongs to, here the
                // placement's own range.
                knittingRangeArea.Areas.Add(new KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges>(knittingRangeTypeTableitem, wholeArea));

                return knittingRangeArea;
            }
            else
            {
                // Sub ranges are laid out one after another and repeated in cycles until the
                // placement height is filled; the final area is cut to fit.
                int subAreaIndex = 0;
                var isInside = knittingRangePlacementData.IsInside;
                int filledHeight = 0;
                var knittingRangeTypeTable = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
                // Filling starts at the reference-side edge: the top row for inside placements,
                // the bottom row for outside ones.
                var currentKnittingRow = isInside ? lastKnittingRow : firstKnittingRow;
                while (filledHeight < knittingRangePlacementData.KnittingHeight.HeightInStitches)
                {
                    for (var index = 0; index < knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Count(); ++index)
                    {
                        // Inside placements walk the sub ranges in reverse order, so from the top
                        // down the pattern reads as the mirror of the outside case.
                        int subRangeIndex = isInside ? knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Count() - index - 1 : index;
                        var stitchTypeKey = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.ElementAt(subRangeIndex).Key;
                        // The height is looked up by key again, so when a key appears twice, every
                        // occurrence uses the first entry's height.
                        var subKnittingRangetypeHeight = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.First(p => p.Key.Key == stitchTypeKey.Key);
                        var itemKnittingRangeViewModel = knittingRangeTypeTable.Items.FirstOrDefault(itm => itm.Key.Equals(subKnittingRangetypeHeight.Key));
                        // Each sub range key must exist in the knitting-range table; otherwise
                        // this throws.
                        if (itemKnittingRangeViewModel == null)
                        {
                            throw new Exception("knittingRangeTableItem is null");
                        }

                        // Same fallback as the single-area case, taking the pattern density from
                        // the shared view model's fabric piece.
                        var stitchDensityViewModel = itemKnittingRangeViewModel.StitchDensityViewModel ?? SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
                        ++subAreaIndex;

                        // The last sub area is clipped to the remaining height. Example: height 10
                        // with sub heights 4 and 3 fills 4 and 3, then 4 is cut to 3.
                        var heightInStitchesOfSubarea =
                            ((filledHeight + subKnittingRangetypeHeight.HeightInStitches) > knittingRangePlacementData.KnittingHeight.HeightInStitches)
                            ? knittingRangePlacementData.KnittingHeight.HeightInStitches - filledHeight
                            : subKnittingRangetypeHeight.HeightInStitches;

                        if (isInside)
                        {
                            var subArea = new GradingCalculationKnittingRanges(currentKnittingRow - heightInStitchesOfSubarea + 1, currentKnittingRow, stitchDensityViewModel, knittingRangePlacementData.ZIndex, knittingRangePlacementData)
                            {
                                HeightInStitches = heightInStitchesOfSubarea,
                                IsRoundedOnTours = itemKnittingRangeViewModel.IsRoundedOnTours,
                                IndexofSubArea = subAreaIndex,
                                GroupGuid = knittingRangePlacementData.Id,
                                KnittingRangeType = itemKnittingRangeViewModel
                            };
                            gradingCalculationKnittingRangesList.Add(subArea);
                            // Moving down by the unclipped height is harmless, because a clipped
                            // area is always the last one.
                            currentKnittingRow -= subKnittingRangetypeHeight.HeightInStitches;
                        }
                        else
                        {
                            var subArea = new GradingCalculationKnittingRanges(currentKnittingRow, currentKnittingRow + heightInStitchesOfSubarea - 1, stitchDensityViewModel, knittingRangePlacementData.ZIndex, knittingRangePlacementData)
                            {
                                HeightInStitches = heightInStitchesOfSubarea,
                                IsRoundedOnTours = itemKnittingRangeViewModel.IsRoundedOnTours,
                                IndexofSubArea = subAreaIndex,
                                GroupGuid = knittingRangePlacementData.Id,
                                KnittingRangeType = itemKnittingRangeViewModel
                            };
                            gradingCalculationKnittingRangesList.Add(subArea);
                            // Outside example with start 105 and sub heights 4, 3, 4→3: areas
                            // 105–108, 109–111, 112–114.
                            currentKnittingRow += heightInStitchesOfSubarea;
                        }
                        // The unclipped height is added, so filledHeight can pass the target; the
                        // check below ends both loops in that case.
                        filledHeight += subKnittingRangetypeHeight.HeightInStitches;
                        if (filledHeight >= knittingRangePlacementData.KnittingHeight.HeightInStitches)
                        {
                            break;
                        }
                    }
                }

                // Inside areas are built top-down, so all areas are sorted by their first row to
                // give ascending order either way.
                var areas = gradingCalculationKnittingRangesList.OrderBy(item => item.FirstSpecificRow).ToList();
                foreach (var area in areas)
                {
                    knittingRangeArea.Areas.Add(new KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges>(area.KnittingRangeType, area));
                }
            }

            return knittingRangeArea;
        }

        /// <summary>
        /// Get a list of knittingRanges in areas for the shape line.
        /// </summary>
        internal IList<GradingCalculationKnittingRanges> GetKnittingRangesForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            // Sets the shared view model that the helper methods in this class read before the
            // calculation runs.
            SingleShapeDataViewModel = singleShapeDataViewModel;

            return GetKnittingRangesForLineShape(false, false);
        }
    }
}
