namespace Phx.Components.UI.VmControls.Common.Tables.Reclaiming;

/// <summary>
/// The translation keys that the reclaiming table's row wrapper names; each constant is its own key.
/// </summary>
public static class Resources
{
    public const string Table_DirectValue = "Table_DirectValue";
}
