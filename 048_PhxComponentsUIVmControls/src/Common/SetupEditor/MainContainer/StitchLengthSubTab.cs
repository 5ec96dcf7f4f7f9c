namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Is used to determine which subtab of <see cref="SetupEditorTab.StitchLength" /> should be selected
/// </summary>
public enum StitchLengthSubTab
{
    /// <summary>
    /// These are the subtabs of the setup editor's StitchLength tab.
    /// </summary>
    Np,
    Npgk,
    Nps,
    Correction,
    Pnp
}
