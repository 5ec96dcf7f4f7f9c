/*
 * Turns a shape's needle geometry into arrays of step items for the left or right half, each with
 * a distance, narrowing and widening overlap widths, side, index and narrowing look.
 * CalculateLeftSide and CalculateRightSide first try a jag variant (saw teeth, trapeze or pleat)
 * through CalculateJagsLeft/CalculateJagsRight. If that fails, they clear
 * IsJagCalculationSuccessfull on the passed JagCalculationInfo and fall back to evenly spaced
 * steps or a 1/0 pattern from FindSteppingByDithering. CalculateDoublingLeftSide and
 * CalculateDoublingRightSide place doubling steps from user distances, retrying with wider cover
 * widths when asked to choose one. The class has no fields, so every call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

internal class CalculateMultiSteppings : ICalculateMultiSteppings
{
    #region Abstäufelung

    #region Linke Seite

    /// <summary>
    /// Dispatches on jagInfo.JagType and returns (false, null) for an unhandled type, for zero
    /// narrowing rows, or when the chosen builder finds the layout impossible.
    /// borderStepLeftOutside counts needles; divided by coverWidth and rounded up it gives the
    /// marking count. For example, 5 needles at cover width 2 give 3 markings, and the last one
    /// covers only 1 needle.
    /// </summary>
    private (bool Success, ICalculatedMultiStepItem[] StepItems) CalculateJagsLeft(int needlePosMiddle, int borderStepLeftOutside,
        JagCalculationInfo jagInfo, ushort currentRowStepIndexForTargetTableOnly, int coverWidth = 1)
    {
        // A zero row count is treated as no jag possible, which makes CalculateLeftSide fall back
        // to plain stepping.
        if (jagInfo.TotalNarrowingRowsOfMainShapeLine == 0)
        {
            return (false, null);
        }

        // Never below 1, so the saw-tooth and trapeze builders always emit at least one marking,
        // even for a zero border step.
        var countMarkingsBaseOnBorderStep = (int)Math.Max(1, Math.Ceiling((double)borderStepLeftOutside / coverWidth));
        if (jagInfo.JagType == ShapeMultiStepJagType.SawTeeth)
        {
            // Width counted inclusively from StartNeedleFirstStep up to the middle needle, e.g.
            // start 61 and middle 100 give 40.
            var bottomWidth = needlePosMiddle - jagInfo.StartNeedleFirstStep + 1;
            var stepSizeBottomNarrowing = GetStepSizeBottomNarrowingForSawTooth(bottomWidth, jagInfo, coverWidth);
            var stepItems = CalculateSawToothItems(jagInfo, countMarkingsBaseOnBorderStep, coverWidth,
                currentRowStepIndexForTargetTableOnly, stepSizeBottomNarrowing, borderStepLeftOutside);

            // The builders return null as soon as one marking gets an impossible distance, and
            // that whole jag is rejected.
            return stepItems is null
                ? (false, null)
                : (true, stepItems.ToArray());
        }

        if (jagInfo.JagType == ShapeMultiStepJagType.Trapeze)
        {
            var bottomWidth = needlePosMiddle - jagInfo.StartNeedleFirstStep + 1;
            var trapezeWidth = GetTrapezeWidth(bottomWidth, jagInfo, coverWidth);
            // A trapeze narrower than one needle cannot be laid out. This also catches negative
            // widths, when darts and narrowings need more needles than twice the bottom width.
            if (trapezeWidth < 1)
            {
                return (false, null);
            }

            var stepItems = CalculateTrapezeItems(jagInfo, countMarkingsBaseOnBorderStep, coverWidth,
                currentRowStepIndexForTargetTableOnly, trapezeWidth, borderStepLeftOutside);

            return stepItems is null
                ? (false, null)
                : (true, stepItems.ToArray());
        }

        if (jagInfo.JagType == ShapeMultiStepJagType.Pleat)
        {
            // A PleatCount of 0 is treated as one pleat, which keeps the pleat divisor non-zero.
            // The border step count is handed over as the number of needles to fold into pleats.
            var pCount = Math.Max((int)jagInfo.PleatCount, 1);
            var pIndex = borderStepLeftOutside;
            var totalWidth = needlePosMiddle - jagInfo.StartNeedleFirstStep + 1;
            var stepItems = CalculateMultiStepItemsForOneSide(
                currentRowStepIndexForTargetTableOnly, pIndex, pCount, totalWidth, MultiStepSide.Left);

            // An empty list means the pleats were too narrow or did not fit the inside width.
            return stepItems.Any() ? (true, stepItems.ToArray()) : (false, null);
        }

        return (false, null);
    }

    /// <summary>
    /// Mirror of CalculateJagsLeft, with widths measured from the middle needle out to
    /// StartNeedleFirstStep on the right: middle 100 and start 139 give 40. The saw-tooth and
    /// trapeze builders and the pleat builder are shared with the left side.
    /// </summary>
    public (bool Success, ICalculatedMultiStepItem[] StepItems) CalculateJagsRight(int needlePosMiddle,
        int borderStepRightOutside, JagCalculationInfo jagInfo, ushort currentRowStepIndexForTargetTableOnly, int coverWidth = 1)
    {
        if (jagInfo.TotalNarrowingRowsOfMainShapeLine == 0)
        {
            return (false, null);
        }

        var countMarkingsBaseOnBorderStep = (int)Math.Max(1, Math.Ceiling((double)borderStepRightOutside / coverWidth));
        if (jagInfo.JagType == ShapeMultiStepJagType.SawTeeth)
        {
            var bottomWidth = jagInfo.StartNeedleFirstStep - needlePosMiddle + 1;
            var stepSizeBottomNarrowing = GetStepSizeBottomNarrowingForSawTooth(bottomWidth, jagInfo, coverWidth);
            var stepItems = CalculateSawToothItems(jagInfo, countMarkingsBaseOnBorderStep, coverWidth,
                currentRowStepIndexForTargetTableOnly, stepSizeBottomNarrowing, borderStepRightOutside);

            return stepItems is null ? (false, null) : (true, stepItems.ToArray());
        }

        if (jagInfo.JagType == ShapeMultiStepJagType.Trapeze)
        {
            var bottomWidth = jagInfo.StartNeedleFirstStep - needlePosMiddle + 1;
            var trapezeWidth = GetTrapezeWidth(bottomWidth, jagInfo, coverWidth);
            if (trapezeWidth < 1)
            {
                return (false, null);
            }

            var stepItems = CalculateTrapezeItems(jagInfo, countMarkingsBaseOnBorderStep, coverWidth,
                currentRowStepIndexForTargetTableOnly, trapezeWidth, borderStepRightOutside);

            return stepItems is null ? (false, null) : (true, stepItems.ToArray());
        }

        if (jagInfo.JagType == ShapeMultiStepJagType.Pleat)
        {
            var pCount = Math.Max((int)jagInfo.PleatCount, 1);
            var pIndex = borderStepRightOutside;
            var totalWidth = jagInfo.StartNeedleFirstStep - needlePosMiddle + 1;
            var stepItems = CalculateMultiStepItemsForOneSide(
                currentRowStepIndexForTargetTableOnly, pIndex, pCount, totalWidth, MultiStepSide.Right);

            return stepItems.Any() ? (true, stepItems.ToArray()) : (false, null);
        }

        return (false, null);
    }

    /// <summary>
    /// Splits step needles into pCount pleats, each emitted as a run of consecutive items. A
    /// pleat's overlap widths are 1 at both ends and 2 inside, so a pleat of width w yields w/2 + 1
    /// items whose overlaps add up to w. Index runs on across pleats, and only the first item of
    /// each pleat carries a distance; the rest get 0.
    /// </summary>
    private static List<ICalculatedMultiStepItem> CalculateMultiStepItemsForOneSide(
        ushort currentRowStepIndex, int step, int pCount, int insideShapeWidth, MultiStepSide multiStepSide)
    {
        // An odd needle count is rounded up to even so pleats are built from pairs. The extra
        // needle is given back in the first pleat, which omits its closing width-1 item; for
        // example, width 4 then becomes items 1 + 2 = 3 needles.
        var addWiden = step % 2 == 1;
        if (addWiden)
        {
            step++;
        }

        // Base pleat width, always even: step 10 with 2 pleats gives floor(10 / 4) * 2 = 4.
        var width = (int)Math.Floor((double)step / (pCount * 2)) * 2;
        var biggerWidth = width + 2;
        // countSmall is the number of leftover needle pairs. The first countBig pleats get width
        // and the last countSmall get width + 2, so all widths sum to step. For step 10 and 2
        // pleats, 5 % 2 = 1, giving pleats of 4 and 6.
        var countSmall = (step / 2) % pCount;
        var countBig = pCount - countSmall;
        var pItems = new List<ICalculatedMultiStepItem>();
        // A base width under 2 means more pleats than needle pairs, e.g. step 2 with 2 pleats, and
        // no pleats are produced.
        if (width < 2)
        {
            return pItems;
        }

        // Needles the pleats consume plus half as many again, rounded up: step 10 uses 15. If that
        // exceeds the inside width, the pleats do not fit.
        var usedNeedles = step + (int)Math.Ceiling(step / 2d);
        if (usedNeedles > insideShapeWidth)
        {
            return pItems;
        }

        // Spare needles shared evenly over both sides of every pleat, e.g. (40 - 15) / 4 = 6.
        var distToMid = (short)((insideShapeWidth - usedNeedles) / (pCount * 2));
        ushort stepIndex = 0;
        short distanceToPreviousInside = 0;
        for (var i = 0; i < pCount; i++)
        {
            var stepWidth = i < countBig ? width : biggerWidth;
            var firstWithIncreased = i == 0 && addWiden;
            // A pleat of width w normally gets w/2 + 1 items; the widened first pleat gets one
            // fewer.
            var numberOfSteps = firstWithIncreased ? stepWidth / 2 : stepWidth / 2 + 1;
            // The first item's distance adds three parts: the pleat's own span (items minus 1),
            // its share of spare needles, and the gap carried from the previous pleat. Trace step
            // 10, 2 pleats, inside width 40: pleat 0 has 3 items and distance 2 + 6 + 0 = 8; pleat
            // 1 has 4 items and distance 3 + 6 + 7 = 16.
            var dist =
                (short)((numberOfSteps - 1)
                        + distToMid
                        + distanceToPreviousInside);

            for (var y = 0; y < numberOfSteps; y++)
            {
                // The first item always has overlap 1. The last does too, except in the widened
                // first pleat, where dropping that closing 1 absorbs the needle added above.
                var narrowWidth = y == 0 || (y == numberOfSteps - 1 && !firstWithIncreased)
                    ? ShapeOverlapWidthNarrowing.One
                    : ShapeOverlapWidthNarrowing.Two;
                var wideWidth = y == 0 || (y == numberOfSteps - 1 && !firstWithIncreased)
                    ? ShapeOverlapWidthWidening.One
                    : ShapeOverlapWidthWidening.Two;

                // Only a pleat's first item gets a distance; the following items carry 0.
                var distanceToMiddle = y == 0 ? (short)dist : (short)0;
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = narrowWidth,
                    ShapeOverlapWidthWidening = wideWidth,
                    Side = multiStepSide,
                    Index = stepIndex,
                    SteppingRowIndex = currentRowStepIndex,
                    ShapeNarrowingLook = ShapeNarrowingLook.Underlying,
                    Distance = distanceToMiddle
                }; // no narrowings for pleats
                stepIndex++;
                pItems.Add(stepItem);
            }

            // Gap carried to the next pleat is this pleat's item count minus 2 plus the spare
            // share, e.g. 3 - 2 + 6 = 7.
            distanceToPreviousInside = (short)(numberOfSteps - 2 + distToMid);
        }

        return pItems;
    }

    /// <summary>
    /// Width for each trapeze. Start from twice the bottom width and subtract the narrowing needles
    /// of every dart, the flat jag needles and twice 1 + coverWidth, then divide by the number of
    /// trapeze gaps. Even dart counts use all darts for jag needles and darts - 1 as gaps; odd
    /// counts use darts - 1 for jag needles and all darts as gaps. Trace bottom 40, cover 1, 2
    /// rows, 3 darts, 4 flat needles: (80 - 12 - 8 - 4) / 3 = 18.
    /// </summary>
    private int GetTrapezeWidth(int bottomWidth, JagCalculationInfo jagInfo, int coverWidth)
    {
        var usedNeedles = 1 + coverWidth;
        var narrowingNeedles = jagInfo.TotalNarrowingRowsOfMainShapeLine * coverWidth * jagInfo.CountOfDarts * 2;
        var jagNeedles = jagInfo.CountOfDarts % 2 == 0
            ? jagInfo.JagNeedlesWithoutSlope * jagInfo.CountOfDarts
            : jagInfo.JagNeedlesWithoutSlope * (jagInfo.CountOfDarts - 1);
        var countDist = jagInfo.CountOfDarts % 2 == 1 ? jagInfo.CountOfDarts : jagInfo.CountOfDarts - 1;
        var trapezeWidth = (bottomWidth * 2 - narrowingNeedles - jagNeedles - usedNeedles * 2) / countDist;
        return trapezeWidth;
    }

    /// <summary>
    /// Spacing between saw teeth. From the bottom width, subtract the jag's distance to the centre,
    /// 2 needles and one needle per dart, then divide by the dart count. The result is never less
    /// than coverWidth. Trace bottom 40, centre distance 5, 3 darts, cover 1: (40 - 5 - 2 - 3) / 3
    /// = 10.
    /// </summary>
    private short GetStepSizeBottomNarrowingForSawTooth(int bottomWidth, JagCalculationInfo jagInfo, int coverWidth)
    {
        ushort countDist = jagInfo.CountOfDarts;
        var needlesAvailable = Math.Max(
            bottomWidth - jagInfo.JagDistanceToCenter - 2 - countDist,
            coverWidth);

        // The divisor is clamped to 1 so a dart count of 0 does not divide by zero.
        var check = Math.Max((double)countDist, 1);

        return (short)Math.Max((ushort)Math.Floor(needlesAvailable / check), coverWidth);
    }

    /// <summary>
    /// Builds one item per marking, or returns null as soon as a distance cannot be realised. The
    /// first marking is placed from JagDistanceToCenter and later ones one tooth step apart. Later
    /// markings, and the first when narrowings sit at the outside, lose coverWidth for each
    /// narrowing row already done (IndexOfNarrowingRowOfMainShapeLine counts from 1).
    /// </summary>
    private List<ICalculatedMultiStepItem> CalculateSawToothItems(JagCalculationInfo jagInfo,
        int countMarkingsBaseOnBorderStep,
        int coverWidth,
        ushort currentRowStepIndexForTargetTableOnly, short stepSizeBottomNarrowing, int borderStep)
    {
        var items = new List<ICalculatedMultiStepItem>();
        // The previous look starts as Underlying, so a first marking that resolves to Overlying
        // already triggers the shift below.
        var lastNarrowingLook = ShapeNarrowingLook.Underlying;
        short lastDistAddition = 0;
        for (ushort i = 0; i < countMarkingsBaseOnBorderStep; i++)
        {
            var narrowingLook = jagInfo.NarrowingLook;
            // Alternating looks resolve per marking. OverlyingAlternating gives Underlying on even
            // indexes and Overlying on odd ones; UnderlyingAlternating gives the reverse. This
            // phase is opposite to the one in the trapeze and plain stepping loops.
            if (narrowingLook == ShapeNarrowingLook.OverlyingAlternating)
            {
                narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
            }
            else if (narrowingLook == ShapeNarrowingLook.UnderlyingAlternating)
            {
                narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Overlying : ShapeNarrowingLook.Underlying;
            }

            if (stepSizeBottomNarrowing <= 0)
            {
                // minimale Abstaueflung nicht mehr realisierbar
                // => Abstaeufelung nicht berechenbar
                return null;
            }

            short distanceToMiddleOfShape;
            if (i == 0)
            {
                if (jagInfo.IsJagNarrowingsAtTheOutside)
                {
                    // With narrowings at the outside, the first marking also clears the narrowing
                    // rows still to come. For distance 5, 3 rows and cover 1 this gives 8 at row 1
                    // and 6 at row 3.
                    distanceToMiddleOfShape = (short)(
                        jagInfo.JagDistanceToCenter +
                        jagInfo.TotalNarrowingRowsOfMainShapeLine * coverWidth -
                        (jagInfo.IndexOfNarrowingRowOfMainShapeLine - 1) * coverWidth);
                }
                else
                {
                    distanceToMiddleOfShape = (short)jagInfo.JagDistanceToCenter;
                }
            }
            else
            {
                // Later markings sit one tooth step apart, reduced by the rows already narrowed:
                // step 10 and cover 1 give 10 at row 1 and 8 at row 3.
                distanceToMiddleOfShape = (short)(stepSizeBottomNarrowing -
                                                  (jagInfo.IndexOfNarrowingRowOfMainShapeLine - 1) * coverWidth);
            }

            // On a switch to Overlying, the marking's distance grows by up to one cover width and
            // the amount is remembered. On the next switch back, the marking takes that same
            // amount off again.
            if (narrowingLook != lastNarrowingLook)
            {
                if (narrowingLook == ShapeNarrowingLook.Overlying)
                {
                    var widening = Math.Min(stepSizeBottomNarrowing, (short)coverWidth);
                    distanceToMiddleOfShape += widening;
                    lastDistAddition = widening;
                }
                else
                {
                    distanceToMiddleOfShape -= lastDistAddition;
                }

                lastNarrowingLook = narrowingLook;
            }

            // When the border step is not a multiple of coverWidth, the last marking covers only
            // the remainder. Border 5 with cover 2 gives a last cover width of 1 and a difference
            // of 1. The distance grows by that difference for Underlying looks with outside
            // narrowings and shrinks for Overlying looks with inside narrowings. Reassigning
            // coverWidth affects only this last item.
            if (i == countMarkingsBaseOnBorderStep - 1 && borderStep % coverWidth > 0)
            {
                var coverWidthBefore = coverWidth;
                coverWidth = borderStep % coverWidth;
                if (narrowingLook == ShapeNarrowingLook.Underlying && jagInfo.IsJagNarrowingsAtTheOutside)
                {
                    distanceToMiddleOfShape += (short)(coverWidthBefore - coverWidth);
                }
                else if (narrowingLook == ShapeNarrowingLook.Overlying && !jagInfo.IsJagNarrowingsAtTheOutside)
                {
                    distanceToMiddleOfShape -= (short)(coverWidthBefore - coverWidth);
                }
            }
            if (distanceToMiddleOfShape < 0)
            {
                // Abstäufelung nicht mehr realisierbar
                // => Abstaeufelung nicht berechenbar
                return null;
            }

            items.Add(new CalculatedMultiStepItem
            {
                ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                Side = MultiStepSide.Left,
                Index = i,
                SteppingRowIndex = currentRowStepIndexForTargetTableOnly,
                ShapeNarrowingLook = narrowingLook,
                Distance = distanceToMiddleOfShape
            });
        }

        return items;
    }

    /// <summary>
    /// Markings alternate between trapeze tops and flat jag parts. Index 0 gets half the trapeze,
    /// rounded up; odd indexes get the flat jag needles; even indexes above 0 get a full trapeze
    /// plus the narrowing rows on both sides. Each adds coverWidth - 1. Trace trapeze 18, 2 rows,
    /// row index 1, cover 1, 4 flat needles: 9 + 2 - 1 = 10, then 4, then 18 + 4 - 2 = 20, then 4.
    /// </summary>
    private List<ICalculatedMultiStepItem> CalculateTrapezeItems(JagCalculationInfo jagInfo,
        int countMarkingsBaseOnBorderStep,
        int coverWidth,
        ushort currentRowStepIndexForTargetTableOnly, int trapezeWidth, int borderStep)
    {
        var items = new List<ICalculatedMultiStepItem>();
        var lastNarrowingLook = ShapeNarrowingLook.Underlying;
        short lastDistAddition = 0;
        for (ushort i = 0; i < countMarkingsBaseOnBorderStep; i++)
        {
            var narrowingLook = jagInfo.NarrowingLook;
            // OverlyingAlternating gives Overlying on even indexes, and UnderlyingAlternating
            // gives Underlying on even indexes.
            if (narrowingLook == ShapeNarrowingLook.OverlyingAlternating)
            {
                narrowingLook = i % 2 != 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
            }
            else if (narrowingLook == ShapeNarrowingLook.UnderlyingAlternating)
            {
                narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
            }

            int distanceToMiddleOfShape;
            if (i == 0)
            {
                distanceToMiddleOfShape = (int)Math.Ceiling(trapezeWidth / 2d)
                                          + jagInfo.TotalNarrowingRowsOfMainShapeLine * coverWidth
                                          - jagInfo.IndexOfNarrowingRowOfMainShapeLine * coverWidth
                                          + coverWidth - 1;
            }
            else if (i % 2 == 1)
            {
                distanceToMiddleOfShape = jagInfo.JagNeedlesWithoutSlope + coverWidth - 1;
            }
            else
            {
                distanceToMiddleOfShape = trapezeWidth
                                          + jagInfo.TotalNarrowingRowsOfMainShapeLine * coverWidth * 2
                                          - jagInfo.IndexOfNarrowingRowOfMainShapeLine * coverWidth * 2
                                          + coverWidth - 1;
            }

            // The same look-switch shift as for saw teeth, but always a full coverWidth.
            if (narrowingLook != lastNarrowingLook)
            {
                if (narrowingLook == ShapeNarrowingLook.Overlying)
                {
                    var widening = (short)coverWidth;
                    distanceToMiddleOfShape += widening;
                    lastDistAddition = widening;
                }
                else
                {
                    distanceToMiddleOfShape -= lastDistAddition;
                }
            }

            lastNarrowingLook = narrowingLook;
            // Remainder cover width for a border step not divisible by coverWidth. The distance
            // grows by the difference for an Underlying trapeze-top marking (even index) and
            // shrinks for an Overlying flat marking (odd index).
            if (i == countMarkingsBaseOnBorderStep - 1 && borderStep % coverWidth > 0)
            {
                var coverWidthBefore = coverWidth;
                coverWidth = borderStep % coverWidth;
                if (i % 2 == 0 && narrowingLook == ShapeNarrowingLook.Underlying)
                {
                    distanceToMiddleOfShape += (short)(coverWidthBefore - coverWidth);
                }
                if (i % 2 == 1 && narrowingLook == ShapeNarrowingLook.Overlying)
                {
                    distanceToMiddleOfShape -= (short)(coverWidthBefore - coverWidth);
                }
            }
            if (distanceToMiddleOfShape < 0)
            {
                // Abstäufelung nicht mehr realisierbar
                // => Abstaeufelung nicht berechenbar
                return null;
            }

            items.Add(new CalculatedMultiStepItem
            {
                ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                Side = MultiStepSide.Left,
                Index = i,
                SteppingRowIndex = currentRowStepIndexForTargetTableOnly,
                ShapeNarrowingLook = narrowingLook,
                Distance = (short)distanceToMiddleOfShape
            });
        }

        return items;
    }

    #endregion

    #region One Side

    /// <summary>
    /// Left-half entry point. Jag variants are tried first; if they fail,
    /// IsJagCalculationSuccessfull is set false on jagInfo. The plain path spreads countSteps /
    /// coverWidth steps over the needles between firstInsidePos and needlePosMiddle. Steps are
    /// evenly spaced, or follow the 1/0 pattern from FindSteppingByDithering when the spacing is
    /// one needle or the steps would run past the inside edge. Returns (false, null) when neither
    /// fits.
    /// </summary>
    public (bool Success, ICalculatedMultiStepItem[] StepItems) CalculateLeftSide(int needlePosMiddle,
        int firstInsidePos, int countSteps, JagCalculationInfo jagInfo, ushort currentRowStepIndex = 0,
        int coverWidth = 1)
    {
        if (jagInfo is not null && jagInfo.JagType != ShapeMultiStepJagType.Default)
        {
            // countSteps is passed as the border step, still in needles before the division by
            // coverWidth below.
            var jagItems = CalculateJagsLeft(needlePosMiddle, countSteps, jagInfo, currentRowStepIndex, coverWidth);
            if (jagItems.Success)
            {
                return jagItems;
            }

            jagInfo.IsJagCalculationSuccessfull = false;
            if (jagInfo.JagType == ShapeMultiStepJagType.Pleat)
            {
                // After a failed pleat, the fallback steps use cover width 1 regardless of the
                // argument.
                coverWidth = 1;
            }
        }

        // Converts needles into steps: 7 needles at cover width 2 give 3 steps. The result is
        // never 0, which keeps the divisions below valid.
        countSteps = Math.Max(1, countSteps / coverWidth);
        var availableWidth = needlePosMiddle - firstInsidePos;
        // Even spacing per step, at least coverWidth: 40 needles for 4 steps give 10.
        var widthOnlyFromMiddle = (short)Math.Max(availableWidth / countSteps, coverWidth);
        var withMiddleStep = true;
        // Outermost step position if the first step is a half-width middle step. Middle 100, 4
        // steps of 10 and max(4 / 2, 1) = 2 give 100 - 30 - 2 = 68. If that lands within one
        // needle of the inside edge, the middle step is dropped and the position recomputed
        // without it.
        var distFirstMid = needlePosMiddle - (countSteps - 1) * widthOnlyFromMiddle - (short)Math.Max(countSteps / 2, coverWidth);
        if (distFirstMid <= firstInsidePos + 1) // the +1 is for the left side where step can't be placed on the same position then needle
        {
            distFirstMid = needlePosMiddle - (countSteps - 1) * widthOnlyFromMiddle;
            withMiddleStep = false;
        }

        var stepItems = new List<ICalculatedMultiStepItem>();

        // Dithering is used when even the plain spacing reaches the inside edge, or when the
        // spacing is already one needle.
        if (distFirstMid <= firstInsidePos || widthOnlyFromMiddle == 1)
        {
            // Dithering needs more needles than steps; for equal counts FindSteppingByDithering
            // would only return its failure marker.
            if (availableWidth <= countSteps)
            {
                return (false, null);
            }

            // calculate screwing
            FindSteppingByDithering(availableWidth, countSteps, out var diffStepIndexes);
            // A one-element array is FindSteppingByDithering's failure marker.
            if (diffStepIndexes.Length == 1)
            {
                return (false, null);
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var narrowingLook = jagInfo is not null
                    ? jagInfo.NarrowingLook
                    : ShapeNarrowingLook.Underlying;
                if (narrowingLook == ShapeNarrowingLook.OverlyingAlternating)
                {
                    narrowingLook = i % 2 != 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }
                else if (narrowingLook == ShapeNarrowingLook.UnderlyingAlternating)
                {
                    narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }

                // Each step takes distance 1 or 0 from the pattern, e.g. 1, 0, 1, 0, 0.
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Left,
                    Index = i,
                    SteppingRowIndex = currentRowStepIndex,
                    Distance = diffStepIndexes[i],
                    ShapeNarrowingLook = narrowingLook
                };
                stepItems.Add(stepItem);
            }
        }
        else
        {
            // Stored distances are the spacing minus one, e.g. spacing 10 becomes 9.
            widthOnlyFromMiddle--;
            for (ushort i = 0; i < countSteps; i++)
            {
                var narrowingLook = jagInfo is not null
                    ? jagInfo.NarrowingLook
                    : ShapeNarrowingLook.Underlying;
                if (narrowingLook == ShapeNarrowingLook.OverlyingAlternating)
                {
                    narrowingLook = i % 2 != 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }
                else if (narrowingLook == ShapeNarrowingLook.UnderlyingAlternating)
                {
                    narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }

                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Left,
                    Index = i,
                    SteppingRowIndex = currentRowStepIndex,
                    ShapeNarrowingLook = narrowingLook
                };
                // With a middle step, the first distance is half the spacing or half the step
                // count, whichever is larger. Spacing 9 and 4 steps give max(4, 2) = 4, then 9 for
                // the rest.
                if (withMiddleStep)
                {
                    stepItem.Distance =
                        i == 0 ? (short)Math.Max(widthOnlyFromMiddle / 2, countSteps / 2) : widthOnlyFromMiddle;
                }
                else
                {
                    stepItem.Distance = widthOnlyFromMiddle;
                }

                stepItems.Add(stepItem);
            }
        }

        return (true, stepItems.ToArray());
    }

    /// <summary>
    /// A coverWidth of 0 means the width is chosen automatically. Cover widths from 1 upward are
    /// tried while the result is CoverWidthNotPossible; past 6 the last failing result is returned.
    /// A given non-zero coverWidth is tried only once.
    /// </summary>
    public (CalculateMultiSteppingsResult result, ICalculatedMultiStepItem[] stepItems)
        CalculateDoublingLeftSide(int needlePosMiddle,
            int firstInsidePos, int doublingWidth, int coverWidth, int distanceToMiddle, int distanceToEachOther)
    {
        var autoCalcCoverWidth = false;
        if (coverWidth == 0)
        {
            autoCalcCoverWidth = true;
            coverWidth = 1;
        }

        var result = CalculateDoublingLeftSideWithFixedCoverWidth(needlePosMiddle, firstInsidePos, doublingWidth,
            coverWidth, distanceToMiddle, distanceToEachOther);
        while (result.result == CalculateMultiSteppingsResult.CoverWidthNotPossible)
        {
            if (!autoCalcCoverWidth)
            {
                return result;
            }

            coverWidth++;
            if (coverWidth > 6)
            {
                // (reserved)needle <=> (reserved)needle
                return result;
            }

            result = CalculateDoublingLeftSideWithFixedCoverWidth(needlePosMiddle, firstInsidePos, doublingWidth,
                coverWidth, distanceToMiddle, distanceToEachOther);
        }

        return result;
    }

    private (CalculateMultiSteppingsResult result, ICalculatedMultiStepItem[] stepItems)
        CalculateDoublingLeftSideWithFixedCoverWidth(int needlePosMiddle,
            int firstInsidePos, int doublingWidth, int coverWidth, int distanceToMiddle, int distanceToEachOther)
    {
        // The doubling width in whole cover widths. 0 means the cover width is wider than the
        // doubling and is reported as CoverWidthNotPossible.
        var countSteps = doublingWidth / coverWidth;
        if (countSteps == 0)
        {
            return (CalculateMultiSteppingsResult.CoverWidthNotPossible, Array.Empty<ICalculatedMultiStepItem>());
        }

        var availableWidth = needlePosMiddle - firstInsidePos;
        var mySteppingItems = new List<ICalculatedMultiStepItem>();
        // Both distances are fixed by the user and used as given if the steps stay on or right of
        // firstInsidePos. Trace middle 100, inside 60, distances 5 and 8, 4 steps: 100 - 5 - 32 =
        // 63 fits, so the items get 5, 8, 8, 8.
        if (distanceToMiddle > 0 && distanceToEachOther > 0)
        {
            var remainingRight = needlePosMiddle - distanceToMiddle - countSteps * distanceToEachOther;
            if (remainingRight < firstInsidePos)
            {
                return (CalculateMultiSteppingsResult.UserInputDistancesTooLarge, mySteppingItems.ToArray());
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                // Doubling items leave SteppingRowIndex and ShapeNarrowingLook unset.
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Left,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToEachOther;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }

        // Only the spacing is given. remainingCenterToLeft is half of what the gaps leave of the
        // available width; remainingRight is the room outside the steps. Trace middle 100, inside
        // 60, spacing 8, 4 steps: (40 - 27) / 2 = 6 and 100 - 32 - 60 + 1 = 9, so the spacing
        // fits.
        if (distanceToEachOther > 0)
        {
            var remainingCenterToLeft = availableWidth - ((distanceToEachOther + 1) * (countSteps - 1));
            remainingCenterToLeft /= 2;
            var remainingRight = needlePosMiddle - countSteps * distanceToEachOther - firstInsidePos + 1;
            if (remainingRight < remainingCenterToLeft)
            {
                return (CalculateMultiSteppingsResult.UserInputDistancesTooLarge, mySteppingItems.ToArray());
            }

            // The middle distance tries the spacing, then half of it, then remainingCenterToLeft,
            // keeping the first that fits within remainingRight. In the trace, 8 ≤ 9 keeps 8.
            distanceToMiddle = distanceToEachOther;
            if (distanceToMiddle > remainingRight)
            {
                distanceToMiddle = distanceToEachOther / 2;
                if (distanceToMiddle > remainingRight)
                {
                    distanceToMiddle = remainingCenterToLeft;
                }
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Left,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToEachOther;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }


        // No spacing is given. The spacing comes from the needles left after the doubling and is
        // at least coverWidth; a missing middle distance is set to centre the group. Trace middle
        // 100, inside 60, doubling 4, cover 1: spacing (40 - 4) / 4 = 9, centre (40 - 30) / 2 = 5.
        // Then 100 - 5 - 27 = 68 > 60 + 4, so the items are 5, 9, 9, 9.
        var distanceToPrevious = (short)Math.Max((availableWidth - doublingWidth) / countSteps, coverWidth);
        var remainingCenterToLeftNeedles = availableWidth - ((distanceToPrevious + 1) * (countSteps - 1));
        remainingCenterToLeftNeedles /= 2;

        distanceToMiddle = distanceToMiddle == 0 ? remainingCenterToLeftNeedles : distanceToMiddle;
        if (needlePosMiddle - distanceToMiddle - (countSteps - 1) * distanceToPrevious >
            firstInsidePos + distanceToPrevious / 2)
        {
            // all distances greater 1

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Left,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToPrevious;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }

        // Even a spacing of 1 would not clear the inside edge plus half the current spacing. This
        // cover width cannot work, and the automatic search in CalculateDoublingLeftSide moves on
        // to a wider one.
        if (needlePosMiddle - distanceToMiddle - (countSteps - 1) <= firstInsidePos + distanceToPrevious / 2)
        {
            // coverWidth to big
            return (CalculateMultiSteppingsResult.CoverWidthNotPossible, mySteppingItems.ToArray());
        }

        // some distances are 1
        while (true)
        {
            // The spacing shrinks one needle at a time, keeping the middle distance, until the
            // outermost step clears firstInsidePos plus half the spacing. That spacing is then
            // used for every step after the first. If the check still fails at spacing 1, the
            // steps fall back to the dithering pattern.
            distanceToPrevious--;
            if (needlePosMiddle - distanceToMiddle - (countSteps - 1) * distanceToPrevious <=
                firstInsidePos + distanceToPrevious / 2)
            {
                if (distanceToPrevious != 1)
                {
                    continue;
                }

                // Dithering spreads the steps over the whole available width, with distances of 1
                // or 0.
                FindSteppingByDithering(availableWidth, countSteps, out var diffStepIndexes);
                for (ushort i = 0; i < countSteps; i++)
                {
                    var stepItem = new CalculatedMultiStepItem
                    {
                        ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                        ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                        Side = MultiStepSide.Left,
                        Index = i,
                        Distance = diffStepIndexes[i]
                    };
                    mySteppingItems.Add(stepItem);
                }

                return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Left,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToPrevious;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }
    }

    /// <summary>
    /// Mirror of CalculateLeftSide for the right half. Positions are found by adding to
    /// needlePosMiddle and checked against lastInsidePos, so the edge tests use &gt;= and
    /// lastInsidePos - 1. Trace middle 100, last inside 140, 4 steps: spacing 10, outermost 100 +
    /// 30 + 2 = 132 stays below 139, so the middle step is kept.
    /// </summary>
    public (bool Success, ICalculatedMultiStepItem[] StepItems) CalculateRightSide(int needlePosMiddle,
        int lastInsidePos, int countSteps, JagCalculationInfo jagInfo, ushort currentRowStepIndex = 0,
        int coverWidth = 1)
    {
        if (jagInfo is not null && jagInfo.JagType != ShapeMultiStepJagType.Default)
        {
            var jagItems = CalculateJagsRight(needlePosMiddle, countSteps, jagInfo, currentRowStepIndex, coverWidth);
            if (jagItems.Success)
            {
                return jagItems;
            }

            jagInfo.IsJagCalculationSuccessfull = false;
            if (jagInfo.JagType == ShapeMultiStepJagType.Pleat)
            {
                coverWidth = 1;
            }
        }

        countSteps = Math.Max(1, countSteps / coverWidth);
        var availableWidth = lastInsidePos - needlePosMiddle;
        var widthOnlyFromMiddle = (short)Math.Max(availableWidth / countSteps, coverWidth);
        var withMiddleStep = true;
        var distFirstMid = needlePosMiddle + (countSteps - 1) * widthOnlyFromMiddle + (short)Math.Max(countSteps / 2, coverWidth);
        if (distFirstMid >= lastInsidePos - 1)
        {
            distFirstMid = needlePosMiddle + (countSteps - 1) * widthOnlyFromMiddle;
            withMiddleStep = false;
        }

        var stepItems = new List<ICalculatedMultiStepItem>();

        if (distFirstMid >= lastInsidePos || widthOnlyFromMiddle == 1)
        {
            if (availableWidth <= countSteps)
            {
                return (false, null);
            }

            // calculate screwing
            FindSteppingByDithering(availableWidth, countSteps, out var diffStepIndexes);
            if (diffStepIndexes.Length == 1)
            {
                return (false, null);
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var narrowingLook = jagInfo is not null
                    ? jagInfo.NarrowingLook
                    : ShapeNarrowingLook.Underlying;
                if (narrowingLook == ShapeNarrowingLook.OverlyingAlternating)
                {
                    narrowingLook = i % 2 != 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }
                else if (narrowingLook == ShapeNarrowingLook.UnderlyingAlternating)
                {
                    narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }

                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Right,
                    Index = i,
                    SteppingRowIndex = currentRowStepIndex,
                    Distance = diffStepIndexes[i],
                    ShapeNarrowingLook = narrowingLook
                };
                stepItems.Add(stepItem);
            }
        }
        else
        {
            widthOnlyFromMiddle--;
            for (ushort i = 0; i < countSteps; i++)
            {
                var narrowingLook = jagInfo is not null
                    ? jagInfo.NarrowingLook
                    : ShapeNarrowingLook.Underlying;
                if (narrowingLook == ShapeNarrowingLook.OverlyingAlternating)
                {
                    narrowingLook = i % 2 != 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }
                else if (narrowingLook == ShapeNarrowingLook.UnderlyingAlternating)
                {
                    narrowingLook = i % 2 == 0 ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Overlying;
                }

                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Right,
                    Index = i,
                    SteppingRowIndex = currentRowStepIndex,
                    ShapeNarrowingLook = narrowingLook
                };
                if (withMiddleStep)
                {
                    stepItem.Distance =
                        i == 0 ? (short)Math.Max(widthOnlyFromMiddle / 2, countSteps / 2) : widthOnlyFromMiddle;
                }
                else
                {
                    stepItem.Distance = widthOnlyFromMiddle;
                }

                stepItems.Add(stepItem);
            }
        }

        return (true, stepItems.ToArray());
    }

    /// <summary>
    /// The same automatic cover-width search as CalculateDoublingLeftSide, up to width 6, over the
    /// right-side calculation.
    /// </summary>
    public (CalculateMultiSteppingsResult result, ICalculatedMultiStepItem[] stepItems)
        CalculateDoublingRightSide(int needlePosMiddle,
            int lastInsidePos, int doublingWidth, int coverWidth, int distanceToMiddle, int distanceToEachOther)
    {
        var autoCalcCoverWidth = false;
        if (coverWidth == 0)
        {
            autoCalcCoverWidth = true;
            coverWidth = 1;
        }

        var result = CalculateDoublingRightSideWithFixedCoverWidth(needlePosMiddle, lastInsidePos, doublingWidth,
            coverWidth, distanceToMiddle, distanceToEachOther);
        while (result.result == CalculateMultiSteppingsResult.CoverWidthNotPossible)
        {
            if (!autoCalcCoverWidth)
            {
                return result;
            }

            coverWidth++;
            if (coverWidth > 6)
            {
                // (reserved)needle <=> (reserved)needle
                return result;
            }

            result = CalculateDoublingRightSideWithFixedCoverWidth(needlePosMiddle, lastInsidePos, doublingWidth,
                coverWidth, distanceToMiddle, distanceToEachOther);
        }

        return result;
    }

    /// <summary>
    /// Mirror of CalculateDoublingLeftSideWithFixedCoverWidth: distances are added to
    /// needlePosMiddle and every bound is checked against lastInsidePos.
    /// </summary>
    private (CalculateMultiSteppingsResult result, ICalculatedMultiStepItem[] stepItems)
        CalculateDoublingRightSideWithFixedCoverWidth(int needlePosMiddle,
            int lastInsidePos, int doublingWidth, int coverWidth, int distanceToMiddle, int distanceToEachOther)
    {
        var countSteps = doublingWidth / coverWidth;
        if (countSteps == 0)
        {
            return (CalculateMultiSteppingsResult.CoverWidthNotPossible, Array.Empty<ICalculatedMultiStepItem>());
        }

        var availableWidth = lastInsidePos - needlePosMiddle;
        var mySteppingItems = new List<ICalculatedMultiStepItem>();
        if (distanceToMiddle > 0 && distanceToEachOther > 0)
        {
            // Trace middle 100, last inside 140, distances 5 and 8, 4 steps: 100 + 5 + 32 = 137 ≤
            // 140, so the user distances are used.
            var remainingRightSide = needlePosMiddle + distanceToMiddle + countSteps * distanceToEachOther;
            if (remainingRightSide > lastInsidePos)
            {
                return (CalculateMultiSteppingsResult.UserInputDistancesTooLarge, mySteppingItems.ToArray());
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Right,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToEachOther;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }

        if (distanceToEachOther > 0)
        {
            // Trace middle 100, last inside 140, spacing 8, 4 steps: centre (40 - 27) / 2 = 6, and
            // the room is 140 - 32 - 100 + 1 = 9.
            var remainingCenterToRightSide = availableWidth - ((distanceToEachOther + 1) * (countSteps - 1));
            remainingCenterToRightSide /= 2;
            var remainingLeftSide =
                lastInsidePos - countSteps * distanceToEachOther - needlePosMiddle + 1;
            if (remainingLeftSide < remainingCenterToRightSide)
            {
                return (CalculateMultiSteppingsResult.UserInputDistancesTooLarge, mySteppingItems.ToArray());
            }

            distanceToMiddle = distanceToEachOther;
            if (distanceToMiddle > remainingLeftSide)
            {
                distanceToMiddle = distanceToEachOther / 2;
                if (distanceToMiddle > remainingLeftSide)
                {
                    distanceToMiddle = remainingCenterToRightSide;
                }
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Right,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToEachOther;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }


        // Trace middle 100, last inside 140, doubling 4, cover 1: spacing 9, middle 5, outermost
        // 100 + 5 + 27 = 132 < 140 - 4, so the items are 5, 9, 9, 9.
        var distanceToPrevious = (short)Math.Max((availableWidth - doublingWidth) / countSteps, coverWidth);
        var remainingCenterToRightSideNeedles = availableWidth - ((distanceToPrevious + 1) * (countSteps - 1));
        remainingCenterToRightSideNeedles /= 2;

        distanceToMiddle = distanceToMiddle == 0 ? remainingCenterToRightSideNeedles : distanceToMiddle;
        if (needlePosMiddle + distanceToMiddle + (countSteps - 1) * distanceToPrevious <
            lastInsidePos - distanceToPrevious / 2)
        {
            // all distances greater 1

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Right,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToPrevious;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }

        // Even a spacing of 1 already reaches the inside edge less half the spacing.
        // CoverWidthNotPossible lets the automatic search try a wider cover.
        if (needlePosMiddle + distanceToMiddle + (countSteps - 1) >= lastInsidePos - distanceToPrevious / 2)
        {
            // coverWidth to big
            return (CalculateMultiSteppingsResult.CoverWidthNotPossible, mySteppingItems.ToArray());
        }

        // some distances are 1
        while (true)
        {
            // Shrinks the spacing until the outermost step stays left of lastInsidePos minus half
            // the spacing. If only spacing 1 remains and still fails, dithering is used.
            distanceToPrevious--;
            if (needlePosMiddle + distanceToMiddle + (countSteps - 1) * distanceToPrevious >=
                lastInsidePos - distanceToPrevious / 2)
            {
                if (distanceToPrevious != 1)
                {
                    continue;
                }

                FindSteppingByDithering(availableWidth, countSteps, out var diffStepIndexes);
                for (ushort i = 0; i < countSteps; i++)
                {
                    var stepItem = new CalculatedMultiStepItem
                    {
                        ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                        ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                        Side = MultiStepSide.Right,
                        Index = i,
                        Distance = diffStepIndexes[i]
                    };
                    mySteppingItems.Add(stepItem);
                }

                return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
            }

            for (ushort i = 0; i < countSteps; i++)
            {
                var stepItem = new CalculatedMultiStepItem
                {
                    ShapeOverlapWidthNarrowing = (ShapeOverlapWidthNarrowing)coverWidth,
                    ShapeOverlapWidthWidening = (ShapeOverlapWidthWidening)coverWidth,
                    Side = MultiStepSide.Right,
                    Index = i
                };
                if (i == 0)
                {
                    stepItem.Distance = (short)distanceToMiddle;
                }
                else
                {
                    stepItem.Distance = (short)distanceToPrevious;
                }

                mySteppingItems.Add(stepItem);
            }

            return (CalculateMultiSteppingsResult.Success, mySteppingItems.ToArray());
        }
    }


    /// <summary>
    /// Produces countSteps distances of 1 or 0 by alternating groups of countNarrow and countWide
    /// steps, narrow first. Each group's first step gets 1 and the rest 0. addHelp counts one per
    /// group plus one per step, and the pattern is accepted when that stays below areaWidth. A
    /// one-element array of 0 signals failure: when areaWidth equals countSteps, or once the groups
    /// have grown too large.
    /// </summary>
    private static void FindSteppingByDithering(int areaWidth, int countSteps, out short[] indexes)
    {
        var stepItems = new List<short>();
        if (areaWidth == countSteps)
        {
            indexes = new short[1];
            return;
        }

        var countNarrow = 1;
        var countWide = 2;

        bool success;
        do
        {
            var addHelp = 0;
            stepItems.Clear();
            var wideness = 0;
            // useWide true means the next group built is the narrow one; each branch flips it
            // after its group.
            var useWide = true;
            const short one = 1;
            do
            {
                // Only the first step of each group gets 1; the loop sets the rest to 0.
                var dithering = one;
                if (!useWide)
                {
                    addHelp++;
                    for (var i = 0; i < countWide && wideness < countSteps; wideness++, i++)
                    {
                        addHelp++;
                        stepItems.Add(dithering);
                        dithering = 0;
                    }

                    useWide = true;
                }
                else
                {
                    addHelp++;
                    for (var i = 0; i < countNarrow && wideness < countSteps; wideness++, i++)
                    {
                        addHelp++;
                        stepItems.Add(dithering);
                        dithering = 0;
                    }

                    useWide = false;
                }
            } while (stepItems.Count < countSteps);

            // Trace 5 steps in 8 needles. Groups 1, 2, 1, 1 cost 4 + 5 = 9, and groups 2, 2, 1
            // cost 3 + 5 = 8; neither is below 8. Groups 2, 3 cost 2 + 5 = 7 and give 1, 0, 1, 0,
            // 0.
            success = addHelp < areaWidth;
            if (!success)
            {
                // Gives up once the narrow group size has grown past 10 steps.
                if (countNarrow > 10)
                {
                    indexes = new short[1];
                    return;
                }

                // Wide and narrow group sizes grow in turn, as (1,2), (2,2), (2,3), (3,3) and so
                // on, so they never differ by more than one.
                if (countNarrow == countWide)
                {
                    countWide++;
                }
                else
                {
                    countNarrow++;
                }
            }
        } while (!success);

        indexes = stepItems.ToArray();
    }

    #endregion
    #endregion
}
