/*
 * Places KW multi-step widenings into the needle data of one row, walking each inner shape range
 * of the tube in order. The first range gets left-side widenings and the last range gets
 * right-side ones; a single range gets both, each on its own half. For each side, existing
 * widening items on the start data are optionally deleted, recalculated when none remain, checked
 * against the inverse doubling width, and turned into needle positions by stepping from an anchor
 * by each item's distance. The writable form-flag and form-module-key arrays collect every
 * placement and are stored back on the row after the loop.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Linq;

    using Phx.Components.Business.Messages;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Start;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Extensions;

    /// <summary>
    /// This class represents the create and recalculate algorithm.
    /// </summary>
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Sets the multi widening kw in row.
        /// </summary>
        /// <param name="insideShapeRangesOfTube">The inside shape ranges of tube.</param>
        /// <param name="row">The row.</param>
        /// <param name="startData">The start data.</param>
        /// <param name="formModuleKey">The form module key.</param>
        /// <param name="isAlwaysCalculate">IsAlwaysCalculate.</param>
        private void SetMultiWideningKwInRow(List<PhxSpan<int>> insideShapeRangesOfTube, IRowData row, IStartData startData, KeKey16 formModuleKey, bool isAlwaysCalculate)
        {
            // The state data is only used to resolve position ids for error messages and as the
            // target of AddError.
            var stateData = row.State;

            // für dieses Modul gilt es für KW-Strick müssen zwei Stricke immer doppelt ausgeführt werden
            const bool canHandleDoublingStitches = true;
            // Real needle positions are halved to get byte positions for the calculator, and item
            // distances are doubled to get back to real needle steps.
            const int byteToRealProcessMultiplier = 2;
            // With a multiplier of 1, the step byte count equals the configured inverse doubling
            // width.
            const int byteToRealPositionMultiplier = 1;

            // Both writable needle arrays are filled across all ranges and only written back to
            // the row after the loop.
            var needleFormModuleKeys = (INeedleDataFormModuleKeyRw)row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            var needleFormFlags = (INeedleDataFormFlagsRw)row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var calculator = DependencyInjectionFactory.GetInstance<ICalculateMultiSteppings>();
            // The layer is nullable: L0, L1 and no layer each snap widening positions to a
            // different parity, and other layer values leave positions as computed.
            var layer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
            for (var insideShapeIndex = 0; insideShapeIndex < insideShapeRangesOfTube.Count; insideShapeIndex++)
            {
                var shapeRange = insideShapeRangesOfTube[insideShapeIndex];
                // A single range is both first and last, which splits it into a left half and a
                // right half.
                var isFirstRange = insideShapeIndex == 0;
                var isLastRange = insideShapeIndex == insideShapeRangesOfTube.Count - 1;
                // Only assigned and read inside the left-side branch below.
                int exprangeStartForAll;
                // Stays -1 until the left pass places its first widening, so the right pass's
                // left-right overlap check cannot trigger without a left placement.
                var inverseDoubleWidthMaxPosition = -1;
                var canSetInverseWidening = true; // there might already be a widening at the (inverse) doubling position
                // Keyed by needle position and created anew per range, so overlap detection spans
                // the left and right passes of the same range only.
                var widenRefMap = new SortedDictionary<int, IMultiStepWideningItemRef>();
                IMultiStepWideningItemRef[] currentRowMultisteppingsLeft = null;
                IMultiStepWideningItemRef[] currentRowMultisteppingsRight = null;
                // With a single range, items of both sides are handled together and any remaining
                // item on either side blocks recalculation of both sides.
                if (isFirstRange && isLastRange)
                {
                    // delete existing multi widenings on left and right side
                    var multifeedWidenings1 =
                        startData.MultiStepWideningItems.ToArray();
                    // Without isAlwaysCalculate, existing items are kept and reused instead of
                    // being recalculated.
                    if (multifeedWidenings1.Length > 0 && isAlwaysCalculate)
                    {
                        multifeedWidenings1.ForEach(startData.DeleteMultiStepWideningItem);
                        multifeedWidenings1 = startData.MultiStepWideningItems.ToArray();
                    }

                    // Recalculation only happens when no item is left, so kept items are never
                    // mixed with freshly calculated ones.
                    canSetInverseWidening = multifeedWidenings1.Length == 0;
                    currentRowMultisteppingsLeft = multifeedWidenings1.Where(
                        item => item.Side == MultiStepSide.Left).ToArray();
                    currentRowMultisteppingsRight = multifeedWidenings1.Where(
                        item => item.Side == MultiStepSide.Right).ToArray();
                }
                else if (isFirstRange)
                {
                    // For the first of several ranges only left items are considered and deleted;
                    // right items stay untouched.
                    currentRowMultisteppingsLeft = startData.MultiStepWideningItems.Where(
                        item => item.Side == MultiStepSide.Left).ToArray();
                    if (currentRowMultisteppingsLeft.Length > 0 && isAlwaysCalculate)
                    {
                        currentRowMultisteppingsLeft.ForEach(startData.DeleteMultiStepWideningItem);
                        currentRowMultisteppingsLeft = startData.MultiStepWideningItems.Where(
                            item => item.Side == MultiStepSide.Left).ToArray();
                    }

                    canSetInverseWidening = currentRowMultisteppingsLeft.Length == 0;
                }
                else if (isLastRange)
                {
                    // For the last of several ranges only right items are considered and deleted.
                    currentRowMultisteppingsRight = startData.MultiStepWideningItems.Where(
                        item => item.Side == MultiStepSide.Right).ToArray();
                    if (currentRowMultisteppingsRight.Length > 0 && isAlwaysCalculate)
                    {
                        currentRowMultisteppingsRight.ForEach(startData.DeleteMultiStepWideningItem);
                        currentRowMultisteppingsRight = startData.MultiStepWideningItems.Where(
                            item => item.Side == MultiStepSide.Right).ToArray();
                    }

                    canSetInverseWidening = currentRowMultisteppingsRight.Length == 0;
                }

                if (startData.InverseDoublingWidthLeft > 0 && isFirstRange)
                {
                    // Integer halving: for Start 10 and Count 20, halfLength is 10, exprangeEnd is
                    // 19 and exprangeStart is 29.
                    var halfLength = shapeRange.Count / 2;
                    var exprangeEnd = shapeRange.Start + halfLength - 1; // the + doubling position
                    var exprangeStart = shapeRange.Start + shapeRange.Count - 1;
                    var stepByteCount = startData.InverseDoublingWidthLeft / byteToRealPositionMultiplier;
                    int byteMinPosition;
                    int byteMaxPosition;
                    // A single range limits the left side to its left half (bytes 10/2=5 to
                    // 19/2=9, anchor 19); otherwise the whole range is used (bytes 5 to 30/2=15,
                    // anchor 29).
                    if (isLastRange)
                    {
                        byteMinPosition = shapeRange.Start / byteToRealProcessMultiplier;
                        byteMaxPosition = exprangeEnd / byteToRealProcessMultiplier;
                        exprangeStartForAll = exprangeEnd;
                    }
                    else
                    {
                        byteMinPosition = shapeRange.Start / byteToRealProcessMultiplier;
                        byteMaxPosition = (shapeRange.Start + shapeRange.Count) / byteToRealProcessMultiplier;
                        exprangeStart = shapeRange.Start + shapeRange.Count - 1;
                        exprangeStartForAll = exprangeStart;
                    }

                    // wenn COM für einen LL-Verdopplung / Umkehrverdopplung zwei linke Multiverbreiterungen
                    // setzt, aber nur eine links benutzt wird (rechts noch einen einzelnen Zählring setzen kann)
                    // dann wird nur das linke Multi berechnet und angezeigt!
                    // aber jeder linke Zählring muss genau einmal darin enthalten sein!
                    if (canSetInverseWidening)
                    {
                        // Takes the maximum byte position before the minimum, the reverse of the
                        // right-side call.
                        var calculationSuccessfull = calculator.CalculateLeftSide(
                            byteMaxPosition,
                            byteMinPosition,
                            stepByteCount,
                            null,
                            0,
                            1);
                        if (calculationSuccessfull.Success)
                        {
                            foreach (var calculation in calculationSuccessfull.StepItems)
                            {
                                // Each calculated step is copied into a new item owned by the
                                // start data before being added.
                                var itemRef = startData.CreateMultiStepWideningItem();
                                calculation.CopyTo(itemRef);

                                startData.AddMultiStepWideningItem(itemRef);
                            }

                            // nur die betroffenen KW-Klötze beachten
                            currentRowMultisteppingsLeft = startData.MultiStepWideningItems.Where(
                                item => item.Side == MultiStepSide.Left).ToArray();
                        }
                    }

                    var multisteppingsLeft = currentRowMultisteppingsLeft.Where(a =>
                            a.Side == MultiStepSide.Left).
                        ToArray();

                    // ReSharper disable once PossibleNullReferenceException
                    var sumSteppingsLeft = multisteppingsLeft.Sum(a => (int)a.ShapeOverlapWidthWidening);
                    // A mismatch is reported at position index 0 but does not stop placement;
                    // widths 2 and 2 against a doubling width of 6 give a sum of 4 and an error.
                    if (sumSteppingsLeft != stepByteCount)
                    {
                        var pos =
                            stateData.GetPositionIdsAtIndex(0, row.RowIndex);
                        AddError(
                            new RST_MultiStepWidenCountErrorMessage(
                                    sumSteppingsLeft,
                                    stepByteCount,
                                    pos),
                                stateData);
                    }

                    // The left walk starts at the anchor and moves toward lower positions.
                    var multiStepPosition = exprangeStartForAll;
                    foreach (var steppingsLeft in multisteppingsLeft.OrderBy(a => a.Index))
                    {
                        // The first item moves by Distance*2; every later one adds 2 more to step
                        // past the previous widening needle pair. Anchor 29 with distances 1 and 2
                        // gives 27, then 27-6=21. If the first distance is 0 the position stays at
                        // the anchor, so the second step gets no extra 2 either.
                        var distanceInByte = steppingsLeft.Distance *
                                             byteToRealProcessMultiplier;
                        if (multiStepPosition != exprangeStartForAll)
                        {
                            distanceInByte += byteToRealProcessMultiplier;
                        }

                        multiStepPosition -= distanceInByte;

                        if (canHandleDoublingStitches)
                        {
                            if (layer.HasValue)
                            {
                                // L0 forces odd positions by stepping right, L1 forces even
                                // positions by stepping left, and no layer forces odd positions by
                                // stepping left.
                                if ((byte)layer.Value == 0) // layer0
                                {
                                    if (multiStepPosition % 2 == 0)
                                    {
                                        multiStepPosition++;
                                    }
                                }
                                else if (layer.Value == KwLayer.L1) // layer1
                                {
                                    if (multiStepPosition % 2 == 1)
                                    {
                                        multiStepPosition--;
                                    }
                                }
                            }
                            else
                            {
                                if (multiStepPosition % 2 == 0)
                                {
                                    multiStepPosition--;
                                }
                            }
                        }

                        var p = multiStepPosition;
                        // The walk continues from p even when an error is reported, so later items
                        // keep their relative spacing.
                        if (widenRefMap.ContainsKey(p))
                        {
                            // double widening position is an error
                            var pos =
                                stateData.GetPositionIdsAtIndex(p, row.RowIndex);
                            AddError(
                                new RST_MultiStepWidenOverlapErrorMessage(
                                        (int)widenRefMap[p].Index,
                                        (int)steppingsLeft.Index,
                                        p,
                                        pos),
                                    stateData);
                        }
                        else if (p < shapeRange.Start)
                        {
                            // A position left of the range start is reported and not written.
                            var pos =
                                stateData.GetPositionIdsAtIndex(p, row.RowIndex);
                            AddError(
                                new RST_MultiStepWidenPosErrorMessage(
                                        p, pos),
                                    stateData);
                        }
                        else
                        {
                            // Recording p lets later items, and the right pass of a single range,
                            // detect collisions.
                            widenRefMap[p] = steppingsLeft;

                            // The flags start from zero, so any flags already at p are replaced by
                            // the overlap width and the leftward stepping direction.
                            var flags = (FormFlags)0;
                            flags = FormFlagsEncoder.SetWideningOverlapWidth(flags, steppingsLeft.ShapeOverlapWidthWidening);
                            flags = FormFlagsEncoder.SetWideningSteppingDirection(flags, ShapeSteppingDirection.ToLeft);
                            needleFormFlags[p] = flags;
                            needleFormModuleKeys[p] = formModuleKey;
                            // Because the left walk moves downward, the first placed position is
                            // the rightmost one and becomes the lower bound for right-side
                            // placements.
                            if (inverseDoubleWidthMaxPosition == -1)
                            {
                                inverseDoubleWidthMaxPosition = p;
                            }
                        }
                    }
                }

                if (startData.InverseDoublingWidthRight > 0 && isLastRange)
                {
                    var halfLength = shapeRange.Count / 2;
                    // Unlike the left side there is no -1: for Start 10 and Count 20 this is 20,
                    // one past the left half's anchor of 19.
                    var exprangeEnd = shapeRange.Start + halfLength; // the + doubling position

                    // exprangeEnd = exprangeStart + width
                    // width = exprangeEnd - exprangeStart

                    var exprangeStart = shapeRange.Start;
                    var stepByteCount = startData.InverseDoublingWidthRight / byteToRealPositionMultiplier;
                    int byteMinPosition;
                    int byteMaxPosition;
                    // A single range limits the right side to its right half (bytes 20/2=10 to
                    // 29/2=14, anchor 20); otherwise the whole range is used from its start.
                    if (isFirstRange)
                    {
                        byteMinPosition = exprangeEnd / byteToRealProcessMultiplier;
                        byteMaxPosition = (shapeRange.Start + shapeRange.Count - 1) / byteToRealProcessMultiplier;
                        exprangeStart = exprangeEnd;
                    }
                    else
                    {
                        byteMinPosition = shapeRange.Start / byteToRealProcessMultiplier;
                        byteMaxPosition = (shapeRange.Start + shapeRange.Count - 1) / byteToRealProcessMultiplier;
                    }

                    if (canSetInverseWidening)
                    {
                        // Takes the minimum byte position first, unlike CalculateLeftSide.
                        var calculationSuccessfull = calculator.CalculateRightSide(
                            byteMinPosition,
                            byteMaxPosition,
                            stepByteCount,
                            null,
                            0,
                            1);
                        if (calculationSuccessfull.Success)
                        {
                            foreach (var calculation in calculationSuccessfull.StepItems)
                            {
                                var itemRef = startData.CreateMultiStepWideningItem();
                                calculation.CopyTo(itemRef);

                                startData.AddMultiStepWideningItem(itemRef);
                            }

                            // nur die betroffenen KW-Klötze beachten
                            currentRowMultisteppingsRight = startData.MultiStepWideningItems.Where(
                                item => item.Side == MultiStepSide.Right).ToArray();
                        }
                    }

                    var multisteppingsRight = currentRowMultisteppingsRight.Where(a =>
                            a.Side == MultiStepSide.Right).
                        ToArray();
                    // The right walk starts at the anchor and moves toward higher positions.
                    var position = exprangeStart;

                    // fehlerhafte Verbreiterung: die Verbreiterungen haben nicht die gleiche Größe wie der Außenring
                    {
                        // Same sum check as on the left side: the widths of all right items must
                        // add up to the right inverse doubling width.
                        var sumSteppingsRight = multisteppingsRight.Sum(a => (int)a.ShapeOverlapWidthWidening);
                        if (sumSteppingsRight != stepByteCount)
                        {
                            var pos =
                                stateData.GetPositionIdsAtIndex(0, row.RowIndex);
                            AddError(
                                new RST_MultiStepWidenCountErrorMessage(
                                        sumSteppingsRight,
                                        stepByteCount,
                                        pos),
                                    stateData);
                        }

                        foreach (var steppingsRight in multisteppingsRight.OrderBy(a => a.Index))
                        {
                            // Mirror of the left walk: anchor 20 with distances 1 and 2 gives 22,
                            // then 22+6=28; without a layer these snap up to 23 and 29.
                            var distanceInByte = steppingsRight.Distance *
                                                 byteToRealProcessMultiplier;
                            if (position != exprangeStart)
                            {
                                distanceInByte += byteToRealProcessMultiplier;
                            }

                            position += distanceInByte;

                            // Without a layer the right side snaps even positions up, where the
                            // left side snaps them down, so both sides stay inside their halves.
                            if (canHandleDoublingStitches)
                            {
                                if (layer.HasValue)
                                {
                                    if ((byte)layer.Value == 0) // layer0
                                    {
                                        if (position % 2 == 0)
                                        {
                                            position++;
                                        }
                                    }
                                    else if (layer.Value == KwLayer.L1) // layer1
                                    {
                                        if (position % 2 == 1)
                                        {
                                            position--;
                                        }
                                    }
                                }
                                else
                                {
                                    if (position % 2 == 0)
                                    {
                                        position++;
                                    }
                                }
                            }

                            var p = position;
                            if (widenRefMap.ContainsKey(p))
                            {
                                // double widening position is an error
                                var pos =
                                    stateData.GetPositionIdsAtIndex(p, row.RowIndex);
                                AddError(
                                    new RST_MultiStepWidenOverlapErrorMessage(
                                            (int)widenRefMap[p].Index,
                                            (int)steppingsRight.Index,
                                            p,
                                            pos),
                                        stateData);
                            }
                            else if (p > shapeRange.Start + shapeRange.Count - 1)
                            {
                                // A position past the last needle of the range is reported and not
                                // written.
                                var pos =
                                    stateData.GetPositionIdsAtIndex(p, row.RowIndex);
                                AddError(
                                    new RST_MultiStepWidenPosErrorMessage(
                                            p, pos),
                                        stateData);
                            }
                            else if (p <= inverseDoubleWidthMaxPosition)
                            {
                                // Reaching or crossing the rightmost left-side widening of the
                                // same range is reported as a left-right overlap instead of being
                                // written.
                                var pos =
                                    stateData.GetPositionIdsAtIndex(p, row.RowIndex);
                                AddError(
                                    new RST_MultiStepOverlapLeftRightErrorMessage(pos),
                                        stateData);
                            }
                            else
                            {
                                widenRefMap[p] = steppingsRight;
                                // As on the left side, the flags start from zero and carry this
                                // item's overlap width with the rightward stepping direction.
                                var flags = (FormFlags)0;
                                flags = FormFlagsEncoder.SetWideningOverlapWidth(flags, steppingsRight.ShapeOverlapWidthWidening);
                                flags = FormFlagsEncoder.SetWideningSteppingDirection(flags, ShapeSteppingDirection.ToRight);
                                needleFormFlags[p] = flags;
                                needleFormModuleKeys[p] = formModuleKey;
                            }
                        }
                    }
                }
            }

            // The collected needle data only takes effect on the row once both arrays are set
            // here.
            row.Set(NeedleDataKind.FormModuleKey, needleFormModuleKeys);
            row.Set(NeedleDataKind.FormFlags, needleFormFlags);
        }
    }
}
