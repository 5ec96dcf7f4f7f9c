/*
 * Rebuilds grading-point relations and dimensionings on a set of points that has been paired with
 * counterpart points, and moves shape-line endpoints tied to one grading point. ResetDependencies
 * and ResetDimensions both take a dictionary whose keys are source grading points and whose values
 * are their counterparts. Constraints are read from the keys and re-created on the values through
 * the Shaping business objects and AddConcreteDimensioning. A relation is rebuilt only when the
 * points it names resolve to counterparts, either by direct lookup or through fallbacks such as an
 * equal position or the mirror partner on the vertical origin axis. Positions are read when each
 * method runs, so they reflect any moves or joins applied before; MoveElementPoints stands apart
 * and shifts shape lines of each single shape by a per-size offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Components.Business.Extensions;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Dalranix.Cps.Framework;
using Dalranix.Cps.Framework.Extensions;

namespace Phx.Components.Business
{
    internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
    {
        #region private
        /// <summary>
        /// For each single shape of the piece, moves the shape line that refers to the given
        /// grading point to that point's target position for the shape's size plus the start offset
        /// stored for that size. Shapes that have no such line are left untouched.
        /// </summary>
        private void MoveElementPoints(ITableItemFabricPieceViewModel fabricPiece, ITableItemGradingPointViewModel elementPoint, Dictionary<Guid, Point> startOffsetDictionary)
        {
            foreach (ISingleShapeDataViewModel singleShapeDataViewModel in fabricPiece.GetSingleShapeViewModels())
            {
                // Only the first line whose grading-point key matches is moved; keys are compared
                // by their inner Key value, not by reference.
                ITableItemRefShapeLine? currentShapeLine = singleShapeDataViewModel.TableShapeLineViewModel.DataTable.FirstOrDefault(sl => sl.GradingPointKey.Key == elementPoint.Key.Key);
                if (currentShapeLine != null)
                {
                    // Position info is fetched per shape size, so every size gets its own target
                    // rather than one shared position.
                    ITableItemRefPositionInfoBaseViewModel itemRefKeyInfoBaseViewModel = elementPoint.GetRefPositionInfoBaseVm(singleShapeDataViewModel.ShapeSizeDataViewModel);
                    // The offset dictionary must hold an entry for the size Id of every shape that
                    // has a matching line, or the indexer throws KeyNotFoundException. Example: a
                    // target of (10, 4) cm with an offset of (0.5, -1) gives (10.5, 3).
                    Position<double> targetPosition = new Position<double>(itemRefKeyInfoBaseViewModel.TargetPositionInCm.X + startOffsetDictionary[singleShapeDataViewModel.ShapeSizeDataViewModel.Id].X, itemRefKeyInfoBaseViewModel.TargetPositionInCm.Y + startOffsetDictionary[singleShapeDataViewModel.ShapeSizeDataViewModel.Id].Y);
                    currentShapeLine.SetAndMoveTargetPoint(targetPosition, false, false);
                }
            }
        }

        /// <summary>
        /// For every mapped point, re-creates on its counterpart the mirror and position
        /// dependencies that the source point has, resolving each partner point through the
        /// dictionary. Dependencies whose partner is not a key are dropped. isOriginMoved chooses
        /// between mirroring over the origin's counterpart and a plain MirrorTo for mirrors on the
        /// vertical origin axis.
        /// </summary>
        private void ResetDependencies(Dictionary<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> gradingPointDictionary, bool isOriginMoved)
        {
            // Keys are visited in dictionary order, and each join or mirror acts on the
            // counterparts at once, so a counterpart reached by several dependencies receives them
            // one after another.
            foreach (ITableItemGradingPointViewModel gradingPoint in gradingPointDictionary.Keys)
            {
                ITableItemFabricPieceViewModel fabricPiece = gradingPoint.FabricPieceViewModel;
                // A last grading point mirrored on the vertical origin axis is handled only by
                // joining its counterpart to the origin's counterpart, and its own dependency list
                // is not read. This needs the piece's origin point to be a key as well; otherwise
                // the point goes through the general branch below.
                if (Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gradingPoint) && gradingPoint.IsMirroredOnVerticalOriginAxis && gradingPointDictionary.ContainsKey(fabricPiece.OriginGradingPointViewModel))
                {
                    // Always Mirror last grading point of piece (after grading)
                    Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointDictionary[gradingPoint], gradingPointDictionary[fabricPiece.OriginGradingPointViewModel]);
                }
                else
                {
                    // Counterpart of the current key; every change in this branch is applied to
                    // it, while the dependencies are read from the key.
                    ITableItemGradingPointViewModel gradingPointOriginal = gradingPointDictionary[gradingPoint];
                    foreach (IGradingPointDependencyViewModel gradingPointDependency in gradingPoint.GradingPointDependenciesCollection)
                    {
                        // Kind holds a single value, so each dependency takes at most one of the
                        // Mirror and Position branches, and dependencies of any other kind are
                        // ignored.
                        if (gradingPointDependency.Kind == GradingPointDependendyKind.Mirror)
                        {
                            ITableItemGradingPointViewModel? mirroredGradingPoint = gradingPointDependency.KindMirrorGradingPointMirroredViewModel;
                            // The mirrored partner must itself be mapped, because the mirror is
                            // rebuilt between counterparts only.
                            if (mirroredGradingPoint == null || !gradingPointDictionary.ContainsKey(mirroredGradingPoint))
                            {
                                continue;
                            }

                            if (gradingPointDependency.IsMirroredOnVerticalOriginAxis)
                            {
                                // Mirrors on the origin axis need the origin's counterpart, and
                                // they are skipped when either the counterpart or the partner's
                                // counterpart is a last grading point.
                                if (gradingPointDictionary.ContainsKey(fabricPiece.OriginGradingPointViewModel) && !Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gradingPointOriginal) && !Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gradingPointDictionary[mirroredGradingPoint]))
                                {
                                    // When the origin has moved, the counterpart is mirrored over
                                    // the origin's counterpart, with the vertical flag set only
                                    // for orientation OnVerticalAxis. Otherwise MirrorTo is used,
                                    // but only for a counterpart that is neither mirrored on the
                                    // vertical origin axis itself nor a shape mark.
                                    if (isOriginMoved)
                                    {
                                        Shaping.GradingPointBusiness.MirrorGradingPointOnGradingPointAxis(
                                            gradingPointOriginal,
                                            gradingPointDictionary[mirroredGradingPoint],
                                            gradingPointDictionary[fabricPiece.OriginGradingPointViewModel],
                                            gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis);
                                    }
                                    else if (!gradingPointOriginal.IsMirroredOnVerticalOriginAxis && !Shaping.GradingPointBusinessInternal.IsShapeMark(gradingPointOriginal))
                                    {
                                        Shaping.GradingPointBusiness.MirrorTo(gradingPointOriginal, gradingPointDictionary[mirroredGradingPoint]);
                                    }
                                }
                            }
                            else
                            {
                                // A mirror about another grading point needs that axis point to be
                                // set and mapped; without it the dependency is skipped.
                                ITableItemGradingPointViewModel? mirroredGradingPointAxis = gradingPointDependency.KindMirrorGradingPointAxisViewModel;
                                if (mirroredGradingPointAxis == null || !gradingPointDictionary.ContainsKey(mirroredGradingPoint) || !gradingPointDictionary.ContainsKey(mirroredGradingPointAxis))
                                {
                                    continue;
                                }

                                // Orientation OnVerticalAxis passes true as the last argument; any
                                // other orientation passes false.
                                Shaping.GradingPointBusiness.MirrorGradingPointOnGradingPointAxis(
                                    gradingPointOriginal,
                                    gradingPointDictionary[mirroredGradingPoint],
                                    gradingPointDictionary[mirroredGradingPointAxis],
                                    gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis);
                            }
                        }

                        // A position dependency joins the counterpart to the counterpart of the
                        // point it depends on, provided that point is a key.
                        if (gradingPointDependency.Kind == GradingPointDependendyKind.Position)
                        {
                            ITableItemGradingPointViewModel? gradingPointDependentToViewModel = gradingPointDependency.KindPositionGradingPointViewModel;
                            if (gradingPointDependentToViewModel != null && gradingPointDictionary.ContainsKey(gradingPointDependentToViewModel))
                            {
                                // OnBothAxis sets both flags, so the counterpart is joined twice,
                                // first by the call that passes true and then by the two-argument
                                // call. OnHorizontalAxis or OnVerticalAxis sets only one of them.
                                bool joinOnHorizontalAxis = gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis || gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis;
                                bool joinOnVerticalAxis = gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis || gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis;
                                if (joinOnHorizontalAxis)
                                {
                                    Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointOriginal, gradingPointDictionary[gradingPointDependentToViewModel], true);
                                }

                                if (joinOnVerticalAxis)
                                {
                                    Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointOriginal, gradingPointDictionary[gradingPointDependentToViewModel]);
                                }
                            }
                        }
                    }

                    // A point mirrored on the vertical origin axis also takes over the position
                    // dependencies of its mirror partner, joined to this key's counterpart rather
                    // than to the partner's. The partner need not be a key, but each point it
                    // depends on must be.
                    if (gradingPoint.IsMirroredOnVerticalOriginAxis)
                    {
                        ITableItemGradingPointViewModel mirroredGradingPoint = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(gradingPoint);
                        // Only the partner's Position dependencies are carried over; its mirror
                        // dependencies are not.
                        IEnumerable<IGradingPointDependencyViewModel> gradingPointsDependencies = mirroredGradingPoint.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Position);
                        foreach (IGradingPointDependencyViewModel gradingPointDependency in gradingPointsDependencies)
                        {
                            ITableItemGradingPointViewModel? gradingPointDependentToViewModel = gradingPointDependency.KindPositionGradingPointViewModel;
                            if (gradingPointDependentToViewModel != null && gradingPointDictionary.ContainsKey(gradingPointDependentToViewModel))
                            {
                                bool joinOnHorizontalAxis = gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis || gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis;
                                bool joinOnVerticalAxis = gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis || gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis;
                                if (joinOnHorizontalAxis)
                                {
                                    Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointOriginal, gradingPointDictionary[gradingPointDependentToViewModel], true);
                                }

                                if (joinOnVerticalAxis)
                                {
                                    Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointOriginal, gradingPointDictionary[gradingPointDependentToViewModel]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For every mapped point, copies each dimensioning attached to the source point onto the
        /// counterparts, handling horizontal and vertical concrete dimensionings in separate
        /// passes. The size-specific corrections of the source dimensioning are handed on with
        /// every new one. Where a horizontal endpoint is a last grading point, or cannot be
        /// resolved, and the source point is mirrored on the vertical origin axis, the span is
        /// halved and anchored at the origin's counterpart.
        /// </summary>
        private void ResetDimensions(Dictionary<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> gradingPointDictionary)
        {
            foreach (ITableItemGradingPointViewModel oldGradingPoint in gradingPointDictionary.Keys)
            {
                ITableItemFabricPieceViewModel oldFabricPiece = oldGradingPoint.FabricPieceViewModel;
                // The target piece is taken from the counterpart, so it can differ from the source
                // piece.
                ITableItemFabricPieceViewModel newFabricPiece = gradingPointDictionary[oldGradingPoint].FabricPieceViewModel;
                // Every position lookup below, for source points and counterparts alike, uses the
                // shape size selected in the target piece.
                IShapeSizeDataViewModel newShapeSize = newFabricPiece.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;

                foreach (ITableItemDimensioningViewModel dimensioning in Shaping.GradingPointBusinessInternal.GetDimensionings(oldGradingPoint))
                {
                    // ToDictionary throws ArgumentException if two size-specific entries share the
                    // same ShapeSizeId.
                    Dictionary<Guid, double> sizeSpecificCorrections = dimensioning.SizeSpecificDimensioningCollection.ToDictionary(sizeSpecificDimensioningViewModel => sizeSpecificDimensioningViewModel.ShapeSizeId, sizeSpecificDimensioningViewModel => sizeSpecificDimensioningViewModel.CorrectionInCm);
                    // The filter tests the orientation of each concrete dimensioning's own table
                    // item.
                    foreach (IConcreteDimensioningViewModel cdvm in dimensioning.ConcreteDimensioningCollection.Where(di => di.TableItemDimensioningViewModel.IsHorizontal))
                    {
                        // A horizontal copy is skipped when the target piece already has a
                        // dimensioning on the same measurement or formula key with a different
                        // orientation.
                        if (!newFabricPiece.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Any(itm => itm.MeasurementOrFormulaBaseViewModel.Key.Key == dimensioning.MeasurementOrFormulaBaseViewModel.Key.Key && itm.IsHorizontal != dimensioning.IsHorizontal))
                        {
                            // Each endpoint is resolved by lookup first; a source point that is
                            // not a key falls back to the first counterpart whose absolute
                            // position equals the source point's, both read for the target shape
                            // size. It stays null when neither matches.
                            ITableItemGradingPointViewModel? startGradingPointNew = gradingPointDictionary.ContainsKey(cdvm.StartGradingPointViewModel) ? gradingPointDictionary[cdvm.StartGradingPointViewModel] : gradingPointDictionary.Values.FirstOrDefault(gp => gp.GetRefPositionInfoBaseVm(newShapeSize).AbsolutePositionInCm.Equals(cdvm.StartGradingPointViewModel.GetRefPositionInfoBaseVm(newShapeSize).AbsolutePositionInCm));
                            ITableItemGradingPointViewModel? endGradingPointNew = gradingPointDictionary.ContainsKey(cdvm.EndGradingPointViewModel) ? gradingPointDictionary[cdvm.EndGradingPointViewModel] : gradingPointDictionary.Values.FirstOrDefault(gp => gp.GetRefPositionInfoBaseVm(newShapeSize).AbsolutePositionInCm.Equals(cdvm.EndGradingPointViewModel.GetRefPositionInfoBaseVm(newShapeSize).AbsolutePositionInCm));
                            // The new dimensioning refers to the formula when the source depends
                            // on one, and to the measurement otherwise.
                            ITableItemRefMeasurementOrFormulaBaseViewModel tableItemMeasurementOrFormulaViewModel = dimensioning.IsDependentOnFormula ? dimensioning.FormulaViewModel : dimensioning.MeasurementViewModel;
                            // The halved spans built below are only created when IsFactorDivisible
                            // accepts the factor.
                            bool isDimensionFactorDivisible = IsFactorDivisible(cdvm.Factor);
                            if (startGradingPointNew != null && endGradingPointNew != null)
                            {
                                // Nothing is added when both counterpart endpoints have their X
                                // position fixed for all sizes.
                                if (!startGradingPointNew.GetRefPositionInfoBaseVm(newShapeSize).DataItem.IsAbsolutePositionXFixedAllSizes || !endGradingPointNew.GetRefPositionInfoBaseVm(newShapeSize).DataItem.IsAbsolutePositionXFixedAllSizes)
                                {
                                    // The start flag is also computed with IsLastGradingPoint, so
                                    // both flags test for a last grading point.
                                    bool newIsFirstDimensionPoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(startGradingPointNew);
                                    bool newIsLastDimensionPoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(endGradingPointNew);
                                    // With neither endpoint a last point, the dimensioning is
                                    // copied between the counterparts with the same factor, offset
                                    // and orientation.
                                    if (!newIsLastDimensionPoint && !newIsFirstDimensionPoint)
                                    {
                                        NewDimensioningParameter parameter = new NewDimensioningParameter
                                        {
                                            TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                                            StartGradingPointViewModel = startGradingPointNew,
                                            EndGradingPointViewModel = endGradingPointNew,
                                            IsDimensioningHorizontal = dimensioning.IsHorizontal,
                                            DimensioningFactor = cdvm.Factor,
                                            DimensioningOffsetInView = cdvm.Offset
                                        };
                                        AddConcreteDimensioning(parameter, sizeSpecificCorrections);
                                    }
                                    else
                                    {
                                        if (newIsFirstDimensionPoint)
                                        {
                                            // With the start a last point, a copy is made only
                                            // when the source start is mirrored on the vertical
                                            // origin axis, the factor is divisible and the origin
                                            // is mapped. The new horizontal dimensioning runs from
                                            // the counterpart of the start's mirror partner to the
                                            // origin's counterpart and covers half the factor; a
                                            // factor of 3 gives 1.5.
                                            if (cdvm.StartGradingPointViewModel.IsMirroredOnVerticalOriginAxis & isDimensionFactorDivisible && gradingPointDictionary.ContainsKey(oldFabricPiece.OriginGradingPointViewModel))
                                            {
                                                double segmentDistanceNewStartingPoint = cdvm.Factor / 2.0;
                                                ITableItemGradingPointViewModel startGradingPoint = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(cdvm.StartGradingPointViewModel);
                                                ITableItemGradingPointViewModel? startGradingPointNewMirroredOriginAxis = gradingPointDictionary.ContainsKey(startGradingPoint) ? gradingPointDictionary[startGradingPoint] : null;
                                                // An unmapped mirror partner skips this concrete
                                                // dimensioning entirely, including the end-point
                                                // case below.
                                                if (startGradingPointNewMirroredOriginAxis == null)
                                                {
                                                    continue;
                                                }

                                                NewDimensioningParameter parameter = new NewDimensioningParameter
                                                {
                                                    TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                                                    StartGradingPointViewModel = startGradingPointNewMirroredOriginAxis,
                                                    EndGradingPointViewModel = gradingPointDictionary[oldFabricPiece.OriginGradingPointViewModel],
                                                    IsDimensioningHorizontal = true,
                                                    DimensioningFactor = segmentDistanceNewStartingPoint,
                                                    DimensioningOffsetInView = cdvm.Offset
                                                };
                                                AddConcreteDimensioning(parameter, sizeSpecificCorrections);
                                                // Leaving here keeps the end-point case from adding
                                                // a second half span when both endpoints are last
                                                // points.
                                                continue;
                                            }
                                        }

                                        // With the end a last point, the same halving is applied
                                        // using the end's mirror partner: the new dimensioning
                                        // starts at that partner's counterpart and ends at the
                                        // origin's counterpart, and nothing is added when the
                                        // partner is unmapped.
                                        if (newIsLastDimensionPoint)
                                        {
                                            if (cdvm.EndGradingPointViewModel.IsMirroredOnVerticalOriginAxis & isDimensionFactorDivisible && gradingPointDictionary.ContainsKey(oldFabricPiece.OriginGradingPointViewModel))
                                            {
                                                double segmentDistanceNewStartingPoint = cdvm.Factor / 2.0;
                                                ITableItemGradingPointViewModel endGradingPoint = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(cdvm.EndGradingPointViewModel);
                                                ITableItemGradingPointViewModel? endGradingPointNewMirroredOriginAxis = gradingPointDictionary.ContainsKey(endGradingPoint) ? gradingPointDictionary[endGradingPoint] : null;
                                                if (endGradingPointNewMirroredOriginAxis != null)
                                                {
                                                    NewDimensioningParameter parameter = new NewDimensioningParameter
                                                    {
                                                        TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                                                        StartGradingPointViewModel = endGradingPointNewMirroredOriginAxis,
                                                        EndGradingPointViewModel = gradingPointDictionary[oldFabricPiece.OriginGradingPointViewModel],
                                                        IsDimensioningHorizontal = true,
                                                        DimensioningFactor = segmentDistanceNewStartingPoint,
                                                        DimensioningOffsetInView = cdvm.Offset
                                                    };

                                                    AddConcreteDimensioning(parameter, sizeSpecificCorrections);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (startGradingPointNew != null)
                            {
                                // With only the start resolved, a half span from the start's
                                // counterpart to the origin's counterpart is added; a factor of 8
                                // gives 4.
                                bool newIsFirstDimensionPoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(startGradingPointNew);
                                ITableItemGradingPointViewModel? startGradingPointNewOriginAxis = gradingPointDictionary.ContainsKey(oldFabricPiece.OriginGradingPointViewModel) ? gradingPointDictionary[oldFabricPiece.OriginGradingPointViewModel] : null;
                                // This requires a mapped origin, a start that is not a last point,
                                // a source start mirrored on the vertical origin axis, a divisible
                                // factor, and at least one of the two X positions not fixed for
                                // all sizes.
                                if (startGradingPointNewOriginAxis != null && !newIsFirstDimensionPoint && cdvm.StartGradingPointViewModel.IsMirroredOnVerticalOriginAxis && isDimensionFactorDivisible && (!startGradingPointNewOriginAxis.GetRefPositionInfoBaseVm(newShapeSize).DataItem.IsAbsolutePositionXFixedAllSizes || !startGradingPointNew.GetRefPositionInfoBaseVm(newShapeSize).DataItem.IsAbsolutePositionXFixedAllSizes))
                                {
                                    double newSegmentDistance = cdvm.Factor / 2.0;
                                    NewDimensioningParameter parameter = new NewDimensioningParameter
                                    {
                                        TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                                        StartGradingPointViewModel = startGradingPointNew,
                                        EndGradingPointViewModel = startGradingPointNewOriginAxis,
                                        IsDimensioningHorizontal = true,
                                        DimensioningFactor = newSegmentDistance,
                                        DimensioningOffsetInView = cdvm.Offset
                                    };
                                    AddConcreteDimensioning(parameter, sizeSpecificCorrections);
                                }
                            }
                            else if (endGradingPointNew != null)
                            {
                                // With only the end resolved, the same rule applies in mirror
                                // image: a half span is added from the end's counterpart to the
                                // origin's counterpart.
                                bool newIsLastDimensionPoint = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(endGradingPointNew);
                                ITableItemGradingPointViewModel? endGradingPointNewOriginAxis = gradingPointDictionary.ContainsKey(oldFabricPiece.OriginGradingPointViewModel) ? gradingPointDictionary[oldFabricPiece.OriginGradingPointViewModel] : null;
                                // Requires an end that is not a last point, a source end mirrored
                                // on the vertical origin axis, a mapped origin and a divisible
                                // factor.
                                if (!newIsLastDimensionPoint && cdvm.EndGradingPointViewModel.IsMirroredOnVerticalOriginAxis && endGradingPointNewOriginAxis != null & isDimensionFactorDivisible)
                                {
                                    if (!endGradingPointNewOriginAxis.GetRefPositionInfoBaseVm(newShapeSize).IsAbsolutePositionXFixedAllSizes || !endGradingPointNew.GetRefPositionInfoBaseVm(newShapeSize).IsAbsolutePositionXFixedAllSizes)
                                    {
                                        double newSegmentDistance = cdvm.Factor / 2.0;
                                        NewDimensioningParameter parameter = new NewDimensioningParameter
                                        {
                                            TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                                            StartGradingPointViewModel = endGradingPointNew,
                                            EndGradingPointViewModel = endGradingPointNewOriginAxis,
                                            IsDimensioningHorizontal = true,
                                            DimensioningFactor = newSegmentDistance,
                                            DimensioningOffsetInView = cdvm.Offset
                                        };
                                        AddConcreteDimensioning(parameter, sizeSpecificCorrections);
                                    }
                                }
                            }
                        }
                    }

                    // Vertical concrete dimensionings are resolved only by direct lookup or
                    // through mirror dependencies, never by position, and their factor is never
                    // halved.
                    foreach (IConcreteDimensioningViewModel cdvm in dimensioning.ConcreteDimensioningCollection.Where(di => !di.TableItemDimensioningViewModel.IsHorizontal))
                    {
                        ITableItemGradingPointViewModel? startGradingPointNew = gradingPointDictionary.ContainsKey(cdvm.StartGradingPointViewModel) ? gradingPointDictionary[cdvm.StartGradingPointViewModel] : null;
                        ITableItemGradingPointViewModel? endGradingPointNew = gradingPointDictionary.ContainsKey(cdvm.EndGradingPointViewModel) ? gradingPointDictionary[cdvm.EndGradingPointViewModel] : null;
                        ITableItemRefMeasurementOrFormulaBaseViewModel tableItemMeasurementOrFormulaViewModel = dimensioning.IsDependentOnFormula ? dimensioning.FormulaViewModel : dimensioning.MeasurementViewModel;
                        // An unmapped start is looked up through the source start's Mirror
                        // dependencies. A mirror on the origin axis whose partner is mapped wins
                        // and ends the search. A mirror oriented OnVerticalAxis whose mirrored
                        // point is mapped is taken, but the search goes on, so a later match
                        // replaces it.
                        if (startGradingPointNew == null)
                        {
                            foreach (IGradingPointDependencyViewModel gradingPointDependency in cdvm.StartGradingPointViewModel.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror))
                            {
                                if (gradingPointDependency.IsMirroredOnVerticalOriginAxis && gradingPointDictionary.ContainsKey(Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(cdvm.StartGradingPointViewModel)))
                                {
                                    startGradingPointNew = gradingPointDictionary[Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(cdvm.StartGradingPointViewModel)];
                                    break;
                                }
                                else if (gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && gradingPointDictionary.ContainsKey(gradingPointDependency.KindMirrorGradingPointMirroredViewModel))
                                {
                                    startGradingPointNew = gradingPointDictionary[gradingPointDependency.KindMirrorGradingPointMirroredViewModel];
                                }
                            }
                        }

                        // The end is only resolved, with the same fallback, once a start has been
                        // found.
                        if (startGradingPointNew != null)
                        {
                            if (endGradingPointNew == null)
                            {
                                foreach (IGradingPointDependencyViewModel gradingPointDependency in cdvm.EndGradingPointViewModel.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror))
                                {
                                    if (gradingPointDependency.IsMirroredOnVerticalOriginAxis && gradingPointDictionary.ContainsKey(Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(cdvm.EndGradingPointViewModel)))
                                    {
                                        endGradingPointNew = gradingPointDictionary[Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(cdvm.EndGradingPointViewModel)];
                                        break;
                                    }
                                    else if (gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && gradingPointDictionary.ContainsKey(gradingPointDependency.KindMirrorGradingPointMirroredViewModel))
                                    {
                                        endGradingPointNew = gradingPointDictionary[gradingPointDependency.KindMirrorGradingPointMirroredViewModel];
                                    }
                                }
                            }

                            if (endGradingPointNew != null)
                            {
                                // The vertical copy is added only when at least one endpoint's Y
                                // position is not fixed for all sizes; it keeps the source factor
                                // and offset.
                                if (!startGradingPointNew.GetRefPositionInfoBaseVm(newShapeSize).IsAbsolutePositionYFixedAllSizes || !endGradingPointNew.GetRefPositionInfoBaseVm(newShapeSize).IsAbsolutePositionYFixedAllSizes)
                                {
                                    NewDimensioningParameter parameter = new NewDimensioningParameter
                                    {
                                        TableItemMeasurementOrFormulaViewModel = tableItemMeasurementOrFormulaViewModel,
                                        StartGradingPointViewModel = startGradingPointNew,
                                        EndGradingPointViewModel = endGradingPointNew,
                                        IsDimensioningHorizontal = false,
                                        DimensioningFactor = cdvm.Factor,
                                        DimensioningOffsetInView = cdvm.Offset
                                    };
                                    // The source dimensioning's size-specific corrections are
                                    // passed with the new vertical dimensioning as well.
                                    AddConcreteDimensioning(parameter, sizeSpecificCorrections);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
