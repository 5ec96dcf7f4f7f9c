namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Specifies the CarriageSpeedSubTab.
/// </summary>
public enum CarriageSpeedSubTab
{
    /// <summary>
    ///     CarriageSpeed subtab.
    /// </summary>
    CarriageSpeed,

    /// <summary>
    ///     Behavior subtab.
    /// </summary>
    Behavior
}
