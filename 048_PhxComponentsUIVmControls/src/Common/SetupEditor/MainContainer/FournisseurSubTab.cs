namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Is used to determine which <see cref="FournisseurSubTab" /> should be selected if <see cref="SetupEditorTab" />
///     Fournisseur is selected
/// </summary>
public enum FournisseurSubTab
{
    /// <summary>
    /// These are the subtabs of the Fournisseur tab in the setup editor.
    /// </summary>
    GroupRelation,
    SfoInit,
    Sfo
}
