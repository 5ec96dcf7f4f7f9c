/*
 * Extends the configuration contract at project level. It adds the never-null PatternCollection
 * and JacquardDefaultFloatWidth, and redeclares with setters ten values that IConfigurationData
 * exposes read-only. The file also declares the enums those values use, plus
 * ISinglePatternConfigurationData, which adds only SinglePattern and leaves those ten values
 * read-only.
 */
namespace Phx.Components.Data.PatternData.Config;

using Phx.Components.Data.PatternData.Pattern;

using JetBrains.Annotations;

public interface IProjectConfigurationData : IConfigurationData
{
    [NotNull]
    IPatternCollection PatternCollection { get; }

    KnitInBeforeStartKind KnitInBeforeStart { get; set; }

    CombUsage CombUsage { get; set; }

    bool UseClamp { get; set; }

    ushort RowsToCloseClampAfterStart { get; set; }

    UnionKeKeyOrId JacquardIntarsiaStartKe { get; set; }

    UnionKeKeyOrId JacquardBlockStartKe { get; set; }

    UnionKeKeyOrId JacquardBlockEndKe { get; set; }

    ushort JacquardDefaultFloatWidth { get; set; }

    byte SensUsed { get; set; }

    uint SenDistance { get; set; }

    bool IsAutomaticKnitInFromOppositeSide { get; set; }
}

/// <summary>
/// These members have no explicit numbers, so Free, On and Off take 0, 1 and 2 by position. Free is
/// therefore the default, and reordering the members changes their stored integers.
/// </summary>
public enum KnitInBeforeStartKind
{
    Free,
    On,
    Off,
}

/// <summary>
/// The explicit numbers 0 to 3 keep each member's integer fixed regardless of declaration order.
/// </summary>
[M1PlusImport]
public enum Sen1StartPosition
{
    AtFirstNeedle = 0,
    AtLastNeedle = 1,
    AtNeedleBedCenter = 2,
    AtNeedle = 3
}

public enum ProtectionRowColorModeKind
{
    UserDefined = 0,
    ColorsFromModule = 1,
    Automatic = 2,
}

public enum KwShapeCuttingOutKind
{
    Unfolded,
    Folded,
    FoldedWithoutLengthCompensation,
}

#nullable enable

[M1PlusImport]
public enum KnittingInRackingCollect
{
    Off,
    ToFront,
    ToRear,
}

public interface ISinglePatternConfigurationData : IConfigurationData
{
    [NotNull]
    ISinglePatternData SinglePattern { get; }
}

[M1PlusImport]
public enum YarnLengthControlWorkingMode
{
    None = 0,
    WorkingInMm = 1,
    WorkingWithOriginal = 2
}

[M1PlusImport]
public enum SeparatePatternAreasInstruction
{
    Standard,
    Intarsia,
}

public enum TakeDownInEmptyStrokesKind
{
    W0,
    LastValue,
}

public enum KwOpenMainTakeDownKind
{
    EmtpyStrokes,
    WaitingTime,
}

/// <summary>
/// Numbering starts at 1, so default(MultiFabricPieceDistanceMode), which is 0, is not a named
/// member.
/// </summary>
public enum MultiFabricPieceDistanceMode
{
    FromMiddleToMiddle = 1,
    BetweenBorders = 2,
}
