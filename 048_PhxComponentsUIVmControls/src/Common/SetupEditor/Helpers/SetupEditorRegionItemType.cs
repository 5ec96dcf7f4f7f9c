namespace Phx.Components.UI.VmControls.Common.SetupEditor.Helpers;

/// <summary>
/// This separates setups that apply globally from setups for a single pattern.
/// </summary>
public enum SetupEditorRegionItemType
{
    /// <summary>
    ///     Used for the global setups.
    /// </summary>
    Global,

    /// <summary>
    ///     Used for the single pattern setups.
    /// </summary>
    SinglePattern
}
