/*
 * Writes multi-step narrowing marks for a doubling start into one row's needle data. The
 * inside-shape ranges of a tube are processed in order: the first range gets left-side steps, the
 * last range gets right-side steps, and a single range gets both, split at its middle. Step marks
 * come from the start data, or, when none remain, from the injected multi-stepping calculator,
 * which works on halved positions; the new marks are added back to the start data. Each mark is
 * then walked away from a start needle, placed through
 * CalculateNarrowingPositionConsideringStepAutoMoveMode and written as form flags plus a
 * form-module key. Count, overlap and range problems are reported through AddError and do not stop
 * the loop, but a failed calculation returns before the row is written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.Business;

/// <summary>
/// Contains a Start pattern programming implementation
/// </summary>
internal partial class ReplaceStart : IReplaceStart
{
    #region Methoden
    /// <summary>
    /// Updates a start (MoSxxT) pattern. This can be a form module or a normal pattern line.
    /// </summary>
    public void SetMultiNarrowingKwInRow(List<PhxSpan<int>> insideShapeRangesOfTube, IRowData row, IStartData startData, IRegionizedModuleData startRegionizedModule, KeKey16 formModuleKey, bool isAlwaysCalculate, ushort stepWidthLeft, ushort stepWidthRight)
    {
        // The row state is used only to resolve positions for error messages and to look up
        // columns for stitches that could not be moved.
        IStateDataBase state = row.State;

        bool isFormModule = false /* other version: state.StateKind == StateKind.FormModule */;
        bool correctMode = true;
        int scale = 2;
        ushort stepWidthLeftM = startData.DoublingWidthLeft;
        ushort stepWidthRightM = startData.DoublingWidthRight;
        // Widths are halved to match the calculator's units, and integer division truncates: a
        // stepWidthLeft of 7 becomes 3. These halved widths are what the summed mark widths are
        // later compared with.
        stepWidthLeftM = (ushort)(stepWidthLeft / scale);
        stepWidthRightM = (ushort)(stepWidthRight / scale);
        FormFlags narrowFlags;

        // get references to the needle data
        INeedleDataFormModuleKeyRw keKeys = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
        // Both writable arrays cover the whole row and collect marks from every range. They are
        // stored back on the row only after the loop ends.
        INeedleDataFormFlagsRw formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

        // One calculator instance serves both the left and the right calculation of every range.
        ICalculateMultiSteppings instance = DependencyInjectionFactory.GetInstance<ICalculateMultiSteppings>();

        //low scale setpping if its a KW module
        KwLayer? kwLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

        // Process all individual tube areas within the whole region .
        for (int index = 0; index < insideShapeRangesOfTube.Count; index++)
        {
            PhxSpan<int> rangeInsideShape = insideShapeRangesOfTube[index];
            // With a single range, first and last are both true and that range carries both sides.
            // With several ranges, only index 0 gets left steps and only the last index gets right
            // steps; ranges in between get no marks and only take part in the overlap report.
            bool first = index == 0;
            bool last = index == insideShapeRangesOfTube.Count - 1;

            // The width per module defaults to 1. It divides the step width to get maxSteps and is
            // subtracted from every step distance below.
            int modulesStepsWidth = 1;
            if (startData.DoublingShapeOverlapWidthNarrowing != 0)
            {
                modulesStepsWidth = (int)startData.DoublingShapeOverlapWidthNarrowing;
            }

            int maxSteps;
            // lwmax stays -1 until the first left step is accepted and then holds that needle
            // index; right steps at or below it are rejected. It is reset for every range.
            int lwmax = -1;
            bool useNew = true;
            // Both collections are fresh for each range. items maps a needle index to the accepted
            // mark and is shared by the left and right pass, so a right step landing on a left
            // step's needle is reported as an overlap.
            List<int> overlappingStitches = [];
            SortedDictionary<int, IMultiStepNarrowingItemRef> items = [];
            IMultiStepNarrowingItemRef[] stepMarksL = null;
            IMultiStepNarrowingItemRef[] stepMarksR = null;
            IMultiStepNarrowingItemRef[] stepMarks;

            // In the single-range case, all marks of both sides are taken together and verified
            // against both halved widths.
            if (first && last)
            {
                stepMarks = [.. startData.MultiStepNarrowingItems];

                // The user is only asked when marks exist, recalculation is not forced, and
                // verification fails. With isAlwaysCalculate true, existing marks skip the check
                // and are used unchanged, because useNew then stays false.
                if (stepMarks.Length != 0 && !isAlwaysCalculate && !VerifyExistingNarrowingSteps(stepWidthLeftM, stepWidthRightM, stepMarks))
                {
                    if (PhxMessageBox.Show(TranslationManager.Translation["ReplaceStart_MsxBox_QueryKillNarrowingStepMarks"].ToString(),
                            TranslationManager.Translation["RegionManagementDialog_RemoveAllRegionsMessageHeadline"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // On Yes, every mark of both sides is deleted and the list is read again.
                        // On No, the marks that failed verification are kept and placed as they
                        // are.
                        stepMarks.ForEach(startData.DeleteMultiStepNarrowingItem);
                        stepMarks = [.. startData.MultiStepNarrowingItems];
                    }
                }

                // New marks are calculated only when no mark is left, so a partial set is never
                // topped up.
                useNew = stepMarks.Length == 0;
                // The side arrays are filled here for both sides. In the first-only and last-only
                // branches the other side's array stays null; it is never read, because the left
                // block requires first and the right block requires last.
                stepMarksL = stepMarks.Where(item => item.Side == MultiStepSide.Left).ToArray();
                stepMarksR = stepMarks.Where(item => item.Side == MultiStepSide.Right).ToArray();
            }
            else if (first)
            {
                stepMarksL = [.. startData.MultiStepNarrowingItems.Where(item => item.Side == MultiStepSide.Left)];

                // Only the left marks are verified here; the right width is passed as 0 so it
                // plays no part in the check.
                if (stepMarksL.Length != 0 && !isAlwaysCalculate && !VerifyExistingNarrowingSteps(stepWidthLeftM, 0, stepMarksL))
                {
                    if (PhxMessageBox.Show(TranslationManager.Translation["ReplaceStart_MsxBox_QueryKillNarrowingStepMarks"].ToString(),
                            TranslationManager.Translation["RegionManagementDialog_RemoveAllRegionsMessageHeadline"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        stepMarksL.ForEach(startData.DeleteMultiStepNarrowingItem);
                        // This re-read takes only the remaining left marks, so right marks do not
                        // prevent a recalculation of the left side.
                        stepMarksL = [.. startData.MultiStepNarrowingItems.Where(item => item.Side == MultiStepSide.Left)];
                    }
                }
                // For a first range of several, only the absence of left marks decides whether new
                // left marks are calculated.
                useNew = stepMarksL.Length == 0;
            }
            else if (last)
            {
                stepMarksR = [.. startData.MultiStepNarrowingItems.Where(item => item.Side == MultiStepSide.Right)];

                // This mirrors the left branch: only right marks are checked, with the left width
                // passed as 0.
                if (stepMarksR.Length != 0 && !isAlwaysCalculate && !VerifyExistingNarrowingSteps(0, stepWidthRightM, stepMarksR))
                {
                    if (PhxMessageBox.Show(TranslationManager.Translation["ReplaceStart_MsxBox_QueryKillNarrowingStepMarks"].ToString(),
                            TranslationManager.Translation["RegionManagementDialog_RemoveAllRegionsMessageHeadline"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        stepMarksR.ForEach(startData.DeleteMultiStepNarrowingItem);
                        // After deletion, only right marks are read again, so remaining left marks
                        // do not block a recalculation.
                        stepMarksR = [.. startData.MultiStepNarrowingItems.Where(item => item.Side == MultiStepSide.Right)];
                    }
                }
                useNew = stepMarksR.Length == 0;
            }

            // left needle bed, only left side
            if (stepWidthLeftM > 0 && first)
            {
                // Example: Start 10 and Count 20 give center 10 and halfCenter 19, the last needle
                // of the left half.
                int center = rangeInsideShape.Count / 2;
                int halfCenter = rangeInsideShape.Start + center - 1;
                // maxSteps is only reported in the count error message and does not limit
                // placement.
                maxSteps = stepWidthLeftM / modulesStepsWidth;

                // correct position to
                // the solo module means 0
                // get left insideRange and convert to to M
                int start;
                int end;
                int leftMost;
                // A single range limits the left calculation to its left half and starts stepping
                // at the middle. Otherwise the whole range is used and stepping starts at its last
                // needle; with Start 10 and Count 20 that gives start 5, end 15 and leftMost 29.
                if (last)
                {
                    // for the left part of double, we start the calculating from the middle
                    start = rangeInsideShape.Start / scale;
                    end = halfCenter / scale;
                    leftMost = halfCenter;
                }
                else
                {
                    start = rangeInsideShape.Start / scale;
                    end = (rangeInsideShape.Start + rangeInsideShape.Count) / scale;
                    leftMost = rangeInsideShape.Start + rangeInsideShape.Count - 1;
                }

                if (useNew)
                {
                    // Each distance is the configured fixed value in Fixed mode, otherwise 0.
                    int leftStepDistance = startData.DoublingDistanceToMiddleMode == DistanceMode.Fixed ? startData.DoublingDistanceToMiddleFixedValue : 0;
                    int rightStepDistance = startData.DoublingDistanceToEachOtherMode == DistanceMode.Fixed ? startData.DoublingDistanceToEachOtherFixedValue : 0;

                    (CalculateMultiSteppingsResult status, ICalculatedMultiStepItem[] narrowings) = instance.CalculateDoublingLeftSide(end, start, stepWidthLeftM, modulesStepsWidth, leftStepDistance, rightStepDistance);
                    // On success, every calculated item is copied into a new mark that carries the
                    // start's narrowing look. The mark is stored in the start data, so a later
                    // call finds it as an existing mark.
                    if (status == CalculateMultiSteppingsResult.Success /* other version: None, no error */)
                    {
                        foreach (ICalculatedMultiStepItem item in narrowings)
                        {
                            IMultiStepNarrowingItemRef newItem = startData.CreateMultiStepNarrowingItem();
                            item.CopyTo(newItem);
                            newItem.ShapeNarrowingLook = startData.DoublingShapeNarrowingLook;
                            startData.AddMultiStepNarrowingItem(newItem);
                        }

                        // The left marks are read again so that the placement below uses the marks
                        // just stored.
                        stepMarksL = [.. startData.MultiStepNarrowingItems.Where(item => item.Side == MultiStepSide.Left)];
                    }
                    else
                    {
                        AddError(new RST_DoublingSteppingCalculationFailedMessage(null), state);
                        // Returning here skips the row.Set calls at the end, so no flags or keys
                        // from any range are stored. Errors already added for earlier ranges
                        // remain.
                        return;
                    }
                }

                IMultiStepNarrowingItemRef[] steps = [.. stepMarksL.Where(a => a.Side == MultiStepSide.Left)];

                // The summed overlap widths must equal the halved left width. A mismatch is only
                // reported; the marks are still placed.
                int leftSteps = steps.Sum(item => (int)item.ShapeOverlapWidthNarrowing);
                if (leftSteps != stepWidthLeftM)
                {
                    Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(0, row.RowIndex) : state.GetPositionIdsAtIndex(0, 0);
                    AddError(new RST_MultiStepNarrowCountErrorMessage(leftSteps, maxSteps, pos), state);
                }

                // Calculate multistep steppings
                int pos1 = leftMost;
                // Marks are placed in Index order, and pos1 accumulates. Each step is measured
                // from the previous step's pos1, not from the adjusted cpos.
                foreach (IMultiStepNarrowingItemRef item in steps.OrderBy(i => i.Index))
                {
                    // Example with width 1: Distance 3 gives dist1 6 and dist2 = dist3 = 5. From
                    // leftMost 19, pos1 becomes 13.
                    int dist1 = item.Distance * scale;
                    int dist2 = dist1 - modulesStepsWidth;
                    int dist3 = dist1 - modulesStepsWidth;

                    // add 2 for each module more because of doubling steppings
                    if (pos1 != leftMost)
                    {
                        // Once pos1 has moved away from leftMost, dist1 and dist2 grow by scale
                        // while dist3 keeps the unadjusted value. Example: a second mark with
                        // Distance 2 gives dist1 6, dist2 5 and dist3 3, so pos1 goes from 13 to
                        // 7.
                        dist1 += scale;
                        dist2 += scale;
                    }

                    // First step is at index 0 so it is no real distance to the first step.
                    pos1 -= dist1;

                    // If there exists an existing modulo position which has one or more steps, calculate current stepping position.
                    // depending on the positioning mode the position might have to be corrected
                    if (correctMode)
                    {
                        if (kwLayer != null)
                        {
                            if (false /* other version: kwLayer == KwLayer.BackStitchUp */ && ((pos1 % 2) == 0))
                            {
                                pos1++;
                            }
                            else if (false /* other version: kwLayer == KwLayer.FrontStitchUp */ && ((pos1 % 2) == 1))
                            {
                                pos1--;
                            }
                        }
                        else if ((pos1 % 2) == 0)
                        {
                            // Without a knitting layer, an even position moves one needle down to
                            // an odd index; for example, 14 becomes 13. An odd result such as 13
                            // is kept.
                            pos1--;
                        }
                    }


                    // The needle actually used comes from the auto-move helper, which receives the
                    // already placed items and the overlap list. Only cpos is checked and written;
                    // pos1 keeps its own value for the next step.
                    int cpos = CalculateNarrowingPositionConsideringStepAutoMoveMode(
                        startRegionizedModule, startData, row, pos1, (short)scale,
                        MultiStepSide.Left, dist3, dist2,
                        items, overlappingStitches);

                    // A needle already holding a mark from this range is reported with both mark
                    // indexes and the 1-based needle number cpos + 1. The new mark is skipped.
                    if (items.TryGetValue(cpos, out IMultiStepNarrowingItemRef existingItem))
                    {
                        Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(items[cpos].Index, row.RowIndex) : state.GetPositionIdsAtIndex(items[cpos].Index, 0);
                        AddError(new RST_MultiStepNarrowOverlapErrorMessage((Int32)existingItem.Index, (Int32)item.Index, cpos + 1, pos), state);
                    }
                    else if (cpos < rangeInsideShape.Start)
                    {
                        // double check if the step width is correctly assigned to be inside shape range.
                        Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(cpos, row.RowIndex) : state.GetPositionIdsAtIndex(cpos, 0);
                        // A position left of the range start is reported and skipped, so nothing
                        // is written outside the range on this side.
                        AddError(new RST_MultiStepNarrowPosErrorMessage(cpos + 1, pos), state);
                    }
                    else
                    {
                        // Recording the mark makes its needle occupied for any later left or right
                        // step in this range.
                        items[cpos] = item;

                        narrowFlags = FormFlags.None;
                        // The flags are rebuilt from None for each step, so no bits from a
                        // previous mark carry over. The left side encodes the ToRight stepping
                        // direction.
                        narrowFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(narrowFlags, item.ShapeOverlapWidthNarrowing);
                        narrowFlags = FormFlagsEncoder.SetNarrowingLook(narrowFlags, item.ShapeNarrowingLook);
                        narrowFlags = FormFlagsEncoder.SetNarrowingSteppingDirection(narrowFlags, ShapeSteppingDirection.ToRight);
                        formFlags[cpos] = narrowFlags;
                        // The key goes to the same needle as the flags, so both arrays stay
                        // aligned per needle.
                        keKeys[cpos] = formModuleKey;

                        if (lwmax == -1)
                        {
                            // lwmax keeps the first accepted left step in Index order; only this
                            // position is checked against the right side.
                            lwmax = cpos;
                        }
                    }
                }
            }

            // right needle bed, only right side
            if (stepWidthRightM > 0 && last)
            {
                int center = rangeInsideShape.Count / 2;
                // Without the -1 used on the left, the right half starts one needle after the left
                // half: Start 10 and Count 20 give 19 on the left and 20 on the right.
                int halfCenter = rangeInsideShape.Start + center;
                // As on the left, maxSteps only feeds the count error message.
                maxSteps = stepWidthRightM / modulesStepsWidth;

                // correct position to
                // the solo module means 0
                // get left insideRange and convert to to M
                int start;
                int end;
                int rightMost;
                if (first)
                {
                    start = halfCenter / scale;
                    end = (rangeInsideShape.Start + rangeInsideShape.Count - 1) / scale;
                    // A single range starts right stepping at the middle and calculates up to its
                    // last needle: start 10, end 14 and rightMost 20 in the example.
                    rightMost = halfCenter;
                }
                else
                {
                    start = rangeInsideShape.Start / scale;
                    end = (rangeInsideShape.Start + rangeInsideShape.Count - 1) / scale;
                    // For a last range of several, stepping starts at the range's first needle and
                    // spans the whole range.
                    rightMost = rangeInsideShape.Start;
                }

                if (useNew)
                {
                    int leftStepDistance = startData.DoublingDistanceToMiddleMode == DistanceMode.Fixed ? startData.DoublingDistanceToMiddleFixedValue : 0;
                    int rightStepDistance = startData.DoublingDistanceToEachOtherMode == DistanceMode.Fixed ? startData.DoublingDistanceToEachOtherFixedValue : 0;

                    (CalculateMultiSteppingsResult status, ICalculatedMultiStepItem[] narrowings) = instance.CalculateDoublingRightSide(start, end, stepWidthRightM, modulesStepsWidth, leftStepDistance, rightStepDistance);
                    // Successful right-side items are stored in the start data the same way as
                    // left items, with the start's narrowing look.
                    if (status == CalculateMultiSteppingsResult.Success /* other version: None, no error */)
                    {
                        foreach (ICalculatedMultiStepItem item in narrowings)
                        {
                            IMultiStepNarrowingItemRef newItem = startData.CreateMultiStepNarrowingItem();
                            item.CopyTo(newItem);
                            newItem.ShapeNarrowingLook = startData.DoublingShapeNarrowingLook;
                            startData.AddMultiStepNarrowingItem(newItem);
                        }

                        stepMarksR = [.. startData.MultiStepNarrowingItems.Where(item => item.Side == MultiStepSide.Right)];
                    }
                    else
                    {
                        AddError(new RST_DoublingSteppingCalculationFailedMessage(null), state);
                        // As on the left, this return also skips writing any needle data back to
                        // the row.
                        return;
                    }
                }

                IMultiStepNarrowingItemRef[] steps = [.. stepMarksR.Where(a => a.Side == MultiStepSide.Right)];

                {
                    //right
                    int rightSteps = steps.Sum(a => (int)a.ShapeOverlapWidthNarrowing);
                    // The summed widths of the right marks must equal the halved right width; a
                    // mismatch is reported without stopping placement.
                    if (rightSteps != stepWidthRightM)
                    {
                        Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(0, row.RowIndex) : state.GetPositionIdsAtIndex(0, 0);
                        AddError(new RST_MultiStepNarrowCountErrorMessage(rightSteps, maxSteps, pos), state);
                    }

                    // Calculate multistep steppings
                    int pos1 = rightMost;
                    foreach (IMultiStepNarrowingItemRef item in steps.OrderBy(i => i.Index))
                    {
                        // Example: Distance 3 from rightMost 20 gives dist1 6, so pos1 becomes 26
                        // before correction.
                        int dist1 = item.Distance * scale;
                        int dist2 = dist1 - modulesStepsWidth;
                        int dist3 = dist1 - modulesStepsWidth;

                        // add 2 for each module more because of doubling steppings
                        if (pos1 != rightMost)
                        {
                            // The right side adds scale to dist3 instead of dist2, mirroring the
                            // left side, where dist2 is the adjusted one.
                            dist1 += scale;
                            dist3 += scale;
                        }

                        // First step is at index 0 so it is no real distance to the first step.
                        pos1 += dist1;

                        // Correct the steering position in case, that is not an even number
                        // Useful to avoid the full knitting of a module by the next form module
                        // depending on the positioning mode the position might have to be corrected
                        if (correctMode)
                        {
                            if (kwLayer != null)
                            {
                                if (false /* other version: kwLayer == KwLayer.BackStitchUp */ && ((pos1 % 2) == 0))
                                {
                                    pos1++;
                                }
                                else if (false /* other version: kwLayer == KwLayer.FrontStitchUp */ && ((pos1 % 2) == 1))
                                {
                                    pos1--;
                                }
                            }
                            else if ((pos1 % 2) == 0)
                            {
                                // Without a knitting layer, an even position moves one needle up
                                // to an odd index, so 26 becomes 27.
                                pos1++;
                            }
                        }

                        // The auto-move helper is called with the right-side distances reversed in
                        // role compared to the left call, and the same items and overlap list.
                        int cpos = CalculateNarrowingPositionConsideringStepAutoMoveMode(
                            startRegionizedModule, startData, row, pos1, (short)scale,
                            MultiStepSide.Right, dist3, dist2,
                            items, overlappingStitches);

                        // check for overlapping positions
                        if (items.TryGetValue(cpos, out IMultiStepNarrowingItemRef existingItem))
                        {
                            Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(cpos, row.RowIndex) : state.GetPositionIdsAtIndex(cpos, 0);
                            // This overlap report includes both mark indexes and the 1-based
                            // needle; the new mark is not written.
                            AddError(new RST_MultiStepNarrowOverlapErrorMessage((Int32)existingItem.Index, (Int32)item.Index, cpos + 1, pos), state);
                        }
                        else if (cpos > rangeInsideShape.Start + rangeInsideShape.Count - 1)
                        {
                            // double check if the step width is correctly assigned to be inside shape range.
                            Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(cpos, row.RowIndex) : state.GetPositionIdsAtIndex(cpos, 0);
                            // A position beyond the range's last needle is reported and skipped.
                            AddError(new RST_MultiStepNarrowPosErrorMessage(cpos + 1, pos), state);
                        }
                        else if (cpos <= lwmax)
                        {
                            Position<uint> pos = isFormModule ? state.GetPositionIdsAtIndex(cpos, row.RowIndex) : state.GetPositionIdsAtIndex(cpos, 0);
                            // This check only matters when one range holds both sides. With lwmax
                            // still -1, only a negative position would be rejected.
                            AddError(new RST_MultiStepOverlapLeftRightErrorMessage(pos), state);
                        }
                        else
                        {
                            items[cpos] = item;

                            narrowFlags = FormFlags.None;
                            narrowFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(narrowFlags, item.ShapeOverlapWidthNarrowing);
                            narrowFlags = FormFlagsEncoder.SetNarrowingLook(narrowFlags, item.ShapeNarrowingLook);
                            // Right steps are encoded with the ToLeft stepping direction, the
                            // opposite of the left side.
                            narrowFlags = FormFlagsEncoder.SetNarrowingSteppingDirection(narrowFlags, ShapeSteppingDirection.ToLeft);
                            formFlags[cpos] = narrowFlags;
                            keKeys[cpos] = formModuleKey;
                        }
                    }
                }
            }

            // check overlap of insideShapeRange. Range always starts left side. left/right is set by caller.
            ISearchQueryBuilder facility = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
            // The overlap list is filled only through the helper calls of this range, so each
            // range reports its own stitches.
            if (overlappingStitches.Any())
            {
                List<(uint?, uint, ControlDataKind?)> failingLocations = [];
                List<string> failingStitches = [];

                foreach (int positionIndex in overlappingStitches)
                {
                    uint rowId = row.RowId;
                    // Positions without a column are skipped, so the message can list fewer
                    // stitches than were collected.
                    IColumnData column = state.GetColumnByIndex(positionIndex);
                    if (column != null)
                    {
                        uint columnId = column.ColumnId;
                        // The search builder turns the column and row ids into a readable point
                        // for the message, while the id pair is kept for locating the stitch.
                        string pos = facility.SearchPointById(columnId, rowId);
                        failingStitches.Add(pos);
                        failingLocations.Add((columnId, rowId, null));
                    }
                }

                // All stitches of one range that could not be moved are reported in a single
                // message.
                AddError(new RST_CannotMoveAllMultiStepNarrowingFormModulesMessage(state, failingStitches, failingLocations), state);
            }
        }

        // Both arrays are written back once, after every range has been processed.
        row.Set(NeedleDataKind.FormModuleKey, keKeys);
        row.Set(NeedleDataKind.FormFlags, formFlags);
    }
    #endregion
}
