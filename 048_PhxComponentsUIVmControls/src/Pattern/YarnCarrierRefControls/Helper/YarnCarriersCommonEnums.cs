namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

/// <summary>
/// Ordinal order follows declaration; reordering members changes any stored or compared numeric
/// values.
/// </summary>
public enum SlotState
{
    SlotSetAndUsed,
    SlotSetButNotUsed,
    SlotNotSet,
    YcAddedButNotUsed
}

public enum YcUsageState
{
    NotUsed,
    Used,
    UsedBySintralFunction,
    UsedByTechnicYarn
}

public enum DisplayMode
{
    YarnAndCarrier,
    TechnicYarnPreset,
    Sen1,
    OtherSen,
    Ylr,
    RightYlr
}

/// <summary>
/// Identifies what kind of element is being dragged, so the drop target can decide whether to
/// accept it.
/// </summary>
public enum DragUnit
{
    Slot,
    YarnCarrier,
    Technical,
    Track
}

/// <summary>
/// Unset is the default value, so a fresh drag starts with no location.
/// </summary>
public enum DragLocation
{
    Unset,
    MagazineLeftSide,
    MagazineRightSide,
    MagazineMiddleSide,
    Rail
}

public enum SenUsage
{
    Sen1,
    Sen2,
    Sen3,
    Sen4,
    /// <summary>No sen is shown: a technic preset slot has no base position of its own and its
    /// domain accepts dropped slots (YcSlotTechPresetViewModel, YcDomainTechPresetViewModel).</summary>
    NotSet,
    /// <summary>The name the technic preset domain tests for "no sen shown".</summary>
    NotUsed = NotSet
}

public enum Ylr
{
    Left,
    Right,
    /// <summary>No Ylr side is active: a track shows its own track index and accepts no dropped
    /// track (YcTrackViewModel).</summary>
    Disable
}
