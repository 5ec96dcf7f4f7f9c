namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Check Pre Conditions error/warning kind.
    /// </summary>
    public enum CheckPreConditionsMessageKind
    {
        /// <summary>
        /// Yarn carrier out of shape.
        /// </summary>
        PRE_YarnCarrierOutOfShape = 100,
        /// <summary>
        /// Knitting needle without a yarn carrier.
        /// </summary>
        PRE_KnittingNeedleWithoutYarnCarrier = 101,
        /// <summary>
        /// Color not allowed.
        /// </summary>
        PRE_ColorIsNotAllowed = 102,
        /// <summary>
        /// There are overlapping cycles.
        /// </summary>
        PRE_OverlappingCycles = 103,
        /// <summary>
        /// Carriage direction is missing.
        /// </summary>
        PRE_CarriageDirectionIsMissing = 104,
        /// <summary>
        /// Knitting system is missing.
        /// </summary>
        PRE_KnittingSystemIsMissing = 105,
        /// <summary>
        /// System order has changed.
        /// </summary>
        PRE_WrongKnittingSystemOrder = 106,
        /// <summary>
        /// Start position of a yarn carrier is not possible for its carriage direction.
        /// </summary>
        PRE_InitialYCPosWrongForCarriageDirection = 107,
        /// <summary>
        /// Wrong NB rear racking value.
        /// </summary>
        PRE_WrongNBRearRackingValue = 110,

        /// <summary>
        /// Wrong NB additional front racking value.
        /// </summary>
        PRE_WrongAdditionalNBFrontRackingValue = 111,

        /// <summary>
        /// Wrong NB additonal rear racking value.
        /// </summary>
        PRE_WrongAdditionalNBRearRackingValue = 112,

        /// <summary>
        /// Half racking conflicts with transfer.
        /// </summary>
        PRE_HalfRackingConflictsWithNeedleActions = 113,

        /// <summary>
        /// Transfer racking conflicts with half racking.
        /// </summary>
        PRE_TransferRackingConflictsWithNeedleActions = 114,

        /// <summary>
        /// Transfer racking conflicts with native split.
        /// </summary>
        PRE_TransferRackingConflictsWithSplit = 115,

        /// <summary>
        /// Plating colors are not allowed for EOMs or injection.
        /// </summary>
        PRE_WrongColorAssignmentPlatingOrMultisystem = 116,

        /// <summary>
        /// Pattern repeats conflict with bed width or SEN settings.
        /// </summary>
        PRE_PatternConflictsWithNeedleBedWidth = 117,

        /// <summary>
        /// Yarn carrier out of shape/color undefined.
        /// </summary>
        PRE_NeedleactionInFrontWithoutColor = 118,

        /// <summary>
        /// Invalid clamp configuration.
        /// </summary>
        PRE_MachineClampConfiguration = 120,
        /// <summary>
        /// Carriage direction of executive row. Some allowed symbols are specific for L-R-carrier (-|+).
        /// </summary>
        PRE_MachineADFCarriageDir = 121,
        /// <summary>
        /// Executive row hasn't special system values.
        /// Some allowed symbols are specific for system I or II.
        /// </summary>
        PRE_MachineADFSystem = 122,
        /// <summary>
        /// Wrong system count, only 0 or 2L are valid
        /// </summary>
        PRE_SystemCount = 123,
        /// <summary>
        /// Only Sys0 allows needleactions L, SINK, F, L1). Mark Sinkers in systems.
        /// </summary>
        PRE_NeedleActionInSystemStitch = 124,
        /// <summary>
        /// Only Sys0 | Sys1 allows needleactions O & U.
        /// </summary>
        PRE_NeedleActionInSystemTuck = 125,
        /// <summary>
        /// Only Sys1 allows needleactions SINK, F, LS), Sinkers in systems.
        /// </summary>
        PRE_NeedleActionInSystemLoopSinking = 126,
        /// <summary>
        /// Only Sys5 allows needleactions S
        /// </summary>
        PRE_NeedleActionInSystemSplit = 127,
        /// <summary>
        /// Only Sys6L allows needleactions -
        /// </summary>
        PRE_NeedleActionInSystemDeliver = 128,
        /// <summary>
        /// Needleactions TRA, TRL , TLA and DEA can only used In machines with aux. needlebeds.
        /// </summary>
        PRE_NoAuxNeedleBeds = 129,
        /// <summary>
        /// Receive additional can only be used In Syst. 2R and 4R
        /// </summary>
        PRE_NeedleActionInSystemReceiveAdditional = 130,
        /// <summary>
        /// Deliver additional can only be used In Syst. 2L and 4L
        /// </summary>
        PRE_NeedleActionInSystemDeliverAdditional = 131,
        /// <summary>
        /// SingleCourseEdging an MultiCourseEdging need a second stitch length value.
        /// </summary>
        PRE_NoSecondStitchLength = 132,
        /// <summary>
        /// Reclaiming or PressSi need sys7
        /// </summary>
        PRE_NoReclaiming = 133,
        /// <summary>
        /// symbol id found
        /// </summary>
        PRE_SymbolIdFound = 134,
        /// <summary>
        /// Conflict with plating color and/or yarn color
        /// </summary>
        PRE_YcMainAndSubColor = 135,
        /// <summary>
        /// Yarn carrier color has no needle action (info)
        /// </summary>
        PRE_ColorWithoutNeedleaction = 136,
        /// <summary>
        /// YC type error
        /// </summary>
        PRE_YcTypeConflictOnTrack = 137,
        /// <summary>
        /// YC type error
        /// </summary>
        PRE_YcTypeConflictMachine = 138,
        /// <summary>
        /// Only row without NA allowed
        /// </summary>
        PRE_NeedleactionForAdf = 139,
        /// <summary>
        /// Only row without NA allowed
        /// </summary>
        PRE_NeedleActionWrongCombination = 140,
        /// <summary>
        /// NA not allowed
        /// </summary>
        PRE_NeedleActionAuxNeedleBed = 141,

        /// <summary>
        /// To many sys funktion in one sys.
        /// </summary>
        PRE_CountSysFuncExceeded = 142,

        /// <summary>
        /// Conflict between clamp close and knitting.
        /// </summary>
        PRE_ClampDisabledAfterKnitInConflict = 143,

        /// <summary>
        /// Conflict between clamp open and knitting.
        /// </summary>
        PRE_ClampEnabledAfterKnitInConflict = 144,

        /// <summary>
        /// Conflict between a yarn carrier which doesn't support clamping and clamp function.
        /// </summary>
        PRE_YcClampConflictMachine = 145,
        /// <summary>
        /// Duplicate inxex in table found.
        /// </summary>
        PRE_DuplicateIndexInTable = 146,
        /// <summary>
        /// Duplicate counter in table found.
        /// </summary>
        PRE_DuplicateCounterInCycleTable = 147,
        /// <summary>
        /// Index in table missing.
        /// </summary>
        PRE_MissingIndexInTable = 148,
        /// <summary>
        /// Color with multiple systems in one row.
        /// </summary>
        PRE_MultiSystemColorInKnitRow = 149,
        /// <summary>
        /// Change magazin for SINTRAModule if color is changed.
        /// </summary>
        PRE_CheckYcTableForSintralCarrier = 150,
        /// <summary>
        /// Multi Gauge color found
        /// </summary>
        PRE_MultiGaugeColors = 151,
        /// <summary>
        /// Index for fournisseur not found in KEConfiguration.xml and should not be used.
        /// </summary>
        PRE_DuplicateIndexInTableAsInfo = 152,
        /// <summary>
        /// Wrong needleaction for not sunken tuck
        /// </summary>
        PRE_NeedleActionInSystemNotSunkenTuck = 153,
        /// <summary>
        /// Knitting element region is missing.
        /// </summary>
        PRE_KnittingElementRegionMissing = 154,
        /// <summary>
        /// Knitting element is missing in a knitting region.
        /// </summary>
        PRE_KnittingElementMissing = 155,
        /// <summary>
        /// Direction symbol inside an region.
        /// </summary>
        PRE_DirectionsWithMultiInsideAreas = 156,
        /// <summary>
        /// Yarnfeeder thread deliver is not allowed with system 0 features (prehsing, reclaiming, ..).
        /// </summary>
        PRE_ThreadDeliverYarnfeeder = 157,
        /// <summary>
        /// Warp rotation uses invalid color.
        /// </summary>
        PRE_WarpInvalidColorUsed = 158,
        /// <summary>
        /// Warp rotation uses wrong amount of positions
        /// </summary>
        PRE_WarpInvalidPositionCnt = 159,

        /// <summary>
        /// AdfVerticalMove is not possible for L-R carriers
        /// </summary>
        PRE_AdfVerticalMove = 160,

        /// <summary>
        /// Symbol for searching area is not allowed without knitting element
        /// </summary>
        PRE_S0WithNeedleAction = 161,

        /// <summary>
        /// The machine ready time is to less.
        /// </summary>
        PRE_MachineStopTime = 162,
        /// <summary>
        /// TOD has no SEN settings.
        /// </summary>
        PRE_NeedleBedWidthWithSEN = 163,
        /// <summary>
        /// Plating colors with same Y per Inch detected.
        /// </summary>
        PRE_PlatingColorsWithSameYPI = 164,
        /// <summary>
        /// Plating colors with same engaging point and differnet Y per Inch detected.
        /// </summary>
        PRE_PlatingColorsWithSameEngagingWidth = 165,

        /// <summary>
        /// Open and Close of clamps is only possible at start and end of an area.
        /// </summary>
        PRE_ClampCollectionOpenClose = 166,

        /// <summary>
        /// Invalid table key
        /// </summary>
        PRE_InvalidTableKey = 167,

        /// <summary>
        /// Sys 0 is needed for not sunken tuck symbols
        /// </summary>
        PRE_NoSysForNoneLoopSunkenTuck = 168,

        /// <summary>
        /// Transfer and Deliver for AuxNeedleBeds in same row is not allowed
        /// </summary>
        PRE_AuxNeedleBedsTransferDeliverInSameRow = 169,

        /// <summary>
        /// Unknown fournisseur key in VisRow or Client row
        /// </summary>
        PRE_FournisseurIndexNotInSetup = 170,

        /// <summary>
        /// KA for MTS with 2 part fabric not allowed if comb cycles are used.
        /// </summary>
        PRE_MultiPieceFabricCombModulDontSupport2Part = 171,
        /// <summary>
        /// Space to fabric piece is to small
        /// </summary>
        PRE_MultiPieceFabricToWidth = 172,
        /// <summary>
        /// No needle action outside form
        /// </summary>
        PRE_MultiPieceFabricOutsideNeedleAction = 173,
        /// <summary>
        /// Only certain FDF ways are allowed
        /// </summary>
        PRE_MultiPieceFabricOutsideFdfWay = 174,
        /// <summary>
        /// Not sunken tucks and tucks in same row not allowed
        /// </summary>
        PRE_NotSunkenTuckAndTuckInSameRowNotAllowed = 175,
        /// <summary>
        /// Fournisseur type not supported
        /// </summary>
        PRE_NotSunkenOnlyForTuckAndStitch = 176,
        /// <summary>
        /// Stitch not possible
        /// </summary>
        PRE_NotSunkenStitchNotPossible = 177,
        /// <summary>
        /// Not sunken stitches and tucks in same row not allowed
        /// </summary>
        PRE_NotSunkenStitchAndTuckInSameRowNotAllowed = 178,
        /// <summary>
        /// Transfer and deliver to outside form not allowed
        /// </summary>
        PRE_NeedleActionTranferToOutsideForm = 179,
        /// <summary>
        /// Not sunken stitch or tuck symbols only allowed on fournisseurs
        /// with not sunken and sunken devices. Sunken yarn carrier over
        /// not sunken area not allowed
        /// </summary>
        PRE_NotSunkenStitchNotConfigured = 180,
        /// <summary>
        /// Exceeded limits for half gauge modules
        /// </summary>
        PRE_MultiPieceFabricFloatAndLockModulDontSupport2Part = 181,
        /// <summary>
        /// Half gauge modules for KA not allowed if comb cycles are used.
        /// </summary>
        PRE_MultiPieceFabricCombModulDontSupportOnePart = 182,
        /// <summary>
        /// Half gauge modules for KA not allowed
        /// </summary>
        PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePart = 183,
        /// <summary>
        /// Not sunken tuck symbols only allowed on fournisseurs
        /// with not sunken and sunken devices. Sunken yarn carrier over
        /// not sunken area not allowed
        /// </summary>
        PRE_NotSunkenTuckNotConfigured = 184,
        /// <summary>
        /// Not sunken tuck and not sunken stitch symbols on single needlebed not allowed.
        /// </summary>
        PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowed = 185,
        /// <summary>
        /// Clamp cast off for multi piece fabric and YGNF funktions are not supported
        /// </summary>
        PRE_MultiPieceFabricClampCastOffAndYGnf = 186,
        /// <summary>
        /// Different pattern width for rows between start and end row is not allowed
        /// </summary>
        PRE_DifferntStartEndPatternWidth = 187,
        /// <summary>
        /// Autarc warp and autarc yarn carrier function on same rail not allowed
        /// </summary>
        PRE_WarpAutarcAndAutarcOnSameRail = 188,
        /// <summary>
        /// Active warp function combind with automatic yarn carrier rotation not allowed
        /// </summary>
        PRE_WarpActionWithAutomaticYc = 189,
        /// <summary>
        /// Active warp function needs a YWS or YKS sign
        /// </summary>
        PRE_WarpActionWithoutWarpYc = 190,

        /// <summary>
        /// Warp range action detected which exceeds the needle bed print range
        /// </summary>
        PRE_WarpActionInvalidNeedleRange = 191,

        /// <summary>
        /// YarnCarrierType conflicts with YCOnRailData settings
        /// </summary>
        PRE_WarpYcTypeOnRailNotAllowed = 192,

        /// <summary>
        /// Yarnfeeder thread deliver is not allowed with system 0
        /// features like reclaiming and pressings with side icons.
        /// </summary>
        PRE_ThreadDeliverYarnfeederAndSplitStitch = 193,
        /// <summary>
        /// System stitch can only be used L-R
        /// </summary>
        PRE_Devore1SysOnlyStitch = 195,
        /// <summary>
        /// Only float and stitch can be used in row
        /// </summary>
        PRE_Devore1SysOnlyFloatAndStitchInRowAllowed = 194,
        /// <summary>
        /// Needle action not allowed for 1Sys on needle bed front
        /// </summary>
        PRE_Devore1SysNotSupportedBySystemFront = 196,
        /// <summary>
        /// Needle action not allowed for 1Sys on needle bed rear
        /// </summary>
        PRE_Devore1SysNotSupportedBySystemRear = 197,
        /// <summary>
        /// ControlDataColumns with KPC_...Triangle are not allowed on row with 1 System stitch
        /// </summary>
        PRE_Devore1SysSetControlData = 198,
        /// <summary>
        /// Yarn carriers with ydp_*Weft are not allowed with 1 System stitches in same row
        /// </summary>
        PRE_Devore1SysWeftYcNotAllowed = 199,
        /// <summary>
        /// Multi color 1 System stitch not allowed
        /// </summary>
        PRE_Devore1SysPlatingColorsNotAllowed = 200,
        /// <summary>
        /// No ypi set
        /// </summary>
        PRE_Devore1SysNoYpiSet = 201,
        /// <summary>
        /// Only L-R carriage direction allowed for warp functions
        /// </summary>
        PRE_WarpNotAllowedNeedleAction = 202,
        /// <summary>
        /// Information about not allowed needleactions not allowed because full space is already used by other needleactions
        /// </summary>
        PRE_InvalidNeedleActionWarning = 203,
        /// <summary>
        /// Error about not allowed needleactions
        /// </summary>
        PRE_InvalidNeedleActionError = 204,
        /// <summary>
        /// Multicolors could be knitted in row with 1 System stitch with max. number of platingcolors2
        /// </summary>
        PRE_Devore1SysNumberOfPlatingColors = 205,
        /// <summary>
        /// YPI in control column not possible for Plating colors with 1-Sys stitch
        /// </summary>
        PRE_Devore1SysYpiInControlColumnNotAllowed = 206,
        /// <summary>
        /// Only plating colors are allowed when using 1Sys
        /// </summary>
        PRE_Devore1SysUseOnlyPlatingColors = 207,
        /// <summary>
        /// The needle action in a warp column must be of system with prepared needles (not of system with no needle action)
        /// </summary>
        PRE_WarpWrongPreparedSystem = 208,
        /// <summary>
        /// No needle action for this system allowed
        /// </summary>
        PRE_WarpWrongSystemWithNoNeedleAction = 209,
        /// <summary>
        /// Only L-R is allowed for this needleaction
        /// </summary>
        PRE_WarpWrongDirectionWithNoNeedleAction = 210,
        /// <summary>
        /// There was no collect found in the row
        /// </summary>
        PRE_WarpNoCollect = 211,
        /// <summary>
        /// Multiple needle functions in warp column
        /// </summary>
        PRE_WarpDifferentWarpActionInRow = 212,
        /// <summary>
        /// Found a variable stitchlength in a row
        /// </summary>
        PRE_ContainsVariableStichlength = 213,
        /// <summary>
        /// Found a row with a PTS/FTP YC and stitching
        /// </summary>
        PRE_ConsecutiveStichlengthWithPTS = 214,
        /// <summary>
        /// NISH: Collect and tuck with Warp and long float functions
        /// are not allowed in same row.
        /// </summary>
        PRE_WarpCollectAndTuck = 215,
        /// <summary>
        /// DEVORE 1System only front
        /// </summary>
        PRE_Devore1SysNeedleActionFrontAndRear = 216,
        /// <summary>
        /// DEVORE 1System only front without cam block
        /// </summary>
        PRE_Devore1SysFrontWithoutCamModification = 217,
        /// <summary>
        /// DEVORE 1System only rear without cam block
        /// </summary>
        PRE_Devore1SysRearWithoutCamModification = 218,
        /// <summary>
        /// DEVORE 1System only front and rear without cam block
        /// </summary>
        PRE_Devore1SysFrontRearWithoutCamModification = 219,
        /// <summary>
        /// warning, flexply cam block not activated
        /// </summary>
        PRE_FlexPlyWithoutCamModification = 220,
        /// <summary>
        /// flexply only needle action float
        /// </summary>
        PRE_FlexPlyOnlyFloatAndStitchInRowAllowed = 221,
        /// <summary>
        /// flexply only needle action stitch
        /// </summary>
        PRE_FlexPlyOnlyStitch = 222,
        /// <summary>
        /// set control data
        /// </summary>
        PRE_FlexPlySetControlData = 223,
        /// <summary>
        /// flexply YPI in control column not possible for Plating colors with FlexPly
        /// </summary>
        PRE_FlexPlyYpiInControlColumnNotAllowed = 224,
        /// <summary>
        /// flexply use only plating colors
        /// </summary>
        PRE_FlexPlyUseOnlyPlatingColors = 225,
        /// <summary>
        /// flexply no ypi set
        /// </summary>
        PRE_FlexPlyNoYpiSet = 226,
        /// <summary>
        /// flexply weft yarncarriers not allowed
        /// </summary>
        PRE_FlexPlyWeftYcNotAllowed = 227,
        /// <summary>
        /// flexply number of plating colors
        /// </summary>
        PRE_FlexPlyNumberOfPlatingColors = 228,
        /// <summary>
        /// WeaveInPresserfoot are not supported yarnfeed device
        /// </summary>
        PRE_YarnfeederQsWeaveInPresserfootNotSupported = 229,
        /// <summary>
        /// WeaveInPresserfoot are not supported yarnfeed device
        /// </summary>
        PRE_YarnfeederQsWithoutWeaveInPresserfoot = 230,
        /// <summary>
        /// Duplicate inxex in table found as error.
        /// </summary>
        PRE_DuplicateIndexInTableAsError = 231,
        /// <summary>
        /// Missing kw knitting layer with only parameter
        /// </summary>
        PRE_MissingKwKnittingLayer = 232,
        /// <summary>
        /// Needle action outside form is only possible if borders are at begin end sides with start end yarns
        /// </summary>
        PRE_NeedleActionAutoTransferToOutsideForm = 233,
        /// <summary>
        /// NeedleBedDistance is too big
        /// </summary>
        PRE_NeedlebedDistanceIsToLarge = 234,
        /// <summary>
        /// NeedleBedDistance is too small
        /// </summary>
        PRE_NeedlebedDistanceIsToSmall = 235,
        /// <summary>
        /// NeedleBedDistance is too big for use with presserfoot width
        /// </summary>
        PRE_NeedlebedDistanceConflictWithPresserFoot = 236,
        /// <summary>
        /// Duplicate inxex in cycle tables found.
        /// </summary>
        PRE_DuplicateIndexInCycleTables = 237,
        /// <summary>
        /// Duplicate counter in cycle tables found.
        /// </summary>
        PRE_DuplicateCounterInCycleTables = 238,
        /// <summary>
        /// KA cycles with comb thread type model are not allowed
        /// </summary>
        PRE_ColumnCycleWithCombThreadTypeModule = 239,
        /// <summary>
        /// Missing MIDDLE_PIECE cycle
        /// </summary>
        PRE_ConnectionPieceWithoutMiddlePiece = 240,
        /// <summary>
        /// Using cycle for size column layer MIDDLE_PIECE is not allowed
        /// </summary>
        PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePiece = 241,
        /// <summary>
        /// RRStitch and racking is not allowed
        /// </summary>
        PRE_RRStitchAndRacking = 242,
        /// <summary>
        /// HS environment not complete
        /// </summary>
        PRE_HangingStitches = 243,
        /// <summary>
        /// Suspecting long stitch time
        /// </summary>
        PRE_StitchLongTime = 244,
        /// <summary>
        /// Sintral yarnfeeder without INT() command
        /// </summary>
        PRE_SintralFunktion = 245,
        /// <summary>
        /// Sintral command without yarnfeeder INIT() command
        /// </summary>
        PRE_SintralAnweisung = 246,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum MACheckMessageKind
    {
        /// <summary>
        /// Technic row not available.
        /// </summary>
        MAC_NoTechnicRow = 100,
        /// <summary>
        /// Invalid column count.
        /// </summary>
        MAC_InvalidColumnCount = 101,
        /// <summary>
        /// Invalid visual row number.
        /// </summary>
        MAC_InvalidVisualRowNumber = 102,
        /// <summary>
        /// 5.2.9 - Attributes row not found.
        /// </summary>
        MAC_AttributRowNotFound = 103,
        /// <summary>
        /// 5.2.9 - Repeat row not found.
        /// </summary>
        MAC_RepeatRowNotFound = 104,
        /// <summary>
        /// 5.2.9 - Search row not found.
        /// </summary>
        MAC_SearchRowNotFound = 105,
        /// <summary>
        /// 5.2.9 - Symbol not allowed in Function column.
        /// </summary>
        MAC_InvalidSymbolInFunctionColumn = 106,
        /// <summary>
        /// 5.2.9 - Symbol not allowed in attribute row.
        /// </summary>
        MAC_InvalidSymbolInAttributeRow = 107,
        /// <summary>
        /// 5.2.9 - Symbol not allowed In technical design region.
        /// </summary>
        MAC_InvalidSymbolInRow = 108,
        /// <summary>
        /// 5.2.9 - Symbol not allowed In repeat row.
        /// </summary>
        MAC_InvalidSymbolInRepeatRow = 109,
        /// <summary>
        /// 5.2.9 - Symbol not allowed In search row.
        /// </summary>
        MAC_InvalidSymbolInSearchRow = 110,
        /// <summary>
        /// 5.2.9 - Symbol appearance per needle.
        /// </summary>
        MAC_InvalidNeedleActionInRow = 111,
        /// <summary>
        /// 5.1.1 -
        /// </summary>
        MAC_InvalidColorEntry = 112,
        /// <summary>
        /// In row with operation symbol only more than two operation symbols per needle are forbidden.
        /// </summary>
        MAC_TooManyOperatingSymbolsFound = 113,
        /// <summary>
        /// The technical color is already used in an other row with another yarn carrier color.
        /// </summary>
        MAC_YarnColorOnNeedle = 114,
        /// <summary>
        /// Transfer and deliver is double used for the same needle.
        /// </summary>
        MAC_InvalidNeedleActionCombination = 115,
    }

    /// <summary>
    /// Message kind
    /// </summary>
    public enum CACheckMessageKind
    {
        /// <summary>
        /// Invalid amount of columns in Ca area.
        /// </summary>
        CAC_InvalidColumnCount = 100,
        /// <summary>
        /// Invalid amount of shape color pairs in shape columns.
        /// </summary>
        CAC_InvalidShapeColorPairs = 101,
        /// <summary>
        /// Invalid symbol in right column of shape zones 
        /// </summary>
        CAC_InvalidSymbolInLastColumn = 103,
        /// <summary>
        /// Invalid symbol in function column
        /// </summary>
        CAC_InvalidSymbolsInFunctionColumn = 104,
        /// <summary>
        /// Invalid symbol found in repeat rows
        /// </summary>
        CAC_InvalidSymbolsInRepeatRow = 105,
        /// <summary>
        /// Invalid symbol found in search rows
        /// </summary>
        CAC_InvalidSymbolsInSearchRow = 106,
        /// <summary>
        /// Invalid symbol found in shapecolumn
        /// </summary>
        CAC_InvalidSymbolsInShapeColumns = 107,
        /// <summary>
        /// Invalid symbol found in referenec column
        /// </summary>
        CAC_InvalidSymbolsInReferenceColumns = 108,
        /// <summary>
        /// Invalid symbol found in repeat column
        /// </summary>
        CAC_InvalidSymbolsInRepeatColumn = 109,
        /// <summary>
        /// Missing transfer direction in row with color.
        /// </summary>
        CAC_NoCarriageDirInColorRow = 111,
        /// <summary>
        /// A color in search row is found which is not used
        /// in a repetitition segment.
        /// </summary>
        CAC_OutsideFormWithColor = 113,
        /// <summary>
        /// Tworow tuck and pre and posthitch symbols must have an associated color.
        /// </summary>
        CAC_ReferenceColumnWithColor = 114,
        /// <summary>
        /// Missing pattern border column in shape column.
        /// </summary>
        CAC_ReferenceColumnWithoutPatternColumn = 115,
        /// <summary>
        /// Invalid order of repeat rows.
        /// </summary>
        CAC_RepeatRowNotFound = 116,
        /// <summary>
        /// Search row with color not found.
        /// </summary>
        CAC_SearchRowNotFound = 117,
        /// <summary>
        /// No colors in transfer row.
        /// </summary>
        CAC_ColorInTransferRow = 122,
        /// <summary>
        /// The width needed for yarn carriers in search rows with a different color is to small
        /// In general the yarn carriers are placed in the excess rows with a different color
        /// than his associated search color. If there are not enough excess rows a small spaces is needed.
        /// If there are too many small spaces the whole width is not sufficient.
        /// </summary>
        CAC_InvalidSymbolsInAlternativeExcessWidthRow = 144,
        /// <summary>
        /// Jacquards only possible in search row.
        /// </summary>
        CAC_JacquardsNotAllowedOutsideSearchRow = 145,
        /// <summary>
        /// Changing repeat symbols with different repetition numbers and same search color are not allowed.
        /// </summary>
        CAC_DifferentRepeatSymbolsWithSameSearchColor = 147,
        /// <summary>
        /// Nested parts with color also used on outer search row are not allowed.
        /// </summary>
        CAC_NestedSearchColorWithSameRepeatSymbols = 148,
        /// <summary>
        /// Repeat row position in sequence is wrong.
        /// </summary>
        CAC_InvalidOrderOfRepeatSymbols = 149,
        /// <summary>
        /// Also a jacquard search color was found as color search symbol.
        /// </summary>
        CAC_JacquardMultipleSearchColors = 150,
        /// <summary>
        /// In repeat column a repeat symbol is used without color.
        /// </summary>
        CAC_MissingSymbolInRepeatColumn = 152,
        /// <summary>
        /// In repeat column a repeat symbol is used without color.
        /// </summary>
        CAC_MissingColorInRepeatColumn = 153,
        /// <summary>
        /// In repeat column different repetition symbols were used on the same level.
        /// </summary>
        CAC_DifferentRepetitionSymbolsInRepeatColumn = 154,
        /// <summary>
        /// In repeat column repetition symbols was used with a wrong amount of repetition.
        /// The amount of repetition must lay in the range 1..8.
        /// </summary>
        CAC_InvalidRepetitionInRepeatColumn = 155,
        /// <summary>
        /// This value and the next continue the run from 155 without a gap. The numbers are set
        /// explicitly, so inserting a member elsewhere in the enum never shifts them. Every value
        /// in this enum must stay unique, because two members sharing a number would compare equal.
        /// </summary>
        CAC_InvalidSymbolsInColorColumns = 156,
        /// <summary>
        /// Numbered 157. This is the value immediately below the range-mark block at 158, whose
        /// members carry the same numbers as their counterparts in KECheckMessageKind.
        /// </summary>
        CAC_InvalidRangeMarkInColumns = 157,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// Forbidden for needle allocations.
        /// </summary>
        CAC_RangeMarksInvalidRangeMarks = 158,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// Too many range marks on the same needle.
        /// </summary>
        CAC_RangeMarksTooManyRanges = 159,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// The same region and width of a range mark is used more than once.
        /// </summary>
        CAC_RangeMarksSameRangeSameWidth = 160,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// The last range before or the first range after the gap is not of kind "end range" e.g. "]"
        /// respectively "start range" e.g. "[".
        /// </summary>
        CAC_RangeMarksNoGapAllowed = 161,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// A range mark is defined with a width that conflicts with the
        /// width of a range mark earlier defined in the region.
        /// </summary>
        CAC_RangeMarksInvalidOrder = 162,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// A range mark is defined with an invalid X offset.
        /// </summary>
        CAC_RangeMarksInvalidOffset = 163,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// A range mark is defined with an invalid X size.
        /// </summary>
        CAC_RangeMarksInvalidSizeX = 164,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// A range mark is defined with an invalid Y size.
        /// </summary>
        CAC_RangeMarksInvalidSizeY = 165,
        /// <summary>
        /// Definition and use of range marks in an executive region.
        /// A range mark is defined,
        /// the first range that is defined on a needle, must be of type start range ("["),
        /// the last of type end range ("]") or inside a start and end range, a range switch range ("|").
        /// </summary>
        CAC_RangeMarksFirstRangeKind = 166,
        /// <summary>
        /// Color in repeat column without matching repeat symbol.
        /// </summary>
        CAC_WrongColorInRepeatColumn = 168,
        /// <summary>
        /// Column with range mark symbols and repeat column not allowed.
        /// </summary>
        CAC_RangeMarkAndRepeatColumnUsed = 171,
        /// <summary>
        /// Missing symbol for used color in reference column.
        /// </summary>
        CAC_MissingSymbolInReferenceColumn = 172,
        /// <summary>
        /// Missing color for symbol in reference column without pattern border.
        /// </summary>
        CAC_MissingColorInColorColumn = 173,
        /// <summary>
        /// Knitting and transfer are not allowed in the same row.
        /// </summary>
        CAC_KnittingAndTransferInSameRow = 174,
        /// <summary>
        /// Pattern border symbols in row with same color.
        /// </summary>
        CAC_PatternBorderSymbolWithColor = 175,
        /// <summary>
        /// Missing symbol in pattern border column with pattern border symbol.
        /// </summary>
        CAC_PatternBorderColumnInvalidSymbol = 176,
        /// <summary>
        /// Patterns border symbol used without an assigned shape column.
        /// </summary>
        CAC_MissingReferenceColumn = 177,
        /// <summary>
        /// Numbered 178. The pattern-border members from 175 up to this one form a contiguous run.
        /// </summary>
        CAC_InvalidUseOfPatternBorderSymbols = 178,
        /// <summary>
        /// Numbered 179. The next member jumps to 180, matching KEC_RangeMarkMissing, which also
        /// uses 180.
        /// </summary>
        CAC_InvalidReferenceColumn = 179,
        /// <summary>
        /// Range mark for non K region symbols is missing.
        /// </summary>
        CAC_RangeMarkMissing = 180,
        /// <summary>
        /// Two columns with shape symbols are needed for Ca area.
        /// </summary>
        CAC_ShapeColumnsMissing = 181,
        /// <summary>
        /// No piece symbol found in Ca zone.
        /// </summary>
        CAC_FabricPieceSymbolsMissing = 182,
        /// <summary>
        /// Outside of pattern border, no entry in reference column is permitted.
        /// </summary>
        CAC_InvalidEntryInReferenceColumns = 183,
        /// <summary>
        /// Used color not equal color of used function symbol.
        /// </summary>
        CAC_WrongColorInFunctionColumn = 184,
        /// <summary>
        /// Symbol for needle action is not allowed in rows for the executive regions.
        /// Allowed needle actions in a row depend on the executive direction as well as
        /// the assigned system. Furthermore also needle actions are forbidden if no
        /// the needle action is not represented by knitting data or none K region.
        /// </summary>
        CAC_InvalidNeedleActionInRow = 196,
        /// <summary>
        /// Symbol is not allowed in Repeat column
        /// </summary>
        CAC_InvalidNeedleActionInFunctionColumn = 204,
        /// <summary>
        /// 5.4.3 - Color is not allowed in function column.
        /// </summary>
        CAC_InvalidColorInFunctionColumn = 205,
        /// <summary>
        /// 5.5.6 - Symbol is not allowed In repeat column.
        /// </summary>
        CAC_InvalidNeedleActionInRepeatColumn = 206,
        /// <summary>
        /// CAC_InvalidColorEntry and the next member use 213 and 214. KEC_InvalidColorEntry and
        /// KEC_InvalidMultipleColorInSearchRow carry the same two numbers. A value that appears in
        /// both enums can only be told apart by its enum type, not by the number alone.
        /// </summary>
        CAC_InvalidColorEntry = 213,
        /// <summary>
        /// Numbered 214, which is the same number as KEC_InvalidMultipleColorInSearchRow.
        /// </summary>
        CAC_InvalidMultipleColorInSearchRow = 214,
        /// <summary>
        /// Range marks are not allowedin inlay and navetted rows.
        /// </summary>
        CAC_RangeMarksInInlayRow = 218,
        /// <summary>
        /// In technical design resion without valid symbol row wasn't deleted.
        /// </summary>
        CAC_DesignRowWithoutValidSymbols = 220,
        /// <summary>
        /// Numbered 221. The warp-rotation members run from 221 to 225, skip 226, and resume at
        /// 236. Numbers 227 to 235 are not used in this enum.
        /// </summary>
        CAC_WarpRotationPerYarnCarrier = 221,
        /// <summary>
        /// In knitting and DevoreII definition rows without SYS1.
        /// </summary>
        CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1 = 222,
        /// <summary>
        /// Numbered 223. It sits between 222 and 224, so any new warp member here needs a fresh
        /// number outside the 221–226 run.
        /// </summary>
        CAC_WarpRotationDefinitionNeedsSys3 = 223,
        /// <summary>
        /// Numbered 224. Together with the next member, this forms a pair that checks a warp
        /// rotation definition and a warp carrier color in opposite directions.
        /// </summary>
        CAC_WarpRotationDefinitionWithoutWarpYcColor = 224,
        /// <summary>
        /// Numbered 225. This is the last member of the contiguous block before the data-syntax
        /// code at 226.
        /// </summary>
        CAC_WarpYcColorWithoutWarpRotationDefinition = 225,
        /// <summary>
        /// Syntax error.
        /// </summary>
        CAC_InvalidDataAtPosition = 226,
        /// <summary>
        /// Not all needles have the same rotation direction
        /// </summary>
        CAC_WarpRotationPerColorSegment = 236,
        /// <summary>
        /// needle action symbol invalid detected
        /// </summary>
        CAC_WarpRotationInvalidForNeedleAction = 237,
        /// <summary>
        /// Missing transfer direction in row
        /// </summary>
        CAC_NoCarriageDirInS0Row = 241,
        /// <summary>
        /// Color usage in Sys0 row
        /// </summary>
        CAC_S0RowContainsData = 242,
        /// <summary>
        /// Row for enclosing area missing.
        /// </summary>
        CAC_EnclosingRowMissing = 243,
        /// <summary>
        /// Row for inlay area missing.
        /// </summary>
        CAC_InlayRowMissing = 244,
        /// <summary>
        /// It is not allowed to have a value in "0Racking" column while using knitting needle actions in the form
        /// </summary>
        CAC_KnittingWithRackingValue = 245,
        /// <summary>
        /// Search row must not have summerized and splited colors
        /// </summary>
        CAC_InvalidMixOfColorsInSearchRow = 246,
        /// <summary>
        /// Pattern border column must not have a color.
        /// </summary>
        CAC_InvalidColorInPatternBorderColumn = 247,
        /// <summary>
        /// In search rows, if a white color row follows a colored row, or the first search row has white color (using W color).
        /// </summary>
        CAC_InvalidUseOfPlaceholderColorsInSearchRow = 248,
        /// <summary>
        /// White color (using W color) is only allowed in search rows.
        /// </summary>
        CAC_InvalidUseOfPlaceholderColorsInExecutiveRows = 249,
        /// <summary>
        /// It is not allowed to use all three transfers with the same needle
        /// </summary>
        CAC_InvalidNeedleActionCombination = 250,
        /// <summary>
        /// Invalid racking type is for transfer needles
        /// </summary>
        CAC_InvalidRackingTypeForTransfer = 251,
        /// <summary>
        /// Invalid rackingtype for combinastion of needleactions with loop
        /// </summary>
        CAC_InvalidSymbolCombination = 252,
        /// <summary>
        /// Map colors have empty entries
        /// </summary>
        CAC_EmptyPositionsInColorColumns = 253,
        /// <summary>
        /// Map contains wrong data entries
        /// </summary>
        CAC_InvalidDataEntries = 254,
        /// <summary>
        /// Invlalid symbol for this region, e.g. no PB symbols in FRF
        /// </summary>
        CAC_InvalidSymbolEntry = 255,
        /// <summary>
        /// Missing form piece number
        /// </summary>
        CAC_MissingKwFormPieceNumber = 256,
        /// <summary>
        /// Symbol is only valid for KW states
        /// </summary>
        CAC_SymbolOnlyForKwState = 257,
        /// <summary>
        /// Invalid multiple color in search row
        /// </summary>
        CAC_InvalidMultipleColorPerKnitAreaKW = 258,
        /// <summary>
        /// Missing needle action for multicolor inlay ans MLO1 module
        /// </summary>
        CAC_MissingNeedleActionInMcJacColumn = 259,
        /// <summary>
        /// Invalid amount of pattern border conditional numbers
        /// </summary>
        CAC_AmountOfConditionalNumbersInPatternBorderColumns = 260,
        /// <summary>
        /// Invalid amount of simple repetition column
        /// </summary>
        CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns = 261,
        /// <summary>
        /// Invalid amount of simple repetition column
        /// </summary>
        CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns = 262,
        /// <summary>
        /// Nested conditional numbers are not allowed
        /// </summary>
        CAC_NestedConditionalNumbers = 263,
        /// <summary>
        /// Different colors on front and rear.
        /// </summary>
        CAC_DifferentColorsFrontRear = 264,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum PRMMessageKind
    {
        /// <summary>
        /// A sub color is double used.
        /// </summary>
        PRM_DoubleSubColor = 100,
    }


    /// <summary>
    /// Message kind.
    /// </summary>
    public enum MMMMessageKind
    {
        /// <summary>
        /// A needle action is used with a color which is used 
        /// more than once in the same row. No information about
        /// needles for same color is available.
        /// </summary>
        MM_SameColorOnMultipleNeedles = 100,
        /// <summary>
        /// No symbol was found during parse needle action.
        /// </summary>
        MM_NoNeedleActionInSymbol = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ECKMessageKind
    {
        /// <summary>
        /// A technical design is used with a color which is used 
        /// more than once in the same row.
        /// </summary>
        ECE_SameColorOnMultipleTechnicColors = 100,
        /// <summary>
        /// A base color is used with a color which is used
        /// more than twice in one row.
        /// </summary>
        ECE_SameColorOnMultiplePatternBaseColors = 101,
        /// <summary>
        /// Sub color is used in technic and pattern base color
        /// </summary>
        ECE_SameColorAsPatternBaseAndTechnicColor = 102,
        /// <summary>
        /// Jacquard and system color used both in technic and search region
        /// </summary>
        ECE_SameColorAsSystemColorAndJacquardInTechnic = 103,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KECheckMessageKind
    {
        /// <summary>
        /// KECheckMessageKind starts at 100 and then jumps to 112. Its numbers are not contiguous,
        /// so code should not iterate over a range or use a value as an array index.
        /// </summary>
        KEC_NoTechnicRow = 100,
        /// <summary>
        /// Numbered 112. Values 101 to 111 are absent from this enum.
        /// </summary>
        KEC_NoDesignRow = 112,
        /// <summary>
        /// Numbered 118.
        /// </summary>
        KEC_NeedleActionInDesignRow = 118,
        /// <summary>
        /// Numbered 119. It directly follows 118.
        /// </summary>
        KEC_ColorInAllocationSymbol = 119,
        /// <summary>
        /// Numbered 120. This member and the next form a pair of mismatch codes, one for visual
        /// rows and one for region rows.
        /// </summary>
        KEC_VisualRowMismatch = 120,
        /// <summary>
        /// Numbered 121. Value 122 is skipped before the next member.
        /// </summary>
        KEC_RegionRowMismatch = 121,
        /// <summary>
        /// Numbered 123.
        /// </summary>
        KEC_CountDesignRowsGreaterCountTechnicRows = 123,
        /// <summary>
        /// Numbered 124. The visual-row members from 124 to 128 are contiguous.
        /// </summary>
        KEC_NoDesignRowInVisualRow = 124,
        /// <summary>
        /// Numbered 125.
        /// </summary>
        KEC_MultiDesignRowInVisualRow = 125,
        /// <summary>
        /// Numbered 126.
        /// </summary>
        KEC_DesignSymbolInTechnicRow = 126,
        /// <summary>
        /// Numbered 127. MACheckMessageKind.MAC_YarnColorOnNeedle has the same name stem but uses
        /// 114.
        /// </summary>
        KEC_YarnColorOnNeedle = 127,
        /// <summary>
        /// Numbered 128.
        /// </summary>
        KEC_NoTechnicRowInVisualRow = 128,
        /// <summary>
        /// The connection-point codes run contiguously from 129 to 139. Two further
        /// connection-point members appear later, at 271 and 272.
        /// </summary>
        KEC_ConnectionPointNotComplete = 129,
        /// <summary>
        /// Numbered 130.
        /// </summary>
        KEC_ConnectionPointNewColorRequired = 130,
        /// <summary>
        /// Numbered 131.
        /// </summary>
        KEC_ConnectionPointInDesignRow = 131,
        /// <summary>
        /// Numbered 132.
        /// </summary>
        KEC_ConnectionPointNeighborNa = 132,
        /// <summary>
        /// Numbered 133.
        /// </summary>
        KEC_ConnectionPointOuterEdge = 133,
        /// <summary>
        /// Numbered 134. The next member, 135, covers the case where a direction is present but
        /// wrong.
        /// </summary>
        KEC_ConnectionPointCarriageDirectionRequired = 134,
        /// <summary>
        /// Numbered 135.
        /// </summary>
        KEC_ConnectionPointCarriageDirectionWrong = 135,
        /// <summary>
        /// Numbered 136.
        /// </summary>
        KEC_ConnectionPointKnitOutSmall = 136,
        /// <summary>
        /// Numbered 137.
        /// </summary>
        KEC_ConnectionPointKnitOutOrder = 137,
        /// <summary>
        /// Numbered 138.
        /// </summary>
        KEC_ConnectionPointWrongOrientation = 138,
        /// <summary>
        /// Numbered 139. This is the last member of the first connection-point run.
        /// </summary>
        KEC_ConnectionPointWrongNesting = 139,
        /// <summary>
        /// Numbered 140.
        /// </summary>
        KEC_MultiWideningWrongSymbolInSearchRow = 140,
        /// <summary>
        /// The jacquard-tile members run from 141 to 143.
        /// </summary>
        KEC_NoDesignRowInJacquardTile = 141,
        /// <summary>
        /// Numbered 142.
        /// </summary>
        KEC_NoAttribPictureSideInJacquardTile = 142,
        /// <summary>
        /// Numbered 143. Values 144 and 145 are skipped before the next member.
        /// </summary>
        KEC_NoAttribRowInJacquardTile = 143,
        /// <summary>
        /// Numbered 146. CACheckMessageKind expresses a similar rule as
        /// CAC_KnittingAndTransferInSameRow, but with the number 174.
        /// </summary>
        KEC_KnittingAndTransferNeedleActionInSameRow = 146,
        /// <summary>
        /// Numbered 151. Values 147 to 150 are not used in this enum.
        /// </summary>
        KEC_MissingRegionKey = 151,
        /// <summary>
        /// The KEC_RangeMarks members from 158 to 166 carry exactly the same numbers as the
        /// CAC_RangeMarks members in CACheckMessageKind. Keeping them aligned lets one number mean
        /// the same range-mark rule in both enums.
        /// </summary>
        KEC_RangeMarksInvalidRangeMarks = 158,
        /// <summary>
        /// Numbered 159. This matches CAC_RangeMarksTooManyRanges.
        /// </summary>
        KEC_RangeMarksTooManyRanges = 159,
        /// <summary>
        /// Numbered 160. This matches CAC_RangeMarksSameRangeSameWidth.
        /// </summary>
        KEC_RangeMarksSameRangeSameWidth = 160,
        /// <summary>
        /// Numbered 161. This matches CAC_RangeMarksNoGapAllowed.
        /// </summary>
        KEC_RangeMarksNoGapAllowed = 161,
        /// <summary>
        /// Numbered 162. This matches CAC_RangeMarksInvalidOrder.
        /// </summary>
        KEC_RangeMarksInvalidOrder = 162,
        /// <summary>
        /// Numbered 163. This matches CAC_RangeMarksInvalidOffset.
        /// </summary>
        KEC_RangeMarksInvalidOffset = 163,
        /// <summary>
        /// Numbered 164. This matches CAC_RangeMarksInvalidSizeX.
        /// </summary>
        KEC_RangeMarksInvalidSizeX = 164,
        /// <summary>
        /// Numbered 165. This matches CAC_RangeMarksInvalidSizeY.
        /// </summary>
        KEC_RangeMarksInvalidSizeY = 165,
        /// <summary>
        /// Numbered 166. This matches CAC_RangeMarksFirstRangeKind and closes the shared range-mark
        /// block.
        /// </summary>
        KEC_RangeMarksFirstRangeKind = 166,
        /// <summary>
        /// Numbered 167.
        /// </summary>
        KEC_DuplicateRegions = 167,
        /// <summary>
        /// Numbered 169. Value 168 is skipped; CACheckMessageKind uses 168 for
        /// CAC_WrongColorInRepeatColumn.
        /// </summary>
        KEC_WrongColorInSearchRow = 169,
        /// <summary>
        /// Numbered 170.
        /// </summary>
        KEC_WrongDesignRowInVisualRow = 170,
        /// <summary>
        /// Numbered 180. This is the same number as CAC_RangeMarkMissing.
        /// </summary>
        KEC_RangeMarkMissing = 180,
        /// <summary>
        /// Numbered 185. Values 171 to 184 are absent here.
        /// </summary>
        KEC_InvalidSymbolInNeedleAllocationSearchRow = 185,
        /// <summary>
        /// The members from 185 to 220 are contiguous in this enum.
        /// </summary>
        KEC_InvalidSymbolInRow = 186,
        /// <summary>
        /// Numbered 187.
        /// </summary>
        KEC_InvalidRangeMarkInRow = 187,
        /// <summary>
        /// Numbered 188. MACheckMessageKind.MAC_TooManyOperatingSymbolsFound has the same name stem
        /// but uses 113.
        /// </summary>
        KEC_TooManyOperatingSymbolsFound = 188,
        /// <summary>
        /// Numbered 189.
        /// </summary>
        KEC_OperatingSymbolsAllOrNone = 189,
        /// <summary>
        /// Numbered 190.
        /// </summary>
        KEC_InvalidSymbolsInTileWithoutSearchArea = 190,
        /// <summary>
        /// Numbered 191.
        /// </summary>
        KEC_NoCarriageDirInKnitRow = 191,
        /// <summary>
        /// Numbered 192.
        /// </summary>
        KEC_MissingRepeatColumn = 192,
        /// <summary>
        /// Numbered 193.
        /// </summary>
        KEC_InvalidSymbolInAttributeRow = 193,
        /// <summary>
        /// Numbered 194.
        /// </summary>
        KEC_InvalidSymbolInRepeatRow = 194,
        /// <summary>
        /// Numbered 195.
        /// </summary>
        KEC_InvalidSymbolInSearchRow = 195,
        /// <summary>
        /// Numbered 196. This is the same number as CAC_InvalidNeedleActionInRow.
        /// </summary>
        KEC_InvalidNeedleActionInRow = 196,
        /// <summary>
        /// Numbered 197.
        /// </summary>
        KEC_InvalidSymbolInFunctionColumn = 197,
        /// <summary>
        /// Numbered 198.
        /// </summary>
        KEC_FirstRegionWithoutData = 198,
        /// <summary>
        /// Numbered 199.
        /// </summary>
        KEC_AllNeedleRegionMissing = 199,
        /// <summary>
        /// Numbered 200.
        /// </summary>
        KEC_InvalidRegionStartPos = 200,
        /// <summary>
        /// Numbered 201.
        /// </summary>
        KEC_InvalidUsedNeedleCnt = 201,
        /// <summary>
        /// Numbered 202.
        /// </summary>
        KEC_TooManyRepeatRanges = 202,
        /// <summary>
        /// Numbered 203.
        /// </summary>
        KEC_SubTypeMissing = 203,
        /// <summary>
        /// The members from 204 to 206 share both their numbers and their name stems with the CAC
        /// function-column and repeat-column members.
        /// </summary>
        KEC_InvalidNeedleActionInFunctionColumn = 204,
        /// <summary>
        /// Numbered 205. This matches CAC_InvalidColorInFunctionColumn.
        /// </summary>
        KEC_InvalidColorInFunctionColumn = 205,
        /// <summary>
        /// Numbered 206. This matches CAC_InvalidNeedleActionInRepeatColumn.
        /// </summary>
        KEC_InvalidNeedleActionInRepeatColumn = 206,
        /// <summary>
        /// Numbered 207.
        /// </summary>
        KEC_InvalidColorUsed = 207,
        /// <summary>
        /// Numbered 208.
        /// </summary>
        KEC_InvalidSymbolInRepeatColumn = 208,
        /// <summary>
        /// Numbered 209.
        /// </summary>
        KEC_MultipleOccurencyOfSymbol = 209,
        /// <summary>
        /// Numbered 210.
        /// </summary>
        KEC_DifferentRepeatRanges = 210,
        /// <summary>
        /// Numbered 211. MACheckMessageKind uses 103 for MAC_AttributRowNotFound, which has the
        /// same name stem.
        /// </summary>
        KEC_AttributRowNotFound = 211,
        /// <summary>
        /// Numbered 212. MACheckMessageKind uses 102 for MAC_InvalidVisualRowNumber, which has the
        /// same name stem.
        /// </summary>
        KEC_InvalidVisualRowNumber = 212,
        /// <summary>
        /// Numbered 213. This matches CAC_InvalidColorEntry.
        /// </summary>
        KEC_InvalidColorEntry = 213,
        /// <summary>
        /// Numbered 214. This matches CAC_InvalidMultipleColorInSearchRow.
        /// </summary>
        KEC_InvalidMultipleColorInSearchRow = 214,
        /// <summary>
        /// Numbered 215.
        /// </summary>
        KEC_InvalidVisualRowEntry = 215,
        /// <summary>
        /// Numbered 216.
        /// </summary>
        KEC_InvalidSymbolAmountInSearchRow = 216,
        /// <summary>
        /// Numbered 217.
        /// </summary>
        KEC_KeSubTypeNotSupported = 217,
        /// <summary>
        /// Numbered 218. This matches CAC_RangeMarksInInlayRow.
        /// </summary>
        KEC_RangeMarksInInlayRow = 218,
        /// <summary>
        /// Numbered 219.
        /// </summary>
        KEC_RegionWithoutData = 219,
        /// <summary>
        /// Numbered 220. This matches CAC_DesignRowWithoutValidSymbols. Values 221 to 226 are
        /// skipped before the next member.
        /// </summary>
        KEC_DesignRowWithoutValidSymbols = 220,
        /// <summary>
        /// The segment-related members run contiguously from 227 to 235.
        /// </summary>
        KEC_InvalidAmountOfRepetitionSegments = 227,
        /// <summary>
        /// Numbered 228. The inside-form and outside-form start-segment codes are kept as separate
        /// values.
        /// </summary>
        KEC_InvalidAmountOfStartSegmentsInsideForm = 228,
        /// <summary>
        /// Numbered 229.
        /// </summary>
        KEC_InvalidAmountOfStartSegmentsOutsideForm = 229,
        /// <summary>
        /// Numbered 230.
        /// </summary>
        KEC_InvalidAmountOfEndSegmentsOutsideForm = 230,
        /// <summary>
        /// Numbered 231.
        /// </summary>
        KEC_InvalidWidthOfEndSegments = 231,
        /// <summary>
        /// Numbered 232.
        /// </summary>
        KEC_InvalidSymbolInRepeatRowOfSegment = 232,
        /// <summary>
        /// Numbered 233.
        /// </summary>
        KEC_InvalidArrangementOfShapeExcessSymbolsInSegment = 233,
        /// <summary>
        /// Numbered 234.
        /// </summary>
        KEC_InvalidDrawingWidthOfDrawingModule = 234,
        /// <summary>
        /// Numbered 235. Values 236 to 238 are skipped before the next member.
        /// </summary>
        KEC_UnknownModuleType = 235,
        /// <summary>
        /// Numbered 239.
        /// </summary>
        KEC_DesignRowOnlyTransparentValid = 239,
        /// <summary>
        /// Numbered 240. KEC_ConnectionSymbolWithoutDefinitionColorFound, at 258, is the reverse
        /// pairing of this code.
        /// </summary>
        KEC_DefinitionColorWithoutConnectionSymbolFound = 240,
        /// <summary>
        /// Numbered 241 and 242. These match CAC_NoCarriageDirInS0Row and CAC_S0RowContainsData.
        /// </summary>
        KEC_NoCarriageDirInS0Row = 241,
        /// <summary>
        /// Numbered 242.
        /// </summary>
        KEC_S0RowContainsData = 242,
        /// <summary>
        /// Numbered 245. Values 243 and 244 are not used here, while CACheckMessageKind uses them
        /// for its enclosing-row and inlay-row codes.
        /// </summary>
        KEC_InvalidDataInControlColumn = 245,
        /// <summary>
        /// From 246 onward, the numbers in this enum coincide with unrelated CAC members. For
        /// example, 246 is CAC_InvalidMixOfColorsInSearchRow, so a bare number only identifies a
        /// rule together with its enum type.
        /// </summary>
        KEC_InvalidNeedleRangeMarksFound = 246,
        /// <summary>
        /// Numbered 247.
        /// </summary>
        KEC_InvalidNeedleRangeMarkOrientation = 247,
        /// <summary>
        /// Numbered 248.
        /// </summary>
        KEC_MissingSymbolInDesignRowWithRangeMark = 248,
        /// <summary>
        /// The jacquard codes run from 249 to 251.
        /// </summary>
        KEC_JacquardOnlyOneColorPerRowValid = 249,
        /// <summary>
        /// Numbered 250. CACheckMessageKind uses 250 for CAC_InvalidNeedleActionCombination, while
        /// the KEC counterpart of that member is numbered 256.
        /// </summary>
        KEC_JacquardInvalidColor = 250,
        /// <summary>
        /// Numbered 251.
        /// </summary>
        KEC_JacquardEachColorOnlyOncaInVisualRow = 251,
        /// <summary>
        /// Numbered 252.
        /// </summary>
        KEC_DataOutsideOfKeTilesFound = 252,
        /// <summary>
        /// Numbered 253.
        /// </summary>
        KEC_OnlyOneRepetitionSymbolAllowed = 253,
        /// <summary>
        /// Numbered 254.
        /// </summary>
        KEC_MultipleUseOfColorInVisRow = 254,
        /// <summary>
        /// Numbered 255.
        /// </summary>
        KEC_VisRowWithoutKnittingRow = 255,
        /// <summary>
        /// Numbered 256.
        /// </summary>
        KEC_InvalidNeedleActionCombination = 256,
        /// <summary>
        /// Numbered 257.
        /// </summary>
        KEC_RegionWithWrongUseOfRowLayer = 257,
        /// <summary>
        /// Numbered 258. This is the reverse of KEC_DefinitionColorWithoutConnectionSymbolFound at
        /// 240.
        /// </summary>
        KEC_ConnectionSymbolWithoutDefinitionColorFound = 258,
        /// <summary>
        /// Numbered 259.
        /// </summary>
        KEC_InvalidWidthOfFillSegments = 259,
        /// <summary>
        /// Numbered 260. CACheckMessageKind uses 254 for CAC_InvalidDataEntries, which has the same
        /// name stem.
        /// </summary>
        KEC_InvalidDataEntries = 260,
        /// <summary>
        /// Numbered 261.
        /// </summary>
        KEC_UnknownRegion = 261,
        /// <summary>
        /// The column-layer members run from 262 to 264.
        /// </summary>
        KEC_NoColumnLayerDefined = 262,
        /// <summary>
        /// Numbered 263.
        /// </summary>
        KEC_InvalidColumnLayer = 263,
        /// <summary>
        /// Numbered 264.
        /// </summary>
        KEC_WrongColumnLayerInColumn = 264,
        /// <summary>
        /// The bind-off pair at 265 and 266 covers a missing color and mixed colors separately.
        /// </summary>
        KEC_BindOffSymbolsWithoutColor = 265,
        /// <summary>
        /// Numbered 266.
        /// </summary>
        KEC_BindOffSymbolsWithDifferentColors = 266,
        /// <summary>
        /// Numbered 267.
        /// </summary>
        KEC_InvalidSizeOfModule = 267,
        /// <summary>
        /// Numbered 268.
        /// </summary>
        KEC_DifferentRacking = 268,
        /// <summary>
        /// Numbered 269.
        /// </summary>
        KEC_ExecutingRowMissing = 269,
        /// <summary>
        /// Numbered 270.
        /// </summary>
        KEC_OutsideShapeSegmentAtStartEnd = 270,
        /// <summary>
        /// These two connection-point codes, at 271 and 272, sit apart from the 129–139
        /// connection-point block.
        /// </summary>
        KEC_ConnectionPointCarDirNotConformWithCpType = 271,
        /// <summary>
        /// Numbered 272.
        /// </summary>
        KEC_ConnectionPointConstantDirWrongUse = 272,
        /// <summary>
        /// The delayed cast-off members from 273 to 275 end the enum. A new member needs a number
        /// above 275, or one of the unused gaps.
        /// </summary>
        KEC_DelayedCastOffMissingFunctionColumn = 273,
        /// <summary>
        /// Numbered 274.
        /// </summary>
        KEC_DelayedCastOffMissingSymbol = 274,
        /// <summary>
        /// Numbered 275. This is currently the highest value in this enum.
        /// </summary>
        KEC_DelayedCastOffMissingValue = 275,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum VTBMessageKind
    {
        /// <summary>
        /// Each kind enum restarts its numbering at 100, so equal numbers in different enums are
        /// unrelated.
        /// </summary>
        VTB_SymbolNotDefinedOnInlayParts = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        VTB_ParameterMissing = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum SPTMessageKind
    {
        /// <summary>
        /// SPTMessageKind also starts at 100 and has no gaps up to 107.
        /// </summary>
        SPT_ParameterMissing = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        SPT_NoMatchingRow = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        SPT_RapportIndexInKeNotDefined = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        SPT_RapportWidthNotDefinedForChosenAddColors = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        SPT_LayerNameWrongCount = 104,
        /// <summary>
        /// The direction, rule and width members at 105 to 107 are separate values.
        /// </summary>
        SPT_WrongRapportDirectionSet = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        SPT_WrongRapportRuleSet = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        SPT_WrongRapportWidthSet = 107,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum SMTMessageKind
    {
        /// <summary>
        /// SMTMessageKind runs contiguously from 100 to 103.
        /// </summary>
        SMT_TransferInFormAreaFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        SMT_SequencesMissing = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        SMT_MachineValuesNotMatching = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        SMT_SequencesHaveNotSameCoverWidth = 103,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum OCTMessageKind
    {
        /// <summary>
        /// OCTMessageKind, from 100 to 103, has the same names in the same order as ERCMMessageKind
        /// from 100 to 103, so those values line up.
        /// </summary>
        OCT_NoJacquardTile = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        OCT_TooLessVisualRows = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        OCT_NoCompleteModule = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        OCT_JacquardSwapRow = 103,
        /// <summary>
        /// Numbered 104. ERCMMessageKind has a different member at this position.
        /// </summary>
        OCT_DefaultRapportColSelected = 104,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum OAMMessageKind
    {
        /// <summary>
        /// OAMMessageKind runs contiguously from 100 to 104.
        /// </summary>
        OAM_NoTechnicRow = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        OAM_NoActiveTechnicRow = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        OAM_NoJacquardTile = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        OAM_NoSearchColor = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        OAM_WrongOrder = 104,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum MCCMessageKind
    {
        /// <summary>
        /// Numbered 100.
        /// </summary>
        MCC_NoTechnicRow = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        MCC_WrongOrderOfDesignRows = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KRMMessageKind
    {
        /// <summary>
        /// This is the only member, and its value is 100.
        /// </summary>
        KRM_WrongSegmentAssigment = 100,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KCMMessageKind
    {
        /// <summary>
        /// This is the only member. It starts at 101, not 100, so the enum's default value of 0 and
        /// the value 100 are not named members.
        /// </summary>
        KCM_WrongSegmentOrder = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KSMMessageKind
    {
        /// <summary>
        /// This is the only member, and its value is 100.
        /// </summary>
        KSM_NewSearchColorFound = 100,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KJMMessageKind
    {
        /// <summary>
        /// KJMMessageKind inserts two tile codes at 101 and 102. Its later members are therefore
        /// numbered two higher than the same names in OCTMessageKind.
        /// </summary>
        KJM_NoJacquardTile = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        KJM_NoComplexJacquardTile = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        KJM_NoSpJacquardTile = 102,
        /// <summary>
        /// Numbered 103. The same name has the value 101 in OCTMessageKind.
        /// </summary>
        KJM_TooLessVisualRows = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        KJM_NoCompleteModule = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        KJM_JacquardSwapRow = 105,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KAHMessageKind
    {
        /// <summary>
        /// This is the only member, and its value is 100. KADoublingMessageKind uses 106 for a
        /// member with the same name stem.
        /// </summary>
        KAH_WrongJacquardTiles = 100,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KAFromSelectionMessageKind
    {
        /// <summary>
        /// KAFromSelectionMessageKind runs contiguously from 100 to 104.
        /// </summary>
        KAF_NoBorder = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        KAF_NoBorderStep = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        KAF_NoTileFound = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        KAF_MaColorWithCa = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        KAF_NotEnoughRows = 104,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KADoublingMessageKind
    {
        /// <summary>
        /// KADoublingMessageKind starts at 101, not 100. Its first five members share names and
        /// numbers with FairIsleDoublingMessageKind.
        /// </summary>
        KAD_WrongCoverWidth = 101,
        /// <summary>
        /// Numbered 102. This matches FID_WrongCoverDirection.
        /// </summary>
        KAD_WrongCoverDirection = 102,
        /// <summary>
        /// Numbered 103. This matches FID_WrongModuleAssigned.
        /// </summary>
        KAD_WrongModuleAssigned = 103,
        /// <summary>
        /// Numbered 104. This matches FID_WrongStepping.
        /// </summary>
        KAD_WrongStepping = 104,
        /// <summary>
        /// Numbered 105. This matches FID_NeedleBedMismatch, and the two enums diverge after this
        /// value.
        /// </summary>
        KAD_NeedleBedMismatch = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        KAD_WrongJacquardTiles = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        KAD_InvalidDrawingWidth = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        KAD_KeCheckFailed = 108,
        /// <summary>
        /// Numbered 109. The member name is used exactly as it is spelled, with the same spelling
        /// as FIX_ and COP_ members.
        /// </summary>
        KAD_IvalidKnittingElement = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        KAD_NoMatchingModuleLocal = 110,
        /// <summary>
        /// Numbered 111.
        /// </summary>
        KAD_JacquardRegionMissing = 111,
        /// <summary>
        /// Numbered 112.
        /// </summary>
        KAD_CannotApplyMixDoublingModule = 112,
        /// <summary>
        /// Numbered 113. This is a separate value from KAD_WrongCoverDirection at 102.
        /// </summary>
        KAD_InvalidCoverDirection = 113,
        /// <summary>
        /// Numbered 114. This is currently the highest value in this enum.
        /// </summary>
        KAD_InconsistentTilesReferencingTheSameSample = 114,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum KACheckMessageKind
    {
        /// <summary>
        /// The members of this enum use both the KAC_ and KAK_ prefixes. The numbering is still one
        /// contiguous sequence from 100 to 136, regardless of prefix.
        /// </summary>
        KAC_NoBorderFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        KAC_NoModulTileFound = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        KAC_NoSearchAreaDefined = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        KAC_NoSearchAreaInLastTile = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        KAC_NoBorderTileOrder = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        KAC_NoBorderTileInCorrectOrder = 105,
        /// <summary>
        /// Numbered 106. This is the first KAK_ member, and it is still part of the same sequence.
        /// </summary>
        KAK_TooLessRepetition = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        KAK_TooMuchRepetition = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        KAK_NotAllowedSearchColor = 108,
        /// <summary>
        /// Numbered 109. KAC_SomeBordersStepWrong, at 110, is a separate value.
        /// </summary>
        KAK_BorderStepWrong = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        KAC_SomeBordersStepWrong = 110,
        /// <summary>
        /// The column and color matching codes run from 111 to 118. The warning variants at 117 and
        /// 127 are kept apart from the error variants.
        /// </summary>
        KAC_ReferenceColClassMatching = 111,
        /// <summary>
        /// Numbered 112.
        /// </summary>
        KAC_RefCol3Matching = 112,
        /// <summary>
        /// Numbered 113. KAC_ColorMatchingWarning, at 117, is a separate value.
        /// </summary>
        KAC_ColorMatching = 113,
        /// <summary>
        /// Numbered 114.
        /// </summary>
        KAC_ColumnClassMatching = 114,
        /// <summary>
        /// Numbered 115. KAC_Column2MatchingError, at 118, is a separate value.
        /// </summary>
        KAC_Column2Matching = 115,
        /// <summary>
        /// Numbered 116.
        /// </summary>
        KAC_RefCol1Matching = 116,
        /// <summary>
        /// Numbered 117.
        /// </summary>
        KAC_ColorMatchingWarning = 117,
        /// <summary>
        /// Numbered 118.
        /// </summary>
        KAC_Column2MatchingError = 118,
        /// <summary>
        /// Numbered 119.
        /// </summary>
        KAC_JacquardWarpV12OrToHigh = 119,
        /// <summary>
        /// Numbered 120.
        /// </summary>
        KAC_WrongNumberOfJacquardTile = 120,
        /// <summary>
        /// Numbered 121.
        /// </summary>
        KAC_WrongOrderOfJacquardTile = 121,
        /// <summary>
        /// Numbered 122. KAC_StepTooBig, at 134, is the opposite bound.
        /// </summary>
        KAC_JacquardStepTooSmall = 122,
        /// <summary>
        /// Numbered 123. This is a KAK_ member.
        /// </summary>
        KAK_TooMuchBorder = 123,
        /// <summary>
        /// Numbered 124.
        /// </summary>
        KAK_AmountOfBorders = 124,
        /// <summary>
        /// Numbered 125.
        /// </summary>
        KAK_BorderWidthsWithoutBorder = 125,
        /// <summary>
        /// Numbered 126.
        /// </summary>
        KAC_ColorsNotMatchingWithOtherKnittingForms = 126,
        /// <summary>
        /// Numbered 127. This is a separate value from KAC_ColorMatchingWarning at 117.
        /// </summary>
        KAC_ColorsMatchingWarning = 127,
        /// <summary>
        /// Numbered 128.
        /// </summary>
        KAC_StepOfCast = 128,
        /// <summary>
        /// Numbered 129.
        /// </summary>
        KAC_WrongWarpValueInMcTile = 129,
        /// <summary>
        /// Numbered 130.
        /// </summary>
        KAC_ClassNotDefinied = 130,
        /// <summary>
        /// Numbered 131.
        /// </summary>
        KAC_FoundInlayInPatternPieceTileArea = 131,
        /// <summary>
        /// Numbered 132.
        /// </summary>
        KAC_FoundColorFromPatternPieceKeAreaOutsidePatternPieceTileArea = 132,
        /// <summary>
        /// Numbered 133.
        /// </summary>
        KAC_NotEnoughSpaceBetweenBindingOffAndMainKa = 133,
        /// <summary>
        /// Numbered 134.
        /// </summary>
        KAC_StepTooBig = 134,
        /// <summary>
        /// The delayed cast-off pair covers a tile that is not used (135) and a tile that is used
        /// (136). This is the end of the sequence.
        /// </summary>
        KAC_DelayedCastOffTileNotUsed = 135,
        /// <summary>
        /// Numbered 136.
        /// </summary>
        KAC_DelayedCastOffTileUsed = 136,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum CSMMessageKind
    {
        /// <summary>
        /// Numbered 100.
        /// </summary>
        CSM_SearchRowNotFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CSM_WrongOrderOfRepetition = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum CPMMessageKind
    {
        /// <summary>
        /// CPMMessageKind runs contiguously from 100 to 107.
        /// </summary>
        CPM_NoTechnicRow = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CPM_AttributeRowNotFound = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CPM_SearchRowNotFound = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CPM_NonTuckExistInAttribRow = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        CPM_TooLittleTechnicRows = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        CPM_SearchColorCountNotEqualKeTiles = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        CPM_YarnColorDoubleUsed = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        CPM_DifferentDrawingWidth = 107,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum FairIsleDoublingMessageKind
    {
        /// <summary>
        /// FairIsleDoublingMessageKind starts at 101. Its values from 101 to 105 coincide in name
        /// and number with KADoublingMessageKind.
        /// </summary>
        FID_WrongCoverWidth = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        FID_WrongCoverDirection = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        FID_WrongModuleAssigned = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        FID_WrongStepping = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        FID_NeedleBedMismatch = 105,
        /// <summary>
        /// Numbered 106. ProcessUnitBindingOffMessageKind has a member with the same name stem at
        /// 105.
        /// </summary>
        FID_KeVariantError1x1 = 106,
        /// <summary>
        /// Numbered 107. BIO_KeVariantErrorAllNeedles uses 106 for the same name stem.
        /// </summary>
        FID_KeVariantErrorAllNeedles = 107,
        /// <summary>
        /// Numbered 108. BIO_KeNotValid uses 109 for the same name stem.
        /// </summary>
        FID_KeNotValid = 108,
        /// <summary>
        /// Numbered 109.
        /// </summary>
        FID_DistanceMark = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        FID_NoModulTileFound = 110,
        /// <summary>
        /// Numbered 111. This is currently the highest value in this enum.
        /// </summary>
        FID_PlaitError = 111,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ERCMMessageKind
    {
        /// <summary>
        /// ERCMMessageKind matches OCTMessageKind from 100 to 103, then continues with its own
        /// members.
        /// </summary>
        ERCM_NoJacquardTile = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        ERCM_TooLessVisualRows = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        ERCM_NoCompleteModule = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        ERCM_JacquardSwapRow = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        ERCM_NoSearchColsSelected = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        ERCM_TooLessRepetition = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        ERCM_TooManyRepetition = 106,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ERCFMessageKind
    {
        /// <summary>
        /// This is the only member, and its value is 100.
        /// </summary>
        ERCF_RepeatColsNeeded = 100,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ERCCMessageKind
    {
        /// <summary>
        /// This is the only member, and its value is 100.
        /// </summary>
        ERCC_WrongFormat = 100,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum CopyRowGeneratorMessageKind
    {
        /// <summary>
        /// CopyRowGeneratorMessageKind starts at 101, so 100 is not a named member.
        /// </summary>
        CRG_InvalidFormat = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CRG_InvalidCopyValue = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CRG_InvalidLayerCopy = 103,
        /// <summary>
        /// The increased and decreased close-form messages are separate values, 104 and 105.
        /// </summary>
        CRG_IncreasedCloseFormMessage = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        CRG_DecreasedCloseFormMessage = 105,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum PatternMergerMessageKind
    {
        /// <summary>
        /// Error while downloading KE cycle datafile.
        /// </summary>
        PMM_TransmitErrorDRM = 101,

        /// <summary>
        /// Error while downloading KE start/stitch datafile.
        /// </summary>
        PMM_TransmitErrorKbt = 102,

        /// <summary>
        /// Error while downloading header data: Parameters.dsc.
        /// </summary>
        PMM_TransmitErrorDsc = 103,

        /// <summary>
        /// Error while downloading header data: Parameters.tls.
        /// </summary>
        PMM_TransmitErrorTls = 104,

        /// <summary>
        /// Error while downloading header data: Tables.dat.
        /// </summary>
        PMM_TransmitErrorYcT = 106,

        /// <summary>
        /// Error while downloading header data: Slide.dat.
        /// </summary>
        PMM_TransmitErrorSld = 107,

        /// <summary>
        /// Error while downloading header data: HexColor.dat.
        /// </summary>
        PMM_TransmitErrorHxC = 109,

        /// <summary>
        /// Error while downloading header data: MultiColorCommands.txt.
        /// </summary>
        PMM_TransmitErrorCmd = 110,

        /// <summary>
        /// Error while downloading header data: OT.dat.
        /// </summary>
        PMM_TransmitErrorOT = 112,

        /// <summary>
        /// Error while downloading header data: MC, Jacq., SP KA or spacer image or text file.
        /// </summary>
        PMM_TransmitErrorImg = 113,

        /// <summary>
        /// Error while downloading header data.
        /// </summary>
        PMM_TransmitError = 114,

        /// <summary>
        /// Error while downloading header data: PerYidTable.tab.
        /// </summary>
        PMM_TransmitErrorPyT = 115,

        /// <summary>
        /// Error while downloading header data: Legacy.c.
        /// </summary>
        PMM_TransmitErrorLgy = 116,

        /// <summary>
        /// Error while downloading header or layer data: splimage-Ka.
        /// </summary>
        PMM_TransmitErrorSplimageKa = 117,

        /// <summary>
        /// Error while downloading header data: ConstYCDir.dat.
        /// </summary>
        PMM_TransmitErrorCYD = 118,

        /// <summary>
        /// Error while downloading header data: TM.tm0.
        /// </summary>
        PMM_TransmitErrorTm0 = 119,

        /// <summary>
        /// Error while downloading header data: PC.bin.
        /// </summary>
        PMM_TransmitErrorPcBin = 120,

        /// <summary>
        /// Error while downloading header or layer data: subkey.dat and subkey_ctrl.dat
        /// </summary>
        PMM_TransmitErrorSubkey = 121,
    }

    /// <summary>
    /// 3.3.1 - Localizing message kind.
    /// </summary>
    public enum LocalizingMessageKind
    {
        /// <summary>
        /// 3.3.1 - 100 - No inlay tile found.
        /// </summary>
        LOC_101CUF_NoInlayTile = 100,

        /// <summary>
        /// 3.3.1 - 101 - No matching inlay tile found.
        /// </summary>
        LOC_102CUF_NoMatchingInlayTile = 101,

        /// <summary>
        /// 3.3.1 - 102 - No switch found.
        /// </summary>
        LOC_103LC_NoSwitchFound = 102,

        /// <summary>
        /// 3.3.1 - 103 - No muliple switches.
        /// </summary>
        LOC_104LC_NoMultipleSwitch = 103,

        /// <summary>
        /// 3.3.1 - 104 - No changing cycle type found.
        /// </summary>
        LOC_105LC_NoChangingCycleType = 104,

        /// <summary>
        /// 3.3.1 - 105 - Comb yarn carrier not used in inlay.
        /// </summary>
        LOC_106DC_CombThreadNotUsed = 105,

        /// <summary>
        /// 3.3.1 - 106 - Invalid arrangement of colors in row.
        /// </summary>
        LOC_107DC_InvalidArrangementOfColors = 106,

        /// <summary>
        /// 3.3.1 - 107 - No yarn carriers knitting left to right.
        /// </summary>
        LOC_108DC_NoYarnCarriersKnittingSys1LR = 107,

        /// <summary>
        /// 3.3.1 - 108 - No yarn carriers knitting right to left.
        /// </summary>
        LOC_109DC_NoYarnCarriersKnittingSys1RL = 108,

        /// <summary>
        /// 3.3.1 - 109 - Invalid color in transfer cycle column.
        /// </summary>
        LOC_110LC_RepeatColumnWrongColor = 109,

        /// <summary>
        /// 3.3.1 - 110 - Invalid color in search row.
        /// </summary>
        LOC_111LC_SearchColorWrongInRow = 110,

        /// <summary>
        /// 3.3.1 - 111 - Too many colors on needle.
        /// </summary>
        LOC_112LC_TooManyColorsInOneRow = 111,

        /// <summary>
        /// 3.3.1 - 112 - Missing symbol cycle column.
        /// </summary>
        LOC_113LC_MissingSymbolInRepeatColumn = 112,

        /// <summary>
        /// 3.3.1 - 113 - Missing color cycle column.
        /// </summary>
        LOC_114LC_MissingColorInRepeatColumn = 113,

        /// <summary>
        /// 3.3.1 - 114 - Color in cycle column with repetition symbol.
        /// </summary>
        LOC_115LC_ColorInRepeatColumnWithRepetitionSymbol = 114,

        /// <summary>
        /// 3.3.1 - 115 - To many yarn color switches per cycle.
        /// </summary>
        LOC_116LC_TooManyYarnColorSwitch = 115,

        /// <summary>
        /// 3.3.1 - 116 - Colors not matching with repeat symbols.
        /// </summary>
        LOC_117LC_NotAllRequestedColorsKnitInCycles = 116,

        /// <summary>
        /// 3.3.1 - 117 - Float is requested but system 1 is planned.
        /// </summary>
        LOC_118CN_CycleCarriersCannotKnitRequestedStitchLength = 117,

        /// <summary>
        /// 3.3.1 - 209 - Plating symbol on same needle and different color.
        /// </summary>
        LOC_210LC_PlatingSymbolOnSameNeedleAndDifferentColor = 118,

        /// <summary>
        /// This member has the value 119 and continues the run after 118. Unlike the members above
        /// it, the number in its name does not follow the pattern of being one above its value; in
        /// the LOC_101 to LOC_118 members, the name number is one above the value. It is the last
        /// member and has no trailing comma, so a member added after it must add one.
        /// </summary>
        LOC_DifferentNumberOfCRatio = 119
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitAdjustStitchLengthsMessageKind
    {
        /// <summary>
        /// Numbered 100.
        /// </summary>
        ASL_StitchLengthConflictBetweenControlDataAndNeedleData = 100,
        /// <summary>
        /// Numbered 101. CheckPreConditionsMessageKind.PRE_ContainsVariableStichlength has the same
        /// name stem but uses 213.
        /// </summary>
        ASL_ContainsVariableStichlength = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitBindingOffMessageKind
    {
        /// <summary>
        /// ProcessUnitBindingOffMessageKind runs contiguously from 100 to 112.
        /// </summary>
        BIO_KeNotInDb = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        BIO_RangeToSmall = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        BIO_NoKeForDirection = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        BIO_DirectionRangeBorder = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        BIO_NotAtShapeStep = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        BIO_KeVariantError1x1 = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        BIO_KeVariantErrorAllNeedles = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        BIO_RangeNotSuitable = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        BIO_RangeNoSuitableYC = 108,
        /// <summary>
        /// Numbered 109.
        /// </summary>
        BIO_KeNotValid = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        BIO_PlatingColorIsWeft = 110,
        /// <summary>
        /// Numbered 111.
        /// </summary>
        BIO_InvalidKnittingElement = 111,
        /// <summary>
        /// Numbered 112.
        /// </summary>
        BIO_MissingKnittingActions = 112,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitBorderFixationMessageKind
    {
        /// <summary>
        /// ProcessUnitBorderFixationMessageKind runs contiguously from 100 to 106.
        /// </summary>
        FIX_NoTileFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        FIX_NoMatchingRows = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        FIX_LocalizingError = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        FIX_IvalidKnittingElement = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        FIX_WrongFabricType = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        FIX_KnittingElementNotFound = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        FIX_RegionNotFound = 106,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitBurnInShapeMessageKind
    {
        /// <summary>
        /// The members of this enum carry the CUT_ prefix. Its values run from 100 to 104.
        /// </summary>
        CUT_MtsDistanceToMiddleTooSmall = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CUT_MtsNotEnoughNeedles = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CUT_MtsPiecesSupportedExceed = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CUT_MtsOverlapsDetected = 103,
        /// <summary>
        /// Numbered 104. This is a separate value from CUT_MtsOverlapsDetected at 103.
        /// </summary>
        CUT_InvalidOverlapsDetected = 104,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitCarriageDirectionMessageKind
    {
        /// <summary>
        /// ProcessUnitCarriageDirectionMessageKind runs contiguously from 100 to 108.
        /// </summary>
        CAD_WrongDirectionInPattern = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CAD_WrongDirectionInKe = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CAD_YarnCarrierNotDefined = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CAD_YarnCarrierTechnicNotDefined = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        CAD_WrongCallOfPU = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        CAD_YarnCarrierNotFoundInternal = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        CAD_YarnCarrierNotEvaluated = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        CAD_KnittingRowWithoutYarnCarrierColor = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        CAD_NoMatchingYarnCarrierFound = 108,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
    {
        /// <summary>
        /// CTA_OK is itself a member, with the value 100. Code that treats any member of this enum
        /// as a problem also catches this value. The default value 0 is not a named member.
        /// </summary>
        CTA_OK = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CTA_MagazinColorFound = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CTA_YarnColorFound = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CTA_TechnicalColorHasNoYarnCarrier = 103,
        /// <summary>
        /// The plating and multisystem codes come in pairs with consecutive values: 104/105,
        /// 106/107, 117/118 and 119/120.
        /// </summary>
        CTA_PlatingColorContainsYarnColor = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        CTA_MultisystemColorContainsYarnColor = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        CTA_PlatingColorContainsMagazinColor = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        CTA_MultisystemColorContainsMagazinColor = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        CTA_KnitInOverNonKnittingArea = 108,
        /// <summary>
        /// Numbered 109.
        /// </summary>
        CTA_KnitOutOverNonKnittingArea = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        CTA_TechnicalColorIsAssgnedToTooManyColors = 110,
        /// <summary>
        /// Numbered 111.
        /// </summary>
        CTA_TechnicalColorIsAssgnedToYarnColor = 111,
        /// <summary>
        /// Numbered 112.
        /// </summary>
        CTA_TechnicalColorIsAssgnedToMagazinColor = 112,
        /// <summary>
        /// The collision codes at 113 to 115 keep the general case separate from the knit-in and
        /// knit-out cases.
        /// </summary>
        CTA_CollisionBetweenYarnCarriers = 113,
        /// <summary>
        /// Numbered 114.
        /// </summary>
        CTA_CollisionBetweenYarnCarriersDuringKnitIn = 114,
        /// <summary>
        /// Numbered 115.
        /// </summary>
        CTA_CollisionBetweenYarnCarriersDuringKnitOut = 115,
        /// <summary>
        /// Numbered 116.
        /// </summary>
        CTA_MovingOverOutsideFormArea = 116,
        /// <summary>
        /// Numbered 117.
        /// </summary>
        CTA_PlatingColorIsEmpty = 117,
        /// <summary>
        /// Numbered 118.
        /// </summary>
        CTA_MultisystemColorIsEmpty = 118,
        /// <summary>
        /// Numbered 119.
        /// </summary>
        CTA_PlatingColorIsContainsYCColorWithMissingTableEntry = 119,
        /// <summary>
        /// Numbered 120.
        /// </summary>
        CTA_MultisystemColorIsContainsYCColorWithMissingTableEntry = 120,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitClampMessageKind
    {
        /// <summary>
        /// ProcessUnitClampMessageKind runs contiguously from 100 to 111.
        /// </summary>
        CLP_StartModuleNotFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CLP_YarnCarrierNotKnittedInBeforeStart = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CLP_YcNotOnHomePosition = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CLP_UnusedYarnCarrierNotKnittedInBeforeStart = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        CLP_ClampingSkipped = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        CLP_ClampConflict = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        CLP_ClampOpenConflict = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        CLP_SenBorderConflict = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        CLP_DifferentClampDelay = 108,
        /// <summary>
        /// Numbered 109. CLP_YcKnitsSoon, at 110, is a separate value.
        /// </summary>
        CLP_YcKnitsAlready = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        CLP_YcKnitsSoon = 110,
        /// <summary>
        /// Numbered 111.
        /// </summary>
        CLP_ToBorderPosInsteadClamping = 111,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitCollisionCheckMessageKind
    {
        /// <summary>
        /// This is the only member, and its value is 100.
        /// </summary>
        COC_Collision = 100,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitCollisionPreventionMessageKind
    {
        /// <summary>
        /// ProcessUnitCollisionPreventionMessageKind starts at 101, so 100 is not a named member.
        /// </summary>
        COP_NotSolvableCollision = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        COP_InfiniteLoopDetected = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        COP_CollisionCausedByCorrection = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        COP_YarnCarrierInsidePresserFootDownRange = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        COP_CannotSwingBackInsidePresserFootDownRange = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        COP_CollisionCausedByYD = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        COP_SplitNotAllowed = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        COP_ESCIReplaced = 108,
        /// <summary>
        /// Numbered 109.
        /// </summary>
        COP_OverlappingPresserFootRanges = 109,
        /// <summary>
        /// Numbered 110. This is a separate value from COP_NotSolvableCollision at 101.
        /// </summary>
        COP_NotSolvableCollisionByYD = 110,
        /// <summary>
        /// Numbered 111.
        /// </summary>
        COP_NoSolutionFound = 111,
        /// <summary>
        /// Numbered 112.
        /// </summary>
        COP_IvalidKnittingElement = 112,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitCombThreadMessageKind
    {
        /// <summary>
        /// ProcessUnitCombThreadMessageKind runs contiguously from 100 to 108.
        /// </summary>
        CTH_KeNotInDb = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        CTH_NoYcNearCombThread = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        CTH_NeedleBedCenter = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        CTH_NoGauge = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        CTH_KeCheckFailed = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        CTH_KeRegionNotFound = 105,
        /// <summary>
        /// Numbered 106.
        /// </summary>
        CTH_KeWrongFabricType = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        CTH_KeLocalizeFailed = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        CTH_PositionToCombHookNotPossible = 108,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitEvaluateKeDataMessageKind
    {
        /// <summary>
        /// Numbered 100.
        /// </summary>
        KED_CollectionClampError = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        KED_NotSupportedControlData = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        KED_ConflictFoundInControlColumn = 102,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitEvaluateYcTypeMessageKind
    {
        /// <summary>
        /// ProcessUnitEvaluateYcTypeMessageKind runs from 100 to 103.
        /// </summary>
        YCT_WrongPredefinedYCType = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        YCT_YarnCarrierNotFoundInTable = 101,
        /// <summary>
        /// Numbered 102. This is a separate value from YCT_WrongPredefinedYCType at 100.
        /// </summary>
        YCT_WrongPredefinedYCTypeBySwivel = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        YCT_WrongUseOfYarnCarriersInPlatingYarn = 103,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitExpandCaMessageKind
    {
        /// <summary>
        /// ProcessUnitExpandCaMessageKind runs contiguously from 100 to 124.
        /// ProcessUnitExpandNeedleActionsMessageKind also uses 100 for a member with the same name
        /// stem.
        /// </summary>
        ECA_UpdateAreaNotFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        ECA_ShapeCntPatternDiffCa = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        ECA_ShapeCntNotCorrect = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        ECA_WrongLayerInCa = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        ECA_KawNotSupported = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        ECA_JacEntryNotFound = 105,
        /// <summary>
        /// The bind-off width members at 106 to 109 and 111 are kept apart by one rapport-column
        /// code at 110.
        /// </summary>
        ECA_BindOffDifferentWidthInPattern = 106,
        /// <summary>
        /// Numbered 107.
        /// </summary>
        ECA_BindOffWidthInPatternMinSimpleRepColumns = 107,
        /// <summary>
        /// Numbered 108.
        /// </summary>
        ECA_BindOffWidthInPatternMinStartRepeatRange = 108,
        /// <summary>
        /// Numbered 109.
        /// </summary>
        ECA_BindOffWidthInPatternDependsOnXOffset = 109,
        /// <summary>
        /// Numbered 110.
        /// </summary>
        ECA_CaErrorRapportColumn = 110,
        /// <summary>
        /// Numbered 111.
        /// </summary>
        ECA_BindOffWidthNoRepeatColumns = 111,
        /// <summary>
        /// Numbered 112.
        /// </summary>
        ECA_CaNotFound = 112,
        /// <summary>
        /// Numbered 113.
        /// </summary>
        ECA_CaCheckFailed = 113,
        /// <summary>
        /// Numbered 114.
        /// </summary>
        ECA_CaRegionNotFound = 114,
        /// <summary>
        /// Numbered 115.
        /// </summary>
        ECA_JacWithConflictingML = 115,
        /// <summary>
        /// Numbered 116.
        /// </summary>
        ECA_CaWithWarnings = 116,
        /// <summary>
        /// Numbered 117.
        /// </summary>
        ECA_CaNotSupportedNeedleData = 117,
        /// <summary>
        /// Numbered 118.
        /// </summary>
        ECA_CaNotSupportedControlColumnData = 118,
        /// <summary>
        /// Numbered 119.
        /// </summary>
        ECA_CaWithWarpFunctionFound = 119,
        /// <summary>
        /// Numbered 120.
        /// </summary>
        ECA_MTSShapeCntCaCannotBeApplied = 120,
        /// <summary>
        /// Numbered 121.
        /// </summary>
        ECA_MTSYcTechnicAndMagazinColorsNotAllowed = 121,
        /// <summary>
        /// Numbered 122.
        /// </summary>
        ECA_CaNoColorsFoundInPattern = 122,
        /// <summary>
        /// Numbered 123.
        /// </summary>
        ECA_CaWrongFabricType = 123,
        /// <summary>
        /// Numbered 124. This is currently the highest value in this enum.
        /// </summary>
        ECA_ProtectedMLFound = 124,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitExpandJacquardMessageKind
    {
        /// <summary>
        /// ProcessUnitExpandJacquardMessageKind runs contiguously from 100 to 105.
        /// </summary>
        EJA_ColorOfJacquardCouldNotBeSummarizedInOneRow = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        EJA_InvalidJacquardModule = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        EJA_PartialJacquardWithSystemSequence = 102,
        /// <summary>
        /// Numbered 103.
        /// </summary>
        EJA_SystemSequenceInCaArea = 103,
        /// <summary>
        /// Numbered 104.
        /// </summary>
        EJA_SystemSequenceAndSecondColorSequence = 104,
        /// <summary>
        /// Numbered 105.
        /// </summary>
        EJA_SystemSequenceAndNotYarnColor = 105,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitExpandKaMessageKind
    {
        /// <summary>
        /// Numbered 100.
        /// </summary>
        EKA_InvalidKnittingElement = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        EKA_JacquardSymbolNoCa = 101,
        /// <summary>
        /// Numbered 102.
        /// </summary>
        EKA_JacquardSymbol = 102,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitExpandNeedleActionsMessageKind
    {
        /// <summary>
        /// Numbered 100. This is the same number and name stem as ECA_UpdateAreaNotFound, but in a
        /// different enum.
        /// </summary>
        ENA_UpdateAreaNotFound = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        ENA_NeedleCountNotCorrect = 101,
    }

    /// <summary>
    /// Message kind.
    /// </summary>
    public enum ProcessUnitInitParameterTablesMessageKind
    {
        /// <summary>
        /// Numbered 100.
        /// </summary>
        IPT_NoFreeIndex = 100,
        /// <summary>
        /// Numbered 101.
        /// </summary>
        IPT_TooManyYcAtSamePosition = 101,
    }
}
