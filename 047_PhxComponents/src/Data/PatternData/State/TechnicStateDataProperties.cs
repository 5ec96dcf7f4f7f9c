/*
 * Names the properties of a technic state. Values count up from zero in declaration order, so
 * inserting a member in the middle shifts the number of every later member.
 */
namespace Phx.Components.Data.PatternData.State;

public enum TechnicStateDataProperties
{
    Watermark = 0,
    StitchDensityNeedles,
    StitchDensityRows,
    IsStitchDensityInInch,
    IsTwoPieces,
    Id,
    EvidenceMessages,
    IsCompleteAndValid,
    IsError,
    IsModifiedByUser,
    IsOutOfDate,
    TechnicStateColorToDesignStateColor,
    UsedYarnCarriers,
    WidthReducedCombHook,
    FirstNeedle,
    StrokeGenKnittingTime,
    IsContentLoaded,
}
