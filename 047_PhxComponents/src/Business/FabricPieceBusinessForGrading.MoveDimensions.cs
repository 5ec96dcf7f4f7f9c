/*
 * Rewires dimensionings away from grading points that are being removed and moves knitting range
 * placement data onto mirrored points. MoveDimensions walks the removal list and, for each
 * concrete dimensioning that touches a removed point, picks new endpoints. A removed endpoint is
 * usually replaced by its mirror partner on the vertical axis, and in one horizontal case the new
 * dimensioning runs to the fabric piece's origin point. It then deletes the old concrete
 * dimensioning and, when endpoints were found, rebuilds it through AddConcreteDimensioning with
 * the saved per-size corrections. All creation and deletion goes through
 * Shaping.MeasurementBusinessInternal, and position checks go through
 * Shaping.GradingPointBusinessInternal.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Phx.Components.Business
{
    internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
    {
        #region Private Methods

        /// <summary>
        /// Each grading point in the list is processed in turn. A concrete dimensioning is either
        /// rebuilt on replacement points or only deleted. The list is also used to reject mirror
        /// partners that are themselves being removed.
        /// </summary>
        private void MoveDimensions(List<ITableItemGradingPointViewModel> gradingPointsToRemove)
        {

            // An empty removal list has nothing to rewire, so the method returns before touching
            // any fabric piece.
            if (!gradingPointsToRemove.Any())
            {
                return;
            }

            foreach (ITableItemGradingPointViewModel gradingPointViewModel in gradingPointsToRemove)
            {
                //Get Panel which contain dependenning Gradingpoints
                ITableItemFabricPieceViewModel fabricPiece = gradingPointViewModel.FabricPieceViewModel;

                // Security
                if (fabricPiece.OriginGradingPointViewModel == null)
                {
                    // This return leaves the whole method, not just the current point, so any
                    // points later in the list are not processed once a fabric piece has no origin
                    // point.
                    return;
                }
                // Only dimensionings whose FabricPieceKey matches this fabric piece are taken.
                // ToList takes a snapshot, so the removals and additions made in the loop body do
                // not change the sequence being enumerated.
                foreach (ITableItemDimensioningViewModel originalDim in gradingPointViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Where(dim => dim.FabricPieceKey.Key == fabricPiece.Key.Key).ToList())
                {
                    // Selects the concrete dimensionings that start or end at the current grading
                    // point. It also snapshots them because each one is deleted inside the loop.
                    foreach (IConcreteDimensioningViewModel item in originalDim.ConcreteDimensioningCollection.Where((cd) => cd.EndGradingPointViewModel == gradingPointViewModel || cd.StartGradingPointViewModel == gradingPointViewModel).ToList())
                    {
                        // Captures each size's correction, keyed by ShapeSizeId, before the
                        // concrete dimensioning is deleted so the values can be reapplied to the
                        // replacement. ToDictionary throws if two size entries share a
                        // ShapeSizeId.
                        Dictionary<Guid, double> sizeIdCorrectionValueDict = originalDim.SizeSpecificDimensioningCollection.ToDictionary(
                            sizeSpecificDimensioningViewModel => sizeSpecificDimensioningViewModel.ShapeSizeId,
                            sizeSpecificDimensioningViewModel => sizeSpecificDimensioningViewModel.CorrectionInCm);
                        // Starts empty; if no branch below fills StartGradingPointViewModel, the
                        // old concrete dimensioning is deleted at the end and nothing replaces it.
                        NewDimensioningParameter newDimPara = new NewDimensioningParameter();

                        // For a non-horizontal dimensioning, each endpoint is handled on its own.
                        // An endpoint that is being removed is swapped for its vertical-axis
                        // mirror, a kept endpoint stays as it is, and the factor is unchanged.
                        if (!(originalDim.IsHorizontal))
                        {
                            ITableItemGradingPointViewModel startGradingPoint = null;
                            ITableItemGradingPointViewModel endGradingPoint = null;

                            if (gradingPointsToRemove.Contains(item.StartGradingPointViewModel))
                            {
                                // Picks the first dependency that is a Mirror on the vertical axis
                                // and whose mirrored point is not itself in the removal list, so
                                // the dimensioning is never moved onto another point about to
                                // disappear.
                                var gpdvm = item.StartGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                {
                                    return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                });
                                if (gpdvm?.KindMirrorGradingPointMirroredViewModel != null)
                                {
                                    startGradingPoint = gpdvm.KindMirrorGradingPointMirroredViewModel;
                                }
                            }
                            else
                            {
                                startGradingPoint = item.StartGradingPointViewModel;
                            }
                            if (gradingPointsToRemove.Contains(item.EndGradingPointViewModel))
                            {
                                var gpdvm = item.EndGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                    {
                                        return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                    });
                                if (gpdvm?.KindMirrorGradingPointMirroredViewModel != null)
                                {
                                    endGradingPoint = gpdvm.KindMirrorGradingPointMirroredViewModel;
                                }
                            }
                            else
                            {
                                endGradingPoint = item.EndGradingPointViewModel;
                            }
                            // If either removed endpoint has no usable mirror partner, the
                            // dimensioning cannot be carried over, so it is deleted and the loop
                            // moves to the next one.
                            if (startGradingPoint == null || endGradingPoint == null)
                            {
                                Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                continue;
                            }
                            newDimPara.StartGradingPointViewModel = startGradingPoint;
                            newDimPara.EndGradingPointViewModel = endGradingPoint;
                            newDimPara.DimensioningOffsetInView = item.Offset;
                            newDimPara.DeleteExistingDimensioning = false;//dim was already removed
                            newDimPara.DimensioningFactor = item.Factor;
                            newDimPara.IsDimensioningHorizontal = originalDim.IsHorizontal;
                        }
                        else
                        {
                            // Positions in the horizontal branch are all read for the currently
                            // selected shape size, which serves as the reference size for the
                            // origin and half-side checks.
                            IShapeSizeDataViewModel refSize = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
                            // When both endpoints are being removed, both must have a usable
                            // mirror partner. If either lacks one, the concrete dimensioning is
                            // deleted without a replacement.
                            if (gradingPointsToRemove.Contains(item.StartGradingPointViewModel) && gradingPointsToRemove.Contains(item.EndGradingPointViewModel))
                            {
                                ITableItemGradingPointViewModel startGradingPoint;
                                ITableItemGradingPointViewModel endGradingPoint;

                                var gpdvm = item.StartGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                    {
                                        return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                    });
                                if (gpdvm?.KindMirrorGradingPointMirroredViewModel != null)
                                {
                                    startGradingPoint = gpdvm.KindMirrorGradingPointMirroredViewModel;
                                }
                                else
                                {
                                    Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                    continue;
                                }

                                var gpdvm2 = item.EndGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                    {
                                        return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                    });
                                if (gpdvm2?.KindMirrorGradingPointMirroredViewModel != null)
                                {
                                    endGradingPoint = gpdvm2.KindMirrorGradingPointMirroredViewModel;
                                }
                                else
                                {
                                    Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                    continue;
                                }
                                newDimPara.StartGradingPointViewModel = startGradingPoint;
                                newDimPara.EndGradingPointViewModel = endGradingPoint;
                                newDimPara.DimensioningOffsetInView = item.Offset;
                                newDimPara.DeleteExistingDimensioning = false;//dim was already removed
                                newDimPara.DimensioningFactor = item.Factor;
                                newDimPara.IsDimensioningHorizontal = originalDim.IsHorizontal;
                            }
                            else if (item.StartGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).Equals(fabricPiece.OriginGradingPointViewModel.GetRefPositionInfoBaseVm(refSize)))
                            {
                                ITableItemGradingPointViewModel endGradingPoint = null;

                                if (item.StartGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).Equals(fabricPiece.OriginGradingPointViewModel.GetRefPositionInfoBaseVm(refSize)))
                                {
                                    var gpdvm2 = item.EndGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                        {
                                            return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                        });
                                    if (gpdvm2?.KindMirrorGradingPointMirroredViewModel != null)
                                    {
                                        endGradingPoint = gpdvm2.KindMirrorGradingPointMirroredViewModel;
                                    }
                                    else
                                    {
                                        Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                        continue;
                                    }
                                }
                                newDimPara.StartGradingPointViewModel = item.StartGradingPointViewModel;
                                newDimPara.EndGradingPointViewModel = endGradingPoint;
                                newDimPara.DimensioningOffsetInView = item.Offset;
                                newDimPara.DeleteExistingDimensioning = false;//dim was already removed
                                newDimPara.DimensioningFactor = item.Factor;
                                newDimPara.IsDimensioningHorizontal = originalDim.IsHorizontal;
                            }
                            else if (item.EndGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).Equals(fabricPiece.OriginGradingPointViewModel.GetRefPositionInfoBaseVm(refSize)))
                            {
                                ITableItemGradingPointViewModel startGradingPoint = null;

                                if (item.EndGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).Equals(fabricPiece.OriginGradingPointViewModel.GetRefPositionInfoBaseVm(refSize)))
                                {
                                    var gpdvm = item.StartGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                        {
                                            return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                        });
                                    if (gpdvm?.KindMirrorGradingPointMirroredViewModel != null)
                                    {
                                        startGradingPoint = gpdvm.KindMirrorGradingPointMirroredViewModel;
                                    }
                                    else
                                    {
                                        Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                        continue;
                                    }
                                }
                                newDimPara.StartGradingPointViewModel = startGradingPoint;
                                newDimPara.EndGradingPointViewModel = item.EndGradingPointViewModel;
                                newDimPara.DimensioningOffsetInView = item.Offset;
                                newDimPara.DeleteExistingDimensioning = false;//dim was already removed
                                newDimPara.DimensioningFactor = item.Factor;
                                newDimPara.IsDimensioningHorizontal = originalDim.IsHorizontal;
                            }
                            else if (Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(item.StartGradingPointViewModel, refSize)
                                != Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(item.EndGradingPointViewModel, refSize) && IsFactorDivisible(item.Factor))
                            {
                                // The rebuild happens only if both endpoints are the same
                                // horizontal distance from the origin. For example, with the
                                // origin at x 10, a start at 4 and an end at 16 are both 6 away,
                                // so the span is symmetric. If the distances differ, the parameter
                                // stays empty and the old concrete dimensioning is only deleted.
                                if (Math.Abs(item.StartGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).AbsolutePositionXInCm - fabricPiece.OriginGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).AbsolutePositionXInCm).Equals(Math.Abs(item.EndGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).AbsolutePositionXInCm - fabricPiece.OriginGradingPointViewModel.GetRefPositionInfoBaseVm(refSize).AbsolutePositionXInCm)))
                                {
                                    ITableItemGradingPointViewModel startGradingPoint = null;
                                    ITableItemGradingPointViewModel endGradingPoint = null;

                                    // If the start is being removed, the new dimensioning runs
                                    // from the start's mirror partner to the origin point. It
                                    // covers one half of the old symmetric span.
                                    if (gradingPointsToRemove.Contains(item.StartGradingPointViewModel))
                                    {
                                        var gpdvm = item.StartGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                            {
                                                return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                            });
                                        if (gpdvm?.KindMirrorGradingPointMirroredViewModel != null)
                                        {
                                            startGradingPoint = gpdvm.KindMirrorGradingPointMirroredViewModel;
                                            endGradingPoint = fabricPiece.OriginGradingPointViewModel;
                                        }
                                        else
                                        {
                                            Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                            continue;
                                        }
                                    }
                                    // If the end is being removed, its mirror partner becomes the
                                    // new start and the origin becomes the end. When both
                                    // endpoints are in the removal list, this block runs second
                                    // and its values replace those set above.
                                    if (gradingPointsToRemove.Contains(item.EndGradingPointViewModel))
                                    {
                                        var gpdvm2 = item.EndGradingPointViewModel.GradingPointDependenciesCollection.FirstOrDefault((dp) =>
                                            {
                                                return (dp.Kind == GradingPointDependendyKind.Mirror && dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && !gradingPointsToRemove.Contains(dp.KindMirrorGradingPointMirroredViewModel));
                                            });
                                        if (gpdvm2?.KindMirrorGradingPointMirroredViewModel != null)
                                        {
                                            startGradingPoint = gpdvm2.KindMirrorGradingPointMirroredViewModel;
                                            endGradingPoint = fabricPiece.OriginGradingPointViewModel;
                                        }
                                        else
                                        {
                                            Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                                            continue;
                                        }
                                    }
                                    // If neither endpoint is in the removal list,
                                    // startGradingPoint is still null here. The check before
                                    // re-adding then skips the rebuild.
                                    newDimPara.StartGradingPointViewModel = startGradingPoint;
                                    newDimPara.EndGradingPointViewModel = endGradingPoint;
                                    newDimPara.DimensioningOffsetInView = item.Offset;
                                    newDimPara.DeleteExistingDimensioning = false;//dim was already removed
                                    // Because the new dimensioning spans only half the symmetric
                                    // distance, the factor is halved. For example, factor 2
                                    // becomes 1 and factor 1 becomes 0.5.
                                    newDimPara.DimensioningFactor = item.Factor / 2;
                                    newDimPara.IsDimensioningHorizontal = originalDim.IsHorizontal;
                                }
                            }
                        }

                        // The old concrete dimensioning is deleted on every path that reaches this
                        // line, including the cases where no replacement was chosen. Paths that
                        // skip it have already deleted it before calling continue.
                        Shaping.MeasurementBusinessInternal.RemoveConcreteDimensioningInternal(item, true, false);
                        // A replacement is created only when a branch filled in its endpoints, and
                        // a set start is the marker for that.
                        if (newDimPara.StartGradingPointViewModel != null)
                        {
                            // The replacement keeps the original's link, pointing to the
                            // measurement when the dimensioning depends on one and otherwise to
                            // the formula.
                            if (originalDim.IsDependentOnMeasurement)
                            {
                                newDimPara.TableItemMeasurementOrFormulaViewModel = originalDim.MeasurementViewModel;
                            }
                            else
                            {
                                newDimPara.TableItemMeasurementOrFormulaViewModel = originalDim.FormulaViewModel;
                            }
                            AddConcreteDimensioning(newDimPara, sizeIdCorrectionValueDict);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a dimensioning from the parameter and then writes each size's correction from
        /// correctionValues onto it. If AddDimensioning returns null, nothing is created and the
        /// corrections are dropped.
        /// </summary>
        internal void AddConcreteDimensioning(NewDimensioningParameter newDimPara, Dictionary<Guid, double> correctionValues)
        {
            // Creation is delegated to the measurement business object, which builds the per-size
            // entries that the loop below fills in.
            ITableItemDimensioningViewModel addedDim = Shaping.MeasurementBusinessInternal.AddDimensioning(newDimPara);
            if (addedDim == null)
            {
                return;
            }

            // Corrections are set per size through SetCorrectionInCm rather than copied as a
            // block, and each size is looked up by its ShapeSizeDataViewModel.
            foreach (var sizeSpecificDimensioningViewModel in addedDim.SizeSpecificDimensioningCollection)
            {
                IShapeSizeDataViewModel shapeSize = sizeSpecificDimensioningViewModel.ShapeSizeDataViewModel;

                // Every size of the new dimensioning must have an entry in correctionValues; an id
                // missing from the map makes the Dictionary indexer throw KeyNotFoundException.
                Shaping.MeasurementBusinessInternal.SetCorrectionInCm(addedDim, shapeSize, correctionValues[shapeSize.Id]);
            }
        }

        /// <summary>
        /// Returns true only when the factor is within double.Epsilon of 0.5, 2/3, 1 or 2. Because
        /// double.Epsilon is the smallest positive double, this amounts to an exact match: 1.0
        /// passes and 1.5 does not.
        /// </summary>
        internal bool IsFactorDivisible(double factor)
        {
            return Math.Abs(factor - 0.5) < double.Epsilon || Math.Abs(factor - 2.0 / 3.0) < double.Epsilon || Math.Abs(factor - 1) < double.Epsilon || Math.Abs(factor - 2) < double.Epsilon;
        }

        /// <summary>
        /// Moves the knitting range placement data in gradingpoint to the mirrored gradingpoint
        /// </summary>
        /// <param name="gradingPointViewModel"></param>
        private void MoveKnittingRangeData(ITableItemGradingPointViewModel gradingPointViewModel)
        {
            // Only points marked as mirrored on the vertical origin axis have a partner to receive
            // the data; any other point keeps its knitting range placements.
            if (!gradingPointViewModel.IsMirroredOnVerticalOriginAxis)
            {
                return;
            }
            // Data is moved separately for every single shape of the fabric piece, because each
            // size keeps its own reference position info.
            foreach (ISingleShapeDataViewModel vm in gradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                // ToList snapshots the placements because the loop body removes entries from this
                // same collection.
                foreach (IKnittingRangePlacementDataViewModel item in gradingPointViewModel.GetRefPositionInfoBaseVm(vm.ShapeSizeDataViewModel).KnittingRangePlacementCollection.ToList())
                {
                    // Each placement is added to the mirrored point's position data for the same
                    // size before it is removed below. This way it stays attached to one of the
                    // two points throughout the move.
                    Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(gradingPointViewModel).GetRefPositionInfoBaseVm(vm.ShapeSizeDataViewModel).DataItem.AddKnittingRangePlacementData(item.KnittingRangePlacementData);
                    // Removing the placement here completes the move, so the data ends up only on
                    // the mirror partner for this size.
                    gradingPointViewModel.GetRefPositionInfoBaseVm(vm.ShapeSizeDataViewModel).DataItem.RemoveKnittingRangePlacementData(item.KnittingRangePlacementData);
                }
            }
        }
        #endregion Private Methods
    }
}
