/*
 * Part of the line-shape business that switches a single shape's lines from stepping values to
 * hand-knitting values, and that shifts shape marks tied to grading points. The conversion first
 * unmirrors some vertically mirrored elements. It then copies each line's stepping values into the
 * hand-knitting fields, and finally rebuilds the geometry location by location while updates are
 * suppressed, inserting extra lines for suppressed first rows and for stepping remainders. Mark
 * moving shifts the marks of grading points and their dependents, then moves the marks of their
 * mirror partners with the horizontal delta negated. Both methods work through the shared
 * SingleShapeDataViewModel property, which the conversion sets first.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
namespace Phx.Components.Business.SingleShapeBusiness;

internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
{
    private void ChangeTypeStitchesToHandKnitting(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Stored before anything else, since every later step and the final
        // UpdateSingeShapeForLineShape call read the view model from this property.
        this.SingleShapeDataViewModel = singleShapeDataViewModel;

        foreach (var se in this.SingleShapeDataViewModel.ShapeElementCollection.Where(se => se.GeometryMirrorType == MirrorKind.Vertical))
        {
            // Only mirrored elements with at least one main line whose stepping height alternates
            // odd and even rows between left and right are unmirrored; other mirrored elements
            // keep their mirror lines.
            if (!se.TableItemShapeLineCollection.Any(sl => sl is { IsMainLine: true, CurveParameterForMainLineViewModel.SteppingHeightOption: SteppingHeight.OnLeftEvenOnRightOddNumberedRows or SteppingHeight.OnLeftOddOnRightEvenNumberedRows }))
            {
                continue;
            }

            this.Shaping.ShapeLineBusiness.ToggleMirrorShapeLines(se, false);
        }

        // Keyed by the main line's Key.Key, this holds the X and Y stepping remainders of main
        // lines without sub lines. They are collected in the first pass and turned into extra
        // lines in the second pass, after that line's geometry was updated.
        var lineRemainders = new Dictionary<ushort, Position<int>>();

        // Durch den Aufruf der ToggleMirrorShapeLines entsteht eine neue Kollektion. Dadurch muss diese erst in dieser Methode aufgerufen werden.
        this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
        // ReSharper disable once PossibleMultipleEnumeration
        foreach (var se in this.SingleShapeDataViewModel.ShapeElementCollection)
        {
            // For mirrored elements only the locations before RightHalf are rebuilt in the second
            // pass below.
            var isMirrored = se.GeometryMirrorType == MirrorKind.Vertical;

            // ReSharper disable once PossibleMultipleEnumeration
            foreach (var sl in se.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex))
            {
                // When sub lines exist, only their values are converted and the main line's own
                // stepping values are left as they are.
                var subShapeLines = sl.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToList();

                if (subShapeLines.Any())
                {
                    foreach (var subShapeLine in subShapeLines)
                    {
                        // In Strickschrittzahl umrechnen und nur aktualisieren
                        var hx = subShapeLine.LineSteppingXInStitches;
                        // Stepping Y counts two stitches per course, so it is halved: 7 stitches
                        // give 3.5 courses. X and the stepping factor carry over unchanged.
                        var hy = subShapeLine.LineSteppingYInStitches / 2.0;

                        var shf = subShapeLine.SteppingFactor;

                        subShapeLine.LineHandKnittingXInStitches = hx;
                        subShapeLine.LineHandKnittingYInCourses = hy;
                        subShapeLine.SteppingFactorHandKnitting = shf;
                    }
                }
                else
                {
                    // A remainder is only recorded when X or Y is non-zero. Dictionary.Add throws
                    // ArgumentException if the same Key.Key is seen twice among the recorded lines
                    // of all elements.
                    if (sl.LineSteppingRemainingXInStitches != 0 || sl.LineSteppingRemainingYInStitches != 0)
                    {
                        lineRemainders.Add(sl.Key.Key, new Position<int>(sl.LineSteppingRemainingXInStitches, sl.LineSteppingRemainingYInStitches));
                    }

                    // In Strickschrittzahl umrechnen und nur aktualisieren
                    var hx = sl.LineSteppingXInStitches;
                    var hy = sl.LineSteppingYInStitches / 2.0;

                    var shf = sl.SteppingFactor;

                    sl.LineHandKnittingXInStitches = hx;
                    sl.LineHandKnittingYInCourses = hy;
                    sl.SteppingFactorHandKnitting = shf;
                }
            }

            // Assigned inside the element loop, before that element's geometry is rebuilt in
            // hand-knitting coordinates; with an empty element collection the input type stays
            // unchanged.
            this.SingleShapeDataViewModel.ShapeInputType = ShapeInputType.HandKnitting;
            // Enum.GetValues returns the values in ascending order of their underlying numbers, so
            // lines are rebuilt one location after another in that order.
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
            {
                // Break, not continue: for a mirrored element RightHalf and every location ordered
                // after it are skipped.
                if (isMirrored && lineLocation == LineLocation.RightHalf)
                {
                    break;
                }
                foreach (var sl in se.TableItemShapeLineCollection.Where(sl => sl is { IsMainLine: true, LineLocationForMainLine: var lineLoc } && lineLoc == lineLocation).OrderBy(sl => sl.SortIndex))
                {
                    var subShapeLines = sl.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToList();
                    if (subShapeLines.Any())
                    {
                        foreach (var subShapeLine in subShapeLines)
                        {
                            // Geometry is recomputed from the hand-knitting values set in the
                            // first pass, so that pass must run before this one.
                            this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subShapeLine, CoordinateType.HandKnitting);

                            if (subShapeLine.IsHandKnittingSuppressFirstYForSubLine)
                            {
                                // The courses are doubled before the cast, so fractional courses
                                // are kept: 3.5 courses gives 7 stitches.
                                var stitches = (int)(subShapeLine.LineHandKnittingYInCourses * 2);
                                // Inserts a sub line with X 0 and the doubled course count as Y
                                // next to the one just updated.
                                this.Shaping.ShapeLineBusiness.InsertSubLine(subShapeLine, false, isMirrored, 0, stitches, 1);
                            }
                        }
                    }
                    else
                    {
                        this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(sl, CoordinateType.HandKnitting);

                        if (sl.IsHandKnittingSuppressFirstYForSubLine)
                        {
                            var stitches = (int)(sl.LineHandKnittingYInCourses * 2);

                            // Main-line counterpart of the sub-line insert: X 0 and the doubled
                            // course count as Y.
                            this.Shaping.ShapeLineBusiness.InsertMainLine(se, sl, false, lineLocation, 0, stitches);
                        }

                        // Remainder lines go in after any suppressed-first-row line, with the flag
                        // set to true and the X and Y stored in the first pass.
                        if (lineRemainders.ContainsKey(sl.Key.Key))
                        {
                            var stitchesX = lineRemainders[sl.Key.Key].X;
                            var stitchesY = lineRemainders[sl.Key.Key].Y;

                            this.Shaping.ShapeLineBusiness.InsertMainLine(se, sl, true, lineLocation, stitchesX, stitchesY);
                        }
                    }
                }
            }
        }

        // Updates are re-enabled only after all elements are rebuilt, and the shape is then
        // recalculated once; if any step above throws, IgnoreUpdate stays at
        // CalculationAndRasterize.
        this.Shaping.IgnoreUpdate = Ignore.None;
        this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
    }
    
    /// <summary>
    /// Moves the marks of grading points by the stitch deltas, one axis per call, then moves the
    /// marks of their vertically mirrored partners with X negated and Y unchanged. For example,
    /// deltaX 3 and deltaY 2 move a partner's mark by -3 and 2. Marks are read from
    /// SingleShapeDataViewModel, so that property must already be set.
    /// </summary>
    private void MoveShapeMarks(IEnumerable<ITableItemGradingPointViewModel> gradingPoints, int deltaInStitchesX, int deltaInStitchesY)
    {
        List<ITableItemGradingPointViewModel> gradingPointsToUpdate = new();
        foreach (var itemGrp in gradingPoints)
        {
            if (itemGrp is not null && false /* itemGrp.OriginKind == OriginKind.NobleSide (other version) */)
            {
                // Prüfen, ob dieser GP ein gespiegelter Büddel ist. Wenn dies so ist, dann nur den (Original) Büddel auf der rechten Seite aktualisieren.
                var itemGrpMirrored = itemGrp.IsMirroredOnVerticalOriginAxis ? itemGrp.GradingPointDependenciesCollection.First(dep => dep.IsMirroredOnVerticalOriginAxis).KindMirrorGradingPointMirroredViewModel : null;
                if (itemGrpMirrored == null || !gradingPointsToUpdate.Contains(itemGrpMirrored))
                {
                    gradingPointsToUpdate.Add(itemGrp);
                }
            }
        }

        var gradingPointsToUpdateHorizontal = new List<ITableItemGradingPointViewModel>();
        var gradingPointsToUpdateVertical = new List<ITableItemGradingPointViewModel>();

        // A zero delta leaves its list empty, so no marks move on that axis and no mirrored
        // partners are collected for it.
        if (deltaInStitchesX != 0)
        {
            gradingPointsToUpdateHorizontal = gradingPointsToUpdate.ToList();
        }

        if (deltaInStitchesY != 0)
        {
            gradingPointsToUpdateVertical = gradingPointsToUpdate.ToList();
        }

        // Each list is passed with the flag matching its axis: true for the horizontal list, false
        // for the vertical one.
        this.GetDependentGpsForLineShape(gradingPointsToUpdateHorizontal, true);
        this.GetDependentGpsForLineShape(gradingPointsToUpdateVertical, false);

        // Horizontal

        foreach (var tableItemGradingPointViewModel in gradingPointsToUpdateHorizontal)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            var shapeMark = this.SingleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == tableItemGradingPointViewModel.Key.Key);

            // Only the first mark whose GradingPointKey.Key matches is moved; a grading point
            // without a mark is skipped.
            if (shapeMark != null)
            {
                this.MoveShapeMark(shapeMark, deltaInStitchesX, 0);
            }
        }
        // The vertical pass moves only along Y, so a point in both lists is moved by both deltas
        // in two separate calls.
        foreach (var tableItemGradingPointViewModel in gradingPointsToUpdateVertical)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            var shapeMark = this.SingleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == tableItemGradingPointViewModel.Key.Key);

            if (shapeMark != null)
            {
                this.MoveShapeMark(shapeMark, 0, deltaInStitchesY);
            }
        }

        var gradingPointsMirroredHorizontal = new List<ITableItemGradingPointViewModel>();
        foreach (var itemHorizontal in gradingPointsToUpdateHorizontal)
        {
            // Partners are collected without duplicates, so a partner shared by several points is
            // moved once per axis.
            var itemLinked = this.Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(itemHorizontal);
            if (itemLinked != null)
            {
                if (!gradingPointsMirroredHorizontal.Contains(itemLinked))
                {
                    gradingPointsMirroredHorizontal.Add(itemLinked);
                }
            }
        }
        var gradingPointsMirroredVertical = new List<ITableItemGradingPointViewModel>();
        foreach (var itemVertical in gradingPointsToUpdateVertical)
        {
            var itemLinked = this.Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(itemVertical);
            if (itemLinked != null)
            {
                if (!gradingPointsMirroredVertical.Contains(itemLinked))
                {
                    gradingPointsMirroredVertical.Add(itemLinked);
                }
            }
        }

        // Dependents of the partners are gathered with the same axis flag as the direct points.
        this.GetDependentGpsForLineShape(gradingPointsMirroredHorizontal, true);
        // Partners that are also in the direct list were already moved above. Removing them avoids
        // a second move, which on X would cancel the first with the negated delta: 3 then -3.
        foreach (var itemHorizontal in gradingPointsToUpdateHorizontal)
        {
            if (gradingPointsMirroredHorizontal.Contains(itemHorizontal))
            {
                gradingPointsMirroredHorizontal.Remove(itemHorizontal);
            }
        }
        // Dependents of the vertical partners are gathered before the same removal is done for the
        // vertical direct list.
        this.GetDependentGpsForLineShape(gradingPointsMirroredVertical, false);
        foreach (var itemVertical in gradingPointsToUpdateVertical)
        {
            if (gradingPointsMirroredVertical.Contains(itemVertical))
            {
                gradingPointsMirroredVertical.Remove(itemVertical);
            }
        }

        foreach (var tableItemGradingPointViewModel in gradingPointsMirroredHorizontal)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            var shapeMark = this.SingleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == tableItemGradingPointViewModel.Key.Key);

            if (shapeMark != null)
            {
                // Mirroring across the vertical axis flips X, so a direct move of +3 becomes -3
                // for the partner.
                this.MoveShapeMark(shapeMark, deltaInStitchesX * (-1), 0);
            }
        }
        foreach (var tableItemGradingPointViewModel in gradingPointsMirroredVertical)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            var shapeMark = this.SingleShapeDataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == tableItemGradingPointViewModel.Key.Key);

            if (shapeMark != null)
            {
                // Y is not flipped by a vertical mirror, so partners move by the same vertical
                // delta.
                this.MoveShapeMark(shapeMark, 0, deltaInStitchesY);
            }
        }
    }
}
