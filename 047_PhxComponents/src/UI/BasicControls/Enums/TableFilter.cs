namespace Phx.Components.UI.BasicControls.Enums;

/// <summary>
/// Filter applied to table contents, choosing which entries a table shows.
/// </summary>
public enum TableFilter
{
    Used,
    Own,
    Standard,
    Setup
}
