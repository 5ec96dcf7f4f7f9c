/*
 * Splits and removes main shape lines of stitch-based single shapes and keeps the items attached
 * to those lines consistent. A split moves a line's end point, inserts a new main line after it
 * and hands over knitting ranges, shape marks, grading point dependencies, control dimensionings
 * and anchor keys. A removal collects the lines, shifts the next kept line by the removed extent
 * and deletes the lines in one call. Both paths set Shaping.IgnoreUpdate to
 * CalculationAndRasterize while editing and end with UpdateSingeShapeForLineShape, so the shape is
 * recalculated once. Further helpers create base lines, place line-dependent shape marks in
 * stitches and centimetres, and copy line attributes.
 */
namespace Phx.Components.Business.SingleShapeBusiness {
    using Phx.Components.Business.Base;
    using Phx.Components.Business.LineShape;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory.Base.Table;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Ist die Fachklasse die Operationen bezueglich der SingleShapes zur Verfuegung stellt.
    /// Vgl BusinessSingleShape Klassendiagram.
    /// </summary>
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        #region ISingleShapeBusinessForLineShape

        // Helping methods for the LineShapeControl

        public void CreateGradingPointForShapeLineLis(ITableItemShapeLineViewModel destShapeLine, int offsetToEndPointLinearX, int offsetToEndPointLinearY)
        {
            // Splits destShapeLine into two main lines at the given offset from its end point, and
            // makes the line's single shape the current one. The split only happens for stitch
            // input, for main lines and for lines whose curve type is not user defined; in every
            // other case the method returns without change.
            this.SingleShapeDataViewModel = destShapeLine.SingleShapeDataViewModel;

            if (this.SingleShapeDataViewModel.ShapeInputType != ShapeInputType.Stitches)
            {
                return;
            }

            if (destShapeLine.IsSubLine)
            {
                return;
            }

            // At manually created usershape contours split is not allowed.
            if (destShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
            {
                return;
            }

            // Suppresses calculation and rasterizing while the line table is changed step by step.
            // Every exit after this point resets it to None and runs one update.
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            IShapingLineShape singleShapeBusiness = this.Shaping;

            // Due to curve shapelines and user shapes this method was enhanced. 
            this.MoveShapeLinePoint(destShapeLine, offsetToEndPointLinearX, offsetToEndPointLinearY);

            // Runs after destShapeLine's point has been moved by the offset. The new main line is
            // inserted in the same shape element and line location, and the returned key is then
            // used to look up its view model.
            var keyNewRight = singleShapeBusiness.ShapeLineBusiness.InsertMainLine(destShapeLine.ShapeElementDataViewModel, destShapeLine, true, destShapeLine.LineLocationForMainLine);

            // Looks up the line that InsertMainLine returned a key for; a failed insert yields no
            // view model, so the method restores the original line and the update state and stops.
            var newToRightPlaceShapeLineVm = this.SingleShapeDataViewModel.GetShapeLineItemViewModel(this.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable[keyNewRight]);

            // newToRightPlaceShapeLineVm can be NULL, because the insertMainLine method can fail.
            if (newToRightPlaceShapeLineVm == null)
            {
                // Moves the point back by the negated offsets, so a failed split leaves
                // destShapeLine where it was.
                this.MoveShapeLinePoint(destShapeLine, -offsetToEndPointLinearX, -offsetToEndPointLinearY);
                this.Shaping.IgnoreUpdate = Ignore.None;
                this.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
                return;
            }

            // Moves the new line's point by the negated offsets, so the two moves cancel out. With
            // offsets (5, 8), destShapeLine is moved by (5, 8) and the new line by (-5, -8).
            this.MoveShapeLinePoint(newToRightPlaceShapeLineVm, -offsetToEndPointLinearX, -offsetToEndPointLinearY);

            // Move all knit ranges to the end shapeline.
            foreach (var current in destShapeLine.KnittingRangePlacementCollection.ToList())
            {
                // The loop walks a ToList snapshot because each range is removed from the
                // collection it reads. The same placement data object is then attached to the new
                // line.
                destShapeLine.RemoveKnittingRangePlacementData(current.KnittingRangePlacementData);
                newToRightPlaceShapeLineVm.AddKnittingRangePlacementData(current.KnittingRangePlacementData);
            }

            // Gives the new line the attributes, curve parameters, error state and sub-line
            // attributes of destShapeLine.
            this.CopyShapeLineAttributesToOtherShapeLine(destShapeLine, newToRightPlaceShapeLineVm);

            // Move all dependend shapemarks.
            foreach (var current in destShapeLine.TableItemShapeMarkCollection.ToList())
            {
                // Marks at the end position stay on destShapeLine; all other marks move to the new
                // line.
                if (current.PositionAtShapeLine != ShapeMarkLinePos.AtEndPosition)
                {
                    destShapeLine.DataItem.RemoveShapeMark(current.Key);
                    newToRightPlaceShapeLineVm.AddLineDependentTableItemShapeMark(current.DataItem);
                }
            }

            // Move all gradingpoint dependency to the new shapeline end.
            foreach (var current in destShapeLine.TableItemGradingPointViewModel
                                                    .GradingPointDependenciesCollection.Where(
                dp => dp.Kind == GradingPointDependendyKind.Position).ToList())
            {
                // Only position dependencies that have a position grading point view model are
                // moved; the others stay on destShapeLine.
                if (current.KindPositionGradingPointViewModel != null)
                {
                    destShapeLine.TableItemGradingPointViewModel.RemoveDependency(current.GradingPointDependencyData);
                    newToRightPlaceShapeLineVm.TableItemGradingPointViewModel.AddDependency(current.GradingPointDependencyData);
                }
            }

            // Move mirrored line items
            if (destShapeLine.ShapeElementDataViewModel.GeometryMirrorType == MirrorKind.MirroredVertical)
            {
                // Move Knitting ranges
                if (destShapeLine.ShapeLineMirroredViewModel != null && newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel != null)
                {
                    // The same handover is repeated for the mirrored partners. This happens only
                    // for vertically mirrored elements where both lines have a mirrored view
                    // model.
                    this.CopyShapeLineAttributesToOtherShapeLine(destShapeLine.ShapeLineMirroredViewModel, newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel);

                    // Move all knit ranges to the end shapeline.
                    foreach (var current in destShapeLine.ShapeLineMirroredViewModel.KnittingRangePlacementCollection.ToList())
                    {
                        destShapeLine.ShapeLineMirroredViewModel.RemoveKnittingRangePlacementData(current.KnittingRangePlacementData);
                        newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.AddKnittingRangePlacementData(current.KnittingRangePlacementData);
                    }

                    // Move all dependend shapemarks.
                    foreach (var current in destShapeLine.ShapeLineMirroredViewModel.TableItemShapeMarkCollection.ToList())
                    {
                        if (current.PositionAtShapeLine != ShapeMarkLinePos.AtEndPosition)
                        {
                            destShapeLine.ShapeLineMirroredViewModel.DataItem.RemoveShapeMark(current.Key);
                            newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.AddLineDependentTableItemShapeMark(current.DataItem);
                        }
                    }

                    // Move all gradingpoint dependency to the new shapeline end.
                    foreach (var current in destShapeLine.ShapeLineMirroredViewModel.TableItemGradingPointViewModel
                                                                .GradingPointDependenciesCollection.Where(
                        dp => dp.Kind == GradingPointDependendyKind.Position).ToList())
                    {
                        if (current.KindPositionGradingPointViewModel != null)
                        {
                            destShapeLine.ShapeLineMirroredViewModel.TableItemGradingPointViewModel.RemoveDependency(current.GradingPointDependencyData);
                            newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.TableItemGradingPointViewModel.AddDependency(current.GradingPointDependencyData);
                        }
                    }
                }
            }

            #region DIMENSIONING

            #region Doppel-ControlDimensionings betreffend GradingPoints

            // Control dimensionings that start or end at destShapeLine's grading point are
            // rewritten to refer to the new line's grading point. The start and end keys are
            // checked separately, so one dimensioning can have both keys changed.
            foreach (var current in this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items)
            {
                if (current.StartGradingPointKey.Key == destShapeLine.GradingPointKey.Key)
                {
                    current.StartGradingPointKey = newToRightPlaceShapeLineVm.GradingPointKey;
                }

                if (current.EndGradingPointKey.Key == destShapeLine.GradingPointKey.Key)
                {
                    current.EndGradingPointKey = newToRightPlaceShapeLineVm.GradingPointKey;
                }

                // The mirrored keys here are rewritten whenever both mirrored view models exist;
                // the element's mirror type is not checked.
                if (destShapeLine.ShapeLineMirroredViewModel != null && newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel != null)
                {
                    if (current.StartGradingPointKey.Key == destShapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                    {
                        current.StartGradingPointKey = newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.GradingPointKey;
                    }

                    if (current.EndGradingPointKey.Key == destShapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                    {
                        current.EndGradingPointKey = newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.GradingPointKey;
                    }
                }
            }

            #endregion

            #region ShapeAnchor

            // Anchors of every non-base shape element are retargeted the same way. Each of the
            // four anchor keys is compared on its own, so one element can have several keys
            // changed.
            foreach (var current in this.SingleShapeDataViewModel.ShapeElementCollection.Where(se => se.ShapeElementType != ShapeElementType.Base))
            {
                if (current.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key == destShapeLine.GradingPointKey.Key)
                {
                    current.ShapeElementAnchorViewModel.HorizontalGradingPointKey = newToRightPlaceShapeLineVm.GradingPointKey;
                }

                if (current.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key == destShapeLine.GradingPointKey.Key)
                {
                    current.ShapeElementAnchorViewModel.VerticalGradingPointKey = newToRightPlaceShapeLineVm.GradingPointKey;
                }

                if (current.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement.Key == destShapeLine.GradingPointKey.Key)
                {
                    current.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement = newToRightPlaceShapeLineVm.GradingPointKey;
                }

                if (current.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement.Key == destShapeLine.GradingPointKey.Key)
                {
                    current.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement = newToRightPlaceShapeLineVm.GradingPointKey;
                }

                if (destShapeLine.ShapeLineMirroredViewModel != null && newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel != null)
                {
                    if (current.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key == destShapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                    {
                        current.ShapeElementAnchorViewModel.HorizontalGradingPointKey = newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.GradingPointKey;
                    }

                    if (current.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key == destShapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                    {
                        current.ShapeElementAnchorViewModel.VerticalGradingPointKey = newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.GradingPointKey;
                    }

                    if (current.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement.Key == destShapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                    {
                        current.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement = newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.GradingPointKey;
                    }

                    if (current.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement.Key == destShapeLine.ShapeLineMirroredViewModel.GradingPointKey.Key)
                    {
                        current.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement = newToRightPlaceShapeLineVm.ShapeLineMirroredViewModel.GradingPointKey;
                    }
                }
            }

            #endregion

            #endregion

            // Re-enables updates and recalculates the shape once, after all references have moved.
            this.Shaping.IgnoreUpdate = Ignore.None;
            this.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
        }

        /// <summary>
        /// Removes the given main lines and closes the gap they leave in each shape element. An
        /// empty list returns at once. The single shape of the first line is used for all lines,
        /// and nothing happens unless its input type is stitches.
        /// </summary>
        public void RemoveShapeLinesRelativeLis(List<ITableItemShapeLineViewModel> shapeLinesToRemoveRelative)
        {
            if (!shapeLinesToRemoveRelative.Any())
            {
                return;
            }

            this.SingleShapeDataViewModel = shapeLinesToRemoveRelative.First().SingleShapeDataViewModel;

            if (this.SingleShapeDataViewModel.ShapeInputType != ShapeInputType.Stitches)
            {
                return;
            }

            // Sammel die Keys der zu entfernenden Linien
            var keysOfTableItemMainLinesToRemove = new List<ushort>();

            // Only one line of each mirrored pair is collected. Take line A with key 5 and
            // mirrored key 9, and line B with key 9 and mirrored key 5: A adds 5, then B finds its
            // mirrored key 5 in the list and is skipped.
            foreach (var current in shapeLinesToRemoveRelative)
            {
                if (!keysOfTableItemMainLinesToRemove.Contains(current.ShapeLineMirroredKey.Key))
                {
                    keysOfTableItemMainLinesToRemove.Add(current.Key.Key);
                }
            }

            // Merke und setze IgnoreUpdate
            var previousIgnore = this.Shaping.IgnoreUpdate;

            // The previous value is restored after removal, so a caller that already suppresses
            // updates keeps that state.
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            // Sammel alle zu remove LineItems fuer Aufruf der ResizeShapeMarkFc
            var allShapeLinesToRemove = new List<ITableItemShapeLineViewModel>();

            // Gehe durch allen ShapeLineRelatives und deren ShapeElements
            foreach (var element in shapeLinesToRemoveRelative.Select(slr => slr.ShapeElementDataViewModel).Distinct())
            {
                // For each shape element, this holds the combined X and Y extent of consecutive
                // removed lines, collected while walking the main lines in SortIndex order.
                var absolutePosOfSizeIndex0 = new Position<int>();

                // Gehe durch die fuer das ShapeElement relevanten TableItemShapeLines
                foreach (var current in element.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex))
                {
                    // TableItemShapeLines die zu loeschen sind, merken
                    if (keysOfTableItemMainLinesToRemove.Contains(current.Key.Key))
                    {
                        // X is combined by the helper, which takes the element's IsIncreasing and
                        // the line location into account. Y is a plain sum: removing two lines
                        // with Y sizes 2 and 1 gives an accumulated Y of 3.
                        var newPos = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
                            absolutePosOfSizeIndex0.X, current.LineSizeXInStitches, element.IsIncreasing, current.LineLocationForMainLine);

                        absolutePosOfSizeIndex0 = new Position<int>(newPos, absolutePosOfSizeIndex0.Y + current.LineSizeYInStitches);
                        allShapeLinesToRemove.Add(current);
                    }
                    else
                    {
                        // TableItemShapeLines nachfolgend von zu löschenden TableItemShapeLines müssen verschoben werden falls sie nicht Free sind.
                        if (absolutePosOfSizeIndex0 != Position<int>.Empty)
                        {
                            // A user-defined line is passed over without resetting the
                            // accumulator, so the offset carries on to the next kept line.
                            if (current.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
                            {
                                // A completion line stops the shift. The accumulated extent is
                                // dropped, and no later kept line moves until another removed line
                                // adds to it.
                                if (current.IsCompletionLine)
                                {
                                    // Anchor Lines needs to be fixed due to their calculated effects (e.g. the delta y).
                                    absolutePosOfSizeIndex0 = Position<int>.Empty;
                                }
                                else
                                {
                                    // The first ordinary kept line after removed lines has its
                                    // point moved by the accumulated extent. The accumulator is
                                    // then reset, so only this one line moves.
                                    this.MoveShapeLinePoint(current, absolutePosOfSizeIndex0.X, absolutePosOfSizeIndex0.Y);
                                    absolutePosOfSizeIndex0 = Position<int>.Empty;
                                }
                            }
                        }
                    }
                }
            }

            // All collected lines are removed in one call, after positions were shifted and while
            // updates are still suppressed.
            this.Shaping.ShapeLineBusiness.Remove(allShapeLinesToRemove);

            // Reset IgnoreUpdate
            this.Shaping.IgnoreUpdate = previousIgnore;

            // AbsolutePos von ShapesMarks aktualisieren
            this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
        }


        #endregion

        #region Internal methods to avoid circular references compiler error.

        /// <summary>
        /// Creates the first main line of the base shape element. If withVerticalLines is set, it
        /// also inserts a second main line after the first, with the values 100 and 0 swapped.
        /// Updates are suppressed during insertion, and one update runs afterwards.
        /// </summary>
        internal void CreateBaseShapeLinesForLineShapeInternal(ISingleShapeDataViewModel singleShapeDataViewModel, bool withVerticalLines)
        {
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            IShapingLineShape shaping = this.Shaping;

            var baseShapeLine = shaping?.ShapeLineBusiness.InsertMainLine(
                singleShapeDataViewModel.BaseShapeElementDataViewModel, null, true, LineLocation.LeftHalf, 100, 0, 1);

            if (withVerticalLines)
            {
                if (shaping != null)
                {
                    shaping.ShapeLineBusiness.InsertMainLine(
                        singleShapeDataViewModel.BaseShapeElementDataViewModel, baseShapeLine, true, LineLocation.LeftHalf, 0, 100, 1);
                }
            }

            this.Shaping.IgnoreUpdate = Ignore.None;

            this.UpdateSingeShapeForLineShape(singleShapeDataViewModel);

            // Vor um nachtraegliche Anpassungen zu vermeiden, entferne Completion und Function.
            foreach (var current in singleShapeDataViewModel.TableShapeLineViewModel.Items.Where(sl => sl.IsCompletionLine))
            {
                // Runs after the update, so the function settings are cleared on every completion
                // line present at that point.
                current.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                current.IsDynamicLineFunction = false;
            }
        }

        #pragma warning disable MA0051 // Method is too long
        /// <summary>
        /// Computes the absolute stitch and centimetre position of a line-dependent shape mark from
        /// its shape line; other mark kinds return unchanged. It also makes the mark's single shape
        /// the current one.
        /// </summary>
        internal void UpdateShapeMarksLineDependentAbsolutePositionForLineShape(ITableItemShapeMarkViewModel tableItemShapeMark, IList<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            if (tableItemShapeMark.ShapeMarkKind != ShapeMarkKind.LineDependend)
            {
                return;
            }

            this.SingleShapeDataViewModel = tableItemShapeMark.SingleShapeDataViewModel;

            // Absolute Position in X- und Y-Stitches-Richtung
            var tableItemShapeLine = tableItemShapeMark.TableItemShapeLineViewModel;
            var shapeElement = tableItemShapeLine.ShapeElementDataViewModel;

            // A mark at the end position starts from the line's absolute position. Any other mark
            // steps back by the line size to the line start, with X going through the helper
            // because its direction depends on IsIncreasing and the line location. For Y, a line
            // at 40 with size 10 gives a start of 30.
            var absPosXLineStart = tableItemShapeMark.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition
                                    ? tableItemShapeLine.AbsolutePositionInStitches.X
                                    : HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
                                        tableItemShapeLine.AbsolutePositionInStitches.X, -tableItemShapeLine.LineSizeXInStitches, shapeElement.IsIncreasing,
                                            tableItemShapeLine.LineLocationForMainLine);

            var absPosYLineStart = tableItemShapeMark.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition
                                    ? tableItemShapeLine.AbsolutePositionInStitches.Y
                                    : tableItemShapeLine.AbsolutePositionInStitches.Y - tableItemShapeLine.LineSizeYInStitches;

            // Adds the mark's own offsets: with start Y 30 and offset Y 2, the mark lies at Y 32.
            var absPosX = absPosXLineStart + tableItemShapeMark.OffsetXInStitchesAtShapeLine;
            var absPosY = absPosYLineStart + tableItemShapeMark.OffsetYInStitchesAtShapeLine;

            // The stitch position is stored before the centimetre conversion, which reads it back
            // through AbsolutePositionXInStitches and AbsolutePositionYInStitches. The centimetre
            // X depends on both stitch coordinates and the density areas; the centimetre Y depends
            // only on the Y stitch and the areas.
            tableItemShapeMark.AbsolutePositionInStitches = new Position<int>(absPosX, absPosY);

            // Check the ZIndex
            var zIndex = this.Shaping.RearrangeBusinessInternal.GetZIndexForShapemarkAtShapeLineStartOrEnd(tableItemShapeMark.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementData);

            // The Z index is written only when it differs from the stored one.
            if (tableItemShapeMark.DataItem.ZIndex != zIndex)
            {
                tableItemShapeMark.DataItem.ZIndex = zIndex;
            }

            // CM
            tableItemShapeMark.AbsolutePositionInCm = new Point(
                                                                this.GetAbsoluteCmPositionXForStitchPosition(tableItemShapeMark.AbsolutePositionYInStitches, tableItemShapeMark.AbsolutePositionXInStitches, stitchDensityAreas),
                                                                this.GetAbsoluteCmPositionYForStitchPosition(tableItemShapeMark.AbsolutePositionYInStitches, stitchDensityAreas));
        }

        /// <summary>
        /// Deletes the first shape line whose grading point key matches gpKey; if none matches,
        /// nothing happens. Removal goes through RemoveLineCom on the data table rather than
        /// ShapeLineBusiness, and updates are neither suppressed nor rerun here.
        /// </summary>
        internal void RemoveShapeLine(ISingleShapeDataViewModel singleShapeDataViewModel, Key16 gpKey)
        {
            var shapeLineToDelete = singleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(it => it.GradingPointKey.Key == gpKey.Key);

            if (shapeLineToDelete == null)
            {
                return;
            }

            var shapeElement = shapeLineToDelete.ShapeElementDataViewModel;
            BasicShapeLineFcts.RemoveLineCom(singleShapeDataViewModel.SingleShape, shapeElement.ShapeElementData, singleShapeDataViewModel.TableShapeLineViewModel.DataTable, shapeLineToDelete.Key, true);
        }

        /// <summary>
        /// Copies the data attributes, curve parameters and error state of one shape line to
        /// another. A null argument on either side does nothing.
        /// </summary>
        internal void CopyShapeLineAttributesToOtherShapeLine(ITableItemShapeLineViewModel sourceShapeLineVm, ITableItemShapeLineViewModel targetShapeLineVm)
        {
            #pragma warning restore MA0051 // Method is too long
            if (sourceShapeLineVm == null || targetShapeLineVm == null)
            {
                return;
            }

            var targetSLI = targetShapeLineVm;
            var sourceSLI = sourceShapeLineVm;

            sourceSLI.DataItem.CopyAttributesTo(targetSLI.DataItem);
            sourceSLI.CurveParameterForMainLine.CopyTo(targetSLI.CurveParameterForMainLine);
            targetSLI.ErrorState = sourceSLI.ErrorState;

            // Handle Sublines (KnitStitch)
            var sourceSubSLIs = sourceShapeLineVm.SubTableItemShapeLineCollection.ToList();
            var targetSubSLIs = targetShapeLineVm.SubTableItemShapeLineCollection.ToList();

            // Sub-line attributes are copied pairwise by index, and only when both lines have the
            // same number of sub-lines. With 3 and 2 sub-lines, none are copied.
            if (sourceSubSLIs.Count == targetSubSLIs.Count)
            {
                for (ushort subLineIndex = 0; subLineIndex < sourceSubSLIs.Count; subLineIndex++)
                {
                    var targetSubSLI = targetSubSLIs[subLineIndex].DataItem;
                    sourceSubSLIs[subLineIndex].DataItem.CopyAttributesTo(targetSubSLI);
                }
            }

            var sourceSLIMirrored = sourceShapeLineVm.ShapeLineMirroredViewModel;
            var targetSLIMirrored = targetShapeLineVm.ShapeLineMirroredViewModel;

            // Handle Gore
            if (targetSLI.GoreDataForMainLineViewModel != null && sourceSLI.GoreDataForMainLineViewModel != null)
            {
                // IsBindOff is copied whenever both lines have a gore view model, even when source
                // and target are the same line.
                targetSLI.GoreDataForMainLineViewModel.IsBindOff = sourceSLI.GoreDataForMainLineViewModel.IsBindOff;
            }

            // The full gore data is copied only when the lines differ, by single shape or by key,
            // so a line's gore data is never copied onto itself. The mirrored partners' gore data
            // follows when both partners exist.
            if (!ReferenceEquals(sourceSLI.SingleShapeDataViewModel, targetSLI.SingleShapeDataViewModel) || targetSLI.Key.Key != sourceSLI.Key.Key)
            {
                sourceSLI.DataItem.GoreDataForMainLine.CopyTo(targetSLI.DataItem.GoreDataForMainLine);

                if (sourceSLIMirrored != null && targetSLIMirrored != null)
                {
                    sourceSLIMirrored.DataItem.GoreDataForMainLine.CopyTo(targetSLIMirrored.DataItem.GoreDataForMainLine);
                }
            }
        }

        #endregion
    }
}
