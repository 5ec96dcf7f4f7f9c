/*
 * Numbers the pattern element repetition messages as ActionMessage.PER_BaseId plus an offset. The
 * Warnings heading sits above offsets 5 and 6, and the Errors heading sits above offsets 7 to 29.
 * Offsets 101 to 116 and 121 to 124 are the Demo kinds, whose names describe pins, selections and
 * table items in the needle and control data areas. Offsets 0 to 4, 30 to 100 and 117 to 120 have
 * no member.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

/// <summary>
///     Messages with identifiere &lt; 200, must be localized and will be shown in main shell message wind
///     Messages with identifiere &gt;= 200, must not be localized and will only be shown in the SinglePatternWindow
/// </summary>
public enum PatternElementRepetitionMessageKind
{
    // Warnings  (represents the message number)
    PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimple = ActionMessage.PER_BaseId + 5,

    /// <summary>
    /// Offset 6 is the last kind below the Warnings heading; the Errors heading starts at 7.
    /// </summary>
    PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimple = ActionMessage.PER_BaseId + 6,

    // Errors
    PER_MissingRepeatRange1InSimple = ActionMessage.PER_BaseId + 7,

    PER_MissingRepeatRange2InSimple = ActionMessage.PER_BaseId + 8,

    /// <summary>
    /// Offsets 9 to 20 all end in InComplex, while offsets 5 to 8 end in InSimple.
    /// </summary>
    PER_MissingRepeatRange1InComplex = ActionMessage.PER_BaseId + 9,

    PER_MissingRepeatRange2InComplex = ActionMessage.PER_BaseId + 10,

    PER_MissingStartRangeInComplex = ActionMessage.PER_BaseId + 11,

    PER_MissingEndRangeInComplex = ActionMessage.PER_BaseId + 12,

    PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplex = ActionMessage.PER_BaseId + 13,

    PER_RepeatRange1WithMultipleAdjacentStartRangesInComplex = ActionMessage.PER_BaseId + 14,

    PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplex = ActionMessage.PER_BaseId + 15,

    PER_RepeatRange2WithMultipleAdjacentEndRangesInComplex = ActionMessage.PER_BaseId + 16,

    PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplex = ActionMessage.PER_BaseId + 17,

    PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplex = ActionMessage.PER_BaseId + 18,

    PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplex = ActionMessage.PER_BaseId + 19,

    PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplex = ActionMessage.PER_BaseId + 20,

    /// <summary>
    /// Offsets 21 to 29 carry no InSimple or InComplex suffix. They split by where the range or
    /// transparency was looked for: 21 and 22 have no further qualifier, 23 and 24 are design rows,
    /// 25 and 26 are a region's design rows, and 27 to 29 are around the repeat range.
    /// </summary>
    PER_NoRepeatRangeFound = ActionMessage.PER_BaseId + 21,

    PER_MissingStartOrEndRange = ActionMessage.PER_BaseId + 22,

    PER_NoRepeatRangeFoundInDesignRows = ActionMessage.PER_BaseId + 23,

    PER_MissingStartOrEndRangeInDesignRows = ActionMessage.PER_BaseId + 24,

    PER_NoRepeatRangeFoundInDesignRowsOfRegion = ActionMessage.PER_BaseId + 25,

    PER_MissingStartOrEndRangeInDesignRowsOfRegion = ActionMessage.PER_BaseId + 26,

    PER_NoTransparencyFoundOutsideOfRepeatRange = ActionMessage.PER_BaseId + 27,

    PER_NoTransparencyFoundAboveOrBelowOfRepeatRange = ActionMessage.PER_BaseId + 28,

    PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRange = ActionMessage.PER_BaseId + 29,

    /// <summary>
    /// Demo numbering follows the offset: PER_DemoNN is PER_BaseId + 100 + NN, so Demo01 is + 101
    /// and Demo24 is + 124.
    /// </summary>
    PER_Demo01_SimpleWarningWithoutPin = ActionMessage.PER_BaseId + 101,

    PER_Demo02_SimpleErrorWithoutPin = ActionMessage.PER_BaseId + 102,

    PER_Demo03_PinPositionInNeedleArea = ActionMessage.PER_BaseId + 103,

    PER_Demo04_PinPositionInNeedleAreaWithSelection = ActionMessage.PER_BaseId + 104,

    PER_Demo05_PinPositionsInNeedleArea = ActionMessage.PER_BaseId + 105,

    PER_Demo06_PinPositionsInNeedleAreaWithSelection = ActionMessage.PER_BaseId + 106,

    PER_Demo07_SelectionInControlDataArea = ActionMessage.PER_BaseId + 107,

    PER_Demo08_SelectionInNeedleAndControlDataArea = ActionMessage.PER_BaseId + 108,

    PER_Demo09_PinPositionInControlDataArea = ActionMessage.PER_BaseId + 109,

    PER_Demo10_PinPositionInControlDataAreaWithSelection = ActionMessage.PER_BaseId + 110,

    PER_Demo11_PinPositionsInControlDataArea = ActionMessage.PER_BaseId + 111,

    PER_Demo12_PinPositionsInControlDataAreaWithSelection = ActionMessage.PER_BaseId + 112,

    PER_Demo13_PinPositionsInNeedleAndControlDataAreaWithSelection = ActionMessage.PER_BaseId + 113,

    PER_Demo14_PinPositionsInControlDataAreaWithSelection2 = ActionMessage.PER_BaseId + 114,

    PER_Demo15_PinPositionsInNeedleAreaWithSelectionIndexBased = ActionMessage.PER_BaseId + 115,

    PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBased = ActionMessage.PER_BaseId + 116,

    /// <summary>
    /// Demo numbers jump from 16 to 21, so offsets 117 to 120 are left free.
    /// </summary>
    PER_Demo21_SelectFirstTableItemCarriageSpeed = ActionMessage.PER_BaseId + 121,

    PER_Demo22_SelectFirstTableItemCarriageSpeedAndPinInNeedleArea = ActionMessage.PER_BaseId + 122,

    PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleArea = ActionMessage.PER_BaseId + 123,

    /// <summary>
    /// Offset 124 is the highest value in this enum.
    /// </summary>
    PER_Demo24_SelectSomeTableItemsCycle = ActionMessage.PER_BaseId + 124
}
