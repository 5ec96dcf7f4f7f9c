/*
 * Declares the diamond pattern settings contract and its enums. IDiamondData holds the repeat
 * size, count and spacing, the contour and stepping kinds, and the fancy-stitch switches and
 * offsets. For each of five regions (LeftUp, LeftDown, RightUp, RightDown, Center) it holds a
 * filling color key, element and needle actions, plus two fancy stitches that each carry the same
 * three. DiamondDataProperties, the argument type of the Changed event, has one member named after
 * each settable property plus AnySingleDiamondData. CopyTo and ResetToDefault act on the whole
 * instance.
 */
using System;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.State;


// ReSharper disable CommentTypo
namespace Phx.Components.Data.PatternData.Diamond
{
    public interface IDiamondData : IDataContractRef
    {
        event EventHandler<EventArgs<DiamondDataProperties>> Changed;

        ISingleDiamondDataList SingleDiamondDataList { get; }

        ISingleDiamondDataList ChangedColorSingleDiamondDataList { get; }

        DiamondColorKind DiamondColorValue { get; set; }

        Guid YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid { get; set; }

        /// <summary>
        /// RepeatWidthInStitches (UInt16) and RepeatWidthInInch (Double) are set separately, and
        /// each has its own DiamondDataProperties member.
        /// </summary>
        UInt16 RepeatWidthInStitches { get; set; }

        Double RepeatWidthInInch { get; set; }

        UInt16 RepeatCountHorizontal { get; set; }

        UInt16 RepeatCountVertical { get; set; }

        /// <summary>
        /// The distances and fancy-stitch offsets are Int16 and may be negative. The repeat counts,
        /// the width in stitches and the user-defined stepping are UInt16, ranging from 0 to 65535.
        /// </summary>
        Int16 DistanceHorizontal { get; set; }

        Int16 DistanceVertical { get; set; }

        DiamondContourKind DiamondContourValue { get; set; }

        DiamondSteppingKind DiamondSteppingValue { get; set; }

        UInt16 UserDefinedSteppingHorizontal { get; set; }

        UInt16 UserDefinedSteppingVertical { get; set; }

        Boolean UseFancyStitch { get; set; }

        Boolean UseRightSideFancyStitchesColor { get; set; }

        Int16 OffsetFancyStitchHorizontal { get; set; }

        Int16 OffsetFancyStitchVertical { get; set; }

        Key16 LeftUpFillingColorKey { get; set; }

        Key16 LeftDownFillingColorKey { get; set; }

        Key16 RightUpFillingColorKey { get; set; }

        Key16 RightDownFillingColorKey { get; set; }

        Key16 CenterFillingColorKey { get; set; }

        UnionKeKeyOrId LeftUpFillingElementKeyOrId { get; set; }

        /// <summary>
        /// All fifteen NeedleActions properties are CanBeNull, so null is allowed and readers must
        /// check for it. The Key16 and UnionKeKeyOrId properties beside them carry no null
        /// annotation.
        /// </summary>
        [CanBeNull]
        NeedleActionIds LeftUpNeedleActions { get; set; }

        UnionKeKeyOrId LeftDownFillingElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds LeftDownNeedleActions { get; set; }

        UnionKeKeyOrId RightUpFillingElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds RightUpNeedleActions { get; set; }

        UnionKeKeyOrId RightDownFillingElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds RightDownNeedleActions { get; set; }

        UnionKeKeyOrId CenterFillingElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds CenterNeedleActions { get; set; }

        /// <summary>
        /// Each region has a First and a Second fancy stitch, and each has a color key, element and
        /// needle actions, mirroring the filling trio above.
        /// </summary>
        Key16 LeftUpFancyStitchFirstColorKey { get; set; }

        UnionKeKeyOrId LeftUpFancyStitchFirstElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds LeftUpFancyStitchFirstNeedleActions { get; set; }

        Key16 LeftUpFancyStitchSecondColorKey { get; set; }

        UnionKeKeyOrId LeftUpFancyStitchSecondElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds LeftUpFancyStitchSecondNeedleActions { get; set; }

        Key16 LeftDownFancyStitchFirstColorKey { get; set; }

        UnionKeKeyOrId LeftDownFancyStitchFirstElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds LeftDownFancyStitchFirstNeedleActions { get; set; }

        Key16 LeftDownFancyStitchSecondColorKey { get; set; }

        UnionKeKeyOrId LeftDownFancyStitchSecondElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds LeftDownFancyStitchSecondNeedleActions { get; set; }

        Key16 RightUpFancyStitchFirstColorKey { get; set; }

        UnionKeKeyOrId RightUpFancyStitchFirstElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds RightUpFancyStitchFirstNeedleActions { get; set; }

        Key16 RightUpFancyStitchSecondColorKey { get; set; }

        UnionKeKeyOrId RightUpFancyStitchSecondElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds RightUpFancyStitchSecondNeedleActions { get; set; }

        Key16 RightDownFancyStitchFirstColorKey { get; set; }

        UnionKeKeyOrId RightDownFancyStitchFirstElementKeyOrId { get; set; }


        [CanBeNull]
        NeedleActionIds RightDownFancyStitchFirstNeedleActions { get; set; }

        Key16 RightDownFancyStitchSecondColorKey { get; set; }

        UnionKeKeyOrId RightDownFancyStitchSecondElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds RightDownFancyStitchSecondNeedleActions { get; set; }

        Key16 CenterFancyStitchFirstColorKey { get; set; }

        UnionKeKeyOrId CenterFancyStitchFirstElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds CenterFancyStitchFirstNeedleActions { get; set; }

        Key16 CenterFancyStitchSecondColorKey { get; set; }

        UnionKeKeyOrId CenterFancyStitchSecondElementKeyOrId { get; set; }

        [CanBeNull]
        NeedleActionIds CenterFancyStitchSecondNeedleActions { get; set; }

        /// <summary>
        /// A single break element is shared by all regions rather than one per region.
        /// </summary>
        UnionKeKeyOrId FancyStitchBreakElementKeyOrId { get; set; }

        /// <summary>
        /// The target must not be null, and the copy goes from this instance into target, so this
        /// instance is the source.
        /// </summary>
        void CopyTo([NotNull] IDiamondData target);
        void ResetToDefault();
    }

    /// <summary>
    /// Sixty-two members match a settable IDiamondData property by name, ordered differently from
    /// the interface: color keys first, then elements, then needle actions. Values are implicit, so
    /// each member's number is its position; inserting a member shifts every later number, while
    /// appending one does not. AnySingleDiamondData is the only member with no property of the same
    /// name.
    /// </summary>
    public enum DiamondDataProperties
    {
        DiamondColorValue,
        YarnCarrierColorsCaFancyStitchSelectedDirectoryIdGuid,
        RepeatWidthInStitches,
        RepeatWidthInInch,
        RepeatCountHorizontal,
        RepeatCountVertical,
        DistanceHorizontal,
        DistanceVertical,
        DiamondContourValue,
        DiamondSteppingValue,
        UserDefinedSteppingHorizontal,
        UserDefinedSteppingVertical,
        UseFancyStitch,
        UseRightSideFancyStitchesColor,
        OffsetFancyStitchHorizontal,
        OffsetFancyStitchVertical,
        LeftUpFillingColorKey,
        LeftDownFillingColorKey,
        RightUpFillingColorKey,
        RightDownFillingColorKey,
        CenterFillingColorKey,
        LeftUpFillingElementKeyOrId,
        LeftDownFillingElementKeyOrId,
        RightUpFillingElementKeyOrId,
        RightDownFillingElementKeyOrId,
        CenterFillingElementKeyOrId,
        LeftUpFancyStitchFirstColorKey,
        LeftUpFancyStitchSecondColorKey,
        LeftDownFancyStitchFirstColorKey,
        LeftDownFancyStitchSecondColorKey,
        RightUpFancyStitchFirstColorKey,
        RightUpFancyStitchSecondColorKey,
        RightDownFancyStitchFirstColorKey,
        RightDownFancyStitchSecondColorKey,
        CenterFancyStitchFirstColorKey,
        CenterFancyStitchSecondColorKey,
        LeftUpFancyStitchFirstElementKeyOrId,
        LeftUpFancyStitchSecondElementKeyOrId,
        LeftDownFancyStitchFirstElementKeyOrId,
        LeftDownFancyStitchSecondElementKeyOrId,
        RightUpFancyStitchFirstElementKeyOrId,
        RightUpFancyStitchSecondElementKeyOrId,
        RightDownFancyStitchFirstElementKeyOrId,
        RightDownFancyStitchSecondElementKeyOrId,
        CenterFancyStitchFirstElementKeyOrId,
        CenterFancyStitchSecondElementKeyOrId,
        FancyStitchBreakElementKeyOrId,
        LeftUpNeedleActions,
        LeftDownNeedleActions,
        RightUpNeedleActions,
        RightDownNeedleActions,
        CenterNeedleActions,
        LeftUpFancyStitchFirstNeedleActions,
        LeftUpFancyStitchSecondNeedleActions,
        LeftDownFancyStitchFirstNeedleActions,
        LeftDownFancyStitchSecondNeedleActions,
        RightUpFancyStitchFirstNeedleActions,
        RightUpFancyStitchSecondNeedleActions,
        RightDownFancyStitchFirstNeedleActions,
        RightDownFancyStitchSecondNeedleActions,
        CenterFancyStitchFirstNeedleActions,
        CenterFancyStitchSecondNeedleActions,
        AnySingleDiamondData,
    }

    /// <summary>
    /// Implicit numbering makes SameColors 0 and therefore the default.
    /// </summary>
    public enum DiamondColorKind
    {
        SameColors,
        DifferentColors,
        YarnCarrierColors,
    }

    /// <summary>
    /// Undefined is 0, so a DiamondContourKind that was never assigned reads as Undefined.
    /// </summary>
    public enum DiamondContourKind
    {
        Undefined,
        DiamondType1,
        DiamondType1Asymmetric,
        DiamondType2,
        DiamondType2Asymmetric,
    }

    /// <summary>
    /// Kind1_1 is 0 and therefore the default, and UserDefined is 2.
    /// </summary>
    public enum DiamondSteppingKind
    {
        Kind1_1,
        Kind1_2,
        UserDefined,
    }

    /// <summary>
    /// This enum is backed by byte with explicit numbers 0 to 19, so each value fits in one byte
    /// and keeps its number if members are reordered; Undefined is 0 and the default. Its names use
    /// Lower/Upper where IDiamondData uses Down/Up. It also has FancyCenterRight and
    /// FancyCenterLeft entries with no matching IDiamondData properties, so it does not map
    /// one-to-one onto those properties.
    /// </summary>
    public enum DiamondDataArray : byte
    {
        Undefined = 0,
        DiamondLeftLower = 1,
        DiamondLeftUpper = 2,
        DiamondCenter = 3,
        DiamondRightLower = 4,
        DiamondRightUpper = 5,
        FancyLeftLowerFirst = 6,
        FancyLeftLowerSecond = 7,
        FancyLeftUpperFirst = 8,
        FancyLeftUpperSecond = 9,
        FancyCenterFirst = 10,
        FancyCenterSecond = 11,
        FancyCenterRightFirst = 12,
        FancyCenterRightSecond = 13,
        FancyCenterLeftFirst = 14,
        FancyCenterLeftSecond = 15,
        FancyRightLowerFirst = 16,
        FancyRightLowerSecond = 17,
        FancyRightUpperFirst = 18,
        FancyRightUpperSecond = 19,
    }
}
