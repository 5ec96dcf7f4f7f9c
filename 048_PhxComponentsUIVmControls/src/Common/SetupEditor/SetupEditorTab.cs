namespace Phx.Components.UI.VmControls.Common.SetupEditor;

/// <summary>
///     Defines the names of all available <see cref="SetupEditor" /> tab items
/// </summary>
public enum SetupEditorTab
{
    /// <summary>
    /// These members identify the setup editor tabs, and several of them have their own subtab
    /// enums.
    /// </summary>
    TakeDown,
    YarnCarrier,
    StitchLength,
    CarriageSpeed,
    Cycle,
    ColumnCycle,
    RackingCorrection,
    PresserFootCorrection,
    Fournisseur,
    YarnMeasureWheel,
    Comment,
    Sintral,
    NeedleBedDistance,
    StitchDensity,
    Color
}
