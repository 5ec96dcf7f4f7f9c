/*
 * Static slots for the three layout restore commands, shared by all callers; each is null until
 * assigned.
 */
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI;

internal static class PrintingCommands
{
    public static ActionRibbonCommand RestoreCustomerLayout { get; set; }
    public static ActionRibbonCommand RestoreDefaultLayout { get; set; }
    public static ActionRibbonCommand RestoreMeasurementPrintLayout { get; set; }
}
