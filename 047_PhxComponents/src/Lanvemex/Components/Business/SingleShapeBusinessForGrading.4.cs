/*
 * Moves shape marks and shape-line end points of one shape by a linear offset during grading. It
 * also collects every grading point that must move with a starting set along one axis. The search
 * follows dimensionings, mirror, axis and position dependencies, the origin points of shape
 * elements, and groupings. Newly found points are appended to the caller's list, and the search
 * calls itself again until a pass finds nothing new. It first stores the shape view model in the
 * SingleShapeDataViewModel property, because the fixed-position lookups read it from there. A
 * helper returns the last left-half and last right-half main lines of a shape element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business.Extensions;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        /// <summary>
        /// Shifts a shape mark by adding the offsets to its current target position in centimetres,
        /// so both offsets must be in centimetres too. The result is stored as the mark's offset at
        /// the shape line and then applied to the target X and Y in two separate calls. When
        /// requested, the mirrored counterpart is updated last, after both coordinates are set.
        /// </summary>
        private void MoveShapeMarkForGrading(ITableItemShapeMarkViewModel shapeMark, double offsetLinearX, double offsetLinearY, bool processMirrorred)
        {
            if (false /* shapeMark.OriginPointAllSizes == OriginKind.KeepPosition (other version) */)
            {
                return;
            }

            // Worked example: a target of (10, 5) with offsets 0.5 and -1 gives a new position of
            // (10.5, 4).
            Phx.Components.Data.Position<double> offsetInUnit = new Phx.Components.Data.Position<double>(shapeMark.TargetPositionInCm.X + offsetLinearX, shapeMark.TargetPositionInCm.Y + offsetLinearY);

            shapeMark.DataItem.OffsetInUnitAtShapeLine = offsetInUnit;
            // The value is read back through the view model's OffsetInUnitAtShapeLine property,
            // not from the local offsetInUnit.
            shapeMark.DataItem.SetAndMoveTargetX(shapeMark.OffsetInUnitAtShapeLine.X, false, false);
            shapeMark.DataItem.SetAndMoveTargetY(shapeMark.OffsetInUnitAtShapeLine.Y, false, false);

            if (false /* shapeMark.OriginPointAllSizes == OriginKind.FreeXY (other version) */)
            {
                SetFreeShapeMarkStitchCoordinates(shapeMark.DataItem, null);
            }

            // Mirroring runs only after both target coordinates have been written.
            if (processMirrorred)
            {
                SetMirrowedXY(shapeMark);
            }
        }

        /// <summary>
        /// Works like MoveShapeMarkForGrading, but for the end point of a shape line, and stores no
        /// offset at the shape line. Example: a target of (2, 8) with offsets 0 and 1.5 moves the
        /// end point to (2, 9.5).
        /// </summary>
        private void MoveShapeLineEndPoint(ITableItemShapeLineViewModel tableItemRefShapeLine, double offsetLinearX, double offsetLinearY, bool processMirrorred)
        {
            Phx.Components.Data.Position<double> position = new Phx.Components.Data.Position<double>(tableItemRefShapeLine.TargetPositionInCm.X + offsetLinearX, tableItemRefShapeLine.TargetPositionInCm.Y + offsetLinearY);
            tableItemRefShapeLine.DataItem.SetAndMoveTargetX(position.X, false, false);
            tableItemRefShapeLine.DataItem.SetAndMoveTargetY(position.Y, false, false);
            if (processMirrorred)
            {
                SetMirrowedXY(tableItemRefShapeLine);
            }
        }

        /// <summary>
        /// Grows gradingPointsWithDependentGps in place, so the caller reads the result from its
        /// own list. Each pass scans every point in the list and queues the new related points that
        /// are not fixed on the searched axis (X when isHorizontal, otherwise Y). It then merges
        /// them and recurses with isRekursion set to true. The recursion stops once a pass queues
        /// nothing. A group passed as groupToIgnore is never expanded.
        /// </summary>
        internal void GetDependentGpsForGrading(ISingleShapeDataViewModel singeShapeVm, IList<ITableItemGradingPointViewModel> gradingPointsWithDependentGps, bool isHorizontal, IList<ITableItemGradingPointViewModel> gpsToIgnoreForDependenSearch, bool isRekursion = false, ITableItemGradingPointGroupingViewModel groupToIgnore = null)
        {
            // Both GetGradingLineCalculatorInfo and the group fixed-point checks below read this
            // property, so it must be set before the loop.
            SingleShapeDataViewModel = singeShapeVm;

            // Points found in this pass. They are merged only after the whole pass, so the current
            // scan does not see them. The list can hold duplicates, which the merge drops.
            IList<ITableItemGradingPointViewModel> newGpsForDepenSearch = new List<ITableItemGradingPointViewModel>();
            // Mirrored points whose mirror orientation matches the search. Only the outermost call
            // appends them, and only after all recursion has finished.
            IList<ITableItemGradingPointViewModel> mirrorredAxisGpsForDepenSearch = new List<ITableItemGradingPointViewModel>();
            bool gpAdded = false;
            // This one instance is handed to every recursive call, so a point excluded by a
            // grouping stays excluded in later passes.
            if (gpsToIgnoreForDependenSearch == null)
            {
                gpsToIgnoreForDependenSearch = new List<ITableItemGradingPointViewModel>();
            }

            // Iterates over a snapshot because the grouping branch removes points from the list
            // during the loop. Each pass re-examines all points, including those merged by earlier
            // passes.
            foreach (var gp in gradingPointsWithDependentGps.ToList())
            {
                // Grundsätzlich: Dimensionen müssen untern nächsten GPs untersucht werden...
                // Wenn die Grading-Punkte identisch sind, dann gibt es einen nicht relevanten Satz für Dimensioning
                // Die GPs bei Mirror sind trotzdem noch local punkte und nur bei Axis sind die anderen Punkte mit betroffen
                var dimensionings = Shaping.GradingPointBusinessInternal.GetDimensionings(gp);
                if (dimensionings.Any())
                {
                    ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gp, SingleShapeDataViewModel);
                    // If gp itself is fixed on this axis in all sizes, its dimensionings add no
                    // partners, but its other dependencies are still checked below.
                    if ((isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes == true) || (!isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionYFixedAllSizes == true))
                    {
                        // wenn Punkt gegeben, dann werden bei Dimensioning immer beide Punkte verschoben, deshalb spielt es keine Rolle,
                        // welcher sich aufgrund der verschobenen Dimensioning noch verschieben will/müsste
                        continue;
                    }

                    // Only dimensionings with the same orientation as the search count. For each
                    // concrete segment that starts or ends at gp, the opposite end becomes the
                    // candidate. A segment that does not touch gp leaves gpCheck null.
                    foreach (var dimensioningViewModel in dimensionings.Where(itm => itm.IsHorizontal == isHorizontal))
                    {
                        foreach (var concreteDimensionSegment in dimensioningViewModel.ConcreteDimensioningCollection)
                        {
                            ITableItemGradingPointViewModel gpCheck = null;
                            if (concreteDimensionSegment.StartGradingPointKey.Key == gp.Key.Key)
                            {
                                gpCheck = concreteDimensionSegment.EndGradingPointViewModel;
                            }
                            else if (concreteDimensionSegment.EndGradingPointKey.Key == gp.Key.Key)
                            {
                                gpCheck = concreteDimensionSegment.StartGradingPointViewModel;
                            }

                            // The candidate is rejected if it is already in the result, is in the
                            // ignore list, or is gp's mirror point on the vertical origin axis.
                            if (gpCheck != null && !gradingPointsWithDependentGps.Contains(gpCheck) && !gpsToIgnoreForDependenSearch.Contains(gpCheck) 
                                && Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gp) != gpCheck)
                            {
                                ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfoCheck = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpCheck, SingleShapeDataViewModel);
                                // A candidate that is fixed on the searched axis is skipped, and
                                // the loop moves to the next segment.
                                if ((isHorizontal && itemGradingLineCalculatorInfoCheck.IsAbsolutePositionXFixedAllSizes == true) || (!isHorizontal && itemGradingLineCalculatorInfoCheck.IsAbsolutePositionYFixedAllSizes == true))
                                {
                                    continue;
                                }

                                newGpsForDepenSearch.Add(gpCheck);
                                gpAdded = true;
                            }
                        }
                    }
                }

                // Mirror dependencies on the vertical origin axis are left out. For the others,
                // both the mirrored point and the axis point are needed.
                if (gp.HasMirroringDependency)
                {
                    foreach (var dependency in gp.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList())
                    {
                        if (!dependency.IsMirroredOnVerticalOriginAxis)
                        {
                            var gpMirrorred = dependency.KindMirrorGradingPointMirroredViewModel;
                            var gpAxis = dependency.KindMirrorGradingPointAxisViewModel;

                            if (gpMirrorred != null && gpAxis != null)
                            {
                                // Example: a vertical search (isHorizontal false) with an
                                // OnVerticalAxis dependency defers the mirrored point. A
                                // horizontal search with the same dependency does not.
                                if (dependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !isHorizontal || 
                                    dependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis && isHorizontal)
                                {
                                    if (!mirrorredAxisGpsForDepenSearch.Contains(gpMirrorred))
                                    {
                                        mirrorredAxisGpsForDepenSearch.Add(gpMirrorred);
                                    }
                                }

                                // bei Grading müssen immer die deckungsgleiche/sich betreffende Mirror-Punkte abhängige Punkte mitbetrachtet werden
                                FabricPieceBusinessForGrading fabricPieceBusinessBaseInternal = Shaping.FabricPieceBusinessBaseInternal;
                                // These four checks queue the mirrored point or the axis point
                                // when a dimensioning on this axis links it to gp, or links the
                                // two points to each other. One point can be queued more than once
                                // here; the merge keeps only one copy.
                                if (fabricPieceBusinessBaseInternal.IsDimensioningBetweenGps(gp, gpMirrorred, isHorizontal) && !gradingPointsWithDependentGps.Contains(gpMirrorred) && !gpsToIgnoreForDependenSearch.Contains(gpMirrorred))
                                {
                                    newGpsForDepenSearch.Add(gpMirrorred);
                                    gpAdded = true;
                                }
                                if (fabricPieceBusinessBaseInternal.IsDimensioningBetweenGps(gp, gpAxis, isHorizontal) && !gradingPointsWithDependentGps.Contains(gpAxis) && !gpsToIgnoreForDependenSearch.Contains(gpAxis))
                                {
                                    newGpsForDepenSearch.Add(gpAxis);
                                    gpAdded = true;
                                }
                                if (fabricPieceBusinessBaseInternal.IsDimensioningBetweenGps(gpMirrorred, gpAxis, isHorizontal) && !gradingPointsWithDependentGps.Contains(gpAxis) && !gpsToIgnoreForDependenSearch.Contains(gpAxis))
                                {
                                    newGpsForDepenSearch.Add(gpAxis);
                                    gpAdded = true;
                                }
                                if (fabricPieceBusinessBaseInternal.IsDimensioningBetweenGps(gpMirrorred, gpAxis, isHorizontal) && !gradingPointsWithDependentGps.Contains(gpMirrorred) && !gpsToIgnoreForDependenSearch.Contains(gpMirrorred))
                                {
                                    newGpsForDepenSearch.Add(gpMirrorred);
                                    gpAdded = true;
                                }

                                // When exactly one point of the pair is already in the result, the
                                // other one is queued, provided the lookup reports it as not fixed
                                // on this axis and it is not ignored.
                                if (gradingPointsWithDependentGps.Contains(gpMirrorred) && !gradingPointsWithDependentGps.Contains(gpAxis))
                                {
                                    ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpAxis, SingleShapeDataViewModel);
                                    if ((isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes == false) || (!isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionYFixedAllSizes == false))
                                    {
                                        if (!gpsToIgnoreForDependenSearch.Contains(gpAxis))
                                        {
                                            newGpsForDepenSearch.Add(gpAxis);
                                            gpAdded = true;
                                        }
                                    }
                                }
                                if (!gradingPointsWithDependentGps.Contains(gpMirrorred) && gradingPointsWithDependentGps.Contains(gpAxis))
                                {
                                    ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpMirrorred, SingleShapeDataViewModel);
                                    if ((isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes == false) || (!isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionYFixedAllSizes == false))
                                    {
                                        if (!gpsToIgnoreForDependenSearch.Contains(gpMirrorred))
                                        {
                                            newGpsForDepenSearch.Add(gpMirrorred);
                                            gpAdded = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The dependency orientation names the axis. A horizontal search matches
                // OnVerticalAxis, a vertical search matches OnHorizontalAxis, and OnBothAxis
                // matches both. Example: isHorizontal true with OnVerticalAxis checks both axis
                // points.
                if (gp.HasAxisDependency)
                {
                    foreach (var dependency in gp.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Axis).ToList())
                    {
                        // Orientation bezieht sich auf die Achsen!
                        // und "Horizontal" spricht die Ausrichtung der X-Achse an...

                        ITableItemGradingPointViewModel gpAxis = dependency.KindAxisGradingPoint1ViewModel;
                        ITableItemGradingPointViewModel gpAxis2 = dependency.KindAxisGradingPoint2ViewModel;

                        if (gpAxis != null && gpAxis2 != null)
                        {
                            if (dependency.Orientation  == GradingPointDependencyOrientation.OnBothAxis || 
                                isHorizontal && dependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis || 
                                !isHorizontal && dependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
                            {
                                // Each of the two axis points is tested and queued on its own, so
                                // one can be added while the other is fixed.
                                if (!gradingPointsWithDependentGps.Contains(gpAxis))
                                {
                                    ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpAxis, SingleShapeDataViewModel);
                                    if ((isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes == false) || (!isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionYFixedAllSizes == false))
                                    {
                                        if (!gpsToIgnoreForDependenSearch.Contains(gpAxis))
                                        {
                                            newGpsForDepenSearch.Add(gpAxis);
                                            gpAdded = true;
                                        }
                                    }
                                }

                                if (!gradingPointsWithDependentGps.Contains(gpAxis2))
                                {
                                    ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpAxis2, SingleShapeDataViewModel);
                                    if ((isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes == false) || (!isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionYFixedAllSizes == false))
                                    {
                                        if (!gpsToIgnoreForDependenSearch.Contains(gpAxis2))
                                        {
                                            newGpsForDepenSearch.Add(gpAxis2);
                                            gpAdded = true;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                if (gp.HasPositionDependency)
                {
                    foreach (var dependency in gp.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Position).ToList())
                    {
                        // This is the reverse of the axis rule: a dependency lying along the
                        // searched direction is skipped. Example: a horizontal search skips
                        // OnHorizontalAxis but processes OnVerticalAxis and OnBothAxis.
                        if (!isHorizontal && dependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis ||
                            isHorizontal && dependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
                        {
                            continue;
                        }

                        var gpPos = dependency.KindPositionGradingPointViewModel;
                        if (gpPos != null)
                        {
                            // Points already collected or ignored are passed over, so a position
                            // dependency cannot queue them twice.
                            if (gradingPointsWithDependentGps.Contains(gpPos) || gpsToIgnoreForDependenSearch.Contains(gpPos))
                            {
                                continue;
                            }
                            ITableItemRefPositionInfoBaseViewModel itemGradingLineCalculatorInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpPos, SingleShapeDataViewModel);
                            if ((isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionXFixedAllSizes == true) || (!isHorizontal && itemGradingLineCalculatorInfo.IsAbsolutePositionYFixedAllSizes == true))
                            {
                                continue;
                            }

                            newGpsForDepenSearch.Add(gpPos);
                            gpAdded = true;
                        }

                    }
                }
                if (false /* gp.OriginKind == OriginKind.AdaptInSizing (other version) */)
                {
                    if(Shaping.GradingPointBusinessInternal.IsOriginFromAdditionalShapeElementWithOnlyOneSide(gp))
                    {
                        foreach (var sef in gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeElementCollection)
                        {
                            if (sef.OriginShapeMarkPointViewModel.GradingPointKey.Key == gp.Key.Key)
                            {
                                foreach (var sl in sef.TableItemShapeLineCollection.Where(itm => itm.IsMainLine == true).OrderByDescending(itm => itm.SortIndex))
                                {
                                    var keyOfLastGp = sl.GradingPointKey;
                                    var gpOfTheLastPos = gp.FabricPieceViewModel.GetGradingPoints().First(gpSearch => gpSearch.Key.Key == keyOfLastGp.Key);
                                    if (gradingPointsWithDependentGps.Contains(gpOfTheLastPos))
                                    {
                                        break;
                                    }
                                    newGpsForDepenSearch.Add(gpOfTheLastPos);
                                    gpAdded = true;
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }
                // For the last grading point of a line, the search looks in the first single shape
                // of the piece for the shape element that has a line at gp. That element's origin
                // grading point is queued only if it comes from an additional shape element with
                // only one side. The scan stops at the first such element that has an origin
                // grading point. This branch checks the result list but not the ignore list.
                if (Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp) && !Shaping.GradingPointBusinessInternal.IsFromShapeElementBase(gp))
                {
                    foreach (var shapeElement in gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeElementCollection)
                    {
                        if (shapeElement.TableItemShapeLineCollection.FirstOrDefault(sl => sl.GradingPointKey.Key == gp.Key.Key) != null)
                        {
                            if (shapeElement.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel != null)
                            {
                                ITableItemGradingPointViewModel gpOrigin = shapeElement.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                                if (Shaping.GradingPointBusinessInternal.IsOriginFromAdditionalShapeElementWithOnlyOneSide(gpOrigin))
                                {
                                    if (gradingPointsWithDependentGps.Contains(shapeElement.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel))
                                    {
                                        break;
                                    }
                                    newGpsForDepenSearch.Add(shapeElement.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
                                    gpAdded = true;
                                }
                                break;
                            }
                        }
                    }
                }

                // A grouped point normally pulls its whole group along, except the group given as
                // groupToIgnore.
                if (gp.IsGrouped && gp.GetGradingPointGroupingViewModel() != groupToIgnore)
                {
                    ITableItemGradingPointGroupingViewModel tgGrouping = gp.GetGradingPointGroupingViewModel();

                    if (isHorizontal)
                    {
                        // If another member of the group is fixed on X, gp is taken out of the
                        // result and added to the ignore list, and no group members are queued for
                        // it. The merge below checks only the result list, so if gp was already
                        // queued in this pass it is added back.
                        if (tgGrouping.GradingPointCollection.FirstOrDefault(gpTmp => gpTmp != gp && gpTmp.GetRefPositionInfoBaseVm(this.SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes) != null)
                        {
                            //Punkt ist ein Fixpunkt in dieser Gruppe --> Grupping muss neuer Berechnung unterzogen werden
                            //(aktueller Gp kommt in eine Gruppe, da er doch nicht verschoben wird...)

                            gradingPointsWithDependentGps.Remove(gp);
                            gpsToIgnoreForDependenSearch.Add(gp);

                            if (newGpsForDepenSearch.Contains(gp))
                            {
                                //er hängt auch noch wo anders dran...
                                gradingPointsWithDependentGps.Remove(gp);
                            }
                            continue;
                        }
                    }
                    else
                    {
                        // Same rule as the horizontal branch, but it tests whether another member
                        // is fixed on Y.
                        if (tgGrouping.GradingPointCollection.FirstOrDefault(gpTmp => gpTmp != gp && gpTmp.GetRefPositionInfoBaseVm(this.SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes) != null)
                        {
                            gradingPointsWithDependentGps.Remove(gp);
                            gpsToIgnoreForDependenSearch.Add(gp);

                            if (newGpsForDepenSearch.Contains(gp))
                            {
                                //er hängt auch noch wo anders dran...
                                gradingPointsWithDependentGps.Remove(gp);
                            }
                            continue;
                        }
                    }

                    // Otherwise every member that is not yet collected, ignored or queued is
                    // queued, so the group moves as one.
                    foreach (var gpGr in gp.GetGradingPointGroupingViewModel().GradingPointCollection)
                    {
                        if (!gradingPointsWithDependentGps.Contains(gpGr) && !gpsToIgnoreForDependenSearch.Contains(gpGr) && !newGpsForDepenSearch.Contains(gpGr))
                        {
                            newGpsForDepenSearch.Add(gpGr);
                            gpAdded = true;
                        }
                    }
                }
            }

            // The merge skips points that are already present. The recursive call reuses the same
            // ignore list and passes isRekursion true, so the deferred mirrored points that call
            // finds are dropped.
            if (gpAdded)
            {
                foreach (var dpTmp in newGpsForDepenSearch)
                {
                    if (!gradingPointsWithDependentGps.Contains(dpTmp))
                    {
                        gradingPointsWithDependentGps.Add(dpTmp);
                    }
                }

                GetDependentGpsForGrading(SingleShapeDataViewModel,
                                                                      gradingPointsWithDependentGps,
                                                                      isHorizontal, gpsToIgnoreForDependenSearch, true, groupToIgnore);
            }

            // The deferred mirrored points are appended last and are not themselves searched for
            // further dependencies.
            if (!isRekursion)
            {
                //.. zum Schluss, da diese von der voherigen Berechnung abhängen und das sind die, 
                //die von den Achsen beinflusst werden
                foreach (var dpTmp in mirrorredAxisGpsForDepenSearch)
                {
                    if (!gradingPointsWithDependentGps.Contains(dpTmp))
                    {
                        gradingPointsWithDependentGps.Add(dpTmp);
                    }
                }
            }
        }

        private Tuple<ITableItemShapeLineViewModel, ITableItemShapeLineViewModel> GetEndShapeLines(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            ITableItemShapeLineViewModel normalShapeLine = null;
            ITableItemShapeLineViewModel mirroredShapeLine = null;

            var shapeLines = shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine == true).OrderBy(itm => itm.SortIndex);
            foreach (var shapeLine in shapeLines)
            {
                if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                {
                    normalShapeLine = shapeLine;
                }
                if (shapeLine.LineLocationForMainLine == LineLocation.RightHalf)
                {
                    mirroredShapeLine = shapeLine;
                }
            }

            return new Tuple<ITableItemShapeLineViewModel, ITableItemShapeLineViewModel>(normalShapeLine, mirroredShapeLine);
        }
    }
}
