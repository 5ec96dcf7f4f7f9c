/*
 * Places multi-step narrowing form modules into the last row of a replaced start.
 * SetMultiNarrowing finds the steps module from the start's doubling element. For each occupiable
 * span it reuses or calculates left and right step items on the target start, then walks them
 * outward from the span's middle to get needle positions. Each position can be shifted to a needle
 * where the start module's last visual row has a loop, and the module key and encoded form flags
 * are written there. Conflicts and misplaced steps are reported through AddError and processing
 * goes on; a failed step calculation ends the method. IsLoopAtPositionOfLastVisualRow caches the
 * technical rows it finds in a per-row dictionary field.
 */
namespace Phx.Components.Business;

using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Extensions;
using Phx.Platform;
using Phx.Translation;

using Color = System.Windows.Media.Color;

/// <summary>
/// This is the replace start class.
/// </summary>
internal partial class ReplaceStart : IReplaceStart
{
    /// <summary>
    /// Set the multi steps for narrowing.
    /// </summary>
    /// <param name="lastRowOfStart">The last row of the new start.</param>
    /// <param name="targetStart">The target start.</param>
    /// <param name="isAlwaysCalculate">Indicates if the steps should always be calculated or asked by the user before.</param>
    /// <param name="startRegionizedModule">Indicates the start regionized module are the new steps based on.</param>
    private void SetMultiNarrowing([NotNull] IRowData lastRowOfStart, [NotNull] IStartData targetStart, bool isAlwaysCalculate, [NotNull] IRegionizedModuleData startRegionizedModule)
    {
        // An empty doubling element key means no steps module can be resolved, so nothing is
        // written to the row.
        if (targetStart.DoublingElementKeyOrId.IsEmpty)
        {
            // Not multi narrowing.
            return;
        }

        var state = lastRowOfStart.State;
        // A 1x1 start takes the steps module from the 1x1 region kind; any other start takes it
        // from the standard left region.
        var moduleRegionKind = this.is1X1Start ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft; // other version: Narrowing | Narrowing1x1 : Narrowing
        var moduleRegionHost = state.FindModulesDataPresenter().GetModuleRegionHost(targetStart.DoublingElementKeyOrId.Key);
        if (moduleRegionHost == null)
        {
            // Invalid doubling module.
            return;
        }

        var stepsModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);
        if (stepsModule == null)
        {
            // Invalid doubling module.
            return;
        }

        var stepsModuleKey = stepsModule.Key;
        // Design-state rows are addressed by their own row index when reporting positions;
        // otherwise row 0 is used.
        var isPattern = state.StateKind == StateKind.Design; // StateKind.Pattern of another version (README)

        var positions = new List<PhxSpan<int>>();
        // Each returned span is handled on its own below, with its own step dictionary and its own
        // write-back of needle data.
        var occupiablePositionsInsideSpan = GetInsideSpan(lastRowOfStart, ref positions);

        foreach (var span in occupiablePositionsInsideSpan)
        {
            // Both needle arrays are read again for each span and written back with Set at the end
            // of the loop body, so a span's changes are stored only if its iteration reaches that
            // point.
            var modulesPos = lastRowOfStart.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            var flagsPos = lastRowOfStart.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var autoMove = targetStart.DoublingStepAutoMoveMode;
            var calculator = DependencyInjectionFactory.GetInstance<ICalculateMultiSteppings>();

            // Overlap gap defaults to 1 when the start's overlap width is zero. It also divides
            // the exceeding stitch counts, so a non-zero value is expected here.
            var overlapGap = 1;

            if (targetStart.DoublingShapeOverlapWidthNarrowing != 0 /* ShapeOverlapWidthNarrowing.Empty: Automatic, 0 */)
            {
                overlapGap = (int)targetStart.DoublingShapeOverlapWidthNarrowing;
            }

            // In a 1x1 start every step distance counts double, and the calculator works on halved
            // needle positions.
            var factor = this.is1X1Start ? (short)2 : (short)1;
            var existingSteps = targetStart.MultiStepNarrowingItems.ToArray();
            // Keyed by needle position and sorted, this holds every step placed so far in the
            // span, left and right. Later steps use it to detect overlaps.
            var posSteps = new SortedDictionary<int, IMultiStepNarrowingItemRef>();

            if (existingSteps.Length != 0)
            {
                // Existing steps are kept when they pass verification against the exceeding stitch
                // fields, or when the user answers No. Otherwise they are deleted and then
                // recalculated, because askCalculateWithMessage becomes true.
                if (!isAlwaysCalculate)
                {
                    if (!VerifyExistingNarrowingSteps(exceedsStitchesLeft, exceedsStitchesRight, existingSteps))
                    {
                        var message = TranslationManager.Translation["ReplaceStart_MsxBox_QueryKillNarrowingStepMarks"].ToString();
                        var caption = TranslationManager.Translation["RegionManagementDialog_RemoveAllRegionsMessageHeadline"].ToString();

                        if (PhxMessageBox.Show(message, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            existingSteps.ForEach(targetStart.DeleteMultiStepNarrowingItem);
                            existingSteps = targetStart.MultiStepNarrowingItems.ToArray();
                        }
                    }
                }
                else
                {
                    // With isAlwaysCalculate set, all stored steps are discarded unasked so that
                    // the calculator always produces fresh ones.
                    existingSteps.ForEach(targetStart.DeleteMultiStepNarrowingItem);
                    existingSteps = targetStart.MultiStepNarrowingItems.ToArray();
                }
            }

            // Stores the first placed left step, which is the left step closest to the middle;
            // right steps must lie beyond it.
            var lastMaxValue = -1;
            // The calculator runs only when no steps remain, whether there were none or they were
            // just deleted.
            var askCalculateWithMessage = existingSteps.Length == 0;
            var invalidPosStepsPos = new List<int>();

            if (exceedsStitchesLeft > 0)
            {
                // Left steps start at the last needle of the left half. Example: Start 10, Count
                // 20 gives middle 10 and error 19.
                var middle = span.Count / 2;
                var error = span.Start + middle - 1;
                // The count is used only in the mismatch message, e.g. 6 exceeding stitches with a
                // gap of 2 gives 3.
                var count = exceedsStitchesLeft / overlapGap;

                if (askCalculateWithMessage)
                {
                    // For a 1x1 start both bounds are halved, since the calculator works in steps
                    // of one loop pair.
                    var start = this.is1X1Start ? span.Start / factor : span.Start;
                    var end = this.is1X1Start ? error / factor : error;
                    // A distance limit is passed only in Fixed mode; any other mode passes 0.
                    var maxDistToCenter = targetStart.DoublingDistanceToMiddleMode == DistanceMode.Fixed ? targetStart.DoublingDistanceToMiddleFixedValue : 0;
                    var maxDistToEachOther = targetStart.DoublingDistanceToEachOtherMode == DistanceMode.Fixed ? targetStart.DoublingDistanceToEachOtherFixedValue : 0;
                    // The bound nearest the middle is passed first, as in the right-side call
                    // below.
                    var result = calculator.CalculateDoublingLeftSide(end, start, targetStart.DoublingWidthLeft, overlapGap, maxDistToCenter, maxDistToEachOther);

                    if (result.result == CalculateMultiSteppingsResult.Success)
                    {
                        foreach (var item in result.stepItems)
                        {
                            // Each calculated step is copied into a new item owned by the target
                            // start and given the start's narrowing look before it is added.
                            var newItem = targetStart.CreateMultiStepNarrowingItem();

                            item.CopyTo(newItem);

                            newItem.ShapeNarrowingLook = targetStart.DoublingShapeNarrowingLook;
                            targetStart.AddMultiStepNarrowingItem(newItem);
                        }

                        // Re-reading picks up the new items so the side filter below sees them.
                        existingSteps = targetStart.MultiStepNarrowingItems.ToArray();
                    }
                    else
                    {
                        // A failed calculation returns before the needle data of this span is
                        // written back, and it also stops the remaining spans.
                        this.AddError(new RST_DoublingSteppingCalculationFailedMessage(null), lastRowOfStart.State);
                        return;
                    }
                }

                // Only left-side items are placed here, whether they were kept or just calculated.
                var stepsLeft = existingSteps.Where(item => item.Side == MultiStepSide.Left).ToArray();
                var sum = stepsLeft.Sum(item => (int)item.ShapeOverlapWidthNarrowing);

                // The overlap widths of the left steps must add up to the configured left width. A
                // mismatch is reported, but the steps are still placed.
                if (sum != targetStart.DoublingWidthLeft)
                {
                    var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(0, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(0, 0);
                    this.AddError(new RST_MultiStepNarrowCountErrorMessage(sum, count, stepPositionIds), state);
                }

                // Positions move outward one step at a time, each step counted from the previous
                // one.
                var posLeft = error;

                foreach (var step in stepsLeft.OrderBy(i => i.Index))
                {
                    // Example with factor 1 and gap 1: distances 3 and 3 from error 19 place steps
                    // at 16 and then 12. After the first step one extra factor is added to account
                    // for the needle the previous step occupies.
                    var distance = step.Distance * factor;
                    var posIdxGap = distance - overlapGap;
                    var maxIdxGap = distance - overlapGap;

                    if (posLeft != error)
                    {
                        distance += factor;
                        posIdxGap += factor;
                    }

                    posLeft -= distance;

                    // In 1x1 mode an odd position is moved one needle further out so steps stay on
                    // even needles.
                    if (this.is1X1Start && posLeft % 2 != 0)
                    {
                        posLeft--;
                    }

                    var posLeftPattern = posLeft;

                    // With auto-move on, the step is searched for a nearby position where the last
                    // visual row of the start module has a loop on the requested bed. The loop is
                    // checked offsetX needles inward of the step.
                    if (autoMove != StepAutoMoveMode.NotMove)
                    {
                        var isFront = autoMove == StepAutoMoveMode.MoveToFrontLoop;
                        posLeftPattern = posLeft;

                        var offsetX = overlapGap * factor;
                        var posInsideModule = posLeftPattern + offsetX;
                        var isLoopAtInsertPosition = this.IsLoopAtPositionOfLastVisualRow(posInsideModule, isFront, startRegionizedModule, lastRowOfStart);

                        // The search first moves toward the middle, up to posIdxGap needles, and
                        // stops early if it reaches a position already taken by a placed step.
                        while (!isLoopAtInsertPosition && posLeftPattern < (posLeft + posIdxGap))
                        {
                            posLeftPattern++;
                            posInsideModule = posLeftPattern + offsetX;

                            if (posSteps.ContainsKey(posLeftPattern + offsetX))
                            {
                                break;
                            }

                            isLoopAtInsertPosition = this.IsLoopAtPositionOfLastVisualRow(posInsideModule, isFront, startRegionizedModule, lastRowOfStart);
                        }

                        // If nothing was found toward the middle, the search restarts at the
                        // computed position and moves outward, up to maxIdxGap needles.
                        if (!isLoopAtInsertPosition)
                        {
                            posLeftPattern = posLeft;

                            while (!isLoopAtInsertPosition && posLeftPattern > (posLeft - maxIdxGap))
                            {
                                posLeftPattern--;
                                posInsideModule = posLeftPattern + offsetX;

                                if (posSteps.ContainsKey(posLeftPattern - offsetX))
                                {
                                    break;
                                }

                                isLoopAtInsertPosition = this.IsLoopAtPositionOfLastVisualRow(posInsideModule, isFront, startRegionizedModule, lastRowOfStart);
                            }
                        }

                        // A step with no loop in either direction keeps its computed position and
                        // is recorded for the combined message after both sides.
                        if (!isLoopAtInsertPosition)
                        {
                            invalidPosStepsPos.Add(posLeft);
                            posLeftPattern = posLeft;
                        }
                    }

                    // Checks run in order: a position already taken, then a position left of the
                    // span. A step that fails either check is not written.
                    if (posSteps.ContainsKey(posLeftPattern))
                    {
                        // Multi step narrowing on left side overlaps another step.
                        var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(posSteps[posLeftPattern].Index, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(posSteps[posLeftPattern].Index, 0);
                        this.AddError(new RST_MultiStepNarrowOverlapErrorMessage(posSteps[posLeftPattern].Index, step.Index, posLeftPattern + 1, stepPositionIds), state);
                    }
                    else if (posLeftPattern < span.Start)
                    {
                        // Wrong position of multi steppings. Must be placed on the left side of the replace start.
                        var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(posLeftPattern, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(posLeftPattern, 0);
                        this.AddError(new RST_MultiStepNarrowPosErrorMessage(posLeftPattern + 1, stepPositionIds), state);
                    }
                    else
                    {
                        // An accepted left step is marked to narrow toward the right, so its flags
                        // point into the start.
                        posSteps[posLeftPattern] = step;

                        var flags = default(FormFlags);

                        flags = FormFlagsEncoder.SetNarrowingOverlapWidth(flags, step.ShapeOverlapWidthNarrowing);
                        flags = FormFlagsEncoder.SetNarrowingLook(flags, step.ShapeNarrowingLook);
                        flags = FormFlagsEncoder.SetNarrowingSteppingDirection(flags, ShapeSteppingDirection.ToRight);

                        flagsPos[posLeftPattern] = flags;
                        modulesPos[posLeftPattern] = stepsModuleKey;

                        // Only the first accepted left step sets lastMaxValue, because later left
                        // steps lie further left.
                        if (lastMaxValue == -1)
                        {
                            lastMaxValue = posLeftPattern;
                        }
                    }
                }
            }

            if (exceedsStitchesRight > 0)
            {
                var middle = span.Count / 2;
                // Right steps start at the first needle of the right half. Example: Start 10,
                // Count 20 gives error 20, one needle right of the left start.
                var error = span.Start + middle;
                var count = exceedsStitchesRight / overlapGap;

                if (askCalculateWithMessage)
                {
                    var start = this.is1X1Start ? error / factor : error;
                    // The right bound is the last needle of the span, 29 in the example, and it is
                    // halved for a 1x1 start.
                    var end = this.is1X1Start ? (span.Start + span.Count - 1) / factor : span.Start + span.Count - 1;
                    var maxDistToCenter = targetStart.DoublingDistanceToMiddleMode == DistanceMode.Fixed ? targetStart.DoublingDistanceToMiddleFixedValue : 0;
                    var maxDistToEachOther = targetStart.DoublingDistanceToEachOtherMode == DistanceMode.Fixed ? targetStart.DoublingDistanceToEachOtherFixedValue : 0;

                    var result = calculator.CalculateDoublingRightSide(start, end, targetStart.DoublingWidthRight, overlapGap, maxDistToCenter, maxDistToEachOther);

                    if (result.result == CalculateMultiSteppingsResult.Success)
                    {
                        foreach (var item in result.stepItems)
                        {
                            var newItem = targetStart.CreateMultiStepNarrowingItem();

                            item.CopyTo(newItem);

                            newItem.ShapeNarrowingLook = targetStart.DoublingShapeNarrowingLook;
                            targetStart.AddMultiStepNarrowingItem(newItem);
                        }

                        existingSteps = targetStart.MultiStepNarrowingItems.ToArray();
                    }
                    else
                    {
                        // As on the left side, failure returns before this span's needle data is
                        // written back.
                        this.AddError(new RST_DoublingSteppingCalculationFailedMessage(null), lastRowOfStart.State);
                        return;
                    }
                }

                var stepsRight = existingSteps.Where(x => x.Side == MultiStepSide.Right).ToArray();
                var sum = stepsRight.Sum(item => (int)item.ShapeOverlapWidthNarrowing);

                {
                    // The overlap widths of the right steps must add up to the configured right
                    // width. A mismatch is reported and the steps are still placed.
                    if (sum != targetStart.DoublingWidthRight)
                    {
                        var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(0, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(0, 0);
                        this.AddError(new RST_MultiStepNarrowCountErrorMessage(sum, count, stepPositionIds), state);
                    }
                }

                {
                    var posRight = error;

                    foreach (var step in stepsRight.OrderBy(i => i.Index))
                    {
                        // Example with factor 1 and gap 1: distances 3 and 3 from error 20 place
                        // steps at 23 and then 27.
                        var distance = step.Distance * factor;
                        var posIdxGap = distance - overlapGap;
                        var maxIdxGap = distance - overlapGap;

                        if (posRight != error)
                        {
                            distance += factor;
                            maxIdxGap += factor;
                        }

                        posRight += distance;

                        // In 1x1 mode an odd position is moved one needle further out, to the
                        // right.
                        if (this.is1X1Start && posRight % 2 != 0)
                        {
                            posRight++;
                        }

                        var posRightPattern = posRight;

                        // Right steps check for a loop offsetX needles to the left of the step,
                        // the side facing the middle.
                        if (autoMove != StepAutoMoveMode.NotMove)
                        {
                            var isFront = autoMove == StepAutoMoveMode.MoveToFrontLoop;
                            posRightPattern = posRight;

                            var offsetX = overlapGap * factor;
                            var posInsideModule = posRightPattern - offsetX;
                            var isLoopAtInsertPosition = this.IsLoopAtPositionOfLastVisualRow(posInsideModule, isFront, startRegionizedModule, lastRowOfStart);

                            // The first search moves toward the middle in steps of factor, up to
                            // maxIdxGap, and stops at a position taken by a placed step.
                            while (!isLoopAtInsertPosition && posRightPattern > (posRight - maxIdxGap))
                            {
                                posRightPattern -= factor;
                                posInsideModule = posRightPattern - offsetX;

                                if (posSteps.ContainsKey(posRightPattern - offsetX))
                                {
                                    break;
                                }

                                isLoopAtInsertPosition = this.IsLoopAtPositionOfLastVisualRow(posInsideModule, isFront, startRegionizedModule, lastRowOfStart);
                            }

                            // If nothing was found toward the middle, the search restarts at the
                            // computed position and moves outward in steps of factor, up to
                            // posIdxGap.
                            if (!isLoopAtInsertPosition)
                            {
                                posRightPattern = posRight;

                                while (!isLoopAtInsertPosition && posRightPattern < (posRight + posIdxGap))
                                {
                                    posRightPattern += factor;
                                    posInsideModule = posRightPattern - offsetX;

                                    if (posSteps.ContainsKey(posRightPattern + offsetX))
                                    {
                                        break;
                                    }

                                    isLoopAtInsertPosition = this.IsLoopAtPositionOfLastVisualRow(posInsideModule, isFront, startRegionizedModule, lastRowOfStart);
                                }
                            }

                            if (!isLoopAtInsertPosition)
                            {
                                invalidPosStepsPos.Add(posRight);
                                posRightPattern = posRight;
                            }
                        }

                        // Checks run in order: a taken position, a position past the span's last
                        // needle, then a position not right of the innermost left step. A step
                        // that fails any of them is not written.
                        if (posSteps.TryGetValue(posRightPattern, out var value))
                        {
                            // Multi step narrowing on right side overlaps another step.
                            var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(posRightPattern, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(posRightPattern, 0);
                            this.AddError(new RST_MultiStepNarrowOverlapErrorMessage(value.Index, step.Index, posRightPattern + 1, stepPositionIds), state);
                        }
                        else if (posRightPattern > (span.Start + span.Count) - 1)
                        {
                            // Wrong position of multi steppings. Must be placed on the right side of the replace start.
                            var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(posRightPattern, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(posRightPattern, 0);
                            this.AddError(new RST_MultiStepNarrowPosErrorMessage(posRightPattern + 1, stepPositionIds), state);
                        }
                        else if (posRightPattern <= lastMaxValue)
                        {
                            // The steps of multi narrowing overlap from left to right.
                            var stepPositionIds = isPattern ? state.GetPositionIdsAtIndex(posRightPattern, lastRowOfStart.RowIndex) : state.GetPositionIdsAtIndex(posRightPattern, 0);
                            this.AddError(new RST_MultiStepOverlapLeftRightErrorMessage(stepPositionIds), state);
                        }
                        else
                        {
                            // An accepted right step narrows toward the left, mirroring the left
                            // side.
                            posSteps[posRightPattern] = step;

                            var flags = default(FormFlags);
                            {
                                flags = FormFlagsEncoder.SetNarrowingOverlapWidth(flags, step.ShapeOverlapWidthNarrowing);
                                flags = FormFlagsEncoder.SetNarrowingLook(flags, step.ShapeNarrowingLook);
                                flags = FormFlagsEncoder.SetNarrowingSteppingDirection(flags, ShapeSteppingDirection.ToLeft);
                            }

                            flagsPos[posRightPattern] = flags;
                            modulesPos[posRightPattern] = stepsModuleKey;
                        }
                    }
                }
            }

            var searchBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

            // All unalignable steps from both sides are collected into one message with a search
            // link and a location for each.
            if (invalidPosStepsPos.Any())
            {
                // Not all multi step narrowing modules can be aligned to a loop position; they must be moved manually.
                var locationsOfErrors = new List<ValueTuple<uint?, uint, ControlDataKind?>>();
                var visualRowNos = new List<string>();

                foreach (var loc in invalidPosStepsPos)
                {
                    var rowIdOfValidPattern = lastRowOfStart.RowId;
                    // Positions with no column in the state are skipped, so the message can list
                    // fewer entries than invalid steps.
                    var columnDataAt = state.GetColumnByIndex(loc);
                    if (columnDataAt != null)
                    {
                        var colIdOfValidPattern = columnDataAt.ColumnId;
                        var searchUrl = searchBuilder.SearchPointById(colIdOfValidPattern, rowIdOfValidPattern);
                        visualRowNos.Add(searchUrl);
                        locationsOfErrors.Add(new ValueTuple<uint?, uint, ControlDataKind?>(colIdOfValidPattern, rowIdOfValidPattern, default));
                    }
                } 

                this.AddError(new RST_CannotMoveAllMultiStepNarrowingFormModulesMessage(state, visualRowNos, locationsOfErrors), state);
            }

            // Written last, so the row gets every step accepted for this span in one update per
            // needle kind.
            lastRowOfStart.Set(NeedleDataKind.FormModuleKey, modulesPos);
            lastRowOfStart.Set(NeedleDataKind.FormFlags, flagsPos);
        }
    }

    /// <summary>
    /// Decides whether a pattern needle maps to a loop on only one bed in the start module's
    /// technical rows for the last visual row. The requested bed is the one given by isFront. It
    /// returns false when no such rows are found.
    /// </summary>
    private bool IsLoopAtPositionOfLastVisualRow(int posPatternToInsert, bool isFront, IRegionizedModuleData startRegionizedModule, IRowData lastRowOfStartInPattern)
    {
        var isFrontRow = false;

        // Technical rows are cached per row, so repeated position checks for the same row reuse
        // them.
        if (!this.technicalRowsOfRowOfStartModule.TryGetValue(lastRowOfStartInPattern, out var rowsOfStart))
        {
            // calc REAL last row insert index
            var lastIndex = lastRowOfStartInPattern.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                .Occurrences.FirstOrDefault(x => x != KeKey16.Empty.Key && x != ushort.MaxValue);
            var designRowsOfStart = startRegionizedModule.StateData.DesignRows.ToArray();

            // An index past the design rows leaves rowsOfStart null and nothing is cached, so the
            // method returns false for this call.
            if (lastIndex < designRowsOfStart.Length)
            {
                var visualRowNo = designRowsOfStart[lastIndex].VisualRowNumber;
                // All technical rows sharing that design row's visual row number are treated as
                // the last visual row.
                var rowsOfStartModule = startRegionizedModule.StateData.TechnicalRows.Where(row => row.VisualRowNumber == visualRowNo).ToArray();

                this.technicalRowsOfRowOfStartModule[lastRowOfStartInPattern] = rowsOfStartModule;
                rowsOfStart = rowsOfStartModule;
            }
        }

        if (rowsOfStart != null && rowsOfStart.Any())
        {
            // The x offset turns the pattern needle into the needle column inside the start
            // module.
            var offsetXAtInsertPos = lastRowOfStartInPattern.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)[posPatternToInsert];

            var needlActionIds = rowsOfStart.Select(row => row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionRear, offsetXAtInsertPos, false));
            var needleActionIdsFront = rowsOfStart.Select(row => row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionFront, offsetXAtInsertPos, false));
            var needlActionIdsBackFound = needlActionIds.Any(na => na.IsStitch());
            var needleActionIdsFrontFound = needleActionIdsFront.Any(na => na.IsStitch());

            // When isFront is true, the result is true only if some row has a stitch on the rear
            // bed and none on the front. When isFront is false, the condition is the reverse.
            isFrontRow = isFront ? needlActionIdsBackFound && !needleActionIdsFrontFound : needleActionIdsFrontFound && !needlActionIdsBackFound;
        }

        return isFrontRow;
    }
}
