namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Is used to determine which <see cref="SintralSubTab" /> should be selected if <see cref="SetupEditorTab" />
///     Sintral is selected
/// </summary>
public enum SintralSubTab
{
    /// <summary>
    /// These are the subtabs shown when the Sintral tab is selected.
    /// </summary>
    SintralPrint,
    FunctionCall,
    SintralGlobalFunction
}
