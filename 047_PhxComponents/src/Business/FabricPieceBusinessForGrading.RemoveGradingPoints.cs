/*
 * Removes one half of a fabric piece's grading geometry for the selected shape size, splitting at
 * the absolute x of the base element's origin mark point. The loop deletes non-base shape elements
 * that lie wholly on the removed side and, for elements spanning both halves, adds the affected
 * main-line grading points to the caller's list. That list then drives knitting range and
 * dimension moves, the choice of a new vertical reference point, an optional middle line, the
 * rewiring of position and mirror dependencies, and the final removal of the points. Shape
 * calculation and rasterizing are suppressed throughout, and the previous setting is put back as
 * the last step.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business
{
    internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, Phx.Components.Business.Grading.IFabricPieceBusinessForGrading
    {
        #region Private Methods

        /// <summary>
        /// The method appends to gradingPointsToRemove rather than replacing it, so any points the
        /// caller already placed there are also handled. Passing combineFabricPiece as true skips
        /// the middle line insertion.
        /// </summary>
        private void RemoveGradingPoints(
            ITableItemFabricPieceViewModel fabricPiece,
            bool removeLeftSide,
            List<ITableItemGradingPointViewModel> gradingPointsToRemove,
            bool combineFabricPiece = false)
        {
            // The caller's ignore state is saved so it can be restored at the end, which keeps an
            // outer suppression in place instead of switching updates back on.
            Ignore ignoreState = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            IShapeSizeDataViewModel currentShapeSizeVm = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
            ISingleShapeDataViewModel currentShapeVm = fabricPiece.GetSingleShapeViewModel(currentShapeSizeVm);

            // The index loop walks this copy rather than the live collection that
            // RemoveShapeElement works on.
            List<IShapeElementDataViewModel> shapeElementList = currentShapeVm.ShapeElementCollection.ToList();

            for (int j = 0; j < shapeElementList.Count; j++)
            {
                IShapeElementDataViewModel shapeElementVm = shapeElementList[j];
                // The base element is never removed or trimmed; its origin mark supplies the split
                // position for every comparison below.
                if (shapeElementVm.ShapeElementType != ShapeElementType.Base)
                {

                    // Only elements with main lines in both the left and the right half are
                    // trimmed point by point; all others fall through to the summed-offset test
                    // further down.
                    if (shapeElementVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                    {
                        if (shapeElementVm.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf))
                        {
                            double referencePoint = currentShapeVm.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm;

                            // Both whole-element tests are inclusive, so a main line exactly on
                            // the split counts as the removed side. With reference 10 and main
                            // lines at 8 and 10, removing the left side drops the element
                            // entirely.
                            if (removeLeftSide == true)
                            {
                                // left side remove from complete right side
                                if (shapeElementVm.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).All(sl => sl.AbsolutePositionXInCm <= referencePoint) == true)
                                {
                                    RemoveShapeElement(shapeElementVm);
                                    continue;
                                }
                            }
                            else  // !removeLeftSide -> right side remove from complete left side
                            {
                                if (shapeElementVm.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).All(sl => sl.AbsolutePositionXInCm >= referencePoint) == true)
                                {
                                    RemoveShapeElement(shapeElementVm);
                                    continue;
                                }
                            }

                            IShapeElementData shapeElement = shapeElementVm.ShapeElementData;
                            ITableRefShapeLine dataTableRefShapeLine = currentShapeVm.TableShapeLineViewModel.DataTable;
                            // The last line of each half is excluded in both branches below, so
                            // the end point of each half is kept even when it lies on the removed
                            // side.
                            ITableItemRefShapeLine lastLeftLine = BasicShapeLineFcts.GetLastLineCom(shapeElement, dataTableRefShapeLine, LineLocation.LeftHalf /* includeCloseLine: true - other version */);
                            ITableItemRefShapeLine lastRightLine = BasicShapeLineFcts.GetLastLineCom(shapeElement, dataTableRefShapeLine, LineLocation.RightHalf /* includeCloseLine: true - other version */);

                            if (removeLeftSide == true)
                            {
                                // The comparison is strict here, so a main line exactly at the
                                // reference x is kept. For example, with reference 10 and main
                                // lines at 4, 10 and 16, removing the left side collects only the
                                // point at 4, and not even that one if it belongs to a last line.
                                gradingPointsToRemove.AddRange(shapeElementVm.TableItemShapeLineCollection.Where(sl => sl.IsMainLine == true && sl.AbsolutePositionXInCm < referencePoint &&
                                sl.Key.Key != lastLeftLine.Key.Key && sl.Key.Key != lastRightLine.Key.Key).Select(sl => sl.TableItemGradingPointViewModel));
                            }
                            else
                            {
                                gradingPointsToRemove.AddRange(shapeElementVm.TableItemShapeLineCollection.Where(sl => sl.IsMainLine == true && sl.AbsolutePositionXInCm > referencePoint &&
                                sl.Key.Key != lastRightLine.Key.Key && sl.Key.Key != lastLeftLine.Key.Key).Select(sl => sl.TableItemGradingPointViewModel));
                            }

                            // Trimmed elements skip the summed-offset test, which would otherwise
                            // remove them whole.
                            continue;
                        }
                    }

                    // The origin x is added to the x offsets of the element's non-sub-item lines,
                    // and the total decides the side. With origin 10 and offsets -3 and -2 the
                    // total is 5, so the element goes when the left side is removed. With offsets
                    // 3 and -1 the total is 12, so it goes when the right side is removed. A total
                    // exactly at the origin counts as left.
                    double absoluteX = currentShapeVm.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm;

                    foreach (ITableItemRefShapeLine shapeLine in shapeElementVm.ShapeLinesRef.Where(sl => sl.IsSubItem == false))
                        absoluteX += shapeLine.AbsolutePositionInCm.X;

                    if ((absoluteX <= currentShapeVm.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm) == removeLeftSide)
                    {
                        RemoveShapeElement(shapeElementVm);
                    }


                }
            }

           
            // Knitting range data and dimensions are processed while every collected point still
            // exists, because the points are only removed in the final loop.
            foreach (var gradingPoint in gradingPointsToRemove)
            {
                MoveKnittingRangeData(gradingPoint);
            }

            MoveDimensions(gradingPointsToRemove);

            ITableItemGradingPointViewModel verticalReference = fabricPiece.VerticalReferenceGradingPointViewModel;
            if (verticalReference != null)
            {
                // The reference only changes when the point it names is among those being removed.
                if (gradingPointsToRemove.Contains(verticalReference))
                {
                    if (verticalReference.IsMirroredOnVerticalOriginAxis == true)
                    {
                        // A mirrored reference hands over to its counterpart on the vertical
                        // origin axis, which keeps the same height on the other side.
                        fabricPiece.DataItem.VerticalReferenceGradingPointKey = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(verticalReference).Key;
                    }
                    else
                    {

                        // Without a mirror, the pick is the remaining non-shape-mark point whose Y
                        // is closest to the old reference Y. If no candidate exists, the key
                        // stays at its default value.
                        double posRef = verticalReference.GetRefPositionInfoBaseVm(currentShapeVm.ShapeSizeDataViewModel).AbsolutePositionInCm.Y;
                        Key16 keyToReplace = new();
                        double bestDeltaY = double.MaxValue;

                        foreach (ITableItemGradingPointViewModel gradingPoint in fabricPiece.GetGradingPoints())
                        {
                            ITableItemRefPositionInfoBaseViewModel posInfo = gradingPoint.GetRefPositionInfoBaseVm(currentShapeVm.ShapeSizeDataViewModel);
                            if (posInfo.IsShapeMark == false && gradingPointsToRemove.Contains(gradingPoint) == false)
                            {
                                // The comparison is strict, so on a tie the first candidate
                                // returned by GetGradingPoints wins. For example, with posRef 20
                                // and candidates at Y 18 and then 22, both deltas are 2 and the
                                // point at 18 is kept.
                                if (global::System.Math.Abs(posInfo.AbsolutePositionInCm.Y - posRef) < bestDeltaY)
                                {
                                    keyToReplace = gradingPoint.Key;
                                    bestDeltaY = global::System.Math.Abs(posInfo.AbsolutePositionInCm.Y - posRef);
                                }
                            }
                        }

                        fabricPiece.DataItem.VerticalReferenceGradingPointKey = keyToReplace;
                    }
                }
            }

            

            // The middle line is inserted before dependencies are rewired and before any grading
            // point is removed.
            if (combineFabricPiece == false)
                InsertMiddleLine(fabricPiece, removeLeftSide, currentShapeVm);

            foreach (ITableItemGradingPointViewModel gradingPoint in gradingPointsToRemove)
            {
                if (gradingPoint.IsMirroredOnVerticalOriginAxis == true)
                {
                    // Position dependencies of a mirrored point being removed are joined onto its
                    // mirrored counterpart, so the dependent point stays tied to the surviving
                    // side.
                    foreach (IGradingPointDependencyViewModel gradingPointDependency in gradingPoint.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Position))
                    {
                        ITableItemGradingPointViewModel gradingPointWithDependency = gradingPointDependency.KindPositionGradingPointViewModel;
                        if (gradingPointWithDependency == null)
                            continue;

                        ITableItemGradingPointViewModel gradingPointMirrored = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(gradingPoint);
                        // OnBothAxis sets both flags, which leads to two JoinGradingPoints calls,
                        // one with true and one with false as the third argument.
                        bool isHorizontalAxis = gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis || gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis;
                        bool isVerticalAxis = gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis || gradingPointDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis;
                        

                        // If the dependent point is itself being removed, the join goes to its own
                        // mirror instead, and only when that mirror is kept. Otherwise nothing is
                        // joined.
                        if (gradingPointsToRemove.Contains(gradingPointWithDependency) == true)
                        {
                            if (gradingPointWithDependency.IsMirroredOnVerticalOriginAxis == true)
                            {
                                ITableItemGradingPointViewModel mirrored = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gradingPointWithDependency);
                                if (gradingPointsToRemove.Contains(mirrored) == false)
                                {
                                    if (isHorizontalAxis == true)
                                        Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointMirrored, mirrored, true /* preferX: false - other version: no preferred axis here */);
                                    if (isVerticalAxis == true)
                                        Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointMirrored, mirrored, false /* preferX: false - other version: no preferred axis here */);
                                }
                            }
                            continue;
                        }

                        if (isHorizontalAxis == true)
                            Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointMirrored, gradingPointWithDependency, true /* preferX: false - other version: no preferred axis here */);
                        if (isVerticalAxis == true)
                            Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointMirrored, gradingPointWithDependency, false /* preferX: false - other version: no preferred axis here */);
                    }

                }

               
                if (gradingPoint.IsMirroredOnVerticalOriginAxis == true)
                {
                    ITableItemGradingPointViewModel gradingPointMirrored = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(gradingPoint);
                    // Once the mirroring is dissolved, a counterpart whose point was the last one
                    // is joined to the piece's origin grading point.
                    Shaping.GradingPointBusinessInternal.RemoveGradingPointMirroring(gradingPoint, gradingPointMirrored, false);

                    if (Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gradingPoint))
                    {
                        Shaping.GradingPointBusinessInternal.JoinGradingPoints(gradingPointMirrored, fabricPiece.OriginGradingPointViewModel, false /* preferX: true - other version: no preferred axis here */);
                    }
                }

                // The dependencies are copied with ToList before iterating, so the collection
                // being walked is not the live one that RemoveGradingPointMirroring works on.
                foreach (IGradingPointDependencyViewModel gradingPointDependency in gradingPoint.GradingPointDependenciesCollection.Where(dp => dp.Kind == GradingPointDependendyKind.Mirror).ToList())
                {
                    ITableItemGradingPointViewModel gradingPointMirrored = gradingPointDependency.KindMirrorGradingPointMirroredViewModel;
                    ITableItemGradingPointViewModel gradingPointAxis = gradingPointDependency.KindMirrorGradingPointAxisViewModel;

                    // Mirror dependencies missing either the mirrored point or the axis point are
                    // skipped.
                    if (gradingPointMirrored == null || gradingPointAxis == null)
                        continue;

                    if (gradingPointsToRemove.Contains(gradingPointAxis) == true || gradingPointsToRemove.Contains(gradingPointMirrored) == true || gradingPointsToRemove.Contains(gradingPoint) == true)
                        Shaping.GradingPointBusinessInternal.RemoveGradingPointMirroring(gradingPoint, gradingPointMirrored, false);
                }


            }

            // The removal loop walks a copy of the list. Each point is removed only after all
            // knitting, dimension, reference and dependency steps above have used it.
            foreach (ITableItemGradingPointViewModel gradingPoint in gradingPointsToRemove.ToList())
            {
                Shaping.GradingPointBusinessInternal.Remove(gradingPoint, true);
            }

            // The saved state is restored only here, so a return or exception earlier in the
            // method would leave updates suppressed.
            Shaping.IgnoreUpdate = ignoreState;
        }
        #endregion

    }
}
