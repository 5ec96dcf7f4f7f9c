/*
 * Declares four message-kind enums: a large recolor set prefixed YCA_, plus shared (SHA_),
 * sort-rows common (SCF_) and alignment (ALI_) sets. Each enum numbers its members explicitly from
 * 100 or 101, so the same integer appears in several enums with different meanings, and a raw
 * number identifies a message only together with its enum type. None of the four defines 0, which
 * is the value of any enum field that has not been assigned.
 */
namespace Phx.Components.Technic.Messages;


#region Recolor common functions Message Kind
/// <summary>
/// Members run without gaps from 100 to 196 and are grouped by the comments below. A new kind takes
/// 197, since every lower value is already in use.
/// </summary>
public enum RecolorCommonFunctionsMessageKind
{
    /// <summary>
    /// YCA_TrackAssignmentOK reports success, yet it shares the numeric range of the failure kinds.
    /// Sorting kinds into errors, warnings and success therefore cannot rely on value ranges.
    /// </summary>
    YCA_TrackAssignmentOK = 100, 
    YCA_TrackAssignmentToManyYarnCarriers = 101, 
    YCA_TrackAssignmentNoCoverageOfTracksPossible = 102, 
    YCA_TrackAssignmentNoZOrderFound = 103, 
    YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExist = 104, 
    YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists = 105, 
    YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequired = 106, 
    YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks = 107, 
    YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack = 108, 
    YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrack = 109, 
    /// <summary>
    /// The kinds from here to 117 carry no group comment; the labelled groups begin at 118.
    /// </summary>
    YCA_YarnCarrierConfigurationNotSupported = 110, 
    YCA_TrackConfigurationNotSupported = 111, 
    YCA_TrackYarnCarrierArrangementNotSupported = 112, 
    YCA_YarnCarrierNotSupportedOnKnittingMachine = 113, 
    YCA_TrackAssignmentNotPossibleDueToBlockedTracks = 114, 
    YCA_ExistingYarnCarrierAssignmentHadToBeIgnored = 115, 
    YCA_TrackAssignmentZOrderRequirementsIgnored = 116, 
    YCA_TechnicPresetHadToBeIgnored = 117, 

    // ReassignTechnicPreset
    YCA_ReasignTechnicPresetDestinationPositionOcupied = 118,

    //AssignUsedTechnicPreset
    YCA_TechnicPresetExistsIfSintralFdfsAreIgnored = 119,

    //Common functions
    YCA_FoundInvalidColor = 120,
    /// <summary>
    /// YCA_CalculationFailedToManyAreas (121) and YCA_CalculationFailedToManyAreasTotal (126) are
    /// separate kinds in different groups, so handling one does not cover the other.
    /// </summary>
    YCA_CalculationFailedToManyAreas = 121, 
    YCA_CalculationFailedInternalError = 122,
    YCA_CalculationFailedOddNumberOfConnectionPoints = 123,

    // PrepareExpandedState
    YCA_EmptyPlatingColorUsed = 124,
    YCA_EmptyMultisystemColorUsed = 125,
    YCA_CalculationFailedToManyAreasTotal = 126,

    // M-System
    YCA_MSErrorWrongNumberOfColors = 127,
    YCA_MSErrorDifferentYarnColors = 128,
    /// <summary>
    /// The casing after YCA_ varies between MS and Ms, so a text search for one spelling misses
    /// members such as this one.
    /// </summary>
    YCA_MsErrorSameMagazinOrYcColorMoreThanOnce = 129,
    YCA_MsErrorWrongColorCombination = 130,

    // Plating
    YCA_MsErrorPlatingWrong = 131,

    // Technic Preset
    YCA_TechnicPresetPartialyIgnored = 132,


    // Yarn Carrier Assignment (history/ZOrder)
    YCA_PreviousYcAssignmentIgnored = 133,
    YCA_PreviousYcAssignmentPartiallyIgnored = 134,

    // M-System/Plating
    YCA_ErrorDifferentColorOnBeds = 135,

    // DistrbyteYarncarriers
    YCA_WarningInitialisationWasRequiredDueToPlatingORMultisystem = 136,
    YCA_WarningInitialisationWasRequiredDueToMoreThan400YarnAreas = 137,

    // Technicprotocoll
    YCA_ErrorYarnCarrierAssignmentFailed = 138,

    YCA_YarnCarrierIsNotValidForCurrentKnittingMachine = 139,

    // Simulator
    YCA_YarnCarrierCollisionDuringKnitIn  = 140,
    /// <summary>
    /// The collision kinds 140 to 142 separate knit-in, knit-out and plain collisions.
    /// YCA_YarnCarrierCollisionFullPartRow at 180 is a further collision kind with its own value.
    /// </summary>
    YCA_YarnCarrierCollisionDuringKnitOut = 141,
    YCA_YarnCarrierCollision              = 142,

    // RecolorSharedAPI
    YCA_ZOrderIgnored = 143,

    // m-system/plating on track
    YCA_PTErrorWrongNumberOfColors = 144,
    /// <summary>
    /// The PT kinds from 144 have names parallel to the MS kinds from 127, such as wrong number of
    /// colors and wrong color combination, but they are distinct values.
    /// </summary>
    YCA_PTErrorSameColorMoreThanOnce = 145,
    YCA_ErrorInvalidState = 146,
    YCA_PtErrorWrongColorCombination = 147,

    YCA_ErrorWrongUsageOFConnectionModule = 148,

    YCA_MinNumberOfYarnAreas = 149,

    // PrepareExpandedState for connected M-System
    YCA_FoundInvalidExpandedColor = 150,
    YCA_NonCompatibleSubcolors = 151,

    YCA_PatternCarriageDirectionNotCompatibleWithConnectionModule = 152,
    YCA_MultisystemColorHasNotEnoughKnittingRows = 153,

    /// <summary>
    /// Kinds 154 to 158 share the NonCompatibleSubcolors stem with 151, and each adds its own
    /// suffix about knit-in or knit-out rows.
    /// </summary>
    YCA_NonCompatibleSubcolorsKnitInRowOffset = 154,
    YCA_NonCompatibleSubcolorsKnitInRowPlacement = 155,
    YCA_NonCompatibleSubcolorsKnitOutRowPlacement = 156,
    YCA_NonCompatibleSubcolorsKnitOutDirection = 157,
    YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsed = 158,
    YCA_InnerTrackPositionEmptyButOuterOccupied = 159, 
    YCA_InvalidWarpYcColor = 160,
    YCA_WarpYcColorIsUsedInPattern = 161,

    YCA_MSColorOnSameTrack = 162,
    YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRow = 163,
    YCA_ConflictingCarriageDirectionInsideRow = 164,

    YCA_InvalidPlatingYcAssignment = 165,
    YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypes = 166,
    YCA_ColorHasConflictingPlatingWeftYarnCarrierTypes = 167,

    /// <summary>
    /// Kinds 168 and 169 add a suffix to YCA_InvalidPlatingYcAssignment (165). Each is its own
    /// value, so a check against 165 does not match them.
    /// </summary>
    YCA_InvalidPlatingYcAssignment_Mitnahme = 168,
    YCA_InvalidPlatingYcAssignment_QS = 169,

    YCA_YcTypeQNotSupportedOnSelectedKnittingMachine = 170,
    YCA_YcTypeQWNotSupportedOnSelectedKnittingMachine = 171,

    YCA_InvalidConnectionModuleCombination = 172,
    YCA_InvalidSahpeFlagCombination = 173,

    YCA_RepeatedFormPartNumberInRow = 174,
    YCA_SameYarnCarrierUsedInDifferentParts = 175,
    YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangement = 176,

    YCA_YcColorsInPlatingColorAreNotSupportedOnCurrentKnittingMachine = 177, 
    YCA_YcColorsInMultisystemColorAreNotSupportedOnCurrentKnittingMachine = 178, 

    YCA_YarnCarrierAreasOfDifferentPartsMerged = 179,    

    YCA_YarnCarrierCollisionFullPartRow = 180,

    YCA_YarnCarrierPassesSeparationSymbol = 181, 
    YCA_MagazinColorPassesSeparationSymbol = 182, 

    YCA_YarnCarrierOnLockedPositionUsed = 183, 

    YCA_KWErrorYarnColorsNotAllowedInKWPattern = 184, 
    YCA_KWErrorYarnColorsNotAllowedInPlatingColorInKWPattern = 185,
    YCA_KWErrorMultisystmeColorsNotAllowedInKWPattern = 186,

    YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQW = 187,
    /// <summary>
    /// Kinds 170, 171 and 188 each report a YcType that is not supported on the selected knitting
    /// machine, one for each of Q, QW and QT.
    /// </summary>
    YCA_YcTypeQTNotSupportedOnSelectedKnittingMachine = 188,
    YCA_InvalidYCTypeCombinationOnTrack_QT = 189,
    YCA_YarnCarrierColorUsedMoreThanOnce = 190,
    YCA_MagazinColorUsedMoreThanOnce = 191,
    YCA_YCTypeConflict = 192,
    YCA_YCTypeConflictPlatingAndYpi = 193,
    YCA_MultipartYcsNotOnSameTrack = 194,
    YCA_QYarnCarrierCouldNotBePlacedALoneOnATrack = 195, 

    /// <summary>
    /// This last member is 196. Higher numbers are free only within this enum, because the other
    /// enums reuse the same range.
    /// </summary>
    YCA_KnittingOutDirectionWithoutModuleIsIgnored = 196,
}
#endregion
#region Shared API message kind
/// <summary>
/// The shared kinds start at 101, so 100 is unnamed here. Their values 101 to 106 overlap the YCA
/// range numerically.
/// </summary>
public enum SharedMessageKind
{
    SHA_DifferentStartConditions = 101, 
    SHA_NoMachineData = 102, 
    SHA_NotSupportedYcType = 103, 
    SHA_NotSupportedYcTypeOnTrack = 104, 
    SHA_IncompatibleYcTypes = 105, 
    SHA_InvalidTrackOrder = 106, 
}
#endregion
#region Sort rows common functions message kind
/// <summary>
/// Sort-rows common kinds, prefixed SCF_ and numbered 100 to 102.
/// </summary>
public enum SortRowsCommonFunctionsMessageKind
{
    SCF_InvalidKeWithConnectionPointsFound = 100, 
    SCF_InvalidKeOffsetFound = 101, 
    SCF_TooManyRowsInPatternAfterConnectionPoints = 102, 
}
#endregion
#region Alignment Message
/// <summary>
/// Alignment kinds 100 to 102 cover invalid initialization, missing alignment ranges and a wrong
/// order of ranges.
/// </summary>
public enum StateAlignmentMessageKind
{
    ALI_InvalidInitialization = 100,
    ALI_NoAlignmentRanges = 101,
    ALI_InvalidOrderOfAlignmentRanges = 102,

}
#endregion
