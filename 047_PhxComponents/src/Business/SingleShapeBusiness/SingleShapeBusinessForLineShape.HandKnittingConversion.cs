/*
 * Converts the stepping data of each line of a line-based single shape between the hand-knitting
 * input form and the stitch or step input forms. Each conversion stores the passed view model in
 * SingleShapeDataViewModel and sets Shaping.IgnoreUpdate to CalculationAndRasterize. It then walks
 * the shape elements, their main lines grouped by LineLocation and ordered by SortIndex, and each
 * main line's sub-lines, rewriting values and geometry through Shaping.ShapeLineBusiness. Finally
 * it resets IgnoreUpdate to None and calls UpdateSingeShapeForLineShape once for the whole shape.
 * From hand knitting, Y in courses is doubled; back to hand knitting, it is halved.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business.SingleShapeBusiness;

internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
{
    /// <summary>
    /// Rewrites every line's stepping values from its hand-knitting values and switches the shape
    /// to stitch input. A line flagged with IsHandKnittingSuppressFirstYForSubLine and a factor
    /// above 1 is split into two parts. The first is an X-only step with Y 0. The second repeats
    /// the full X/Y step factor − 1 times, so the total repeat count is kept. Example: X 3, 1.5
    /// courses, factor 4 becomes one step (3, 0) plus a line of (3, 3) repeated 3 times.
    /// </summary>
    private void ChangeTypeHandKnittingToStitches(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Set before any line is touched and cleared only after the loops, so the many per-line
        // geometry updates below run under this setting rather than with IgnoreUpdate at None.
        Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

        // The shared property is assigned first because the final UpdateSingeShapeForLineShape
        // call is given this property, not the parameter.
        SingleShapeDataViewModel = singleShapeDataViewModel;
        SingleShapeDataViewModel.ShapeInputType = ShapeInputType.Stitches;

        foreach (var shapeElementDataViewModel in SingleShapeDataViewModel.ShapeElementCollection)
        {
            // Enum.GetValues yields the LineLocation values in ascending numeric order, so main
            // lines are handled one location group at a time.
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
            {
                // This is break, not continue. For a vertically mirrored element, RightHalf and
                // every LineLocation value numerically after it are skipped, so lines there get no
                // conversion at all.
                if (shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical
                    && lineLocation == LineLocation.RightHalf)
                {
                    break;
                }

                // ToList takes a snapshot of the main lines for this location, sorted by
                // SortIndex. Sub-lines inserted below therefore do not change the sequence being
                // iterated.
                foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection
                             .Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation)
                             .OrderBy(sl => sl.SortIndex)
                             .ToList())
                {
                    // A main line without sub-lines carries its own stepping values. When it has
                    // sub-lines, the values live on each sub-line instead, and the else branch
                    // converts those.
                    if (!mainLine.SubTableItemShapeLineCollection.Any())
                    {
                        #region MainLine

                        // The cast truncates toward zero, so a fractional hand-knitting X such as
                        // 2.7 becomes 2 stitches.
                        int lineSteppingXInStitches = (int)mainLine.LineHandKnittingXInStitches;
                        // Courses are converted to stitch rows at two per course, truncated after
                        // doubling. For example, 1.5 courses gives 3 and 1.25 courses gives 2.
                        int lineSteppingYInStitches = (int)(mainLine.LineHandKnittingYInCourses * 2);

                        ushort steppingFactor = mainLine.SteppingFactorHandKnitting;
                        // The suppress-first-Y flag means the first repeat has no Y movement; the
                        // substitution-row flag is cleared in this case.
                        if (mainLine.IsHandKnittingSuppressFirstYForSubLine)
                        {
                            mainLine.IsHandKnittingSubstitutionRowForSubLine = false;
                            // With a factor of 1 there is only one repeat, so the line just loses
                            // its Y (else branch). With more, the first repeat is split off and
                            // the factor drops by one.
                            if (steppingFactor > 1)
                            {
                                mainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                                steppingFactor--;

                                // The main line is reduced to an X-only segment of
                                // lineSteppingXInStitches by 0 and its geometry refreshed in
                                // stitch coordinates before sub-lines are added.
                                mainLine.LineSizeXInStitches = lineSteppingXInStitches;
                                mainLine.LineSizeYInStitches = 0;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.Stitch);

                                // The first inserted sub-line is the single X-only step: X, Y 0,
                                // factor 1. The mirror argument passes whether the element is
                                // vertically mirrored.
                                ITableItemShapeLineViewModel newMainLine = Shaping.ShapeLineBusiness.InsertSubLine
                                (
                                    mainLine,
                                    true,
                                    shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical,
                                    lineSteppingXInStitches,
                                    0,
                                    1
                                );
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newMainLine, CoordinateType.Stitch);

                                // The second insertion is chained on the line the first one
                                // returned and carries the full X/Y step with the already
                                // decremented factor.
                                newMainLine = Shaping.ShapeLineBusiness.InsertSubLine
                                (
                                    newMainLine,
                                    true,
                                    shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical,
                                    lineSteppingXInStitches,
                                    lineSteppingYInStitches,
                                    steppingFactor
                                );
                                // The stepping values are written again on the returned line
                                // before its geometry is recomputed in step coordinates.
                                newMainLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                newMainLine.LineSteppingYInStitches = lineSteppingYInStitches;
                                newMainLine.SteppingFactor = steppingFactor;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newMainLine, CoordinateType.Step);
                            }
                            else
                            {
                                // Factor 0 or 1 with the suppress flag: the single step keeps its
                                // X and its factor, and its Y is forced to 0.
                                mainLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                mainLine.LineSteppingYInStitches = 0;
                                mainLine.SteppingFactor = steppingFactor;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.Stitch);
                            }
                        }
                        else
                        {
                            mainLine.LineSteppingXInStitches = lineSteppingXInStitches;
                            mainLine.LineSteppingYInStitches = lineSteppingYInStitches;
                            mainLine.SteppingFactor = steppingFactor;

                            // The stepping preset is touched only when the line has a size in both
                            // X and Y and neither step is a single stitch in absolute value. For a
                            // step of (2, 4), both checks pass.
                            if (mainLine.LineSizeXInStitches != 0
                                && mainLine.LineSizeYInStitches != 0
                                && Math.Abs(lineSteppingXInStitches) != 1
                                && Math.Abs(lineSteppingYInStitches) != 1)
                            {
                                // When |X| ≤ |Y|, as in (2, 4), StepWidthNarrowing gets 2 and
                                // StepWidthWidening gets 4. Otherwise, for example (5, 2), both
                                // StepHeight values are set to |Y|, here 2.
                                if (Math.Abs(lineSteppingXInStitches) <= Math.Abs(lineSteppingYInStitches))
                                {
                                    mainLine.SteppingPresetViewModel.StepWidthNarrowing = Math.Abs(lineSteppingXInStitches);
                                    mainLine.SteppingPresetViewModel.StepWidthWidening = Math.Abs(lineSteppingYInStitches);
                                }
                                else
                                {
                                    mainLine.SteppingPresetViewModel.StepHeightNarrowing = Math.Abs(lineSteppingYInStitches);
                                    mainLine.SteppingPresetViewModel.StepHeightWidening = Math.Abs(lineSteppingYInStitches);
                                }
                            }

                            // Without the suppress flag, the line keeps one step of (X, Y) with
                            // its original factor and is refreshed in stitch coordinates.
                            Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.Stitch);
                        }

                        #endregion
                    }
                    else
                    {
                        // The main line itself keeps no stepping values here; each sub-line below
                        // is converted in SortIndex order.
                        mainLine.ShapeCurveTypeForMainLine =
                            ShapeCurveType.UserDefined; // 最初はメインラインを基点に形状を作る

                        foreach (var subLine in mainLine.SubTableItemShapeLineCollection
                                     .OrderBy(sl => sl.SortIndex).ToList())
                        {
                            #region SubLine

                            // Same truncating conversion as for a main line: X is cast to int and
                            // courses are doubled before the cast.
                            int lineSteppingXInStitches = (int)subLine.LineHandKnittingXInStitches;
                            int lineSteppingYInStitches = (int)(subLine.LineHandKnittingYInCourses * 2);
                            ushort steppingFactor = subLine.SteppingFactorHandKnitting;
                            // Unlike the main-line path, the existing sub-line is reused for the
                            // Y-0 step instead of inserting an extra X-only sub-line first.
                            if (subLine.IsHandKnittingSuppressFirstYForSubLine)
                            {
                                // １回目は Y=0
                                // 残りは steppingFactor はマイナス１
                                if (steppingFactor > 1)
                                {
                                    // Example: factor 4 leaves this sub-line as one (X, 0) step
                                    // with factor 1 and the inserted sub-line with factor 3.
                                    steppingFactor--;

                                    // All sub-line geometry in this method is updated in step
                                    // coordinates, while the main-line paths above use stitch
                                    // coordinates.
                                    subLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                    subLine.LineSteppingYInStitches = 0;
                                    subLine.SteppingFactor = 1;
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.Step);

                                    // The new sub-line is inserted from the current one with the
                                    // full X/Y step and the decremented factor. Since the
                                    // iteration runs over a snapshot, it is not itself visited.
                                    ITableItemShapeLineViewModel newSubLine = Shaping.ShapeLineBusiness.InsertSubLine
                                    (
                                        subLine,
                                        true,
                                        shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical,
                                        lineSteppingXInStitches,
                                        lineSteppingYInStitches,
                                        steppingFactor
                                    );
                                    newSubLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                    newSubLine.LineSteppingYInStitches = lineSteppingYInStitches;
                                    newSubLine.SteppingFactor = steppingFactor;
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newSubLine, CoordinateType.Step);
                                }
                                else
                                {
                                    // Factor 0 or 1 with the suppress flag: one step with Y set to
                                    // 0 and the factor kept as is.
                                    subLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                    subLine.LineSteppingYInStitches = 0;
                                    subLine.SteppingFactor = steppingFactor;
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.Step);
                                }
                            }
                            else
                            {
                                // Without the flag, the hand-knitting values map one to one onto
                                // the stepping values.
                                subLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                subLine.LineSteppingYInStitches = lineSteppingYInStitches;
                                subLine.SteppingFactor = steppingFactor;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.Step);
                            }

                            #endregion
                        }
                    }
                }
            }
        }

        // Cleared before the final call so that the whole-shape update below runs with
        // IgnoreUpdate at None.
        Shaping.IgnoreUpdate = Ignore.None;

        // One shape-wide update after all lines and inserted sub-lines are in place.
        Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
    }

    /// <summary>
    /// Same line walk and conversion as ChangeTypeHandKnittingToStitches, but the shape switches to
    /// step input and most geometry updates use step coordinates. A main line without sub-lines
    /// also never touches SteppingPresetViewModel. One exception remains: a flagged main line with
    /// factor 0 or 1 is still refreshed in stitch coordinates.
    /// </summary>
    private void ChangeTypeHandKnittingToSteps(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Set before the loops and reset only after them, so every per-line update in this method
        // runs under CalculationAndRasterize.
        Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

        SingleShapeDataViewModel = singleShapeDataViewModel;
        SingleShapeDataViewModel.ShapeInputType = ShapeInputType.Steps;

        foreach (var shapeElementDataViewModel in SingleShapeDataViewModel.ShapeElementCollection)
        {
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
            {
                if (shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical
                    && lineLocation == LineLocation.RightHalf)
                {
                    break;
                }

                foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection
                             .Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation)
                             .OrderBy(sl => sl.SortIndex)
                             .ToList())
                {
                    if (!mainLine.SubTableItemShapeLineCollection.Any())
                    {
                        #region MainLine

                        // Truncating casts as in the stitches conversion: X as is, and courses
                        // times two.
                        int lineSteppingXInStitches = (int)mainLine.LineHandKnittingXInStitches;
                        int lineSteppingYInStitches = (int)(mainLine.LineHandKnittingYInCourses * 2);

                        ushort steppingFactor = mainLine.SteppingFactorHandKnitting;
                        // For a flagged main line with factor above 1, the same split as in the
                        // stitches path is made: an X-only segment, an X-only sub-line with factor
                        // 1, then the full step with factor − 1.
                        if (mainLine.IsHandKnittingSuppressFirstYForSubLine)
                        {
                            mainLine.IsHandKnittingSubstitutionRowForSubLine = false;
                            if (steppingFactor > 1)
                            {
                                mainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                                steppingFactor--;

                                mainLine.LineSizeXInStitches = lineSteppingXInStitches;
                                mainLine.LineSizeYInStitches = 0;
                                // Here the reduced main line and the first inserted sub-line are
                                // refreshed in step coordinates, unlike the stitch coordinates
                                // used in the stitches conversion.
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.Step);

                                ITableItemShapeLineViewModel newMainLine = Shaping.ShapeLineBusiness.InsertSubLine
                                (
                                    mainLine,
                                    true,
                                    shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical,
                                    lineSteppingXInStitches,
                                    0,
                                    1
                                );
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newMainLine, CoordinateType.Step);

                                newMainLine = Shaping.ShapeLineBusiness.InsertSubLine
                                (
                                    newMainLine,
                                    true,
                                    shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical,
                                    lineSteppingXInStitches,
                                    lineSteppingYInStitches,
                                    steppingFactor
                                );
                                newMainLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                newMainLine.LineSteppingYInStitches = lineSteppingYInStitches;
                                newMainLine.SteppingFactor = steppingFactor;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newMainLine, CoordinateType.Step);
                            }
                            else
                            {
                                // Factor 0 or 1 with the suppress flag: Y is forced to 0 and the
                                // geometry update uses stitch coordinates.
                                mainLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                mainLine.LineSteppingYInStitches = 0;
                                mainLine.SteppingFactor = steppingFactor;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.Stitch);
                            }
                        }
                        else
                        {
                            // Only the stepping values and factor are written here; the stepping
                            // preset values set in the stitches conversion are left untouched.
                            mainLine.LineSteppingXInStitches = lineSteppingXInStitches;
                            mainLine.LineSteppingYInStitches = lineSteppingYInStitches;
                            mainLine.SteppingFactor = steppingFactor;
                            Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.Step);
                        }

                        #endregion
                    }
                    else
                    {
                        // The per-sub-line handling from here on is identical to the stitches
                        // conversion, including the step-coordinate updates.
                        mainLine.ShapeCurveTypeForMainLine =
                            ShapeCurveType.UserDefined; // 最初はメインラインを基点に形状を作る

                        foreach (var subLine in mainLine.SubTableItemShapeLineCollection
                                     .OrderBy(sl => sl.SortIndex).ToList())
                        {
                            #region SubLine

                            // X is truncated and courses are doubled before the int cast.
                            int lineSteppingXInStitches = (int)subLine.LineHandKnittingXInStitches;
                            int lineSteppingYInStitches = (int)(subLine.LineHandKnittingYInCourses * 2);
                            ushort steppingFactor = subLine.SteppingFactorHandKnitting;
                            // A flagged sub-line with factor above 1 becomes a Y-0 step with
                            // factor 1 plus an inserted step repeated factor − 1 times. Without
                            // the flag, or with factor 1, no line is added.
                            if (subLine.IsHandKnittingSuppressFirstYForSubLine)
                            {
                                // １回目は Y=0
                                // 残りは steppingFactor はマイナス１
                                if (steppingFactor > 1)
                                {
                                    steppingFactor--;

                                    subLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                    subLine.LineSteppingYInStitches = 0;
                                    subLine.SteppingFactor = 1;
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.Step);

                                    ITableItemShapeLineViewModel newSubLine = Shaping.ShapeLineBusiness.InsertSubLine
                                    (
                                        subLine,
                                        true,
                                        shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical,
                                        lineSteppingXInStitches,
                                        lineSteppingYInStitches,
                                        steppingFactor
                                    );
                                    newSubLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                    newSubLine.LineSteppingYInStitches = lineSteppingYInStitches;
                                    newSubLine.SteppingFactor = steppingFactor;
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newSubLine, CoordinateType.Step);
                                }
                                else
                                {
                                    subLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                    subLine.LineSteppingYInStitches = 0;
                                    subLine.SteppingFactor = steppingFactor;
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.Step);
                                }
                            }
                            else
                            {
                                subLine.LineSteppingXInStitches = lineSteppingXInStitches;
                                subLine.LineSteppingYInStitches = lineSteppingYInStitches;
                                subLine.SteppingFactor = steppingFactor;
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.Step);
                            }

                            #endregion
                        }
                    }
                }
            }
        }

        Shaping.IgnoreUpdate = Ignore.None;

        Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
    }

    /// <summary>
    /// Reverse conversion from stepping values to hand-knitting values. It runs two passes per
    /// shape element. The first copies values onto every main line or sub-line in every location.
    /// The second, per LineLocation, refreshes geometry in hand-knitting coordinates and adds a
    /// line with X 0 and factor 1 after each flagged line.
    /// </summary>
    private void ChangeTypeStepsToHandKnitting(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Unlike the other two methods, the view model is stored before IgnoreUpdate is set;
        // nothing is updated in between.
        SingleShapeDataViewModel = singleShapeDataViewModel;
        Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

        // The input type is set inside this loop after the first pass, so it is already
        // HandKnitting when the second pass of the first element runs.
        foreach (IShapeElementDataViewModel shapeElementDataViewModel in SingleShapeDataViewModel.ShapeElementCollection)
        {
            bool isVerticalMirror =
                shapeElementDataViewModel.GeometryMirrorType == MirrorKind.Vertical;

            // This pass has no LineLocation filter and no mirror check, so right-half lines of
            // vertically mirrored elements get their hand-knitting values copied too.
            foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection
                         .Where(sl => sl.IsMainLine)
                         .OrderBy(sl => sl.SortIndex))
            {
                var subLines = mainLine.SubTableItemShapeLineCollection
                    .OrderBy(sl => sl.SortIndex)
                    .ToList();
                if (subLines.Any())
                {
                    foreach (var subLine in subLines)
                    {
                        // X is copied unchanged and the factor moves to
                        // SteppingFactorHandKnitting.
                        double lineHandKnittingXInStitches = subLine.LineSteppingXInStitches;
                        // Stitch rows are halved into courses with floating-point division, so odd
                        // values give half courses. For example, 5 gives 2.5, which doubles back
                        // to 5 when converting to stitches.
                        double lineHandKnittingYInStitches = subLine.LineSteppingYInStitches / 2.0;
                        ushort steppingFactorHandKnitting = subLine.SteppingFactor;

                        subLine.LineHandKnittingXInStitches = lineHandKnittingXInStitches;
                        subLine.LineHandKnittingYInCourses = lineHandKnittingYInStitches;
                        subLine.SteppingFactorHandKnitting = steppingFactorHandKnitting;
                    }
                }
                else
                {
                    // A main line without sub-lines holds its own stepping values, so the same X,
                    // Y/2 and factor copy is applied to it directly.
                    double lineHandKnittingXInStitches = mainLine.LineSteppingXInStitches;
                    double lineHandKnittingYInStitches = mainLine.LineSteppingYInStitches / 2.0;
                    ushort steppingFactorHandKnitting = mainLine.SteppingFactor;

                    mainLine.LineHandKnittingXInStitches = lineHandKnittingXInStitches;
                    mainLine.LineHandKnittingYInCourses = lineHandKnittingYInStitches;
                    mainLine.SteppingFactorHandKnitting = steppingFactorHandKnitting;
                }
            }

            // Assigned again for each element; once the loop has run, the shape is always in
            // hand-knitting input.
            SingleShapeDataViewModel.ShapeInputType = ShapeInputType.HandKnitting;

            #region 点を定義する

            // As in the other conversions, break ends the location loop at RightHalf for a
            // vertically mirrored element, so those lines get no geometry refresh here.
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
            {
                if (isVerticalMirror && lineLocation == LineLocation.RightHalf)
                {
                    break;
                }

                // Main lines are enumerated straight from the collection here without ToList,
                // while InsertMainLine further down adds lines to this element.
                foreach (var mainLine in shapeElementDataViewModel.TableItemShapeLineCollection
                             .Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation)
                             .OrderBy(sl => sl.SortIndex))
                {
                    var subLines = mainLine.SubTableItemShapeLineCollection
                        .OrderBy(sl => sl.SortIndex)
                        .ToList();

                    if (subLines.Any())
                    {
                        foreach (var subLine in subLines)
                        {
                            // Geometry is recomputed from the hand-knitting values copied in the
                            // first pass.
                            Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, CoordinateType.HandKnitting);

                            #region 1回目は編み棒が下向きなので の編み目の内側に描画する点

                            // For a flagged sub-line, Y is derived back from courses at two rows
                            // per course, truncated: 1.5 courses gives 3.
                            if (subLine.IsHandKnittingSuppressFirstYForSubLine)
                            {
                                // 前
                                int lineSteppingYInStitchesForAddedSubLine = (int)(subLine.LineHandKnittingYInCourses * 2);
                                // Adds a sub-line with X 0, that Y and factor 1. This call passes
                                // false as the second argument, where the stitch and step
                                // conversions pass true.
                                Shaping.ShapeLineBusiness.InsertSubLine
                                (
                                    subLine,
                                    false,
                                    isVerticalMirror,
                                    0,
                                    lineSteppingYInStitchesForAddedSubLine,
                                    1
                                );
                            }

                            #endregion
                        }
                    }
                    else
                    {
                        // A main line without sub-lines gets its geometry recomputed in
                        // hand-knitting coordinates from the values copied in the first pass.
                        Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(mainLine, CoordinateType.HandKnitting);

                        #region 1回目は編み棒が下向きなので の編み目の内側に描画する点

                        // A flagged main line with no sub-lines gets an extra main line, because
                        // there is no sub-line collection in use to add to.
                        if (mainLine.IsHandKnittingSuppressFirstYForSubLine)
                        {
                            // 前
                            int lineSteppingYInStitchesForAddedSubLine = (int)(mainLine.LineHandKnittingYInCourses * 2);
                            // Inserted into this element at the same LineLocation, next to
                            // mainLine, with X 0, Y of courses × 2 and factor 1.
                            Shaping.ShapeLineBusiness.InsertMainLine
                            (
                                shapeElementDataViewModel,
                                mainLine,
                                false,
                                lineLocation,
                                0,
                                lineSteppingYInStitchesForAddedSubLine,
                                1
                            );
                        }

                        #endregion
                    }
                }
            }

            #endregion
        }

        // Reset after both passes over all elements, before the one shape-wide update.
        Shaping.IgnoreUpdate = Ignore.None;

        // Recalculates the whole shape once, now in hand-knitting input.
        Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
    }
}
