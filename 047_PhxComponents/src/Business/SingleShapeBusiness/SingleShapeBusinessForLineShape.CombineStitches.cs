/*
 * Merges several main shape lines into one target main line by rebuilding each source line, or
 * each of its sub-lines, as a new sub-line of the target. When mirroring is requested, it repeats
 * the same work on the mirrored counterparts. Each insert goes through Shaping.ShapeLineBusiness,
 * and the new sub-line is then found again as the last sub-line by SortIndex, so the target's
 * sub-lines follow the order of the source list. When the preset check passes, the merged
 * sub-lines are turned into percentage base points and checked with a polyline approximation to
 * decide whether the target becomes a PresetStepping curve. Fully merged source lines are passed
 * to the knitting range, shape mark, gore and control dimensioning handlers before they are
 * removed.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.Algorithms.IntLines;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Business.SingleShapeBusiness
{
    /// <summary>
    /// Provides methods for executing some shape interior functions for 
    /// single shaping special to line shapes in ISingleShapeBusinessForLineShape interface.
    /// </summary>
    internal partial class SingleShapeBusinessForLineShape :
        SingleShapeBusinessBase,
        ISingleShapeBusinessForLineShape
    {
        #region Stiches

        /// <summary>
        /// Combines the lines type stitches.
        /// </summary>
        private void CombineMaineLinesTypeStitches(
            ITableItemShapeLineViewModel targetMainLine,
            List<ITableItemShapeLineViewModel> combineMainLines,
            bool mirrored,
            Dictionary<ushort, Position<int>> startPositions)
        {
            // The target is put first so its own geometry becomes the first sub-lines of the
            // merged line. This insert changes the caller's list.
            combineMainLines.Insert(0, targetMainLine);

            // parentMainLine is the sub-line after which the next insert happens. It moves to each
            // newly inserted sub-line, so the inserts keep appending in order.
            ITableItemShapeLineViewModel parentMainLine = targetMainLine;
            // The mirrored target may be null, so every mirrored step checks it together with the
            // mirrored flag.
            ITableItemShapeLineViewModel parentMirroredMainLine = targetMainLine.ShapeLineMirroredViewModel;

            // Collects only source lines whose merge went through. They are removed at the very
            // end, after the handlers have seen them.
            List<ITableItemShapeLineViewModel> mainLineToRemove = new();

            // Evaluated before the loop changes any line. Its result decides after the loop
            // whether the preset stepping conversion runs at all.
            bool canLinesBeCombined = CanLinesBeCombinedAsWithPresetSteppings(combineMainLines, mirrored);

            foreach (ITableItemShapeLineViewModel combineMainLine in combineMainLines)
            {
                bool combine = true;

                // Lines that already have sub-lines are merged one sub-line at a time. Plain lines
                // are handled in the else branch as a single segment each.
                if (combineMainLine.SubTableItemShapeLineCollection.Any())
                {
                    // For the target nothing is copied: its existing sub-lines stay and its curve
                    // type becomes UserDefined. The next insert then follows its last sub-line by
                    // SortIndex.
                    if (combineMainLine.Key.Key == targetMainLine.Key.Key)
                    {
                        combineMainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;

                        if ((bool)mirrored && parentMirroredMainLine != null)
                        {
                            parentMirroredMainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                        }

                        parentMainLine = combineMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
                    }
                    else
                    {
                        // Both arrays are ordered by SortIndex so index i on the main side pairs
                        // with index i on the mirrored side. Without mirroring, the mirrored array
                        // is empty.
                        ITableItemShapeLineViewModel[] subLines = combineMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToArray();
                        ITableItemShapeLineViewModel[] mirroredSubLines = combineMainLine.ShapeLineMirroredViewModel != null && mirrored ? combineMainLine.ShapeLineMirroredViewModel.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToArray() : Array.Empty<ITableItemShapeLineViewModel>();

                        // A source line whose mirrored sub-line count differs is skipped whole.
                        // The continue also bypasses the removal list, so that line stays
                        // untouched.
                        if (mirrored && subLines.Length != mirroredSubLines.Length)
                            continue;

                        // Records the sub-lines created for this source line, so they can be
                        // removed from the target again if a later insert fails.
                        List<ITableItemShapeLineViewModel> insertedSubLines = new();
                        for (int i = 0; i < subLines.Length; i++)
                        {
                            ITableItemShapeLineViewModel subLine = subLines[i];

                            // When the insert fails, combine is cleared so the source sub-lines
                            // are not removed and the source line is not deleted. Sub-lines
                            // inserted before the failure are removed from the target again and
                            // the merge stops.
                            if (!Shaping.ShapeLineBusiness.InsertSubLine(parentMainLine, true, mirrored))
                            {
                                combine = false;
                                Shaping.ShapeLineBusiness.Remove(insertedSubLines);

                                break;
                            }

                            // The just-inserted sub-line is found as the last target sub-line by
                            // SortIndex. It becomes the insert point for the next one.
                            parentMainLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
                            insertedSubLines.Add(parentMainLine);

                            // The clone overwrites the whole data item, including the mirrored
                            // key. The new sub-line's own mirror link is therefore saved first and
                            // written back after the copy, so the key from the source data does
                            // not replace it.
                            Key16 shapeLineMirroredKey = parentMainLine.ShapeLineMirroredKey;

                            subLine.DataItem.PhxClone().CopyTo(parentMainLine.DataItem);
                            parentMainLine.ShapeLineMirroredKey = shapeLineMirroredKey;

                            // A copied sub-line whose function type differs from the target's
                            // function type is marked as not dynamic.
                            if (parentMainLine.ShapeLineFunctionType != targetMainLine.ShapeLineFunctionType)
                            {
                                parentMainLine.IsDynamicLineFunction = false;
                            }

                            HandleCombinedAttributes(subLine, parentMainLine);

                            // Geometry is refreshed in step coordinates only once, after the last
                            // sub-line of this source line has been copied.
                            if (i == subLines.Length - 1)
                            {
                                Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(parentMainLine, CoordinateType.Step);
                            }

                            // The mirrored side has no insert call of its own here. It uses the
                            // last mirrored sub-line of the mirrored target, read right after the
                            // main-side InsertSubLine call that was given the mirrored flag.
                            if ((bool)mirrored && parentMirroredMainLine != null)
                            {
                                ITableItemShapeLineViewModel mirroredSubLine = mirroredSubLines[i];
                                ITableItemShapeLineViewModel newMirroredSubLine = parentMirroredMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();

                                shapeLineMirroredKey = newMirroredSubLine.ShapeLineMirroredKey;

                                mirroredSubLine.DataItem.PhxClone().CopyTo(newMirroredSubLine.DataItem);
                                newMirroredSubLine.ShapeLineMirroredKey = shapeLineMirroredKey;

                                if (newMirroredSubLine.ShapeLineFunctionType != parentMirroredMainLine.ShapeLineFunctionType)
                                {
                                    newMirroredSubLine.IsDynamicLineFunction = false;
                                }

                                // With mirrored attributes, the mirrored copy takes its attributes
                                // from the new main-side sub-line. Otherwise they are merged from
                                // the source's own mirrored sub-line.
                                if (targetMainLine.ShapeElementDataViewModel.AttributesMirrorType == Data.PatternData.MirrorKind.Mirrored)
                                {
                                    parentMainLine.DataItem.CopyAttributesTo(newMirroredSubLine.DataItem);
                                }
                                else
                                {
                                    HandleCombinedAttributes(mirroredSubLine, newMirroredSubLine);
                                }

                                if (i == subLines.Length - 1)
                                {
                                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newMirroredSubLine, CoordinateType.Step);
                                }
                            }
                        }

                        // On success, the copied sub-lines are removed from the source line. On
                        // failure, the outer loop stops, so no later source line is merged or
                        // queued for removal.
                        if (combine)
                        {
                            Shaping.ShapeLineBusiness.Remove(combineMainLine.SubTableItemShapeLineCollection);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // The source line's leftover stepping, read below only when non-zero, is
                    // turned into one extra sub-line after this segment. The copied sub-line
                    // itself has its remainders cleared.
                    int lineSteppingXInStitches = 0;
                    int lineSteppingYInStitches = 0;
                    int mLineSteppingXInStitches = 0;
                    int mLineSteppingYInStitches = 0;

                    if (combineMainLine.LineSteppingRemainingXInStitches != 0)
                    {
                        lineSteppingXInStitches = combineMainLine.LineSteppingRemainingXInStitches;
                    }

                    if (combineMainLine.LineSteppingRemainingYInStitches != 0)
                    {
                        lineSteppingYInStitches = combineMainLine.LineSteppingRemainingYInStitches;
                    }

                    // A failed insert stops the whole merge. combine stays true, but the break
                    // skips the removal list, so this line and all later lines are kept.
                    if (!Shaping.ShapeLineBusiness.InsertSubLine(parentMainLine, true, mirrored))
                    {
                        break;
                    }

                    // As in the sub-line branch, the new sub-line is the last target sub-line by
                    // SortIndex.
                    parentMainLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();

                    // For the target no data is copied into the new sub-line; only the target's
                    // curve type is set to UserDefined.
                    if (combineMainLine.Key.Key == targetMainLine.Key.Key)
                    {
                        combineMainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                    }
                    else
                    {
                        // The new sub-line's mirror link survives the clone. Its grading point and
                        // remainders are then reset, because any remainder is rebuilt as a
                        // separate sub-line further down.
                        Key16 shapeLineMirroredKey = parentMainLine.ShapeLineMirroredKey;

                        combineMainLine.DataItem.PhxClone().CopyTo(parentMainLine.DataItem);
                        parentMainLine.ShapeLineMirroredKey = shapeLineMirroredKey;

                        parentMainLine.GradingPointKey = Key16.Empty;
                        parentMainLine.LineSteppingRemainingXInStitches = 0;
                        parentMainLine.LineSteppingRemainingYInStitches = 0;
                    }

                    if (parentMainLine.ShapeLineFunctionType != targetMainLine.ShapeLineFunctionType)
                    {
                        parentMainLine.IsDynamicLineFunction = false;
                    }

                    // Knitting range placements and shape mark keys are stripped from the new
                    // sub-line. ToList gives a snapshot, so removing items does not change the
                    // collection being looped over. The source lines themselves go to
                    // HandleKnittingRanges and HandleShapeMarks at the end.
                    foreach (IKnittingRangePlacementDataViewModel knittingRangePlacementData in parentMainLine.KnittingRangePlacementCollection.ToList())
                    {
                        parentMainLine.RemoveKnittingRangePlacementData(knittingRangePlacementData.KnittingRangePlacementData);
                    }

                    if (parentMainLine.DataItem.ShapeMarkKeys.Any())
                    {
                        parentMainLine.DataItem.ShapeMarkKeys = Array.Empty<Key16>();
                    }

                    HandleCombinedAttributes(combineMainLine, parentMainLine);
                    ITableItemShapeLineViewModel mirroredCombineMainLine = combineMainLine.ShapeLineMirroredViewModel;
                    ITableItemShapeLineViewModel parentMirroredLine = null;

                    // Mirrored work runs only when mirroring is on and both the source line and
                    // the target have a mirrored partner.
                    if (mirrored && mirroredCombineMainLine != null && parentMirroredMainLine != null)
                    {
                        // The mirrored remainder is read from mirroredCombineMainLine.
                        if (mirroredCombineMainLine.LineSteppingRemainingXInStitches != 0)
                        {
                            mLineSteppingXInStitches = mirroredCombineMainLine.LineSteppingRemainingXInStitches;
                        }

                        if (mirroredCombineMainLine.LineSteppingRemainingYInStitches != 0)
                        {
                            mLineSteppingYInStitches = mirroredCombineMainLine.LineSteppingRemainingYInStitches;
                        }

                        // The new mirrored sub-line is taken as the last sub-line by SortIndex of
                        // the mirrored target after the main-side insert.
                        parentMirroredLine = parentMirroredMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();

                        // Same target check as on the main side, but against the mirrored target's
                        // key.
                        if (mirroredCombineMainLine.Key.Key == parentMirroredMainLine.Key.Key)
                        {
                            mirroredCombineMainLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                        }
                        else
                        {
                            Key16 shapeLineMirroredKey = parentMirroredLine.ShapeLineMirroredKey;

                            mirroredCombineMainLine.DataItem.PhxClone().CopyTo(parentMirroredLine.DataItem);
                            parentMirroredLine.ShapeLineMirroredKey = shapeLineMirroredKey;

                            parentMirroredLine.GradingPointKey = Key16.Empty;
                            parentMirroredLine.LineSteppingRemainingXInStitches = 0;
                            parentMirroredLine.LineSteppingRemainingYInStitches = 0;
                        }

                        if (parentMirroredLine.ShapeLineFunctionType != parentMirroredMainLine.ShapeLineFunctionType)
                        {
                            parentMirroredLine.IsDynamicLineFunction = false;
                        }

                        // Same stripping of ranges and mark keys as on the main side.
                        foreach (IKnittingRangePlacementDataViewModel knittingRangePlacementData in parentMirroredLine.KnittingRangePlacementCollection.ToList())
                        {
                            parentMirroredLine.RemoveKnittingRangePlacementData(knittingRangePlacementData.KnittingRangePlacementData);
                        }

                        if (parentMirroredLine.DataItem.ShapeMarkKeys.Any())
                        {
                            parentMirroredLine.DataItem.ShapeMarkKeys = Array.Empty<Key16>();
                        }

                        // Unlike the main side, the mirrored sub-line also has its table shape
                        // marks removed.
                        foreach (ITableItemShapeMarkViewModel tableItemShapeMarkViewModel in parentMirroredLine.TableItemShapeMarkCollection.ToList())
                        {
                            parentMirroredLine.RemoveTableItemShapeMark(tableItemShapeMarkViewModel);
                        }

                        // Same attribute rule as in the sub-line branch: either copy from the
                        // main-side copy or merge from the mirrored source.
                        if (targetMainLine.ShapeElementDataViewModel.AttributesMirrorType == Data.PatternData.MirrorKind.Mirrored)
                        {
                            parentMainLine.DataItem.CopyAttributesTo(parentMirroredLine.DataItem);
                        }
                        else
                        {
                            HandleCombinedAttributes(mirroredCombineMainLine, parentMirroredLine);
                        }
                    }

                    // Geometry is refreshed from steps before any remainder sub-line is added, so
                    // that sub-line is cloned from the updated segment.
                    Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(parentMainLine, ShapeInputType.Steps);

                    // A non-zero remainder becomes one extra sub-line cloned from the segment just
                    // built. If this insert fails, the merge stops and the line is not queued for
                    // removal.
                    if (lineSteppingXInStitches != 0 || lineSteppingYInStitches != 0)
                    {
                        if (!Shaping.ShapeLineBusiness.InsertSubLine(parentMainLine, true, mirrored))
                        {
                            break;
                        }

                        ITableItemShapeLineViewModel newLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();

                        Key16 mirroredShapeLineKey = newLine.ShapeLineMirroredKey;

                        parentMainLine.DataItem.PhxClone().CopyTo(newLine.DataItem);
                        newLine.ShapeLineMirroredKey = mirroredShapeLineKey;

                        // With both parts non-zero, the remainder is kept as one step with factor
                        // 1, for example (2, 5). With one part zero, it becomes a unit step
                        // repeated, for example X = -3 gives stepping (-1, 0) with SteppingFactor
                        // 3.
                        if (lineSteppingXInStitches != 0 && lineSteppingYInStitches != 0)
                        {
                            newLine.LineSteppingXInStitches = lineSteppingXInStitches;
                            newLine.LineSteppingYInStitches = lineSteppingYInStitches;
                            newLine.SteppingFactor = 1;
                        }
                        else if (lineSteppingYInStitches == 0)
                        {
                            newLine.LineSteppingXInStitches = Math.Sign(lineSteppingXInStitches);
                            newLine.LineSteppingYInStitches = 0;
                            newLine.SteppingFactor = (ushort)Math.Abs(lineSteppingXInStitches);
                        }
                        else if (lineSteppingXInStitches == 0)
                        {
                            newLine.LineSteppingYInStitches = Math.Sign(lineSteppingYInStitches);
                            newLine.LineSteppingXInStitches = 0;
                            newLine.SteppingFactor = (ushort)Math.Abs(lineSteppingYInStitches);
                        }

                        Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newLine, ShapeInputType.Steps);

                        // Later inserts go after the remainder sub-line.
                        parentMainLine = newLine;
                    }

                    // The mirrored remainder has no separate InsertSubLine call. It is written to
                    // the last mirrored sub-line by SortIndex, and only when a mirrored segment
                    // was built above.
                    if (mLineSteppingXInStitches != 0 || mLineSteppingYInStitches != 0)
                    {
                        if (parentMirroredLine != null)
                        {
                            ITableItemShapeLineViewModel newMirroredMainLine = parentMirroredMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
                            Key16 shapeLineMirroredKey = newMirroredMainLine.ShapeLineMirroredKey;

                            parentMirroredLine.DataItem.PhxClone().CopyTo(newMirroredMainLine.DataItem);
                            newMirroredMainLine.ShapeLineMirroredKey = shapeLineMirroredKey;

                            if (mLineSteppingXInStitches != 0 && mLineSteppingYInStitches != 0)
                            {
                                newMirroredMainLine.LineSteppingXInStitches = mLineSteppingXInStitches;
                                newMirroredMainLine.LineSteppingYInStitches = mLineSteppingYInStitches;
                                newMirroredMainLine.SteppingFactor = 1;
                            }
                            else if (mLineSteppingYInStitches == 0)
                            {
                                newMirroredMainLine.LineSteppingXInStitches = Math.Sign(mLineSteppingXInStitches);
                                newMirroredMainLine.LineSteppingYInStitches = 0;
                                newMirroredMainLine.SteppingFactor = (ushort)Math.Abs(mLineSteppingXInStitches);
                            }
                            else if (mLineSteppingXInStitches == 0)
                            {
                                newMirroredMainLine.LineSteppingYInStitches = Math.Sign(mLineSteppingYInStitches);
                                newMirroredMainLine.LineSteppingXInStitches = 0;
                                newMirroredMainLine.SteppingFactor = (ushort)Math.Abs(mLineSteppingYInStitches);
                            }

                            Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(newMirroredMainLine, ShapeInputType.Steps);
                        }
                    }
                }

                // The target itself is excluded. Any other source line that reaches this point
                // with combine still true is queued for removal.
                if (combine && combineMainLine != targetMainLine)
                {
                    mainLineToRemove.Add(combineMainLine);
                }
            }

            if (canLinesBeCombined)
            {
                // The target's stepping becomes the signed sum of all its sub-line sizes, and the
                // mirrored target gets the same totals.
                int totalSizeInStitchesX = targetMainLine.SubTableItemShapeLineCollection.Sum(sl => sl.LineSizeXInStitches);
                int totalSizeInStitchesY = targetMainLine.SubTableItemShapeLineCollection.Sum(sl => sl.LineSizeYInStitches);

                targetMainLine.LineSteppingXInStitches = totalSizeInStitchesX;
                targetMainLine.LineSteppingYInStitches = totalSizeInStitchesY;

                if ((bool)mirrored && parentMirroredMainLine != null)
                {
                    parentMirroredMainLine.LineSteppingXInStitches = totalSizeInStitchesX;
                    parentMirroredMainLine.LineSteppingYInStitches = totalSizeInStitchesY;
                }

                ITableItemShapeLineViewModel refLine;

                // The reference line is the first sub-line in collection order when the total Y is
                // positive, otherwise the last. This is the end examined for a bind-off step.
                if (totalSizeInStitchesY > 0)
                {
                    refLine = targetMainLine.SubTableItemShapeLineCollection.First();
                }
                else
                {
                    refLine = targetMainLine.SubTableItemShapeLineCollection.Last();
                }

                // A flat reference line wider than one stitch becomes a fixed bind-off of that
                // width, unless curve bind-off is already allowed. For example, size (-4, 0) gives
                // a bind-off width of 4.
                if (refLine.LineSizeYInStitches == 0
                    && Math.Abs(refLine.LineSizeXInStitches) > 1
                    && !targetMainLine.CurveParameterForMainLine.IsCurveBindOffAllowed)
                {
                    refLine.IsInsertedByBindOffForSubLine = true;

                    targetMainLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                    targetMainLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                    targetMainLine.CurveParameterForMainLine.BindOffWidthInStitches = Math.Abs(refLine.LineSizeXInStitches);

                    if ((bool)mirrored && parentMirroredMainLine != null)
                    {
                        ITableItemShapeLineViewModel refMirroredLine = totalSizeInStitchesY > 0 ? parentMirroredMainLine.SubTableItemShapeLineCollection.First() : parentMirroredMainLine.SubTableItemShapeLineCollection.Last();
                        refMirroredLine.IsInsertedByBindOffForSubLine = true;

                        parentMirroredMainLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        parentMirroredMainLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        parentMirroredMainLine.CurveParameterForMainLine.BindOffWidthInStitches = Math.Abs(refMirroredLine.LineSizeXInStitches);
                    }
                }

                // The bind-off sub-line is kept out of the base-point shape: its width is
                // subtracted from the X base, and the loop below skips it.
                ITableItemShapeLineViewModel bindOffBaseLine = targetMainLine.SubTableItemShapeLineCollection.FirstOrDefault(sl => sl.IsInsertedByBindOffForSubLine);
                int bindOffBaseLineSizeX = bindOffBaseLine == null ? 0 : Math.Abs(bindOffBaseLine.LineSizeXInStitches);

                int baseSizeX = Math.Abs(totalSizeInStitchesX) - bindOffBaseLineSizeX;
                int baseSizeY = Math.Abs(totalSizeInStitchesY);
                List<Position<int>> mainPoints = new();
                int currentSizeX = 0;
                int currentSizeY = 0;

                // The start point is the corner where the line begins in percent space. X is 0 for
                // a negative X total and 100 otherwise; Y is 0 for a positive Y total and 100
                // otherwise.
                mainPoints.Add(new(totalSizeInStitchesX < 0 ? 0 : 100, totalSizeInStitchesY > 0 ? 0 : 100));

                // Example with totals X = 8, Y = 4 and sub-lines (3, 2) then (5, 2). The start is
                // (100, 0). The first sub-line gives 38 and 50 percent, so (62, 50). The second
                // gives (0, 100).
                foreach (ITableItemShapeLineViewModel baseLine in targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
                {
                    if (!baseLine.IsInsertedByBindOffForSubLine)
                    {
                        currentSizeX += Math.Abs(baseLine.LineSizeXInStitches);
                        currentSizeY += Math.Abs(baseLine.LineSizeYInStitches);

                        // Each cumulative size becomes a rounded percentage of the base size. For
                        // example, 3 of 8 stitches gives 38. A base size of zero gives a
                        // percentage of zero.
                        int baseSizeXPercent = baseSizeX == 0 ? 0 : (int)Math.Round(100.0 * currentSizeX / baseSizeX, MidpointRounding.AwayFromZero);
                        int baseSizeYPercent = baseSizeY == 0 ? 0 : (int)Math.Round(100.0 * currentSizeY / baseSizeY, MidpointRounding.AwayFromZero);

                        Position<int> position = new(totalSizeInStitchesX < 0 ? baseSizeXPercent : 100 - baseSizeXPercent,
                            totalSizeInStitchesY > 0 ? baseSizeYPercent : 100 - baseSizeYPercent);

                        // Duplicate points are skipped. When the new point, the last point and the
                        // one before all share an X or all share a Y, the middle point lies on a
                        // straight run and is dropped before the new point is added.
                        if (mainPoints.Count <= 0 || mainPoints.Last() != position)
                        {
                            if (mainPoints.Count > 1)
                            {
                                if ((position.X == mainPoints.Last().X && position.X == mainPoints[mainPoints.Count - 2].X)
                                || (position.Y == mainPoints.Last().Y && position.Y == mainPoints[mainPoints.Count - 2].Y))
                                {
                                    mainPoints.Remove(mainPoints.Last());
                                }
                            }

                            mainPoints.Add(position);
                        }
                    }
                }

                // Both end points are dropped, so only interior base points remain. In the example
                // above, only (62, 50) is left.
                mainPoints.Remove(mainPoints.First());
                mainPoints.Remove(mainPoints.Last());

                // The sizes and segments below use only the non-bind-off sub-lines in SortIndex
                // order, matching how the points were built.
                ITableItemShapeLineViewModel[] mainLines = targetMainLine.SubTableItemShapeLineCollection
                    .Where(line => !line.IsInsertedByBindOffForSubLine)
                    .OrderBy(line => line.SortIndex)
                    .ToArray();

                long mainsizeInStitchesX = mainLines.Sum(sl => sl.LineSizeXInStitches);
                long mainsizeInStitchesY = mainLines.Sum(sl => sl.LineSizeYInStitches);
                RepeatedIntVector2d[] lineSizeSegments = null;

                IntVector2d lineSizeVector = new((int)mainsizeInStitchesX, (int)mainsizeInStitchesY);

                // With no non-bind-off sub-lines there are no segments, the approximation is not
                // run, and the target falls through to PresetStepping.
                lineSizeSegments = mainLines.Length > 0 ? new RepeatedIntVector2d[mainLines.Length] : null;

                if (lineSizeSegments != null)
                {
                    for (int i = 0; i < lineSizeSegments.Length; i++)
                    {
                        // Each segment is the sub-line's stepping vector. Its repeat count is the
                        // SteppingFactor when stepping X is 0, and 0 otherwise.
                        lineSizeSegments[i] = new(new(mainLines[i].LineSteppingXInStitches, mainLines[i].LineSteppingYInStitches),
                            mainLines[i].LineSteppingXInStitches == 0 ? mainLines[i].SteppingFactor : 0);
                    }
                }

                FloatVector2d[] presetBasePoints = null;

                if (mainPoints != null)
                {
                    int pointCount = mainPoints.Count;

                    if (pointCount > 0)
                    {
                        presetBasePoints = new FloatVector2d[pointCount];

                        for (int i = 0; i < presetBasePoints.Length; i++)
                        {
                            // Percent points are mapped back to fractions along the line according
                            // to the sign of each size. With positive X and Y sizes, (62, 50)
                            // becomes (0.38, 0.5).
                            float x = mainsizeInStitchesX > 0 ? 1.0f - mainPoints[i].X / 100.0f : mainPoints[i].X / 100.0f;
                            float y = mainsizeInStitchesY > 0 ? mainPoints[i].Y / 100.0f : 1.0f - mainPoints[i].Y / 100.0f;

                            presetBasePoints[i] = new(x, y);
                        }
                    }
                }

                bool lineSizesModified = false;

                if (lineSizeSegments != null)
                {
                    // The approximation receives the segments, the total size vector and the
                    // preset points. Any calculated repeat count that differs from the matching
                    // sub-line's SteppingFactor marks the line sizes as modified.
                    PolylineApproximationManager polylineApproximationManager = new(lineSizeSegments, lineSizeVector, presetBasePoints);
                    polylineApproximationManager.CalculateApproximation(out RepeatedIntVector2d[] calculatedLineSizeSegments);

                    for (int i = 0; i < calculatedLineSizeSegments.Length; i++)
                    {
                        if (mainLines[i].SteppingFactor != calculatedLineSizeSegments[i].RepeatCount)
                        {
                            lineSizesModified = true;

                            break;
                        }
                    }
                }

                // When the sizes changed, only the last sub-line's geometry is refreshed, and the
                // curve type set during the merge stays. Otherwise the target and its mirror
                // switch to PresetStepping, with the percent points as base points.
                if (lineSizesModified)
                {
                    ITableItemShapeLineViewModel lastSubLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).LastOrDefault();

                    if (lastSubLine != null)
                    {
                        Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(lastSubLine, ShapeInputType.Steps);
                    }
                }
                else
                {
                    targetMainLine.ShapeCurveTypeForMainLine = ShapeCurveType.PresetStepping;
                    // Each side receives its own ToArray copy of the points.
                    targetMainLine.CurveParameterForMainLine.PredefinedStepsBasePoints = mainPoints.ToArray();

                    if ((bool)mirrored && parentMirroredMainLine != null)
                    {
                        parentMirroredMainLine.ShapeCurveTypeForMainLine = ShapeCurveType.PresetStepping;
                        parentMirroredMainLine.CurveParameterForMainLine.PredefinedStepsBasePoints = mainPoints.ToArray();
                    }
                }
            }

            // The handlers run before Remove, while the merged source lines still exist. They also
            // receive the mirrored target and, for shape marks, the start positions.
            if (mainLineToRemove.Any())
            {
                HandleKnittingRanges(targetMainLine, mainLineToRemove, parentMirroredMainLine);
                HandleShapeMarks(targetMainLine, mainLineToRemove, parentMirroredMainLine, startPositions);
                HandleGoreData(targetMainLine, mainLineToRemove, parentMirroredMainLine);
                HandleControlDimensionings(targetMainLine, mainLineToRemove, parentMirroredMainLine);
            }

            // Called even when the list is empty; the target and any skipped or failed lines are
            // never in this list.
            Shaping.ShapeLineBusiness.Remove(mainLineToRemove);
        }
        #endregion
    }
}
