namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Is used to specify which takedown subtab should be selected
/// </summary>
public enum TakeDownSubTab
{
    /// <summary>
    /// These are the setup editor's takedown subtabs, which include a Correction tab.
    /// </summary>
    Main,
    Auxiliary,
    Correction
}
