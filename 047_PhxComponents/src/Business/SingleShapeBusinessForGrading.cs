/*
 * Creates, copies and moves grading points of a fabric piece, keeping their shape marks and shape
 * lines in step across every single shape (one per shape size) of that piece. New points take the
 * next free main key from the grading point table, and per-size start offsets shift the copied
 * positions. Mirrored partners on the vertical origin axis are carried along whenever a point's
 * data or position changes. Methods that work on the current shape first assign the
 * SingleShapeDataViewModel property of the base class, which the table accessors read. Changes end
 * by re-running the single-shape grading update for every size of the fabric piece.
 */
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
    /// <summary>
    /// Provides business logic for grading a <see cref="SingleShapeDataViewModel"/>.
    /// </summary>
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        /// <summary>
        /// The shape line table of the current single shape, which the grading calculation changes in
        /// place: it backs up and restores the lines' positions and adds lines whose keys it inserts
        /// into the shape elements.
        /// </summary>
        private ITableRefShapeLine TableShapeLineClone => SingleShapeDataViewModel.SingleShape.TableShapeLine;

        /// <summary>
        /// The shape mark table of the current single shape (marks' positions backed up and restored
        /// like the lines').
        /// </summary>
        private ITableRefShapeMark TableShapeMarkClone => SingleShapeDataViewModel.SingleShape.TableShapeMark;

        /// <summary>
        /// The grading points a mirroring call has already moved, each with its direction (true:
        /// horizontal); set for one top-level call (SetMirrowedX), null otherwise.
        /// </summary>
        private List<Tuple<ITableItemGradingPointViewModel, bool>> processedGpAndDirection;

        #region ISingleShapeBusinessForGrading Implementation

        /// <summary>
        /// Creates a new grading point whose shape marks are copied from the shape marks of the specified
        /// <paramref name="sourcePoint"/>.
        /// </summary>
        /// <param name="singleShapeDataViewModel">The <see cref="SingleShapeDataViewModel"/> for which to create the grading point.</param>
        /// <param name="sourcePoint">The reference position.</param>
        /// <param name="startOffsetDictionary">A dictionary containing the start offsets.</param>
        public ITableItemGradingPointViewModel CreateGradingPointForShapeMark(ISingleShapeDataViewModel singleShapeDataViewModel,
            ITableItemGradingPointViewModel sourcePoint, Dictionary<Guid, Point> startOffsetDictionary)
        {
            // Only a source point backed by a shape mark can be copied this way; for any other
            // point nothing is created and null is returned.
            if (!Shaping.GradingPointBusinessInternal.IsShapeMark(sourcePoint) || false /* sourcePoint.OriginKind == OriginKind.ReferenceShape (other version) */)
            {
                return null;
            }

            ITableItemFabricPieceViewModel fabricPieceViewModel = singleShapeDataViewModel.FabricPieceViewModel;
            // The key and the front z-index are taken once, before the loop, so the one new
            // grading point and all of its per-size marks share them and every new mark lands in
            // front of the existing ones.
            Key16 targetGradingPointKey = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
            int frontZIndex = Shaping.RearrangeBusinessInternal.GetNewFrontZIndexForShapeMark(fabricPieceViewModel);
            // The grading point is created before any mark is found, so it is returned even if no
            // size has a matching source mark.
            ITableItemGradingPointViewModel targetPoint = CreateGpInTable(singleShapeDataViewModel.FabricPieceViewModel, targetGradingPointKey, Guid.Empty);
            foreach (ISingleShapeDataViewModel singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                // The source point may belong to another fabric piece, so the source single shape
                // is looked up by the current shape size; the first mark linked to the source
                // point's key is taken.
                ITableItemShapeMarkViewModel sourceShapeMark = sourcePoint.FabricPieceViewModel.GetSingleShapeViewModel(singleShapeViewModel.ShapeSizeDataViewModel).TableShapeMarkViewModel.Items.FirstOrDefault(sm =>
                {
                    return sm.GradingPointKey.Key == sourcePoint.Key.Key;
                });

                if (sourceShapeMark != null)
                {
                    ITableItemRefShapeMark newItem = singleShapeViewModel.TableShapeMarkViewModel.DataTable.CreateItem();
                    // The new mark gets its own free key in this size's mark table and is linked
                    // to the new grading point, not the source point.
                    newItem.Key = singleShapeViewModel.TableShapeMarkViewModel.DataTable.GetNextFreeKey();
                    newItem.GradingPointKey = targetPoint.Key;
                    newItem.MarkContentKind = sourceShapeMark.MarkContentKind;
                    // The dictionary is indexed by the size's Id, so a size with no entry throws
                    // instead of using a zero offset.
                    double offsetInCmX = startOffsetDictionary[singleShapeViewModel.ShapeSizeDataViewModel.Id].X;
                    double offsetInCmY = startOffsetDictionary[singleShapeViewModel.ShapeSizeDataViewModel.Id].Y;
                    // Example: a source mark at (10, 5) cm with a start offset of (2, -1) gives
                    // the new mark the position (12, 4).
                    newItem.OffsetInUnitAtShapeLine = new Position<double>(sourceShapeMark.TargetPositionInCm.X + offsetInCmX, sourceShapeMark.TargetPositionInCm.Y + offsetInCmY);
                    // The offset is stored first and then also applied as the moved target point.
                    newItem.SetAndMoveTargetPoint(newItem.OffsetInUnitAtShapeLine);
                    newItem.Alignment = sourceShapeMark.DataItem.Alignment;
                    newItem.ShapeMarkKind = sourceShapeMark.ShapeMarkKind;
                    newItem.ZIndex = frontZIndex;
                    singleShapeViewModel.TableShapeMarkViewModel.DataTable.Add(newItem);

                    // This reduces to the Ignore.Calculation flag: while that flag is set on
                    // Shaping.IgnoreUpdate, the size's grading point marks are not recalculated
                    // after each added mark.
                    if (true /* targetPoint.OriginKind != OriginKind.ReferenceShape (other version) */ && !Shaping.IgnoreUpdate.HasFlag(Ignore.Calculation))
                    {
                        UpdateGradingPointMarks(singleShapeViewModel);
                    }
                }
            }

            // The caller receives the new point with one mark for each size that had a matching
            // source mark.
            return targetPoint;
        }

        /// <summary>
        /// Copys the sources point property data (shapemark / shapeline) to the target point (shapemark / shapeline).
        /// </summary>
        /// <param name="sourcePoint">The source grading point.</param>
        /// <param name="targetPoint">The target grading point.</param>
        /// <param name="targetSingleShapeDataViewModel">The target <see cref="SingleShapeDataViewModel"/>.</param>
        public void CopyPointPropertiesTo(ITableItemGradingPointViewModel sourcePoint, ITableItemGradingPointViewModel targetPoint, ISingleShapeDataViewModel targetSingleShapeDataViewModel)
        {
            // The source data is read for the target's shape size, so the copy works within one
            // size, whichever piece the source point is on.
            ITableItemRefPositionInfoBaseViewModel sourcePoi = sourcePoint.GetRefPositionInfoBaseVm(targetSingleShapeDataViewModel.ShapeSizeDataViewModel);
            ITableItemRefPositionInfoBaseViewModel targetPoi = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(targetPoint, targetSingleShapeDataViewModel);

            // A line cannot be copied onto a mark or the reverse; in that case nothing is copied
            // and no shape is updated.
            if (sourcePoi.IsShapeLine != targetPoi.IsShapeLine)
            {
                return;
            }

            if (sourcePoi.IsShapeMark)
            {
                ITableItemShapeMarkViewModel sourceSm = (ITableItemShapeMarkViewModel)sourcePoi;
                ITableItemShapeMarkViewModel targetSm = (ITableItemShapeMarkViewModel)targetPoi;
                // Only the mark attributes are copied; the target mark's position is left as it
                // was.
                sourceSm.DataItem.CopyAttributesTo(targetSm.DataItem);
                // The mirrored partner receives the attributes from the target, which now hold the
                // source's values, so both sides stay the same.
                if (targetPoint.IsMirroredOnVerticalOriginAxis) // mirrored ShapeMark
                {
                    ITableItemGradingPointViewModel mirroredGp =
                        Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(targetPoint);
                    // The partner's data is looked up again for the same size and used only if it
                    // is also a shape mark.
                    if (Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mirroredGp, targetSingleShapeDataViewModel).IsShapeMark)
                    {
                        ITableItemShapeMarkViewModel mirroredSm =
                            (ITableItemShapeMarkViewModel)Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mirroredGp, targetSingleShapeDataViewModel);
                        targetSm.DataItem.CopyAttributesTo(mirroredSm.DataItem);
                    }
                }
            }
            else
            {
                ITableItemShapeLineViewModel sourceSl = (ITableItemShapeLineViewModel)sourcePoi;
                ITableItemShapeLineViewModel targetSl = (ITableItemShapeLineViewModel)targetPoi;
                // Geometry and attributes are copied first, then the data of marks that depend on
                // the line.
                CopyShapeLineDataToOtherShapeLine(sourceSl, targetSl, InternalCopyKind.CopyGeometrieAndAttributes);
                CopyLineDependendMarkDataToOtherShapeLine(sourceSl, targetSl);

                if (targetPoint.IsMirroredOnVerticalOriginAxis) // mirrored ShapeLine
                {
                    ITableItemGradingPointViewModel mirroredGp =
                        Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(targetPoint);
                    ITableItemRefPositionInfoBaseViewModel posInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mirroredGp, targetSingleShapeDataViewModel);

                    if (posInfo.IsShapeLine)
                    {
                        ITableItemShapeLineViewModel mirroredSl = (ITableItemShapeLineViewModel)posInfo;
                        // The mirrored partner line gets the geometry and attributes of the target
                        // line, but not its line-dependent mark data.
                        CopyShapeLineDataToOtherShapeLine(targetSl, mirroredSl, InternalCopyKind.CopyGeometrieAndAttributes);
                    }
                }
            } // ShapeLine

            // Every size of the target fabric piece is updated and the target point is passed
            // along, so mirrored points are refreshed without being stored again.
            foreach (ISingleShapeDataViewModel singleShapeViewModel in targetSingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                // Update mirrored points, so no new stored again.
                UpdateSingleShapeForGrading(singleShapeViewModel, true, false, false, targetPoint);
            }
        }

        /// <summary>
        /// Moves the grading points in <paramref name="singleShapeDataViewModel"/> table for grading groups.
        /// </summary>
        /// <param name="singleShapeDataViewModel">The <see cref="SingleShapeDataViewModel"/>which grading points should moved.</param>
        /// <param name="gradingPoints">The grading points to move.</param>
        /// <param name="deltaInCmX">Horizontal movemant delta.</param>
        /// <param name="deltaInCmY">Vertical movement delta.</param>
        /// <param name="gpDepenendGpToIgnore"><see cref="ITableItemGradingPointViewModel"/> to ignore on update.</param>
        /// <param name="ignoreUpdate">Ignore update of shape.</param>
        /// <param name="moveInsideGroup">Is scaling/modifying points for grading running inside group</param>
        public void MoveGradingPointsForGrading(ISingleShapeDataViewModel singleShapeDataViewModel,
                                                IList<ITableItemGradingPointViewModel> gradingPoints,
                                                double deltaInCmX,
                                                double deltaInCmY,
                                                ITableItemGradingPointViewModel gpDepenendGpToIgnore = null,
                                                bool ignoreUpdate = false,
                                                bool moveInsideGroup = false)
        {
            // Sets the current shape that the base class and the table accessors read; the
            // assignment stays in place after the method returns.
            SingleShapeDataViewModel = singleShapeDataViewModel;

            // The condition is the literal true, so each call shows this message box and returns
            // here.
            if (true /* SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind != PatternProjectKind.GroupPatternForProduction (other version) */)
            {
                PhxMessageBox.Show("Method MoveGradingPointsForGrading() not valid in this mode!");
                return;
            }

            IList<ITableItemGradingPointViewModel> gradingPointsForX = new List<ITableItemGradingPointViewModel>();
            IList<ITableItemGradingPointViewModel> gradingPointsForY = new List<ITableItemGradingPointViewModel>();

            // A point is listed for an axis only when that axis' delta is not zero; with deltas
            // (0.5, 0) every point goes into the X list and the Y list stays empty.
            foreach (ITableItemGradingPointViewModel item in gradingPoints)
            {
                if (!deltaInCmX.Equals(0d))
                {
                    gradingPointsForX.Add(item);
                }

                if (!deltaInCmY.Equals(0d))
                {
                    gradingPointsForY.Add(item);
                }
            }

            // Grouped points are moved apart from the rest and taken out of the axis lists, so
            // they skip the dependent-point search, the mirroring and the recalculation below.
            if (moveInsideGroup)
            {
                IList<ITableItemGradingPointViewModel> gradingPointsForGroupX = new List<ITableItemGradingPointViewModel>();
                IList<ITableItemGradingPointViewModel> gradingPointsForGroupY = new List<ITableItemGradingPointViewModel>();

                foreach (ITableItemGradingPointViewModel item in gradingPoints)
                {
                    if (item.IsGrouped)
                    {
                        if (!deltaInCmX.Equals(0d))
                        {
                            gradingPointsForGroupX.Add(item);
                            gradingPointsForX.Remove(item);
                        }

                        if (!deltaInCmY.Equals(0d))
                        {
                            gradingPointsForGroupY.Add(item);
                            gradingPointsForY.Remove(item);
                        }
                    }
                }

                // Each axis is moved in its own call, with the other delta zero.
                MoveGpsInternal(SingleShapeDataViewModel, gradingPointsForGroupX, deltaInCmX, 0, false);
                MoveGpsInternal(SingleShapeDataViewModel, gradingPointsForGroupY, 0, deltaInCmY, false);
            }

            if (gradingPointsForX.Any() || gradingPointsForY.Any())
            {
                IList<ITableItemGradingPointViewModel> gpVmsFound = new List<ITableItemGradingPointViewModel>();
                // The point to ignore (which may be null) is placed into the found list first, and
                // that list is shared by every dependent-point search below.
                gpVmsFound.Add(gpDepenendGpToIgnore);

                // Get all dependend grading points
                GetDependentGpsForGrading(SingleShapeDataViewModel, gradingPointsForX, true, gpVmsFound);
                GetDependentGpsForGrading(SingleShapeDataViewModel, gradingPointsForY, false, gpVmsFound);

                // move selected gps
                MoveGpsInternal(SingleShapeDataViewModel, gradingPointsForX, deltaInCmX, 0, false);
                // The selected points and whatever the searches put into the axis lists are moved
                // before their mirrored partners are collected.
                MoveGpsInternal(SingleShapeDataViewModel, gradingPointsForY, 0, deltaInCmY, false);

                // find related mirrored grading points
                IList<ITableItemGradingPointViewModel> gpsForX = gradingPointsForX.ToList();

                // A point moved on both axes appears once in this combined list, which is used
                // only for the final recalculation.
                foreach (ITableItemGradingPointViewModel gpForY in gradingPointsForY)
                {
                    if (!gpsForX.Contains(gpForY))
                    {
                        gpsForX.Add(gpForY);
                    }
                }

                IList<ITableItemGradingPointViewModel> mirrGpsForX = new List<ITableItemGradingPointViewModel>();

                // Each partner on the vertical origin axis is collected once per axis; points
                // without a partner are skipped.
                foreach (ITableItemGradingPointViewModel gpForX in gradingPointsForX)
                {
                    ITableItemGradingPointViewModel mirrGp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gpForX);
                    if (mirrGp != null && !mirrGpsForX.Contains(mirrGp))
                    {
                        mirrGpsForX.Add(mirrGp);
                    }
                }

                IList<ITableItemGradingPointViewModel> mirrGpsForY = new List<ITableItemGradingPointViewModel>();

                foreach (ITableItemGradingPointViewModel gpForY in gradingPointsForY)
                {
                    ITableItemGradingPointViewModel mirrGp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gpForY);
                    if (mirrGp != null && !mirrGpsForY.Contains(mirrGp))
                    {
                        mirrGpsForY.Add(mirrGp);
                    }
                }

                // Get all dependend grading points
                GetDependentGpsForGrading(SingleShapeDataViewModel, mirrGpsForX, true, gpVmsFound);
                // A partner that was itself moved directly is dropped from the mirror list after
                // the search; otherwise a selected point and its selected mirror would move by +d
                // and then by -d and end up back in place.
                foreach (ITableItemGradingPointViewModel gp in gradingPointsForX)
                {
                    if (mirrGpsForX.Contains(gp))
                    {
                        mirrGpsForX.Remove(gp);
                    }
                }

                GetDependentGpsForGrading(SingleShapeDataViewModel, mirrGpsForY, false, gpVmsFound);

                foreach (ITableItemGradingPointViewModel gp in gradingPointsForY)
                {
                    if (mirrGpsForY.Contains(gp))
                    {
                        mirrGpsForY.Remove(gp);
                    }
                }

                // Horizontal moves are mirrored with the opposite sign and vertical ones with the
                // same sign: with deltas (1.5, 0.4), a partner moves by (-1.5, 0.4).
                MoveGpsInternal(SingleShapeDataViewModel, mirrGpsForX, -deltaInCmX, 0, false);
                MoveGpsInternal(SingleShapeDataViewModel, mirrGpsForY, 0, deltaInCmY, false);

                // recalculating mirrored grading points.
                MoveGpsInternal(SingleShapeDataViewModel, gpsForX, 0, 0, true);
            }

            // Unless the caller asks to skip it, every size of the fabric piece recalculates its
            // shape lines and mirrored points and updates its positions again.
            if (!ignoreUpdate)
            {
                foreach (ISingleShapeDataViewModel singleShapeViewModel in SingleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    // Update shapelinecalc and update mirrored points, so no new stored again.
                    // and update positions once again
                    UpdateSingleShapeForGrading(singleShapeViewModel, false, true, false);
                }
            }

            if (moveInsideGroup)
            {
                // The percentage values are set once per grouping, even when several points of the
                // same grouping were moved.
                if (gradingPoints.Any(gp => gp.IsGrouped))
                {
                    List<ITableItemGradingPointGroupingViewModel> groupedGpVms = new List<ITableItemGradingPointGroupingViewModel>();

                    foreach (ITableItemGradingPointViewModel gp in gradingPoints)
                    {
                        if (gp.IsGrouped && !groupedGpVms.Contains(gp.GetGradingPointGroupingViewModel()))
                        {
                            groupedGpVms.Add(gp.GetGradingPointGroupingViewModel());
                            Shaping.GradingPointGroupingBusinessInternal.SetPercentageValuesForGroupMembers(gp.GetGradingPointGroupingViewModel(), true);
                        }
                    }
                }
            }
        }

        #endregion ISingleShapeBusinessForGrading Implementation

        #region Methods

        /// <summary>
        /// Creates a grading point on the position of a shapeline.
        /// </summary>
        /// <param name="sourceShapeLine">The source <see cref="ITableItemShapeLineViewModel"/>.</param>
        /// <param name="targetFabricPieceViewModel">The target <see cref="FabricPieceDataViewModel"/>.</param>
        /// <param name="targetGradingPointKey">The <see cref="Key16"/> of the target GradingPoint.</param>
        /// <param name="targetLocation">The target <see cref="LineLocation"/></param>
        /// <param name="startOffsetDictionary">The offsets of the shape view model.</param>
        /// <param name="preventUpdate">Prevents update immediately.</param>
        internal ITableItemGradingPointViewModel CreateGradingPointForShapeLine(ITableItemFabricPieceViewModel targetFabricPieceViewModel, ITableItemShapeLineViewModel sourceShapeLine, Key16 targetGradingPointKey, LineLocation targetLocation, Dictionary<Guid, Point> startOffsetDictionary, bool preventUpdate = false)
        {
            // The new point's key comes from the grading point table of the source line's shape
            // collection; targetGradingPointKey is only used to find the line that the new line is
            // connected to.
            Key16 gradingPointKey = sourceShapeLine.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
            ITableItemGradingPointViewModel targetPoint = null;
            // The grading point is created lazily on the first size where a line was inserted and
            // its source line found; if that never happens, null is returned and no point exists.
            bool create = true;
            // Sizes are taken from the source line's fabric piece and matched by shape size to the
            // single shapes of the target fabric piece.
            foreach (ISingleShapeDataViewModel singelShape in sourceShapeLine.TableItemGradingPointViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
            {
                ISingleShapeDataViewModel singleShape = targetFabricPieceViewModel.GetSingleShapeViewModel(singelShape.ShapeSizeDataViewModel);
                ITableShapeLineViewModel table = singleShape.TableShapeLineViewModel;
                IShapeElementData element = singleShape.SingleShape.BaseShapeElement;

                // The connection is the first main (non-sub) line linked to targetGradingPointKey,
                // or the empty key if there is none.
                Key16 connectId = table.DataTable.FirstOrDefault(sl => !sl.IsSubItem && sl.GradingPointKey.Key == targetGradingPointKey.Key)?.Key ?? Key16.Empty;

                // The new main line is inserted into the base shape element at the target
                // location; an empty key means nothing was inserted, so this size is skipped.
                Key16 newKey = element.InsertMainLineCom(table.DataTable, connectId, true, targetLocation, false);

                if (newKey.Key != Key16.Empty.Key)
                {
                    ITableItemRefShapeLine newSl = table.DataTable[newKey];
                    // The source line for this size is the one linked to the same grading point as
                    // the passed source line.
                    ITableItemShapeLineViewModel sourceSl = singelShape.TableShapeLineViewModel.Items.FirstOrDefault(sl => sl.GradingPointKey.Key == sourceShapeLine.GradingPointKey.Key);

                    if (sourceSl != null)
                    {
                        ITableItemShapeLineViewModel targetSl = singleShape.GetShapeLineItemViewModel(newSl);

                        if (create)
                        {
                            targetPoint = CreateGpInTable(targetFabricPieceViewModel, gradingPointKey);
                            create = false;
                        }

                        // Each size's new line links to the single grading point created above.
                        newSl.GradingPointKey = targetPoint.Key;

                        // Geometry and attributes are copied before the position is set, so the
                        // position set below is the one that remains.
                        CopyShapeLineDataToOtherShapeLine(sourceSl, targetSl, InternalCopyKind.CopyGeometrieAndAttributes);

                        if (false /* singelShape.ShapeData.PatternProject.ProjectKind == PatternProjectKind.GroupPatternForProduction (other version) */)
                        {
                            newSl.ShapeLineMirroredKey = Key16.Empty;
                        }

                        // The indexer throws for a size that has no entry in the offset
                        // dictionary.
                        double offsetInCmX = startOffsetDictionary[singelShape.ShapeSizeDataViewModel.Id].X;
                        double offsetInCmY = startOffsetDictionary[singelShape.ShapeSizeDataViewModel.Id].Y;

                        // When the target location differs from the source line's location, the
                        // position is measured back from the source target by the line's negated X
                        // and Y sizes, then shifted by the start offset.
                        if (sourceShapeLine.LineLocationForMainLine != targetLocation)//ShapeLine Misplaced, when mirrored -removed from elemnt and aadded to table.
                        {

                            double tempX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(sourceSl.DataItem.TargetPositionInCm.X,
                                sourceSl.LineSizeXInCm * (-1), true, sourceShapeLine.LineLocationForMainLine);
                            double tempY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(sourceSl.TargetPositionInCm.Y,
                                sourceSl.LineSizeYInCm * (-1));

                            newSl.SetAndMoveTargetX(tempX + offsetInCmX);
                            newSl.SetAndMoveTargetY(tempY + offsetInCmY);
                        }
                        else
                        {
                            // On the same location the new line sits at the source target plus the
                            // offset: a source at (20, 8) cm with an offset of (3, 0) gives (23,
                            // 8).
                            newSl.SetAndMoveTargetX(sourceSl.TargetPositionInCm.X + offsetInCmX);
                            newSl.SetAndMoveTargetY(sourceSl.TargetPositionInCm.Y + offsetInCmY);
                        }
                        // The start flag is taken from the passed source line, not from the
                        // per-size source line.
                        newSl.IsStartForMainLine = sourceShapeLine.IsStartForMainLine;
                    }
                }
            }
            // One grading point is returned for all sizes; each size that received a line links
            // that line to it.
            return targetPoint;
        }

        #endregion Methods
    }
}
