namespace Phx.Components.UI.VmControls.Resources;

/// <summary>
/// Column widths the tables name (the cycle table's behaviour and single pattern columns); each
/// width is the number its name gives.
/// </summary>
public static class StyleHelper
{
    public const double ColumnWidth125 = 125;

    public const double ColumnWidth128 = 128;
}
