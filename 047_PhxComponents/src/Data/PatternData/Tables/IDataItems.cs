/*
 * Declares the contracts for yarn carrier and yarn carrier track value rows, and many enums that
 * name table item properties, collection change kinds and knitting settings. The four interfaces
 * share one shape: a nullable Changed event, a CopyTo that takes another instance of the same
 * interface, getter-only identity members, and nullable values where null is a state separate from
 * zero. Most enums take implicit values counted from 0 in declaration order. Members that share a
 * name in two enums often have different numbers, so converting between such enums must go by name
 * and not by a numeric cast.
 */
using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// A yarn carrier data entry that is always tied to a table item through TableItemYc; it carries
/// usage flags, a fixed color state and an optional yarn type.
/// </summary>
public interface IYcData : IDataContractRef
{
    /// <summary>
    /// The event is declared nullable, so while nothing is subscribed the backing delegate of a
    /// field-like implementation is null and must be checked before it is raised.
    /// </summary>
    public event EventHandler<EventArgs<YcProperties>>? Changed;
    /// <summary>
    /// NotNull comes from JetBrains.Annotations and is only a static-analysis contract; an
    /// implementation must return an instance, but nothing checks this at run time.
    /// </summary>
    [NotNull]
    ITableItemRefYc TableItemYc { get; }
    /// <summary>
    /// The NotNull on the parameter adds no run-time check, so a null passed here still reaches the
    /// implementation.
    /// </summary>
    void CopyTo([NotNull]IYcData target);
    void Reset();

    /// <summary>
    /// The explicit public matches the default accessibility of interface members, so these members
    /// are no more visible than CopyTo or Reset.
    /// </summary>
    public bool IsFromSintralFunction { get; set; }
    public bool IsUsedByDesignColor { get; set; }
    /// <summary>
    /// Unlike the two flags above it, IsUsed has only a getter, so code that sees this interface
    /// can read it but never set it.
    /// </summary>
    public bool IsUsed { get; }
    public FixedType YcColorStateFixed { get; set; }
    /// <summary>
    /// A null YarnType means that no character is set, which is distinct from every char value.
    /// </summary>
    public char? YarnType { get; set; }
}

/// <summary>
/// Correction and speed values for one yarn carrier. YarnCarrierNumber and Name are getter-only, so
/// neither can be changed through this interface.
/// </summary>
public interface IYciYarnCarrierValue : IDataContractRef
{
    public event EventHandler<EventArgs<YciYarnCarrierValueProperties>>? Changed;
    void CopyTo([NotNull]IYciYarnCarrierValue target);
    /// <summary>
    /// A byte limits carrier numbers to 0 through 255.
    /// </summary>
    byte YarnCarrierNumber { get; }
    string Name { get; }
    /// <summary>
    /// The four correction values are short?, covering -32768 to 32767, and each can be unset on
    /// its own.
    /// </summary>
    short? CorrectionValueLeft { get; set; }
    short? CorrectionValueRight { get; set; }
    short? IntarsiaCorrectionValueLeft { get; set; }
    short? IntarsiaCorrectionValueRight { get; set; }
    /// <summary>
    /// Speeds are ushort?, so they can never be negative; the largest value is 65535.
    /// </summary>
    ushort? CarriageSpeed { get; set; }
    ushort? CarriageSpeedAutarkic { get; set; }
    /// <summary>
    /// A byte? reduction ranges from 0 to 255, or is null when unset.
    /// </summary>
    byte? CarriageSpeedReduction { get; set; }
    short? EngagingWidth { get; set; }
    /// <summary>
    /// HeightOffset and the raised and lowered corrections are sbyte?, limited to -128 through 127,
    /// which is narrower than the short corrections above.
    /// </summary>
    sbyte? HeightOffset { get; set; }
    /// <summary>
    /// A bool? has three states: true, false and unset.
    /// </summary>
    bool? IsAutomaticAdjust { get; set; }
    sbyte? CorrectionValueRaised { get; set; }
    sbyte? CorrectionValueLowered { get; set; }
}

/// <summary>
/// A second per-carrier value set with the same getter-only identity pair. Its speed member is
/// AutarcicSpeed rather than CarriageSpeedAutarkic as in IYciYarnCarrierValue, so mapping the two
/// interfaces by member name will not pair these two members.
/// </summary>
public interface IYcliYarnCarrierValue : IDataContractRef
{
    public event EventHandler<EventArgs<YcliYarnCarrierValueProperties>>? Changed;
    void CopyTo([NotNull]IYcliYarnCarrierValue target);
    byte YarnCarrierNumber { get; }
    string Name { get; }
    /// <summary>
    /// The horizontal correction is a left and right pair. The vertical and swing corrections each
    /// have a base value plus laying-start and laying-end variants, and all of them are nullable
    /// independently.
    /// </summary>
    short? CorrectionValueHorizontalLeft { get; set; }
    short? CorrectionValueHorizontalRight { get; set; }
    short? CorrectionValueVertical { get; set; }
    short? CorrectionValueVerticalLayingStart { get; set; }
    short? CorrectionValueVerticalLayingEnd { get; set; }
    short? CorrectionSwing { get; set; }
    short? CorrectionSwingLayingStart { get; set; }
    short? CorrectionSwingLayingEnd { get; set; }
    ushort? AutarcicSpeed { get; set; }
}

/// <summary>
/// Left and right positions for one track, numbered by a getter-only byte from 0 to 255.
/// </summary>
public interface IYdiTrackValue : IDataContractRef
{
    public event EventHandler<EventArgs<YdiTrackValueProperties>>? Changed;
    void CopyTo([NotNull]IYdiTrackValue target);
    byte Track { get; }
    /// <summary>
    /// Positions are ushort?, so they are never negative; nothing in this interface keeps
    /// PositionLeft at or below PositionRight.
    /// </summary>
    ushort? PositionLeft { get; set; }
    ushort? PositionRight { get; set; }
}



/// <summary>
/// With no explicit values, LeftBindingType is 0 and RightBindingKnittingElement is 5. Inserting or
/// reordering members shifts every later value.
/// </summary>
public enum IntarsiaBindingParameterRefProperties
{
    LeftBindingType,
    RightBindingType,
    LeftBindingDirection,
    RightBindingDirection,
    LeftBindingKnittingElement,
    RightBindingKnittingElement
}

/// <summary>
/// Added is 0 and Removed is 1, the same as in the other two-member change type enums in this file.
/// </summary>
public enum JacquardColorItemsCollectionChangeType
{
    Added,
    Removed
}

public enum JacquardColorItemRefProperties
{
    ColorKey,
    IsColorAddedByUser,
    StitchLengthFrontKey,
    StitchLengthRearKey,
    SortIndexSequence1,
    SortIndexSequence2
}

/// <summary>
/// KnitIn and KnitOut share many member names, but not their positions: RepetitionWidth is 2 here
/// and 3 in KnitOutParameterRefProperties.
/// </summary>
public enum KnitInParameterRefProperties
{
    FirstKnittingDirection,
    KnittingElement,
    RepetitionWidth,
    MoveRowOffset,
    VisualRowOffset,
    TechnicRowOffset,
    RowPlacement,
    BindingOrKnotAtColorFieldBeginKnittingElement,
    BindingOrKnotAtColorFieldBeginType,
    KnotColumnOffset,
    CountMinColumns
}

/// <summary>
/// StopAtShapeEdge is 0, so it is the default value of this enum.
/// </summary>
[M1PlusImport]
public enum KnitInSetting
{
    StopAtShapeEdge,
    StopAtSenEdge
}

/// <summary>
/// Automatic is 0, so default(KnitOutDirection) is Automatic; NoAction is 4.
/// </summary>
[M1PlusImport]
public enum KnitOutDirection
{
    Automatic,
    ToLeft,
    ToRight,
    ToPosition,
    NoAction
}

/// <summary>
/// Direction is 0 and Position is 1. This enum ends with CountRowsNotUsed at 11, while
/// KnitInParameterRefProperties ends with CountMinColumns at 10.
/// </summary>
public enum KnitOutParameterRefProperties
{
    Direction,
    Position,
    KnittingElement,
    RepetitionWidth,
    MoveRowOffset,
    VisualRowOffset,
    TechnicRowOffset,
    RowPlacement,
    BindingOrKnotAtColorFieldEndKnittingElement,
    BindingOrKnotAtColorFieldEndType,
    KnotColumnOffset,
    CountRowsNotUsed
}

/// <summary>
/// A mutable struct with public fields. Assigning it copies all three fields, so changing a copy,
/// such as an element read through a list indexer, leaves the original unchanged. The struct does
/// not keep Height and HeightInStitches in step with each other.
/// </summary>
public struct KnittingHeight
{
    public Key16 Key;
    public double Height;
    public int HeightInStitches;
}

/// <summary>
/// Undefined is 0, so an unset KnittingDirection field reads as Undefined and not as a direction.
/// </summary>
public enum KnittingDirection
{
    Undefined,
    ToLeft,
    ToRight
}

public enum KnittingRangePlacementCollectionChangeType
{
    Added,
    Removed
}

/// <summary>
/// There are twelve members, from Id at 0 to IsHeightNegativeError at 11.
/// </summary>
public enum KnittingRangePlacementDataProperties
{
    Id,
    ShapeMarkKey,
    KnittingRangeTableItemKey,
    IsInside,
    IsRoundedOnTours,
    OffsetToReferencePoint,
    OffsetStitchesToReferencePoint,
    CalculatedOffsetInCm,
    ZIndex,
    Height,
    SubKnittingRangeTypeHeightsNew,
    IsHeightNegativeError
}

/// <summary>
/// SteppingsInCm is 1 and SteppingsInStitches is 2. This is the reverse of
/// RasterizeInformationProperties, where SteppingsInStitches is 0 and SteppingsInCm is 1.
/// </summary>
public enum KnittingRangePlacementRasterDataProperties
{
    KnittingRangeTableItemKeys,
    SteppingsInCm,
    SteppingsInStitches,
    YPositionInCm,
    YPositionInStitches
}

/// <summary>
/// Automatic is 0 and is the default; ExtraRow is 4.
/// </summary>
[M1PlusImport]
public enum KnittingRowPlacement
{
    Automatic,
    TechnicalRow,
    PatternRow,
    SameRow,
    ExtraRow
}

/// <summary>
/// ToNothing is 0, so a default LinkingKind means no link.
/// </summary>
public enum LinkingKind
{
    ToNothing,
    ToFabricPiece,
    ToShapeLine,
    ToGradingPointType
}

public enum MarkContentKind
{
    KnittingElement,
    PatternElement,

    /// <summary>
    /// A mark just placed by the new shape mark point tool or command of the shape views; no
    /// knitting or pattern element has been chosen for it yet.
    /// </summary>
    New
}

public enum MultiGaugeYarnKind
{
    Automatic,
    MultiGaugeThick
}

/// <summary>
/// Index is 3 here, because ShapeNarrowingLook sits before it, but 2 in
/// MultiStepWideningItemRefProperties.
/// </summary>
public enum MultiStepNarrowingItemRefProperties
{
    Distance,
    ShapeNarrowingLook,
    ShapeOverlapWidthNarrowing,
    Index,
    SteppingRowIndex,
    Side
}

/// <summary>
/// TakeOverCalculation is 2 both here and in MultiStepWideningItemsChangeType, so these two enums
/// line up member for member.
/// </summary>
public enum MultiStepNarrowingItemsChangeType
{
    Added,
    Removed,
    TakeOverCalculation
}

/// <summary>
/// FillingUnionKeyOrId is 0 and IsAutomatic is 12 here, while in MultiStepWideningRefProperties
/// IsAutomatic is 1.
/// </summary>
public enum MultiStepNarrowingRefProperties
{
    FillingUnionKeyOrId,
    ShapeNarrowingLook,
    ShapeOverlapWidthNarrowing,
    JagType,
    JagDistanceToCenter,
    JagNeedlesWithoutSlope,
    PleatWidth,
    PleatCount,
    DartCount,
    StepAutoMoveMode,
    IsHitTargetPointExactly,
    IsJagNarrowingsAtTheOutside,
    IsAutomatic
}

public enum MultiStepWideningItemRefProperties
{
    Distance,
    ShapeOverlapWidthWidening,
    Index,
    SteppingRowIndex,
    Side
}

public enum MultiStepWideningItemsChangeType
{
    Added,
    Removed,
    TakeOverCalculation
}

public enum MultiStepWideningRefProperties
{
    FillingUnionKeyOrId,
    IsAutomatic
}

public enum MultiSystem
{
    Even,
    Optimized
}

/// <summary>
/// FillingUnionKeyOrId is 3 here but 0 in the multi-step enums above.
/// </summary>
public enum NarrowingRefProperties
{
    ShapeNarrowingLook,
    Width,
    Increase,
    FillingUnionKeyOrId
}

/// <summary>
/// Variable is 0 and is therefore the default mode.
/// </summary>
public enum PowerTensionSettingsMode
{
    Variable,
    Fixed,
    SwingStroke
}

public enum ProtectionRowsRefProperties
{
    WithCombKnittingElementOrNeedleAction,
    WithoutCombKnittingElementOrNeedleAction
}

public enum RasterizeInformationProperties
{
    SteppingsInStitches,
    SteppingsInCm,
    ShapeLineKeys,
    EndPosInStitches
}

/// <summary>
/// The static class only hosts the nested enum, so the enum is referred to as
/// RowRangeMarks.RowRangeMarksRanges.
/// </summary>
public static class RowRangeMarks
{
    public enum RowRangeMarksRanges
    {
        /// <summary>
        /// Undefined is 0 and lies outside every block below, so a default value falls in no range.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// The fixed range runs from 30100 to 39999, which is 9900 values; the three blocks below
        /// use only the first 300 of them.
        /// </summary>
        FirstDalranixFixed = 30100,
        LastDalranixFixed = 39999,

        /// <summary>
        /// The knitting-in-before-start block shares its first value with FirstDalranixFixed and
        /// covers 100 values, 30100 to 30199.
        /// </summary>
        FirstKnittingInBeforeStart = FirstDalranixFixed,
        LastKnittingInBeforeStart = FirstDalranixFixed + 99,
        
        /// <summary>
        /// BindingOff runs from 30100 + 100 = 30200 to 30100 + 199 = 30299. Both bounds are
        /// inclusive, so a value v is in the block when FirstBindingOff &lt;= v and v &lt;=
        /// LastBindingOff.
        /// </summary>
        FirstBindingOff = FirstDalranixFixed + 100,
        LastBindingOff = FirstDalranixFixed + 199,
        
        /// <summary>
        /// KwStart runs from 30300 to 30399, still below LastDalranixFixed at 39999.
        /// </summary>
        FirstKwStart = FirstDalranixFixed + 200,
        LastKwStart = FirstDalranixFixed + 299,
    }
}

/// <summary>
/// None is 0 and is the default; the six error states are numbered 1 to 6.
/// </summary>
public enum ShapeLineErrorState
{
    None,
    LineCrossing,
    StartDataInconsitent,
    StitchDensitiyTransitionNotSupportedForLineFunction,
    EndLineDeviation,
    InconsistentLineFunction,
    LineInsideStart
}

/// <summary>
/// There is no Flags attribute and AtStart is 0, so AtStartAndEnd (2) is its own member and cannot
/// be built by combining AtStart and AtEnd bitwise.
/// </summary>
[M1PlusImport]
public enum SintralInstructionPosition
{
    AtStart,
    AtEnd,
    AtStartAndEnd,
    Header,
}

/// <summary>
/// Here the order is Added, Changed, Removed, so Changed is 1 and Removed is 2. In TableChangeType
/// these values are swapped, so a numeric cast between the two enums gives the wrong member.
/// </summary>
public enum SintralUsedTableKeysDataChangeType
{
    Added,
    Changed,
    Removed
}

public enum SizeSpecificControlDimensioningChangeType
{
    Added,
    Removed
}

public enum SizeSpecificControlDimensioningDataProperties
{
    ShapeSizeId,
    LengthInStitches,
    LengthInCm
}

public enum SizeSpecificDimensioningDataChangeType
{
    Added,
    Removed
}

/// <summary>
/// CorrectionInCm is 1 and CorrectionInStitches is 2, following ShapeSizeId at 0.
/// </summary>
public enum SizeSpecificDimensioningDataProperties
{
    ShapeSizeId,
    CorrectionInCm,
    CorrectionInStitches
}

public enum SizeSpecificMeasurementOrFormulaDataChangeType
{
    Added,
    Removed
}

public enum SizeSpecificMeasurementOrFormulaDataProperties
{
    ShapeSizeId,
    LengthInCm
}

public enum SteppingPresetRefProperties
{
    StepWidthNarrowing,
    StepHeightNarrowing,
    StepWidthWidening,
    StepHeightWidening
}

public enum StitchLengthGaugeNpMmValueProperties
{
    MmValue,
    NpValue
}

/// <summary>
/// LeftAndRight (1) is a separate member from Left (3) and Right (4). There is no Flags attribute,
/// so these members cannot be combined.
/// </summary>
[M1PlusImport]
public enum SwingYc
{
    Automatic,
    LeftAndRight,
    Not,
    Left,
    Right
}

/// <summary>
/// KeyChanged is 3 and comes after Changed at 2.
/// </summary>
public enum TableChangeType
{
    Added,
    Removed,
    Changed,
    KeyChanged
}

/// <summary>
/// None is 0; the thirteen members run up to PlaceHolderColor at 12.
/// </summary>
public enum TableColorTypes
{
    None,
    YarnColor,
    YarnCarrierColor,
    MagazinColor,
    PlatingYcColor,
    TechnicColor,
    PlatingColor,
    MultiSystemColor,
    MultiSystemYcColor,
    SpecialColor,
    JacquardColor,
    DefinitionColor,
    PlaceHolderColor
}

public enum TableItemCarriageSpeedType
{
    Undefined = 0, // the zero value that names no type (the setup importer reads it as "not set")
    Direct = 1,
    Index = 2,
    MSEC0 = 3,
    MSEC1 = 4,
    /// <summary>
    /// DirectValue is another name for the value 1. A switch cannot have case labels for both
    /// Direct and DirectValue, and ToString on the value 1 may return either name.
    /// </summary>
    DirectValue = Direct,
}

/// <summary>
/// No member has the value 0, so default(TableItemColumnCycleType) names no member and
/// Enum.IsDefined returns false for it.
/// </summary>
public enum TableItemColumnCycleType
{
    Direct = 1,
    CycleSwitch = 2,
    Counter = 3,
    DirectValue = Direct,
}

/// <summary>
/// This enum has the same members and values as TableItemColumnCycleType.
/// </summary>
public enum TableItemCycleType
{
    Direct = 1,
    CycleSwitch = 2,
    Counter = 3,
    DirectValue = Direct,
}

public enum TableItemPresserFootCorrectionType
{
    Direct = 1,
    Index = 2,
    DirectValue = Direct,
}

/// <summary>
/// Unlike the other table item type enums, this one has no DirectValue alias; like them, it has no
/// zero member.
/// </summary>
public enum TableItemRackingCorrectionType
{
    Direct = 1,
    Index = 2,
}

/// <summary>
/// Both members have an alias here: DirectValue is 1 and IndexValue is 2.
/// </summary>
public enum TableItemReclaimingType
{
    Direct = 1,
    Index = 2,
    DirectValue = Direct,
    IndexValue = Index,
}

public enum TableItemRefBackgroundImageProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ImageKey,
    Position,
    ScaleX,
    ScaleY,
    RotationAngle,
    Opacity,
    SingleShapeKey,
    MidBottomOffsetToSingleShapeOriginPoint,
    StitchDensityKey
}

/// <summary>
/// This enum has no access modifier, so it is internal to its assembly. Its values Key 0,
/// IsMarkedAsError 1 and IsFromTemplate 2 match the first three members of many public enums in
/// this file.
/// </summary>
enum TableItemRefBaseProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate
}

public enum TableItemRefCarriageSpeedProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    IsFavorite,
    IsFirmware,
    IsOverwritable,
    IsInSetup,
    IsUsedInSintralFunction,
    SortIndex,
    MatchingName,
    ItemType,
    MsecIndex
}

/// <summary>
/// Description is 1 here, which is the value IsMarkedAsError has in TableItemRefBaseProperties.
/// </summary>
public enum TableItemRefColorCombinationProperties
{
    Key,
    Description,
    Rating
}

/// <summary>
/// Changed is 0, Added is 1 and Removed is 2. This differs from TableChangeType, where Added is 0.
/// </summary>
public enum TableItemRefColorCombinationsChangeKind
{
    Changed,
    Added,
    Removed
}

public enum TableItemRefColorParameterProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Description
}

public enum TableItemRefColorProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Description
}

public enum TableItemRefColorSchemaProperties
{
    Key,
    Yarn,
    YarnKey,
    CanBeUsedAsGroundColor,
    CanBeUsedAsSecondColor,
    SchemaItemKeysNotCombinable
}

/// <summary>
/// There are seventeen members, ending with CycleBehavior at 16, in the same order as
/// TableItemRefCycleProperties.
/// </summary>
public enum TableItemRefColumnCycleProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    IsFavorite,
    IsFirmware,
    IsOverwritable,
    IsInSetup,
    IsUsedInSintralFunction,
    SortIndex,
    MatchingName,
    RSIndex,
    CounterName,
    ItemType,
    MinValue,
    MaxValue,
    CycleBehavior
}

public enum TableItemRefControlDimensioningProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    StartGradingPointKey,
    EndGradingPointKey,
    Offset,
    IsHorizontal
}

public enum TableItemRefCycleProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    IsFavorite,
    IsFirmware,
    IsOverwritable,
    IsInSetup,
    IsUsedInSintralFunction,
    SortIndex,
    MatchingName,
    RSIndex,
    CounterName,
    ItemType,
    MinValue,
    MaxValue,
    CycleBehavior
}

public enum TableItemRefDimensioningProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    FabricPieceKey,
    IsHorizontal,
    MeasurementKey,
    FormulaKey,
    ShapeTypeControlId
}

public enum TableItemRefFabricPieceProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Name,
    Description,
    ShapeKind,
    PositionAtBody,
    FillKnittingElementOrNeedleAction,
    PatternColorKey,
    StitchDensityPatternKey,
    StitchDensityStartKey,
    ShapeTypeControlId,
    KnittingTechnology,
    GaugeId,
    CountOfPiecesToKnit,
    IsShapeWithSeparation,
    DistanceOfShapePartsInNeedles,
    IsShowAndUseShape,
    IsPrintShape,
    IsUnevenNumberedWidth,
    IsUnevenWidthAvailable,
    IsUnevenFor1x1,
    VerticalReferenceGradingPointKey,
    LinkingRowStitchLengthKey,
    LinkingRowPosition,
    RotationAngle,
    FillPatternElement
}

public enum TableItemRefFormBorderColorProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Direction,
    FadeoutKnittingElementKeyOrId,
    FadeoutPatternElementKeyOrId,
    FadeoutJacquardKnittingElementKeyOrId,
    FadeoutJacquardWidth,
    StitchLengthKeyFront,
    StitchLengthKeyRear,
    FormPieceKey
}

public enum TableItemRefFormMarksProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    KnittingElement,
    PatternElement,
    Anchor,
    OffsetX,
    OffsetY,
    ZIndex
}

public enum TableItemRefFormPieceProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Name,
    CaFormPiece
}

public enum TableItemRefFormulaProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Description,
    ItemColor,
    ShapeTypeControlId,
    Index,
    IsPrintOut,
    FormulaExpression,
    UserFormatFormulaExpression,
    UsedMeasurementOrFormula
}

public enum TableItemRefFournisseurGroupProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Model,
    IsUsed
}

public enum TableItemRefGlobalSintralFunctionCallProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Description,
    Name,
    InstructionCode,
    Position,
    IsActive,
    IsFirmware
}

public enum TableItemRefGradingPointGroupingProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    GradingPointKeys,
    IsAbsolutePositionXFixedForMove,
    IsAbsolutePositionYFixedForMove
}

public enum TableItemRefGradingPointProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ShapeTypeControlId,
    IsOnSymmetryAxis,
    FabricPieceKey,
    OriginKind
}

public enum TableItemRefJacquardProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ColorTableColorKey,
    ColorTableDataColor,
    Description,
    ColorUsage,
    JacquardKnittingElement,
    NetBackNarrowerKnittingElement,
    IndexOfReliefColor,
    JacquardType,
    KnittingLayer,
    KnittingTechnology,
    NetBackNarrowerWidth,
    Offset,
    OffsetTransitionStart,
    PictureSide,
    StitchLengthUsage,
    UseSecondColorSequence,
    NetPickupIntarsiaKnittingElement,
    NetPickupBlockKnittingElement,
    NetPickupBlockColorKey,
    NetEndBlockKnittingElement,
    NetEndBlockColorKey,
    SortIndex,
    JacquardSystemWorkflow
}

public enum TableItemRefKnittingRangeProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Factor,
    FillId,
    HeightByMeasurementKey,
    HeightByFormulaKey,
    HeightInStitches,
    KnittingRangeEnd,
    IsRoundedOnTours,
    LinearHeightInCm,
    StitchDensityKey,
    StitchLengthFrontKey,
    StitchLengthRearKey,
    YarnColorKey,
    AdditionalYarnColor1Key,
    AdditionalYarnColor2Key,
    AdditionalYarnColor3Key,
    ItemColor,
    Index,
    Description,
    FillPatternElementKeyOrId,
    MachineSlow
}

/// <summary>
/// This enum has no Key, IsMarkedAsError or IsFromTemplate members, so Description is 0 and
/// IsPrintOut is 4. In TableItemRefMeasurementProperties the same names are shifted up by three, so
/// IsPrintOut is 7 there.
/// </summary>
public enum TableItemRefMeasurementOrFormulaBaseProperties
{
    Description,
    ItemColor,
    ShapeTypeControlId,
    Index,
    IsPrintOut
}

public enum TableItemRefMeasurementProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Description,
    ItemColor,
    ShapeTypeControlId,
    Index,
    IsPrintOut,
    DifferenceToNextSizeInCm
}

/// <summary>
/// Color1Key through Color6Key take the values 4 to 9.
/// </summary>
public enum TableItemRefMultiSystemColorProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    MultiSystemKnitting,
    Color1Key,
    Color2Key,
    Color3Key,
    Color4Key,
    Color5Key,
    Color6Key,
    Description
}

/// <summary>
/// YcOrPlatingYcColor1Key through YcOrPlatingYcColor6Key take the values 6 to 11.
/// </summary>
public enum TableItemRefMultiSystemYarnCarrierProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Description,
    MultiSystemColorKey,
    YcOrPlatingYcColor1Key,
    YcOrPlatingYcColor2Key,
    YcOrPlatingYcColor3Key,
    YcOrPlatingYcColor4Key,
    YcOrPlatingYcColor5Key,
    YcOrPlatingYcColor6Key
}

public enum TableItemRefNeedleBedDistanceProperties
{
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    SortIndex,
    Description,
    IsReadOnly,
    DistanceComplete,
    DistanceFront,
    DistanceRear
}

/// <summary>
/// Every node property enum from here on starts with SinglePatternKey 0 and Description 1.
/// </summary>
public enum TableItemRefNodeCarriageSpeedProperties
{
    SinglePatternKey,
    Description,
    Speed
}

public enum TableItemRefNodeColumnCycleProperties
{
    SinglePatternKey,
    Description,
    Value,
    SizeModificationText
}

public enum TableItemRefNodeCycleProperties
{
    SinglePatternKey,
    Description,
    Value
}

public enum TableItemRefNodePresserFootCorrectionProperties
{
    SinglePatternKey,
    Description,
    WPresserFootDownCorrectionNic32,
    WPresserFootUpCorrectionNic32,
    EPresserFootDownCorrectionNic32,
    EPresserFootUpCorrectionNic32
}

/// <summary>
/// Each value member is followed by its Is...Empty flag, so value members are even and flags are
/// odd, up to 39. The speed group has four beds, with Divided in place of Left and Right, while the
/// other groups have five.
/// </summary>
public enum TableItemRefNodeRackingCorrectionProperties
{
    SinglePatternKey,
    Description,
    CorrectionNeedleBedRear,
    IsCorrectionNeedleBedRearEmpty,
    CorrectionAdditionalBedRear,
    IsCorrectionAdditionalBedRearEmpty,
    CorrectionAdditionalBedFront,
    IsCorrectionAdditionalBedFrontEmpty,
    CorrectionAdditionalBedLeft,
    IsCorrectionAdditionalBedLeftEmpty,
    CorrectionAdditionalBedRight,
    IsCorrectionAdditionalBedRightEmpty,
    DirectionNeedleBedRear,
    IsDirectionNeedleBedRearEmpty,
    DirectionAdditionalBedRear,
    IsDirectionAdditionalBedRearEmpty,
    DirectionAdditionalBedFront,
    IsDirectionAdditionalBedFrontEmpty,
    DirectionAdditionalBedLeft,
    IsDirectionAdditionalBedLeftEmpty,
    DirectionAdditionalBedRight,
    IsDirectionAdditionalBedRightEmpty,
    SpeedNeedleBedRear,
    IsSpeedNeedleBedRearEmpty,
    SpeedAdditionalBedRear,
    IsSpeedAdditionalBedRearEmpty,
    SpeedAdditionalBedFront,
    IsSpeedAdditionalBedFrontEmpty,
    SpeedAdditionalBedDivided,
    IsSpeedAdditionalBedDividedEmpty,
    OverrackingNeedleBedRear,
    IsOverrackingNeedleBedRearEmpty,
    OverrackingAdditionalBedRear,
    IsOverrackingAdditionalBedRearEmpty,
    OverrackingAdditionalBedFront,
    IsOverrackingAdditionalBedFrontEmpty,
    OverrackingAdditionalBedLeft,
    IsOverrackingAdditionalBedLeftEmpty,
    OverrackingAdditionalBedRight,
    IsOverrackingAdditionalBedRightEmpty
}

public enum TableItemRefNodeReclaimingProperties
{
    SinglePatternKey,
    Description,
    Value
}

/// <summary>
/// Windings and its flag take 10 and 11, so REC is 12 and PREC is 14. In
/// TableItemRefNodeSfoProperties, REC is 10 and PREC is 12.
/// </summary>
public enum TableItemRefNodeSfoInitProperties
{
    SinglePatternKey,
    Description,
    WorkingCorrection,
    IsWorkingCorrectionEmpty,
    LoweringCorrection,
    IsLoweringCorrectionEmpty,
    CommuteCorrection,
    IsCommuteCorrectionEmpty,
    OperationMode,
    IsOperationModeEmpty,
    Windings,
    IsWindingsEmpty,
    REC,
    IsRECEmpty,
    PREC,
    IsPRECEmpty
}

public enum TableItemRefNodeSfoProperties
{
    SinglePatternKey,
    Description,
    WorkingCorrection,
    IsWorkingCorrectionEmpty,
    LoweringCorrection,
    IsLoweringCorrectionEmpty,
    CommuteCorrection,
    IsCommuteCorrectionEmpty,
    OperationMode,
    IsOperationModeEmpty,
    REC,
    IsRECEmpty,
    PREC,
    IsPRECEmpty
}

public enum TableItemRefNodeStitchLengthGroupProperties
{
    SinglePatternKey,
    Description,
    NpCorrectionValue,
    MmCorrectionValue
}

public enum TableItemRefNodeStitchLengthProperties
{
    SinglePatternKey,
    Description,
    PowerTensionSettings,
    CorrectionRightCarriage,
    IsProtect
}

public enum TableItemRefNodeStitchLengthSecondProperties
{
    SinglePatternKey,
    Description,
    Value
}

/// <summary>
/// Add and Remove are aliases, so this enum holds only two values: 0 and 1.
/// </summary>
public enum TableItemRefNodeStitchLengthValuesChangeType
{
    Added,
    Removed,
    Add = Added,
    Remove = Removed,
}

public enum TableItemRefNodeTakeDownAuxiliaryProperties
{
    SinglePatternKey,
    Description,
    TakeDownAuxiliaryOpenInstruction,
    IsTakeDownAuxiliaryOpenInstructionEmpty,
    RotationSpeed,
    IsRotationSpeedEmpty,
    Pressure,
    IsPressureEmpty,
    SystemNumber,
    IsSystemNumberEmpty
}

/// <summary>
/// The Min and Max Value and Needles entries each carry a third flag, IsXModifiedByUser, so the
/// value and flag pairs do not follow a fixed even and odd pattern. For example, Value is 3,
/// IsValueEmpty is 4 and MinValue is 5.
/// </summary>
public enum TableItemRefNodeTakeDownMainProperties
{
    SinglePatternKey,
    Description,
    Type,
    Value,
    IsValueEmpty,
    MinValue,
    IsMinValueEmpty,
    IsMinValueModifiedByUser,
    MaxValue,
    IsMaxValueEmpty,
    IsMaxValueModifiedByUser,
    MinNeedles,
    IsMinNeedlesEmpty,
    IsMinNeedlesModifiedByUser,
    MaxNeedles,
    IsMaxNeedlesEmpty,
    IsMaxNeedlesModifiedByUser,
    Impulse,
    IsImpulseEmpty,
    TurnBack,
    IsTurnBackEmpty,
    StopMotionControl,
    IsStopMotionControlEmpty,
    BlockingControl,
    IsBlockingControlEmpty,
    CombControl,
    IsCombControlEmpty,
    BeltAction,
    IsBeltActionEmpty,
    BeltWbValue,
    IsBeltWbValueEmpty,
    BeltRelieveValue,
    IsBeltRelieveValueEmpty
}

public enum TableItemRefNodeYarnMeasureNpProperties
{
    SinglePatternKey,
    Description,
    StitchLengthKeyFront,
    StitchLengthKeyRear,
    WheelNumber,
    IsActive
}

/// <summary>
/// YYarnCarrierKey is 2, YCUNumber is 3 and Correction is 4.
/// </summary>
public enum TableItemRefNodeYarnMeasureWheelProperties
{
    SinglePatternKey,
    Description,
    YYarnCarrierKey,
    YCUNumber,
    Correction
}
