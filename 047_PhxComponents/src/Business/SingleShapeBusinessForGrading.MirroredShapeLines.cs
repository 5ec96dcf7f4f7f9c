/*
 * Keeps a shape line consistent with its counterparts during grading. The counterparts are the
 * line mirrored over the origin in the same single shape, and the lines with the same key in every
 * other shape size. Each entry method first stores the line's single shape in the shared
 * SingleShapeDataViewModel property, then swaps a sub line for its main line, then looks up the
 * mirrored line before copying geometry, attributes, behaviour or mark points and re-grading.
 * MoveMainLines moves an element's origin point and main lines through their grading points. The
 * two Get… methods find the line on the other side that matches a given grading point or insert
 * position.
 */
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static Phx.Components.Business.SingleShapeBusinessBase;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System.Linq.Expressions;
using System.Windows.Media.TextFormatting;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Extensions.UI;


// ReSharper disable once CheckNamespace
namespace Phx.Components.Business
{
    /// <summary>
    /// The Grading part only for <see cref="SingleShapeBusiness"/>.
    /// </summary>
    [UsedImplicitly]
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase,
        ISingleShapeBusinessForGrading
    {

        /// <summary>
        /// Updates a line geometry internal.
        /// </summary>
        /// <param name="modifiedShapeLine">The modified shape line.</param>
        /// <param name="behaviorChanged">if set to <c>true</c> [behavior changed].</param>
        /// <param name="changedProperty">The changed property.</param>
        [UsedImplicitly]
        internal void UpdateShapeLineGeometryInternal(
            ITableItemShapeLineViewModel modifiedShapeLine,
            bool behaviorChanged, TableItemShapeLineViewModelProperties changedProperty)
        {

            // the constant value for which it is checked bind of lines for stitch lenght lines shal always switch off
            // because for these line the geomtry and the stitch length have not to be changed together
            if (new[] { TableItemShapeLineViewModelProperties.FadeOut,TableItemShapeLineViewModelProperties.Narrowing
                    , TableItemShapeLineViewModelProperties.Widening, TableItemShapeLineViewModelProperties.MultiStepNarrowing
                    , TableItemShapeLineViewModelProperties.MultiStepWidening, TableItemShapeLineViewModelProperties.BindOffKnittingElement
                    ,TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront, TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear
                    ,TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront, TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear
                }.Contains(changedProperty))
                return;



            // Set from the incoming line, before any sub line is replaced, so the mirror lookup
            // and the grading update below work on that line's single shape.
            SingleShapeDataViewModel = modifiedShapeLine.SingleShapeDataViewModel;

            // Mirroring and grading act on main lines only, so a sub line is redirected to the
            // main line it belongs to.
            if (modifiedShapeLine.IsSubLine)
            {
                modifiedShapeLine = modifiedShapeLine.GetMainLine();
            }

            // Reached with null when a sub line has no main line, which is the case the exception
            // message covers.
            if (modifiedShapeLine == null)
            {
                throw new ArgumentException("ModifiedShapeLine is Null or has no MainLine");
            }


            // Null when the line has no mirrored counterpart over the origin; the grading update
            // further down still runs in that case.
            var mirroredShapeLine = GetMirroredOverOriginShapeLine(modifiedShapeLine);

            if (mirroredShapeLine != null)
            {
                // Behaviour is copied before geometry, so the geometry copy is applied to a
                // mirrored line that already carries the new behaviour.
                if (behaviorChanged)
                {
                    CopyShapeLineBehaviourToOtherShapeLine(modifiedShapeLine, mirroredShapeLine);
                }

                // Only geometry is copied here; attributes and mark points reach the mirrored line
                // through CopyShapeLineDataToMirrorredSideOrToAllSizesInternal.
                CopyShapeLineDataToOtherShapeLine(modifiedShapeLine, mirroredShapeLine,
                    InternalCopyKind.CopyGeometrie);
            }

            // --- update GradingPoints which result form the Lenght of the modified ShapeLine ---------
            var gp = modifiedShapeLine.TableItemGradingPointViewModel;

            // Re-grades the whole single shape with the main line's grading point, so points that
            // depend on this line's length follow the new geometry.
            UpdateSingleShapeForGrading(SingleShapeDataViewModel,
                behaviorChanged, false, false, gp); //Main

            if (behaviorChanged)
            {
                // With CopyShapeLineBehaviorToAllSizes, the called method skips both mirror-only
                // branches and goes straight to the all-sizes loop. In each other size it copies
                // the behaviour to the same-key line and to the mirrored counterpart, then
                // re-grades.
                CopyShapeLineDataToMirrorredSideOrToAllSizesInternal(CopyShapeLineDataKind.CopyShapeLineBehaviorToAllSizes,
                    modifiedShapeLine);
            }
        }

        /// <summary>
        /// Copies the ShapeLine attributes and the position of mark lines to all other shape line with the same
        /// Key in current shapelizing which has the mirrored fabric piece  or in all shape sizes
        /// </summary>
        /// <param name="copyKind">
        /// <see cref="CopyShapeLineDataKind.CopyShapeLineAttributesToMirroredLine"/> or 
        /// <see cref="CopyShapeLineDataKind.CopyShapeMarkLinePointsToMirroredShapeLine"/> or 
        /// <see cref="CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine"/> or
        /// <see cref="CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizesAndInAllSizesToMirroredLine"/> or 
        /// </param>
        /// <param name="sourceShapeLine">The  source shape line.</param>
        internal void CopyShapeLineDataToMirrorredSideOrToAllSizesInternal(
            CopyShapeLineDataKind copyKind,
            ITableItemShapeLineViewModel sourceShapeLine)
        {
            // Shared state is reset from the source line, because the all-sizes loop below reads
            // the shape collection and fabric piece through this property.
            SingleShapeDataViewModel = sourceShapeLine.SingleShapeDataViewModel;

            if (sourceShapeLine.IsSubLine)
            {
                sourceShapeLine = sourceShapeLine.GetMainLine();
            }

            if (sourceShapeLine == null)
            {
                throw new ArgumentException("ModifiedShapeLine is Null or has no MainLine");
            }

            // Looked up once in the current size; its key is reused below to find the mirrored
            // counterpart in every other size.
            var mirroredShapeLine = GetMirroredOverOriginShapeLine(sourceShapeLine);

            // Attribute copies to the mirrored line in the current size; the AllSizes variant also
            // does this before the loop further down.
            if (copyKind is CopyShapeLineDataKind.CopyShapeLineAttributesToMirroredLine or CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizesAndInAllSizesToMirroredLine)
            {
                if (mirroredShapeLine != null)
                {
                    CopyShapeLineDataToOtherShapeLine(sourceShapeLine, mirroredShapeLine,
                        InternalCopyKind.CopyAttributes);
                }
            }

            if (copyKind is CopyShapeLineDataKind.CopyShapeMarkLinePointsToMirroredShapeLine or CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine)
            {
                if (mirroredShapeLine != null)
                {
                    // Materialised with ToList so the copy runs exactly once, and the result can
                    // be tested for emptiness without enumerating it a second time.
                    var copiedMarkRelatedLinePoints = CopyLineDependendMarkDataToOtherShapeLine(sourceShapeLine, mirroredShapeLine).ToList();

                    // Grading point marks are redrawn only when at least one mark-related point
                    // was actually copied.
                    if (copiedMarkRelatedLinePoints.Any())
                    {
                        // re render gradingpoint items which are changed
                        UpdateGradingPointMarks();
                    }
                }
            }

            // The current size has been handled by the mirror branches above; these kinds
            // additionally push the change to every other size.
            if (copyKind is CopyShapeLineDataKind.CopyShapeLineGeometryToAllSizes or CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizes
                or CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizesAndInAllSizesToMirroredLine or CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizes 
                or CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine or CopyShapeLineDataKind.CopyShapeLineBehaviorToAllSizes)
            {
                // Only sizes that are not current are visited; with sizes S, M and L and M
                // current, the loop runs for S and L.
                foreach (var shapeSize in SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.Where(itm => !itm.IsCurrent))
                {

                    // Picks the other size's single shape for the same fabric piece; First throws
                    // InvalidOperationException if that size has none.
                    var sourceSingleShape = shapeSize.SingleShapeCollection.First(g =>
                        g.FabricPieceViewModel ==
                        SingleShapeDataViewModel
                            .FabricPieceViewModel);

                  

                    // A size's line is touched only when one of its shape elements lists the
                    // source key, so sizes without that line are skipped.
                    foreach (var shapeElementViewModel in sourceSingleShape.ShapeElementCollection)
                    {
                        // Key of keyline geometie in shapeElementViewModel ?
                        if (shapeElementViewModel.ShapeLineKeys.Contains(sourceShapeLine.Key))
                        {
                            // The target is found by key, which is the same across sizes, not by
                            // object reference.
                            var shapeLineVMForFoundLineKey =
                                sourceSingleShape.TableShapeLineViewModel.Items.FirstOrDefault(itm =>
                                    itm.Key.Equals(sourceShapeLine.Key));

                            // Stays null when the current size has no mirrored line or the other
                            // size lacks a line with its key; every mirrored copy below is then
                            // skipped.
                            ITableItemShapeLineViewModel mirroredoriginalShapeLine = null;
                            if (mirroredShapeLine != null)
                            {
                                mirroredoriginalShapeLine = sourceSingleShape.TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(mirroredShapeLine.Key));
                            }
                       
                            if (copyKind == CopyShapeLineDataKind.CopyShapeLineGeometryToAllSizes)
                            {
                                CopyShapeLineDataToOtherShapeLine(sourceShapeLine, shapeLineVMForFoundLineKey,
                                    InternalCopyKind.CopyGeometrie);
                                if (mirroredoriginalShapeLine != null)
                                {
                                    // The mirrored side copies from the current size's mirrored
                                    // line, not from the source line, so each side keeps its own
                                    // geometry.
                                    CopyShapeLineDataToOtherShapeLine(mirroredShapeLine, mirroredoriginalShapeLine,
                                        InternalCopyKind.CopyGeometrie);
                                }

                            }

                            // Both attribute kinds update the same-key line; only the
                            // AndInAllSizesToMirroredLine kind also updates the mirrored
                            // counterpart.
                            if (copyKind == CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizes
                                || copyKind == CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizesAndInAllSizesToMirroredLine)
                            {
                                CopyShapeLineDataToOtherShapeLine(sourceShapeLine, shapeLineVMForFoundLineKey,
                                    InternalCopyKind.CopyAttributes);
                                if (copyKind == CopyShapeLineDataKind.CopyShapeLineAttributesToAllSizesAndInAllSizesToMirroredLine && mirroredoriginalShapeLine != null)
                                {
                                    CopyShapeLineDataToOtherShapeLine(mirroredShapeLine, mirroredoriginalShapeLine,
                                        InternalCopyKind.CopyAttributes);
                                }
                                
                            }

                            // Mark points follow the same split: the plain kind touches only the
                            // same-key line, the mirrored kind both lines.
                            if (copyKind == CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizes || copyKind == CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine)
                            {
                                CopyLineDependendMarkDataToOtherShapeLine(sourceShapeLine, shapeLineVMForFoundLineKey);
                                if (copyKind == CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine && mirroredoriginalShapeLine != null)
                                {
                                    CopyLineDependendMarkDataToOtherShapeLine(mirroredShapeLine, mirroredoriginalShapeLine);
                                }
                               
                            }

                            // Behaviour is always carried to the mirrored counterpart as well,
                            // mirroring what UpdateShapeLineGeometryInternal does in the current
                            // size.
                            if (copyKind == CopyShapeLineDataKind.CopyShapeLineBehaviorToAllSizes)
                            {
                                CopyShapeLineBehaviourToOtherShapeLine(sourceShapeLine, shapeLineVMForFoundLineKey);
                                if (mirroredoriginalShapeLine != null)
                                {
                                    CopyShapeLineBehaviourToOtherShapeLine(mirroredShapeLine, mirroredoriginalShapeLine);
                                }
                            }
                        }

                    }

                    // The attribute kinds are left out here, so copying attributes to other sizes
                    // does not re-grade those sizes.
                    if (copyKind is CopyShapeLineDataKind.CopyShapeLineGeometryToAllSizes or CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizes
                        or CopyShapeLineDataKind.CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine or CopyShapeLineDataKind.CopyShapeLineBehaviorToAllSizes)
                    {
                        var gp = sourceShapeLine.TableItemGradingPointViewModel;
                        // Re-grades the other size's single shape using the source line's grading
                        // point from the current size.
                        UpdateSingleShapeForGrading(sourceSingleShape, false, false, false, gp);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the grading point of the element's origin mark and of each main (non-sub) line,
        /// then moves them all together by the offset.
        /// </summary>
        internal void MoveMainLines(IShapeElementDataViewModel shapeElementDataViewModel, Point offset,
            bool withUpdate = true)
        {
            var selectedGradingPoints = new List<ITableItemGradingPointViewModel>();

            selectedGradingPoints.Add(shapeElementDataViewModel.OriginShapeMarkPointViewModel
                .TableItemGradingPointViewModel);

            foreach (var shapeLine in shapeElementDataViewModel.ShapeLinesRef.Where(sl => !sl.IsSubItem))
            {
                // Main lines are matched to grading points by key in the shape collection's
                // grading table, not through the line's own view model.
                var gp = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel
                    .GradingDataViewModel.TableGradingPointViewModel.Items.FirstOrDefault(g =>
                        g.Key.Key == shapeLine.GradingPointKey.Key);

                selectedGradingPoints.Add(gp);
            }


            // All collected points are moved in a single call with the offset's X and Y.
            Shaping.SingleShapeBusiness.MoveGradingPointsForGrading(
                shapeElementDataViewModel.SingleShapeDataViewModel, selectedGradingPoints, offset.X, offset.Y,
                null);
        }

        /// <summary>
        /// Gets the Vm for a shape line in first or next shape element based on the shapeline und the delta values to
        /// the current line.
        /// </summary>
        /// <param name="shapeLine">The shape line.</param>
        /// <returns><see cref="ITableItemShapeLineViewModel?" />.</returns>
        internal ITableItemShapeLineViewModel? GetShapeLineVmForMirroredGp(
            ITableItemShapeLineViewModel shapeLine)


        {

            // Shared state is set so the ShapeSizeDataViewModel and the line table used below
            // belong to this line's single shape.
            SingleShapeDataViewModel = shapeLine.SingleShapeDataViewModel;

            var gp = shapeLine.TableItemGradingPointViewModel;

            // Three cases are tried in order: a point mirrored on the vertical origin axis, a
            // mirror dependency, then an axis dependency; if none applies, the result is null.
            if (gp.IsMirroredOnVerticalOriginAxis)
            {
                // For a point mirrored on the vertical origin axis, the answer is whatever its
                // mirrored point refers to in this size.
                var mirroredGp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gp);

                return (ITableItemShapeLineViewModel)Shaping.GradingPointBusinessInternal.GetRefPositionInfoBaseVm(mirroredGp,
                    SingleShapeDataViewModel.ShapeSizeDataViewModel);
            }

            if (gp.HasMirroringDependency)
            {
                // Only the first dependency of kind Mirror is used; if there is none, control
                // falls through to the axis-dependency check.
                var mirroredGpOnVerticalAxis = gp.GradingPointDependenciesCollection
                    .Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList()
                    .Select(dep => dep.KindMirrorGradingPointMirroredViewModel).FirstOrDefault();
                if (mirroredGpOnVerticalAxis != null)
                {
                    var refPositionInfoBase =
                        Shaping.GradingPointBusinessInternal.GetRefPositionInfoBaseVm(mirroredGpOnVerticalAxis,
                            SingleShapeDataViewModel.ShapeSizeDataViewModel);
                    // A reference to a shape mark gives no line here, so it falls through to the
                    // axis-dependency check.
                    if (!refPositionInfoBase.IsShapeMark)
                    {
                        var refLine = (ITableItemShapeLineViewModel)refPositionInfoBase;

                        var shapeElement = refLine.ShapeElementDataViewModel.ShapeElementData;

                        // Both halves are computed in the current size so the two points can be
                        // compared on the same shape.
                        var isInLeftHalf =
                            Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(gp,
                                SingleShapeDataViewModel.ShapeSizeDataViewModel);
                        var isInLeftHalfMirrored =
                            Shaping.GradingPointBusinessInternal.GetIsLocationLeftHalf(
                                mirroredGpOnVerticalAxis,
                                SingleShapeDataViewModel.ShapeSizeDataViewModel);
                        // not clear which side is left(knitting direction) for big piece of fabric return if both are on same side
                        if (isInLeftHalf == isInLeftHalfMirrored)
                        {
                            // When both points fall in the same half, the line after the reference
                            // line in its shape element is used instead of the reference line
                            // itself.
                            var selectedTable = SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
                            var nextLineKey =
                                BasicShapeLineFcts.GetNextLineCom(selectedTable, shapeElement,
                                    refLine.Key);
                            var newSl = selectedTable[nextLineKey];
                            return SingleShapeDataViewModel.GetShapeLineItemViewModel(newSl);
                        }

                        // Points in opposite halves mean the reference line already lies on the
                        // other side.
                        return refLine;
                    }
                }
            }

            if (gp.HasAxisDependency)
            {
                // With an axis dependency, the answer is simply the line that follows the given
                // line in its shape element.
                var selectedTable = SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
                var nextLineKey =
                    BasicShapeLineFcts.GetNextLineCom(selectedTable,
                        shapeLine.ShapeElementDataViewModel.ShapeElementData,
                        shapeLine.Key);
                var newSl = selectedTable[nextLineKey];
                return SingleShapeDataViewModel.GetShapeLineItemViewModel(newSl);
            }



            return null;
        }


        internal ITableItemShapeLineViewModel? GetInsertShapeLineVmForOtherSide(ITableItemShapeLineViewModel shapeLine,
            Position<double> insertPosition)

        {
            // Shared state is set before GetMirroredOverOriginShapeLine, which is called next.
            SingleShapeDataViewModel = shapeLine.SingleShapeDataViewModel;


            //  if at the position this is a mirror dependency
            var possiblePlaceForMirroredPoint = GetMirroredOverOriginShapeLine(shapeLine);

            // A mirrored line over the origin takes priority; the position-based search below runs
            // only when there is none.
            if (possiblePlaceForMirroredPoint != null)
            {
                return possiblePlaceForMirroredPoint;
            }

            // if the rectangle is set out of shape we have to look where is left. If we would do this only with the mark
            // there could be a false Side result. We transform the shape in 0° rotation so we have the rules as in shapes
            // set in 0° rotation angle

            var pieceAngle = shapeLine.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
            // The origin mark's absolute position is expressed as distances to the axes tilted by
            // the piece angle, giving the origin in the unrotated frame.
            var originPosition = new Position<double>(shapeLine.ShapeElementDataViewModel.OriginShapeMarkPointViewModel
                    .AbsolutePositionInCm.ToPosition().GetAngledDistanceToVerticalAxis(pieceAngle),
                shapeLine.ShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInCm.ToPosition()
                    .GetAngledDistanceToHorizontalAxis(pieceAngle));

            // Horizontal offset of the insert position from the origin in the tilted frame.
            var angledXMoveDelta =
                insertPosition.GetAngledDistanceToVerticalAxis(pieceAngle) -
                originPosition
                    .X;

            var angledYMoveDelta = insertPosition.GetAngledDistanceToHorizontalAxis(pieceAngle) -
                                   originPosition
                                       .Y;

            // X is reflected across the origin and Y is kept. For example, origin (10, 5) and
            // insert (13, 8) in the tilted frame give offsets 3 and 3 and the point (7, 8), which
            // is then rotated by the piece angle.
            var movedPosition =
                new Position<double>(originPosition.X - angledXMoveDelta, originPosition.Y + angledYMoveDelta)
                    .RotateShapePointAroundOrigin(pieceAngle);

            // Nearest candidate so far; starts at double.MaxValue so the first measured line
            // always wins.
            ITableItemShapeLineViewModel onOtherSide = null;
            var minDistance = double.MaxValue;

            // lines are not complete lines but Geometriescomponents !!
            var linesOfPiece = shapeLine.ShapeElementDataViewModel.TableItemShapeLineCollection.Where(sl =>
                sl.IsMainLine && sl.LineLocationForMainLine != shapeLine.LineLocationForMainLine)
                .OrderBy(sl => sl.SortIndex);
            // The previous line is used to skip candidates up to the mirror of its grading point;
            // Key16.Empty means there is no previous line.
            var previousLineKey =
                BasicShapeLineFcts.GetPreviousLineCom(shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel
                        .DataTable, shapeLine.ShapeElementDataViewModel.ShapeElementData,
                    shapeLine.Key);
            var originalLine = previousLineKey.Key != Key16.Empty.Key
                ? shapeLine.ShapeElementDataViewModel.TableItemShapeLineCollection.First(sl =>
                    sl.Key.Key == previousLineKey.Key)
                : null;
            // Null when there is no previous line or its grading point has no mirror on the
            // vertical origin axis; skipping is then off from the start.
            var originalGp = originalLine != null
                ? Shaping.GradingPointBusiness.GetMirroredGradingPointOfVerticalOriginAxis(originalLine
                    .TableItemGradingPointViewModel)
                : null;
            var couldFoundMirroredGpOfPrevLine = originalGp != null;
            foreach (var line in linesOfPiece)
            {
                // While skipping, every candidate is passed over, including the one whose grading
                // point matches, because of the continue after the flag is cleared.
                if (couldFoundMirroredGpOfPrevLine)
                {
                    if (line.TableItemGradingPointViewModel.Key.Key == originalGp.Key.Key)
                    {
                        couldFoundMirroredGpOfPrevLine = false;
                    }

                    continue;
                }

                // The line's midpoint: half its X and Y size is subtracted from its absolute
                // position, converted from knit coordinates with the element's increasing
                // direction and the line's location.
                var coordinatesOfLine = new Position<double>(
                    HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
                        line.AbsolutePositionXInCm,
                        (0 - line.LineSizeXInCm / 2),
                        line.ShapeElementDataViewModel.IsIncreasing, line.LineLocationForMainLine),
                    HelpingMethods
                        .AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(
                            line.AbsolutePositionYInCm,
                            (0 - line.LineSizeYInCm / 2)));

                //Absolutepositions over piece area 
                var distance = Math.Sqrt(Math.Pow(coordinatesOfLine.X - movedPosition.X, 2) +
                                         Math.Pow(coordinatesOfLine.Y - movedPosition.Y, 2));
                // Strict less-than, so on equal distances the earlier line in SortIndex order is
                // kept.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    onOtherSide = line;
                }

                // stop to look for line dependend gradingpoints which make key line obsolete
                if (Shaping.GradingPointBusiness
                        .GetMirroredGradingPointOfVerticalOriginAxis(shapeLine.TableItemGradingPointViewModel) !=
                    null &&
                    Shaping.GradingPointBusiness
                        .GetMirroredGradingPointOfVerticalOriginAxis(shapeLine.TableItemGradingPointViewModel).Key
                        .Key == line.TableItemGradingPointViewModel.Key.Key)
                {
                    break;
                }
            }

            // If no candidate was measured, falls back to the first main line on the other
            // location in collection order, which can itself be null.
            onOtherSide ??= shapeLine.ShapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(sl =>
                sl.LineLocationForMainLine != shapeLine.LineLocationForMainLine && sl.IsMainLine);

            return onOtherSide;
        }
    }
}
